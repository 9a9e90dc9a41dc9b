/*
 * Builds and fills one leaderboard row from a player record. NewInstance loads the row prefab from
 * Resources, instantiates it and passes it to ApplyContent. ApplyContent writes texts, the
 * alternating background color, the selection highlight, the place decoration and the flag into
 * the serialized child references of the row's TopCellViewBehaviour. ApplyContent can also refill
 * an existing row. Texts and colors change at once, but the place and flag sprites load
 * asynchronously and appear only when their loads finish.
 */
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;
using NGettext;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Top.Views {
  public class TopCellViewBehaviour : MonoBehaviour {
    /// <summary>
    /// Resources path of the row prefab; the prefab needs a TopCellViewBehaviour on its root, or
    /// ApplyContent leaves the row unfilled.
    /// </summary>
    private const string PrefabPath = "Ui/Prefabs/LeaderboardElementPrefab";

    private const string FirstPlaceImagePath = "Ui/Scenes/Leaderboard/GoldPlace";

    private const string SecondPlaceImagePath = "Ui/Scenes/Leaderboard/SilverPlace";

    private const string ThirdPlaceImagePath = "Ui/Scenes/Leaderboard/BronzePlace";

    private const string DefaultPlaceImagePath = "Ui/Scenes/Leaderboard/Place";

    /// <summary>
    /// Format for flag sprite paths with the country code in place of {0}, e.g. "DE" gives
    /// Ui/Scenes/Leaderboard/Flags/DE@3x.
    /// </summary>
    private const string FlatImageFmt = "Ui/Scenes/Leaderboard/Flags/{0}@3x";

    /// <summary>
    /// Code used for the flag when the player has no country code.
    /// </summary>
    private const string DefaultCountryCode = "WW";

    [SerializeField]
    private Image selectionImage;

    [SerializeField]
    private Image numberOverlayImage;

    [SerializeField]
    private Text numberText;

    [SerializeField]
    private Image countryImage;

    [SerializeField]
    private Text displayNameText;

    [SerializeField]
    private Text leagueText;

    [SerializeField]
    private Text collectionRankText;

    [SerializeField]
    private Text battleExpText;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Outline placeOutline;

    [SerializeField]
    private Color oddColor = Color.white;

    [SerializeField]
    private Color evenColor = Color.white;

    [SerializeField]
    private Color firstPlaceOutlineColor = Color.white;

    [SerializeField]
    private Color secondPlaceOutlineColor = Color.white;

    [SerializeField]
    private Color thirdPlaceOutlineColor = Color.white;

    [SerializeField]
    private Color defaultPlaceOutlineColor = Color.white;

    /// <summary>
    /// Returns the new row, or null when the prefab cannot be loaded. The row is created at the
    /// origin with no parent, so the caller must parent and lay it out; position is the 1-based
    /// place shown in the row.
    /// </summary>
    public static GameObject NewInstance(int position, PlayerEntity entity, bool isSelected) {
      GameObject gameObject = Resources.Load(PrefabPath) as GameObject;

      if ((null != gameObject)) {
        GameObject gameObject2 = Instantiate(gameObject, Vector3.zero, Quaternion.identity);

        if ((null != gameObject2)) {
          ApplyContent(gameObject2, position, entity, isSelected);
          return gameObject2;
        }
      }

      return null;
    }

    public static void ApplyContent(GameObject layout, int position, PlayerEntity player, bool isSelected) {
      TopCellViewBehaviour behaviour = layout.GetComponent<TopCellViewBehaviour>();

      // A layout without the behaviour is left untouched.
      if ((null != behaviour)) {
        if (isSelected) {
          GameObjects.Active(behaviour.selectionImage.gameObject);
        }
        else {
          GameObjects.NotActive(behaviour.selectionImage.gameObject);
        }

        ICatalog catalog = Util.Messages.UnsafeInstance().Catalog;
        // A null or empty display name is replaced by the translated "Unknown" text.
        string displayName = (string.IsNullOrEmpty(player.DisplayName) ? catalog.GetString("Unknown") : player.DisplayName);
            behaviour.numberText.text = position.ToString();
            behaviour.displayNameText.text = displayName;
            behaviour.leagueText.text = Leagues.FetchTitleById(player.EloRank.Current.LeagueId);
            behaviour.collectionRankText.text = player.CollectionRank.Current.RankId.ToString();
            behaviour.battleExpText.text = player.EloRank.CurrentPoints.ToString();
            // Rows alternate by place: place 1 uses oddColor, place 2 evenColor, place 3 oddColor
            // again.
            behaviour.backgroundImage.color = (position % 2 == 0 ? behaviour.evenColor : behaviour.oddColor);
            behaviour.LoadDecorForPlace(position);
            behaviour.LoadCountryImage(player.CountryCode);
      }
    }

    public void LoadDecorForPlace(int position) {
      string path;
      Color color;

      // Only places 1 to 3 get their own sprite and outline color; every other value, including 0
      // or negatives, uses the default pair.
      switch (position) {
        case 1:
          path = FirstPlaceImagePath;
          color = firstPlaceOutlineColor;
          break;
        case 2:
          path = SecondPlaceImagePath;
          color = secondPlaceOutlineColor;
          break;
        case 3:
          path = ThirdPlaceImagePath;
          color = thirdPlaceOutlineColor;
          break;
        default:
          path = DefaultPlaceImagePath;
          color = defaultPlaceOutlineColor;
          break;
      }

      // The outline color applies immediately, while the sprite is assigned later, once the
      // asynchronous load completes.
      placeOutline.effectColor = color;
      Resources.LoadAsync<Sprite>(path).AsObservable()
        .Where((r) => {
          return (null != (object)r);
        }).Subscribe((r) => {
          ResourceRequest request = r as ResourceRequest;
          Sprite sprite = request.asset as Sprite;
          numberOverlayImage.sprite = sprite;
        });
    }

    public void LoadCountryImage(string countryCode) {
      // Starts from the default flag path and switches to the player's code only when that code is
      // non-empty.
      string path = string.Format(FlatImageFmt, DefaultCountryCode);

      if (!string.IsNullOrEmpty(countryCode)) {
        path = string.Format(FlatImageFmt, countryCode);
      }

      Resources.LoadAsync<Sprite>(path).AsObservable()
        .Where((r) => {
          return (null != (object)r);
        }).Subscribe((r) => {
          ResourceRequest request = r as ResourceRequest;
          Sprite sprite = request.asset as Sprite;
          countryImage.sprite = sprite;
        });
    }
  }
}
