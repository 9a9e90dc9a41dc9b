/*
 * Builds a fixed list of localized gameplay hints when constructed and hands out one at random on
 * each read of Random.
 */
using System.Collections.Generic;
using NGettext;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes
{
    class HintController
    {
        private readonly List<string> hintMessages = new List<string>();

        public HintController(ICatalog catalog)
        {
            hintMessages.Add(catalog.GetString("Every Arosaur possesses a unique Mystical ability."));
            hintMessages.Add(catalog.GetString("Unique Mystical abilities are more effective than Rare or Common."));
            hintMessages.Add(catalog.GetString("Special Attacks cost only One Mana, folding the Abilities you have swiped through."));
            hintMessages.Add(catalog.GetString("Special Attack's damage increases depending on how many Abilities you have used for it."));
            hintMessages.Add(catalog.GetString("Even if you don't have enough mana to use an ability, you can always perform a Special Attack consisting of those abilities."));
            hintMessages.Add(catalog.GetString("Reducing the opponent's armor makes your attacks much more effective."));
            hintMessages.Add(catalog.GetString("If the opponent have reduced your attack, the best choice is to use defensive abilities to reduce as much incoming damage as possible."));
            hintMessages.Add(catalog.GetString("Special Attack's damage is increased by your Collection Level."));
            hintMessages.Add(catalog.GetString("To perform a Special Attack simply swipe through identical Abilities with your finger."));
        }

        public string Random
        {
            get
            {
                // Unity's integer Range excludes its maximum, so with the nine hints the index is
                // 0 through 8. An empty list yields an empty string.
                return hintMessages.Count == 0 ? string.Empty : hintMessages[UnityEngine.Random.Range(0, hintMessages.Count)];
            }
        }
    }
}
