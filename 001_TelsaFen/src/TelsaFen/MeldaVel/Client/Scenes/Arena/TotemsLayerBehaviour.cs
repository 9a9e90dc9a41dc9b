using System.Collections.Generic;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    /// <summary>
    /// Distributes totems across slots, filling the least occupied slot first.
    /// </summary>
    public class TotemsLayerBehaviour : MonoBehaviour
    {
        private const float MaxRandomPositionDelta = 0.3f;

        [SerializeField] private List<Transform> slots;

        public void PutTotem(GameObject totem)
        {
            // With an empty slot list, selected stays -1 and the indexing below throws.
            var selected = -1;
            var minslots = -1;

            for (var i = 0; i < slots.Count; i++)
            {
                // Если не выбрано слота для размещения, считают 
                // первый найденный слот и его количество дочерних объектов
                // в качестве целевого слота

                if (minslots == -1)
                {
                    minslots = slots[i].childCount;
                    selected = i;
                }
                else
                {
                    // Выбираем слот с наименьшим количеством дочерних объектов

                    if (slots[i].childCount < minslots)
                    {
                        minslots = slots[i].childCount;
                        selected = i;
                    }
                }

                // если дошли до пустого слота, то заканчиваем поиск 
                // выбранного слота

                if (slots[i].childCount == 0) { break; }
            }

            // The first totem in an empty slot sits exactly at its centre; later ones are jittered
            // by up to 0.3 units on X and Z so they do not overlap.
            Vector3 randomLocalPosition = Vector3.zero;

            if (minslots > 0)
            {
                randomLocalPosition = new Vector3(Random.Range(-MaxRandomPositionDelta, MaxRandomPositionDelta), 0, Random.Range(-MaxRandomPositionDelta, MaxRandomPositionDelta));
            }

            // Подразумевается, что все слоты равны 0 локальным координатам
            totem.transform.SetParent(slots[selected]);
            // Scale and rotation are reset so the totem adopts the slot's transform regardless of
            // where it came from.
            totem.transform.localScale = Vector3.one;
            totem.transform.localEulerAngles = Vector3.zero;
            totem.transform.localPosition = randomLocalPosition;
        }
    }
}
