/*
 * Builds one collection-rank row from a prefab under Resources, showing a localized title and
 * subtitle, the rank id and the points needed for that rank.
 */
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Meta;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Ranks.Views
{
	public class CollectionRankCellBehaviour : MonoBehaviour
	{
		private const string PrefabPath = "Ui/Prefabs/CollectionRanks/RankCellPrefab";
		
		[SerializeField] private Text titleText = null;
		[SerializeField] private Text subtitleText = null;
		[SerializeField] private Text subtitlePointsText = null;
		[SerializeField] private Text rankText = null;
		[SerializeField] private Image healthImage = null;
		
		/// <summary>
		/// Returns null when the prefab cannot be loaded or instantiated. The instance is placed at
		/// the origin with no parent, so the caller must attach it.
		/// </summary>
		public static GameObject NewInstance(RankedCollectionEntity entity)
		{
			var layoutPrefab = Resources.Load(PrefabPath) as GameObject;
			if (null != layoutPrefab)
			{
				var layout = Instantiate(layoutPrefab, Vector3.zero, Quaternion.identity);
				if (null != layout)
				{
					ApplyContent(layout, entity);
					return layout;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Does nothing when the layout lacks this component.
		/// </summary>
		public static void ApplyContent(GameObject layout, RankedCollectionEntity entity)
		{
			var catalog = Messages.UnsafeInstance().Catalog;
			
			var recipe = layout.GetComponent<CollectionRankCellBehaviour>();
			if (null != recipe)
			{
				recipe.titleText.text = catalog.GetString("Collection Rank");
				recipe.subtitleText.text = catalog.GetString("Points Required");
				// A rank requiring 500 points shows as "500+".
				recipe.subtitlePointsText.text = $"{entity.RankLayer.RequiredPoints}+";
				recipe.rankText.text = $"{entity.RankLayer.RankId}";
			}
		}
	}
}
