/*
 * Holds one non-battle tutorial step: its id checked against storage, the 0-to-1 bubble height
 * passed to SetBubblePosition, and text pages that TutorialLayerBehaviour shows and advances.
 */
using System.Collections.Generic;

namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial {
  public class TutorialStepEntity : ITutorialStep {
    /// <summary>
    /// The text queue is kept by reference, so advancing pages also empties the caller's queue;
    /// steps are ready by default.
    /// </summary>
    public TutorialStepEntity(int id, float posY, Queue<string> tipText, bool renderQueued = false, bool completeQueued = false, bool ready = true) {
      Id = id;
      BubbleYPosition = posY;
      TutorialText = tipText;
      RenderQueued = renderQueued;
      CompleteQueued = completeQueued;
      ReadyToRender = ready;
    }

    public int Id {
      get; set;
    }

    public Queue<string> TutorialText {
      get; set;
    }

    public bool RenderQueued {
      get; set;
    }

    public bool CompleteQueued {
      get; set;
    }

    public bool ReadyToRender {
      get; set;
    }

    public float BubbleYPosition {
      get; set;
    }
  }
}
