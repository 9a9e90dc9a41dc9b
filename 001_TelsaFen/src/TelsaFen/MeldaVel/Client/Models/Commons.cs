/*
 * Loads a sprite asynchronously from a Resources path. When the request or its asset is null, it
 * logs the path as an error and emits null, so every subscriber must handle a null sprite.
 */
using System;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Models
{
    public static class Commons
    {
        public static IObservable<Sprite> SpriteAsync(string path)
        {
            return Resources.LoadAsync<Sprite>(path)
                .AsObservable()
                .Select(r =>
                {
                    ResourceRequest request = r as ResourceRequest;
                    if (null != request && null != request.asset)
                        return request.asset as Sprite;

                    Debug.LogError("SPRITE NOT FOUND: " + path);
                    return null;
                });
        }
    }
}
