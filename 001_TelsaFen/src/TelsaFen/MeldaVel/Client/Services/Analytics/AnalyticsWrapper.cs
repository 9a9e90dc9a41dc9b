/*
 * Sends gameplay, tutorial, purchase and UI events to Amplitude and starts the Flurry and
 * AppsFlyer sessions, in each case only when Defines.AnalyticsEnabled() holds. Every Track method
 * builds an event name and an optional property dictionary and passes them to LogAmplitudeEvent.
 * That method goes through the lazily created AmplitudeInstance and does nothing while the
 * instance is null. Several methods record an event at most once by checking and then locking a
 * key in the shared storage singleton, using the event name or tutorial step id as that key.
 * Initialize covers Flurry and AppsFlyer only; Amplitude is set up on its first use.
 */
using System.Collections.Generic;
using System.Linq;
using Analytics;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Encounters;
using TelsaFen.MeldaVel.Protocol.Purchases;
using TelsaFen.MeldaVel.Protocol.Queue;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Services.Analytics
{
    public static class AnalyticsWrapper
    {
        /// <summary>
        /// Amplitude event names; the once-only events below also use their own name as the storage
        /// lock key.
        /// </summary>
        private const string PlayerAuthorized            = "player_authorized";
        private const string RenderLoadingBehaviour      = "render_loading_behaviour";
        private const string RenderMainBehaviour         = "render_main_behaviour";
        private const string ReceivedFirstBattlePacket   = "received_first_battle_packet";
        private const string TapOnBox                    = "tap_on_box";
        private const string ArLocatedBox                = "ar_located_box";
        private const string ReceivedBoxAwards           = "received_box_awards";
        private const string StoryStart                  = "story_start";
        private const string StoryEnd                    = "story_end";
        /// <summary>
        /// This is only a prefix: the step id is appended, so step 4 is logged as
        /// tutorial_v2_step_4.
        /// </summary>
        private const string TutorialStepV2Fmt           = "tutorial_v2_step_";
        private const string TutorialComplete            = "tutorial_complete";
        private const string Enqueue                     = "enqueue";
        private const string Dequeue                     = "dequeue";
        private const string StartEncounter              = "start_encounter";
        private const string EndEncounter                = "end_encounter";
        private const string BoxOpen                     = "box_open";
        private const string BoxPurcahse                 = "box_purchase";
        private const string Resouce2Expense             = "resource2_expense";
        private const string Resouce2Reward              = "resource2_reward";
        private const string RankUp                      = "rank_up";
        private const string AbilityRankUp               = "ability_rank_up";
        private const string ExecuteEmotion              = "execute_emotion";
        private const string ExecutePhoto                = "execute_photo";
        private const string ExecuteMessage              = "execute_message";
        private const string RateMeRequestResponse       = "rate_me_request_response";
        private const string FbAuthRequestResponse       = "fb_auth_request_response";
        private const string PermissionsAction           = "permissions_action";

        public const int Resource2FacebookReward = 100;

        private const string AmplitudeKey    = "YOUR_AMPLITUDE_API_KEY";
        private const string AppsFlyerDevKey = "YOUR_APPSFLYER_DEV_KEY";
        private const string AppleAppId      = "YOUR_APPLE_APP_ID";
        private const string AndroidAppId    = "YOUR_ANDROID_APP_ID";
        
        private const string FlurryAppleKey   = "YOUR_FLURRY_APPLE_KEY";
        private const string FlurryAndroidKey = "YOUR_FLURRY_ANDROID_KEY";

        /// <summary>
        /// Backing field for AmplitudeInstance; it stays null until the first access made while
        /// analytics is enabled.
        /// </summary>
        private static Amplitude amplitudeInstance;

        /// <summary>
        /// The instance is created on first access and only when analytics is enabled, so in editor
        /// and debug builds it stays null and every event call is skipped. Logging is switched on
        /// before init is called with the key.
        /// </summary>
        private static Amplitude AmplitudeInstance
        {
            get
            {
                if (amplitudeInstance == null && Defines.AnalyticsEnabled())
                {
                    amplitudeInstance = new Amplitude {logging = true};
                    amplitudeInstance.init(AmplitudeKey);
                }

                return amplitudeInstance;
            }
        }

        /// <summary>
        /// Runs only when analytics is enabled and does not touch Amplitude. The AppsFlyer dev key
        /// and debug flag are set before the platform branch. On Android, init runs with the dev
        /// key before the app id is set. App launch is tracked after the branch on every platform,
        /// including one that is neither Apple nor Android, where no app id is set.
        /// </summary>
        public static void Initialize()
        {
            if (Defines.AnalyticsEnabled())
            {
                Flurry.Instance.StartSession(FlurryAppleKey, FlurryAndroidKey);

                AppsFlyer.setAppsFlyerKey(AppsFlyerDevKey);
                AppsFlyer.setIsDebug(Defines.IsDebug());

                if (RichUnity.isApple())
                {
                    AppsFlyer.setAppID(AppleAppId);
                }
                else if (RichUnity.isAndroid())
                {
                    AppsFlyer.init(AppsFlyerDevKey);
                    AppsFlyer.setAppID(AndroidAppId);
                }

                AppsFlyer.trackAppLaunch();                
            }
        }

        /// <summary>
        /// The type is lowercased so that one permission logged with different casing gives a
        /// single value; a null type throws before anything is logged.
        /// </summary>
        public static void TrackPermissionsAction(string type, bool pAction)
        {
            LogAmplitudeEvent(PermissionsAction, new Dictionary<string, object> { { "type", type.ToLower() }, { "action", pAction } });
        }

        /// <summary>
        /// Logs each step at most once: after any branch the step is locked, and later calls with
        /// the same step id do nothing, even when analytics is off and nothing was sent. The
        /// properties depend on which arguments are set, checked in order. A non-zero skillId gives
        /// only skill_id. Otherwise a non-empty status gives win_or_lose plus counters. Otherwise
        /// the event has no properties.
        /// </summary>
        public static void TrackV2TutorialStep(int stepId, int skillId = 0, string status = "",
            int skillUsedCounter1 = 0, int skillUsedCounter2 = 0)
        {
            if (!Storage.IsTutorialStepLocked(stepId))
            {
                if (skillId != 0)
                {
                    LogAmplitudeEvent(TutorialStepV2Fmt + stepId, new Dictionary<string, object> { { "skill_id", skillId } });
                }
                else if (status != string.Empty)
                {
                    // When both counters are set they go out as swipe_counter and drag_counter.
                    // With only the first set, it is sent as skill_counter. A zero first counter
                    // sends the status alone, even if the second is non-zero. For example, status
                    // "win" with counters 3 and 0 gives win_or_lose and skill_counter 3.
                    if (skillUsedCounter1 != 0 && skillUsedCounter2 != 0)
                    {
                        LogAmplitudeEvent(TutorialStepV2Fmt + stepId, new Dictionary<string, object>
                        {
                            { "win_or_lose", status } , { "swipe_counter", skillUsedCounter1 }, { "drag_counter", skillUsedCounter2 } });
                    }
                    else if (skillUsedCounter1 != 0 && skillUsedCounter2 == 0)
                    {
                        LogAmplitudeEvent(TutorialStepV2Fmt + stepId, new Dictionary<string, object>
                        {
                            { "win_or_lose", status } , { "skill_counter", skillUsedCounter1} });
                    }
                    else
                    {
                        LogAmplitudeEvent(TutorialStepV2Fmt + stepId, new Dictionary<string, object> { { "win_or_lose", status } });
                    }
                }
                else
                {
                    LogAmplitudeEvent(TutorialStepV2Fmt + stepId);
                }

                // Locked after logging so that a repeat call with the same step id is ignored.
                Storage.LockTutorialStep(stepId);
            }
        }

        public static void TrackTutorialComplete()
        {
            LogAmplitudeEvent(TutorialComplete);
        }

        /// <summary>
        /// unix_time is taken on the client at the moment of the call.
        /// </summary>
        public static void TrackPlayerAuthorized(long playerIndexId, bool isNewToken)
        {
            LogAmplitudeEvent(PlayerAuthorized,
                new Dictionary<string, object>
                {
                    {"player_index_id", playerIndexId},
                    {"is_new_token", isNewToken},
                    {"unix_time", RichTime.UnixTime()}
                });
        }

        /// <summary>
        /// Once-only: the event name doubles as the lock key, so this fires only while storage does
        /// not yet hold that lock. TrackRenderMainBehaviour, TrackReceivedFirstBattlePacket,
        /// TrackStoryStart and TrackStoryEnd follow the same order of check, log, lock.
        /// </summary>
        public static void TrackRenderLoadingBehaviour()
        {
            if (!Storage.IsAnalyticsTrackKeyLocked(RenderLoadingBehaviour))
            {
                LogAmplitudeEvent(RenderLoadingBehaviour,
                    new Dictionary<string, object>
                    {
                        {"unix_time", RichTime.UnixTime()}
                    });

                Storage.LockAnalyticsTrackKey(RenderLoadingBehaviour);
            }
        }

        public static void TrackRenderMainBehaviour()
        {
            if (!Storage.IsAnalyticsTrackKeyLocked(RenderMainBehaviour))
            {
                LogAmplitudeEvent(RenderMainBehaviour,
                    new Dictionary<string, object>
                    {
                        {"unix_time", RichTime.UnixTime()}
                    });

                Storage.LockAnalyticsTrackKey(RenderMainBehaviour);
            }
        }

        /// <summary>
        /// Reads the tutorial flag directly from StorageImpl.Instance, the same singleton behind
        /// the Storage property. passEntity must be non-null on the first call; later calls return
        /// before touching it.
        /// </summary>
        public static void TrackReceivedFirstBattlePacket(PassEntity passEntity)
        {
            if (!Storage.IsAnalyticsTrackKeyLocked(ReceivedFirstBattlePacket))
            {
                LogAmplitudeEvent(ReceivedFirstBattlePacket,
                    new Dictionary<string, object>
                    {
                        {"is_tutorial_complete", StorageImpl.Instance.TutorialComplete},
                        {"arena_id", passEntity.ArenaId},
                        {"league_rank_id", passEntity.LeagueRankId},
                        {"unix_time", RichTime.UnixTime()}
                    });

                Storage.LockAnalyticsTrackKey(ReceivedFirstBattlePacket);
            }
        }

        /// <summary>
        /// Unlike the once-only events, this and the next two box events are logged on every call.
        /// </summary>
        public static void TrackTapOnBox()
        {
            LogAmplitudeEvent(TapOnBox,
                    new Dictionary<string, object>
                    {
                        {"unix_time", RichTime.UnixTime()}
                    });
        }

        public static void TrackArLocatedBox()
        {
            LogAmplitudeEvent(ArLocatedBox,
                    new Dictionary<string, object>
                    {
                        {"unix_time", RichTime.UnixTime()}
                    });
        }

        public static void TrackReceivedBoxAwards()
        {
            LogAmplitudeEvent(ReceivedBoxAwards,
                    new Dictionary<string, object>
                    {
                        {"unix_time", RichTime.UnixTime()}
                    });
        }

        public static void TrackStoryStart()
        {
            if (!Storage.IsAnalyticsTrackKeyLocked(StoryStart))
            {
                LogAmplitudeEvent(StoryStart,
                    new Dictionary<string, object>
                    {
                        {"unix_time", RichTime.UnixTime()}
                    });

                Storage.LockAnalyticsTrackKey(StoryStart);
            }
        }

        public static void TrackStoryEnd()
        {
            if (!Storage.IsAnalyticsTrackKeyLocked(StoryEnd))
            {
                LogAmplitudeEvent(StoryEnd,
                    new Dictionary<string, object>
                    {
                        {"unix_time", RichTime.UnixTime()}
                    });

                Storage.LockAnalyticsTrackKey(StoryEnd);
            }
        }

        /// <summary>
        /// Sends the ability's type id and the resource1 amount of its current rank; CurrentRank
        /// must be set.
        /// </summary>
        public static void TrackAbilityUpRank(AbilityEntity currentAbility)
        {
            var parameters = new Dictionary<string, object>
            {
                {"ability_type_id", currentAbility.TypeId},
                {"resource1_amount", currentAbility.CurrentRank.Resource1Uprank}
            };

            LogAmplitudeEvent(AbilityRankUp, parameters);
        }

        public static void TrackExecuteEmotion(int emotionId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"emotion_id", emotionId}
            };

            LogAmplitudeEvent(ExecuteEmotion, parameters);
        }

        public static void TrackExecutePhoto()
        {
            LogAmplitudeEvent(ExecutePhoto);
        }

        public static void TrackEnqueue()
        {
            LogAmplitudeEvent(Enqueue);
        }

        public static void TrackDequeue()
        {
            LogAmplitudeEvent(Dequeue);
        }

        public static void TrackExecuteMessage(bool isFbLogin)
        {
            var parameters = new Dictionary<string, object>
            {
                { "fb_is_login", isFbLogin }
            };

            LogAmplitudeEvent(ExecuteMessage, parameters);
        }

        /// <summary>
        /// Each ability adds its own key built from its root id: root id 12 gives
        /// ability_type_id_12 = 12. Two abilities with the same root id would make Dictionary.Add
        /// throw, and then no event is sent, so the list is expected to hold distinct roots.
        /// </summary>
        public static void TrackStartEncounter(
            bool isAugmentedEnabled,
            int creatureTypeId,
            List<MetaAbility> abilities,
            int playerRankId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"is_augmented_enabled", isAugmentedEnabled},
                {"creature_type_id", creatureTypeId},
                {"player_rank_id", playerRankId}
            };

            foreach (var ability in abilities)
            {
                parameters.Add("ability_type_id_" + ability.Spec.Root.Id, ability.Spec.Root.Id);
            }

            LogAmplitudeEvent(StartEncounter, parameters);
        }

        /// <summary>
        /// The Elo and collection point deltas come from entity.Result, which must be present; the
        /// other values are sent as passed.
        /// </summary>
        public static void TrackEndEncounter(
            EncounterEntity entity,
            int timeSpentSeconds,
            int playerRankId,
            bool isVictory,
            bool isEnemyAi)
        {
            var parameters = new Dictionary<string, object>
            {
                {"time_spent_seconds", timeSpentSeconds},
                {"elo_points_diff", entity.Result.EloPointsDiff},
                {"collection_points_diff", entity.Result.CollectionPointsDiff},
                {"player_rank_id", playerRankId},
                {"result_is_win", isVictory},
                {"is_enemy_ai", isEnemyAi}
            };

            LogAmplitudeEvent(EndEncounter, parameters);
        }

        public static void TrackRateMeRequestResponse(string responseType, int counter)
        {
            var parameters = new Dictionary<string, object>
            {
                {"response_type", responseType},
                {"count", counter}
            };

            LogAmplitudeEvent(RateMeRequestResponse, parameters);
        }

        public static void TrackFbAuthRequestResponse(string responseType, int counter)
        {
            var parameters = new Dictionary<string, object>
            {
                {"response_type", responseType},
                {"count", counter}
            };

            LogAmplitudeEvent(FbAuthRequestResponse, parameters);
        }

        public static void TrackRankUp(int rankId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"rank_id", rankId}
            };

            LogAmplitudeEvent(RankUp, parameters);
        }

        /// <summary>
        /// The creature id is part of the key and the amount is its value: 50 spent on creature 7
        /// sends resouce2_purchase_creature_id_7 = 50. All four expense methods share the
        /// resource2_expense event name and differ only in their key.
        /// </summary>
        public static void TrackResouce2ExpensePurchaseCreature(int resource2Amount, int creatureTypeId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"resouce2_purchase_creature_id_" + creatureTypeId, resource2Amount}
            };

            LogAmplitudeEvent(Resouce2Expense, parameters);
        }

        public static void TrackResouce2ExpensePurchaseResource1(int resource2Amount, int resouce1Amount)
        {
            var parameters = new Dictionary<string, object>
            {
                {"resouce2_purchase_resource1", resource2Amount}
            };

            LogAmplitudeEvent(Resouce2Expense, parameters);
        }

        /// <summary>
        /// The key carries the box rank: rank 2 bought for 120 sends box_rank_id_2 = 120.
        /// </summary>
        public static void TrackResouce2ExpensePurchaseBox(int resource2Amount, int boxRankId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"box_rank_id_" + boxRankId, resource2Amount}
            };

            LogAmplitudeEvent(Resouce2Expense, parameters);
        }

        public static void TrackResouce2ExpenseRefreshEnergy(int resource2Amount, int energy)
        {
            var parameters = new Dictionary<string, object>
            {
                {"resouce2_refresh_energy", resource2Amount}
            };

            LogAmplitudeEvent(Resouce2Expense, parameters);
        }

        /// <summary>
        /// Chooses box_purchase or box_open from isPurchase and counts the box's abilities by
        /// RarityId 1, 2 and 3; abilities with any other rarity id are not counted. For contents
        /// with rarities 1, 1 and 3, the counts are 2, 0 and 1.
        /// </summary>
        public static void TrackBoxAquire(PurchaseEntity entity, bool isPurchase)
        {
            var eventId = isPurchase ? BoxPurcahse : BoxOpen;
            var parameters = new Dictionary<string, object>
            {
                { "box_id", entity.BoxRankId },
                { "resource1_amount", entity.BoxContents.Resource1 },
                { "resource2_amount", entity.BoxContents.Resource2 },
                { "r1_count", entity.BoxContents.Abilities.Count(a => a.Ability.RarityId == 1) },
                { "r2_count", entity.BoxContents.Abilities.Count(a => a.Ability.RarityId == 2) },
                { "r3_count", entity.BoxContents.Abilities.Count(a => a.Ability.RarityId == 3) }
            };

            // Only an opened box reports energy, and only when it changed. The sign is dropped, so
            // an EnergyDiff of -5 is sent as 5.
            if (isPurchase == false)
            {
                if (entity.EnergyDiff != 0)
                {
                    parameters.Add("energy_amount", System.Math.Abs(entity.EnergyDiff));
                }
            }

            LogAmplitudeEvent(eventId, parameters);
        }

        public static void TrackResource2RewardAquire(int resource2Amount)
        {
            var parameters = new Dictionary<string, object>
            {
                {"resouce2_amount", resource2Amount}
            };

            LogAmplitudeEvent(Resouce2Reward, parameters);
        }

        /// <summary>
        /// Revenue goes to Amplitude under the store-specific product id, with a quantity of 1 and
        /// the given price. This method bypasses LogAmplitudeEvent and checks the flag and the
        /// instance itself.
        /// </summary>
        public static void TrackInAppPurchase(UnityEngine.Purchasing.PurchaseEventArgs args, float localPriceUsd)
        {
            if (Defines.AnalyticsEnabled())
            {
                var productID = args.purchasedProduct.definition.storeSpecificId;


                if (AmplitudeInstance != null)
                {
                    AmplitudeInstance.logRevenue(productID, 1, localPriceUsd);
                }
            }
        }

        /// <summary>
        /// Fetched from the singleton on every access rather than cached.
        /// </summary>
        private static IStorage Storage
        {
            get { return StorageImpl.Instance; }
        }

        /// <summary>
        /// The single path to Amplitude for events: it returns silently when there is no instance
        /// and uses the overload without properties when properties is null.
        /// </summary>
        private static void LogAmplitudeEvent(string eventId, IDictionary<string, object> properties = null)
        {
            if (AmplitudeInstance != null)
            {
                if (properties == null)
                {
                    AmplitudeInstance.logEvent(eventId);
                }
                else
                {
                    AmplitudeInstance.logEvent(eventId, properties);
                }
            }
        }
    }
}
