namespace TelsaFen.MeldaVel.Client.Services.Analytics
{
    /// <summary>
    /// TrackV2TutorialStep id for the upgradeable card pointed at in the deck, right after the deck
    /// pointer (43) of the main scene.
    /// </summary>
    public static class TutorialStepV2
    {
        public const int TUTORIAL_STEP_V2_SKILLS_IN_SQUAD_PAGE_COMPLETION = 44;
    }
}
