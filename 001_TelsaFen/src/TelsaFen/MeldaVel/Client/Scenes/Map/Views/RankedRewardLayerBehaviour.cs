/*
 * Drives a Unity panel that shows either a reward chest or a gold purchase offer, and turns button
 * clicks into events on subjects that other code subscribes to. RenderBox stores the player, box,
 * marker and claim flag, fills the title and description text, then picks one layout: purchase,
 * current claimer, out of range while on claim, out of range otherwise, or in range.
 * RenderResource1Purchase shows the gold offer instead and clears the stored box, so a purchase
 * click takes the gold path. While a claim is running, a one-second timer counts the remaining
 * time down. At zero it sets isClaimReady and switches to the ready layout, and the open and claim
 * click handlers read that flag to choose which subject to fire. The timer subscription is
 * disposed when the component is disabled or a new progress layout starts.
 */
using System;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Markers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;

namespace TelsaFen.MeldaVel.Client.Scenes.Map.Views
{
  public class RankedRewardLayerBehaviour : MonoBehaviour
  {
    /// <summary>
    /// Seconds passed to CrossFadeAlpha when the fetched chest icon fades in from zero alpha.
    /// </summary>
    private const float FadeInDuration = 1;

    [SerializeField] private Text titleText;
    [SerializeField] private Text noticeText;
    [SerializeField] private Image rewardImage;
    [SerializeField] private Text descTitleText;
    [SerializeField] private Text descNoticeText;

    [SerializeField] private GameObject energyLayout;
    [SerializeField] private Text energyDiffText;

    [SerializeField] private Button openButton;
    [SerializeField] private Button purchaseButton;
    [SerializeField] private Button claimButton;
    [SerializeField] private Text claimButtonValueText;
    [SerializeField] private GameObject claimButtonResource2Layout;
    [SerializeField] private GameObject claimButtonEnergyLayout;
    [SerializeField] private RawImage claimButtonCreatureImage;

    [SerializeField] private Text purchaseButtonTitleText;
    [SerializeField] private Text purchaseAmountText;

    [SerializeField] private Text restrictedNoticeText;

    [SerializeField] private Text claimTimeNoticeText;
    [SerializeField] private Text claimTimeValueText;

    [SerializeField] private GameObject currentClaimerLayout;
    [SerializeField] private RawImage currentClaimerImage;
    [SerializeField] private Text currentClaimNoticeText;
    [SerializeField] private Text currentClaimValueText;

    /// <summary>
    /// Render state kept for the click handlers, which receive no arguments and act on whatever the
    /// last render call stored here.
    /// </summary>
    private PlayerEntity currentPlayer;
    /// <summary>
    /// Set by RenderBox and nulled by RenderResource1Purchase, while currentResouce1 is handled the
    /// other way round, so the purchase click can tell the two offers apart.
    /// </summary>
    private BoxDefEntity currentContents;
    private Resource1Entity currentResouce1;
    private int currentResource1Rank;
    private MarkerEntity currentMarkerEntity;
    /// <summary>
    /// Becomes true when the stored claim has ended, either found at render time or reached by the
    /// countdown; the open and claim clicks both branch on it.
    /// </summary>
    private bool isClaimReady;
    private bool isCurrentClaim;
    /// <summary>
    /// Remaining claim time in milliseconds, lowered by 1000 on each timer tick.
    /// </summary>
    private long currentClaimDurationMillis;
    /// <summary>
    /// Countdown subscription from ScheduleClaimTimerUpdates; it is disposed, not nulled, so it can
    /// be disposed more than once.
    /// </summary>
    private IDisposable claimTimerDisposable;

