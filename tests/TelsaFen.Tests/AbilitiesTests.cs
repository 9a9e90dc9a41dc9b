using System.Collections.Generic;
using System.Linq;
using Example;
using TelsaFen.MeldaVel.Client.Scenes.Abilities;
using TelsaFen.MeldaVel.Client.Scenes.Abilities.Views;
using TelsaFen.MeldaVel.Client.Scenes.Ranks.Views;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TelsaFen.Tests
{
  /// <summary>The front scene's objects by their path below the scene's root (scene placeholders are named after their fields).</summary>
  internal static class Front
  {
    public static Transform At(string path)
    {
      return Host.FrontScene().GetRootGameObjects().Select(r => r.transform.Find(path)).First(t => t != null);
    }

    public static string Text(string path)
    {
      return At(path).GetComponent<Text>().text;
    }

    public static List<T> Under<T>(string path) where T : Component
    {
      return At(path).GetComponentsInChildren<T>(false).ToList();
    }
  }

  public class AbilitiesTests
  {
    private static StandardCardViewBehaviour Card(string layout, long abilityId)
    {
      return Front.Under<StandardCardViewBehaviour>("editLayer/" + layout).Single(c => c.CurrentAbility.Id == abilityId);
    }

    private static List<long> Deck()
    {
      return Front.Under<StandardCardViewBehaviour>("editLayer/currentDeckLayout").Select(c => c.CurrentAbility.Id).ToList();
    }

    [Fact]
    public void DeckEditorFillsAnEmptySlotSwapsACardAndSavesTheDeckOnBack()
    {
      using (var game = new Game(start: false))
      {
        List<long> saved = null;
        game.Server.Guest((p, cs, abs) => cs[0].ActiveAbilities.Remove(cs[0].ActiveAbilities.Last()));
        game.Start();
        game.RunToScene("Main", 30);
        game.Tap("OnCollectionClick");
        game.RunToScene("Abilities");
        Assert.True(game.RunUntil(() => Deck().Count == 4));
        var before = Deck();
        Assert.Single(Front.Under<EmptyCardViewBehaviour>("editLayer/currentDeckLayout"));

        // Ability 99 (type 3) goes into the empty slot.
        Card("collectionDeckLayout", 99).OnInnerButtonClick();
        game.Run(0.3);
        Assert.Equal("Rank 1", Front.Text("abilityDetailsLayer/rankText"));
        Assert.Equal("Attack", Front.Text("abilityDetailsLayer/typeText"));
        Assert.Single(Front.Under<AbilityEffectViewBehaviour>("abilityDetailsLayer/effectsContentLayout"));
        game.Tap("OnInnerActionClick");
        Front.Under<EmptyCardViewBehaviour>("editLayer/currentDeckLayout").Single().OnInnerButtonClick();
        game.Run(0.5);
        Assert.Equal(before.Concat(new long[] { 99 }), Deck().OrderBy(x => x == 99 ? 1 : 0));

        System.Console.WriteLine(game.Screen());
        game.Tap("OnBackButtonClick");
        game.RunToScene("Main");
        game.Server.Guest((p, cs, abs) => saved = cs[0].ActiveAbilities.ToList());
        Assert.Contains(99L, saved);
      }
    }
  }
}
