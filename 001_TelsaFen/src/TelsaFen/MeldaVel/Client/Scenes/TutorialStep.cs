using TelsaFen.MeldaVel.Client.Scenes.Tutorial;

namespace TelsaFen.MeldaVel.Client.Scenes {

  /// <summary>
  /// Steps that open the shop and the leaderboard before the whole tutorial is complete, numbered
  /// right after DeckStep2Id.
  /// </summary>
  public static class TutorialStep {
    public const int PurchaseTutorial = TutorialScenarios.DeckStep2Id + 1;
    public const int LeaderboardOpen = PurchaseTutorial + 1;
  }
}
