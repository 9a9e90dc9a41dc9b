/*
 * Builds the cell for the player's current collection rank from a prefab under Resources: the rank
 * id, plus a slider and label for progress toward the Nxt rank.
 */
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using UnityEngine;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Ranks.Views
{
	public class CurrentCollectionRankCellBehaviour : MonoBehaviour
	{
		private const string PrefabPath = "Ui/Prefabs/CollectionRanks/CurrentRankCellPrefab";
		
		[SerializeField] private Text titleText = null;
		[SerializeField] private Text subtitleText = null;
		[SerializeField] private Text rankText = null;
		[SerializeField] private Slider pointsSlider = null;
		[SerializeField] private Text pointsSliderText = null;
		
		public static GameObject NewInstance(PlayerEntity player, RankedCollectionEntity entity)
		{
			var layoutPrefab = Resources.Load(PrefabPath) as GameObject;
			if (null != layoutPrefab)
			{
				var layout = Instantiate(layoutPrefab, Vector3.zero, Quaternion.identity);
				if (null != layout)
				{
					ApplyContent(layout, player, entity);
					return layout;
				}
			}
			
			return null;
		}
		
		public static void ApplyContent(GameObject layout, PlayerEntity player, RankedCollectionEntity entity)
		{
			var catalog = Messages.UnsafeInstance().Catalog;
			
			var recipe = layout.GetComponent<CurrentCollectionRankCellBehaviour>();
			if (null != recipe)
			{
				recipe.titleText.text = catalog.GetString("Collection Rank");
				recipe.subtitleText.text = catalog.GetString("Current");
				recipe.rankText.text = $"{player.CollectionRank.Current.RankId}";

				// Update slider value.
				if (null != player.CollectionRank.Nxt)
				{
					// Progress is measured from the Current rank's threshold, not from zero. With
					// thresholds 100 (Current) and 300 (Nxt) and 160 points, the slider gets 60 /
					// 200 = 0.3 and the label reads "160/300".
					var rankedPoints = player.CollectionRank.CurrentPoints;
					var currentRankPoints = player.CollectionRank.Current.RequiredPoints;
					var nextRankPoints = player.CollectionRank.Nxt.RequiredPoints;
					
					// The differences are cast to float before dividing, so the division is done
					// in floating point.
					var total = (float)(nextRankPoints - currentRankPoints);
					var current = (float)(rankedPoints - currentRankPoints);

					recipe.pointsSliderText.text = $"{rankedPoints}/{nextRankPoints}";
					recipe.pointsSlider.value = current / total;
				}
				else
				{
					// With no Nxt rank the slider is full and the label shows only the points.
					recipe.pointsSliderText.text = $"{player.CollectionRank.CurrentPoints}";
					recipe.pointsSlider.value = 1f;
				}
			}
		}
	}
}
