/*
 * Declares a tutorial step's id, its queue of text lines, its render and completion flags, and its
 * bubble height.
 */
using System.Collections.Generic;

namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial
{
  public interface ITutorialStep
  {
    int Id { get; set; }

    Queue<string> TutorialText { get; set; }

    bool RenderQueued { get; set; }

    bool CompleteQueued { get; set; }

    float BubbleYPosition { get; set; }
  }
}
