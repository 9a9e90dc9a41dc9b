/*
 * Drives the arena's character visuals. Init spawns one model per snapshot character under the
 * self or opponent holder found by tag, and keys every per-character dictionary by battle tag.
 * CastSkill and CastCombo replace any running cast coroutine for a tag with a new one. That
 * coroutine logs the cast to a history panel, scales the animator to fit the cast time, fires
 * triggers, spawns the effect through RenderSkill, then refreshes the card panel from the
 * dictionary last given to UpdateCharacters. RenderDiff shows stat popups one at a time through
 * the shared dmgObject field. Init must run first, and UpdateCharacters must run before any cast
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelsaFen.MeldaVel.Client.Assets.Sources.Models;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Protocol.Battle;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class CharactersLayerBehaviour : MonoBehaviour
    {
        private const string CharactersFolderPath = "Characters/";
        /// <summary>
        /// These are Unity tags, not object names. FindGameObjectWithTag uses them to find the
        /// holders that parent the player's and the opponent's models.
        /// </summary>
        private const string SelfCharacterHolderName = "SelfPosition";
        private const string VillainCharacterHolderName = "OpponentPosition";
        /// <summary>
        /// These are animator trigger names fired through SetTrigger, so each must match a
        /// parameter in the character animator controllers.
        /// </summary>
        private const string DeathTrigger = "Death";
        private const string VictoryTrigger = "Victory";
        private const string ForceIdleTrigger = "InitDefault";
        private const string ReleaseTrigger = "Release";
        private const string HitTrigger = "Hit";

        #region SerializeFields

        /// <summary>
        /// Init fills this panel only for the local player. Its IsCasting flag is cleared when a
        /// local player's cast coroutine ends.
        /// </summary>
        [SerializeField]
        private CardsPanelBehaviour cardsPanelBehaviour;
        /// <summary>
        /// Casts by any tag other than playerBattleTag are logged here. Init clears it only when it
        /// is assigned.
        /// </summary>
        [SerializeField]
        private SkillsHistory enemyHistory;
        [SerializeField]
        private SkillsHistory selfHistory;
        /// <summary>
        /// RenderDot spawns this prefab above each character whose snapshot Health is nonzero.
        /// </summary>
        [SerializeField]
        private GameObject overHeadTextPrefab;
        /// <summary>
        /// RenderEmotion spawns this emote popup and destroys it after three seconds.
        /// </summary>
        [SerializeField]
        private GameObject popUp3dPrefab;

        #endregion
        #region Private Fields

        /// <summary>
        /// Maps battle tag to the spawned model. Each model's parent transform is its holder, which
        /// also anchors cast sounds, effects and popups.
        /// </summary>
        private Dictionary<string, CharacterPrefabBehaviour> characterPrefabBehaviours;
        /// <summary>
        /// Stored as the caller's dictionary reference. CastSkill looks abilities up per tag by
        /// current spec Id.
        /// </summary>
        private Dictionary<string, List<MetaAbility>> charactersMetaAbilities;
        /// <summary>
        /// Per-tag combo lists. CastCombo indexes these either by skill Id or by card count.
        /// </summary>
        private Dictionary<string, List<MetaCombo>> charactersMetaCombos;
        /// <summary>
        /// Holds one entry per battle tag, set to null when that character is not casting. Init
        /// adds null entries so the indexer lookups in the cast methods never miss a known tag.
        /// </summary>
        private Dictionary<string, Coroutine> castCoroutines;
        /// <summary>
        /// Holds the dictionary last passed to UpdateCharacters. Both cast coroutines pass it back
        /// to UpdateCharacters when they finish.
        /// </summary>
        private Dictionary<string, LocalCharacter> localCharacters;
        /// <summary>
        /// Only holders with a TotemsLayerBehaviour in their hierarchy get an entry. A totem skill
        /// from any other caster would fail the lookup in RenderSkill.
        /// </summary>
        private Dictionary<string, TotemsLayerBehaviour> totemsHolders;
        /// <summary>
        /// Holds the most recent stat popup. While it is non-null, RenderDiff queues further popups
        /// through WaitToCreateDmg instead of spawning them at once.
        /// </summary>
        private GameObject dmgObject;
        private string playerBattleTag = string.Empty;

        #endregion
        #region Properties

        /// <summary>
        /// This is the creature type Id of the local player's character. Init compares it with each
        /// opponent's Id to detect a same-creature matchup.
        /// </summary>
        public int PlayerCreatureTypeId { get; private set; }
        public CardsPanelBehaviour CardsPanel => cardsPanelBehaviour;

        #endregion
        #region Public API

        /// <summary>
        /// Expects battleTag to be a key of root.Characters, playersAbilities to hold every
        /// character key, and playersCombos to hold battleTag. Each call builds fresh dictionaries,
        /// so calling again does not raise duplicate-key errors.
        /// </summary>
        public void Init(
            string battleTag,
            SnapshotEntity root,
            Dictionary<string, List<MetaAbility>> playersAbilities,
            Dictionary<string, List<MetaCombo>> playersCombos)
        {
            playerBattleTag = battleTag;
            // First throws when no character matches battleTag.
            PlayerCreatureTypeId = root.Characters.First(o => o.Key == battleTag).Value.Id;
            characterPrefabBehaviours = new Dictionary<string, CharacterPrefabBehaviour>();
            charactersMetaAbilities = playersAbilities;
            charactersMetaCombos = playersCombos;
            castCoroutines = new Dictionary<string, Coroutine>();
            totemsHolders = new Dictionary<string, TotemsLayerBehaviour>();

            foreach (var character in root.Characters)
            {
                // The model is fetched synchronously and spawned at the origin. It is reparented
                // and its local transform is reset further down.
                var prefab = Creatures.SyncFetchCreatureModelById(character.Value.Id);
                var obj = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                var characterBehaviour = obj.GetComponent<CharacterPrefabBehaviour>();
                Transform parent;
                var metaAbilities = playersAbilities[character.Key];
                // The card panel receives the current spec of every ability, in the same order as
                // metaAbilities.
                var skillEntities = metaAbilities.Select(t => t.Spec.Current).ToList();
                if (character.Key == battleTag)
                {
                    var storage = StorageImpl.Instance;
                    var ability = GameObject.FindGameObjectWithTag(SelfCharacterHolderName);
                    var comboSkills = charactersMetaCombos[battleTag].Select(mx => mx.Spec.Current).ToList();
                    parent = ability.transform;
                    // Outside the completed tutorial, the panel starts from the scripted hand
                    // TutorialScenarios supplies. Otherwise the last argument is null.
                    if (storage.TutorialComplete)
                    {
                        cardsPanelBehaviour.InitPanel(skillEntities, comboSkills, metaAbilities, null);
                    }
                    else
                    {
                        cardsPanelBehaviour.InitPanel(skillEntities, comboSkills, metaAbilities, TutorialScenarios.StartHandsBattleDeck());
                    }
                }
                else
                {
                    var opponentPosition = GameObject.FindGameObjectWithTag(VillainCharacterHolderName);
                    parent = opponentPosition.transform;
                    // When the opponent is the same creature type as the player, the opponent's
                    // model also renders its ammo.
                    if (PlayerCreatureTypeId == character.Value.Id)
                    {
                        characterBehaviour.RenderOpponentAmmo();
                    }
                }

                // GetComponentInChildren also checks the holder itself. A missing component leaves
                // the tag out of totemsHolders.
                var totemsLayer = parent.GetComponentInChildren<TotemsLayerBehaviour>();
                if (null != totemsLayer)
                {
                    totemsHolders.Add(character.Key, totemsLayer);
                }

                // After reparenting, local scale, position and rotation are reset. This makes the
                // model sit exactly on its holder and inherit the holder's scale.
                obj.transform.parent = parent;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localEulerAngles = Vector3.zero;
                characterBehaviour.SetBattleIdle();
                characterPrefabBehaviours.Add(character.Key, characterBehaviour);
                // A null entry registers the tag, so the first cast's null check and assignment
                // both find it.
                castCoroutines.Add(character.Key, null);
            }
            
            // Both histories are cleared so entries from an earlier battle do not carry over.
            if (null != enemyHistory)
            {
                enemyHistory.Clear();
            }
            
            if (null != selfHistory)
            {
                selfHistory.Clear();
            }
        }

        /// <summary>
        /// The dictionary must contain playerBattleTag. Only the local player's entry reaches the
        /// card panel.
        /// </summary>
        public void UpdateCharacters(Dictionary<string, LocalCharacter> characters)
        {
            localCharacters = characters;
            var player = characters[playerBattleTag];
            cardsPanelBehaviour.UpdatePanel(player);
        }

        /// <summary>
        /// A cardsCount of 0 selects the combo whose current spec Id equals skillId. Otherwise
        /// cardsCount picks by position, so 3 cards selects the element at index 2.
        /// </summary>
        public void CastCombo(int cardsCount, string playerTag, int skillId, LocalCharacter metaCharacter)
        {
            string battleTag = playerTag;
            var metaCombo = cardsCount == 0 ?
                charactersMetaCombos[battleTag].Find(o => o.Spec.Current.Id == skillId)
                : charactersMetaCombos[battleTag][cardsCount - 1];
            // Stopping the previous coroutine keeps at most one cast running per character. The
            // stopped cast skips its cleanup steps, such as resetting the animator speed.
            if (null != castCoroutines[battleTag])
            {
                StopCoroutine(castCoroutines[battleTag]);
            }

            // CastTime is in milliseconds, so 1500 becomes 1.5 seconds.
            var castTime = metaCombo.Spec.Current.CastTime / 1000f;
            castCoroutines[battleTag] = StartCoroutine(StartCastCombo(metaCombo, castTime, battleTag, cardsCount));
        }

        public void CastSkill(string battleTag, int skillId, LocalCharacter metaCharacter, Action onRelease)
        {
            MetaAbility metaAbility = charactersMetaAbilities[battleTag].Find(o => o.Spec.Current.Id == skillId);
            if (null != castCoroutines[battleTag])
            {
                StopCoroutine(castCoroutines[battleTag]);
            }

            var castTime = metaAbility.Spec.Current.CastTime / 1000f;
            // Animations is keyed by the caster's Root.Id. The stored value becomes the index that
            // GetAnimationTrigger maps to a trigger name.
            int triggerIndex = (int) metaAbility.Spec.Meta.Animations[metaCharacter.Root.Id];
            castCoroutines[battleTag] = StartCoroutine(StartCastSkill(metaAbility, castTime, battleTag, triggerIndex, onRelease));
        }

        /// <summary>
        /// The sound and effect are both anchored at the caster's holder. Each is scheduled for
        /// destruction after castTime seconds, apart from sounds carrying an EffectSound component,
        /// which are not destroyed here.
        /// </summary>
        public void RenderCastEffect(MetaAbility metaAbility, float castTime, string casterBattleTag)
        {
            if (null != metaAbility.Render.CastSoundPrefab)
            {
                var sound = Instantiate(metaAbility.Render.CastSoundPrefab);
                sound.transform.position = characterPrefabBehaviours[casterBattleTag].transform.parent.position;
                var effect = (sound.GetComponent<EffectSound>() == null);
                if (effect)
                {
                    Destroy(sound, castTime);
                }
            }

            // Without a cast effect prefab, only the sound plays.
            if (null == metaAbility.Render.CastFxPrefab) return;
            var cpBehaviour = characterPrefabBehaviours.First(o => o.Key == casterBattleTag).Value;
            var abilityPrefab = metaAbility.Render.CastFxPrefab;
            var effectObj = Instantiate(abilityPrefab, Vector3.zero, Quaternion.identity);
            effectObj.transform.SetParent(characterPrefabBehaviours[casterBattleTag].transform.parent);
            effectObj.transform.localEulerAngles = Vector3.zero;
            // An effect with a CastEffectDriver is placed at the Damage target, shifted by
            // InstanceDelta in the holder's local space, and given the Cast target as Traget. Any
            // other effect sits at the Damage target.
            CastEffectDriver castEffectDriver = effectObj.GetComponent<CastEffectDriver>();
            if (castEffectDriver != null)
            {
                var castDamageTransform = cpBehaviour.GetTargetTransform(MagicBoltDriver.TargetType.Damage).position;
                effectObj.transform.position = castDamageTransform;
                effectObj.transform.localPosition = effectObj.transform.localPosition + castEffectDriver.InstanceDelta;
                castEffectDriver.Traget = cpBehaviour.GetTargetTransform(MagicBoltDriver.TargetType.Cast);
            }
            else
            {
                effectObj.transform.position = cpBehaviour.GetTargetTransform(MagicBoltDriver.TargetType.Damage).position;
            }

            effectObj.SetActive(true);
            Destroy(effectObj, castTime);
        }

        /// <summary>
        /// The caster is the entry keyed by casterBattleTag, and the target is the first entry with
        /// any other key. Without an apply effect prefab, the method returns before the apply sound
        /// is spawned.
        /// </summary>
        public void RenderSkill(SkillEntity skillEntity, SkillRender skillRenderer, string casterBattleTag, bool isUltimate)
        {
            var casterCharBehaviour = characterPrefabBehaviours.First(o => o.Key == casterBattleTag).Value;
            var targetCharBehaviour = characterPrefabBehaviours.First(o => o.Key != casterBattleTag).Value;
            var skillFxPrefab = skillRenderer.ApplyFxPrefab;
            var skillSoundPrefab = skillRenderer.ApplySoundPrefab;

            if (null == skillFxPrefab) return;

            var skillPrefab = Instantiate(skillFxPrefab, Vector3.zero, Quaternion.identity);
            if (null != skillPrefab)
            {
                // This tag lets RenderFinal find and destroy live skill effects.
                skillPrefab.tag = "Effect";
                skillPrefab.transform.SetParent(characterPrefabBehaviours[casterBattleTag].transform.parent);
                var magicBoltDriver = skillPrefab.GetComponent<MagicBoltDriver>();
                if (magicBoltDriver != null)
                {
                    // A totem is handed to the caster's totem holder and kept for EffectTime
                    // milliseconds when that value is positive. The early return skips the apply
                    // sound.
                    if (magicBoltDriver.IsTotem)
                    {
                        if (skillEntity.Effects[0].EffectTime > 0)
                        {
                            magicBoltDriver.autodestroyTime = skillEntity.Effects[0].EffectTime / 1000f;
                        }
                    
                        var totemsHolder = totemsHolders[casterBattleTag];
                        totemsHolder.PutTotem(skillPrefab);
                        return;
                    }
                    
                    Transform instanceTransform;
                    // Target.Self resolves against the caster, and any other value resolves
                    // against the opponent. The same rule picks the destination below.
                    if (magicBoltDriver.instanceTarget == MagicBoltDriver.Target.Self)
                    {
                        instanceTransform = casterCharBehaviour.GetTargetTransform(magicBoltDriver.instanceTargetType);
                    }
                    else
                    {
                        instanceTransform = targetCharBehaviour.GetTargetTransform(magicBoltDriver.instanceTargetType);
                    }
                
                    // With UseZeroTransform, the effect copies the spawn point's world rotation.
                    // The reset further down is skipped in that case.
                    if (magicBoltDriver.UseZeroTransform)
                    {
                        skillPrefab.transform.rotation = instanceTransform.rotation;
                    }
                
                    Transform destinationTransform;
                    if (magicBoltDriver.destinationTarget == MagicBoltDriver.Target.Self)
                    {
                        destinationTransform =
                            casterCharBehaviour.GetTargetTransform(magicBoltDriver.destinationTargetType);
                    }
                    else
                    {
                        destinationTransform =
                            targetCharBehaviour.GetTargetTransform(magicBoltDriver.destinationTargetType);
                    }

                    skillPrefab.transform.position = instanceTransform.position;
                    if (skillEntity.Effects[0].EffectTime > 0)
                    {
                        magicBoltDriver.autodestroyTime = skillEntity.Effects[0].EffectTime / 1000f;
                    }
                    magicBoltDriver.target = destinationTransform;
                    // The hit delay defaults to 100 ms unless ApplyTime exceeds 10. For example,
                    // ApplyTime 8 gives 0.1 s and ApplyTime 400 gives 0.4 s.
                    float hitTime = 100;
                    if (skillEntity.Effects[0].ApplyTime > 10)
                    {
                        hitTime = skillEntity.Effects[0].ApplyTime;
                    }
                    magicBoltDriver.TimeToHit = hitTime / 1000f;
                    // For ultimates, the caster's ExecuteUntilApply gets the same delay in seconds
                    // as the bolt's TimeToHit.
                    if (isUltimate)
                    {
                        casterCharBehaviour.ExecuteUntilApply(hitTime / 1000f);
                    }
                    if (magicBoltDriver.overrideScale)
                    {
                        // The effect takes the holder's local scale instead of keeping its own.
                        skillPrefab.transform.localScale = skillPrefab.transform.parent.localScale;
                    }
                    if (magicBoltDriver && !magicBoltDriver.UseZeroTransform)
                    {
                        skillPrefab.transform.localEulerAngles = Vector3.zero;
                    }
                }
            }

            // The apply sound is spawned at the origin and is not destroyed here.
            if (null != skillSoundPrefab)
            {
                Instantiate(skillSoundPrefab);
            }
        }

        /// <summary>
        /// The local player's model is the entry keyed by playerBattleTag, and the opponent's is
        /// the first other key.
        /// </summary>
        public void RenderSelfEmotion(int emoteId)
        {
            var cpBehaviour = characterPrefabBehaviours.First(o => o.Key == playerBattleTag).Value;
            RenderEmotion(cpBehaviour, emoteId);
        }

        public void RenderOpponentEmotion(int emoteId)
        {
            var cpBehaviour = characterPrefabBehaviours.First(o => o.Key != playerBattleTag).Value;
            RenderEmotion(cpBehaviour, emoteId);
        }

        /// <summary>
        /// The emote is raised 1.2 units above the Position target and destroyed after three
        /// seconds. Its canvas is turned toward the main camera, then its roll is zeroed so the
        /// text stays level.
        /// </summary>
        private void RenderEmotion(CharacterPrefabBehaviour cpBehaviour, int emoteId)
        {
            var emotion = Instantiate(popUp3dPrefab, cpBehaviour.GetTargetTransform(MagicBoltDriver.TargetType.Position).position, Quaternion.identity);
            var popUp3DViewBehaviour = emotion.GetComponent<PopUp3DViewBehaviour>();
            popUp3DViewBehaviour.SetAnimation(emoteId.ToString());
            Destroy(emotion, 3f);
            emotion.transform.SetParent(cpBehaviour.GetTargetTransform(MagicBoltDriver.TargetType.Position));
            emotion.transform.localPosition = emotion.transform.localPosition + new Vector3(0,1.2f,0);
            emotion.transform.localEulerAngles = Vector3.zero;
            popUp3DViewBehaviour.CanvasObject.transform.LookAt(Camera.main.transform);
            float x = popUp3DViewBehaviour.CanvasObject.transform.localEulerAngles.x;
            float y= popUp3DViewBehaviour.CanvasObject.transform.localEulerAngles.y;
            popUp3DViewBehaviour.CanvasObject.transform.localEulerAngles = new Vector3(x, y, 0);
        }
        
        /// <summary>
        /// Each nonzero snapshot Health is printed in red one unit above that character's Position
        /// target. A zero Health value draws nothing.
        /// </summary>
        public void RenderDot(SnapshotEntity snapshotEntity)
        {
            foreach (var t in snapshotEntity.Characters)
            {
                if (t.Value.Health != 0)
                {
                    var playerHPOverHeadPanel = Instantiate(overHeadTextPrefab, characterPrefabBehaviours[t.Key].GetTargetTransform(MagicBoltDriver.TargetType.Position).position, Quaternion.identity);
                    playerHPOverHeadPanel.transform.SetParent(characterPrefabBehaviours[t.Key].GetTargetTransform(MagicBoltDriver.TargetType.Position));
                    playerHPOverHeadPanel.transform.localPosition = playerHPOverHeadPanel.transform.localPosition + new Vector3(0,1,0);
                    playerHPOverHeadPanel.transform.localEulerAngles = Vector3.zero;
                    var ohT = playerHPOverHeadPanel.GetComponent<OverHeadText>();
                    ohT.PrintTextOverHead(t.Value.Health.ToString(), Color.red, 1, 0);
                }
            }
        }

        /// <summary>
        /// Popups appear only for snapshots whose metadata marks an explicit diff. Per character,
        /// only the first nonzero stat is shown, checked in the order health, attack, defence,
        /// resource.
        /// </summary>
        public void RenderDiff(SnapshotEntity snapshotEntity)
        {
            if (snapshotEntity != null && snapshotEntity.Characters != null)
            {
                foreach (var t in snapshotEntity.Characters)
                {
                    var hpDiff = t.Value.Health;
                    var attackDiff = t.Value.Attack;
                    var resourceDiff = t.Value.Resource;
                    var defenceDiff = t.Value.Defence;
                    if (snapshotEntity.Metadata != null && (snapshotEntity.Metadata.IsExplicitDiff))
                    {
                        if (hpDiff != 0)
                        {
                            string valueName = String.Empty;
                            // The label comes from the negated sum of the apply diffs.
                            // AttackApplyDiff -3 and DefenceApplyDiff 0 give 3, which selects
                            // "power". Values 2 and 1 give -3, which selects "lower". Zeros select
                            // "health".
                            var specifyValueName = -snapshotEntity.Metadata.AttackApplyDiff -
                                                   snapshotEntity.Metadata.DefenceApplyDiff;
                            if (specifyValueName > 0)
                            {
                                valueName = "power";
                            }
                            else if (specifyValueName < 0)
                            {
                                valueName = "lower";
                            }
                            else
                            {
                                valueName = "health";
                            }
                            // While an earlier popup still exists, the new one waits in a
                            // coroutine. Otherwise it is created immediately.
                            if (null != dmgObject)
                            {
                                StartCoroutine(WaitToCreateDmg(t, hpDiff, valueName));
                            }
                            else
                            {
                                InstantiateDmgObject(t, hpDiff, valueName);
                            }
                        }
                        else if (attackDiff != 0)
                        {
                            if (null != dmgObject)
                            {
                                StartCoroutine(WaitToCreateDmg(t, attackDiff, "attack"));
                            }
                            else
                            {
                                InstantiateDmgObject(t, attackDiff, "attack");
                            }
                        }
                        else if (defenceDiff != 0)
                        {
                            if (null != dmgObject)
                            {
                                StartCoroutine(WaitToCreateDmg(t, defenceDiff, "defence"));
                            }
                            else
                            {
                                InstantiateDmgObject(t, defenceDiff, "defence");
                            }
                        }
                        else if (resourceDiff != 0)
                        {
                            if (null != dmgObject)
                            {
                                StartCoroutine(WaitToCreateDmg(t, resourceDiff, "resource"));
                            }
                            else
                            {
                                InstantiateDmgObject(t, resourceDiff, "resource");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each new popup replaces dmgObject, so later diffs wait on it. When the factory returns
        /// null, dmgObject becomes null and the next popup is not delayed.
        /// </summary>
        private void InstantiateDmgObject(KeyValuePair<string, CharacterEntity> entity, int value, string name)
        {
            dmgObject = DamagePopUpLayerBehaviour.NewInstance(entity.Key, value, name);
            if (null != dmgObject)
            {
                var character = characterPrefabBehaviours[entity.Key];
                if (null != character)
                {
                    ApplyDiffTransform(dmgObject, character);
                }
            }
        }
        
        /// <summary>
        /// The loop polls once per frame while the current popup belongs to the same character and
        /// has not set StartNextPopUp. A popup for another character, or one Unity has destroyed,
        /// does not hold this one back.
        /// </summary>
        private IEnumerator WaitToCreateDmg(KeyValuePair<string, CharacterEntity> entity, int value, string name)
        {
            while (null != dmgObject && dmgObject.GetComponent<DamagePopUpLayerBehaviour>().EntityKey == entity.Key &&
                   !dmgObject.GetComponent<DamagePopUpLayerBehaviour>().StartNextPopUp)
            {
                yield return null;
            }

            InstantiateDmgObject(entity, value, name);
        }

        /// <summary>
        /// The popup is parented to the character's holder and placed at the Damage target. It is
        /// aimed at the main camera, then reduced to yaw plus 180 degrees, so it stays upright with
        /// its forward axis pointing away from the camera.
        /// </summary>
        private void ApplyDiffTransform(GameObject popup, CharacterPrefabBehaviour character)
        {
            popup.transform.SetParent(character.transform.parent);
            popup.transform.position = character.GetTargetTransform(MagicBoltDriver.TargetType.Damage).position;
            popup.transform.LookAt(Camera.main.transform);
            popup.transform.localEulerAngles =
                new Vector3(0, popup.transform.localEulerAngles.y + 180, 0);
        }

        /// <summary>
        /// The animator speed equals ComboTiming divided by castTime. A 1.2 s timing over a 0.6 s
        /// cast gives speed 2, so the clip ends as the cast does. The wait uses realtime, so
        /// Time.timeScale does not stretch it.
        /// </summary>
        private IEnumerator StartCastCombo(MetaCombo combo, float castTime, string battleTag, int cardscount)
        {
            var casterHistory = battleTag != playerBattleTag
                ? enemyHistory
                : selfHistory;
            casterHistory.Add(combo.Spec.Current, combo.Render.ComboIcon(cardscount), castTime, combo.CurrentRank, 1);

            CharacterPrefabBehaviour caster = characterPrefabBehaviours[battleTag];

            var comboTiming = caster.ComboTiming;
            var animatorSpeed = comboTiming / castTime;
            caster.RuntimeAnimator.speed = animatorSpeed;
            RenderCastAnimation(battleTag, "Combo");

            yield return new WaitForSecondsRealtime(castTime);

            caster.RuntimeAnimator.speed = 1;
            // A combo is always rendered as a non-ultimate skill.
            RenderSkill(combo.Spec.Current, combo.Render, battleTag, false);

            UpdateCharacters(localCharacters);

            caster.UltimateItemsEnd();
            // Clearing the entry marks the character idle, so the next cast has nothing to stop.
            castCoroutines[battleTag] = null;

            if (battleTag == playerBattleTag)
            {
                cardsPanelBehaviour.IsCasting = false;
            }
        }

        /// <summary>
        /// The animation is sped up to fit castTime, and the timings are divided by that speed to
        /// get real seconds. The Release trigger fires 0.033 s early, so the release event lands at
        /// castTime. For example, castTime 1.0 with a scaled Release of 0.3 waits 0.667 s, fires
        /// Release, then waits 0.333 s before onRelease and RenderSkill.
        /// </summary>
        private IEnumerator StartCastSkill(MetaAbility skill, float castTime, string casterId, int triggerIndex, Action onRelease = null)
        {
            var casterHistory = casterId != playerBattleTag
                ? enemyHistory
                : selfHistory;
            casterHistory.Add(skill.Spec.Current, skill.Render.Icon, castTime, skill.CurrentRank, skill.RarityId);

            RenderCastEffect(skill, castTime, casterId);
            
            CharacterPrefabBehaviour caster = characterPrefabBehaviours[casterId];
            var animationTimings = caster.GetAnimationTimings(triggerIndex);
            var animatorSpeed = AnimationSpeedCalculator.Calculate(animationTimings, castTime);
            caster.RuntimeAnimator.speed = animatorSpeed;
            string trigger = GetAnimationTrigger(triggerIndex);
            // Only trigger index 4 maps to "Ultimate". That index also makes RenderCastAnimation
            // start the ultimate items and makes RenderSkill call ExecuteUntilApply.
            bool isUltimate = trigger == "Ultimate";
            RenderCastAnimation(casterId, trigger);

            var scaledTimings = animationTimings / animatorSpeed;

            var triggerPrelaunchTime = 0.033f;
            var timeToReleaseTrigger = castTime - scaledTimings.Release - triggerPrelaunchTime;
            var timeFromReleaseTriggerToReleaseEvent = triggerPrelaunchTime + scaledTimings.Release;
            var TimeFromReleaseEventToIdle = scaledTimings.ToIdle;

            yield return new WaitForSeconds(timeToReleaseTrigger);
            RenderAnimation(casterId, ReleaseTrigger);
            caster.RuntimeAnimator.SetTrigger(ReleaseTrigger);

            yield return new WaitForSeconds(timeFromReleaseTriggerToReleaseEvent);
            onRelease?.Invoke();
            RenderSkill(skill.Spec.Current, skill.Render, casterId, isUltimate);

            // After the release, the coroutine waits out the scaled return-to-idle time before
            // restoring normal animator speed.
            yield return new WaitForSeconds(TimeFromReleaseEventToIdle);
            caster.RuntimeAnimator.speed = 1;

            UpdateCharacters(localCharacters);

            caster.UltimateItemsEnd();

            castCoroutines[casterId] = null;

            if (casterId == playerBattleTag)
            {
                cardsPanelBehaviour.IsCasting = false;
            }
        }

        /// <summary>
        /// Indexes 1 through 6 name specific animator triggers, and any other index falls back to
        /// "Idle".
        /// </summary>
        private static string GetAnimationTrigger(int triggerIndex)
        {
            switch (triggerIndex)
            {
                case 1:
                    return "FireBall";
                case 2:
                    return "Shot";
                case 3:
                    return "CastAbility";
                case 4:
                    return "Ultimate";
                case 5:
                    return "Debuff1";
                case 6:
                    return "Heal1";
                default:
                    return "Idle";
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name, so the Hit trigger goes to whichever tag
        /// is passed in. Unknown tags throw.
        /// </summary>
        public void RenderHit(string playerBattleTag)
        {
            var characterPrefab = characterPrefabBehaviours[playerBattleTag];
            characterPrefab.RuntimeAnimator.SetTrigger(HitTrigger);
        }

        /// <summary>
        /// Running cast keys are collected first, because writing into castCoroutines while
        /// enumerating it would invalidate the enumerator. The opponent is the first entry whose
        /// key is not the local player's.
        /// </summary>
        public void RenderFinal(bool isVictory)
        {
            List<string> activeCoroutines = new List<string>();
            foreach (var c in castCoroutines)
            {
                if (null != c.Value)
                {
                    activeCoroutines.Add(c.Key);
                }
            }
            
            foreach (var activeCoroutine in activeCoroutines)
            {
                StopCoroutine(castCoroutines[activeCoroutine]);
                castCoroutines[activeCoroutine] = null;
            }
            
            var enemyBattleTag = characterPrefabBehaviours.First(o => o.Key != playerBattleTag).Key;
            if (isVictory)
            {
                RenderAnimation(playerBattleTag, VictoryTrigger);
                RenderAnimation(enemyBattleTag, DeathTrigger);
            }
            else
            {
                RenderAnimation(playerBattleTag, DeathTrigger);
                RenderAnimation(enemyBattleTag, VictoryTrigger);
            }

            // This finds every live object RenderSkill tagged "Effect" and destroys it.
            var effects = GameObject.FindGameObjectsWithTag("Effect");
            foreach (var effect in effects)
            {
                Destroy(effect);
            }
        }
        #endregion
        #region Invokes

        /// <summary>
        /// An "Ultimate" trigger also starts the caster's ultimate items. The cast coroutine ends
        /// them through UltimateItemsEnd.
        /// </summary>
        private void RenderCastAnimation(string battleTag, string triggerAnimation)
        {
            var characterPrefab = characterPrefabBehaviours[battleTag];
            characterPrefab.RuntimeAnimator.SetTrigger(triggerAnimation);
            if (triggerAnimation == "Ultimate")
            {
                characterPrefab.UltimateItemsStart();
            }
        }

        private void RenderAnimation(string playerBattleTag, string triggerAnimation)
        {
            var characterPrefab = characterPrefabBehaviours[playerBattleTag];
            characterPrefab.RuntimeAnimator.SetTrigger(triggerAnimation);
        }

        #endregion
    }
}
