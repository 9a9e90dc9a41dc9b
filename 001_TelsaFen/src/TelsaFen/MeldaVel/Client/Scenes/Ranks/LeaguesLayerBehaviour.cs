/*
 * Lists the leagues in order of LeagueId, up to MaxAvailableLeague, and then adds one extra cell
 * built with a null entity. Nothing is added when leagues is null or empty. The content is cleared
 * before the cells are added.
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
    using UnityEngine.UI;

    public class LeaguesLayerBehaviour : MonoBehaviour
    {
        private const int MaxAvailableLeague = 6;
        
        [SerializeField] private Text titleText;

        [SerializeField] private GameObject scrollViewContent;

        private void Start()
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;

            this.titleText.text = catalog.GetString("Leagues");
        }

        public void Render(PlayerEntity player, RankedLeaguesListEntity leagues)
        {
            this.scrollViewContent.transform.ClearUnsafe();
            
            if (null != leagues && !leagues.LeagueRanks.IsNullOrEmpty()) {
                // TakeWhile runs after the sort, so it stops at the first id above 6; for example,
                // ids 1 to 8 give cells 1 to 6.
                var responseLeagues = leagues.LeagueRanks.OrderBy(x => x.RankLayer.LeagueId)
                    .TakeWhile(x => x.RankLayer.LeagueId <= MaxAvailableLeague);

                foreach (var rankedLeague in responseLeagues) {
                    this.AddLeagueCellView(rankedLeague);
                }
                
                // The extra cell with a null entity is added only when at least one league was
                // received, even if every id was above the limit.
                this.AddLeagueCellView(null);
            }
        }

        /// <summary>
        /// Creates a cell under the scroll content with zero x and y, using the content's world z,
        /// and then resets its scale to one.
        /// </summary>
        private void AddLeagueCellView(RankedLeagueEntity entity)
        {
            var contentZ = this.scrollViewContent.transform.position.z;
            
            var position = new Vector3(0, 0, contentZ);
            
            var view = LeagueCellViewBehaviour.NewInstance(
                entity,
                position,
                Quaternion.identity,
                this.scrollViewContent.transform);

            view.transform.localScale = Vector3.one;
        }
    }
}
