/*
 * Wraps another IFileSource with an on-disk cache, with one folder per request URI. If the URI's
 * folder exists and its data file is younger than 93 days, the request is answered from that file.
 * Otherwise, or if the age check throws, the request goes to the wrapped source, and successful
 * responses are written to disk before the caller's callback runs. Each cache file holds a 32-bit
 * length prefix followed by the payload. WriteToFile writes the prefix and the readers strip it.
 */
using System;
using System.IO;
using TelsaFen.MeldaVel.Client.Util;
using Mapbox;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = System.Object;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    public class CachedTileSource : IFileSource
    {
        private readonly IFileSource original;

        public CachedTileSource(IFileSource original)
        {
            this.original = original;
        }

        public IAsyncRequest Request(string uri, Action<Response> callback)
        {
            // The API host prefix is replaced with a folder under persistent data, so the rest of
            // the URI becomes the directory path that holds data.dat.
            var tilePath = uri.Replace("https://api.mapbox.com/", Application.persistentDataPath + "/MapBox/");
            const string fileName = "data.dat";
            var fullCachePath = Path.Combine(tilePath, fileName);

            // Only the folder is checked here. If the folder exists without data.dat, FileInfo
            // reports a very old write time for the missing file, and the request falls through to
            // the network.
            if (Directory.Exists(tilePath))
            {
                try
                {
                    // Age is measured from data.dat's last write time; older entries go back to
                    // the network and the rewrite replaces data.dat.
                    bool mustRefresh = new FileInfo(fullCachePath).LastWriteTime < (DateTime.Now - TimeSpan.FromDays(93));

                    if (!mustRefresh)
                    {
                        return ReadFromCacheAsync(callback, fullCachePath); // read from cache, ignore uri, act as local file source
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return OriginalRequest(uri, callback, fullCachePath); // filesystem error? Not on iphone. Anyway: act as regular DefaultWebFileSource
                }
            }
            return OriginalRequest(uri, callback, fullCachePath); // no cache - act as regular DefaultWebFileSource and cache data
        }

        private IAsyncRequest OriginalRequest(string uri, Action<Response> callback, string fullCachePath)
        {
            // Only error-free responses are cached. The finally makes sure the caller's callback
            // runs even if writing throws, and that exception then propagates after the callback.
            return original.Request(uri, r =>
            {
                try
                {
                    if (r.Error.IsNullOrEmpty())
                    {
                        WriteToFile(fullCachePath, r.Data);
                    }
                    else
                    {
                        Debug.LogError(r.Error);
                    }
                }
                finally
                {
                    callback(r);
                }
            }); //regular call through chain on cache-miss
        }

        /// <summary>
        /// Synchronous variant: it reads the whole file on the calling thread and completes the
        /// request at once.
        /// </summary>
        private IAsyncRequest ReadFromCacheSynced(Action<Response> callback, string fullCachePath)
        {
            var result = new Response {Data = ReadFromFile(fullCachePath)};
            return new InstantAsyncRequest(callback).Fire(result); //read from cache on cache-hit
        }

        private IAsyncRequest ReadFromCacheAsync(Action<Response> callback, string fullCachePath)
        {
            // The request object is returned before the file is read, and it fires once the file
            // load finishes.
            var asyncRequest = new InstantAsyncRequest(callback);
            ReadFromFileAsync(fullCachePath, b => { asyncRequest.Fire(new Response {Data = b}); });
            return asyncRequest; //read from cache on cache-hit
        }

        private static void ReadFromFileAsync(string fullCachePath, Action<byte[]> dataReady)
        {
            // Loading through a file URL with WWW makes the read asynchronous.
            var uri = "FILE:///" + fullCachePath;
            var www = new WWW(uri);

            www.AsAsyncOperation().Subscribe(r =>
            {
                // Skips the 4-byte length prefix and keeps the rest. For example, a 1004-byte file
                // yields 1000 payload bytes. The prefix value itself is not used here.
                var toRead = r.bytes.Length - sizeof (Int32);
                var bytes = new byte[toRead];
                Array.Copy(r.bytes, sizeof (Int32), bytes, 0, toRead);
                dataReady(bytes);
            });
        }

        private static byte[] ReadFromFile(string fullCachePath)
        {
            using (var fileStream = new FileStream(fullCachePath, FileMode.Open))
            using (var binaryStream = new BinaryReader(fileStream))
            {
                // Reads the length prefix and then that many bytes. ReadBytes returns fewer bytes
                // if the file is shorter.
                var len = binaryStream.ReadInt32();
                return binaryStream.ReadBytes(len);
            }
        }

        private static void WriteToFile(string fullCachePath, byte[] data)
        {
            var dir = Path.GetDirectoryName(fullCachePath);
            // Creates the whole folder tree for a new URI before the file is written.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // FileMode.Create overwrites an existing entry, which is how a refresh replaces stale
            // data.
            using (var fileStream = new FileStream(fullCachePath, FileMode.Create))
            using (var binaryStream = new BinaryWriter(fileStream))
            {
                binaryStream.Write(data.Length); //writing file size as a prefix
                binaryStream.Write(data);
            }
        }
    }
}
