/*
 * Draws rank stars for achievement cells. Each view switches between a lit and an unlit image, and
 * EnableArray lights a leading run of views in an array.
 */
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Achievements
{
	public class RankStarViewBehaviour : MonoBehaviour {
		#pragma warning disable 649
		[SerializeField] private Image activeImage;
		[SerializeField] private Image notActiveImage;
		#pragma warning restore 649

		public static void EnableArray(RankStarViewBehaviour[] views, int receivedCurrent) {
			// disable all
			foreach (var r in views) {
				r.StarActive (false);
			}
			if (receivedCurrent > 0) {
				for (var i = 0; i < receivedCurrent; i++) {
					views [i].StarActive (true);
				}
			}
		}

		public void StarActive(bool isActive)
		{
			// アクティブなものの表示は両方 active で
			// 非アクティブな表示は notActiveImage のみ active にする
			if (isActive) {
				GameObjects.Active(activeImage.gameObject, notActiveImage.gameObject);
			} else {
				GameObjects.Active(notActiveImage.gameObject);
				GameObjects.NotActive (activeImage.gameObject);
			}
		}
	}
}
