using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TelsaFen.MeldaVel.Client.Assets.Sources.Bundles;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace TelsaFen.MeldaVel.Client.Assets.Sources
{
  /// <summary>
  /// Bundles live in a local folder, filled from the included ones. No bundle server lists any
  /// bundle, so nothing is ever offered for download.
  /// </summary>
  public static class BundleDownloader
  {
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
      if (!Directory.Exists(IncludedBundlesPath)) return;
      Directory.CreateDirectory(BundlesPath);
      foreach (string file in Directory.GetFiles(IncludedBundlesPath))
      {
        string target = Path.Combine(BundlesPath, Path.GetFileName(file));
        if (!File.Exists(target)) File.Copy(file, target);
      }
    }

    public static IObservable<Unit> CopyIncludedBundlesAndroid()
    {
      return Observable.Start(() =>
      {
        CopyIncludedBundles();
        return Unit.Default;
      }).ObserveOnMainThread();
    }

    public static IObservable<HashSet<BundleDownloadModel>> GetBundlesToDownload(int leagueId)
    {
      return Observable.Return(new HashSet<BundleDownloadModel>());
    }

    /// <summary>
    /// Emits each finished download; the first failure ends the sequence with an error.
    /// </summary>
    public static IObservable<AsyncOperation> DownloadOneByOne(List<BundleDownloadModel> bundles)
    {
      return Observable.FromCoroutine<AsyncOperation>((observer, cancel) => DownloadOneByOne(bundles, observer, cancel));
    }

    private static IEnumerator DownloadOneByOne(List<BundleDownloadModel> bundles, IObserver<AsyncOperation> observer, CancellationToken cancel)
    {
      Directory.CreateDirectory(BundlesPath);
      foreach (BundleDownloadModel bundle in bundles)
      {
        UnityWebRequest request = new UnityWebRequest(bundle.Url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        AsyncOperation operation = request.Send();
        yield return operation;
        if (cancel.IsCancellationRequested) yield break;
        if (request.isError)
        {
          observer.OnError(new Exception(request.error));
          yield break;
        }
        File.WriteAllBytes(Path.Combine(BundlesPath, bundle.Id), request.downloadHandler.data);
        bundle.Report(1f);
        observer.OnNext(operation);
      }
      observer.OnCompleted();
    }

    /// <summary>
    /// Emits null when the local folder holds no bundle for the league.
    /// </summary>
    public static IObservable<AssetBundle> GetLoadedArenaBundle(int leagueId)
    {
      string path = Path.Combine(BundlesPath, string.Format(ArenaBundleNameFmt, leagueId));
      return Observable.Return(File.Exists(path) ? AssetBundle.LoadFromFile(path) : null);
    }

    public static void ClearBundles()
    {
      if (Directory.Exists(BundlesPath)) Directory.Delete(BundlesPath, true);
    }
  }
}
