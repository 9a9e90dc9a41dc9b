/*
 * PUTs a Thrift-serialized AuthEntity to its connect path with the Thrift content type; Authorized
 * is not overridden, so no bearer header is sent, and the reply decodes as AuthResultEntity.
 */
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Auth;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/auth/connect/apple")]
    [Emits(typeof(AuthResultEntity))]
    public class PutConnectAppleRequest : PayloadHttpRequest, IEmits<AuthResultEntity>
    {
        public PutConnectAppleRequest(AuthEntity entity) : base(entity.asBytes())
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
