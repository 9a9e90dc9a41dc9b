/*
 * Runs the player's hand of skill cards in the arena and turns pointer gestures on those cards
 * into casts, combos and reordering. InitPanel deals a card into each slot, either at random or
 * from a repeating tutorial queue. Each card's press, end-drag and hover events feed this
 * component. Update then reads the pointer every frame and decides between the modes kept in
 * dragEnabled, swipeChekEnabled and comboCheckEnabled. UpdateMatchedCards rebuilds matchedLists
 * from slot order and the resource set by UpdatePanel, and both single-card use and combos depend
 * on that map. Results go out through UniRx subjects that outside code subscribes to via the
 * *Reciever properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using UniRx;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Protocol.Battle;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class CardsPanelBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Tutorial counters that only move before the tutorial is complete. Presses count only for
        /// certain skill ids, swipes count when a combo popup is shown, and drags count in
        /// CancelDrag.
        /// </summary>
        public int CountPressForTutorial { get; set; }
        public int CountSwipeForTutorial { get; set; }
        public int CountDragForTutorial { get; set; }
        
        /// <summary>
        /// Within this class it is set true when a card or combo is cast, and false at the start of
        /// OnComboUse.
        /// </summary>
        public bool IsCasting { get; set; }
        
        /// <summary>
        /// Emits the skill id each time a single card passes the resource and cooldown checks in
        /// OnActiveCardUse.
        /// </summary>
        public IObservable<int> OnTryCastReciever
        {
			get{ return onTryUseSkillIdSubject;}
        }

		/// <summary>
		/// Emits the number of cards in a combo that passed the cooldown and resource checks in
		/// OnComboUse.
		/// </summary>
		public IObservable<int> OnTryComboReciever
		{
			get{ return onTryUseComboSubject;}
		}

        /// <summary>
        /// Emits once per card, on every UpdatePanel call, for each card whose CheckResource passes
        /// against the character's current resource.
        /// </summary>
        public IObservable<PointerTargetEntity> OnEnoughResourceReciever
        {
			get{ return onEnoughManaSubject;}
        }

        /// <summary>
        /// Emits the held card's skill id each time a dragged card is hovered over a card, which
        /// moves it into that card's slot position.
        /// </summary>
        public IObservable<int> OnDragSuccedReciever
        {
			get{ return onDragSuccedSubject;}
        }

        /// <summary>
        /// Emits from UpdateMatchedCards for matched cards at a lower slot sibling index than any
        /// already emitted in that pass, so the last emission of a pass is the leftmost matched
        /// card.
        /// </summary>
        public IObservable<PointerTargetEntity> OnHasComboReciever
        {
            get { return onHasComboSubject; }
        }

        /// <summary>
        /// Tutorial hints from CheckTutorialDrag that point at a card which could join a same-id
        /// pair; at most one emission per call.
        /// </summary>
        public IObservable<PointerTargetEntity> OnHasCardForMatchingReciever
        {
            get { return onHasCardForMatching; }
        }

        
        [SerializeField]
        private Transform root;
        [SerializeField]
        private Camera renderCamera;
        
        /// <summary>
        /// Filled once each by InitPanel. Adjacency for matching comes from each card's
        /// SlotTransform sibling index, not from the order of this list.
        /// </summary>
        [SerializeField]
        private List<Transform> cardSlots;
        
        /// <summary>
        /// Cards that have been used are reparented here, and new cards are dealt under
        /// deckTransform.
        /// </summary>
        [SerializeField]
        private Transform usedCardsTransform;
        [SerializeField]
        private Transform deckTransform;
        
        [SerializeField]
        private GameObject dropEffect;

		[SerializeField]
        private DeveloperPanelLayerBehaviour developerLayer;
     
        /// <summary>
        /// Reference dpi for scaling the pixel threshold: at 162 dpi the default of 20 becomes 20 *
        /// 162 / 324 = 10 pixels.
        /// </summary>
        private const float DefaultDpi = 324f;
        private const float DragDelay = 200f;
        /// <summary>
        /// A drag released above this fraction of the screen height casts the card; on a
        /// 1920-pixel-high screen that is 480 pixels from the bottom.
        /// </summary>
        private const float UseFromDragScreenPercentage = 0.25f;
        private const int MinimumComboCount = 2;
        /// <summary>
        /// The combo line is sampled at this many steps plus one, so OnComboUse raycasts 11 points
        /// from t = 0 to t = 1.
        /// </summary>
        private const int ComboCheckRaycastCount = 10;
        /// <summary>
        /// Base threshold, tuned by the Increase/Decrease methods. It only reaches
        /// dragEnablePixelsDelta when that value is recomputed from it.
        /// </summary>
        private float DefaultDragEnablePixelsDelta = 20;
        /// <summary>
        /// Screen-space threshold, in pixels, for swipes and for the hold-still test in
        /// ActionCheck. Start overwrites the initial value.
        /// </summary>
        private float dragEnablePixelsDelta = 80f;
    
        /// <summary>
        /// The cards currently in the hand. Cards leave it when used and are replaced in the same
        /// slot straight away.
        /// </summary>
        private readonly List<ActiveCardBehaviour> activeCardsList = new List<ActiveCardBehaviour>();
        /// <summary>
        /// Skill id mapped to every card of that id that sits next to a same-id card. Rebuilt from
        /// scratch by each UpdateMatchedCards call.
        /// </summary>
        private readonly Dictionary<int, List<ActiveCardBehaviour>> matchedLists = new Dictionary<int, List<ActiveCardBehaviour>>();
        /// <summary>
        /// Cards gathered during one combo gesture, always seeded with the held card by
        /// BeginComboCheck.
        /// </summary>
        private readonly List<ActiveCardBehaviour> currentComboList = new List<ActiveCardBehaviour>();
        
        private readonly List<SkillEntity> currentSkills = new List<SkillEntity>();
        /// <summary>
        /// Indexed by combo size minus one: a 3-card combo costs currentCombos[2].ResourceCost, and
        /// the same list gates highlighting in UpdateMatchedCards.
        /// </summary>
        private readonly List<SkillEntity> currentCombos = new List<SkillEntity>();
        private readonly List<MetaAbility> currentMetaAbilities = new List<MetaAbility>();
        
		/// <summary>
		/// Tutorial deal order. When set, currentTutorialQueue is refilled from it each time the
		/// queue runs empty, so dealing cycles through it.
		/// </summary>
		private List<int> tutorialSkillsStack;
		private Queue<int> currentTutorialQueue;

		/// <summary>
		/// Seeded with every skill id by InitPanel and appended on each use. PutCardToPanel only
		/// checks it for membership.
		/// </summary>
		private readonly List<int> stackSkillsIds = new List<int>();

        /// <summary>
        /// The card the pointer is currently working with. It is set on press or drag start and
        /// cleared when a card is used.
        /// </summary>
        private ActiveCardBehaviour activeCardBehaviour;
        
        /// <summary>
        /// Gesture modes: drag follows the pointer, swipe watches for an up or sideways move, and
        /// combo collects matched cards until release.
        /// </summary>
        private bool dragEnabled = false;
        private bool swipeChekEnabled = false;
        private bool comboCheckEnabled = false;
        
        /// <summary>
        /// Global cooldown shared by all cards. Update fades every card's cooldown overlay from
        /// lastUseTime over currentCooldown seconds.
        /// </summary>
        private bool isCoolDown = false;
        private bool cardSelected = false;
        
        private int currentResource;
        
        private float currentCooldown;
        private float lastUseTime;

        /// <summary>
        /// Screen position at press. Vector3.zero doubles as "no anchor", so Update skips swipe
        /// tests while it is zero.
        /// </summary>
        private Vector3 startMouseposition = Vector3.zero;
        
        /// <summary>
        /// Screen-space ends of a combo gesture. Used for the raycast line in OnComboUse and for
        /// the popup position in RenderCombo.
        /// </summary>
        private Vector3 comboStartTouchPosition;
        private Vector3 comboEndTouchPosition;

        private readonly ISubject<int> onTryUseSkillIdSubject = new Subject<int>();
		private readonly ISubject<int> onTryUseComboSubject = new Subject<int>();
        private readonly ISubject<PointerTargetEntity> onEnoughManaSubject = new Subject<PointerTargetEntity>();
        private readonly ISubject<PointerTargetEntity> onHasComboSubject = new Subject<PointerTargetEntity>();
        private readonly ISubject<int> onDragSuccedSubject = new Subject<int>();
        private readonly ISubject<PointerTargetEntity> onHasCardForMatching = new Subject<PointerTargetEntity>();

        void Start()
        {
            // Scales the base threshold by the device's dpi so a swipe needs roughly the same
            // physical distance on any screen.
            dragEnablePixelsDelta = (DefaultDragEnablePixelsDelta * Screen.dpi) / DefaultDpi;
        }

        void Update()
        {
            // The overlay amount falls from 1 to 0. With a 2 s cooldown and 0.5 s elapsed,
            // deltaTime is 0.25 and every card gets 0.75. Once deltaTime reaches 1 it is clamped,
            // the final 0 is applied and the cooldown ends.
            if (isCoolDown)
            {
                float time = Time.time - lastUseTime;
                float deltaTime = time / currentCooldown;
                
                if(deltaTime>=1)
                {
                    deltaTime = 1;
                    isCoolDown = false;
                }

                float amount = 1 - deltaTime;

                foreach(ActiveCardBehaviour card in activeCardsList)
                {
                 card.SetCooldownAmount(amount);   
                }
            }

			// Recorded on every press, not just combo ones, so a combo line starts where the
			// finger went down.
			if (Input.GetMouseButtonDown (0)) {
				comboStartTouchPosition = Input.mousePosition;
			}

			// Any release with a held card clears the selection and its highlight. This runs
			// before the mode branches below, which may then use or drop the card.
			if (Input.GetMouseButtonUp (0) && null != this.activeCardBehaviour) {
				cardSelected = false;
                this.activeCardBehaviour.RenderSimpleState();
            }
            
            // While dragging, the card tracks the pointer in world space with its own z kept, and
            // releasing ends the drag.
            if(dragEnabled)
            {
                swipeChekEnabled = false;
                startMouseposition = Vector3.zero;

                if(null!=activeCardBehaviour)
                {
                    Vector3 mousePosition = renderCamera.ScreenToWorldPoint(Input.mousePosition);
                    activeCardBehaviour.Root.position = new Vector3(mousePosition.x ,mousePosition.y,activeCardBehaviour.Root.position.z);

                    if(Input.GetMouseButtonUp(0))
                    {
                        OnActiveCardEndDrag(activeCardBehaviour);
                    }
                }
            }
            else if(swipeChekEnabled)
            {
                
                // A release before any threshold is crossed counts as a tap and uses the card. The
                // early return skips the combo check at the end of Update.
                if(Input.GetMouseButtonUp(0) && null!=activeCardBehaviour)
                {
                    swipeChekEnabled = false;
                    comboCheckEnabled = false;
                    startMouseposition = Vector3.zero;
                    
                    StopCoroutine("ActionCheck");
                    activeCardBehaviour.PressIndicatorImage.fillAmount = 0;

                    this.activeCardBehaviour.RenderSimpleState();
                    OnActiveCardUse(activeCardBehaviour, "Swipe");
                    return;
                }
                
                if(Vector3.zero != startMouseposition)
                {
                    // Vertical-dominant move. With a threshold of 20, start (100,100) to (105,125)
                    // gives dx 5 ≤ dy 25 and a rise of 25 > 20, so the card is used. Downward
                    // moves never use it.
                    if(Mathf.Abs(startMouseposition.x-Input.mousePosition.x)<=Mathf.Abs(startMouseposition.y-Input.mousePosition.y))
                    {
                        if(Input.mousePosition.y-startMouseposition.y>dragEnablePixelsDelta)
                        {
                            swipeChekEnabled = false;
                            startMouseposition = Vector3.zero;
                            
                            StopCoroutine("ActionCheck");
                            activeCardBehaviour.PressIndicatorImage.fillAmount = 0;

                            OnActiveCardUse(activeCardBehaviour, "Swipe");
                        }
                    }
                
                    else if(Mathf.Abs(startMouseposition.x - Input.mousePosition.x) > Mathf.Abs(startMouseposition.y - Input.mousePosition.y))
                    {
					    // Horizontal-dominant move past the threshold. Only a card already in its
					    // id's matched group starts combo mode; otherwise it only shows the combo
					    // look, and the release is handled by the plain reset above.
					    if(Mathf.Abs(startMouseposition.x-Input.mousePosition.x)>dragEnablePixelsDelta)
					    {
						    swipeChekEnabled = false;
						    startMouseposition = Vector3.zero;
						    StopCoroutine("ActionCheck");
						    activeCardBehaviour.PressIndicatorImage.fillAmount = 0;

                            if (this.matchedLists.ContainsKey(this.activeCardBehaviour.SpecEntity.Id))
                            {
                                if (this.matchedLists[this.activeCardBehaviour.SpecEntity.Id].Contains(this.activeCardBehaviour))
                                {
                                    BeginComboCheck();
                                }
                                else
                                {
                                    this.activeCardBehaviour.RenderComboState();
                                }
                            }
                            else
                            {
                                this.activeCardBehaviour.RenderComboState();
                            }
						}
					}
                }
               
            }
			// In combo mode, lifting the pointer resolves the combo from the path swept since the
			// press.
			if (comboCheckEnabled && Input.GetMouseButtonUp (0)) {
				OnComboUse ();
			} 
            

        }

        /// <summary>
        /// These tuning methods change only the base value. dragEnablePixelsDelta keeps its old
        /// value until it is recomputed, as Start and RenderDevPanel do.
        /// </summary>
        public void IncreasePixelsDelta() 
        {
            DefaultDragEnablePixelsDelta++;
        }       

        public void DecreasePixelsDelta() 
        {
            DefaultDragEnablePixelsDelta--;
        }

        public void IncreasePixelsDeltaFive() 
        {
            DefaultDragEnablePixelsDelta+=5;           
        }

        public void DecreasePixelsDeltaFive() 
        {
            DefaultDragEnablePixelsDelta-=5;
        }

        [System.Obsolete("Remove this shit, this is useless.")]
        private void RenderDevPanel()
        {
            // Applies the current base value with dpi scaling and shows both numbers on the
            // developer layer.
            dragEnablePixelsDelta = (DefaultDragEnablePixelsDelta * Screen.dpi) / DefaultDpi;
            
			developerLayer.Render(DefaultDragEnablePixelsDelta.ToString(), dragEnablePixelsDelta.ToString());
        }
        
        /// <summary>
        /// Resets the hand for a battle. It copies the spec lists, drops tracked cards, and deals
        /// one card into each slot. Each deal runs UpdateMatchedCards, which reads
        /// currentCombos[hand size - 1], so comboSpecs needs at least as many entries as there are
        /// slots.
        /// </summary>
        public void InitPanel(List<SkillEntity> skillSpecs, List<SkillEntity> comboSpecs, List<MetaAbility> playerMetaAbilities, List<int> tutorialStartCards= null)
        {

            currentSkills.Clear();
            currentSkills.AddRange(skillSpecs);

            currentCombos.Clear();
            currentCombos.AddRange(comboSpecs);


            foreach(ActiveCardBehaviour card in activeCardsList)
            {
                Destroy(card); 
            }

            activeCardsList.Clear();

            currentMetaAbilities.Clear();
            currentMetaAbilities.AddRange(playerMetaAbilities);

            // After this, every known skill id is in stackSkillsIds, so tutorial ids from this
            // skill list resolve to their own skill in PutCardToPanel.
            stackSkillsIds.Clear();

            foreach(var skillspec in skillSpecs)
            {
                stackSkillsIds.Add(skillspec.Id);
            }

			// A tutorial list switches dealing to a fixed cycle. Passing null restores random
			// dealing.
			if(tutorialStartCards!=null)
			{
				this.tutorialSkillsStack = tutorialStartCards;
				this.currentTutorialQueue = new Queue<int>(this.tutorialSkillsStack);
			}
			else
			{
				this.tutorialSkillsStack = null;
				this.currentTutorialQueue = null;
			}
            
            foreach(Transform slot in cardSlots)
            {
                PutRandomCardToPanel(slot);
            }
        }
        
        /// <summary>
        /// Stores the resource for the combo cost checks, announces which cards are affordable, and
        /// then re-matches, because highlighting depends on that resource.
        /// </summary>
        public void UpdatePanel(LocalCharacter character)
        {
            currentResource = character.Current.Resource;
            
            foreach(ActiveCardBehaviour card in activeCardsList)
            {
                bool isEnough = card.CheckResource(character.Current.Resource);
                if(isEnough)
                {
					onEnoughManaSubject.OnNext( new PointerTargetEntity(card.SpecEntity.Id, card.gameObject));
                }
            }
            
            UpdateMatchedCards();
        }
		
		/// <summary>
		/// Shows each card's initial look and computes matches so pairs are highlighted from the
		/// start.
		/// </summary>
		public void RenderStartPanel()
		{
            foreach(ActiveCardBehaviour card in activeCardsList)
            {
                card.RenderInitialState();
            }

            // pre-matching cards
            UpdateMatchedCards();
		}
        
        private void OnActiveCardPress(ActiveCardBehaviour activeCard)
        {
            // While one card is held, a second finger's press is ignored.
            if (Input.touchCount > 1 && this.cardSelected)
            {
                return;
            }

            this.cardSelected = true;
            comboCheckEnabled = false;
            
            dragEnabled = false;
            swipeChekEnabled = false;
            
            this.activeCardBehaviour = activeCard;
            
            // Stops the held card from catching UI raycasts, so hover events reach the cards under
            // the pointer during drag or combo.
            activeCard.GetComponent<CanvasGroup>().blocksRaycasts = false;
            
            // The swipe watch and the hold timer run together. A swipe stops the ActionCheck
            // coroutine, and a still hold turns into a drag.
            BeginSwipeCheck(activeCard);
            BeginDragCheck(activeCard);
            
            // Before tutorial completion, reports a tutorial analytics step chosen by the current
            // tutorial battle id and the lock state of step 3, and counts presses on specific
            // skill ids.
            if(!TelsaFen.MeldaVel.Client.Settings.StorageImpl.Instance.TutorialComplete)
            {
				switch(TutorialScenarios.BattleIdCurrent)
				{
					case 1:
						if(TelsaFen.MeldaVel.Client.Settings.StorageImpl.Instance.IsTutorialStepLocked(3))
						{
							AnalyticsWrapper.TrackV2TutorialStep(4, activeCardBehaviour.SpecEntity.Id);
						}
						else
						{
							AnalyticsWrapper.TrackV2TutorialStep(3, activeCardBehaviour.SpecEntity.Id);
						}
					break;
					case 2:
					if(activeCardBehaviour.SpecEntity.Id==5)
					{
						CountPressForTutorial++;
					}
						AnalyticsWrapper.TrackV2TutorialStep(20, activeCardBehaviour.SpecEntity.Id);
					break;
					case 3:
						if(activeCardBehaviour.SpecEntity.Id==12)
						{
						    CountPressForTutorial++;
						}
						AnalyticsWrapper.TrackV2TutorialStep(33, activeCardBehaviour.SpecEntity.Id);
					break;
				}
			}
        }
        
        /// <summary>
        /// Reached from Update and from the card's own end-drag event. It only acts for the card
        /// being dragged, or it finishes an open combo.
        /// </summary>
        private void OnActiveCardEndDrag(ActiveCardBehaviour activeCard)
        {
            if(dragEnabled && activeCard == activeCardBehaviour)
            {
                CancelDrag(activeCard);

                // Input.mousePosition starts at the bottom-left, so this casts only when the card
                // is released above the lower quarter of the screen; a lower release just drops it
                // back.
                if(Input.mousePosition.y > Screen.height * UseFromDragScreenPercentage)
                {
                    OnActiveCardUse(activeCard, "UseFromDrag");   
                }
            }
            else if(this.comboCheckEnabled)
            {
                this.OnComboUse();
            }
        }

		/// <summary>
		/// Casts a physics ray through one screen point, up to 100 units. A card hit is added to
		/// the combo only if it is in the held card's matched group and not already added.
		/// </summary>
		private void FinalComboRaycast(Vector3 raySource)
		{
			Ray ray = renderCamera.ScreenPointToRay(raySource);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 100)) 
			{
				ActiveCardBehaviour card = hit.transform.GetComponent<ActiveCardBehaviour>();
				if (null!=card)
				{
					int metaType = activeCardBehaviour.SpecEntity.Id;
					
					if(matchedLists.ContainsKey(metaType))
					{
						var matchedList = matchedLists.First(o=>o.Key==metaType);
						if(!currentComboList.Contains(card) && matchedList.Value.Contains(card))
						{
							currentComboList.Add(card);
							card.RenderComboState();
						}
					}
				}
			}
		}

        private void OnActiveCardUse(ActiveCardBehaviour activeCard, string animationTrigger)
        {
			// In tutorial battle 4, uses are ignored until tutorial step 21 is completed. The
			// return comes before activeCardBehaviour is cleared.
			if(TutorialScenarios.BattleIdCurrent==4)
			{
				var storage = StorageImpl.Instance;
				if(!storage.TutorialComplete && !storage.TutorialStepCompleted(21))
				{
					return;
				}
			}
            activeCardBehaviour = null;
            
            dragEnabled = false;
            
            // A cast needs the card's resource flag and no running global cooldown; otherwise the
            // card only returns to its plain look.
            if(activeCard.EnoughResource && !isCoolDown)
            {
				AudioPlayer.Instance.PlayPreloaded("SwipeCardSoundPrefab");
				this.IsCasting = true;
                onTryUseSkillIdSubject.OnNext(activeCard.SpecEntity.Id);
                EnableGlobalCooldown(activeCard.SpecEntity);
                activeCard.RenderUse(animationTrigger);
                activeCardsList.Remove(activeCard);
                // The slot is read before the card is reparented, so the new card lands in the
                // same position. Dealing it also re-runs matching.
                Transform slot = activeCard.SlotTransform;
                activeCard.Root.SetParent(usedCardsTransform);
                PutRandomCardToPanel(slot);

                stackSkillsIds.Add(activeCard.SpecEntity.Id);
            }
            else
            {
                activeCard.RenderSimpleState();
            }
            
        }

        /// <summary>
        /// RechargeTime is in milliseconds, so 1500 becomes a 1.5 s global cooldown.
        /// </summary>
        private void EnableGlobalCooldown(SkillEntity entity)
        {
            lastUseTime = Time.time;
            currentCooldown = entity.RechargeTime/1000f;
            isCoolDown = true;
        }

        /// <summary>
        /// Consumes one card of a combo without resource, cooldown or event checks; OnComboUse has
        /// already done those for the whole combo.
        /// </summary>
        private void OnActiveCardUseInCombo(ActiveCardBehaviour activeCard, string animationTrigger)
        {
            activeCardBehaviour = null;
            dragEnabled = false;
            activeCard.RenderUse(animationTrigger);
            activeCardsList.Remove(activeCard);
            Transform slot = activeCard.SlotTransform;
            activeCard.Root.SetParent(usedCardsTransform);
            PutRandomCardToPanel(slot);

            stackSkillsIds.Add(activeCard.SpecEntity.Id);
        }

        IEnumerator RenderCombo(int count)
        {
            // Real-time wait, so the popup delay ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(0.3f);

            if (!TelsaFen.MeldaVel.Client.Settings.StorageImpl.Instance.TutorialComplete) 
            {
                CountSwipeForTutorial ++;
            }

            // The popup goes over the middle of the swipe. Start (100,300) and end (500,320) give
            // the screen point (300,310), and only its world x is used.
            Vector3 swipePosition = ((comboStartTouchPosition + comboEndTouchPosition)/2);
            Vector3 comboInstancePosition = renderCamera.ScreenToWorldPoint(swipePosition);
            
            GameObject comboObject = ComboPopUpLayerBehaviour.NewInstance(count);
            comboObject.transform.SetParent(root);
            // The local offset under root sets the height and depth; the x is then overwritten
            // with the swipe midpoint.
            comboObject.transform.localPosition = new Vector3(0,150,0);
            comboObject.transform.localScale = Vector3.one;
            comboObject.transform.position = new Vector3(comboInstancePosition.x, comboObject.transform.position.y,comboObject.transform.position.z);
        }

        /// <summary>
        /// Resolves a combo when the pointer is released. It samples the line from the press to the
        /// release, gathers matched cards, and casts if there are enough and resource allows.
        /// </summary>
        private void OnComboUse()
        {
            this.comboCheckEnabled = false;
			this.IsCasting = false;
			comboEndTouchPosition = Input.mousePosition;

			// During cooldown it leaves currentComboList as is; BeginComboCheck clears it at the
			// next combo start.
			if (this.isCoolDown)
            {
				return;
			}
			// Samples t = 0, 0.1 … 1. From x 100 to x 500 that hits x 100, 140, … 500, which
			// catches cards swept over between hover events.
			for (int i = 0; i <= ComboCheckRaycastCount; i++) {
				Vector3 rayTarget = Vector3.Lerp (comboStartTouchPosition, comboEndTouchPosition, ((float)i / 10));
				FinalComboRaycast (rayTarget);
			}

			// Needs at least two cards, including the held one, which BeginComboCheck put first.
			if (this.currentComboList.Count >= 2) 
			{
				// IsCasting was cleared above, so only the resource test decides here. Three cards
				// are checked against currentCombos[2].ResourceCost, and that entry also sets the
				// cooldown.
				if(!this.IsCasting && this.currentResource>=this.currentCombos[currentComboList.Count - 1].ResourceCost)
				{
					this.IsCasting = true;
					onTryUseComboSubject.OnNext(currentComboList.Count);
	                AudioPlayer.Instance.PlayPreloaded("SwipeCardSoundPrefab");
	                EnableGlobalCooldown(currentCombos[currentComboList.Count-1]);
					// Started by name with the count as its argument; it runs while the cards
					// below are consumed.
					StartCoroutine("RenderCombo", currentComboList.Count);
					foreach(ActiveCardBehaviour card in currentComboList)
					{
						OnActiveCardUseInCombo(card, "Swipe");
					}
					this.UpdateMatchedCards();
				}
				else
				{
					foreach(ActiveCardBehaviour card in this.currentComboList)
					{
						card.RenderSimpleState();
					}
				}


			}
			else 
			{
                this.activeCardBehaviour.RenderSimpleState();
			}
			this.currentComboList.Clear ();
        }

		/// <summary>
		/// Hover events from cards under the pointer. They reorder during a drag and collect cards
		/// during a combo; both need a held card.
		/// </summary>
		private void OnCardHover(GameObject hovered)
        {
            if (Input.touchCount > 1 && this.cardSelected)
            {
                return;
            }

            
            ActiveCardBehaviour card = hovered.GetComponent<ActiveCardBehaviour>();
            if (card && activeCardBehaviour)
            {
            if (dragEnabled)
            {
                
                
                // Moves the held card's slot to the hovered slot's sibling position. This changes
                // adjacency, so matches are rebuilt right after.
                activeCardBehaviour.SlotTransform.SetSiblingIndex(card.SlotTransform.GetSiblingIndex());
                    onDragSuccedSubject.OnNext(activeCardBehaviour.SpecEntity.Id);
                
                UpdateMatchedCards();
            }
            if(comboCheckEnabled)
            {
                int metaType = activeCardBehaviour.SpecEntity.Id;
                
                    if (matchedLists.ContainsKey(metaType))
                    {
                        var matchedList = matchedLists.First(o => o.Key == metaType);

                        if (!currentComboList.Contains(card) && matchedList.Value.Contains(card)) 
                        {
                        	currentComboList.Add(card);
                        	card.RenderComboState();
                    	}
                    }
                }
            }
        }

		/// <summary>
		/// Rebuilds matchedLists from slot adjacency. For slots 0:A 1:A 2:B 3:A it gives {A:
		/// [card1, card0]}; the card at slot 3 has no same-id neighbour, so it is left out. The map
		/// is cleared first, so with resource below the threshold it stays empty.
		/// </summary>
		public void UpdateMatchedCards()
		{
			this.matchedLists.Clear();
			// Starts above the usual slot indices; a matched card at sibling index 4 or higher
			// never triggers onHasComboSubject.
			int minimumSiblingIndex = 4;
			// Gated on the combo cost at index hand size minus one: with four cards that is
			// currentCombos[3]. An empty hand would index -1.
			if (this.currentResource >= this.currentCombos[this.activeCardsList.Count - 1].ResourceCost) 
			{
				for (int i = 0; i < this.activeCardsList.Count; i++) 
				{
					this.activeCardsList [i].RenderMatchedState (false);
					int currentIndex = this.activeCardsList [i].SlotTransform.GetSiblingIndex ();
					int currentMetaType = this.activeCardsList [i].SpecEntity.Id;
					for (int n = 0; n < this.activeCardsList.Count; n++) {
						int otherIndex = this.activeCardsList [n].SlotTransform.GetSiblingIndex ();
						// Only direct neighbours by sibling index pair up. The neighbour is added
						// before the scanned card, which fixes the list order CheckTutorialDrag
						// reads from.
						if (Mathf.Abs (currentIndex - otherIndex) == 1) {
							int otherMetaType = this.activeCardsList [n].SpecEntity.Id;
							if (currentMetaType == otherMetaType) {
								if (!matchedLists.ContainsKey (currentMetaType)) {
									matchedLists.Add (currentMetaType, new List<ActiveCardBehaviour> ());
								}
								if (!matchedLists [currentMetaType].Contains (this.activeCardsList [n])) {
									matchedLists [currentMetaType].Add (this.activeCardsList [n]);
								}
								if (!matchedLists [currentMetaType].Contains (this.activeCardsList [i])) {
									matchedLists [currentMetaType].Add (this.activeCardsList [i]);
								}
								this.activeCardsList [n].RenderMatchedState (true); 
								this.activeCardsList [i].RenderMatchedState (true);
							    
							    // With A at slots 2 and 3, the pass emits slot 3 first, then slot
							    // 2.
							    if(this.activeCardsList [n].SlotTransform.GetSiblingIndex() < minimumSiblingIndex)
							    {
							        minimumSiblingIndex = this.activeCardsList [n].SlotTransform.GetSiblingIndex();
							        onHasComboSubject.OnNext(new PointerTargetEntity(this.activeCardsList [n].SpecEntity.Id, this.activeCardsList [n].gameObject));
							    }
							}
						}
					}
				}
                CheckTutorialDrag();
				foreach (KeyValuePair<int, List<ActiveCardBehaviour>> entry in matchedLists) 
				{
					foreach (ActiveCardBehaviour card in entry.Value) 
					{
						if (!activeCardsList.Contains (card)) 
						{
							card.RenderMatchedState (false);
							card.RenderSimpleState ();
						}
					}
				}
			} else 
			{
				foreach (ActiveCardBehaviour card in this.activeCardsList) 
				{
					card.RenderMatchedState (false);
					card.RenderSimpleState ();
				}
			
			}
			// The resets above can overwrite the held card's look, so a drag in progress gets its
			// dragged look back.
			if (this.dragEnabled) 
			{
				this.activeCardBehaviour.RenderDraggedState ();
			}
		}

		/// <summary>
		/// Before tutorial step 21, finds the first pair of same-id cards, adjacent or not, and
		/// emits one hint for a card not yet in that id's matched group. A card to the right of its
		/// reference is sent with the extra false, true arguments. Pairs already fully matched are
		/// skipped.
		/// </summary>
		private void CheckTutorialDrag()
		{
            var storage = StorageImpl.Instance;
            if( !storage.TutorialComplete && !storage.TutorialStepCompleted(21))
			{
				for (int i = 0; i < activeCardsList.Count; i++) 
				{
    				for (int n = 0; n < activeCardsList.Count; n++) 
    				{
                        if(i!=n && activeCardsList[i].SpecEntity.Id == activeCardsList[n].SpecEntity.Id)
                        {
                            int iIndex = activeCardsList[i].SlotTransform.GetSiblingIndex();
                            int nIndex = activeCardsList[n].SlotTransform.GetSiblingIndex();

                            if(!matchedLists.ContainsKey(activeCardsList[i].SpecEntity.Id))
                            {
                                if(iIndex<nIndex)
                                {
                                    onHasCardForMatching.OnNext(new PointerTargetEntity(activeCardsList[i].SpecEntity.Id, activeCardsList[i].gameObject));
                                }
                                else
                                {
                                    onHasCardForMatching.OnNext(new PointerTargetEntity(activeCardsList[i].SpecEntity.Id, activeCardsList[i].gameObject,false, true));
                                }
                                return;
                            }

                            // Reference position is the first card stored in the group. From the
                            // order used in UpdateMatchedCards, that is the right-hand card of the
                            // first pair found.
                            int firstMatchedCardIndex = matchedLists[activeCardsList[i].SpecEntity.Id][0].SlotTransform.GetSiblingIndex();

                            if(!matchedLists[activeCardsList[i].SpecEntity.Id].Contains(activeCardsList[i]))
                            {
                                if(iIndex<firstMatchedCardIndex)
                                {
                                    onHasCardForMatching.OnNext(new PointerTargetEntity(activeCardsList[i].SpecEntity.Id, activeCardsList[i].gameObject));
                                }
                                else
                                {
                                    onHasCardForMatching.OnNext(new PointerTargetEntity(activeCardsList[i].SpecEntity.Id, activeCardsList[i].gameObject, false, true));
                                }
                                return;
                            }
                            if(!matchedLists[activeCardsList[i].SpecEntity.Id].Contains(activeCardsList[n]))
                            {
                                if(nIndex<firstMatchedCardIndex)
                                {
                                    onHasCardForMatching.OnNext(new PointerTargetEntity(activeCardsList[n].SpecEntity.Id, activeCardsList[n].gameObject));
                                }
                                else
                                {
                                    onHasCardForMatching.OnNext(new PointerTargetEntity(activeCardsList[n].SpecEntity.Id, activeCardsList[n].gameObject, false, true));
                                }
                                return;
                            }
                        }
                    }
    			}
            }
		}
        
        private void PutRandomCardToPanel(Transform emptySlot)
        {
			// Tutorial mode deals in order and wraps around. With [5,5,7] it deals 5,5,7,5,5,7….
			// An empty list would leave Peek with nothing to return.
			if(this.tutorialSkillsStack!=null)
			{
				if(this.currentTutorialQueue.Count==0)
				{
					this.currentTutorialQueue = new Queue<int>(this.tutorialSkillsStack);
				}

				var final = this.currentTutorialQueue.Peek();
				this.PutCardToPanel(emptySlot, final);
				this.currentTutorialQueue.Dequeue();
				return;
			}             
            // Random.Range with int bounds excludes the upper one, so any skill can come up, and
            // currentSkills must not be empty.
            int randomSkillIndex = Random.Range(0, currentSkills.Count);
            var randomSkill = currentSkills[randomSkillIndex];
            // Each dealt skill needs an entry in currentMetaAbilities with the same spec id, which
            // supplies the card's rarity. When several match, the last one is used.
            var metaAbility = this.currentMetaAbilities.FindLast(o=>o.Spec.Current.Id == randomSkill.Id);
            GameObject newInstanceCardObject = ActiveCardBehaviour.NewInstance(randomSkill, emptySlot,metaAbility.RarityId);
            ActiveCardBehaviour newInstanceCard = newInstanceCardObject.GetComponentInChildren<ActiveCardBehaviour>();
            
            SubscribeNewInstance(newInstanceCard);
            
            activeCardsList.Add(newInstanceCard);
            newInstanceCard.Root.SetParent(deckTransform);
            newInstanceCard.RenderInitialState();

			this.UpdateMatchedCards();
        }

		/// <summary>
		/// Deals a given skill id. Ids not found in stackSkillsIds fall back to a random skill.
		/// Otherwise the first skill with that id is used, as in random dealing.
		/// </summary>
		private void PutCardToPanel(Transform emptySlot, int skillId)
		{
			SkillEntity skill = new SkillEntity();

			if (!this.stackSkillsIds.Contains (skillId)) 
			{
				int randomSkillIndex = Random.Range (0, currentSkills.Count);
				skill = currentSkills [randomSkillIndex];
			} 
			else 
			{
				skill = currentSkills.First (s => s.Id == skillId);
			}

			var metaAbility = this.currentMetaAbilities.FindLast(o=>o.Spec.Current.Id == skill.Id);
			GameObject newInstanceCardObject = ActiveCardBehaviour.NewInstance(skill, emptySlot, metaAbility.RarityId);
            ActiveCardBehaviour newInstanceCard = newInstanceCardObject.GetComponentInChildren<ActiveCardBehaviour>();
            
            this.SubscribeNewInstance(newInstanceCard);
            
            this.activeCardsList.Add(newInstanceCard);
            newInstanceCard.Root.SetParent(deckTransform);
            newInstanceCard.RenderInitialState();

			this.UpdateMatchedCards();
		}
        
        /// <summary>
        /// Connects a new card's press, end-drag and hover streams to this panel; every dealt card
        /// goes through here.
        /// </summary>
        private void SubscribeNewInstance(ActiveCardBehaviour activeCard)
        {
            activeCard.OnPressReciever.Subscribe(OnActiveCardPress);
            activeCard.OnEndDragReciever.Subscribe(OnActiveCardEndDrag);
            activeCard.OnHoverReciever.Subscribe(OnCardHover);
        }
        
        private void BeginDragCheck(ActiveCardBehaviour activeCard)
        {
            // Started by name so the StopCoroutine("ActionCheck") calls, which only match
            // coroutines started with the same string, can cancel it.
            StartCoroutine("ActionCheck", activeCard);
        }

        private void BeginSwipeCheck(ActiveCardBehaviour activeCard)
        {
            swipeChekEnabled = true;
            // Anchors swipe distances at the press position and arms the swipe branch of Update.
            startMouseposition = Input.mousePosition;
        }

        /// <summary>
        /// Enters combo mode with the held card as the first member; Update resolves the combo on
        /// release.
        /// </summary>
        private void BeginComboCheck()
        {
            this.comboCheckEnabled = true;
            this.currentComboList.Clear ();
            this.currentComboList.Add (this.activeCardBehaviour);

			this.activeCardBehaviour.RenderComboState();
        }
        
        /// <summary>
        /// Called by ActionCheck after a still hold. From the next frame, Update moves the card
        /// with the pointer.
        /// </summary>
        private void OnDragBegun(ActiveCardBehaviour activeCard)
        {
            activeCardBehaviour = activeCard;
            
            dragEnabled = true;

            activeCard.RenderDraggedState();
        }
        
        /// <summary>
        /// Ends a drag: stops the hold timer, restores the card, and plays a drop effect at its
        /// slot that is destroyed after 2 s.
        /// </summary>
        private void CancelDrag(ActiveCardBehaviour activeCard)
        {

            if (!TelsaFen.MeldaVel.Client.Settings.StorageImpl.Instance.TutorialComplete) 
            {
                CountDragForTutorial ++;
            }

            StopCoroutine("ActionCheck");
            activeCard.PressIndicatorImage.fillAmount = 0; 
            
            dragEnabled = false;
            activeCard.SetEndDrag();

            activeCard.RenderSimpleState();
            
            GameObject bakedDropEffect = Instantiate(dropEffect, activeCard.SlotTransform.position, Quaternion.identity);
            Destroy(bakedDropEffect,2.0f);
        }
        
        /// <summary>
        /// Hold detector. It fills the indicator in 5 steps of 0.02 s real time, about 0.1 s, and
        /// then starts a drag if the pointer stayed within the threshold on both axes. A swipe or
        /// release in that window stops this coroutine first.
        /// </summary>
        IEnumerator ActionCheck(ActiveCardBehaviour activeCard)
        {
            
            // In tutorial battles 1 to 3, before the tutorial is complete, the indicator is hidden
            // but the timing still runs.
            if(!TelsaFen.MeldaVel.Client.Settings.StorageImpl.Instance.TutorialComplete && TutorialScenarios.BattleIdCurrent < 4)
            {
                activeCard.PressIndicatorImage.gameObject.SetActive(false);
            }

            Color pressColor = activeCard.PressIndicatorImage.color;
            pressColor.a = 255;
            activeCard.PressIndicatorImage.color = pressColor;

            Vector3 mousepos = Input.mousePosition;
            
            // Fill goes 0, 0.2, 0.4, 0.6, 0.8 and then is set to 1.
            for(int i = 0; i < 5; i ++)
            {
                activeCard.PressIndicatorImage.fillAmount = i / 5.0f;
                yield return new WaitForSecondsRealtime(0.02f);
            
            }
            activeCard.PressIndicatorImage.fillAmount = 1;
            
            // Compared with the position at the coroutine's start, that is the press. With a
            // threshold of 20, drifting 25 pixels on either axis prevents the drag.
            if(Mathf.Abs(mousepos.x-Input.mousePosition.x)<dragEnablePixelsDelta)
            {
                if(Mathf.Abs(mousepos.y-Input.mousePosition.y)<dragEnablePixelsDelta)
                {
                   OnDragBegun(activeCard);
                }
            }
           
            // Fades the indicator with alpha 2.0, 1.5, 1.0, 0.5 over four 0.02 s steps, and then
            // empties the fill.
            for(int i = 4; i > 0; i--)
            {
                pressColor.a = (i * 128) / 256.0f;
                activeCard.PressIndicatorImage.color = pressColor;
                yield return new WaitForSecondsRealtime(0.02f);
            }

            activeCard.PressIndicatorImage.fillAmount = 0;
        }
    }
}