    /// <summary>
    /// Each click handler pushes into one of these subjects, and the public properties below expose
    /// them only as IObservable, so subscribers can listen but not emit.
    /// </summary>
    private readonly ISubject<Unit> onCloseReceiver = new Subject<Unit>();
    private readonly ISubject<BoxDefEntity> onOpenRewardReceiver = new Subject<BoxDefEntity>();
    private readonly ISubject<BoxDefEntity> onPurchaseRewardReceiver = new Subject<BoxDefEntity>();
    private readonly ISubject<int> onPurchaseResource1Receiver = new Subject<int>();
    private readonly ISubject<MarkerEntity> onClaimReceiver = new Subject<MarkerEntity>();
    private readonly ISubject<MarkerEntity> onOpenClaimReceiver = new Subject<MarkerEntity>();
    private readonly ISubject<MarkerEntity> onInstantClaimReceiver = new Subject<MarkerEntity>();
    private readonly ISubject<InnerMarkerDef> onClaimNoEnergyReceiver = new Subject<InnerMarkerDef>();
    private readonly ISubject<InnerMarkerDef> onClaimNoResource2Receiver = new Subject<InnerMarkerDef>();


    /// <summary>
    /// Pairs the marker with the box definition stored at click time, for the events that report a
    /// missing resource.
    /// </summary>
    public class InnerMarkerDef
    {
      public InnerMarkerDef(MarkerEntity marker, BoxDefEntity boxDef)
      {
        this.marker = marker;
        this.boxDef = boxDef;
      }

      private readonly MarkerEntity marker;

      public MarkerEntity Marker
      {
        get { return marker; }
      }

      private readonly BoxDefEntity boxDef;

      public BoxDefEntity BoxDef
      {
        get { return boxDef; }
      }
    }

    public IObservable<Unit> CloseReceiver
    {
      get { return onCloseReceiver; }
    }

    public IObservable<BoxDefEntity> OpenRewardReceiver
    {
      get { return onOpenRewardReceiver; }
    }

    public IObservable<BoxDefEntity> PurchaseRewardReceiver
    {
      get { return onPurchaseRewardReceiver; }
    }
    
    public IObservable<int> PurchaseResource1Receiver
    {
      get { return onPurchaseResource1Receiver; }
    }

    public IObservable<MarkerEntity> ClaimReceiver
    {
      get { return onClaimReceiver; }
    }

    public IObservable<MarkerEntity> OpenClaimReceiver
    {
      get { return onOpenClaimReceiver; }
    }

    public IObservable<MarkerEntity> InstantClaimReceiver
    {
      get { return onInstantClaimReceiver; }
    }

    public IObservable<InnerMarkerDef> ClaimNoEnergyReceiver
    {
      get { return onClaimNoEnergyReceiver; }
    }

    public IObservable<InnerMarkerDef> ClaimNoResource2Receiver
    {
      get { return onClaimNoResource2Receiver; }
    }

    /// <summary>
    /// Sets the labels that never change once, from the localization catalog.
    /// </summary>
    [UsedImplicitly]
    private void Start()
    {
      var messages = Messages.UnsafeInstance();
      var catalog = messages.Catalog;

      purchaseButtonTitleText.text = catalog.GetString("Purchase");
      restrictedNoticeText.text = catalog.GetString("You are to far away");

      claimTimeNoticeText.text = catalog.GetString("Time to find chest").ToUpper();
      currentClaimNoticeText.text = catalog.GetString("Time left").ToUpper();
    }

    /// <summary>
    /// Stops the countdown so its callback does not keep editing text or switching layouts while
    /// the panel is hidden.
    /// </summary>
    [UsedImplicitly]
    private void OnDisable()
    {
      if (claimTimerDisposable != null)
      {
        claimTimerDisposable.Dispose();
      }
    }

