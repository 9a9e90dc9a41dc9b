/*
 * Plain holder pairing an ability spec with its SkillRender, rarity id and current rank; it has no
 * logic, and properties stay null or zero until assigned.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Net.Http;

namespace TelsaFen.MeldaVel.Client.Models
{
    public class MetaAbility
    {
	    public MetaAbility()
        {
        }

        public AbilitySpecEntity Spec { get; set; }
        public SkillRender Render { get; set; }

        public int RarityId { get; set; }

        public int CurrentRank { get; set; }
    }
}
