/*
 * Supplies the tutorial's display strings: each method hands one fixed English sentence to
 * GetString and returns what the message catalog gives back, except EmptyText, which returns an
 * empty string with no lookup. TutorialScenarios calls these while building its step queues, so
 * every queue holds the text as looked up at build time.
 */
namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial {
    using TelsaFen.MeldaVel.Client.Util;

    /// <summary>
    /// Nothing is cached; every call repeats the catalog lookup through Messages.
    /// </summary>
    public static class TutorialTexts {
        public static string MainStep1Text() {
            return GetString("Welcome to League of Arosaurs!");
        }

        public static string MainStep2Text() {
            return GetString("Let’s go on a treasure hunt!");
        }

        public static string MainStep3Text() {
            return GetString("You got a new Ability! Learn what it’s capable of in the description.");
        }

        public static string MainStep3aText() {
            return GetString("Let’s clash in a couple of training battles!");
        }

        public static string MainStep4Text() {
            return GetString("Upgrade your Abilities to make your deck stronger!");
        }

        public static string MainStep4p1Text() {
            return GetString("Slide the screen with your finger to unveil other Arosaurs!");
        }

        /// <summary>
        /// Dequeued last in the main tutorial, as the text of MainStep9Id.
        /// </summary>
        public static string MainStep5Text() {
            return GetString("Augmented Reality mode can be turned on by tapping this tumbler. Tap again to turn it off.");
        }

        public static string MainStep1ChestText() {
            return GetString("Don’t forget to collect the trophies after you defeat an enemy!");
        }

        public static string MainStep2ChestText() {
            return GetString("Look, new chest appeared on the map!");
        }

        /// <summary>
        /// Text of the first battle step, ArenaStep2Id of Battle1Id.
        /// </summary>
        public static string BattleStep1Text() {
            return GetString("Tap an Ability to cast it.");
        }

        public static string BattleStep2p1Text() {
            return GetString("Casting abilities costs Mana.");
        }

        public static string BattleStep2p2Text() {
            return GetString("Abilities with a Sword icon deal damage. Try to beat me with them.");
        }

        public static string BattleStep3Text() {
            return GetString("Abilities with a Shield icon buff you for a short period of time.");
        }

        public static string BattleStep4Text() {
            return GetString("Abilities with a Skull icon debuff your enemy for a short period of time.");
        }

        public static string BattleStep6Text() {
            return GetString("Swiping identical abilities unleashes a special attack. Сosts one mana. Damage depends on quantity of used abilities.");
        }

        public static string BattleStep7Text() {
            return GetString("Tapping and holding on an ability allows you to move it’s position!");
        }

        public static string BattleStep8Text() {
            return GetString("Now, let’s see what you have learned. I will fight you at my full force!");
        }

        public static string MapStepText() {
            return GetString("There’s a chest right nearby! Tap to open it.");
        }

        /// <summary>
        /// Skips GetString, so Messages is not touched when this is called.
        /// </summary>
        public static string EmptyText() {
            return string.Empty;
        }

        public static string Deck1Text() {
            return GetString("You have received a new ability — “Wind Shield”. Let’s proceed to the next battle to try it out!");
        }

        /// <summary>
        /// The English literal is the only argument passed to Catalog.GetString, so editing any
        /// sentence above changes what the catalog is asked for; Messages.UnsafeInstance is called
        /// with null on every lookup.
        /// </summary>
        private static string GetString(string text) {
            return Messages.UnsafeInstance(null).Catalog.GetString(text);
        }
    }
}
