/*
 * Plain holder pairing a combo spec with its SkillRender and current rank; it has no logic, and
 * properties stay null or zero until assigned.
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
    public class MetaCombo
    {
        public MetaCombo()
        {
        }
        
        public ComboSpecEntity Spec { get; set; }
        public SkillRender Render { get; set; }

        public int CurrentRank { get; set; }
    }
}
