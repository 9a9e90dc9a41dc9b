/*
 * Drives one character prefab's Animator and child objects for the arena, the view pager and the
 * map. Awake gives the Animator a fresh copy of the serialized controller and puts it in
 * view-pager idle. Later calls switch the idle mode, fire the tap trigger, turn groups of objects
 * on or off for ultimate, win, death and timed hiding, and swap ammo textures for the opposing
 * side. Bolt code asks it for anchor transforms, and skill playback reads per-skill timings. A
 * context-menu command fills those timings from clip lengths, using half a second for any clip it
 * cannot find.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Assets.Sources.Models;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class CharacterPrefabBehaviour : MonoBehaviour
    {
        private const string TapAnimationKey = "Tap";

        private const string IdleAnimationKey = "idleType";
        private const string ForceIdleTrigger = "InitDefault";

        /// <summary>
        /// The two values that SetViewPagerIdle and SetBattleIdle write into the idle integer
        /// parameter.
        /// </summary>
        private const int IdleAnimationViewPagerValue = 0;
        private const int IdleAnimationBattleValue = 1;
        private const string MapWalkKey = "mapWalk";
        
        [SerializeField] 
        private float viewPagerScale = 1.0f;
        
        [SerializeField]
        private RuntimeAnimatorController runtimeAnimC;
        [SerializeField]
        private Animator runtimeAnimator;
        [SerializeField]
        private float viewpagerVerticalPosition;

        [SerializeField]
        private List<GameObject> viewPagerItemsToHide;
        [SerializeField]
        private GameObject tapGameObject;

        [SerializeField]
        private Transform damageTarget, feetTransform, castTransform, ultimateTransform,comboCastTransform;
        [SerializeField]
        private float comboTiming = 1f;
        [SerializeField]
        private bool useUltimateItems;
        [SerializeField]
        private bool useWinItems;
        [SerializeField]
        private bool useDeathItems;
        [SerializeField]
        private bool useUntilApplyItems;
        [SerializeField]
        private GameObject[] ultimateItemsToEnable, ultimateItemsToDisable,untilApplyToDisable, deathItems, winItems,disableWinItems;
        [SerializeField]
        private Material[] selfAmmoMaterials,opponentAmmoMaterials;

        [Header("Animation Timings (rmb->UpdateTimings)")]
        [SerializeField]
        private AnimationTimings attack1Timings,attack2Timings,buff1Timings,debuff1Timings,heal1Timings,special1Timings;

        [Header("Custom Effects")]
        [SerializeField]
        private GameObject stunPrefab, buffArmorPrefab,buffAttackPrefab, debuffArmorPrefab, debuffAttackPrefab;
        
        [Header("Custom Effects - Bones")]
        [SerializeField]
        private Transform headBone, floorBone, bodyBone;
        [SerializeField]
        private Transform[] shouldersBones, armsBones;

        public Animator RuntimeAnimator { get { return runtimeAnimator; } }

        public float ViewpagerVerticalPosition { get { return viewpagerVerticalPosition; } }

        public float ViewpagerScale { get { return viewPagerScale; } }

        public float ComboTiming { get { return comboTiming; } }

        [UsedImplicitly]
        void Awake()
        {
            // Assigns a copy of the controller rather than the asset itself, then sets the idle
            // parameter on the Animator running that copy.
            runtimeAnimator.runtimeAnimatorController = Instantiate(runtimeAnimC);
            SetViewPagerIdle();
        }

        public Transform GetTargetTransform(MagicBoltDriver.TargetType targetType)
        {
            switch(targetType)
            {
                case MagicBoltDriver.TargetType.Cast:
                    return castTransform;
                case MagicBoltDriver.TargetType.Damage:
                    return damageTarget;
                case MagicBoltDriver.TargetType.Ultimate:
                    // Ultimate and combo cast fall back to the cast anchor when their own field is
                    // null; Cast and Damage return their fields as they are, and any other target
                    // type gets the feet anchor.
                    return ultimateTransform ?? castTransform;
                    case MagicBoltDriver.TargetType.ComboCast:
                    return comboCastTransform ?? castTransform;
                default:
                    return feetTransform;
            }
        }

        public AnimationTimings GetAnimationTimings(int skillId)
        {
            // Skill ids 1 to 6 map to the six gathered timing sets; for example, id 4 returns the
            // set built from clips containing "_unique_1". Any other id logs an error and returns
            // a default-constructed AnimationTimings.
            switch(skillId) {
                case 1:
                return attack1Timings;
                case 2:
                return attack2Timings;
                case 3:
                return buff1Timings;
                case 4:
                return special1Timings;
                case 5:
                return debuff1Timings;
                case 6:
                return heal1Timings;
                default:
                Debug.LogError("No Clip with "+skillId+" id!!");
                return new AnimationTimings();
            }
        }

        public void RenderOpponentAmmo()
        {
            Transform t = this.transform;
            if(null != t)
		    {
                // Passing true includes inactive children, so hidden meshes are retextured as
                // well.
                SkinnedMeshRenderer[] renders = t.GetComponentsInChildren<SkinnedMeshRenderer>(true);
                if(renders != null)
                {
                    foreach(SkinnedMeshRenderer r in renders)
                    {
                        // Matching is by main texture: a material whose texture equals that of
                        // selfAmmoMaterials[j] gets the texture of opponentAmmoMaterials[j]. The
                        // two arrays are therefore paired by index, and the opponent array needs
                        // at least as many entries. Reading r.materials gives this renderer its
                        // own material instances, so other characters keep their textures.
                        for(int i = 0; i < r.materials.Length; i++) {
                            for(int j = 0; j < selfAmmoMaterials.Length; j++) {
                                if(r.materials[i].mainTexture == selfAmmoMaterials[j].mainTexture) {
                                    // The bump map is only read for the log line and is left
                                    // unchanged.
                                    Texture bumpMap = r.materials[i].GetTexture("_BumpMap");
                                    Debug.Log(r.name+": texture = "+(bumpMap != null ? bumpMap.name : "none"));
                                    r.materials[i].mainTexture = opponentAmmoMaterials[j].mainTexture;
                                }   
                            } 
                        }
                    }
                }
            }
        }

        public void RenderTapAction()
        {
            runtimeAnimator.SetTrigger(TapAnimationKey);
            // Turning the object off and then on makes its components run their enable handling
            // again, so the effect restarts even when it is already showing.
            if(null != tapGameObject) {
            	tapGameObject.SetActive(false);
			    tapGameObject.SetActive(true);
            }
        }

        public void SetBattleIdle()
        {
            runtimeAnimator.SetInteger(IdleAnimationKey, IdleAnimationBattleValue);
            // The integer picks battle idle, and the trigger makes the Animator take it up now.
            runtimeAnimator.SetTrigger(ForceIdleTrigger);
        }

        public void SetViewPagerIdle()
        {
            // Unlike SetBattleIdle, this sets only the parameter and fires no trigger.
            runtimeAnimator.SetInteger(IdleAnimationKey, IdleAnimationViewPagerValue);
        }

        public void ExecuteUntilApply(float time)
        {
            if(!useUntilApplyItems){
                return;
            }
            // Each call starts its own coroutine, so calls that overlap in time each hide and
            // later restore the same items.
            StartCoroutine(HideUntilApply(time));
        }

        public void UltimateItemsStart()
        {
             // UltimateItemsEnd reverses both lists, so calls are meant to come in Start/End
             // pairs.
             if(useUltimateItems) {
                    foreach(GameObject go in ultimateItemsToEnable)
                        go.SetActive(true);
                foreach(GameObject go in ultimateItemsToDisable)
                    go.SetActive(false);
            }
        }

        public void UltimateItemsEnd()
        {
             if(useUltimateItems) {
                foreach(GameObject go in ultimateItemsToEnable)
                    go.SetActive(false);
                foreach(GameObject go in ultimateItemsToDisable)
                    go.SetActive(true);
            }
        }

        public void DeathItemsStart()
        {
            if(useDeathItems) {
                 foreach(GameObject go in deathItems) {
                    go.SetActive(true);
                }
            }
        }

        public void WinItemsStart()
        {
            if(useWinItems) {
                 foreach(GameObject go in winItems) {
                    go.SetActive(true);
                }

                // When disableWinItems is null, only the winItems are turned on.
                if(null != disableWinItems) {
                    foreach(GameObject go in disableWinItems) {
                        go.SetActive(false);
                    }
                }
            }
        }

        private IEnumerator HideUntilApply(float time)
        {
            foreach(GameObject go in untilApplyToDisable)
                    go.SetActive(false);
                // WaitForSeconds counts scaled time, so a time scale of zero holds the items
                // hidden.
                yield return new WaitForSeconds(time);
                
                foreach(GameObject go in untilApplyToDisable)
                    go.SetActive(true);
        }

        /// <summary>
        /// On the map the creature keeps the view-pager idle it starts in, without its view-pager
        /// items.
        /// </summary>
        public void InitForMap()
        {
            InitViewPagerState();
        }

        /// <summary>
        /// Any speed above zero plays the walk.
        /// </summary>
        public void SetMapMovementSpeed(float speed)
        {
            // A speed of zero or below clears the walk flag.
            runtimeAnimator.SetBool(MapWalkKey, speed > 0f);
        }

        public void InitViewPagerState()
        {
            // A null list leaves every item as it is.
            if(viewPagerItemsToHide != null)
			{
				foreach(GameObject go in viewPagerItemsToHide)
					go.SetActive(false);
			}
        }

        /// <summary>
        /// Meant to be run from the component's context menu in the editor, so the serialized
        /// timing fields hold clip lengths before play.
        /// </summary>
        [ContextMenu("UpdateTimings")]
        public void GatherAnimTimings()
        {
            attack1Timings = GetTimingsByPattern("_attack_1");
            attack2Timings = GetTimingsByPattern("_attack_2");
            buff1Timings = GetTimingsByPattern("_buff_1");
            debuff1Timings = GetTimingsByPattern("_debuff_1");
            heal1Timings = GetTimingsByPattern("_heal_1");
            special1Timings = GetTimingsByPattern("_unique_1");
            // comboTiming becomes the length of the first clip whose name contains "_combo_begin",
            // or 0.5 when none does.
            try {comboTiming = GetTiming("_combo_begin");}
            catch {Debug.LogError("combo - noncoventional");}

        }

        AnimationTimings GetTimingsByPattern(string startwith)
        {
            // Each phase is looked up by suffix; for example, "_attack_1" reads the clips
            // containing "_attack_1_begin", "_attack_1_loop", "_attack_1_release" and
            // "_attack_1_toidle".
            return new AnimationTimings()
                {
                    Begin = GetTiming(startwith + "_begin"),
                    Loop = GetTiming(startwith + "_loop"),
                    Release = GetTiming(startwith  + "_release"),
                    ToIdle = GetTiming(startwith + "_toidle")
                };
        }

        float GetTiming(string animName)
        {
            float t = 0.5f;
            try{
                // Clip names are lowercased before the substring test but animName is not, so
                // patterns must already be lowercase. The first clip in the controller's order
                // wins. With no match, FirstOrDefault returns null, reading .length throws, and
                // the catch keeps the 0.5 default.
                t = runtimeAnimC.animationClips.FirstOrDefault(clip => clip.name.ToLower().Contains(animName)).length;
            }
            catch(System.Exception)
            {
                Debug.LogError(animName+ "no clip found");
            }
            return t;
        }
    }
}