    /// <summary>
    /// Main entry for chest markers; the marker must be non-null unless isPurchase is true, because
    /// its CurrentClaimer is read on every other path.
    /// </summary>
    public void RenderBox(
      PlayerEntity player,
      BoxDefEntity contents,
      bool isPurchase,
      bool isOutOfRange,
      bool isCurrentCreatureOnClaim,
      MarkerEntity marker)
    {
      currentPlayer = player;
      currentContents = contents;
      currentResouce1 = null;
      currentResource1Rank = 0;
      currentMarkerEntity = marker;
      isCurrentClaim = isCurrentCreatureOnClaim;

      // Hides the icon until the asynchronous fetch delivers the new sprite, so the previous
      // chest's image does not show at full alpha in the meantime.
      rewardImage.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
      
      Client.Models.Boxes.FetchBoxIconForRank(contents.BoxRankId).Subscribe((Sprite s) =>
      {
        rewardImage.sprite = s;
        rewardImage.CrossFadeAlpha(1, FadeInDuration, true);
      });

      var messages = Messages.UnsafeInstance();
      var catalog = messages.Catalog;

      // The gold range and ability counts fill the description text; for example abilities Min 2
      // and Max 2 use the single-count text with 2, while Min 1 and Max 3 give the range text with
      // 1-3.
      var valueRange = contents.Resource1Value;
      var abilitiyRange = Client.Models.Boxes.CountAbilitiesRange(contents);
      var r2R3AbilitiyRange = Client.Models.Boxes.CountR2R3AbilitiesRange(contents);

      titleText.text = Client.Models.Boxes.TitleForRankId(contents.BoxRankId, catalog);
      noticeText.text = catalog.GetString("Reward Chest");
      descTitleText.text = catalog.GetString("Collection Rank") + " " + player.CollectionRank.Current.RankId;

      var middleDescription = "";
      var r2R3AbilitiesDescription = "";

      if (abilitiyRange.Min == abilitiyRange.Max)
      {
        var description = catalog.GetString("Contains {0}-{1} of gold and {2} abilitiy(es).");
        middleDescription = string.Format(description,
          valueRange.Min,
          valueRange.Max,
          abilitiyRange.Max);
      }
      else
      {
        var description = catalog.GetString("Contains {0}-{1} of gold and {2}-{3} abilities.");
        middleDescription = string.Format(description,
          valueRange.Min,
          valueRange.Max,
          abilitiyRange.Min,
          abilitiyRange.Max);
      }

      // The rare line appears only when the minimum of the rare-or-better range is nonzero, and it
      // shows that range's maximum; for Min 0 the string stays empty and the description ends with
      // a space.
      if (r2R3AbilitiyRange.Min != 0)
      {
        var description = catalog.GetString("{0} will be rare or better.");
        r2R3AbilitiesDescription = string.Format(description, r2R3AbilitiyRange.Max);
      }

      descNoticeText.text = middleDescription + " " + r2R3AbilitiesDescription;
      
      // Shows the last selected creature type by default; the ready and progress layouts later
      // replace this texture with the claimer's creature.
      int creatureId = StorageImpl.Instance.LastSelectedCreatureTypeId;
      var creatureFetch = Client.Models.Creatures.FetchCreatureTextureForTypeId(creatureId);
      creatureFetch.Subscribe((Texture2D tex2d) =>
      {
        claimButtonCreatureImage.texture = tex2d;
      });
      
      // Branch order sets priority: a purchase beats an existing claimer, a claimer beats the
      // range checks, and the out-of-range case splits on whether the current creature is on a
      // claim.
      if (isPurchase)
      {
        RenderBoxPurchase(player, contents);
      }
      else if (marker.CurrentClaimer != null)
      {
        RenderBoxWithCurrentClaimer(player, marker);
      }
      else if (isOutOfRange && isCurrentCreatureOnClaim)
      {
        RenderBoxWithCurrentCreatureOnClaimOutOfRange(contents);
      }
      else if (isOutOfRange)
      {
        RenderBoxWithCurrentCreatureNotOnClaimOutOfRange(contents, marker);
      }
      else
      {
        RenderBoxSimpleInRange(contents);
      }
    }
    
