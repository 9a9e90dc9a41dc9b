/*
 * Sends a serialized AuthEntity by PUT to its connect path, labeled with the Thrift type;
 * Authorized stays false, so no bearer header is added, and the reply decodes as AuthResultEntity.
 */
using TelsaFen.MeldaVel.Protocol.Auth;
using TelsaFen.MeldaVel.Client.Util;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/auth/connect/facebook")]
    [Emits(typeof(AuthResultEntity))]
    public class PutConnectFacebookRequest : PayloadHttpRequest, IEmits<AuthResultEntity>
    {
        public PutConnectFacebookRequest(AuthEntity entity) : base(entity.asBytes())
        {
        }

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
