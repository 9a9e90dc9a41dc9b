/*
 * Builds the scrolling list of collection ranks for a player. It first adds a cell for the
 * player's current rank. If any higher ranks exist, it adds a "Next Ranks" header and then one
 * cell for each higher rank in ascending RankId order. Every cell is placed under the content
 * layout through LayoutCell.
 */
namespace TelsaFen.MeldaVel.Client.Scenes.Ranks
{
    using System.Linq;
    using TelsaFen.MeldaVel.Client.Scenes.Ranks.Views;
    using TelsaFen.MeldaVel.Client.Util;
    using TelsaFen.MeldaVel.Protocol.Meta;
    using TelsaFen.MeldaVel.Protocol.Players;
    using NGettext;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;

    public class CollectionRanksLayerBehaviour : MonoBehaviour
    {
        [SerializeField] private Text titleText;

        [SerializeField] private Button helpButton;

        [SerializeField] private GameObject scrollViewContentLayout;

        private void Start()
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;

            this.titleText.text = catalog.GetString("Collection");
        }
        
        public void Render(PlayerEntity player, RankedCollectionListEntity ranks)
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;
            
            var current = player.CollectionRank.Current;
            
            // First throws InvalidOperationException if no entry matches the player's current
            // RankId.
            var currentRank = ranks.CollectionRanks.First(r => r.RankLayer.RankId == current.RankId);
            // This query is lazy and keeps only ranks above the current one; for example, current
            // rank 2 with ranks 1 to 5 gives 3, 4, 5.
            var nextRanks = ranks.CollectionRanks.Where(r => r.RankLayer.RankId > current.RankId)
                .OrderBy(r => r.RankLayer.RankId);

            this.scrollViewContentLayout.transform.ClearUnsafe();

            var currentRankView = CurrentCollectionRankCellBehaviour.NewInstance(player, currentRank);
            
            LayoutCell(currentRankView.transform);

            if (!nextRanks.IsNullOrEmpty()) {
                var nextRanksView = NextRanksCellBehaviour.NewInstance(catalog.GetString("Next Ranks"));

                LayoutCell(nextRanksView.transform);

                foreach (var nextRank in nextRanks) {
                    var nextRankView = CollectionRankCellBehaviour.NewInstance(nextRank);

                    LayoutCell(nextRankView.transform);
                }
            }
        }

        /// <summary>
        /// SetParent with worldPositionStays true keeps the cell's world position. The scale is
        /// then reset to one and the local z to zero, so the cell lies in the content plane.
        /// </summary>
        private void LayoutCell(Transform t)
        {
            t.SetParent(scrollViewContentLayout.transform, true);
            t.localScale = Vector3.one;
            
            float x = t.localPosition.x;
            float y = t.localPosition.y;
            
            t.localPosition = new Vector3(x, y, 0);
        }
    }
}