    /// <summary>
    /// Gold purchase layout; it leaves currentMarkerEntity and the icon alpha as the previous
    /// render left them.
    /// </summary>
    public void RenderResource1Purchase(
      PlayerEntity player,
      Resource1Entity entity,
      int resouce1Rank)
    {
      currentPlayer = player;
      currentResouce1 = entity;
      currentResource1Rank = resouce1Rank;
      currentContents = null;

      Client.Models.Boxes.FetchResource1PurchaseIconForRank(resouce1Rank).Subscribe((Sprite s) =>
      {
        rewardImage.sprite = s;
      });

      var messages = Messages.UnsafeInstance();
      var catalog = messages.Catalog;

      titleText.text = Boxes.Resource1AmountOfRank(entity, resouce1Rank).ToString();
      noticeText.text = catalog.GetString("Gold Resources");
      descTitleText.text = catalog.GetString("Collection Rank") + " " + player.CollectionRank.Current.RankId;
      descNoticeText.text = catalog.GetString("Amount of gold received from purchases increases for higher collection ranks.");

      purchaseAmountText.text = Boxes.Resource1CostOfRank(entity, resouce1Rank).ToString();
      // The cost is drawn red when unaffordable; for a cost of 50 and Resource2 of 40 the text
      // turns red.
      purchaseAmountText.color = player.Resource2 >= Boxes.Resource1CostOfRank(entity, resouce1Rank)
        ? Color.white
        : Color.red;

      // Hides every open, claim and timer element, so the purchase button is the only action left.
      GameObjects.NotActive(energyDiffText.gameObject,
        openButton.gameObject,
        energyLayout,
        claimButton.gameObject,
        restrictedNoticeText.gameObject,
        claimTimeNoticeText.gameObject,
        claimTimeValueText.gameObject,
        claimButtonCreatureImage.gameObject,
        currentClaimerLayout);

      GameObjects.Active(purchaseButton.gameObject);
    }

    /// <summary>
    /// Shows the remaining time at once, then updates it every second; for 3,725,000 ms the text
    /// reads 01h:02m:05s and the next tick reads 01h:02m:04s.
    /// </summary>
    private void ScheduleClaimTimerUpdates(long durationMillis)
    {
      var messages = Messages.UnsafeInstance();
      var gt = messages.Catalog;

      var timeFmt = gt.GetString("{0:D2}h:{1:D2}m:{2:D2}s");

      currentClaimDurationMillis = durationMillis;
      var t1 = TimeSpan.FromMilliseconds(currentClaimDurationMillis);
      var remainingTime = string.Format(timeFmt, t1.Hours, t1.Minutes, t1.Seconds);
      // A duration of zero or less shows "Ready" at once, but the interval still starts, and its
      // first tick drives the value below zero and switches to the ready layout one second later.
      currentClaimValueText.text = currentClaimDurationMillis > 0 ? remainingTime : gt.GetString("Ready");

      // ObserveOnMainThread delivers each tick on Unity's main thread, where UI components may be
      // changed.
      claimTimerDisposable = Observable.Interval(TimeSpan.FromSeconds(1)).ObserveOnMainThread().Subscribe(e =>
      {
        currentClaimDurationMillis -= 1000;

        var t2 = TimeSpan.FromMilliseconds(currentClaimDurationMillis);
        var remainingTime2 = string.Format(timeFmt, t2.Hours, t2.Minutes, t2.Seconds);

        currentClaimValueText.text = currentClaimDurationMillis > 0 ? remainingTime2 : gt.GetString("Ready");

        if (currentClaimDurationMillis <= 0)
        {
          isClaimReady = true;
          // Disposing from inside the callback stops further ticks; the field is already assigned
          // by then, because the first tick arrives a second after Subscribe returns.
          if (claimTimerDisposable != null)
          {
            claimTimerDisposable.Dispose();
          }
          RenderBoxWithCurrentClaimerReady(currentMarkerEntity);
        }
      });
    }

    /// <summary>
    /// Chest purchase shows the same single purchase button as the gold offer, priced with the
    /// box's Resouce2Cost and drawn red when the player has less.
    /// </summary>
    private void RenderBoxPurchase(PlayerEntity player, BoxDefEntity contents)
    {
      GameObjects.NotActive(energyDiffText.gameObject,
        openButton.gameObject,
        energyLayout,
        claimButton.gameObject,
        restrictedNoticeText.gameObject,
        claimTimeNoticeText.gameObject,
        claimTimeValueText.gameObject,
        claimButtonCreatureImage.gameObject,
        currentClaimerLayout);

      GameObjects.Active(purchaseButton.gameObject);

      purchaseAmountText.text = contents.Resouce2Cost.ToString();
      purchaseAmountText.color = player.Resource2 >= contents.Resouce2Cost ? Color.white : Color.red;
    }

