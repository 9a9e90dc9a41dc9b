/*
 * Turns a request object into a ready-to-send HttpWebRequest or UnityWebRequest. Subclasses
 * describe an endpoint declaratively: the verb through Method, a URL template through a Path
 * attribute, and values through PathVariables and QueryVariables. Each build method stores the
 * caller's token and locale, joins the root, the expanded path and the query into one URL, and
 * then copies the Headers dictionary onto the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using TelsaFen.MeldaVel.Protocol;
using UnityEngine.Networking;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    /// <summary>
    /// Fallback root: ExtractUrl reads it only when no forceRoot is passed, and Executor passes the
    /// active API root unless isForceUrl is false.
    /// </summary>
    [Root("https://eu.game-api.example")]
    public abstract class BaseHttpRequest
    {
        public static class Methods
        {
            public const string Get = "GET";
            public const string Post = "POST";
            public const string Put = "PUT";
            public const string Delete = "DELETE";
        }

        /// <summary>
        /// Written by each build call just before Headers reads them, so they always hold the
        /// values of the latest build.
        /// </summary>
        private string token;
        private string locale;

        protected abstract string Method { get; }

        protected BaseHttpRequest() {}

        #region Override

        private bool authorized = false;
        public virtual bool Authorized
        {
            get { return authorized; }
            protected set { authorized = value; }
        }

        private bool secured = false;
        public virtual bool Secured
        {
            get { return secured; }
            protected set { secured = value; }
        }

        [System.Obsolete]
        public virtual HttpWebRequest ToWebRequest(
            string token = null,
            string locale = null,
            string forceRoot = null)
        {
            this.token = token;
            this.locale = locale;

            // An empty or null forceRoot falls back to the Root attribute, and ExtractUrl throws
            // ArgumentException when none is found.
            var url = string.IsNullOrEmpty(forceRoot) ? ExtractUrl() : forceRoot;
            var path = ExtractPath();
            var query = ExtractQuery();

            var fullUrl = url + path;
            if (!string.IsNullOrEmpty(query))
            {
                fullUrl += "?" + query;
            }

            var req = (HttpWebRequest) WebRequest.Create(fullUrl);
            req.Method = Method;
            // Both limits are in milliseconds: eight seconds for the response and eight for each
            // stream read or write.
            req.Timeout = 8000;
            req.ReadWriteTimeout = 8000;

            var headers = Headers;
            if (headers != null && headers.Count != 0)
            {
                foreach (var header in headers)
                    req.Headers[header.Key] = header.Value;
            }

            return req;
        }

        public virtual UnityWebRequest ToUnityWebRequest(
            string token = null,
            string locale = null,
            string forceRoot = null)
        {
            this.token = token;
            this.locale = locale;

            var url = string.IsNullOrEmpty(forceRoot) ? ExtractUrl() : forceRoot;
            var path = ExtractPath();
            var query = ExtractQuery();

            var fullUrl = url + path;
            if (!string.IsNullOrEmpty(query))
            {
                fullUrl += "?" + query;
            }

            // The buffer handler keeps the body in memory so Executor can read it as
            // downloadHandler.data; any upload handler is added by PayloadHttpRequest.
            var req = new UnityWebRequest(fullUrl, Method)
            {
                downloadHandler = new DownloadHandlerBuffer()
            };

            var headers = this.Headers;
            if (headers != null && headers.Count != 0)
            {
                foreach (var header in headers)
                    req.SetRequestHeader(header.Key, header.Value);
            }

            return req;
        }

        #endregion

        #region Virtuals

        /// <summary>
        /// Rebuilt on each read: Authorization is added only when Authorized is true and a token
        /// was given, and Accept-Language only when a locale was given.
        /// </summary>
        protected virtual Dictionary<string, string> Headers
        {
            get
            {
                var headers = new Dictionary<string, string>();
                if (Authorized && !string.IsNullOrEmpty(token))
                {
                    headers.Add("Authorization", "Bearer " + token);
                }

                if (!string.IsNullOrEmpty(locale))
                {
                    headers.Add("Accept-Language", locale);
                }

                return headers;
            }
        }

        protected virtual Dictionary<string, string> PathVariables
        {
            get { return null; }
        }

        /// <summary>
        /// Null here, as for PathVariables, means no substitution and no query string.
        /// </summary>
        protected virtual Dictionary<string, string> QueryVariables
        {
            get { return null; }
        }

        #endregion

        #region Extraction

        private string ExtractUrl()
        {
            var type = GetType();
            // inherit is true, so a subclass without its own Root uses the one on this base; only
            // the first attribute returned is read.
            var attrs = type.GetCustomAttributes(typeof(RootAttribute), true);
            if (attrs != null && attrs.Length != 0)
            {
                var rootAttr = attrs[0] as RootAttribute;
                return rootAttr.Url;
            }

            var sNotFound = "class must contain " + typeof(RootAttribute).Name + " attribute";
            throw new ArgumentException(sNotFound);
        }

        private string ExtractPath()
        {
            var type = GetType();
            var attrs = type.GetCustomAttributes(typeof(PathAttribute), true);
            if (attrs != null && attrs.Length != 0)
            {
                var attr = attrs[0] as PathAttribute;
                var baseUrl = attr.Pattern;
                var vars = PathVariables;

                var place = baseUrl;
                if (vars != null && vars.Count != 0)
                {
                    foreach (var idx in vars)
                    {
                        // Each "{key}" is replaced by its value unescaped, and a placeholder with
                        // no matching key stays in the URL as literal text.
                        place = place.Replace("{" + idx.Key + "}", idx.Value);
                    }
                }

                if (!place.StartsWith("/"))
                    place = "/" + place;

                return place;
            }

            return string.Empty;
        }

        private string ExtractQuery()
        {
            var vars = QueryVariables;
            var sb = new StringBuilder();
            if (vars != null && vars.Count != 0)
            {
                foreach (var idx in vars)
                {
                    // Pairs are appended raw, not URL-encoded: {"format","text"} gives
                    // "format=text&", and the last ampersand is trimmed below.
                    sb.Append(idx.Key + "=" + idx.Value + "&");
                }

                return sb.ToString().TrimEnd('&');
            }

            return string.Empty;
        }

        #endregion
    }
}
