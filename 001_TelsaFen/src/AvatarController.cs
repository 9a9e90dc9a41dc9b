/*
 * Shows a player's avatar in a RawImage. It looks up the player's image URL, downloads the texture
 * and crops it, and falls back to a creature battle icon when there is no URL or the lookup fails.
 * Downloads go through two static dictionaries, one for finished textures and one for requests
 * still in flight, both keyed by URL and shared by every instance. Each instance keeps its
 * subscriptions and disposes them in OnDestroy.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Util;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AvatarController : MonoBehaviour {

  [SerializeField]
  private RawImage facebookImage;
  [SerializeField]
  private RawImage fallbackImage;
  [SerializeField]
  private Material selfFbMaterial;
  [SerializeField]
  private Material enemyFbMaterial;

  private const int AvatarTextureSize = 128;

  private readonly List<IDisposable> subscriptions = new List<IDisposable>();

  /// <summary>
  /// Holds downloads still in flight, keyed by URL. Later callers for the same URL get this subject
  /// instead of starting a second request, and the entry is removed on success or failure.
  /// </summary>
  private static readonly Dictionary<string, Subject<Texture2D>> PendingAvatarCalls 
      = new Dictionary<string, Subject<Texture2D>>();
  private static readonly Dictionary<string, Texture2D> CachedAvatars = new Dictionary<string, Texture2D>();

  public void LoadAnonymous(bool isVillain)
  {
    GameObjects.Active(fallbackImage.gameObject);
    GameObjects.NotActive(facebookImage.gameObject);

    // Type id 0 is the same value as AvatarSettings.NotSet.
    var type = 0;
    subscriptions.Add(
        Creatures.FetchBattleIconForTypeId(type, isVillain)
            .Subscribe(img => { fallbackImage.texture = img; }));
  }

  public void Load(string playerFacebookId, int creatureId, bool isVillain = true)
  {
    Debug.Log("loading avatar for " + playerFacebookId);

    GameObjects.Active(fallbackImage.gameObject);
    GameObjects.NotActive(facebookImage.gameObject);

    subscriptions.Add(
        FetchAnyPlayerMarkerTexture(playerFacebookId)
            .Subscribe(avatar =>
            {
              // A null avatar means the player has no image URL, so the creature icon is shown
              // instead of the photo.
              if (avatar == null)
              {
                subscriptions.Add(
                    Creatures.FetchBattleIconForTypeId(creatureId, isVillain)
                        .Subscribe(img => { fallbackImage.texture = img; }));
                return;
              }

              GameObjects.NotActive(fallbackImage.gameObject);
              GameObjects.Active(facebookImage.gameObject);

              // The downloaded texture is cropped to AvatarTextureSize (128) before display, and
              // the villain flag picks the material.
              var cropTexture = RichTexture.CropTexture(avatar, AvatarTextureSize);
              facebookImage.material = isVillain ? enemyFbMaterial : selfFbMaterial;

              facebookImage.texture = cropTexture;
            }, exception =>
            {
              subscriptions.Add(
                  Creatures.FetchBattleIconForTypeId(creatureId, isVillain)
                      .Subscribe(img => { fallbackImage.texture = img; }, Debug.LogException));
            }
            )
    );
  }

  private static IObservable<Texture2D> FetchAnyPlayerMarkerTexture(string playerId)
  {
    return Executor.Execute(new GetImageUrlRequest(playerId), true)
        .ContinueWith(urlEntity =>
        {
          // A null or empty URL yields a single null texture rather than an error, which Load
          // treats as the case with no photo.
          return string.IsNullOrEmpty(urlEntity.Contents) ? Observable.Return<Texture2D>(null) : FetchPlayerMarkerTexture(urlEntity.Contents);
        });
  }

  public static IObservable<Texture2D> FetchPlayerMarkerTexture(string path)
  {
    if (CachedAvatars.ContainsKey(path))
    {
      return Observable.Return(CachedAvatars[path]);
    }

    if (PendingAvatarCalls.ContainsKey(path))
    {
      return PendingAvatarCalls[path];
    }

    PendingAvatarCalls[path] = new Subject<Texture2D>();

    var req = UnityWebRequest.GetTexture(path, true);

    var textureObserver = req.Send().AsObservable().Select(r =>
    {
      var observable = PendingAvatarCalls[path];

      var texture = ((DownloadHandlerTexture)req.downloadHandler).texture;

      // The cache is filled before waiting callers are notified, and the pending entry is removed
      // afterwards, so a later call for this URL is served from the cache.
      CachedAvatars[path] = texture;
      observable.OnNext(texture);
      PendingAvatarCalls.Remove(path);

      return texture;
    })
    .DoOnError(e => FailPending(path, e))
    .Finally(() => FailPending(path, new OperationCanceledException()));

    return textureObserver;
  }

  private static void FailPending(string path, Exception e)
  {
    Subject<Texture2D> pending;
    if (!PendingAvatarCalls.TryGetValue(path, out pending))
    {
      return;
    }

    // The entry is removed before OnError, so an error handler that asks for the same URL again
    // starts a fresh request instead of getting this failed subject.
    PendingAvatarCalls.Remove(path);
    pending.OnError(e);
  }
  
  [UsedImplicitly]
  private void OnDestroy()
  {
    foreach (var enumerator in subscriptions)
    {
      enumerator.Dispose();
    }

    subscriptions.Clear();
  }
}

/// <summary>
/// Creature id passed to AvatarController.Load when the player's creature is not known.
/// </summary>
public static class AvatarSettings {
  public const int NotSet = 0;
}
