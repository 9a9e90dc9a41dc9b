/*
 * Drives the battle HUD for one arena match: health bars, resource pips, names, avatars,
 * countdown, timed effect icons and the end-of-battle result screens. InitLayer must run first,
 * because it stores the player's battle tag and the arena pass and builds the per-character
 * dictionary that RenderCurrent and RenderDiff index by battle tag. RenderCharacter turns each
 * character's current-to-root ratios into sliders and text, and stores the player's resource
 * fraction. Update redraws that fraction as pips, but only after ShowLayer has started the game.
 * Hits are published through OnCharacterBattleTagReciever. RenderResultsLayer either opens the
 * tutorial win screen or fetches the player and encounter from the server and then opens the win
 * or loss layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelsaFen.Models;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TelsaFen.MeldaVel.Protocol.Battle;
using TelsaFen.MeldaVel.Protocol.Encounters;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Queue;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Models.Entities;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using NGettext;
using TelsaFen.MeldaVel.Client.Scenes.Arena.Views;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class UILayerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Turns a 0–1 resource fraction into a pip count. For example, 0.35 gives 3.5, so the fill
        /// loop in Update lights pips 0 to 3 (i &lt; 3.5). A full bar gives 10, so the pip array
        /// needs at least ten entries.
        /// </summary>
        private const float ResourceSliderSpeedModifier = 10;
        
        /// <summary>
        /// Battle tags that mark a training opponent. RenderResultsLayer looks for either one among
        /// the character keys to choose the tutorial win screen.
        /// </summary>
        private const string EmptyAiTag = "#empty-ai-tag";
        private const string AiTag = "#ai-tag";

        /// <summary>
        /// Seconds needed to regain one resource point, set from milliseconds by
        /// ChangeResourceTimer. While it is still 0, deltaTime divided by it is infinity, so the
        /// partial pip in Update fills at once.
        /// </summary>
        private float ResourceRecoveryTimer = 0;
        
        [SerializeField] private GameObject battleLayout;
        [SerializeField] private LostLayerViewBehaviour lostLayerBehaviour;
        [SerializeField] private WinLayerViewBehaviour winLayerBehaviour;
        [SerializeField] private GameObject ResourceIncreaseEffect;
        [SerializeField] private GameObject MaxResourceEffect;
        [SerializeField] private Slider selfHealthImage;
        [SerializeField] private Slider enemyHealthImage;
        [SerializeField] private Slider selfDecreaseHealthImage;
        [SerializeField] private Animator selfDecreaseHealthAnimator;
        [SerializeField] private Slider enemyDecreaseHealthImage;
        [SerializeField] private Animator enemyDecreaseHealthAnimator;
        /// <summary>
        /// One entry per resource point, indexed by whole points in Update.
        /// </summary>
        [SerializeField] private ManabarEntity[] selfResourceLayout;
        [SerializeField] private Text selfHealthText;
        [SerializeField] private Text selfResourceText;
        [SerializeField] private Text enemyHealthText;
        [SerializeField] private Text timerText;
        [SerializeField] private GameObject selfEffects;
        [SerializeField] private GameObject enemyEffects;
        [SerializeField] private CameraShakeBehaviour cameraShakeBehaviour;
        [SerializeField] private Text playerDisplayNameText;
        [SerializeField] private Text villainDisplayNameText;
        [SerializeField] private Button cameraButton;
        [SerializeField] private GameObject photoLayout;
        [SerializeField] private Button chatButton;
        [SerializeField] private GameObject[] countdownObjects;
        [SerializeField] private GameObject countdownBg;
        [SerializeField] private GameObject smallHealthPanel;
        [SerializeField] private Image connectionImage;
        [SerializeField] private StatsBonusView selfStats;
        [SerializeField] private StatsBonusView enemyStats;
        [SerializeField] private TimedEffectView timedEffectPrefab;
        [SerializeField] private AvatarController selfAvatar;
        [SerializeField] private AvatarController enemyAvatar;
        [SerializeField] private Text battleStartText;
        
        /// <summary>
        /// The last health and resource fractions drawn. They start at 1 (full), and
        /// RenderCharacter compares incoming fractions against them to trigger the fade, the
        /// max-mana effect and the mana sound.
        /// </summary>
        private float currentSelfHealthPercentage = 1;
        private float currentEnemyHealthPercentage = 1;
        private float currentSelfResourcePercentage = 1;
        private float timeSpent = 0f;

        private string playerBattleTag = string.Empty;
        private bool augmentedEnabled;
        private PassEntity currentArena;
        /// <summary>
        /// Keyed by battle tag and recreated on every InitLayer call.
        /// </summary>
        private Dictionary<string, LocalCharacter> metaCharacters;

        private static readonly TimeSpan ResultRequestDelay = TimeSpan.FromSeconds(2);

        public IStorage Storage
        {
            get { return StorageImpl.Instance; }
        }

        /// <summary>
        /// Emits the battle tag of every character whose health diff in RenderDiff is negative.
        /// </summary>
        private readonly ISubject<string> onCharacterBattleTagHitSubject = new Subject<string>();
        
        public void InitLayer(string battleTag, SnapshotEntity root, PassEntity pass, bool augmented = true)
        {
            playerBattleTag = battleTag;
            metaCharacters = new Dictionary<string, LocalCharacter>();
            currentArena = pass;
            augmentedEnabled = augmented;
            // In augmented mode the result layers' effects are switched off, and the camera button
            // takes the chat button's place.
            if (augmentedEnabled)
            {
                winLayerBehaviour.DisableEffects();
                lostLayerBehaviour.DisableEffects();
            }
            cameraButton.gameObject.SetActive(augmentedEnabled);
            chatButton.gameObject.SetActive(!augmentedEnabled);
            RenderCurrentMetaInfo(pass);
            battleStartText.text = Messages.UnsafeInstance().Catalog.GetString("Battle") + "!";
            // With no characters the dictionary stays empty, so a later RenderCurrent or
            // RenderDiff that carries characters throws on the missing key. Add also throws on a
            // duplicate tag.
            if (null == root || null == root.Characters)
            {
                return;
            }
            foreach (var metaCharacterInfo in root.Characters)
            {
                var metaCharacter = new LocalCharacter(metaCharacterInfo.Value);
                metaCharacters.Add(metaCharacterInfo.Key, metaCharacter);
                RenderCharacter(metaCharacterInfo.Key, metaCharacter);
            }
        }

        /// <summary>
        /// Runs only after ShowLayer. When the resource fraction changed since the last frame,
        /// every pip is cleared and the whole points are relit. Otherwise the next partial pip's
        /// background grows toward full.
        /// </summary>
        private void Update()
        {
            if (!startGame)
            {
                return;
            }
            
            if (currentResource != currentSelfResourcePercentage)
            {
                currentResource = currentSelfResourcePercentage;
                for (var i = 0; i < selfResourceLayout.Length; i++)
                {
                    // Restarts the partial fill once it has passed 0.8, so that a freshly gained
                    // point begins the following pip from empty.
                    if (exCurrentResourceBackgroundValue > 0.8f)
                    {
                        exCurrentResourceBackgroundValue = 0f;
                    }
                    selfResourceLayout[i].ManaBGIcon.value = 0;
                    selfResourceLayout[i].ManaFullIcon.SetActive(false);
                    selfResourceLayout[i].ManaX2Icon.SetActive(false);
                }
                
                float count = currentResource * ResourceSliderSpeedModifier;
                for (int i = 0; i < count; i++)
                {
                    // After RenderResourceDoubleBoost, filled pips show the x2 icon instead of the
                    // normal full icon.
                    if (isDubleResourceTimer)
                    {
                        selfResourceLayout[i].ManaX2Icon.SetActive(true);
                        selfResourceLayout[i].ManaFullIcon.SetActive(false);
                    }
                    else
                    {
                        selfResourceLayout[i].ManaX2Icon.SetActive(false);
                        selfResourceLayout[i].ManaFullIcon.SetActive(true);
                    }
                }
            }

            else
            {
                // Rounds the pip count to pick the pip after the lit ones. The bounds check skips
                // it when the bar is full, where val equals the array length.
                var val = Convert.ToInt32(currentResource * ResourceSliderSpeedModifier);
                // Fills the partial pip over ResourceRecoveryTimer seconds. For example, a 2 s
                // timer adds 0.5 per second, so a 0.2 s frame adds 0.1.
                exCurrentResourceBackgroundValue = Mathf.MoveTowards(exCurrentResourceBackgroundValue, 1, Time.deltaTime / ResourceRecoveryTimer);
                if (val < selfResourceLayout.Length)
                {
                    selfResourceLayout[val].ManaBGIcon.value = exCurrentResourceBackgroundValue;
                }
            }
        }
        
        private float currentResource;
        private float currentResourceRecoveryTimer;
                
        /// <summary>
        /// Replaces each character's Current with the snapshot's absolute values and redraws it.
        /// Every key must already exist from InitLayer.
        /// </summary>
        public void RenderCurrent(SnapshotEntity snapshotEntity)
        {
            if (null == snapshotEntity || null == snapshotEntity.Characters)
            {
                return;
            }
            foreach (var metaCharacterInfo in snapshotEntity.Characters)
            {
                metaCharacters[metaCharacterInfo.Key].Current = metaCharacterInfo.Value;
                RenderCharacter(metaCharacterInfo.Key, metaCharacters[metaCharacterInfo.Key]);
            }
        }

        public void RenderTakeScreenshot()
        {
            GameObjects.NotActive(battleLayout);
            GameObjects.Active(photoLayout);
        }

        public void RenderScreenshotTaken()
        {
            GameObjects.Active(battleLayout);
            GameObjects.NotActive(photoLayout);
        }

        /// <summary>
        /// Looks up the caster's ability with TypeId usedSkill; First throws if none matches and
        /// Max throws on an empty effect list. The duration is the longest effect time, converted
        /// from milliseconds to seconds, so 4500 gives 4.5.
        /// </summary>
        public void AddTimedEffectViewIfNeeded(int usedSkill, string caster) {            
            var skillEntity = currentArena.Players[caster].Abilities.Abilities.First(a => a.TypeId == usedSkill).Spec.Current;
            var effectTime = skillEntity.Effects.Max(e => e.EffectTime) / 1000f;
            var hasBuff = RichSkillEntity.HasEffectOfType(skillEntity, SkillMetaType.Buff);
            var hasDebuff = RichSkillEntity.HasEffectOfType(skillEntity, SkillMetaType.Debuff);
            var isSelf = caster == playerBattleTag;
            if (hasBuff || hasDebuff) {
                // The icon goes next to the player when the player cast a buff or the opponent
                // cast a debuff, and next to the opponent otherwise. For example, an enemy debuff
                // lands under selfEffects.
                var root = isSelf && hasBuff || !isSelf && hasDebuff ? selfEffects : enemyEffects;
                var toSelf = caster == playerBattleTag;
                
                UnityEngine.Object.Instantiate(timedEffectPrefab)
                    .Init(root.transform, usedSkill, effectTime, toSelf);   
            } 
            
        }

        private bool backgroundResourceTimerEnable;
        private bool isDubleResourceTimer;
        /// <summary>
        /// Adds each character's diff onto Current. The stat bonus is current minus root, so a root
        /// attack of 10 that has reached 13 shows +3. A negative health diff counts as a hit, and
        /// only the player's hits shake the camera.
        /// </summary>
        public void RenderDiff(SnapshotEntity snapshotEntity)
        {
            if (null == snapshotEntity || null == snapshotEntity.Characters)
            {
                return;
            }
            foreach (var snapshotEntityCharacter in snapshotEntity.Characters)
            {
                metaCharacters[snapshotEntityCharacter.Key].Current.Attack += snapshotEntityCharacter.Value.Attack;
                metaCharacters[snapshotEntityCharacter.Key].Current.Defence += snapshotEntityCharacter.Value.Defence;
                metaCharacters[snapshotEntityCharacter.Key].Current.Health += snapshotEntityCharacter.Value.Health;
                metaCharacters[snapshotEntityCharacter.Key].Current.Resource += snapshotEntityCharacter.Value.Resource;
                metaCharacters[snapshotEntityCharacter.Key].Current.Rps += snapshotEntityCharacter.Value.Rps;
                var bonuses = new CharacterEntity
                    {
                        Attack = metaCharacters[snapshotEntityCharacter.Key].Current.Attack - metaCharacters[snapshotEntityCharacter.Key].Root.Attack,
                        Defence = metaCharacters[snapshotEntityCharacter.Key].Current.Defence - metaCharacters[snapshotEntityCharacter.Key].Root.Defence,
                        Rps = metaCharacters[snapshotEntityCharacter.Key].Current.Rps - metaCharacters[snapshotEntityCharacter.Key].Root.Rps,
                        Health = snapshotEntityCharacter.Value.Health
                    };
                
                var isHitted = snapshotEntityCharacter.Value.Health < 0;
                var isSelf = snapshotEntityCharacter.Key == playerBattleTag;
                    
                if (isHitted)
                {
                    if (isSelf) {
                        RenderCameraShake(snapshotEntityCharacter.Value.Health);
                    }

                    onCharacterBattleTagHitSubject.OnNext(snapshotEntityCharacter.Key);
                }
                    
                RenderCharacter(snapshotEntityCharacter.Key, metaCharacters[snapshotEntityCharacter.Key]);
                
                var statsBonus = isSelf ? selfStats : enemyStats;
                statsBonus.SetArmorBonus(bonuses.Defence);
                statsBonus.SetAttackBonus(bonuses.Attack);
            }
        }

        /// <summary>
        /// The shake strength is the absolute damage. It is skipped in augmented mode or when no
        /// shake component is assigned.
        /// </summary>
        private void RenderCameraShake(int damageRecieved) {
            if (null != cameraShakeBehaviour && !augmentedEnabled)
            {
                cameraShakeBehaviour.RenderShake(Mathf.Abs(damageRecieved));
            }
        }

        public float TimeSpent
        {
            get { return timeSpent; }
            set { timeSpent = value; }
        }

        /// <summary>
        /// Milliseconds to seconds, so 2500 becomes 2.5.
        /// </summary>
        public void ChangeResourceTimer(int time)
        {
            ResourceRecoveryTimer = time / 1000f;
        }

        /// <summary>
        /// Sets the flag that Update reads; the x2 icons appear the next time the resource fraction
        /// changes.
        /// </summary>
        public void RenderResourceDoubleBoost()
        {
            ResourceIncreaseEffect.SetActive(true);
            isDubleResourceTimer = true;
        }

        public void RenderMaxMana(bool isMax)
        {
            MaxResourceEffect.SetActive(isMax);
        }
        
        private float timeBackground;

        private float exCurrentResourceBackgroundValue;
        private float currentBackgroundStep;
        private float nextBackgroundStep;
        
        /// <summary>
        /// RenderCharacter turns this on when the player's health is at or below 20% of root
        /// health.
        /// </summary>
        public void RenderRedPanel(bool isSmall)
        {
            smallHealthPanel.SetActive(isSmall);
        }

        public string TimeLeft
        {
            set
            {
                timerText.text = value;
            }
        }

        public void RenderError(string ex)
        {
        }

        /// <summary>
        /// element indexes countdownObjects; ShowCountDown hides all of them first so each step
        /// adds one object.
        /// </summary>
        public void RenderCountDownObject(int element)
        {
            GameObjects.Active(countdownObjects[element]);
        }
        
        public void ShowCountDown()
        {
            GameObjects.Active(countdownBg);
            GameObjects.NotActive(countdownObjects);
        }

        public void HideCountDown()
        {
            GameObjects.NotActive(countdownBg);
        }

        private bool startGame;
        
        /// <summary>
        /// Setting startGame is what lets Update begin drawing resource pips.
        /// </summary>
        public void ShowLayer()
        {
            GameObjects.Active(battleLayout);
            startGame = true;
        }

        public void ShowTimeOut()
        {
            
        }

        public void ShowConcede()
        {
        }

        /// <summary>
        /// Against a training opponent the tutorial win screen opens after 3 s via Invoke.
        /// Otherwise the real result is fetched.
        /// </summary>
        public void RenderResultsLayer(bool isForceVictory)
        {
            GameObjects.NotActive(battleLayout);
            if (MetaCharacters.ContainsKeySafe(AiTag) || MetaCharacters.ContainsKeySafe(EmptyAiTag))
            {
                Invoke("ShowTutorialWinLayer", 3f);
                return;
            }

            TryRenderEncounterResults(currentArena.ArenaId, isForceVictory);
        }

        /// <summary>
        /// Called by name through Invoke, so renaming the method breaks the string reference in
        /// RenderResultsLayer.
        /// </summary>
        private void ShowTutorialWinLayer()
        {
            GameObjects.NotActive(battleLayout);
            GameObjects.Active(winLayerBehaviour.gameObject);
            winLayerBehaviour.RenderEmpty();
        }

        public void RenderTutorialState()
        {
            var messages = Messages.UnsafeInstance();
            
            timerText.transform.parent.gameObject.SetActive(false);
            
            playerDisplayNameText.text = messages.Catalog.GetString("You");
            villainDisplayNameText.text = messages.Catalog.GetString("Trainer");
        }
        
        public void ConnectionAlertActive(bool isActive)
        {
            if (isActive)
            {
                GameObjects.Active(connectionImage.gameObject);
            }
            else
            {
                GameObjects.NotActive(connectionImage.gameObject);
            }
        }

        public Dictionary<string, LocalCharacter> MetaCharacters
        {
            get
            {
                return metaCharacters;
            }
        }

        public IObservable<string> OnCharacterBattleTagReciever
        {
            get { return onCharacterBattleTagHitSubject; }
        }

        /// <summary>
        /// After a 2 s timer on the main thread, the player and encounter requests both start. Zip
        /// waits for one value from each before anything is shown. The result counts as a win when
        /// the server reports Victory or isForceVictory is set. Analytics then records the seconds
        /// spent, the rank of the Storage battle tag, the outcome and whether the villain is an AI.
        /// </summary>
        private void TryRenderEncounterResults(string arenaId, bool isForceVictory = false)
        {
            Observable.Timer(ResultRequestDelay)
                .ObserveOnMainThread()
                .Subscribe(r =>
                    {
                        var getPlayer = Executor.Execute<PlayerEntity>(new GetSelfRequest(), true);
                        var getEncounter = Executor.Execute<EncounterEntity>(new GetEncounterRequest(arenaId), true);

                        Observable.Zip(getPlayer, getEncounter, (p, e) => new {p, e})
                          .Subscribe(rr =>
                              {
                                  var player = rr.p;
                                  var encounter = rr.e;
                                  var win = isForceVictory;
                                  if (encounter.Result.ResultType == BattleResultType.Victory || isForceVictory)
                                  {
                                      win = true;
                                      ShowPostBattleLayer(player, encounter, win);
                                  }
                                  else
                                  {
                                      win = false; 
                                      ShowPostBattleLayer(player, encounter, win);
                                  }

                                  AnalyticsWrapper.TrackEndEncounter(
                                      encounter, (int) TimeSpent,
                                      currentArena.Players[Storage.BattleTag].Player.CollectionRank.Current.RankId, win,
                                      RichPassEntity.VillainPlayer(currentArena).IsAi);
                              });
                    });
        }

        /// <summary>
        /// A win adds to the rate-me streak and a loss resets it to 0; both add one battle to the
        /// session count.
        /// </summary>
        private void ShowPostBattleLayer(PlayerEntity player, EncounterEntity encounter, bool win)
        {
            GameObjects.NotActive(battleLayout);
            if (win)
            {
                GameObjects.Active(winLayerBehaviour.gameObject);
                winLayerBehaviour.Render(player, encounter);
                Storage.WinsStreakSinceLastRateMePopupDuringSession++;
                Storage.TotalBattlesPlayedSinceLastFbAuthPopupDuringSession += 1;
            }
            else
            {
                GameObjects.Active(lostLayerBehaviour.gameObject);
                lostLayerBehaviour.Render(player, encounter);
                Storage.WinsStreakSinceLastRateMePopupDuringSession = 0;
                Storage.TotalBattlesPlayedSinceLastFbAuthPopupDuringSession += 1;
            }
        }

        /// <summary>
        /// An empty display name falls back to the localized "Unknown", and a missing creature
        /// gives type id 0. The last Load argument is true only for the opponent's avatar.
        /// </summary>
        private void RenderCurrentMetaInfo(PassEntity pass)
        {
            var catalog = Messages.UnsafeInstance().Catalog;
            var selfQueueEntry = RichPassEntity.SelfPlayer(pass);
            var enemyQueueEntry = RichPassEntity.VillainPlayer(pass);
            var selfName = string.IsNullOrEmpty(selfQueueEntry.Player.DisplayName) ? catalog.GetString("Unknown") : selfQueueEntry.Player.DisplayName;
            var enemyName = string.IsNullOrEmpty(enemyQueueEntry.Player.DisplayName) ? catalog.GetString("Unknown") : enemyQueueEntry.Player.DisplayName;
            
            playerDisplayNameText.text = selfName;
            villainDisplayNameText.text = enemyName;
            var selfCreatureTypeId = null == selfQueueEntry.Creature ? 0 : selfQueueEntry.Creature.TypeId;
            var villainCreatureTypeId = null == enemyQueueEntry.Creature ? 0 : enemyQueueEntry.Creature.TypeId;

            selfAvatar.Load(selfQueueEntry.Player.PlayerId, selfCreatureTypeId, false);
            enemyAvatar.Load(enemyQueueEntry.Player.PlayerId, villainCreatureTypeId, true);
        }

        /// <summary>
        /// Health and resource fractions are current over root. The player's branch also handles
        /// the mana sound, the max-mana effect, the red panel and the resource fraction that Update
        /// draws. The opponent's branch updates health only.
        /// </summary>
        private void RenderCharacter(string battleTag, LocalCharacter character)
        {
            var incomingHealthPercentage = (float) character.Current.Health / character.Root.Health;
            var incomingResourcePercentage = (float) character.Current.Resource / character.Root.Resource;
            float currentHealthPercantage;
            if (battleTag == playerBattleTag)
            {
                if (currentSelfResourcePercentage > incomingResourcePercentage)
                {
                    AudioPlayer.Instance.PlayPreloaded("DecreaseManaSoundPrefab");
                }
                
                // The 0.99 threshold switches the effect on when moving from 9 to 10 of 10 points,
                // and off when leaving a full bar.
                if (incomingResourcePercentage >= 0.99f && currentSelfResourcePercentage < 1)
                {
                    RenderMaxMana(true);
                }
                    
                else if(incomingResourcePercentage < 1 && currentSelfResourcePercentage >= 0.99f)
                {
                    RenderMaxMana(false);
                }
                currentHealthPercantage = currentSelfHealthPercentage;

                // For example, a root health of 500 shows the red panel at 100 or below.
                if (character.Current.Health <= character.Root.Health * 0.2f)
                {
                    RenderRedPanel(true);
                }

                else
                {
                    RenderRedPanel(false);
                }
                
                // When health changed by more than a rounding margin, the decrease slider is left
                // at the old value and then faded out, so the lost segment is visible briefly.
                if (Math.Abs(currentHealthPercantage - incomingHealthPercentage) > 0.0001f)
                {
                    selfDecreaseHealthImage.value = currentSelfHealthPercentage;
                    selfDecreaseHealthAnimator.SetTrigger("Fade");
                }
                currentSelfHealthPercentage = incomingHealthPercentage;
                selfHealthImage.value = incomingHealthPercentage;
                
                currentSelfResourcePercentage = incomingResourcePercentage;
                
                // Clamped so overkill and overheal show 0 or the root value; health at -20
                // displays 0.
                selfHealthText.text = Mathf.Clamp(character.Current.Health, 0, character.Root.Health).ToString();
                selfResourceText.text = Mathf.Clamp(character.Current.Resource, 0, character.Root.Resource).ToString();
            } else
            {
                currentHealthPercantage = currentEnemyHealthPercentage;
                if (Math.Abs(currentHealthPercantage - incomingHealthPercentage) > 0.0001f)
                {
                    enemyDecreaseHealthImage.value = currentEnemyHealthPercentage;
                    enemyDecreaseHealthAnimator.SetTrigger("Fade");
                }
                currentEnemyHealthPercentage = incomingHealthPercentage;
                enemyHealthImage.value = incomingHealthPercentage;
                enemyHealthText.text = Mathf.Clamp(character.Current.Health, 0, character.Root.Health).ToString();
            }
        }
    }
}
