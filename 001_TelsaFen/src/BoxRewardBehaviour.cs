/*
 * Shows a purchased chest and reveals its rewards one tap at a time. OnEnable reads the purchase
 * entity and the next scene type from Args, renders the screen, and loads the chest prefab for the
 * box rank asynchronously. Render turns the box contents into a queue of reward items. Each tap on
 * the chest dequeues one item onto the card; the tap after the last item closes the screen and
 * loads the next scene. AnimateOpen calls box.Render after 0.8 seconds, so it depends on RenderBox
 * having assigned box within that delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Purchases;
using TelsaFen.MeldaVel.Client.Scenes.Purchases.Views;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Purchases;
using NGettext;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Messages = TelsaFen.MeldaVel.Client.Util.Messages;
using Object = UnityEngine.Object;

public class BoxRewardBehaviour : BaseBehaviour
{
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private GameObject rewardHolder;
    [SerializeField] 
    private GameObject card;
    [SerializeField]
    private GameObject tapClipPrefab;
    [SerializeField]
    private GameObject firstOpenClipPrefab;
    [SerializeField]
    private RewardInfoViewBehaviour rewardInfoViewBehaviour;
    [SerializeField]
    private Text noticeText;

    /// <summary>
    /// Emits once, on the tap that finds the reward queue empty, just before the screen is torn
    /// down.
    /// </summary>
    private readonly ISubject<Unit> onCloseSubject = new Subject<Unit>();

    private FlipBoxViewBehaviour box;
    /// <summary>
    /// Set by Render and read later by AnimateOpen when the box is drawn.
    /// </summary>
    private bool renderAr;
    
    /// <summary>
    /// Filled by MapContents and drained by OnChestClick, one item per tap.
    /// </summary>
    private Queue<ContentItem> contentQueue = new Queue<ContentItem>();

    /// <summary>
    /// Args key under which the caller passes the PurchaseEntity for this screen.
    /// </summary>
    public const string PurchaceEntityKey = "__mf_purchaceEntity";
    private System.Type nextSceneType;
    
    void OnEnable()
    {
        nextSceneType = Args.GetObject<System.Type>("__mf_next_scene");
        var entity = Args.GetObject<PurchaseEntity>(PurchaceEntityKey);
        Render(entity);
        // When entity is null the chest prefab for rank 1 is requested.
        Boxes.FetchChestPrefabForRankId(entity?.BoxRankId ?? 1).Subscribe(RenderBox);
    }

    void RenderBox(FlipBoxViewBehaviour boxPrefab)
    {
        // Unity's implicit bool check is false for a null or destroyed prefab, and in that case
        // the pending screen is left visible.
        if (boxPrefab)
        {
            box = Object.Instantiate(boxPrefab);
            box.SetTransform(rewardHolder.transform);

            HudStateController.HidePendingScreen();
        }
    }

    /// <summary>
    /// OnEnable calls this with the defaults, so purchased is true and arMode is false.
    /// </summary>
    private void Render(PurchaseEntity entity, bool purchased = true, bool arMode = false)
    {
        if (null != noticeText)
        {
            ICatalog catalog = Messages.UnsafeInstance().Catalog;
            noticeText.text = catalog.GetString("Tap the chest to get rewards");
        }
        renderAr = arMode;
        root.SetActive(true);
        // The coroutine runs up to its first yield at once, then draws the box 0.8 seconds later.
        StartCoroutine(AnimateOpen());

        contentQueue = MapContents(entity, purchased);
    }
    
    private IEnumerator AnimateOpen()
    {
        var preSound = Object.Instantiate(firstOpenClipPrefab, Camera.main.transform.position, Quaternion.identity);
        // The instantiated sound object is destroyed after 3 seconds so it does not pile up in the
        // scene.
        Object.Destroy(preSound, 3f);
        
        yield return new WaitForSeconds(.8f);
        
        box.Render(renderAr);

        var postSound = Object.Instantiate(tapClipPrefab, Camera.main.transform.position, Quaternion.identity);
        Object.Destroy(postSound, 3f);
    }
    
    public void OnChestClick()
    {
        AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
        // An empty queue means every reward has been shown, or none existed, so this tap closes
        // the screen.
        if (contentQueue.IsNullOrEmpty())
        {
            onCloseSubject.OnNext(Unit.Default);
            
            card.SetActive(false);
            rewardInfoViewBehaviour.Hide();
            
            if (null != box)
                box.Destroy();
            
            HudStateController.LoadScene(nextSceneType);
            return;
        }
        
        var content = contentQueue.Dequeue();
        // Every case other than the two resource types renders the item as an ability card.
        switch (content.RenderType)
        {
            case ContentItemRenderType.Resource1:
                FlipCardViewBehaviour.ApplyResource1(this.card, content.Count, rewardInfoViewBehaviour);
                break;
            case ContentItemRenderType.Resource2:
                FlipCardViewBehaviour.ApplyResource2(this.card, content.Count, this.rewardInfoViewBehaviour);
                break;
            default:
                FlipCardViewBehaviour.ApplyAbility(this.card, content.Ability, content.Count, rewardInfoViewBehaviour);
                break;
        }

        box.Animator.SetTrigger("Tap");
        
        // Deactivating and then reactivating the card makes its components re-run their disable
        // and enable logic for each new reward.
        card.SetActive(false);
        card.SetActive(true);

        var clickSound = Object.Instantiate(tapClipPrefab, Camera.main.transform.position, Quaternion.identity);
        Object.Destroy(clickSound, 3f);
    }

    /// <summary>
    /// Items are queued in a fixed order: Resource1, Resource2, then each ability in collection
    /// order. Zero amounts are skipped, and null contents give an empty queue, so the first tap
    /// closes. Example: Resource1 = 50, Resource2 = 0 and two abilities give three items, so four
    /// taps are needed in total.
    /// </summary>
    private Queue<ContentItem> MapContents(PurchaseEntity purchase, bool purchased)
    {
        var collection = new Queue<ContentItem>();
        PurchaseBoxContentsEntity content = purchase.BoxContents;
        if (null == content)
        {
            return collection;
        }

        if (0 != content.Resource1)
        {
            collection.Enqueue(new ContentItem(ContentItemRenderType.Resource1, null, content.Resource1));
        }

        if (0 != content.Resource2)
        {
            collection.Enqueue(new ContentItem(ContentItemRenderType.Resource2, null, content.Resource2));
        }

        if (null != content.Abilities)
        {
            foreach (BoxAbilityEntity entity in content.Abilities)
            {
                collection.Enqueue(new ContentItem(ContentItemRenderType.Ability, entity.Ability, entity.Count));
            }
        }

        return collection;
    }

    private enum ContentItemRenderType
    {
        Resource1,
        Resource2,
        Ability
    }

    /// <summary>
    /// Immutable reward entry. Ability is null for the two resource types.
    /// </summary>
    private class ContentItem
    {
        public ContentItem(ContentItemRenderType renderType, AbilityEntity ability, int count)
        {
            RenderType = renderType;
            Ability = ability;
            Count = count;
        }

        public ContentItemRenderType RenderType { get; private set; }
        public AbilityEntity Ability { get; private set; }
        public int Count { get; private set; }
    }
}
