/*
 * Shows one battle skill card and moves it between the slot, dragged, combo, matched and used
 * states. NewInstance loads the card prefab, and ApplyContent binds it to a slot and a skill,
 * starts asynchronous sprite loads and gives the card its own grayscale material. CheckResource,
 * RenderInitialState and RenderUse rely on the skill, slot and material that ApplyContent sets, so
 * it must run first. Each frame, Update eases the card root toward its slot unless a press has
 * turned following off. Pointer presses, releases and hovers are re-published as observable
 * streams, and the controlling scene calls the Render methods and CheckResource to change the
 * card's look.
 */
using System;
using System.Collections;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Models.Entities;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Battle;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
	public class ActiveCardBehaviour : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerUpHandler
	{
		private const string PrefabPath = "Cards/ActiveCardPrefab";
		private const string GrayScaleShaderName = "TelsaFen/GrayScale";
		/// <summary>
		/// Seconds after RenderUse before the card root is destroyed.
		/// </summary>
		private const float UsedCardDestroyDelay = 2f;
		private const float DragDeltaEuler = -8f;
		private const float DragScaleFactor = 1.1f;
		private const float ComboScaleFactor = 1.1f;
		private const float CardLerpSpeed = 15f;
		private const string StartAnimationTrigger = "Start";
		private const string MatchedAnimationKey = "isMatched";
		public const string ComboAnimationTrigger = "Swipe";
		public const string SwipeAnimationTrigger = "Swipe";
		public const string UseFromDragAnimationTrigger = "UseFromDrag";
        
		#pragma warning disable 649
		[SerializeField] private Transform root;
		[SerializeField] private Animator animator;
		[SerializeField] private Image backgroundImage;
		[SerializeField] private Image matchedImage;
		[SerializeField] private Image skillImage;
 		[SerializeField] private Image typeAttackImage;
		[SerializeField] private Image typeHealImage;
		[SerializeField] private Image typeBuffImage;
		[SerializeField] private Image typeDebuffImage;
		[SerializeField] private Image resourceCostImage;
		[SerializeField] private Image cooldownImage;
		[SerializeField] private Text resourceCostText;
		[SerializeField] private Image pressIndicatorImage;
		[SerializeField] private GameObject noResourceOverlay;
		#pragma warning restore 649

		private Transform slotTransform;
		private SkillEntity specEntity;
		private Material material;
		private bool isDragEnabled;
		/// <summary>
		/// While true, Update pulls Root toward slotTransform; pointer down clears it, pointer up
		/// sets it again, and RenderUse clears it for good.
		/// </summary>
		private bool followTarget = true;
		private bool enoughResource;
		private bool isMatched;
		private bool isUsed;
		/// <summary>
		/// Last value passed to CheckResource, reused when the matched state changes; it is 0 until
		/// the first call.
		/// </summary>
		private int lastCurrentResource;
		private readonly ISubject<ActiveCardBehaviour> onPointerDownSubject = new Subject<ActiveCardBehaviour> ();
		private readonly ISubject<ActiveCardBehaviour> onEndDragSubject = new Subject<ActiveCardBehaviour> ();
		private readonly ISubject<GameObject> onHoverSubject = new Subject<GameObject> ();
		private readonly ISubject<ActiveCardBehaviour> onUseSubject = new Subject<ActiveCardBehaviour> ();

		/// <summary>
		/// SkillEntityの指定も行い初期化されたViewが戻る
		/// </summary>
		/// <returns>The instance.</returns>
		public static GameObject NewInstance(SkillEntity entity, Transform slot, int rarityId)
		{
			GameObject go = Resources.Load(PrefabPath) as GameObject;
			if (null != go) {
				GameObject layout = UnityEngine.Object.Instantiate(go, Vector3.zero, Quaternion.identity);
				if (null != layout) {
					ApplyContent (layout, slot, entity, rarityId);
					return layout;
				}
			}
			return null;
		}

		public static void ApplyContent(GameObject layout, Transform slot, SkillEntity entity, int rarityId)
		{
			// The search includes children, so the behaviour may sit below the prefab root; a
			// missing behaviour or a null skill leaves the layout unconfigured without an error.
			var behaviour = layout.GetComponentInChildren<ActiveCardBehaviour>();
			if (null != behaviour && null != entity) {
                var metaType = RichSkillEntity.LocalMetaType(entity);
				var resourceCost = entity.ResourceCost;
				var skillId = entity.Id;
				behaviour.slotTransform = slot;
				behaviour.specEntity = entity;
				behaviour.resourceCostText.text = resourceCost.ToString ();
				Models.Abilities.LoadMatchedShineForTypeV2(rarityId)
					.Subscribe (s => {
						behaviour.matchedImage.sprite = s;
				});
				// Both this load and the rarity load below assign backgroundImage.sprite, so the
				// card shows whichever sprite arrives last.
				Models.Abilities.LoadSmallBackgroundForType(metaType)
					.Subscribe (s => {
						behaviour.backgroundImage.sprite = s;
				});
				Models.Abilities.LoadRarityBackgroundV2(rarityId)
					.Subscribe(s =>
					{
						if (null != behaviour.backgroundImage)
						{
							behaviour.backgroundImage.sprite = s;
						}
					});
				Models.Abilities.LoadIcon(skillId)
					.Subscribe (s => {
						if (null != behaviour.skillImage) {
							behaviour.skillImage.sprite = s;
						}
				});
				behaviour.RenderMetaType(metaType);
				behaviour.ApplyGrayScaleMaterial ();
			}
		}

		/// <summary>
		/// Creates a new material for each card and shares it across the background, skill and cost
		/// images, so one _EffectAmount change in CheckResource tints all three together without
		/// touching other cards.
		/// </summary>
		private void ApplyGrayScaleMaterial()
		{
			Shader s = Shader.Find (GrayScaleShaderName);
			material = new Material (s);
			backgroundImage.material = material;
			skillImage.material = material;
			resourceCostImage.material = material;
		}

		/// <summary>
		/// Exactly one of the four type images ends up active; any meta type other than Heal, Buff
		/// or Debuff shows the attack image.
		/// </summary>
		private void RenderMetaType(SkillMetaType metaType)
		{
			if (metaType == SkillMetaType.Heal) 
			{
				GameObjects.Active(typeHealImage.gameObject);
				GameObjects.NotActive(typeAttackImage.gameObject, typeBuffImage.gameObject, typeDebuffImage.gameObject);
			} else if (metaType == SkillMetaType.Buff) {
				GameObjects.Active (typeBuffImage.gameObject);
				GameObjects.NotActive (typeAttackImage.gameObject, typeHealImage.gameObject, typeDebuffImage.gameObject);
			} else if (metaType == SkillMetaType.Debuff) {
				GameObjects.Active(typeDebuffImage.gameObject);
				GameObjects.NotActive (typeAttackImage.gameObject, typeBuffImage.gameObject, typeHealImage.gameObject);
			} else {
				GameObjects.Active (typeAttackImage.gameObject);
				GameObjects.NotActive (typeHealImage.gameObject, typeBuffImage.gameObject, typeDebuffImage.gameObject);
			}
		}

		private void Update()
		{
			if(followTarget && null != slotTransform)
			{
				// Each frame the card moves a fixed fraction of the remaining distance: at 60 fps,
				// 1/60 × 15 = 0.25, so a quarter of the gap closes per frame and the card eases in
				// rather than snapping.
				Root.position = Vector3.Lerp(Root.position, slotTransform.position, Time.deltaTime * CardLerpSpeed);
			}
		}
			
		public void SetCooldownAmount(float amount)
		{
			cooldownImage.fillAmount = amount;
		}

		public void BlockAnimations(bool value)
		{
			animator.enabled = !value;
		}

		public void RenderUse(string animationTrigger)
		{
			// Once isUsed is set, later RenderSimpleState calls leave this card alone.
			isUsed = true;
			animator.enabled = true;
			followTarget = false;
			animator.SetTrigger (animationTrigger);
			// With raycasts off, the used card no longer receives pointer events.
			GetComponent<CanvasGroup> ().blocksRaycasts = false;
			matchedImage.gameObject.SetActive (false);
			StartCoroutine (RenderUseParticle ());
			// The use particle appears 0.3 s after this call and is instantiated without a parent,
			// and its own 3 s destroy timer runs independently of the card root's 2 s one.
			Destroy (Root.gameObject, UsedCardDestroyDelay);
		}

		public void RenderInitialState()
		{
			SetCooldownAmount(0f);
			Root.localScale = Vector3.one;
			transform.localEulerAngles = Vector3.zero;
			// Snaps the card to its slot at once instead of easing; slotTransform must already be
			// set.
			Root.position = slotTransform.position;
			animator.enabled = true;
			animator.SetTrigger(StartAnimationTrigger);
		}
            
		public void RenderMatchedState(bool matched)
		{
            StorageImpl storage = StorageImpl.Instance;
            
            // Until the tutorial is complete, the matched highlight is suppressed in tutorial
            // battles numbered below 4.
            if (!storage.TutorialComplete && TutorialScenarios.BattleIdCurrent < 4)
            {
                matched = false;
            }

			isMatched = matched;
			matchedImage.gameObject.SetActive(matched);
			// The animator is switched on only for a match; an unmatched card keeps whatever
			// enabled state it already had.
			if (matched)
			{
				animator.enabled = true;
			}
			animator.SetBool(MatchedAnimationKey, matched);
			// Re-runs the resource check because its result depends on isMatched.
			CheckResource (lastCurrentResource);
		}

		public void SetEndDrag()
		{
			isDragEnabled = false;
		}

		public void RenderComboState()
		{
			// The animator is stopped before the uniform 1.1 scale is applied.
			animator.enabled = false;
			transform.localScale = new Vector3 (ComboScaleFactor, ComboScaleFactor, ComboScaleFactor);
		}

		public void RenderSimpleState()
		{
			// このカードインスタンスが使用状態でなければ
			// マッチ状態のセットからスタートして
			// ポインタータップしているものは触らない
			if (!isUsed) {
				RenderMatchedState (isMatched);

				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
				transform.localEulerAngles = Vector3.zero;

				// Raycasts are restored only when no drag is active.
				if (!isDragEnabled) {
					GetComponent<CanvasGroup> ().blocksRaycasts = true;
				}
			}
		}

		public void RenderDraggedState()
		{
			isDragEnabled = true;
			// While dragged, the animator is off, the card is scaled by 1.1 and tilted -8 degrees
			// about z, and SetAsLastSibling moves the root to the end of its parent's children so
			// it draws over sibling UI.
			BlockAnimations (true);
			transform.localScale = new Vector3 (DragScaleFactor, DragScaleFactor, DragScaleFactor);
			transform.localEulerAngles = new Vector3 (0, 0, DragDeltaEuler);
			Root.transform.SetAsLastSibling ();
		}

		public bool CheckResource(int currentResource)
		{
			lastCurrentResource = currentResource;
			// Example with cost 3 and current 2: an unmatched card gets _EffectAmount 1 and no
			// overlay, while a matched card keeps _EffectAmount 0 and shows the no-resource
			// overlay. With current 3 or more, both get 0 and no overlay.
			if (currentResource < specEntity.ResourceCost) {
				enoughResource = false;
				if (isMatched) {
					noResourceOverlay.SetActive (true);
					material.SetFloat("_EffectAmount", 0.0f);
				} else {
					material.SetFloat ("_EffectAmount", 1.0f);
					noResourceOverlay.SetActive (false);
				}
			} else {
				enoughResource = true;
				material.SetFloat ("_EffectAmount", 0.0f);
				noResourceOverlay.SetActive (false);
			}
			return enoughResource;
		}						

		public Transform Root { get { return root; }	}
		public Transform SlotTransform { get { return slotTransform; } }
		public bool EnoughResource { get { return enoughResource; } }
		public SkillEntity SpecEntity { get { return specEntity; } }
		public IObservable<ActiveCardBehaviour> OnPressReciever { get { return onPointerDownSubject; } }
		public IObservable<ActiveCardBehaviour> OnEndDragReciever { get { return onEndDragSubject; } }
		public IObservable<GameObject> OnHoverReciever { get { return onHoverSubject; } }
		public IObservable<ActiveCardBehaviour> OnUseReciever { get { return onUseSubject; } }
		public Image PressIndicatorImage {
			get { return pressIndicatorImage; }
			set { pressIndicatorImage = value; }
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// A press stops the slot pull in Update until release; release restarts it and reports
			// the card on the end-drag stream.
			followTarget = false;
			onPointerDownSubject.OnNext (this);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			followTarget = true;
			onEndDragSubject.OnNext (this);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// Publishes the object under the pointer, not this card, so listeners learn what was
			// entered.
			onHoverSubject.OnNext (eventData.pointerEnter);
		}

		private IEnumerator RenderUseParticle()
		{
			// WaitForSecondsRealtime ignores Time.timeScale, so the delay also elapses while time
			// is scaled down.
			yield return new WaitForSecondsRealtime (0.3f);
			// The effect prefab is chosen by the skill's meta type, spawned at the card's position
			// and destroyed after 3 s.
			Models.Abilities.FetchSkillUseEffectPrefabForMetaType(RichSkillEntity.LocalMetaType(specEntity))
				.Subscribe (r => {
					var prefab = UnityEngine.Object.Instantiate(r, transform.position, Quaternion.identity) as GameObject;
					UnityEngine.Object.Destroy(prefab, 3f);
				});
		}
	}
}
