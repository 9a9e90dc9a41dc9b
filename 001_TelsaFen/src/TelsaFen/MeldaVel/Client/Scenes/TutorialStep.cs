using TelsaFen.MeldaVel.Client.Scenes.Tutorial;

namespace TelsaFen.MeldaVel.Client.Scenes {

  /// <summary>
  /// Steps that open the shop and the leaderboard before the whole tutorial is complete. The shop
  /// opens with step 13, which the fifth tutorial battle completes (as the shop's root layer checks).
  /// </summary>
  public static class TutorialStep {
    public const int PurchaseTutorial = 13;
    public const int LeaderboardOpen = TutorialScenarios.DeckStep2Id + 2;
  }
}