    /// <summary>
    /// Acts only when the claimer is this player and the creature last selected in storage;
    /// otherwise it leaves every element as it was. EndsAt minus the current Unix time is the
    /// remaining time, which ScheduleClaimTimerUpdates reads as milliseconds.
    /// </summary>
    private void RenderBoxWithCurrentClaimer(PlayerEntity player, MarkerEntity marker)
    {
      var currentClaimer = marker.CurrentClaimer;
      var storage = StorageImpl.Instance;
      var selectedCreatureId = storage.LastSelectedCreatureId;

      if (currentClaimer.PlayerIndexId == player.Id && currentClaimer.CreatureIndexId == selectedCreatureId)
      {
        var currentTime = RichTime.UnixTime();
        var timeDuration = currentClaimer.EndsAt - currentTime;

        isClaimReady = timeDuration <= 0;

        if (isClaimReady) RenderBoxWithCurrentClaimerReady(marker);
        else RenderBoxWithCurrentClaimerProgress(player, marker);
      }
    }

    /// <summary>
    /// Ready layout, reached from a render call or from the countdown with currentMarkerEntity. An
    /// enabled Open button combined with isClaimReady makes the open click fire OpenClaimReceiver.
    /// </summary>
    private void RenderBoxWithCurrentClaimerReady(MarkerEntity marker)
    {
      GameObjects.NotActive(energyLayout,
        restrictedNoticeText.gameObject,
        claimTimeNoticeText.gameObject,
        claimTimeValueText.gameObject,
        claimButton.gameObject,
        purchaseButton.gameObject,
        currentClaimerLayout);

      GameObjects.Active(openButton.gameObject,
        claimButtonCreatureImage.gameObject);

      var messages = Messages.UnsafeInstance();
      var catalog = messages.Catalog;

      int creatureId = marker.CurrentClaimer.CharacterType;
      var creatureFetch = Client.Models.Creatures.FetchCreatureTextureForTypeId(creatureId);
      creatureFetch.Subscribe((Texture2D tex2d) =>
      {
        claimButtonCreatureImage.texture = tex2d as Texture;
        currentClaimerImage.texture = tex2d as Texture;
      });
      
      openButton.interactable = true;
      GameObjects.SetText(openButton, catalog.GetString("Open"));
    }

    /// <summary>
    /// Claim in progress: shows the claimer's creature, the countdown and a Speed Up button priced
    /// in the claimer's Resource2.
    /// </summary>
    private void RenderBoxWithCurrentClaimerProgress(PlayerEntity player, MarkerEntity marker)
    {
      GameObjects.NotActive(openButton.gameObject,
        purchaseButton.gameObject,
        energyLayout,
        claimButtonEnergyLayout,
        claimButtonCreatureImage.gameObject,
        restrictedNoticeText.gameObject,
        claimTimeNoticeText.gameObject,
        claimTimeValueText.gameObject);

      GameObjects.Active(claimButton.gameObject,
        claimButtonResource2Layout,
        currentClaimerLayout);

      // Any earlier countdown is disposed before a new one starts, so repeated renders do not
      // stack intervals that each subtract a second.
      if (claimTimerDisposable != null)
      {
        claimTimerDisposable.Dispose();
      }

      var messages = Messages.UnsafeInstance();
      var catalog = messages.Catalog;

      var claimer = marker.CurrentClaimer;
      var currentTime = RichTime.UnixTime();
      var timeDuration = claimer.EndsAt - currentTime;

      int creatureId = marker.CurrentClaimer.CharacterType;
      var creatureFetch = Client.Models.Creatures.FetchCreatureTextureForTypeId(creatureId);
      creatureFetch.Subscribe((Texture2D tex2d) =>
      {
        claimButtonCreatureImage.texture = tex2d;
        currentClaimerImage.texture = tex2d;
      });
      
      ScheduleClaimTimerUpdates(timeDuration);

      claimButton.interactable = true;
      GameObjects.SetText(claimButton, catalog.GetString("Speed Up"));
      claimButtonValueText.text = marker.CurrentClaimer.Resource2.ToString();
      // Red here means the player cannot pay to speed up; the claim click checks the same
      // comparison itself when isCurrentClaim is set.
      claimButtonValueText.color = player.Resource2 >= marker.CurrentClaimer.Resource2 ? Color.white : Color.red;
    }

