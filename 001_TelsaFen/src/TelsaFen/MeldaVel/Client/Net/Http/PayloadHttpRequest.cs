/*
 * Adds a request body to BaseHttpRequest. The bytes given to the constructor are attached when
 * either request type is built, labeled with MimeType, which some subclasses override to the
 * Thrift type.
 */
using System.Net;
using UnityEngine.Networking;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    public abstract class PayloadHttpRequest : BaseHttpRequest
    {
        #region Mime types

        public static class MimeTypes
        {
            public const string Default = "application/octet-stream";
            public const string Thrift = "application/x-thrift";
            public const string Json = "application/json";
        }

        /// <summary>
        /// Default type for bodies; subclasses that send Thrift-serialized entities return
        /// MimeTypes.Thrift instead.
        /// </summary>
        public virtual string MimeType { get { return MimeTypes.Default; } }

        #endregion

        private readonly byte[] payload;

        protected PayloadHttpRequest(byte[] payload)
        {
            this.payload = payload;
        }

        [System.Obsolete]
        public override HttpWebRequest ToWebRequest(
            string token = null,
            string locale = null,
            string forceRoot = null)
        {
            var req = base.ToWebRequest(token, locale, forceRoot);

            // Content-Type is set even without a body; ContentLength and headers must be set
            // before GetRequestStream, which connects while the request is being built.
            req.ContentType = MimeType;
            if (payload != null && payload.Length != 0)
            {
                req.ContentLength = payload.Length;

                var reqStream = req.GetRequestStream();
                reqStream.Write(payload, 0, payload.Length);
                reqStream.Close();
            }

            return req;
        }

        public override UnityWebRequest ToUnityWebRequest(string token = null, string locale = null, string forceRoot = null)
        {
            var req = base.ToUnityWebRequest(token, locale, forceRoot);

            // A null or empty payload attaches no upload handler, so no body is sent on this path.
            if (payload != null && payload.Length != 0)
            {
                req.uploadHandler = new UploadHandlerRaw(payload)
                {
                    contentType = MimeType
                };
            }

            return req;
        }
    }
}
