/*
 * Drives a message panel in three modes: composing to a player marker, viewing a received message,
 * and replying to one. Each Render call switches between the read-only text and the input field,
 * loads the avatar, and sets localized labels and button captions. Apply and Cancel clicks publish
 * the panel itself. Subscribers such as InboxBehaviour then read CurrentMessage, ContentText or
 * OpponentMarker from it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UniRx;

using NGettext;

using TelsaFen.MeldaVel.Client.Util;

using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Markers;


namespace TelsaFen.MeldaVel.Client.Scenes.Inbox {
  public class MessageLayerBehaviour : MonoBehaviour {

    [SerializeField]
    private AvatarController avatar;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text subtitleText;

    [SerializeField]
    private Text contentText;

    [SerializeField]
    private InputField inputContentText;

    [SerializeField]
    private Text inputTipText;

    [SerializeField]
    private Button applyButton;

    [SerializeField]
    private Button cancelButton;

    private readonly ISubject<MessageLayerBehaviour> onApplySubject =
        new Subject<MessageLayerBehaviour>();

    private readonly ISubject<MessageLayerBehaviour> onCancelSuject =
        new Subject<MessageLayerBehaviour>();

    public void RenderCompose(PlayerMarkerEntity opponent) {
      // Sets only OpponentMarker; CurrentMessage keeps its value from any earlier view or reply.
      OpponentMarker = opponent;

      contentText.gameObject.NotActive();
      inputContentText.gameObject.Active();

      avatar.Load(opponent.PlayerId, AvatarSettings.NotSet);

      var catalog = Messages.UnsafeInstance().Catalog;

      titleText.text = catalog.GetString("Private message to:");
      subtitleText.text = opponent.PlayerId;
      // Clears leftover input, then focuses the field for typing.
      inputContentText.text = string.Empty;
      inputTipText.text = catalog.GetString("Your message here...");
      inputContentText.ActivateInputField();
      inputContentText.Select();

      applyButton.SetText(catalog.GetString("Send"));
      cancelButton.SetText(catalog.GetString("Cancel"));
    }

    public void RenderView(PlayerMessageEntity entity) {
      CurrentMessage = entity;

      avatar.Load(entity.SenderPlayerId, AvatarSettings.NotSet);

      contentText.gameObject.Active();
      inputContentText.gameObject.NotActive();

      var catalog = Messages.UnsafeInstance().Catalog;

      // Falls back to the translated "Unknown" for a null or empty title.
      var title = string.IsNullOrEmpty(entity.Title) ?
          catalog.GetString("Unknown") : entity.Title;
      titleText.text = title;
      subtitleText.text = entity.SenderPlayerId;
      contentText.text = entity.Message;
      // Clearing the hidden input makes ContentNotEmpty false, so Ok in view mode makes
      // InboxBehaviour close the layer without sending.
      inputContentText.text = string.Empty;

      applyButton.SetText(catalog.GetString("Ok"));
      cancelButton.SetText(catalog.GetString("Cancel"));
    }

    public void RenderReply(PlayerMessageEntity entity) {
      CurrentMessage = entity;

      contentText.gameObject.NotActive();
      inputContentText.gameObject.Active();

      avatar.Load(entity.SenderPlayerId, AvatarSettings.NotSet);

      var catalog = Messages.UnsafeInstance().Catalog;

      titleText.text = catalog.GetString("Reply with message to:");
      subtitleText.text = entity.SenderPlayerId;
      inputContentText.text = string.Empty;
      inputTipText.text = catalog.GetString("Your message here...");
      inputContentText.ActivateInputField();
      inputContentText.Select();

      applyButton.SetText(catalog.GetString("Reply"));
      cancelButton.SetText(catalog.GetString("Cancel"));
    }

    public void OnInnerApplyClick() {
      // Copies the input before notifying, so subscribers see the text as it was at the click.
      ContentText = inputContentText.text;
      onApplySubject.OnNext(this);
    }

    public void OnInnerCancelClick() {
      onCancelSuject.OnNext(this);
    }

    public PlayerMarkerEntity OpponentMarker { get; private set; }

    public PlayerMessageEntity CurrentMessage { get; private set; }
    public string ContentText { get; private set; }

    public bool ContentNotEmpty {
      // Reads the live input field, not the ContentText copy taken at the last apply.
      get { return !string.IsNullOrEmpty(inputContentText.text); }
    }

    public IObservable<MessageLayerBehaviour> ApplyReceiver {
      get { return onApplySubject; }
    }

    public IObservable<MessageLayerBehaviour> CancelReceiver {
      get { return onCancelSuject; }
    }
  } // class MessageLayerBehaviour
}
