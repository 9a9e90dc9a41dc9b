/*
 * Builds a league card from a prefab under Resources: the league title, the required Elo points, a
 * colour overlay and background chosen by league id, and a row of ability previews. A null entity
 * yields a placeholder card with fixed localized texts, id 0 styling and four empty previews. Each
 * fill clears the preview row before adding cards, so ApplyContent can be run again on the same
 * layout.
 */
using System;
using System.Linq;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Meta;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Ranks.Views
{
	public class LeagueCellViewBehaviour : MonoBehaviour
	{
		private const string PrefabPath = "Ui/Prefabs/LeagueElement";
		
		/// <summary>
		/// League id for which no ability previews are built at all, neither real nor empty.
		/// </summary>
		private const int EmptyLeagueId = 1;
		/// <summary>
		/// Number of preview slots filled for any league other than EmptyLeagueId.
		/// </summary>
		private const int MaxPreviewAbilities = 4;
		
		[SerializeField] private Image backgroundImage = null;
		[SerializeField] private Image backgroundGradientImage = null;
		[SerializeField] private Text titleText = null;
		[SerializeField] private Image battleExpImage = null;
		[SerializeField] private Text battleExpText = null;
		[SerializeField] private Text battleExpValueText = null;
		[SerializeField] private GameObject cardsLayout = null;

		public static GameObject NewInstance(RankedLeagueEntity entity)
		{
			return NewInstance(entity, Vector3.zero, Quaternion.identity, null);
		}
		
		/// <summary>
		/// Returns null when the prefab cannot be loaded or instantiated; the one-argument overload
		/// places the card at the origin with no parent.
		/// </summary>
		public static GameObject NewInstance(RankedLeagueEntity entity, Vector3 position, Quaternion rotation, Transform parent)
		{
			var layoutPrefab = Resources.Load(PrefabPath) as GameObject;
			if (null != layoutPrefab)
			{
				var layout = Instantiate(layoutPrefab, position, rotation, parent);
				if (null != layout)
				{
					ApplyContent(layout, entity);
					return layout;
				}
			}
			
			return null;
		}
		
		public static void ApplyContent(GameObject layout, RankedLeagueEntity entity)
		{
			var catalog = Messages.UnsafeInstance().Catalog;
			
			var behaviour = layout.GetComponent<LeagueCellViewBehaviour>();
			if (null != behaviour)
			{
				if (null != entity)
				{
					// Handle existing league.
					var leagueId = entity.RankLayer.LeagueId;
					behaviour.titleText.text = Leagues.FetchTitleById(leagueId);
					behaviour.battleExpValueText.text = $"{entity.RankLayer.RequiredEloPoints}+";
					behaviour.battleExpText.text = catalog.GetString("Battle Experience");

					behaviour.backgroundGradientImage.color = FetchGradientOverlayForLeagueId(leagueId);
					
					// The sprite is assigned whenever the observable emits, which may be after
					// ApplyContent has returned.
					Leagues.FetchCellBackgroundForLeagueId(leagueId)
						.Subscribe(s => behaviour.backgroundImage.sprite = s);
					
					// Clear children.
					RichTransform.ClearUnsafe(behaviour.cardsLayout.transform);

					// Requires an AvailableAbilities object with a non-empty Abilities list and a
					// league other than EmptyLeagueId. Otherwise the else branch decides between
					// four empty slots and none.
					if (null != entity.AvailableAbilities && !entity.AvailableAbilities.Abilities.IsNullOrEmpty() && leagueId != EmptyLeagueId)
					{
						var abilities = entity.AvailableAbilities.Abilities;
						// At most MaxPreviewAbilities abilities are kept, in list order.
						var filteredAbilities = abilities.CountSafe() > MaxPreviewAbilities 
							? abilities.Take(MaxPreviewAbilities).ToList()
							: abilities.ToList();
						
						// Every slot is filled here: real abilities first, then null placeholders,
						// so 2 abilities give 2 cards and 2 empty cards.
						for (var i = 0; i < MaxPreviewAbilities; i++)
						{
							if (filteredAbilities.CountSafe() >= (i + 1))
							{
								var ability = filteredAbilities[i];
								var cardLayout = CardViewBehaviour.NewInstance(ability,
									CardViewBehaviour.PrefabType.LeaguePreview);
								
								// Passing true keeps the card's world position, so its local
								// position is recomputed against cardsLayout. The scale is then
								// reset, and only the local z is zeroed, keeping x and y.
								cardLayout.transform.SetParent(behaviour.cardsLayout.transform, true);
								cardLayout.transform.localScale = Vector3.one;
								
								// Handle the height override.
								var localX = cardLayout.transform.localPosition.x;
								var localY = cardLayout.transform.localPosition.y;
								cardLayout.transform.localPosition = new Vector3(localX, localY, 0f);
							}
							else
							{
								var cardLayout = CardViewBehaviour.NewInstance(null,
									CardViewBehaviour.PrefabType.LeaguePreview);

								cardLayout.transform.SetParent(behaviour.cardsLayout.transform, true);
								cardLayout.transform.localScale = Vector3.one;

								// Handle the height override.
								var localX = cardLayout.transform.localPosition.x;
								var localY = cardLayout.transform.localPosition.y;
								cardLayout.transform.localPosition = new Vector3(localX, localY, 0f);
							}
						}
					}
					else
					{
						// Abilities are missing or empty here. Other leagues get four empty slots,
						// while EmptyLeagueId leaves the row empty.
						if (leagueId != EmptyLeagueId)
						{
							for (var i = 0; i < 4; i++)
							{
								var cardLayout = CardViewBehaviour.NewInstance(null,
									CardViewBehaviour.PrefabType.LeaguePreview);
								
								cardLayout.transform.SetParent(behaviour.cardsLayout.transform, true);
								cardLayout.transform.localScale = Vector3.one;

								// Handle the height override.
								var localX = cardLayout.transform.localPosition.x;
								var localY = cardLayout.transform.localPosition.y;
								cardLayout.transform.localPosition = new Vector3(localX, localY, 0f);
							}
						}
					}
				}
				else
				{
					// Populate empty caller.
					GameObjects.NotActive(behaviour.battleExpValueText.gameObject,
						behaviour.battleExpImage.gameObject);
					
					// Placeholder card: the value text and icon are hidden, and styling uses id 0,
					// which falls to the default overlay colour.
					behaviour.titleText.text = catalog.GetString("Coming Soon");
					behaviour.battleExpText.text = catalog.GetString("Next Season");

					behaviour.backgroundGradientImage.color = FetchGradientOverlayForLeagueId(0);
					
					Leagues.FetchCellBackgroundForLeagueId(0)
						.Subscribe(s => behaviour.backgroundImage.sprite = s);
					
					// Clear children.
					RichTransform.ClearUnsafe(behaviour.cardsLayout.transform);

					// Add the item.
					for (var i = 0; i < 4; i++)
					{
						var cardLayout = CardViewBehaviour.NewInstance(null,
							CardViewBehaviour.PrefabType.LeaguePreview);

						cardLayout.transform.SetParent(behaviour.cardsLayout.transform, true);
						cardLayout.transform.localScale = Vector3.one;

						// Handle the height override.
						var localX = cardLayout.transform.localPosition.x;
						var localY = cardLayout.transform.localPosition.y;
						cardLayout.transform.localPosition = new Vector3(localX, localY, 0f);
					}
				}
			}
		}

		/// <summary>
		/// Maps league ids 1 to 6 to fixed overlay colours; any other id, including the
		/// placeholder's 0, gets the default colour.
		/// </summary>
		private static Color FetchGradientOverlayForLeagueId(int leagueId)
		{
			switch (leagueId)
			{
				case 1: 
					ColorUtility.TryParseHtmlString("#119C9CFF", out var a);
					return a;
				
				case 2: 
					ColorUtility.TryParseHtmlString("#9DE2FFFF", out var b);
					return b;

				case 3: 
					ColorUtility.TryParseHtmlString("#DE2A00FF", out var c);
					return c;

				case 4: 
					ColorUtility.TryParseHtmlString("#FFF09EFF", out var d);
					return d;

				case 5: 
					ColorUtility.TryParseHtmlString("#D8FF92FF", out var e);
					return e;

				case 6: 
					ColorUtility.TryParseHtmlString("#92F6FFFF", out var f);
					return f;

				default:
					ColorUtility.TryParseHtmlString("#AE15A7FF", out var g);
					return g;
			}
		}
	}
}
