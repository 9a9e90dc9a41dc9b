/*
 * Shows a step-by-step help overlay. Each tap shows the next queued text and, while highlights
 * remain, a clone of the next highlight object placed over the background. Once the texts run out,
 * a tap is passed on to ActionReceiver subscribers instead.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UniRx;

using NGettext;

using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Scenes;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Settings;


namespace TelsaFen.MeldaVel.Client.Scenes.Help {

  public class HelpLayerBehaviour : MonoBehaviour {
    [SerializeField]
    private Image backgourndImage;

    [SerializeField]
    private Text helpText;

    [SerializeField]
    private Text noticeText;

    [SerializeField]
    private GameObject currentHighlightObject;

    private Queue<string> scenarioQueue;
    private Queue<GameObject> highlightQueue;

    private readonly ISubject<Unit> onActionReceiver = new Subject<Unit>();

    private void Start() {
      var catalog = Messages.UnsafeInstance().Catalog;
      noticeText.text = catalog.GetString("Tap To Proceed");
    }

    public void Render(string text, GameObject hightlight = null) {
      scenarioQueue = new Queue<string>(new[] { text });
      // With no highlight argument, highlightQueue keeps whatever an earlier Render left in it.
      if (null != hightlight) {
        highlightQueue = new Queue<GameObject>(new[] {hightlight});
      }

      TryRenderQueue();
    }

    public void Render(Queue<string> scenario,
        Queue<GameObject> highlight = null) {
      // Copies the caller's queue, so dequeuing here leaves the caller's queue intact.
      scenarioQueue = new Queue<string>(scenario);
      if (null != highlight) {
        highlightQueue = new Queue<GameObject>(highlight);
      }

      TryRenderQueue();
    }

    public void OnInnerActionButtonClick() {
      // TryRenderQueue returns true while texts remain, so only a tap after the last text reaches
      // subscribers.
      if (!TryRenderQueue()) {
        onActionReceiver.OnNext(Unit.Default);
      }
    }

    public IObservable<Unit> ActionReceiver {
      get { return onActionReceiver; }
    }

    private bool TryRenderQueue() {
      if (!scenarioQueue.IsNullOrEmpty()) {
        var nextText = scenarioQueue.Dequeue();
        helpText.text = nextText;

        // Texts and highlights pair by position: the nth text shows with the nth highlight. Texts
        // past the end of highlightQueue leave the last clone on screen.
        if (!highlightQueue.IsNullOrEmpty()) {
          var nextHighlight = highlightQueue.Dequeue();
          Highlight(nextHighlight);
        }

        return true;
      }

      return false;
    }

    private void Highlight(GameObject obj) {
      var currentPosition = obj.transform.position;
      var parent = backgourndImage.transform;

      if (null != currentHighlightObject) {
        // Remove prev. highlighted button.
        Destroy(currentHighlightObject);
      }

      // The clone is parented to the background image at the source object's world position, so it
      // appears inside the overlay where the original sits.
      currentHighlightObject = Instantiate(obj, currentPosition,
          Quaternion.identity, parent);
      if (null != currentHighlightObject) {
        var button = currentHighlightObject.GetComponent<Button>();
        if (null != button) {
          // Instantiate copies the original button's listeners. Replacing the event drops them, so
          // tapping the clone only advances the help.
          button.onClick = new Button.ButtonClickedEvent();
          button.onClick.AddListener(OnInnerActionButtonClick);
        }
      }
    }
  } // class HelpLayerBehaviour
}
