/*
 * Authorized POST with an empty body: the creature id goes into the path, so cId 7 gives
 * "/v1/creature/unlock/7", and the reply decodes as CreatureEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Creatures;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/creature/unlock/{cId}")]
    [Emits(typeof(CreatureEntity))]
    public class PostCreatureRequest : PayloadHttpRequest, IEmits<CreatureEntity>
    {
        private readonly int cId;

        /// <summary>
        /// Passing null means no body; on the worker path only the default Content-Type is still
        /// set.
        /// </summary>
        public PostCreatureRequest(int cId) : base(null)
        {
            this.cId = cId;
        }

        public override bool Authorized { get { return true; } }

        protected override string Method
        {
            get { return Methods.Post; }
        }

        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"cId",cId.ToString()}
                };
            }
        }
    }
}
