/*
 * Drives the tutorial layer: a text bubble, a pointer and skill icons, fed by two queues, one for
 * non-battle steps and one for battle steps. Progress lives in StorageImpl. Each Update method
 * drops steps already completed there, and battle steps from another battle, then keeps the first
 * remaining step at the queue head as the current step. Render methods show that step's first text
 * page once it is ready, and game events mark steps ready or completed. Hiding plays an animator
 * trigger and deactivates the root a second later.
 */
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using NGettext;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial {
  public class TutorialLayerBehaviour : MonoBehaviour {
    private const float MinYPosition = 0.0f;
    private const float MaxYPosition = 1500.0f;

    [SerializeField]
    private GameObject root;

    [SerializeField]
    private Animator rootAnimation;

    [SerializeField]
    private GameObject bubbleObject;

    [SerializeField]
    private GameObject pointerObject;

    [SerializeField]
    private Text tutorialText;

    [SerializeField]
    private TutorialPointerLayerBehaviour pointerBehaviour;

    [SerializeField]
    private Transform tutorialTeacherTransform;

    [SerializeField]
    private GameObject skillIconSocket;

    [SerializeField]
    private GameObject[] skillIconArray;

    [SerializeField]
    private GameObject rootMana;

    [SerializeField]
    private Text rootManaText;

    private Queue<TutorialStepEntity> tutorialStepsQueue;

    private TutorialStepEntity currentTutorialStep;

    private Queue<BattleTutorialStepEntity> battleTutorialStepsQueue;

    private BattleTutorialStepEntity currentBattleTutorialStep;

    /// <summary>
    /// Emits the new current battle step when its id changes, and null when the battle layer hides;
    /// this component hides the pointer on every emission.
    /// </summary>
    private readonly ISubject<BattleTutorialStepEntity> onBattleTutorialStepChangedSubject = new Subject<BattleTutorialStepEntity>();

    /// <summary>
    /// Only the current non-battle step may show a pointer; step 11 uses the character swipe
    /// animation, and every other step uses a tap.
    /// </summary>
    public void RenderPointer(int stepId, PointerTargetEntity pointerEntity) {
      StorageImpl storage = StorageImpl.Instance;

      if (null != currentTutorialStep && !storage.TutorialComplete && stepId == currentTutorialStep.Id) {
        TutorialPointerLayerBehaviour.PointerAnimation pointerAnimation = TutorialPointerLayerBehaviour.PointerAnimation.TAP;

        if (stepId == 11) {
          pointerAnimation = TutorialPointerLayerBehaviour.PointerAnimation.SWIPE_CHARACTER;
        }

        pointerObject.SetActive(true);
        pointerBehaviour.Render(pointerEntity, pointerAnimation);
      }
    }

    public void HidePointer() {
      pointerObject.SetActive(false);
    }

    private void OnEnable() {
      // Subscribes again on every enable; any emission, including the null sent on hide, hides the
      // pointer.
      OnBattleTutorialStepChangedReciever.Subscribe(r => {
        pointerBehaviour.Hide();
      });
    }

    private void OnDisable() {
      // Skipped when the object's own active flag is already off; otherwise the step queue is
      // replaced and the layer is hidden without animation.
      if (gameObject.activeSelf) {
        CleanRootSteps();
        HideLayerNoDelay();
      }
    }

    public void InitializeRootSteps(Queue<TutorialStepEntity> rootSteps) {
      StorageImpl storage = StorageImpl.Instance;

      if (storage.TutorialComplete) {
        HideLayerAnimated();
        return;
      }

      // The caller's queue is stored, not copied, and UpdateTutorial dequeues completed steps from
      // it.
      tutorialStepsQueue = rootSteps;
      UpdateTutorial();
    }

    public void CleanRootSteps() {
      // If the tutorial is already complete, this only hides the layer and the old queue stays.
      InitializeRootSteps(new Queue<TutorialStepEntity>());
    }

    /// <summary>
    /// Leaves the first step not completed in storage at the queue head as the current step.
    /// Example: with steps 3, 4 and 5 queued and 3 and 4 completed, those two are removed and 5
    /// stays queued as current.
    /// </summary>
    private void UpdateTutorial() {
      StorageImpl storage = StorageImpl.Instance;

      while (null != tutorialStepsQueue && tutorialStepsQueue.Count > 0) {
        currentTutorialStep = tutorialStepsQueue.Peek();

        if (storage.TutorialStepCompleted(currentTutorialStep.Id)) {
          tutorialStepsQueue.Dequeue();
          currentTutorialStep = null;

          continue;
        }

        break;
      }
    }

    public void SetReadyRenderStep(int stepId) {
      if (null != currentTutorialStep && currentTutorialStep.Id == stepId) {
        currentTutorialStep.ReadyToRender = true;
        Render();
      }
    }

    /// <summary>
    /// Advances to the next text page but never removes the last one, so the step always keeps a
    /// page to show.
    /// </summary>
    public void RenderNexTip() {
      StorageImpl storage = StorageImpl.Instance;

      if (storage.TutorialComplete) {
        HideLayerAnimated();
        return;
      }

      if (null != currentTutorialStep && currentTutorialStep.TutorialText.Count > 1) {
        currentTutorialStep.TutorialText.Dequeue();
        Render();
      }
    }

    /// <summary>
    /// Maps screenPart onto a local height from 0 to 1500. Vector3.Lerp clamps the factor, so 0.5
    /// gives 750 and anything above 1 stays at 1500.
    /// </summary>
    public void SetBubblePosition(float screenPart) {
      Vector3 begin = new Vector3(0.0f, 0.0f, 0.0f);
      Vector3 end = new Vector3(0.0f, MaxYPosition, 0.0f);

      tutorialTeacherTransform.localPosition = Vector3.Lerp(begin, end, screenPart);
    }

    public void Render() {
      StorageImpl storage = StorageImpl.Instance;

      if (storage.TutorialComplete) {
        HideLayerAnimated();
        return;
      }

      UpdateTutorial();

      // While the step has text, the root stays visible. The bubble appears only when the first
      // page is non-empty and the step is ready; otherwise only the bubble is hidden.
      if (null != currentTutorialStep && currentTutorialStep.TutorialText.Count > 0) {
        string tutorialString = currentTutorialStep.TutorialText.Peek();

        if (!string.IsNullOrEmpty(tutorialString) && currentTutorialStep.ReadyToRender) {
          tutorialText.text = tutorialString;
          bubbleObject.SetActive(true);
          SetBubblePosition(currentTutorialStep.BubbleYPosition);
          GameObjects.Active(root);
          return;
        }

        bubbleObject.SetActive(false);
        GameObjects.Active(root);
        return;
      }

      // With no current step, the layer is hidden only while step 20 is not yet completed in
      // storage.
      if (!storage.TutorialStepCompleted(20)) {
        HideLayerAnimated();
      }
    }

    public void InitializeBattleSteps() {
      StorageImpl storage = StorageImpl.Instance;

      // A battle id of 0 is treated as battle 1.
      if (0 == TutorialScenarios.BattleIdCurrent) {
        TutorialScenarios.BattleIdCurrent = 1;
      }

      if (storage.TutorialComplete) {
        HideLayerAnimated();
        return;
      }

      // Each call takes a fresh queue from TutorialScenarios and then skips ahead to its first
      // applicable step.
      battleTutorialStepsQueue = TutorialScenarios.BattleTutorialSteps();
      UpdateBattleTutorial();
    }

    private void UpdateBattleTutorial() {
      StorageImpl storage = StorageImpl.Instance;

      if (null != battleTutorialStepsQueue && battleTutorialStepsQueue.Count > 0) {
        // prevStepId is the id that was current before this call, or 0 if none was; it selects the
        // skill icon and decides whether the change event fires.
        int prevStepId = 0;

        if (null != currentBattleTutorialStep) {
          prevStepId = currentBattleTutorialStep.Id;
        }

        currentBattleTutorialStep = battleTutorialStepsQueue.Peek();

        skillIconSocket.SetActive(true);
        for (int i = 0; i < skillIconArray.Length; i++) {
          skillIconArray[i].SetActive(false);
        }
        // Icons follow the previous step: ids 14 or 15 show icon 0, 16 or 17 show icon 1, and 18
        // or 19 show icon 2; any other id hides the whole socket.
        if (prevStepId == 14 || prevStepId == 15) {
          skillIconArray[0].SetActive(true);
        } else if (prevStepId == 16 || prevStepId == 17) {
          skillIconArray[1].SetActive(true);
        } else if (prevStepId == 18 || prevStepId == 19) {
          skillIconArray[2].SetActive(true);
        } else {
          skillIconSocket.SetActive(false);
        }

        // Completed steps and steps of another battle are dropped, and the next head is tried
        // recursively. The recursive call starts with no previous step, so the event fires for any
        // kept head with a nonzero id.
        if (storage.TutorialStepCompleted(currentBattleTutorialStep.Id) || currentBattleTutorialStep.BattleId != TutorialScenarios.BattleIdCurrent) {
          battleTutorialStepsQueue.Dequeue();
          currentBattleTutorialStep = null;

          UpdateBattleTutorial();
        } else if (prevStepId != currentBattleTutorialStep.Id) {
          onBattleTutorialStepChangedSubject.OnNext(currentBattleTutorialStep);
        }
      } else {
        currentBattleTutorialStep = null;
      }
    }

    public void RenderBattleStep() {
      StorageImpl storage = StorageImpl.Instance;

      if (storage.TutorialComplete) {
        HideLayerAnimated();
        return;
      }

      UpdateBattleTutorial();

      if (null != currentBattleTutorialStep && currentBattleTutorialStep.TutorialText.Count > 0) {
        string tutorialString = currentBattleTutorialStep.TutorialText.Peek();

        if (!string.IsNullOrEmpty(tutorialString) && currentBattleTutorialStep.ReadyToRender) {
          // Text and the mana label are written only while the root is hidden, so a visible bubble
          // keeps its text; step 15 also shows the mana label if it still exists.
          if (!root.activeSelf) {
            tutorialText.text = tutorialString;
            if (currentBattleTutorialStep.Id == 15 && rootMana != null) {
              ICatalog catalog = Util.Messages.UnsafeInstance().Catalog;
              rootMana.SetActive(true);
              rootManaText.text = catalog.GetString("Your Mana");
            }
          }
          SetBubblePosition(currentBattleTutorialStep.BubbleYPosition);
          GameObjects.Active(root);
          return;
        }
      }

      // When no step can be shown, listeners get null, which also hides the pointer, and the layer
      // hides.
      onBattleTutorialStepChangedSubject.OnNext(null);
      HideLayerAnimated();
    }

    public void SetReadyRenderbattleStep(int stepId) {
      StorageImpl storage = StorageImpl.Instance;

      if (storage.TutorialComplete) {
        HideLayerAnimated();
        return;
      }

      if (null != currentBattleTutorialStep && currentBattleTutorialStep.Id == stepId) {
        currentBattleTutorialStep.ReadyToRender = true;
        RenderBattleStep();
      }
    }

    /// <summary>
    /// While the tutorial is unfinished, the root and mana animators play Hide, and
    /// HideLayerNoDelay runs a second later through Invoke by method name, so renaming that method
    /// stops the deferred hide.
    /// </summary>
    public void HideLayerAnimated() {
      StorageImpl storage = StorageImpl.Instance;

      if (storage.TutorialComplete) {
        HideLayerNoDelay();
      }
      else {
        if (rootMana != null && rootMana.activeSelf) {
          rootMana.GetComponent<Animator>().SetTrigger("Hide");
        }
        rootAnimation.SetTrigger("Hide");
        Invoke("HideLayerNoDelay", 1.0f);
      }
    }

    public void HideLayerNoDelay() {
      // The mana label is destroyed after its first hide, so the rootMana null checks keep it from
      // appearing again.
      if (rootMana != null && rootMana.activeSelf) {
        rootMana.SetActive(false);
        Destroy(rootMana);
      }
      GameObjects.NotActive(root);
    }

    /// <summary>
    /// Tests an ability id against a step, only for steps not flagged CompleteQueued or for the
    /// current step. The drag and use cases need the id in PlayerAbilities, and the not-use case
    /// needs it outside. A matching use on step 14 or 18 not yet completed in storage also
    /// re-renders the battle step.
    /// </summary>
    private bool TryCompleteBattleStep(int abilityId, BattleTutorialStepEntity step, bool isCheckAbility = false) {
      StorageImpl storage = StorageImpl.Instance;

      if (!step.CompleteQueued || step.Id == currentBattleTutorialStep.Id) {
        if (BattleTutorialStepEntity.CompleteCase.PLAYER_DRAG_ABILITY == step.StepCompleteCase) {
          if (step.PlayerAbilities.Contains(abilityId)) {
            return true;
          }
        } else if (BattleTutorialStepEntity.CompleteCase.PLAYER_USE_ABILITY == step.StepCompleteCase) {
          if (step.PlayerAbilities.Contains(abilityId)) {
            if ((step.Id == 14 && !storage.TutorialStepCompleted(14))
              || (step.Id == 18 && !storage.TutorialStepCompleted(18))) {
              RenderBattleStep();
            }
            return true;
          }
        } else if ((BattleTutorialStepEntity.CompleteCase.PLAYER_NOT_USE_ABILITY == step.StepCompleteCase) && !step.PlayerAbilities.Contains(abilityId)) {
          return true;
        }
      }

      return false;
    }

    public void OnPlayerBattleAction(int abilityId) {
      if (null != battleTutorialStepsQueue) {
        // The results are discarded; this pass matters only for the re-render done for steps 14
        // and 18.
        foreach (BattleTutorialStepEntity step in battleTutorialStepsQueue) {
          TryCompleteBattleStep(abilityId, step);
        }

        // The current step is the queue head, because UpdateBattleTutorial only peeks it, so
        // Dequeue removes exactly that step; completion is not written to storage here.
        if (null != currentBattleTutorialStep && TryCompleteBattleStep(abilityId, currentBattleTutorialStep, true)) {
          battleTutorialStepsQueue.Dequeue();
          HideLayerAnimated();
          pointerBehaviour.Hide();

          RenderBattleStep();
        }
      }
    }

    /// <summary>
    /// The pointer entity's Id is compared with ability ids. A not-use step becomes ready when the
    /// id is outside its list, and a use step when the id is inside; a use step also gets a tap
    /// pointer on the entity.
    /// </summary>
    public void RecievedEnoughMana(PointerTargetEntity pointerEntity) {
      if (null != currentBattleTutorialStep) {
        if (BattleTutorialStepEntity.CompleteCase.PLAYER_NOT_USE_ABILITY == currentBattleTutorialStep.StepCompleteCase) {
          if (!currentBattleTutorialStep.PlayerAbilities.Contains(pointerEntity.Id)) {
            currentBattleTutorialStep.ReadyToRender = true;
            RenderBattleStep();
          }
        } else if (BattleTutorialStepEntity.CompleteCase.PLAYER_USE_ABILITY == currentBattleTutorialStep.StepCompleteCase) {
          if (currentBattleTutorialStep.PlayerAbilities.Contains(pointerEntity.Id)) {
            currentBattleTutorialStep.ReadyToRender = true;
            RenderBattleStep();
            pointerBehaviour.Render(pointerEntity, TutorialPointerLayerBehaviour.PointerAnimation.TAP);
          }
        }
      }
    }

    public void RecievedDragSucced(int abilityId) {
      StorageImpl storage = StorageImpl.Instance;

      // Records step 21 and its analytics event only once, only in battle 4; the battle step is
      // re-rendered on every call.
      if (!storage.TutorialStepCompleted(21) && 4 == TutorialScenarios.BattleIdCurrent) {
        storage.CompleteTutorialStep(21);
        AnalyticsWrapper.TrackV2TutorialStep(51);
      }

      RenderBattleStep();
    }

    public void ComboRecieved(int cardsCount) {
      StorageImpl storage = StorageImpl.Instance;

      // Records step 20 once in battle 4, in the same way, and also hides the pointer.
      if (!storage.TutorialStepCompleted(20) && 4 == TutorialScenarios.BattleIdCurrent) {
        storage.CompleteTutorialStep(20);
        AnalyticsWrapper.TrackV2TutorialStep(50);
        HidePointer();
      }

      RenderBattleStep();
    }

    public void ComboAvailable(PointerTargetEntity pointerEntity) {
      UpdateBattleTutorial();

      // Only step 20 in battle 4 reacts: it becomes ready and gets a right-swipe pointer.
      if (null != currentBattleTutorialStep && 4 == TutorialScenarios.BattleIdCurrent && 20 == currentBattleTutorialStep.Id) {
        currentBattleTutorialStep.ReadyToRender = true;
        RenderBattleStep();
        pointerBehaviour.Render(pointerEntity, TutorialPointerLayerBehaviour.PointerAnimation.SWIPE_RIGHT);
      }
    }

    public void RenderDragAvailable(PointerTargetEntity pointerEntity) {
      UpdateBattleTutorial();

      if (null != currentBattleTutorialStep && 4 == TutorialScenarios.BattleIdCurrent && 21 == currentBattleTutorialStep.Id) {
        currentBattleTutorialStep.ReadyToRender = true;
        RenderBattleStep();
        TutorialPointerLayerBehaviour.PointerAnimation pointerAnimation = TutorialPointerLayerBehaviour.PointerAnimation.DRAG_RIGHT;

        // Reversed targets get a left drag instead of a right one.
        if (pointerEntity.Reversed) {
          pointerAnimation = TutorialPointerLayerBehaviour.PointerAnimation.DRAG_LEFT;
        }

        pointerBehaviour.Render(pointerEntity, pointerAnimation);
      }
    }

    /// <summary>
    /// Null when no battle step applies.
    /// </summary>
    public BattleTutorialStepEntity CurrentBattleTutorialStep {
      get {
        return currentBattleTutorialStep;
      }
    }

    public IObservable<BattleTutorialStepEntity> OnBattleTutorialStepChangedReciever {
      get {
        return onBattleTutorialStepChangedSubject;
      }
    }
  }
}
