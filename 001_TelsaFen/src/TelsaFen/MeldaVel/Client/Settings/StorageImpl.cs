/*
 * Keeps every client setting in Unity PlayerPrefs under fixed string keys. Private helpers map
 * each type onto what PlayerPrefs can hold: bools as 0 or 1 ints, longs and times as decimal
 * strings, and lists as comma-joined strings. Each setter calls PlayerPrefs.Save. Keys that were
 * never set fall back to defaults: false, 0, null or an empty list, with four bools defaulting to
 * true. Tutorial steps, tutorial locks, analytics locks and the permissions layer build their keys
 * by appending an id or name to a prefix, so each id gets its own entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Settings
{
  /// <summary>
  /// IStorage kept in PlayerPrefs; every write is saved at once, so a new instance reads it back.
  /// </summary>
  public class StorageImpl : IStorage
  {
    /// <summary>
    /// The one instance the static Storage forwards to.
    /// </summary>
    public static readonly StorageImpl Instance = new StorageImpl();

    /// <summary>
    /// Any non-zero int reads as true. def applies only when the key is absent, and is stored as 1
    /// or 0.
    /// </summary>
    private static bool GetBool(string key, bool def = false) { return PlayerPrefs.GetInt(key, def ? 1 : 0) != 0; }
    private static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); PlayerPrefs.Save(); }
    private static int GetInt(string key) { return PlayerPrefs.GetInt(key, 0); }
    private static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); PlayerPrefs.Save(); }
    /// <summary>
    /// An absent key returns null, not an empty string.
    /// </summary>
    private static string GetString(string key) { return PlayerPrefs.GetString(key, null); }
    private static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); PlayerPrefs.Save(); }
    /// <summary>
    /// PlayerPrefs has no long type, so the value is stored as text. An absent or unparsable value
    /// reads as 0.
    /// </summary>
    private static long GetLong(string key) { long v; return long.TryParse(GetString(key), out v) ? v : 0; }
    private static void SetLong(string key, long value) { SetString(key, value.ToString()); }
    /// <summary>
    /// An unset key gives tick 0, which is DateTime.MinValue marked as UTC.
    /// </summary>
    private static DateTime GetTime(string key) { return new DateTime(GetLong(key), DateTimeKind.Utc); }
    /// <summary>
    /// The value is converted to UTC before its ticks are stored, so reading it back always yields
    /// a UTC DateTime.
    /// </summary>
    private static void SetTime(string key, DateTime value) { SetLong(key, value.ToUniversalTime().Ticks); }

    /// <summary>
    /// Depends on the token alone: a stored empty string counts as not authorized, just like an
    /// absent key.
    /// </summary>
    public bool Authorized { get { return !string.IsNullOrEmpty(Token); } }

    /// <summary>
    /// Wipes every key, including tutorial progress, locks and environment flags.
    /// </summary>
    public void Clear() { PlayerPrefs.DeleteAll(); PlayerPrefs.Save(); }

    /// <summary>
    /// Removes only these three keys. BattleTag, ArenaId and every other setting stay in place.
    /// </summary>
    public void ClearTokens()
    {
      PlayerPrefs.DeleteKey("player_index_id");
      PlayerPrefs.DeleteKey("token");
      PlayerPrefs.DeleteKey("battle_key");
      PlayerPrefs.Save();
    }

    public long PlayerIndexId { get { return GetLong("player_index_id"); } set { SetLong("player_index_id", value); } }
    public string Token { get { return GetString("token"); } set { SetString("token", value); } }
    public string BattleKey { get { return GetString("battle_key"); } set { SetString("battle_key", value); } }
    public string BattleTag { get { return GetString("battle_tag"); } set { SetString("battle_tag", value); } }
    public string ArenaId { get { return GetString("arena_id"); } set { SetString("arena_id", value); } }
    public long LastSelectedCreatureId { get { return GetLong("last_creature_id"); } set { SetLong("last_creature_id", value); } }
    public int LastSelectedCreatureTypeId { get { return GetInt("last_creature_type_id"); } set { SetInt("last_creature_type_id", value); } }
    public int LastLeagueRankId { get { return GetInt("last_league_rank_id"); } set { SetInt("last_league_rank_id", value); } }
    public int LastCollectionRankId { get { return GetInt("last_collection_rank_id"); } set { SetInt("last_collection_rank_id", value); } }
    public string LastCountryCode { get { return GetString("last_country_code"); } set { SetString("last_country_code", value); } }
    [Obsolete]
    public bool ShouldCompleteTutorialLocally { get { return GetBool("complete_tutorial_locally"); } set { SetBool("complete_tutorial_locally", value); } }

    public IEnumerable<long> CurrentAbilitiesIds
    {
      // For example, "12,,34" gives [12, 34], and an absent key gives an empty list. ToList parses
      // at once, so a non-numeric entry throws right here.
      get { return (GetString("current_abilities_ids") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList(); }
      // A null value is stored as an empty string, which reads back as an empty list. For example,
      // [5, 6] is stored as "5,6".
      set { SetString("current_abilities_ids", value == null ? string.Empty : string.Join(",", value)); }
    }

    public string TilesUrlFormat { get { return GetString("tiles_url_format"); } set { SetString("tiles_url_format", value); } }
    public bool IsMainSceneLoaded { get { return GetBool("main_scene_loaded"); } set { SetBool("main_scene_loaded", value); } }
    public bool IsMainStoryWatched { get { return GetBool("main_story_watched"); } set { SetBool("main_story_watched", value); } }
    public bool ArBattleOn { get { return GetBool("ar_battle_on"); } set { SetBool("ar_battle_on", value); } }
    public bool BattleDetailsDigits { get { return GetBool("battle_details_digits"); } set { SetBool("battle_details_digits", value); } }
    /// <summary>
    /// Sound, visibility on the map, vibration and deny_notify default to true when unset. The
    /// other bools default to false.
    /// </summary>
    public bool SoundEnabled { get { return GetBool("sound_enabled", true); } set { SetBool("sound_enabled", value); } }
    public bool VisibleOnMap { get { return GetBool("visible_on_map", true); } set { SetBool("visible_on_map", value); } }
    public bool VibrationIsOn { get { return GetBool("vibration_on", true); } set { SetBool("vibration_on", value); } }
    public bool IsDenyCameraUsage { get { return GetBool("deny_camera"); } set { SetBool("deny_camera", value); } }
    public bool IsDenyLocationUsage { get { return GetBool("deny_location"); } set { SetBool("deny_location", value); } }
    public bool IsDenyNotifyUsage { get { return GetBool("deny_notify", true); } set { SetBool("deny_notify", value); } }

    /// <summary>
    /// The key ends with the enum member's name, so renaming a PermissionType member makes its
    /// earlier stored value unreachable.
    /// </summary>
    public bool IsPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType type) { return GetBool("permissions_layer_" + type); }
    public void SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType type, bool isShowed) { SetBool("permissions_layer_" + type, isShowed); }

    public bool TutorialComplete { get { return GetBool("tutorial_complete"); } set { SetBool("tutorial_complete", value); } }
    public void CompleteTutorialStep(int id) { SetBool("tutorial_step_" + id, true); }
    /// <summary>
    /// Writes false rather than deleting the key. Either way TutorialStepCompleted then reads
    /// false.
    /// </summary>
    public void UncompleteTutorialStep(int id) { SetBool("tutorial_step_" + id, false); }
    public bool TutorialStepCompleted(int id) { return GetBool("tutorial_step_" + id); }
    /// <summary>
    /// Locks use their own prefix, separate from completion, so a step can be locked without being
    /// completed. No method here removes a lock short of Clear.
    /// </summary>
    public void LockTutorialStep(int stepId) { SetBool("tutorial_lock_" + stepId, true); }
    public bool IsTutorialStepLocked(int stepId) { return GetBool("tutorial_lock_" + stepId); }
    /// <summary>
    /// Analytics locks are keyed by string, so keys that differ only in case are stored as separate
    /// entries.
    /// </summary>
    public void LockAnalyticsTrackKey(string key) { SetBool("analytics_lock_" + key, true); }
    public bool IsAnalyticsTrackKeyLocked(string key) { return GetBool("analytics_lock_" + key); }

    public bool ForceGuest { get { return GetBool("force_guest"); } set { SetBool("force_guest", value); } }
    public bool EmptyAiEnabled { get { return GetBool("empty_ai"); } set { SetBool("empty_ai", value); } }
    public bool LocalEnv { get { return GetBool("local_env"); } set { SetBool("local_env", value); } }
    public bool PtrEnv { get { return GetBool("ptr_env"); } set { SetBool("ptr_env", value); } }
    public bool Eu1Env { get { return GetBool("eu1_env"); } set { SetBool("eu1_env", value); } }

    /// <summary>
    /// Stored as UTC ticks through SetTime, so an unset value reads as DateTime.MinValue.
    /// </summary>
    public DateTime RateMePopupLastPostponeTime { get { return GetTime("rate_me_postpone_time"); } set { SetTime("rate_me_postpone_time", value); } }
    public string RateMePopupLastDiscardVersion { get { return GetString("rate_me_discard_version"); } set { SetString("rate_me_discard_version", value); } }
    public bool RateMePopupComplete { get { return GetBool("rate_me_complete"); } set { SetBool("rate_me_complete", value); } }
    public int RateMePopupCounter { get { return GetInt("rate_me_counter"); } set { SetInt("rate_me_counter", value); } }
    /// <summary>
    /// Kept in PlayerPrefs like every other key, so this counter survives an app restart unless
    /// something resets it.
    /// </summary>
    public int WinsStreakSinceLastRateMePopupDuringSession { get { return GetInt("rate_me_wins_streak"); } set { SetInt("rate_me_wins_streak", value); } }
    public DateTime FbAuthPopupLastPostponeTime { get { return GetTime("fb_auth_postpone_time"); } set { SetTime("fb_auth_postpone_time", value); } }
    public int TotalBattlesPlayedSinceLastFbAuthPopupDuringSession { get { return GetInt("fb_auth_battles"); } set { SetInt("fb_auth_battles", value); } }
    public string FbAuthPopupLastDiscardVersion { get { return GetString("fb_auth_discard_version"); } set { SetString("fb_auth_discard_version", value); } }
    public int FbAuthPopupCounter { get { return GetInt("fb_auth_counter"); } set { SetInt("fb_auth_counter", value); } }
  }
}