    /// <summary>
    /// The current creature is already on a claim but out of range, so the Open button and
    /// restricted notice show but the button stays disabled.
    /// </summary>
    private void RenderBoxWithCurrentCreatureOnClaimOutOfRange(BoxDefEntity contents)
    {
      GameObjects.Active(openButton.gameObject,
        restrictedNoticeText.gameObject,
        energyLayout);

      GameObjects.NotActive(claimButtonResource2Layout,
        claimButton.gameObject,
        claimTimeNoticeText.gameObject,
        claimTimeValueText.gameObject,
        claimButtonEnergyLayout,
        currentClaimerLayout,
        claimButtonCreatureImage.gameObject,
        purchaseButton.gameObject);

      var messages = Messages.UnsafeInstance();
      var catalog = messages.Catalog;

      openButton.interactable = false;
      GameObjects.SetText(openButton, catalog.GetString("Open"));

     
      // An EnergyDiff of zero hides the energy row; otherwise it shows as a cost, for example 5
      // becomes "-5".
      if (contents.EnergyDiff == 0)
      {
        GameObjects.NotActive(energyLayout);
      }
      else
      {
        energyDiffText.text = "-" + contents.EnergyDiff;
      }
    }

    /// <summary>
    /// Offers to send the creature on a claim. The duration comes from ClaimsInMunutes, for example
    /// 90 shows 01h:30m, and the energy cost comes from the marker's ranked contents, not from the
    /// contents argument.
    /// </summary>
    private void RenderBoxWithCurrentCreatureNotOnClaimOutOfRange(BoxDefEntity contents, MarkerEntity marker)
    {
      GameObjects.NotActive(openButton.gameObject,
        purchaseButton.gameObject,
        restrictedNoticeText.gameObject,
        energyLayout,
        claimButtonResource2Layout,
        currentClaimerLayout);

      GameObjects.Active(claimButton.gameObject,
        claimButtonCreatureImage.gameObject,
        claimTimeNoticeText.gameObject,
        claimTimeValueText.gameObject,
        claimButtonEnergyLayout);

      var messages = Messages.UnsafeInstance();
      var catalog = messages.Catalog;

      var timeFmt = catalog.GetString("{0:D2}h:{1:D2}m");

      var t1 = TimeSpan.FromMinutes(contents.ClaimsInMunutes);
      var remainingTime = string.Format(timeFmt, t1.Hours, t1.Minutes);

      var claimEnergy = marker.RankedContents.BoxContents.EnergyDiff;
      
      claimTimeValueText.text = remainingTime;
      claimButtonValueText.text = claimEnergy.ToString();
      // This colour is how OnInnerClaimClick later tells whether the player had enough energy: red
      // sends ClaimNoEnergyReceiver instead of ClaimReceiver.
      claimButtonValueText.color = currentPlayer.Energy.CurrentEnergy >= claimEnergy ? Color.white : Color.red;
      claimButton.interactable = true;
      GameObjects.SetText(claimButton, catalog.GetString("Send"));
    }

    /// <summary>
    /// In range with no claim: a "Find" Open button whose click, with isClaimReady false, fires
    /// OpenRewardReceiver with the stored box.
    /// </summary>
    private void RenderBoxSimpleInRange(BoxDefEntity contents )
    {
      GameObjects.NotActive(claimButton.gameObject,
        currentClaimerLayout,
        claimTimeNoticeText.gameObject,
        claimTimeValueText.gameObject,
        restrictedNoticeText.gameObject,
        claimButtonCreatureImage.gameObject);

      GameObjects.Active(energyLayout,
        openButton.gameObject);

      var messages = Messages.UnsafeInstance();
      var catalog = messages.Catalog;

      GameObjects.SetText(openButton, catalog.GetString("Find"));
      openButton.interactable = true;
      if (contents.EnergyDiff == 0)
      {
        GameObjects.NotActive(energyLayout);
      }
      else
      {
        energyDiffText.text = "-" + contents.EnergyDiff;
      }
    }

    
    public void OnInnerCloseClick()
    {
      onCloseReceiver.OnNext(Unit.Default);
    }

