/*
 * Gives the rest of the game static access to its saved settings by forwarding each member to the
 * StorageImpl singleton, so every read and write lands in the same store. Tutorial steps are kept
 * per id. The permissions layer is remembered per PermissionType.
 */
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;

/// <summary>
/// Static access to the stored settings (MainBehaviour imports it with "using static"); every
/// member reads and writes StorageImpl.Instance.
/// </summary>
public static class Storage {

  /// <summary>
  /// This is resolved on each access and always returns the same StorageImpl.Instance. Replacing it
  /// would move every member below to another store at once.
  /// </summary>
  private static IStorage Impl {
    get { return StorageImpl.Instance; }
  }

  public static bool TutorialComplete { get { return Impl.TutorialComplete; } set { Impl.TutorialComplete = value; } }

  public static bool TutorialStepCompleted(int id) { return Impl.TutorialStepCompleted(id); }

  public static void CompleteTutorialStep(int id) { Impl.CompleteTutorialStep(id); }

  public static bool IsPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType type) { return Impl.IsPermissionsLayerShowed(type); }

  public static void SetPermissionsLayerShowed(PermissionsLayerBehaviour.PermissionType type, bool isShowed) { Impl.SetPermissionsLayerShowed(type, isShowed); }

  public static bool IsDenyNotifyUsage { get { return Impl.IsDenyNotifyUsage; } set { Impl.IsDenyNotifyUsage = value; } }

  public static bool IsDenyCameraUsage { get { return Impl.IsDenyCameraUsage; } set { Impl.IsDenyCameraUsage = value; } }

  public static bool IsDenyLocationUsage { get { return Impl.IsDenyLocationUsage; } set { Impl.IsDenyLocationUsage = value; } }

  public static long LastSelectedCreatureId { get { return Impl.LastSelectedCreatureId; } set { Impl.LastSelectedCreatureId = value; } }

  /// <summary>
  /// ArBattleOn, EmptyAiEnabled and VisibleOnMap are read-only here, although StorageImpl has
  /// setters for all three.
  /// </summary>
  public static bool ArBattleOn { get { return Impl.ArBattleOn; } }

  public static bool EmptyAiEnabled { get { return Impl.EmptyAiEnabled; } }

  public static bool VisibleOnMap { get { return Impl.VisibleOnMap; } }

  public static string LastCountryCode { get { return Impl.LastCountryCode; } set { Impl.LastCountryCode = value; } }

  public static int LastLeagueRankId { get { return Impl.LastLeagueRankId; } set { Impl.LastLeagueRankId = value; } }

  public static int LastCollectionRankId { get { return Impl.LastCollectionRankId; } set { Impl.LastCollectionRankId = value; } }

} // class Storage
