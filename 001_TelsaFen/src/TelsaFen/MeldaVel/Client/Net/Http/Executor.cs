/*
 * Runs a BaseHttpRequest and delivers its reply as a UniRx observable. Each call reads the stored
 * token, the current locale and the active API root. It then either sends a UnityWebRequest at
 * once or runs a blocking HttpWebRequest on a worker and hands the result back to the main thread.
 * Execute decodes successful bytes into the requested Thrift type.
 */
using NGettext;
using System;
using System.Linq;
using TelsaFen.MeldaVel.Client.Settings;
using System.Net;
using System.Runtime.CompilerServices;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Util.Behaviour;
using Thrift.Protocol;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    public static class Executor
    {
        /// <summary>
        /// Returns the raw bytes undecoded, for replies that are not Thrift, such as plain text or
        /// XML.
        /// </summary>
        public static IObservable<ResultWrapper> ExecuteRaw(BaseHttpRequest request, bool isForceUrl = true)
        {
            return ExecuteRawUnityWebRequestImpl(request, isForceUrl);
        }

        /// <summary>
        /// Decodes the reply bytes into the Thrift type T. A failed request surfaces as
        /// HttpException through OnError before any decoding is attempted. showReconnectPopup shows
        /// the connection message when the request fails in transport, forceThread sends it on a
        /// worker thread, and forceRefreshCache asks every cache on the way for a fresh reply.
        /// </summary>
        public static IObservable<T> Execute<T>(this BaseHttpRequest request, bool isForceUrl = true, bool showReconnectPopup = false,
            bool forceThread = false, bool forceRefreshCache = false) where T : TBase, new()
        {
            // With forceThread the other three flags are not passed on: the worker path always
            // uses the active root, shows no popup and adds no Cache-Control header.
            return
                (forceThread ? ExecuteRawWebRequestImpl(request) : ExecuteRawUnityWebRequestImpl(request, isForceUrl, showReconnectPopup, forceRefreshCache))
                .Select(r => r.Bytes.parseBytes<T>());
        }

        /// <summary>
        /// The reply type is the one the request class names with IEmits (the same as its [Emits]).
        /// </summary>
        [OverloadResolutionPriority(1)]
        public static IObservable<T> Execute<T>(this IEmits<T> request, bool isForceUrl = true, bool showReconnectPopup = false,
            bool forceThread = false, bool forceRefreshCache = false) where T : TBase, new()
        {
            // The cast throws InvalidCastException for an IEmits that is not a BaseHttpRequest;
            // the priority makes request classes, which match both overloads, bind here so T comes
            // from IEmits.
            return Execute<T>((BaseHttpRequest) request, isForceUrl, showReconnectPopup, forceThread, forceRefreshCache);
        }

        #region WebRequest

        [Obsolete]
        private static IObservable<ResultWrapper> ExecuteRawWebRequestImpl(BaseHttpRequest request)
        {
            // Captured on the calling thread before Observable.Start, so the worker only uses
            // these values.
            var storage = StorageImpl.Instance;
            var token = storage.Token;
            var locale = Util.Locale.CurrentLocale();
            var rootUrl = Settings.Urls.ActiveHttpApi(storage);

            return Observable
                .Start(() =>
                {
                    var req = request.ToWebRequest(token, locale, rootUrl);
                    var resp = (HttpWebResponse) req.GetResponse();
                    // GetResponse itself throws WebException for error statuses, which
                    // HttpException.CastUnsafe converts later; this check turns any other non-200
                    // status, such as 204, into an HttpException carrying the body.
                    if (resp.StatusCode != HttpStatusCode.OK)
                    {
                        var exception = new HttpException(string.Empty)
                        {
                            Code = (int) resp.StatusCode,
                        };
                        using (var respStream = resp.GetResponseStream())
                            exception.Bytes = respStream.ToArray();
                        throw exception;
                    }

                    var upResp = resp.GetResponseStream();
                    var bytes = upResp.ToArray();
                    upResp.Close();
                    return new ResultWrapper(bytes, resp, null);
                })
                .ObserveOnMainThread();
        }

        #endregion

        #region UnityWebRequest

        private static IObservable<ResultWrapper> ExecuteRawUnityWebRequestImpl(BaseHttpRequest request, bool isForceUrl = true,
            bool showReconnectPopup = false, bool forceRefreshCache = false)
        {
            var storage = StorageImpl.Instance;
            var token = storage.Token;
            var locale = Util.Locale.CurrentLocale();
            var rootUrl = Settings.Urls.ActiveHttpApi(storage);

            // Send is called right here, so the request goes out when this method runs, not when
            // the observable is subscribed; isForceUrl false leaves the request's Root attribute
            // in charge.
            var req = request.ToUnityWebRequest(token, locale, isForceUrl ? rootUrl : null);
            if (forceRefreshCache)
                req.SetRequestHeader("Cache-Control", "no-cache");

            return req
                .Send()
                .AsObservable()
                .Select(r =>
                {
                    // isError covers transport failures; any status other than exactly 200 also
                    // fails, so 201 or 204 end here too.
                    if (req.isError || req.responseCode != (long) HttpStatusCode.OK)
                    {
                        var exception = new HttpException(req.error)
                        {
                            Bytes = req.downloadHandler.data,
                            Code = (int)req.responseCode,
                        };
                        Debug.LogWarning(request.GetType().Name + " err: " + req.responseCode + " " + req.url);
                        // The popup appears only for transport failures, not for HTTP error
                        // statuses, and its text comes from DefaultMessage.
                        if (showReconnectPopup && req.isError)
                            PopUpManager.Instance.ThrowMessage(HttpException.DefaultMessage(exception, Messages.UnsafeInstance().Catalog), PopUpManager.Message.Error);
                        throw exception;
                    }
                    else
                    {
                        // The body is copied before Dispose, which with
                        // disposeDownloadHandlerOnDispose set also releases the download handler.
                        var data = (byte[]) req.downloadHandler.data.Clone();
                        req.disposeDownloadHandlerOnDispose = true;
                        req.Dispose();
                        return new ResultWrapper(data, null, req);
                    }
                });
        }

        #endregion
    }
}
