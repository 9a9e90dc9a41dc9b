/*
 * Holds the tutorial's fixed data: integer step ids, the ordered step queues for the main, map,
 * deck and battle tutorials, and the starting int list for each practice battle. The step ids form
 * one chain of +1 constants, so every id from MainStep1Empty to DeckStep2Id is distinct, and some
 * of the same numbers also fill the int lists given to battle steps and decks. The current
 * practice battle is kept in PlayerPrefs through BattleIdCurrent, and StartHandsBattleDeck reads
 * it to pick a list. Each builder method returns a new collection per call, and its entry order is
 * the order in which the steps come out.
 */
namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial {
    using System.Collections.Generic;

    using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
    using TelsaFen.MeldaVel.Client.Util;
    using UnityEngine;

    /// <summary>
    /// Apart from the PlayerPrefs write in the BattleIdCurrent setter, no method here changes
    /// state, so the builders can be called any number of times.
    /// </summary>
    public static class TutorialScenarios {
        /// <summary>
        /// Key under which BattleIdCurrent keeps its value in PlayerPrefs; changing the string
        /// makes the getter read a key with nothing stored, so it returns 0 and
        /// StartHandsBattleDeck falls back to the Battle1Id list.
        /// </summary>
        public const string BattleTutorialIdString = "BattleTutorialId";
        private static int battleIdCurrent;
        /// <summary>
        /// Battle ids 1 to 5 are the values kept in BattleIdCurrent and the first argument of each
        /// battle step; 1 to 3 equal MainStep2Empty to MainStep4Empty, so a battle id cannot be
        /// told from a main step id by value.
        /// </summary>
        public const int Battle1Id = 1;
        public const int Battle2Id = 2;
        public const int Battle3Id = 3;
        public const int Battle4Id = 4;
        public const int Battle5Id = 5;
        /// <summary>
        /// The four Empty ids take 0 to 3 and are queued in MainTutorialSteps between the numbered
        /// main steps, so the ids in that queue do not rise in dequeue order.
        /// </summary>
        public const int MainStep1Empty = 0;
        public const int MainStep2Empty = 1;
        public const int MainStep3Empty = 2;
        public const int MainStep4Empty = 3;
        /// <summary>
        /// Every id from here on is the previous one plus 1, so MainStep1Id is 3 + 1 = 4 and
        /// MainStep9Id is 12; inserting or removing a constant mid-chain renumbers all later ids,
        /// the Step values, and the 12s and 13s that these ids put into the battle int lists.
        /// </summary>
        public const int MainStep1Id = MainStep4Empty + 1;
        public const int MainStep2Id = MainStep1Id + 1;
        public const int MainStep3Id = MainStep2Id + 1;
        public const int MainStep4Id = MainStep3Id + 1;
        public const int MainStep5Id = MainStep4Id + 1;
        public const int MainStep6Id = MainStep5Id + 1;
        public const int MainStep7Id = MainStep6Id + 1;
        public const int MainStep8Id = MainStep7Id + 1;
        public const int MainStep9Id = MainStep8Id + 1;
        /// <summary>
        /// ArenaStep1Id is 12 + 1 = 13 and ArenaStep10Id is 22; ArenaStep2Id to ArenaStep10Id name
        /// the battle tutorial steps, while ArenaStep1Id itself appears in this file as the number
        /// 13 inside the battle int lists.
        /// </summary>
        public const int ArenaStep1Id = MainStep9Id + 1;
        public const int ArenaStep2Id = ArenaStep1Id + 1;
        public const int ArenaStep3Id = ArenaStep2Id + 1;
        public const int ArenaStep4Id = ArenaStep3Id + 1;
        public const int ArenaStep5Id = ArenaStep4Id + 1;
        public const int ArenaStep6Id = ArenaStep5Id + 1;
        public const int ArenaStep7Id = ArenaStep6Id + 1;
        public const int ArenaStep8Id = ArenaStep7Id + 1;
        public const int ArenaStep9Id = ArenaStep8Id + 1;
        public const int ArenaStep10Id = ArenaStep9Id + 1;
        /// <summary>
        /// Map ids are 23 and 24, the two steps of MapTutorialSteps.
        /// </summary>
        public const int MapStep1Id = ArenaStep10Id + 1;
        public const int MapStep2Id = MapStep1Id + 1;
        /// <summary>
        /// Deck ids run 25, 26 and 27, matching the three DeckTutorialSteps entries in order.
        /// </summary>
        public const int DeckStep1Id = MapStep2Id + 1;
        public const int DeckStep1aId = DeckStep1Id + 1;
        public const int DeckStep2Id = DeckStep1aId + 1;

        /// <summary>
        /// The practice battle that ends by completing DeckStep1Id (25), after which the ability
        /// description sends the player back to the deck.
        /// </summary>
        public const int AbilitiesDescriptionBattleId = Battle2Id;

        /// <summary>
        /// Start and end step ids of the map chest lessons, numbered after DeckStep2Id; a tutorial
        /// chest is shown while a lesson has started and not ended.
        /// </summary>
        public static class Step {
            /// <summary>
            /// DeckStep2Id (27) + 3 gives 30, and each following value adds 1, so the four
            /// Start/End pairs are 30/31, 32/33, 34/35 and 36/37, with every End one above its
            /// Start.
            /// </summary>
            public const int FirstBattleStart = DeckStep2Id + 3;
            public const int FirstBattleEnd = FirstBattleStart + 1;
            public const int UpgradeShipStart = FirstBattleEnd + 1;
            public const int UpgradeShipEnd = UpgradeShipStart + 1;
            public const int UpgradeEngineStart = UpgradeShipEnd + 1;
            public const int UpgradeEngineEnd = UpgradeEngineStart + 1;
            public const int UpgradeArmorStart = UpgradeEngineEnd + 1;
            public const int UpgradeArmorEnd = UpgradeArmorStart + 1;
        }

        public static int BattleIdCurrent {
            // Read straight from PlayerPrefs on each access; GetInt returns 0 when the key has
            // never been set, which StartHandsBattleDeck handles the same way as Battle1Id.
            get { return PlayerPrefs.GetInt(BattleTutorialIdString); }
            // Stored at once through PlayerPrefs.SetInt, so the next get, and the list choice that
            // depends on it, sees the new battle id.
            set { PlayerPrefs.SetInt(BattleTutorialIdString, value); }
        }

        /// <summary>
        /// Returns twelve main tutorial steps whose ids come out in the order 5, 6, 0, 7, 1, 8, 9,
        /// 2, 10, 3, 11, 12, opening at MainStep2Id; all twelve share 0.775 and three true flags,
        /// and five of them carry only EmptyText.
        /// </summary>
        public static Queue<TutorialStepEntity> MainTutorialSteps() {
            // A new queue is built, and every TutorialTexts method called, on each call, so a
            // caller can dequeue freely without affecting later calls, and the texts are the ones
            // the catalog gives at build time.
            return new Queue<TutorialStepEntity>(new[] {
                new TutorialStepEntity(
                    MainStep2Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.MainStep2Text(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep3Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.MainStep3Text(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep1Empty,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.MainStep3aText(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep4Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.MainStep1ChestText(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep2Empty,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.EmptyText(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep5Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.EmptyText(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep6Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.MainStep4Text(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep3Empty,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.EmptyText(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep7Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.EmptyText(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep4Empty,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.EmptyText(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep8Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.MainStep4p1Text(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MainStep9Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.MainStep5Text(),
                    }),
                    true,
                    true,
                    true
                ),
            });
        }

        /// <summary>
        /// Two map steps: MapStep1Id (23) with two texts queued, MapStepText then EmptyText, and
        /// MapStep2Id (24) with EmptyText alone; both pass 0 as the float argument and three true
        /// flags.
        /// </summary>
        public static Queue<TutorialStepEntity> MapTutorialSteps() {
            return new Queue<TutorialStepEntity>(new[] {
                new TutorialStepEntity(
                    MapStep1Id,
                    0f,
                    new Queue<string>(new[] {
                        TutorialTexts.MapStepText(),
                        TutorialTexts.EmptyText(),
                    }),
                    true,
                    true,
                    true
                ),
                new TutorialStepEntity(
                    MapStep2Id,
                    0f,
                    new Queue<string>(new[] {
                        TutorialTexts.EmptyText(),
                    }),
                    true,
                    true,
                    true
                ),
            });
        }

        /// <summary>
        /// Three deck steps, ids 25, 26 and 27, with float arguments 0, 0.35 and 0.95; unlike the
        /// main and map steps their last flag is false, and DeckStep2Id queues two EmptyText
        /// entries while DeckStep1aId queues Deck1Text.
        /// </summary>
        public static Queue<TutorialStepEntity> DeckTutorialSteps() {
            return new Queue<TutorialStepEntity>(new[] {
                new TutorialStepEntity(
                    DeckStep1Id,
                    0f,
                    new Queue<string>(new[] {
                        TutorialTexts.EmptyText(),
                    }),
                    true,
                    true,
                    false
                ),
                new TutorialStepEntity(
                    DeckStep1aId,
                    0.35f,
                    new Queue<string>(new[] {
                        TutorialTexts.Deck1Text(),
                    }),
                    true,
                    true,
                    false
                ),
                new TutorialStepEntity(
                    DeckStep2Id,
                    0.95f,
                    new Queue<string>(new[] {
                        TutorialTexts.EmptyText(),
                        TutorialTexts.EmptyText(),
                    }),
                    true,
                    true,
                    false
                ),
            });
        }

        /// <summary>
        /// Picks the starting int list for the practice battle stored in BattleIdCurrent, building
        /// a new List on each call so a caller may change it. Lengths are 18, 27, 26 and 29 for
        /// Battle1Id to Battle4Id, and each list uses exactly the values found in the non-empty
        /// second int list of the same battle's steps in BattleTutorialSteps.
        /// </summary>
        public static List<int> StartHandsBattleDeck() {
            switch (BattleIdCurrent) {
                // 0 is the PlayerPrefs default before any battle id has been saved, so a new
                // player falls through to the Battle1Id list.
                case 0:
                case TutorialScenarios.Battle1Id:
                    // 18 values drawn only from 1, 2 and 13, the last being ArenaStep1Id.
                    return new List<int>(
                        new[] {
                            2, 1, TutorialScenarios.ArenaStep1Id,
                            2, 1, TutorialScenarios.ArenaStep1Id,
                            2, 1, 1, TutorialScenarios.ArenaStep1Id,
                            2, TutorialScenarios.ArenaStep1Id, 1,
                            2, 1, TutorialScenarios.ArenaStep1Id,
                            2, 1
                        }
                    );
                case TutorialScenarios.Battle2Id:
                    // 27 values; 5 joins 1, 2 and 13, matching the single 5 in the first int list
                    // of the first Battle2Id step.
                    return new List<int>(
                        new[] {
                            2, 5, TutorialScenarios.ArenaStep1Id, 1,
                            5, TutorialScenarios.ArenaStep1Id, 2,
                            1, 1, TutorialScenarios.ArenaStep1Id, 
                            2, 5, 1, 2,
                            1, TutorialScenarios.ArenaStep1Id,
                            2, 1, 5, 2,
                            5, TutorialScenarios.ArenaStep1Id,
                            1, 5, TutorialScenarios.ArenaStep1Id,
                            2, 1
                        }
                    );
                case TutorialScenarios.Battle3Id:
                    // 26 values; MainStep9Id adds 12 to the set 1, 2, 5, 13, matching the 12 in
                    // the first int list of the first Battle3Id step.
                    return new List<int>(
                        new[] {
                            2, 5, TutorialScenarios.MainStep9Id,
                            1, 5, TutorialScenarios.ArenaStep1Id,
                            2, 1, 
                            5, TutorialScenarios.ArenaStep1Id,
                            2, TutorialScenarios.ArenaStep1Id,
                            TutorialScenarios.MainStep9Id, 2,
                            1, TutorialScenarios.ArenaStep1Id,
                            2, 1, 2, 5,
                            TutorialScenarios.MainStep9Id,
                            1, 5, TutorialScenarios.ArenaStep1Id,
                            2, 1
                        }
                    );
                case TutorialScenarios.Battle4Id:
                    // 29 values from the same five numbers as Battle3Id, opening with five 5s in a
                    // row.
                    return new List<int> (
                        new[] {
                            5, 5, 5, 5, 5,
                            TutorialScenarios.MainStep9Id, 5,
                            TutorialScenarios.MainStep9Id, 5, 2,
                            TutorialScenarios.ArenaStep1Id,
                            5, TutorialScenarios.ArenaStep1Id,
                            2, TutorialScenarios.ArenaStep1Id,
                            TutorialScenarios.MainStep9Id,
                            2, 1, TutorialScenarios.ArenaStep1Id,
                            2, 1, 2, 5,
                            TutorialScenarios.MainStep9Id,
                            1, 5, TutorialScenarios.ArenaStep1Id,
                            2, 1
                        }
                    );
                // Battle5Id and any other stored value land here and get null, not an empty list.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the ten battle tutorial steps grouped by battle id 1, 1, 1, 2, 2, 3, 3, 4, 4, 5
        /// with step ids 14, 15, 15, 16, 17, 18, 19, 20, 21, 22; ArenaStep3Id is used by two
        /// consecutive entries that differ only in text, so a step id alone does not pick out one
        /// entry.
        /// </summary>
        public static Queue<BattleTutorialStepEntity> BattleTutorialSteps() {
            // Within each battle the first entry holds the non-empty first int list: 1, 2, 13 for
            // Battle1Id, 5 for Battle2Id, 12 (MainStep9Id) for Battle3Id, and 28 for Battle4Id and
            // Battle5Id. Every EMPTY_AI entry passes 0 as its float and an empty second list,
            // while the USE_ABILITY entries pass 15, 15, 12, 9, 5, 5, 5 in order; three entries
            // queue no text at all.
            return new Queue<BattleTutorialStepEntity>(new[] {
                new BattleTutorialStepEntity(
                    TutorialScenarios.Battle1Id,
                    TutorialScenarios.ArenaStep2Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.BattleStep1Text(),
                    }),
                    new List<int>(
                        new[] {
                            1,
                            2,
                            TutorialScenarios.ArenaStep1Id,
                        }
                    ),
                    new List<int>(),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_USE_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.EMPTY_AI,
                    0,
                    false,
                    false
                ),
                new BattleTutorialStepEntity(
                    TutorialScenarios.Battle1Id,
                    TutorialScenarios.ArenaStep3Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.BattleStep2p1Text(),
                    }),
                    new List<int>(
                        new int[] {
                        }
                    ),
                    new List<int>(
                        new[] {
                            1,
                            2,
                            TutorialScenarios.ArenaStep1Id,
                        }
                    ),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_NOT_USE_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.USE_ABILITY,
                    15f,
                    false,
                    false
                ),
                new BattleTutorialStepEntity(
                    TutorialScenarios.Battle1Id,
                    TutorialScenarios.ArenaStep3Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.BattleStep2p2Text(),
                    }),
                    new List<int>(
                        new int[] {
                        }
                    ),
                    new List<int>(
                        new[] {
                            1,
                            2,
                            TutorialScenarios.ArenaStep1Id,
                        }
                    ),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_NOT_USE_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.USE_ABILITY,
                    15f,
                    false,
                    false
                ),
                new BattleTutorialStepEntity(
                    TutorialScenarios.Battle2Id,
                    TutorialScenarios.ArenaStep4Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.BattleStep3Text(),
                    }),
                    new List<int>(
                        new[] {
                            5,
                        }
                    ),
                    new List<int>(),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_USE_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.EMPTY_AI,
                    0,
                    false,
                    false
                ),
                new BattleTutorialStepEntity(
                    TutorialScenarios.Battle2Id,
                    TutorialScenarios.ArenaStep5Id,
                    0.775f,
                    new Queue<string>(),
                    new List<int>(
                        new int[] {
                        }
                    ),
                    new List<int>(
                        new[] {
                            1,
                            2,
                            5,
                            TutorialScenarios.ArenaStep1Id,
                        }
                    ),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_NOT_USE_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.USE_ABILITY,
                    12,
                    false,
                    false
                ),
                new BattleTutorialStepEntity(
                    TutorialScenarios.Battle3Id,
                    TutorialScenarios.ArenaStep6Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.BattleStep4Text(),
                    }),
                    new List<int>(
                        new[] {
                            TutorialScenarios.MainStep9Id,
                        }
                    ),
                    new List<int>(),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_USE_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.EMPTY_AI,
                    0f,
                    false,
                    false
                ),
                new BattleTutorialStepEntity(
                    Battle3Id,
                    ArenaStep7Id,
                    0.775f,
                    new Queue<string>(),
                    new List<int>(
                        new int[] {
                        }
                    ),
                    new List<int>(
                        new[] {
                            1,
                            2,
                            5,
                            TutorialScenarios.MainStep9Id,
                            TutorialScenarios.ArenaStep1Id,
                        }
                    ),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_NOT_USE_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.USE_ABILITY,
                    9,
                    false,
                    false
                ),
                new BattleTutorialStepEntity(
                    TutorialScenarios.Battle4Id,
                    TutorialScenarios.ArenaStep8Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.BattleStep6Text()
                    }),
                    new List<int>(
                        new[] {
                            28,
                        }
                    ),
                    new List<int>(
                        new[] {
                            1,
                            2,
                            5,
                            TutorialScenarios.MainStep9Id,
                            TutorialScenarios.ArenaStep1Id,
                        }
                    ),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_USE_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.USE_ABILITY,
                    5,
                    false,
                    false
                ),
                new BattleTutorialStepEntity(
                    TutorialScenarios.Battle4Id,
                    TutorialScenarios.ArenaStep9Id,
                    0.775f,
                    new Queue<string>(new[] {
                        TutorialTexts.BattleStep7Text()
                    }),
                    new List<int>(
                        new int[] {
                        }
                    ),
                    new List<int>(
                        new[] {
                            1,
                            2,
                            5,
                            TutorialScenarios.MainStep9Id,
                            TutorialScenarios.ArenaStep1Id,
                        }
                    ),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_DRAG_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.USE_ABILITY,
                    5,
                    false,
                    false
                ),
                new BattleTutorialStepEntity(
                    TutorialScenarios.Battle5Id,
                    TutorialScenarios.ArenaStep10Id,
                    0.775f,
                    new Queue<string>(),
                    new List<int>(
                        new[] {
                            28,
                        }
                    ),
                    new List<int>(),
                    BattleTutorialStepEntity.CompleteCase.PLAYER_USE_ABILITY,
                    BattleTutorialStepEntity.AiBehaviour.USE_ABILITY,
                    5,
                    false,
                    false
                ),
            });
        }
    }
}
