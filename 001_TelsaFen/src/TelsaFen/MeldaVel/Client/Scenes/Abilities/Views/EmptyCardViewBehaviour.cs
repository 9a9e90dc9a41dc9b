/*
 * Loads the empty-slot prefab from Resources and spawns it at the origin. Calling
 * OnInnerButtonClick pushes this GameObject to every subscriber of OnClickReceiver, so the
 * listener learns which slot was clicked.
 */
using System;
using UnityEngine;
using UniRx;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Models.Entities;
using TelsaFen.MeldaVel.Protocol.Battle;
using TelsaFen.MeldaVel.Protocol.Abilities;

using Cube = TelsaFen.MeldaVel.Client.Models.Abilities;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities.Views {
    public class EmptyCardViewBehaviour : MonoBehaviour {
        public const string PrefabPath = "Ui/Prefabs/Cards/EditDeckEmptySlotPrefab";

        readonly ISubject<GameObject> onClickSubject = new Subject<GameObject>();

        public static GameObject NewInstance() {
            var prefab = Resources.Load(PrefabPath) as GameObject;
            // Returns null instead of throwing when no prefab exists at that Resources path, so
            // callers must check the result.
            return null != prefab ? Instantiate(prefab,
                Vector3.zero, Quaternion.identity) as GameObject : null;
        }

        public void OnInnerButtonClick() {
            onClickSubject.OnNext(gameObject);
        }

        public IObservable<GameObject> OnClickReceiver {
            get { return onClickSubject; }
        }
    }
}