    /// <summary>
    /// Logs the claim flag, reports a tutorial analytics step when the current battle id minus one
    /// is between 1 and 4 (other values report nothing), then routes the click.
    /// </summary>
    public void OnInnerOpenRewardClick()
    {

      Debug.Log("OnInnerOpenRewardClick::IsClaimReady::"+isClaimReady);

      var tutorialStep = TutorialScenarios.BattleIdCurrent;
      switch (tutorialStep-1) {
        case 1: AnalyticsWrapper.TrackV2TutorialStep(11,  0, "", 0,0); break;
        case 2: AnalyticsWrapper.TrackV2TutorialStep(26,  0, "", 0,0); break;
        case 3: AnalyticsWrapper.TrackV2TutorialStep(39,  0, "",0,0); break;
        case 4: AnalyticsWrapper.TrackV2TutorialStep(57,  0, "",0,0); break;
      }
 
      // A finished claim opens through the marker; otherwise the stored box definition is sent.
      if (isClaimReady)
      {
        onOpenClaimReceiver.OnNext(currentMarkerEntity);
      }
      else  
      {
        onOpenRewardReceiver.OnNext(currentContents);
      }
    }

    /// <summary>
    /// Checks affordability again at click time and does nothing when the player cannot pay. The
    /// box offer is checked first, and each render call nulls the other offer's field, so only one
    /// path can run.
    /// </summary>
    public void OnInnerPurchaseRewardClick()
    {
      if (currentContents != null)
      {
        if (currentPlayer.Resource2 >= currentContents.Resouce2Cost)
        {
          onPurchaseRewardReceiver.OnNext(currentContents);
        }
      }
      else if (currentResouce1 != null)
      {
        if (currentPlayer.Resource2 >= Boxes.Resource1CostOfRank(currentResouce1, currentResource1Rank))
        {
          var resource1Amount = Boxes.Resource1AmountOfRank(currentResouce1, currentResource1Rank);
          var resource2Cost = Boxes.Resource1CostOfRank(currentResouce1, currentResource1Rank);
          AnalyticsWrapper.TrackResouce2ExpensePurchaseResource1(resource1Amount, resource2Cost);

          onPurchaseResource1Receiver.OnNext(currentResource1Rank);
        }
      }
    }

    /// <summary>
    /// Priority: an unfinished claim marked as current becomes a paid instant claim, or a
    /// missing-Resource2 event when the player lacks the cost. Otherwise the red value colour set
    /// by the render methods signals missing energy, and anything else starts a normal claim.
    /// </summary>
    public void OnInnerClaimClick()
    {
      if (isCurrentClaim && !isClaimReady)
      {
        if (currentPlayer.Resource2 >= currentMarkerEntity.CurrentClaimer.Resource2)
        {
          onInstantClaimReceiver.OnNext(currentMarkerEntity);
        }
        else
        {
          onClaimNoResource2Receiver.OnNext(new InnerMarkerDef(currentMarkerEntity, currentContents));
        }
      }
      else if (claimButtonValueText.color == Color.red)
      {
        onClaimNoEnergyReceiver.OnNext(new InnerMarkerDef(currentMarkerEntity, currentContents));
      }
      else
      {
        onClaimReceiver.OnNext(currentMarkerEntity);
      }
    }

    /// <summary>
    /// Sets all three buttons together; a later render call may enable the open or claim button
    /// again.
    /// </summary>
    public void IsInterractable(bool isInterractable)
    {
      this.purchaseButton.interactable = isInterractable;
      this.claimButton.interactable = isInterractable;
      this.openButton.interactable = isInterractable;
    }
  }
}
