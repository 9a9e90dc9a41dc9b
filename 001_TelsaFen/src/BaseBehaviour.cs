/*
 * Gives scene behaviours shared access to persistent storage, the scene argument singleton, the
 * message catalog and the HTTP executor, and lets them switch quality levels. Storage stays null
 * until a subclass calls Initialize, as InboxBehaviour does in Awake. The other helpers resolve
 * their singletons on every access.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

using UniRx;

using NGettext;

using TelsaFen.MeldaVel.Client.Scenes;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Settings;


/// <summary>
/// Provides basic interface for Unity behaviours.
/// </summary>
public abstract class BaseBehaviour : MonoBehaviour {

  protected BaseBehaviour() : base() {
  }

  /// <summary>
  /// Must run before Storage is read; it caches StorageImpl.Instance in the property.
  /// </summary>
  protected void Initialize() {
    Storage = StorageImpl.Instance;
  }

  /// <summary>
  /// Takes an index into Unity's list of quality levels, such as MainQualitySettingsLevel or
  /// ArQualitySettingsLevel.
  /// </summary>
  protected void SetQuality(int qualityLevel) {
    QualitySettings.SetQualityLevel(qualityLevel);
  }

  protected IStorage Storage { get; private set; }

  protected TelsaFen.MeldaVel.Client.Scenes.ArgsBehaviour Args {
    get {
      return TelsaFen.MeldaVel.Client.Scenes.ArgsBehaviour.Instance;
    }
  }

  protected ICatalog Catalog {
    get {
      return TelsaFen.MeldaVel.Client.Util.Messages.UnsafeInstance(null).Catalog;
    }
  }

  public static IObservable<ResultWrapper>
      ExecuteRaw(BaseHttpRequest request, bool isForceUrl = true) {
    return Executor.ExecuteRaw(request, isForceUrl);
  }

  protected IObservable<T> Execute<T>(BaseHttpRequest request,
      bool isForceUrl = true, bool forceRefreshCache = false) where T : Thrift.Protocol.TBase, new() {
    return Executor.Execute<T>(request, isForceUrl, forceRefreshCache: forceRefreshCache);
  }

  /// <summary>
  /// The reply type is inferred from the request class.
  /// </summary>
  [OverloadResolutionPriority(1)]
  protected IObservable<T> Execute<T>(IEmits<T> request,
      bool isForceUrl = true) where T : Thrift.Protocol.TBase, new() {
    // With priority 1, the compiler picks this overload over the BaseHttpRequest one when a
    // request fits both, so the reply type comes from the request.
    return Executor.Execute(request, isForceUrl);
  }

  /// <summary>
  /// These indices are passed to SetQuality, so they must match the order of the quality levels set
  /// up in the project.
  /// </summary>
  public const int MainQualitySettingsLevel = 0;
  public const int ArQualitySettingsLevel = 1;

} // class BaseBehaviour
