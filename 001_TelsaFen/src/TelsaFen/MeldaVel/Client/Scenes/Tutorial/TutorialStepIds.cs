namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial {

    /// <summary>
    /// Deck lesson steps shown in the deck editor: the new ability card (DeckStep1Id) and the card
    /// that can be upgraded (DeckStep2Id).
    /// </summary>
    public static class TutorialStepIds {
        public const int TUTORIAL_STEP_AVAILABLE_ABILITY_UPGRADE = TutorialScenarios.DeckStep1Id;
        public const int TUTORIAL_STEP_AVAILABLE_ABILITY_OPTIMIZE = TutorialScenarios.DeckStep2Id;
    }
}
