/*
 * POSTs a Thrift-serialized AuthEntity with the Thrift content type and decodes the reply as
 * AuthResultEntity; Authorized stays false, so no bearer header is sent even if a token is stored.
 */
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Auth;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/auth")]
    [Emits(typeof(AuthResultEntity))]
    public class PostAuthRequest : PayloadHttpRequest, IEmits<AuthResultEntity>
    {
        public PostAuthRequest(AuthEntity entity)
            : base(entity.asBytes())
        {
        }

        protected override string Method
        {
            get { return Methods.Post; }
        }

        public override string MimeType
        {
            get { return MimeTypes.Thrift; }
        }
    }
}
