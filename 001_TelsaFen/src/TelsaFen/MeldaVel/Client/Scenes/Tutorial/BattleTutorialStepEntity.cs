/*
 * Holds the data of one battle tutorial step: its battle id, the text pages for its bubble, the
 * bubble height, readiness flags, and the ability ids and completion case that
 * TutorialLayerBehaviour tests player actions against.
 */
using System.Collections.Generic;

namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial {
  public class BattleTutorialStepEntity : ITutorialStep {
    /// <summary>
    /// Chooses the test in TryCompleteBattleStep: the two PLAYER_USE and PLAYER_DRAG cases need the
    /// used ability id in PlayerAbilities, while PLAYER_NOT_USE_ABILITY matches any id outside it.
    /// </summary>
    public enum CompleteCase {
      PLAYER_USE_ABILITY,
      PLAYER_DRAG_ABILITY,
      PLAYER_NOT_USE_ABILITY
    }

    public enum AiBehaviour {
      EMPTY_AI,
      USE_ABILITY
    }

    /// <summary>
    /// Both ability lists are copied, so later edits to the caller's lists do not reach the step,
    /// and both must be non-null because AddRange throws on null. The text queue is kept by
    /// reference and shared with the caller. RenderQueued and CompleteQueued start false.
    /// </summary>
    public BattleTutorialStepEntity(int battleId, int id, float posY, Queue<string> tutorialText, List<int> pAbilities, List<int> aiAbilities, CompleteCase completeCase, AiBehaviour aiBeh = AiBehaviour.EMPTY_AI, float aiActionRate = 3f, bool ready = true, bool initial = false) {
      BattleId = battleId;
      Id = id;
      BubbleYPosition = posY;
      TutorialText = tutorialText;
      PlayerAbilities = new List<int>();
      PlayerAbilities.AddRange(pAbilities);
      StepCompleteCase = completeCase;
      AiBeh = aiBeh;
      AiActionRate = aiActionRate;
      AiAbilities = new List<int>();
      AiAbilities.AddRange(aiAbilities);
      ReadyToRender = ready;
      Initial = initial;
    }

    public int Id {
      get; set;
    }

    public int BattleId {
      get; set;
    }

    public Queue<string> TutorialText {
      get; set;
    }

    public bool Initial {
      get; set;
    }

    public bool RenderQueued {
      get; set;
    }

    public bool ReadyToRender {
      get; set;
    }

    public bool CompleteQueued {
      get; set;
    }

    public float BubbleYPosition {
      get; set;
    }

    public List<int> PlayerAbilities {
      get; set;
    }

    public List<int> AiAbilities {
      get; set;
    }

    public float AiActionRate {
      get; set;
    }

    public CompleteCase StepCompleteCase {
      get; set;
    }

    public AiBehaviour AiBeh {
      get; set;
    }
  }
}
