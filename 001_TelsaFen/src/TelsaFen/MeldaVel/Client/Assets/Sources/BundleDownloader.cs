/*
 * Manages asset bundles in a Bundles folder under persistentDataPath. Bundles shipped under
 * streamingAssetsPath are copied in first. GetBundlesToDownload then asks the game's server for a
 * league's bundle list and keeps only entries whose local file is missing or has a different MD5.
 * DownloadOneByOne fetches those in order and saves each under its Id. That file name is exactly
 * the one the MD5 check and GetLoadedArenaBundle look up later, so a finished download drops out
 * of the next list. ClearBundles removes the folder, after which every listed bundle counts as
 * missing again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Facebook.MiniJSON;
using TelsaFen.MeldaVel.Client.Assets.Sources.Bundles;
using TelsaFen.MeldaVel.Client.Settings;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace TelsaFen.MeldaVel.Client.Assets.Sources
{
  /// <summary>
  /// Bundles live in a local folder, filled from the included ones and from the game's server.
  /// </summary>
  public static class BundleDownloader
  {
    /// <summary>
    /// Formatted with the league id, so league 7 gives the file name "arena7".
    /// </summary>
    private const string ArenaBundleNameFmt = "arena{0}";

    private static string BundlesPath
    {
      get { return Path.Combine(Application.persistentDataPath, "Bundles"); }
    }

    private static string IncludedBundlesPath
    {
      get { return Path.Combine(Application.streamingAssetsPath, "Bundles"); }
    }

    /// <summary>
    /// Bundles already in the local folder are kept.
    /// </summary>
    public static void CopyIncludedBundles()
    {
      // With no shipped bundles there is nothing to copy, and the local folder is not created
      // here.
      if (!Directory.Exists(IncludedBundlesPath)) return;
      Directory.CreateDirectory(BundlesPath);
      foreach (string file in Directory.GetFiles(IncludedBundlesPath))
      {
        string target = Path.Combine(BundlesPath, Path.GetFileName(file));
        // Only the file name is compared. A local file with different contents is kept, and it is
        // the later MD5 check that queues a fresh copy.
        if (!File.Exists(target)) File.Copy(file, target);
      }
    }

    public static IObservable<Unit> CopyIncludedBundlesAndroid()
    {
      // The copy runs off the main thread through Observable.Start. ObserveOnMainThread moves the
      // single Unit back to the main thread so subscribers can touch Unity objects.
      return Observable.Start(() =>
      {
        CopyIncludedBundles();
        return Unit.Default;
      }).ObserveOnMainThread();
    }

    /// <summary>
    /// The league's bundles that the game's server lists and the local folder lacks or holds with another md5.
    /// </summary>
    public static IObservable<HashSet<BundleDownloadModel>> GetBundlesToDownload(int leagueId)
    {
      // For example, league 3 queries ActiveHttpApi(...) + "/v1/bundles/league/3". The base
      // address depends on the stored settings.
      UnityWebRequest request = new UnityWebRequest(Urls.ActiveHttpApi(StorageImpl.Instance) + "/v1/bundles/league/" + leagueId, "GET") { downloadHandler = new DownloadHandlerBuffer() };
      return request.Send().AsObservable().Select(_ =>
      {
        // The reply is expected to be a JSON object whose "bundles" entry is a list of objects,
        // each turned into a BundleDownloadModel.
        Dictionary<string, object> list = Json.Deserialize(request.downloadHandler.text) as Dictionary<string, object>;
        // When the file is missing, Md5 returns null and the comparison fails, so missing bundles
        // are always kept. The case-insensitive compare lets a lowercase server hash match the
        // uppercase hex from Md5.
        return new HashSet<BundleDownloadModel>(((List<object>) list["bundles"]).Select(b => new BundleDownloadModel((IDictionary) b))
          .Where(b => !string.Equals(Md5(Path.Combine(BundlesPath, b.Id)), b.Crc, StringComparison.OrdinalIgnoreCase)));
      });
    }

    private static string Md5(string path)
    {
      if (!File.Exists(path)) return null;
      // BitConverter gives "AB-12-..." and removing the dashes leaves 32 uppercase hex characters.
      // The whole file is read into memory to hash it.
      using (MD5 md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(path))).Replace("-", "");
    }

    /// <summary>
    /// Emits each finished download; the first failure ends the sequence with an error.
    /// </summary>
    public static IObservable<AsyncOperation> DownloadOneByOne(List<BundleDownloadModel> bundles)
    {
      // Each subscription runs the coroutine anew. The sequence emits one item per saved bundle,
      // in list order.
      return Observable.FromCoroutine<AsyncOperation>((observer, cancel) => DownloadOneByOne(bundles, observer, cancel));
    }

    private static IEnumerator DownloadOneByOne(List<BundleDownloadModel> bundles, IObserver<AsyncOperation> observer, CancellationToken cancel)
    {
      Directory.CreateDirectory(BundlesPath);
      foreach (BundleDownloadModel bundle in bundles)
      {
        UnityWebRequest request = new UnityWebRequest(bundle.Url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        AsyncOperation operation = request.Send();
        // Waits for the whole response before anything is written, so a file is never left
        // half-written by this code.
        yield return operation;
        // A cancel that arrives during a download throws that response away without saving it or
        // signalling completion.
        if (cancel.IsCancellationRequested) yield break;
        if (request.isError)
        {
          observer.OnError(new Exception(request.error));
          yield break;
        }
        // Overwrites any existing file with that name, which is the stale copy the MD5 check
        // rejected.
        File.WriteAllBytes(Path.Combine(BundlesPath, bundle.Id), request.downloadHandler.data);
        bundle.Report(1f);
        observer.OnNext(operation);
      }
      // Reached only when every bundle downloaded. An empty list completes at once with no items.
      observer.OnCompleted();
    }

    /// <summary>
    /// Emits null when the local folder holds no bundle for the league.
    /// </summary>
    public static IObservable<AssetBundle> GetLoadedArenaBundle(int leagueId)
    {
      string path = Path.Combine(BundlesPath, string.Format(ArenaBundleNameFmt, leagueId));
      // The bundle is loaded synchronously before the single emission, and the result is null when
      // the league's arena file is absent.
      return Observable.Return(File.Exists(path) ? AssetBundle.LoadFromFile(path) : null);
    }

    public static void ClearBundles()
    {
      // The recursive delete also removes copied shipped bundles. CopyIncludedBundles is needed
      // again to restore them without downloading.
      if (Directory.Exists(BundlesPath)) Directory.Delete(BundlesPath, true);
    }
  }
}
