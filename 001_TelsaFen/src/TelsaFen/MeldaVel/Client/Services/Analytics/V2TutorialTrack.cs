namespace TelsaFen.MeldaVel.Client.Services.Analytics
{
    /// <summary>
    /// Step ids of the tutorial battles for AnalyticsWrapper.TrackV2TutorialStep. They fill the
    /// gaps between the plain step numbers passed elsewhere (casts 3/4, 20, 33; the Main steps
    /// around each battle), and share their once-only locks, so none of those is reused.
    /// </summary>
    public enum V2TutorialTrack
    {
        BeginBattle = 2,
        EndBattle = 5,
        Battle2Start = 19,
        End2Battle = 21,
        Battle3Start = 32,
        End3Battle = 34,
        Battle4Start = 49,
        End4Battle = 52,
        Battle5Start = 60,
        End5Battle = 63
    }
}
