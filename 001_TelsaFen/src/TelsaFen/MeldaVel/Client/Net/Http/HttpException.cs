/*
 * Carries an HTTP failure as an exception holding the status code and the reply body, and offers
 * static helpers that classify any Exception by that code. CastUnsafe is the shared entry point.
 * Because it accepts either this type or a WebException with a response, GetCode, GetErrorEntity,
 * the Is checks and DefaultMessage work for failures from both request paths in Executor.
 */
using NGettext;
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using UniRx;
using UnityEngine.Networking;
using Random = System.Random;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    public class HttpException : Exception
    {
        public byte[] Bytes { get; set; }

        public int Code { get; set; }

        public HttpException(string message) : base(message)
        {
        }

        /// <summary>
        /// Code reported for exceptions that carry no HTTP status, including a null exception.
        /// </summary>
        public const int UnknownCode = -1;

        public static bool IsHttpException(Exception ex)
        {
            return ex as HttpException != null;
        }

        public static HttpException CastUnsafe(Exception ex)
        {
            var httpEx = ex as HttpException;
            if (httpEx != null) {
                return httpEx;
            }

            // A WebException from the worker path is rebuilt from its response, with the body
            // stream read to the end and the status copied; a WebException without a response, or
            // any other exception, yields null.
            var webEx = ex as WebException;
            if (webEx != null && webEx.Response != null)
            {
                var resp = (HttpWebResponse) webEx.Response;
                var bytes = resp.GetResponseStream().ToArray();
                return new HttpException(webEx.Message)
                {
                    Bytes = bytes,
                    Code = (int) resp.StatusCode,
                };
            }

            return null;
        }

        public static int GetCode(Exception ex)
        {
            var exHttp = HttpException.CastUnsafe(ex);
            return exHttp != null ? exHttp.Code : UnknownCode;
        }

        /// <summary>
        /// Returns null when there is no status or when the body is null or empty; otherwise the
        /// body is passed to parseBytesOrNull as an ErrorEntity.
        /// </summary>
        public static TelsaFen.MeldaVel.Protocol.ErrorEntity GetErrorEntity(Exception ex)
        {
            var ehttp = HttpException.CastUnsafe(ex);
            if (ehttp != null && !ehttp.Bytes.IsNullOrEmpty())
            {
                return ehttp.Bytes.parseBytesOrNull<TelsaFen.MeldaVel.Protocol.ErrorEntity>();
            }

            return null;
        }

        public static bool IsOk(Exception ex)
        {
            return GetCode(ex) == 200;
        }

        public static bool IsUnknown(Exception ex)
        {
            return GetCode(ex) == UnknownCode;
        }

        public static bool IsUnauthorized(Exception ex)
        {
            return GetCode(ex) == 401;
        }

        public static bool IsForbidden(Exception ex)
        {
            return GetCode(ex) == 403;
        }

        public static string DefaultMessage(Exception ex, ICatalog catalog)
        {
            // The literal strings are catalog keys, so editing their text changes which
            // translation is found; 412 shares the text for 500, and -1, 0 or any unlisted code
            // falls to the connection message.
            switch (GetCode(ex))
            {
                case 400: return catalog.GetString("Bad request. Uptade your game or contact our support.");
                case 401: return catalog.GetString("Not authorized.");
                case 403: return catalog.GetString("Forbidden. Uptade your game or contact our support.");
                case 404: return catalog.GetString("Not found. Uptade your game or contact our support.");
                case 406: return catalog.GetString("Your game client is out of date. Update your game and try again.");
                case 412:
                case 500: return catalog.GetString("Oops! Error happened, try again a bit later.");
                case 408: return catalog.GetString("Oops! Request time out, please retry again.");
                case 502:
                case 503:
                case 504: return catalog.GetString("Oops! Something happend with connection. Try a bit later.");
                default: return catalog.GetString("Something happened with your internet connection. Try a bit later.");
            }
        }
    }
}
