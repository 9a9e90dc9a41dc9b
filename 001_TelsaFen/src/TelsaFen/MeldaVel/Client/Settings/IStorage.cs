/*
 * Declares the contract for a client-side store of account tokens, battle and selection details,
 * user preferences, environment switches, tutorial progress and popup counters. Most values are
 * plain get/set properties. Authorized is read-only, so callers cannot assign it; its value comes
 * from the implementation. Per-key state goes through paired methods instead. Tutorial steps are
 * marked, unmarked, locked and queried by integer id, analytics keys are locked and queried by
 * string, and permission layers are handled by permission type.
 */
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using System;
using System.Collections.Generic;

namespace TelsaFen.MeldaVel.Client.Settings
{
  public interface IStorage
  {
    bool Authorized { get; }

    void Clear();

    void ClearTokens();

    long PlayerIndexId { get; set; }

    string Token { get; set; }

    string BattleKey { get; set; }

    string BattleTag { get; set; }

    string ArenaId { get; set; }

    long LastSelectedCreatureId { get; set; }

    int LastSelectedCreatureTypeId { get; set; }

    int LastLeagueRankId { get; set; }

    int LastCollectionRankId { get; set; }

    string LastCountryCode { get; set; }

    [Obsolete]
    bool ShouldCompleteTutorialLocally { get; set; }

    IEnumerable<long> CurrentAbilitiesIds { get; set; }

    string TilesUrlFormat { get; set; }

    bool IsMainSceneLoaded { get; set; }

    bool IsMainStoryWatched { get; set; }

    bool ArBattleOn { get; set; }

    bool BattleDetailsDigits { get; set; }

    bool SoundEnabled { get; set; }

    bool VisibleOnMap { get; set; }

    bool VibrationIsOn { get; set; }

    bool IsDenyCameraUsage { get; set; }

    bool IsDenyLocationUsage { get; set; }

    bool IsDenyNotifyUsage { get; set; }

    bool IsPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType type);

    void SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType type, bool isShowed);

    bool TutorialComplete { get; set; }

    void CompleteTutorialStep(int id);

    void UncompleteTutorialStep(int id);

    bool TutorialStepCompleted(int id);

    /// <summary>
    /// Locking is a separate set of state from completion, keyed by stepId through LockTutorialStep
    /// and IsTutorialStepLocked.
    /// </summary>
    void LockTutorialStep(int stepId);

    bool IsTutorialStepLocked(int stepId);

    void LockAnalyticsTrackKey(string key);

    bool IsAnalyticsTrackKeyLocked(string key);

    bool ForceGuest { get; set; }

    bool EmptyAiEnabled { get; set; }

    bool LocalEnv { get; set; }

    bool PtrEnv { get; set; }

    bool Eu1Env { get; set; }

    /// <summary>
    /// The two popup groups mirror each other. Each keeps a last postpone time, a last discard
    /// version string and a counter, plus a per-session tally that counts wins in one group and
    /// battles played in the other.
    /// </summary>
    DateTime RateMePopupLastPostponeTime { get; set; }

    string RateMePopupLastDiscardVersion { get; set; }

    bool RateMePopupComplete { get; set; }

    int RateMePopupCounter { get; set; }

    int WinsStreakSinceLastRateMePopupDuringSession { get; set; }

    DateTime FbAuthPopupLastPostponeTime { get; set; }

    int TotalBattlesPlayedSinceLastFbAuthPopupDuringSession { get; set; }

    string FbAuthPopupLastDiscardVersion { get; set; }

    int FbAuthPopupCounter { get; set; }
  }
}
