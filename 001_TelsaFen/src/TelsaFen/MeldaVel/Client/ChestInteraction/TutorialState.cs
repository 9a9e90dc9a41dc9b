/*
 * Gives the chest lesson steps consecutive ids that start one past
 * TutorialScenarios.Step.UpgradeArmorEnd, so OpenPutBox is UpgradeArmorEnd + 9. Adding a step in
 * the middle shifts every later id, and any step stored under the old ids in PlayerPrefs would no
 * longer match.
 */
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;

namespace TelsaFen.MeldaVel.Client.MiniGames.TreasureIslands
{
    /// <summary>
    /// Chest lesson steps that opening a chest completes, numbered after TutorialScenarios.Step.
    /// </summary>
    public static class TutorialState
    {
        public const int OpenChestBox = TutorialScenarios.Step.UpgradeArmorEnd + 1;
        public const int ClaimChestBox = OpenChestBox + 1;
        public const int OpenBonusChest = ClaimChestBox + 1;
        public const int ClaimChestForMissionMarker = OpenBonusChest + 1;
        public const int StartChestMission = ClaimChestForMissionMarker + 1;
        public const int ClaimChestForBox = StartChestMission + 1;
        public const int PutBox = ClaimChestForBox + 1;
        public const int ClaimChestForPutBox = PutBox + 1;
        public const int OpenPutBox = ClaimChestForPutBox + 1;
    }
}
