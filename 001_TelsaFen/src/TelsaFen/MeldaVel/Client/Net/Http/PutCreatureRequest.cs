/*
 * Authorized PUT that sends a serialized CreatureEntity as the body to the path of the given
 * creature id, decoding the reply as CreatureEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Creatures;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/creature/{id}")]
    [Emits(typeof(CreatureEntity))]
    public class PutCreatureRequest : PayloadHttpRequest, IEmits<CreatureEntity>
    {
        private readonly long id;

        /// <summary>
        /// MimeType is not overridden, so this body goes out labeled application/octet-stream
        /// rather than the Thrift type used by the other entity bodies.
        /// </summary>
        public PutCreatureRequest(long id, CreatureEntity entity) : base(entity.asBytes())
        {
            this.id = id;
        }

        public override bool Authorized { get { return true; } }

        protected override string Method
        {
            get { return Methods.Put; }
        }

        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"id",id.ToString()}
                };
            }
        }
    }
}
