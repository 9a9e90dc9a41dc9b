/*
 * Keeps an on-screen history of skills cast in the arena. Init must run before Add or Refresh,
 * because both use the list it creates; Clear creates the list itself if it is missing. Add makes
 * a UsedSkill record and creates the prefab under holder. UsedSkill then fills the view and
 * attaches a UsedSkillBehaviour, and Refresh restarts the newest displayCount behaviours and hides
 * older items. Interrupt reaches only the behaviour of the most recently added skill.
 */
using System;
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Models.Entities;
using TelsaFen.MeldaVel.Protocol.Battle;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class SkillsHistory: MonoBehaviour
    {
        [SerializeField] private List<UsedSkill> usedSkills;
        [SerializeField] private GameObject elementPrefab;
        [SerializeField] private Transform holder;
        [SerializeField] private Transform usedCardsHolder;
        /// <summary>
        /// Behaviour of the last skill passed to Add; Interrupt acts on this one alone.
        /// </summary>
        private UsedSkillBehaviour currentSkillBehaviour;
        [SerializeField] private float step = 10f;
        [SerializeField] private float itemSize = 72f;
        [SerializeField] private float speed = 1f;
        [SerializeField] private int displayCount = 3;
        [SerializeField] private float destinationScale = 1f;
        
        public void Init(int displaycount) {
            if (holder == null)
                holder = transform;
            usedSkills = new List<UsedSkill>();
            displayCount = displaycount;
        }

        public void Add(SkillEntity skill, Sprite skin, float castTime, int rank, int rarityId = 1) {
            var used = new UsedSkill(skill, castTime, rank);
            var item = Instantiate(elementPrefab);
            
            // worldPositionStays false places the item in holder's local space, and the next two
            // lines reset its scale and position there.
            item.transform.SetParent(holder, false);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            used.Initialize(item, skin, rarityId);
            currentSkillBehaviour = used.Behaviour;
            usedSkills.Add(used);
            // Each Add restarts all visible entries, not just the new one.
            Refresh();
        }

        public void Interrupt() {
            if (currentSkillBehaviour != null) {
                currentSkillBehaviour.Interrupt();
            }
        }

        /// <summary>
        /// Walks from newest to oldest: the newest displayCount entries start their behaviour and
        /// the older ones are hidden.
        /// </summary>
        public void Refresh() {
            var countDisp = displayCount;
            
            if (usedSkills.Count > 0) {
                // Newest first: with displayCount 3 and five entries, indices 4, 3 and 2 get
                // StartBehaviour and indices 1 and 0 are deactivated.
                for (var i = usedSkills.Count-1; i > -1; i--) {
                    if (countDisp > 0) {
                        usedSkills[i].Behaviour.StartBehaviour(usedCardsHolder, speed, destinationScale);

                        countDisp -= 1;

                    } else {
                        // Hidden entries stay in the list and are only released by Clear.
                        usedSkills[i].Item.SetActive(false);
                    }
                }   
            }
        }

        public void Clear() {
            if (usedSkills == null)
                Init(displayCount);
            foreach (var used in usedSkills) {
                used.Behaviour.Release();
                // The second argument allows destroying assets, and DestroyImmediate removes the
                // object now rather than at the end of the frame.
                DestroyImmediate(used.Item, true);
            }
            usedSkills.Clear();
        }
    }

    /// <summary>
    /// Record of one cast that keeps the skill, its rank, its cast time and the game time it was
    /// created. Initialize then binds it to a created item and creates its behaviour.
    /// </summary>
    public class UsedSkill
    {
        private readonly int skillId;
        private readonly float castTime;
        private readonly Sprite sprite;
        private readonly float instanceTime;
        
        private readonly SkillEntity currentSpec;
        private readonly int currentRank;

        public UsedSkill(SkillEntity skill, float castTime, int rank) {
            skillId = skill.Id;
            currentSpec = skill;
            instanceTime = Time.time;
            this.castTime = castTime;
            currentRank = rank;
        }

        public void Initialize(GameObject gameObject, Sprite skin, int rarityId) {
            Item = gameObject;
            var view = Item.GetComponent<UsedSkillView>();
            var metaType = currentSpec.LocalMetaType();

            view.SkillImage.sprite = skin;
            // The rarity background arrives through an observable and may be set later; Unity's
            // null comparison also treats a destroyed image as null.
            Models.Abilities.LoadRarityBackgroundV2(rarityId)
                .Subscribe(s => {
                    if (null != view.BackgroundImage)
                        view.BackgroundImage.sprite = s;
                });

            view.CastTimeValue = castTime.ToString();
            // The behaviour is added at runtime and is given its view and cast icon before
            // EnableCastEffect runs.
            Behaviour = Item.AddComponent<UsedSkillBehaviour>();
            Behaviour.View = view;
            Behaviour.CastIcon = view.CastImage;
            Behaviour.EnableCastEffect(castTime);
            view.CurrentRank = currentRank;
        }
        
        public UsedSkillBehaviour Behaviour { get; private set; }
        public GameObject Item { get; set; }
        public int SkillId { get { return skillId; }}
        public float InstanceTime { get { return instanceTime; } }
        public Sprite Icon { get { return sprite; } }
    }
}
