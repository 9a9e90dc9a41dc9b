/*
 * Drives a panel that shows either a player marker, with message and battle buttons, or a marker's
 * claimer, with a notice and a close button. Render and RenderClaimer each switch one group of UI
 * objects on and the other group off, so the last of the two calls decides which layout is
 * visible. Button clicks are forwarded through three subjects, each emitting the behaviour itself,
 * so subscribers can read CurrentMarker and IsAr from the sender. The AR toggle starts from the
 * stored setting on Render and writes back to it on every change.
 */
using System;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Markers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
/// Player UI 컨트롤을 담당한다.
public class PlayerMarkerBehaviour : MonoBehaviour
{
    /// <summary>
    /// Set only by Render. RenderClaimer leaves it holding whatever marker was rendered before, or
    /// null if Render never ran.
    /// </summary>
    public PlayerMarkerEntity CurrentMarker { get; private set; }

    private readonly ISubject<PlayerMarkerBehaviour> onMessageSubject =
        new Subject<PlayerMarkerBehaviour>();

    public IObservable<PlayerMarkerBehaviour> MessageReceiver
    {
        get { return onMessageSubject; }
    }

    private readonly ISubject<PlayerMarkerBehaviour> onBattleSubject =
        new Subject<PlayerMarkerBehaviour>();

    public IObservable<PlayerMarkerBehaviour> BattleReceiver
    {
        get { return onBattleSubject; }
    }

    private readonly ISubject<PlayerMarkerBehaviour> onCancelSubject =
        new Subject<PlayerMarkerBehaviour>();

    public IObservable<PlayerMarkerBehaviour> CancelReceiver
    {
        get { return onCancelSubject; }
    }

    [SerializeField]
    private AvatarController avatar;

    [SerializeField]
    private Text noticeText;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text claimNoticeText;

    [SerializeField]
    private Button messageButton;

    [SerializeField]
    private Button battleButton;

    [SerializeField]
    private Button explicitCloseButton;

    [SerializeField]
    private Toggle isArToggle;

    /// <summary>
    /// Each time the component is disabled, the avatar is loaded with the id "not-found" and
    /// creature 0 in place of the last rendered id.
    /// </summary>
    private void OnDisable()
    {
        avatar.Load("not-found", 0);
    }

    /// <summary>
    /// creatureId defaults to 0, the same value OnDisable passes to the avatar.
    /// </summary>
    public void Render(PlayerMarkerEntity entity, int creatureId = 0)
    {
        CurrentMarker = entity;

        avatar.Load(entity.PlayerId, creatureId);

        var settings = StorageImpl.Instance;

        var catalog = Messages.UnsafeInstance().Catalog;

        isArToggle.isOn = settings.ArBattleOn;
        
        noticeText.text = entity.PlayerId;
        titleText.text = catalog.GetString("Villain");

        GameObjects.SetText(messageButton, catalog.GetString("Message"));
        GameObjects.SetText(battleButton, catalog.GetString("Battle"));

        GameObjects.Active(battleButton.gameObject, messageButton.gameObject, noticeText.gameObject,
                           titleText.gameObject);

        GameObjects.NotActive(claimNoticeText.gameObject, explicitCloseButton.gameObject);
    }

    /// <summary>
    /// Uses the claimer's CharacterType as the creature id for the avatar. After this call the
    /// claimer notice and the close button are the only controls shown.
    /// </summary>
    public void RenderClaimer(MarkerClaimerEntity claimerEntity)
    {
        Debug.Log("RenderClaimer::" + claimerEntity);
        avatar.Load(claimerEntity.PlayerId, claimerEntity.CharacterType);

        var catalog = Messages.UnsafeInstance().Catalog;

        GameObjects.SetText(explicitCloseButton, catalog.GetString("Close"));
        claimNoticeText.text = catalog.GetString("This Arosaur is hunting for treasure, while his master takes a nap.");

        GameObjects.NotActive(battleButton.gameObject, messageButton.gameObject, noticeText.gameObject,
                              titleText.gameObject);

        GameObjects.Active(claimNoticeText.gameObject, explicitCloseButton.gameObject);
    }

    public bool IsAr
    {
        get { return isArToggle.isOn; }
    }

    /// <summary>
    /// Copies the toggle state into the stored settings, so the next Render starts the toggle from
    /// this value.
    /// </summary>
    public void OnToggleChange()
    {
        var settings = StorageImpl.Instance;

        settings.ArBattleOn = isArToggle.isOn;
    }

    /// <summary>
    /// Each click handler emits this behaviour on its own subject, and subscribers reach
    /// CurrentMarker and IsAr through it.
    /// </summary>
    public void OnInnerMessageClick()
    {
        onMessageSubject.OnNext(this);
    }

    public void OnInnerBattleClick()
    {
        onBattleSubject.OnNext(this);
    }

    public void OnInnerCancelClick()
    {
        onCancelSubject.OnNext(this);
    }
}
