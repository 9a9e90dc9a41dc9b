namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial {

    /// <summary>
    /// Deck lesson steps shown from the ability details: after DeckStep1Id the pointer goes to the
    /// back button (DeckStep1aId), and DeckStep2Id waits for the upgrade to the next rank.
    /// </summary>
    public static class TutorialSteps {
        public const int BackBeforeTutorialDeckStep = TutorialScenarios.DeckStep1aId;
        public const int WaitingBeforeUpgradeNextRankStep = TutorialScenarios.DeckStep2Id;
    }
}
