/*
 * Authorized PUT of a serialized NotifyTokenEntity with the Thrift content type; having no IEmits,
 * it is run with ExecuteRaw or with an explicit T.
 */
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Notify;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/notify/register/self")]
    public class PutNotifyRegisterRequest : PayloadHttpRequest
    {
        public PutNotifyRegisterRequest(NotifyTokenEntity entity) : base(entity.asBytes())
        {
        }

        public override bool Authorized { get { return true; } }

        protected override string Method
        {
            get { return Methods.Put; }
        }

        public override string MimeType
        {
            get { return MimeTypes.Thrift; }
        }
    }
}
