/*
 * Caches assets loaded from Resources, keyed by path. Because the class is generic, each asset
 * type gets its own static dictionary. Cached paths return immediately; other paths load through
 * Resources.LoadAsync and store the result when the load finishes.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TelsaFen.MeldaVel.Client.Models
{
    public static class ResourceCache<T> where T : Object
    {
        private static readonly Dictionary<string, T> cache = new Dictionary<string, T>();

        public static IObservable<T> Fetch(string path)
        {
            // The cache is written only when a load finishes, so fetching the same uncached path
            // again before then starts another load.
            if (cache.ContainsKey(path))
            {
                return Observable.Return(cache[path]);
            }

            return Resources
                .LoadAsync<T>(path)
                .AsObservable()
                .Select(r =>
                {
                    var rr = r as ResourceRequest;
                    T asset = null;
                    
                    if (null != rr && null != rr.asset)
                    {
                        asset = rr.asset as T;
                    }
                    else
                    {
                        Debug.LogError("ASSET NOT FOUND: " + path);
                    }

                    // A missing asset is cached as null, so later fetches of that path return null
                    // at once, without reloading or logging.
                    cache[path] = asset;
                    return asset;
                });
        }
    }
}
