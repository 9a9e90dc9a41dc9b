/*
 * Runs one client-side battle scene. When the object is enabled, it reads the pass, abilities and
 * combos that the previous scene stored in Args. It sets up the UI and character layers, then
 * opens a socket client to the battle node, trying IPv4 first and falling back to IPv6 if that
 * connect fails. Each received byte goes into a shared buffer, which is parsed as a Thrift
 * handshake result until authorized and as snapshot entities after that. Snapshots drive the
 * countdown, rendering, opponent actions and the end result. Every outgoing message is an
 * ActionEntity whose SkillId holds either a real skill id or a control id. CloseArena tears the
 * connection down and is called from disable, destroy, the final packet, Disconnect and cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Net.Http.Requests.Rewards;
using TelsaFen.MeldaVel.Client.Scenes.Loading;
using TelsaFen.MeldaVel.Client.Scenes.Main;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Util.Behaviour;
using TelsaFen.MeldaVel.Protocol.Battle;
using NGettext;
using ReactiveSockets;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Attribute = System.Attribute;
using TelsaFen.MeldaVel.Protocol.Queue;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    /// <summary>
    /// Its public methods LoadMenu, Disconnect, ConcedeRequest, OnTakePhotoClick, the emote
    /// handlers and OnCancelButtonClick are not called from inside this class.
    /// </summary>
    public class ArenaBehaviour : BaseBehaviour
    {
        /// <summary>
        /// Keys into Args.ObjectArgs and Args.BoolArgs, which the caller fills before enabling this
        /// scene. StartArena calls Args.Clear() once it has read them, so every value needed later
        /// is copied into a field first.
        /// </summary>
        public const string SnapshotCompatArgsKey = "__mf_snapshot_compat";
        public const string QueuePassArgsKey = "__mf_queue_pass";
        public const string AbilitiesResourcesArgsKey = "__mf_abilities_resources";
        public const string CombosResourcesArgsKey = "__mf_combos_resources";
        public const string AugmentedResourceArgsKey = "__mf_augmented_resources";
        public const string ArenaObjectKey = "__mf_arena_Object";
        /// <summary>
        /// Skill id used for the combo cast animation, for both the local player and the opponent.
        /// It is separate from ComboActionPacketId, which is the id that goes over the wire.
        /// </summary>
        public const int ComboSkillId = 28;
        #pragma warning disable 0414
        /// <summary>
        /// Thresholds compared in FixedUpdate against the gap between RichTime.UnixTime() readings,
        /// in that same unit. The larger value, 16100, applies only to the first check; later
        /// checks use 12100.
        /// </summary>
        private const int InitialAcceptableConnectionDelay = 16000 + 100;
        private const int AcceptableConnectionDelay = 12000 + 100;
        /// <summary>
        /// Control ids placed in ActionEntity.SkillId instead of a real skill id: ready 0, master
        /// layer -1, concede -3, puppet -4, emote -5, combo -6. Incoming actions with an id below 1
        /// are dropped by HandleAction while the session timer is stopped.
        /// </summary>
        private const int ReadyPacketId = 0;
        private const int MasterLayerPacketId = -1;
        private const int ConcedePacketId = -3;
        private const int PuppetActionId = -4;
        private const int EmoteActionPacketId = -5;
        private const int ComboActionPacketId = -6;
        /// <summary>
        /// Emote ids are sent as OptFlags of an emote packet and passed to RenderSelfEmotion.
        /// Incoming emotes arrive in snapshot metadata as EmoteId, where 0 means no emote.
        /// </summary>
        private const int EmoteIdRofl = 1;
        private const int EmoteIdCry = 2;
        private const int EmoteIdThumbsUp = 3;
        /// <summary>
        /// Seconds of real time that all three emote buttons stay locked after one of them is used.
        /// </summary>
        private const float EmotionDelay = 2.0f;
        private const string PhotoNamePrefix = "LoA";
        #pragma warning restore 0414

        /// <summary>
        /// Scene references set in the inspector. The methods below use them without null checks,
        /// so each one must be assigned.
        /// </summary>
        [SerializeField] private GameObject preLoadingLayout;
        [SerializeField] private Loading.RootLayerBehaviour preLoadingBehaviour;
        [SerializeField] private UILayerBehaviour uiLayer;
        [SerializeField] private CharactersLayerBehaviour charactersLayer;
        [SerializeField] private TimerBehaviour timerBehaviour;
        [SerializeField] private AudioClip battleClip;
        [SerializeField] private AudioClip winClip;
        [SerializeField] private AudioClip loseClip;
        [SerializeField] private TutorialLayerBehaviour tutorialLayerBehaviour;
        [SerializeField] private TutorialLayerBehaviour startTutorialBehaviour;
        [SerializeField] private Text startTutorialText;
        [SerializeField] private Text battleEndText;
        [UsedImplicitly] private AudioClip backgroundClip;
        
        /// <summary>
        /// Set only if FindObjectOfType finds an instance in StartArena; otherwise it stays null.
        /// </summary>
        private RenderSettingsOverride renderSettingsOverride;
        
        /// <summary>
        /// Created by Connect, replaced by ConnectIpV6 when the IPv4 connect fails, and
        /// disconnected and disposed by CloseArena.
        /// </summary>
        private ReactiveClient client;
        /// <summary>
        /// False until a handshake result without an error has been parsed. OnClientByteReceived
        /// uses it to choose which parser gets each byte. It is reset by CloseArena and by the IPv4
        /// failure path.
        /// </summary>
        private bool authorized;
        /// <summary>
        /// Set when a complete snapshot arrives before any character state exists. It is cleared by
        /// the next snapshot with a nonzero TimeLeft, and by Connect and ConnectIpV6.
        /// </summary>
        private bool rootRequest;
        /// <summary>
        /// Latch so the double-boost UI and the timer halving happen at most once per scene
        /// instance.
        /// </summary>
        private bool isRecievedDoubleBoost;
        /// <summary>
        /// Becomes true only at the end of StartCountDown. It gates the connection watchdog and the
        /// tutorial callbacks that react to mana, combos and step changes.
        /// </summary>
        private bool isEncounterRunning;
        /// <summary>
        /// Set by CloseArena before it disconnects, so the Disconnected event raised by that
        /// deliberate close does not show the connection alert.
        /// </summary>
        private bool isClientDisposing;
        private bool isEmotionReady = true;
        private bool augmented;
        /// <summary>
        /// False until the first watchdog check has run, which picks the longer initial threshold;
        /// FixedUpdate then sets it true whether or not the alert fired.
        /// </summary>
        private bool isFirstAcceptablePacketHanlded;
        /// <summary>
        /// Time of the most recent received byte. 0 means no byte has arrived yet or the connection
        /// was closed, and either case disables the watchdog.
        /// </summary>
        private long lastPacketReceivedAt;
        /// <summary>
        /// Deep clone of the pass from Args. It still supplies node id, port, resource delays,
        /// players and analytics data after Args is cleared.
        /// </summary>
        private PassEntity currentPassEntity;
        /// <summary>
        /// Character map from the last snapshot with a nonzero TimeLeft; null before that and after
        /// CloseArena. While it is null, the first complete snapshot triggers a master layer
        /// request.
        /// </summary>
        private Dictionary<string, CharacterEntity> current;
        private Dictionary<string, List<MetaAbility>> abilities;
        /// <summary>
        /// Bytes received since the last successful parse. Each byte is appended and the whole list
        /// is parsed again until RichThrift.parseBytesOrNull returns an entity; then a fresh list
        /// takes its place.
        /// </summary>
        private List<byte> buffer = new List<byte>();
        /// <summary>
        /// Skill ids the puppet loop picks from. Each USE_ABILITY tutorial step only appends to
        /// this list, so ids from earlier steps remain candidates.
        /// </summary>
        private readonly List<int> aiSkillsList = new List<int>();
        private GameObject arenaObject;
        /// <summary>
        /// Handle of the running puppet loop. It is stopped before a new loop starts and in
        /// OnDisable.
        /// </summary>
        private Coroutine puppetLoopCoroutine;
        private bool isFirstPacketTracked;
        /// <summary>
        /// Set only in the health-comparison branch of HandleFinalPacket. Concede and timeout
        /// endings leave its earlier value, false by default, for the tutorial analytics to report.
        /// </summary>
        private bool checkWinForTutorial;

        [UsedImplicitly]
        private void FixedUpdate()
        {
            // The UI timer values are copied only once tutorial step 13 or the whole tutorial is
            // complete.
            if (timerBehaviour.IsRunning && (Storage.TutorialStepCompleted(13) || Storage.TutorialComplete))
            {
                uiLayer.TimeLeft = timerBehaviour.TimeLeft;
                uiLayer.TimeSpent = timerBehaviour.TimeSpent;
            }

            // Connection watchdog. For example, on the first check a byte received 16200 units ago
            // turns the alert on, since 16100 <= 16200. On later checks a gap of 12100 or more is
            // enough.
            if (lastPacketReceivedAt != 0 && client != null && isEncounterRunning)
            {
                var now = RichTime.UnixTime();
                var connectionDelay = now - lastPacketReceivedAt;
                var acceptableConnectionDelay = isFirstAcceptablePacketHanlded
                    ? AcceptableConnectionDelay
                    : InitialAcceptableConnectionDelay;

                // The same call also hides the alert, so a new byte clears it on the next fixed
                // step.
                uiLayer.ConnectionAlertActive(acceptableConnectionDelay <= connectionDelay);
                if (!isFirstAcceptablePacketHanlded)
                {
                    isFirstAcceptablePacketHanlded = true;
                }
            }
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // Read before StartArena, because StartArena ends by clearing Args. LoadMenu destroys
            // this object later.
            arenaObject = RichDictionary.GetSafe(Args.ObjectArgs, ArenaObjectKey) as GameObject;
            NativeToolkit.OnScreenshotTaken += OnScreenshotTaken;
            StartArena();
            if (Storage.TutorialComplete)
                AnalyticsWrapper.TrackV2TutorialStep(68);
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            // The screenshot handler is removed here, so a screenshot finishing after the scene is
            // disabled does not reach OnScreenshotTaken.
            NativeToolkit.OnScreenshotTaken -= OnScreenshotTaken;
            if (puppetLoopCoroutine != null)
            {
                StopCoroutine(puppetLoopCoroutine);
            }

            CloseArena();
        }

        private void StartArena()
        {
            // Order matters: show the preloader, apply render settings, start music, check and
            // read Args, set up the layers, subscribe handlers and tutorial hooks, clear Args, and
            // only then connect, so every subscription exists before any byte arrives.
            Initialize();
            
            GameObjects.Active(preLoadingLayout);
            preLoadingBehaviour.Show100PercentProgress();
            preLoadingBehaviour.RenderProgressMessage(string.Empty);

            RenderSettingsOverride findResult = FindObjectOfType(typeof(RenderSettingsOverride)) as RenderSettingsOverride;
            if (null != findResult)
            {
                renderSettingsOverride = findResult;
                renderSettingsOverride.InitRenderSettings();
            }
            
            AudioPlayer.Instance.PlayLoop(battleClip);

            // Only the queue pass and abilities entries are checked. If either is missing, the
            // message names what is absent, for example "Initialization error. No abilities. ",
            // and the method returns before a client is created.
            if (!(RichDictionary.ContainsKeySafe(Args.ObjectArgs, QueuePassArgsKey) 
                  && RichDictionary.ContainsKeySafe(Args.ObjectArgs, AbilitiesResourcesArgsKey)))
            {
                string error = Catalog.GetString("Initialization error.") + " ";
                string hasQueuePass = RichDictionary.ContainsKeySafe(Args.ObjectArgs, QueuePassArgsKey)
                    ? string.Empty 
                    : Catalog.GetString("No pass entity.") + " ";
                string hasAbilities = RichDictionary.ContainsKeySafe(Args.ObjectArgs, AbilitiesResourcesArgsKey)
                    ? string.Empty 
                    : Catalog.GetString("No abilities.") + " ";
                string text = error + hasQueuePass + hasAbilities;
                preLoadingBehaviour.RenderError(text, true, Catalog.GetString("Cancel"));
                return;
            }
            
            var pass = (PassEntity) Args.ObjectArgs[QueuePassArgsKey];
            // The snapshot-compatible form goes to both layers, while the clone is what later code
            // reads. OptResourceDelays must have at least two entries for the index 1 read below.
            var passCompat = RichPassEntity.ToSnapshotCompat(pass);
            currentPassEntity = RichThrift.DeepClone(pass);
            uiLayer.ChangeResourceTimer(currentPassEntity.OptResourceDelays[1]);
            
            abilities = (Dictionary<string, List<MetaAbility>>) Args.ObjectArgs[AbilitiesResourcesArgsKey];
            var combos = (Dictionary<string, List<MetaCombo>>)Args.ObjectArgs[CombosResourcesArgsKey];
            augmented = Args.BoolArgs[AugmentedResourceArgsKey];

            uiLayer.InitLayer(Storage.BattleTag, passCompat, pass, augmented);
            charactersLayer.Init(Storage.BattleTag, passCompat, abilities, combos);
            
            // On a local cast, the packet is sent first, then the animation plays. The
            // timed-effect view is added from the cast callback.
            charactersLayer.CardsPanel.OnTryCastReciever.Subscribe(skillId =>
            {
                ActionPacket(skillId);
                charactersLayer.CastSkill(Storage.BattleTag, skillId, uiLayer.MetaCharacters[Storage.BattleTag], () =>
                {
                    uiLayer.AddTimedEffectViewIfNeeded(skillId, Storage.BattleTag);
                });
            });
            
            // The card count travels as OptFlags in the combo packet and also sizes the local
            // combo animation.
            charactersLayer.CardsPanel.OnTryComboReciever.Subscribe((cardsCount) =>
            {
                ComboPacket(cardsCount);
                charactersLayer.CastCombo(cardsCount, Storage.BattleTag, ComboSkillId, uiLayer.MetaCharacters[Storage.BattleTag]);
            });

            uiLayer.OnCharacterBattleTagReciever.Subscribe(r => charactersLayer.RenderHit(r));

            // In an unfinished tutorial, these add a second subscriber to the same card-panel
            // streams, so the normal handlers above still run alongside the tutorial ones.
            if (!Storage.TutorialComplete && !Storage.TutorialStepCompleted(13))
            {
                uiLayer.RenderTutorialState();
                
                charactersLayer.CardsPanel.OnTryCastReciever.Subscribe(r => tutorialLayerBehaviour.OnPlayerBattleAction(r));
                charactersLayer.CardsPanel.OnTryComboReciever.Subscribe(r => tutorialLayerBehaviour.ComboRecieved(r));
                charactersLayer.CardsPanel.OnEnoughResourceReciever.Subscribe(r =>
                {
                    if(isEncounterRunning)
                        tutorialLayerBehaviour.RecievedEnoughMana(r); 
                });
                charactersLayer.CardsPanel.OnHasComboReciever.Subscribe(r =>
                {
                    if(isEncounterRunning)
                        tutorialLayerBehaviour.ComboAvailable(r); 
                });
                charactersLayer.CardsPanel.OnHasCardForMatchingReciever.Subscribe(
                    r => tutorialLayerBehaviour.RenderDragAvailable(r));
                charactersLayer.CardsPanel.OnDragSuccedReciever.Subscribe(r => tutorialLayerBehaviour.RecievedDragSucced(r));
                
                // On each step change while the encounter runs, any running puppet loop is
                // stopped. A new one starts only for USE_ABILITY steps, firing every AiActionRate
                // seconds.
                tutorialLayerBehaviour.OnBattleTutorialStepChangedReciever.Subscribe(step =>
                {
                    if (step != null)
                    {
                        if(isEncounterRunning)
                        {
                            if (puppetLoopCoroutine != null)
                            {
                                StopCoroutine(puppetLoopCoroutine);
                            }

                            if(step.AiBeh == BattleTutorialStepEntity.AiBehaviour.USE_ABILITY)

                            {
                                float loopRate = step.AiActionRate;
                                aiSkillsList.AddRange(step.AiAbilities);
                                puppetLoopCoroutine = StartCoroutine(StartPuppetActionLoop(loopRate));
                            }
                        }           
                    }
                });
                // Tutorial battle 4 marks steps 20 and 21 as not completed before the battle steps
                // are initialized.
                if (TutorialScenarios.BattleIdCurrent == 4)
                {
                    Storage.UncompleteTutorialStep(20);
                    Storage.UncompleteTutorialStep(21);
                }
                tutorialLayerBehaviour.InitializeBattleSteps();
                tutorialLayerBehaviour.RenderBattleStep();

                // Only battle ids 1 to 5 send a start event; any other id sends none.
                switch (TutorialScenarios.BattleIdCurrent)
                {
                    case 1:
                        AnalyticsWrapper.TrackV2TutorialStep((int)V2TutorialTrack.BeginBattle);
                        break;
                    case 2:
                        AnalyticsWrapper.TrackV2TutorialStep((int)V2TutorialTrack.Battle2Start);
                        break;
                    case 3:
                        AnalyticsWrapper.TrackV2TutorialStep((int)V2TutorialTrack.Battle3Start);
                        break;
                    case 4:
                        AnalyticsWrapper.TrackV2TutorialStep((int)V2TutorialTrack.Battle4Start);
                        break;
                    case 5:
                        AnalyticsWrapper.TrackV2TutorialStep((int)V2TutorialTrack.Battle5Start);
                        break;
                }
            }
            
            // Any later read of Args in this scene finds it empty.
            Args.Clear();
            Connect();
            
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            CloseArena();
        }

        [UsedImplicitly]
        private void OnApplicationPause(bool isPause) {
            // On resume, the master layer packet is sent again if character state exists. This is
            // the same request TryParseSnapshot sends when no state exists yet.
            if (!isPause) {
                if (current != null)
                    MasterLayerPacket();
            }
        }

        /// <summary>
        /// Uses real time, so the two-second lock still runs out when Time.timeScale is 0.
        /// </summary>
        private IEnumerator EmotionDelayCoroutine()
        {
            isEmotionReady = false;
            yield return new WaitForSecondsRealtime(EmotionDelay);
            isEmotionReady = true;
        }

        /// <summary>
        /// Called once per byte until authorized. On success it sends the ready packet and starts a
        /// new buffer for snapshots. An error result is only shown in a popup, and the buffer is
        /// not reset on that path.
        /// </summary>
        private void TryParseHandshake(byte b)
        {
            buffer.Add(b);
            var result = RichThrift.parseBytesOrNull<HskResultEntity>(buffer.ToArray());
            if (result != null)
            {
                if (result.Error != null)
                {
                    RenderError(new Exception("Handshake exception: " + result.Error.Msg));
                }
                else
                {
                    authorized = true;
                    ReadyPacket();
                    buffer = new List<byte>();
                }
            }
        }

        private void TryParseSnapshot(byte b)
        {
            // Analytics fire on the first byte received after authorization, not on the first
            // complete snapshot.
            if (!isFirstPacketTracked)
            {
                isFirstPacketTracked = true;
                AnalyticsWrapper.TrackReceivedFirstBattlePacket(currentPassEntity);
            }

            buffer.Add(b);
            var result = RichThrift.parseBytesOrNull<SnapshotEntity>(buffer.ToArray());
            if (result != null)
            {
                buffer = new List<byte>();

                if (current == null)
                {
                    rootRequest = true;
                    MasterLayerPacket();
                }

                // For example, with ResourceDelayIndex 2 and OptResourceDelays[2] equal to 3000,
                // the resource timer becomes 1500. Index 0 means no boost.
                if (result.Metadata != null 
                    && !isRecievedDoubleBoost 
                    && result.Metadata.ResourceDelayIndex != 0)
                {
                    isRecievedDoubleBoost = true;
                    uiLayer.RenderResourceDoubleBoost();
                    uiLayer.ChangeResourceTimer(currentPassEntity.OptResourceDelays[result.Metadata.ResourceDelayIndex] / 2);
                }
                if (result.Metadata != null && result.Metadata.EmoteId != 0)
                {
                    HandleEmoteAction(result.Metadata.EmoteId);
                }
      
                // The ready flag hides the preloader and starts the four-second countdown. The
                // encounter itself starts only when that countdown ends.
                if (result.Metadata != null && result.Metadata.ReadyPacket)
                {
                    GameObjects.NotActive(preLoadingLayout);
                    StartCoroutine(StartCountDown());
                }

                // A final snapshot returns here, so its state, action and character updates below
                // are skipped.
                if (result.Metadata != null && result.Metadata.FinalPacket)
                {
                    HandleFinalPacket(result);
                    return;
                }

                // A nonzero TimeLeft marks a full-state snapshot. It replaces current and restarts
                // the session timer after dividing by 1000, for example 90000 becomes 90.
                if (result.TimeLeft != 0)
                {
                    current = result.Characters;
                    timerBehaviour.StartSessionTimer(result.TimeLeft / 1000f);
                    if (rootRequest)
                    {
                        rootRequest = false;
                    }

                    uiLayer.RenderCurrent(result);
                }

                // An action takes priority over a diff. A diff is rendered only when characters
                // are present and TimeLeft is 0, and the digit view only when
                // Storage.BattleDetailsDigits is on.
                if (result.Action != null)
                {
                    HandleAction(result.Action);
                } else if (result.Characters != null && result.TimeLeft == 0) {
                    if (Storage.BattleDetailsDigits)
                    {
                        charactersLayer.RenderDiff(result);
                    }

                    uiLayer.RenderDiff(result);
                }

                charactersLayer.UpdateCharacters(uiLayer.MetaCharacters);
            }
        }

        private void HandleFinalPacket(SnapshotEntity entity)
        {
            // Outcome precedence is concede first, then timeout, then health comparison.
            if (entity.Metadata != null)
            {
                if (!string.IsNullOrEmpty(entity.Metadata.ConcedeBattleTag))
                {
                    if (entity.Metadata.ConcedeBattleTag == Storage.BattleTag)
                        OnLocalLose("concede");
                    else
                        OnLocalWin("concede");
                    uiLayer.ShowConcede();
                }
                else if (!string.IsNullOrEmpty(entity.Metadata.TimeoutBattleTag))
                {
                    if (entity.Metadata.TimeoutBattleTag == Storage.BattleTag)
                        OnLocalLose("timeOut");
                    else
                        OnLocalWin("timeOut");
                    uiLayer.ShowTimeOut();
                }
                else
                {
                    // The opponent is the first entry whose key differs from the local battle tag.
                    // The win needs strictly more health, so a tie counts as a defeat.
                    bool isWin = uiLayer.MetaCharacters[Storage.BattleTag].Current.Health > uiLayer.MetaCharacters.First(o => o.Key != Storage.BattleTag).Value.Current.Health;
                    checkWinForTutorial = isWin;
                    AudioPlayer.Instance.Play(isWin ? winClip : loseClip);

                    ICatalog messages = Messages.UnsafeInstance(null).Catalog;
                    string firstWord = isWin ? messages.GetString("Victory") : messages.GetString("Defeat");
                    battleEndText.text = firstWord + "!";

                    uiLayer.ShowCountDown();
                    battleEndText.gameObject.SetActive(true);
                    charactersLayer.RenderFinal(isWin);
                    uiLayer.RenderResultsLayer(isWin);
                }
            }
            // While tutorial step 13 is incomplete, the current battle id decides which steps are
            // completed and which end event is tracked. This happens for concede and timeout
            // endings too.
            if (!Storage.TutorialStepCompleted(13))
            {
                switch (TutorialScenarios.BattleIdCurrent)
                {
                    case 1:
                        Storage.CompleteTutorialStep(4);
                        Storage.CompleteTutorialStep(15);
                        
                        AnalyticsWrapper.TrackV2TutorialStep((int) V2TutorialTrack.EndBattle,0,
                            checkWinForTutorial ? "win" : "lose");
                        break;
                    case 2:
                        Storage.CompleteTutorialStep(6);
                        Storage.CompleteTutorialStep(0);
                        Storage.CompleteTutorialStep(17);
                        Storage.CompleteTutorialStep(25);
                        
                        AnalyticsWrapper.TrackV2TutorialStep((int) V2TutorialTrack.End2Battle,
                            0,
                            checkWinForTutorial ? "win" : "lose",
                            charactersLayer.CardsPanel.CountPressForTutorial);
                        break;
                    case 3:
                        Storage.CompleteTutorialStep(1);
                        Storage.CompleteTutorialStep(19);
                        
                        AnalyticsWrapper.TrackV2TutorialStep((int) V2TutorialTrack.End3Battle,
                            0,
                            checkWinForTutorial ? "win" : "lose",
                            charactersLayer.CardsPanel.CountPressForTutorial);
                        break;
                    case 4:
                        Storage.CompleteTutorialStep(2);
                        Storage.CompleteTutorialStep(21);
                        
                        AnalyticsWrapper.TrackV2TutorialStep((int) V2TutorialTrack.End4Battle,
                            0,
                            checkWinForTutorial ? "win" : "lose",
                            charactersLayer.CardsPanel.CountSwipeForTutorial,charactersLayer.CardsPanel.CountDragForTutorial);
                        break;
                    case 5:
                        Storage.CompleteTutorialStep(3);
                        Storage.CompleteTutorialStep(13);
                        Storage.CompleteTutorialStep(24);
                        
                        AnalyticsWrapper.TrackV2TutorialStep((int) V2TutorialTrack.End5Battle,
                            0,
                            checkWinForTutorial ? "win" : "lose");
                        break;
                }
                // The battle id increases up to 6; once it is above 5 it stays unchanged.
                if (TutorialScenarios.BattleIdCurrent <= 5)
                {
                    TutorialScenarios.BattleIdCurrent++;
                }
            }
            // CloseArena runs after the result is rendered, and only then is the session timer
            // ended.
            CloseArena();
            if (timerBehaviour.IsRunning)
            {
                timerBehaviour.EndSessionTimer();
            }
        }

        /// <summary>
        /// The end text is set only for "concede" and "timeOut"; any other value keeps whatever
        /// text battleEndText already had.
        /// </summary>
        private void OnLocalWin(string typeEnding = "")
        {
            ICatalog messages = Messages.UnsafeInstance(null).Catalog;
            switch (typeEnding)
            {
                case "concede":
                    battleEndText.text = messages.GetString("Enemy Conceded") + "!";
                    break;
                case "timeOut":
                    battleEndText.text = messages.GetString("Enemy Left") + "!";
                    break;
            }
            AudioPlayer.Instance.Play(winClip);
            uiLayer.ShowCountDown();
            uiLayer.RenderRedPanel( false);
            
            battleEndText.gameObject.SetActive(true);
            charactersLayer.RenderFinal(true);
            uiLayer.RenderResultsLayer(true);
        }
        
        private void OnLocalLose(string typeEnding = "")
        {
            ICatalog messages = Messages.UnsafeInstance(null).Catalog;
            switch (typeEnding)
            {
                case "concede":
                    battleEndText.text = messages.GetString("You Conceded") + "!";
                    break;
                case "timeOut":
                    battleEndText.text = messages.GetString("You Left") + "!";
                    break;
            }
            AudioPlayer.Instance.Play(loseClip);
            uiLayer.ShowCountDown();
            uiLayer.RenderRedPanel( false);
            
            battleEndText.gameObject.SetActive(true);
            charactersLayer.RenderFinal(false);
            uiLayer.RenderResultsLayer(false);
        }

        /// <summary>
        /// The URL is built by formatting the active battle host pattern with the node id. Received
        /// bytes are subscribed on the thread pool and observed on the main thread, so the Unity
        /// calls in the handlers run on the main thread.
        /// </summary>
        private void Connect()
        {
            rootRequest = false;
            preLoadingBehaviour.RenderProgressMessage(string.Empty);
            var urlFmt = Urls.ActiveBattleHostFmt(Storage);
            var url = string.Format(urlFmt, currentPassEntity.OptNodeId);
            var optNodePort = currentPassEntity.OptNodePort;
            client = new ReactiveClient(url,optNodePort, System.Net.Sockets.AddressFamily.InterNetwork, stream => stream);
            client.Disconnected += ClientOnDisconnected;
            client.Receiver.SubscribeOn(Scheduler.ThreadPool).ObserveOnMainThread()
                .Subscribe(OnClientByteReceived, RenderError);
            client.ConnectAsync().ObserveOnMainThread().Subscribe(unit =>
            {
                OnClientConnectReceived(false);
            },
            ex => {
                authorized = false;
                client.Dispose();
                client = null;
                ConnectIpV6();
            });
        }

        private void ConnectIpV6()
        {
            rootRequest = false;
            preLoadingBehaviour.RenderProgressMessage(string.Empty);
            var urlFmt = Urls.ActiveBattleHostFmt(Storage);
            var url = string.Format(urlFmt, currentPassEntity.OptNodeId);
            var optNodePort = currentPassEntity.OptNodePort;
            client = new ReactiveClient(url,optNodePort, System.Net.Sockets.AddressFamily.InterNetworkV6, stream => stream);
            client.Disconnected += ClientOnDisconnected;
            client.Receiver.SubscribeOn(Scheduler.ThreadPool).ObserveOnMainThread()
                .Subscribe(OnClientByteReceived, RenderError);
            client.ConnectAsync().ObserveOnMainThread().Subscribe(unit =>
                {
                    OnClientConnectReceived(true);
                },
                RenderError);
        }
        
        /// <summary>
        /// Closes the connection first, then picks the result from health alone, where a tie is a
        /// loss. Unlike HandleFinalPacket, it sets no end text and does not show the countdown.
        /// </summary>
        public void Disconnect()
        {
            CloseArena();

            if (timerBehaviour.IsRunning)
            {
                timerBehaviour.EndSessionTimer();
            }

            bool isWin = false;
            bool weekWin = uiLayer.MetaCharacters[Storage.BattleTag].Current.Health > uiLayer.MetaCharacters.First(o => o.Key != Storage.BattleTag).Value.Current.Health;
            
            if (weekWin)
            {
                isWin = true;
                AudioPlayer.Instance.Play(winClip, false);
            }
            else
            {
                AudioPlayer.Instance.Play(loseClip, false);
            }
            
            charactersLayer.RenderFinal(isWin);
            uiLayer.RenderResultsLayer(isWin);

        }

        public void CloseArena()
        {
            // Does nothing while client is null. isClientDisposing is set before Disconnect so
            // ClientOnDisconnected ignores that event, and lastPacketReceivedAt is zeroed to stop
            // the watchdog.
            if (client != null)
            {
                isClientDisposing = true;
                lastPacketReceivedAt = 0;
                client.Disconnect();
                client.Dispose();
                current = null;
                authorized = false;
                // Clears the arena id held in Storage. The battle tag stays, because the result
                // panels read it after this.
                Storage.ArenaId = null;
            }
        }

        private void OnClientByteReceived(byte b)
        {
            // Updated on every byte, so the watchdog measures silence between bytes, not between
            // complete packets.
            lastPacketReceivedAt = RichTime.UnixTime();

            if (authorized)
            {
                TryParseSnapshot(b);
            }
            else
            {
                TryParseHandshake(b);
            }
        }

        private void OnClientConnectReceived(bool isIpV6)
        {
            // Built from Storage values at connect time. Its Signature differs only by address
            // family, and it is sent without waiting for completion.
            var handshake = new HskEntity
            {
                ArenaId = Storage.ArenaId,
                BattleTag = Storage.BattleTag,
                PlayerIndexId = Storage.PlayerIndexId,
                Signature = isIpV6 ? "not-implemented-v6" : "not-implemented-v4"
            };
            client.SendAsync(RichThrift.asBytes(handshake)).FireAndForget();
        }

        private void ClientOnDisconnected(object sender, EventArgs eventArgs)
        {
            // Only shows the alert; nothing here tries to reconnect.
            if (!isClientDisposing)
                uiLayer.ConnectionAlertActive(true);
        }

        private void HandleAction(ActionEntity action)
        {
            // While the timer is stopped, control ids below 1 are dropped. For example, a combo id
            // of -6 arriving before the countdown ends is ignored.
            if (action.SkillId < 1 && !timerBehaviour.IsRunning)
            {
                return;
            }

            // Every incoming action is attributed to the opponent, which is the first character
            // whose key is not the local battle tag.
            var battleTag = uiLayer.MetaCharacters.First(o => o.Key != Storage.BattleTag).Key;
            var sourceCharacter = uiLayer.MetaCharacters[battleTag];
            
            // For an opponent combo, OptFlags carries the card count, just as ComboPacket sends
            // it.
            if (action.SkillId == ComboActionPacketId)
            {
                charactersLayer.CastCombo(action.OptFlags,battleTag, ComboSkillId, sourceCharacter);
            }
            else
            {
                charactersLayer.CastSkill(battleTag, action.SkillId, sourceCharacter, () =>
                {
                    uiLayer.AddTimedEffectViewIfNeeded(action.SkillId, battleTag);
                });
            }
        }

        private void HandleEmoteAction(int emoteId)
        {
            charactersLayer.RenderOpponentEmotion(emoteId);
        }
        
        public void LoadMenu()
        {  
            // If the main scene has not been loaded yet, the loading scene is shown first with the
            // intro-sound flag set. Otherwise the main scene loads directly.
            AudioPlayer.Instance.PlayLoop(backgroundClip);
            
            if (!Storage.IsMainSceneLoaded)
            {
                Args.BoolArgs = RichDictionary.PutSafe(Args.BoolArgs, 
                    "__mf_no_intro_sound_key", true);
                HudStateController.LoadScene(typeof(LoadingBehaviour));
            }
            else
            {
                HudStateController.LoadScene(typeof(MainBehaviour));
            }

            Destroy(arenaObject);
            arenaObject = null;
        }

        /// <summary>
        /// Shows the exception message together with its stack trace in an error popup.
        /// </summary>
        private void RenderError(Exception ex)
        {
            global::TelsaFen.MeldaVel.Client.Util.Behaviour.PopUpManager.Instance.ThrowMessage("Error: " + ex.Message + "\n" + ex.StackTrace, Util.Behaviour.PopUpManager.Message.Error);
        }

        /// <summary>
        /// Sends an AI skill on the puppet's behalf. The real skill id goes in OptFlags, under the
        /// puppet control id.
        /// </summary>
        public void PuppetAction(int skillId)
        {
            var action = new ActionEntity
            {
                SkillId = PuppetActionId,
                UtcAt = RichTime.UnixTime(),
                OptFlags = skillId
            };
            client.SendAsync(RichThrift.asBytes(action)).FireAndForget();
        }
        
        /// <summary>
        /// Also carries the concede request with id -3. Like every sender here, it requires client
        /// to be non-null.
        /// </summary>
        private void ActionPacket(int skillId)
        {
            var action = new ActionEntity
            {
                SkillId = skillId,
                UtcAt = RichTime.UnixTime()
            };
            client.SendAsync(RichThrift.asBytes(action)).FireAndForget();
        }

        private void ComboPacket(int cardsCount)
        {
            var action = new ActionEntity
            {
                SkillId = ComboActionPacketId,
                UtcAt = RichTime.UnixTime(),
                OptFlags = cardsCount,
            };
            client.SendAsync(RichThrift.asBytes(action)).FireAndForget();
        }

        private void EmoteActionPacket(int emoteId)
        {
            // The emote id goes in OptFlags, and the analytics event is tracked after the send is
            // started.
            var action = new ActionEntity
            {
                SkillId = EmoteActionPacketId,
                OptFlags = emoteId,
                UtcAt = RichTime.UnixTime()
            };
            client.SendAsync(RichThrift.asBytes(action)).FireAndForget();
            AnalyticsWrapper.TrackExecuteEmotion(emoteId);
        }

        /// <summary>
        /// Sent from TryParseHandshake right after authorization succeeds.
        /// </summary>
        public void ReadyPacket()
        {
            var action = new ActionEntity
            {
                SkillId = ReadyPacketId, // <--- READY
                UtcAt = RichTime.UnixTime()
            };
            client.SendAsync(RichThrift.asBytes(action)).FireAndForget();
        }
        
        public void MasterLayerPacket()
        {
            var action = new ActionEntity
            {
                SkillId = MasterLayerPacketId, // <--- mLayer
                UtcAt = RichTime.UnixTime()
            };
            client.SendAsync(RichThrift.asBytes(action)).FireAndForget();
        }
        
        /// <summary>
        /// The outcome comes back in a final snapshot whose ConcedeBattleTag names the player who
        /// conceded.
        /// </summary>
        public void ConcedeRequest()
        {
            ActionPacket(ConcedePacketId);
        }

        public void OnTakePhotoClick()
        {
            AudioPlayer.Instance.PlayPreloaded("TakePhotoSoundPrefab");
            uiLayer.RenderTakeScreenshot();
            // The saved file is reported through NativeToolkit.OnScreenshotTaken, which OnEnable
            // subscribed to OnScreenshotTaken.
            NativeToolkit.SaveScreenshot(PhotoNamePrefix, "MyScreenshots", "jpg", default (Rect));
            AnalyticsWrapper.TrackExecutePhoto();
        }

        private void OnScreenshotTaken(Texture2D obj)
        {
            uiLayer.RenderScreenshotTaken();
            // The reward request is issued without awaiting its result.
            ExecuteRaw(new PutIssueLocalRewardRequest(4L), true).FireAndForget();
        }

        public void OnEmoteCryClick()
        {
            // The lock starts before the packet is sent, so extra clicks on any emote button
            // within two seconds are ignored.
            if (isEmotionReady)
            {
                StartCoroutine(EmotionDelayCoroutine());
                EmoteActionPacket(EmoteIdCry);
                charactersLayer.RenderSelfEmotion(EmoteIdCry);
            }
        }

        public void OnEmoteThumbsUpClick()
        {
            if (isEmotionReady)
            {
                StartCoroutine(EmotionDelayCoroutine());
                EmoteActionPacket(EmoteIdThumbsUp);
                charactersLayer.RenderSelfEmotion(EmoteIdThumbsUp);
            }
        }

        public void OnEmoteRoflClick()
        {
            if (isEmotionReady)
            {
                StartCoroutine(EmotionDelayCoroutine());
                EmoteActionPacket(EmoteIdRofl);
                charactersLayer.RenderSelfEmotion(EmoteIdRofl);
            }
        }

        private IEnumerator StartPuppetActionLoop(float loopRate)
        {
            // Sends one random skill from aiSkillsList straight away, then repeats every loopRate
            // seconds of scaled time until stopped.
            while (true)
            {
                var idx = UnityEngine.Random.Range(0, aiSkillsList.Count);
                var id = aiSkillsList[idx];
                PuppetAction(id);
                yield return new WaitForSeconds(loopRate);
            }
        }
        
        private IEnumerator StartCountDown()
        { 
            // In the tutorial, battles 1 and 5 show an intro panel and other battles hide it.
            if(!Storage.TutorialComplete)
            {
                if(TutorialScenarios.BattleIdCurrent == 1)
                {
                    startTutorialBehaviour.gameObject.SetActive(true);
                    startTutorialText.text = TutorialTexts.MainStep1Text();
                } else if ( TutorialScenarios.BattleIdCurrent == 5 )
                {
                    startTutorialBehaviour.gameObject.SetActive(true);
                    startTutorialText.text = TutorialTexts.BattleStep8Text();
                }
                else
                {
                    startTutorialBehaviour.gameObject.SetActive(false);
                }
    
            }
            // Shows 3, 2, 1 and 0, one second of real time each, so about four seconds in total.
            // The intro panel starts hiding after the "1" has been shown.
            for (var i = 3; i >= 0; i--)
            {
                uiLayer.RenderCountDownObject(i);
                yield return new WaitForSecondsRealtime(1f);
                if (i == 1 && !Storage.TutorialComplete && startTutorialBehaviour.gameObject.activeSelf)            
                {
                    startTutorialBehaviour.HideLayerAnimated();
                }
            }
            // From here on, the watchdog, the tutorial hooks and the puppet loop are active. The
            // analytics call needs the local battle tag in both abilities and the pass's Players.
            isEncounterRunning = true; 
            AnalyticsWrapper.TrackStartEncounter(augmented,
                charactersLayer.PlayerCreatureTypeId,
                abilities[Storage.BattleTag],
                currentPassEntity.Players[Storage.BattleTag].Player.CollectionRank.Current.RankId
            );
            uiLayer.HideCountDown();
            uiLayer.ShowLayer();
            charactersLayer.CardsPanel.RenderStartPanel();
            charactersLayer.UpdateCharacters(uiLayer.MetaCharacters);
        }

        public void OnCancelButtonClick()
        {
            // Closes any connection before returning to the main scene.
            CloseArena();
            HudStateController.LoadScene(typeof(MainBehaviour));
        }
    }
}
