/*
 * Builds a section-title row from a prefab under Resources and sets its text to the given title.
 * NewInstance returns null when the prefab cannot be loaded or instantiated, and ApplyContent does
 * nothing on a layout without this component.
 */
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Ranks.Views
{
	public class NextRanksCellBehaviour : MonoBehaviour
	{
		private const string PrefabPath = "Ui/Prefabs/CollectionRanks/SectionTitleCellPrefab";
		
		[SerializeField] private Text titleText = null;
		
		public static GameObject NewInstance(string title)
		{
			var layoutPrefab = Resources.Load(PrefabPath) as GameObject;
			if (null != layoutPrefab)
			{
				var layout = Instantiate(layoutPrefab, Vector3.zero, Quaternion.identity);
				if (null != layout)
				{
					ApplyContent(layout, title);
					return layout;
				}
			}
			
			return null;
		}
		
		public static void ApplyContent(GameObject layout, string title)
		{
			var recipe = layout.GetComponent<NextRanksCellBehaviour>();
			if (null != recipe)
			{
				recipe.titleText.text = title;
			}
		}
	}
}
