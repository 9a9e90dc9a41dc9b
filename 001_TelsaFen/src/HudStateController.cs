/*
 * Keeps a single persistent controller that switches between additively loaded scenes by toggling
 * their root objects instead of reloading them. When a scene loads, one frame later it records
 * each root's activeSelf, keeps only the first EventSystem, remembers a top-level
 * RenderSettingsOverride, and then makes that scene the only active one. LoadScene turns a
 * Behaviour type into a scene name, reactivates the scene if it is already tracked or loads it
 * additively, unloads Map before Loading and unloads Arena or Story when they are left, and
 * finally updates CurrentSceneName. A shop detour stored by LoadPurchaceSceneAndReturnTo redirects
 * the next LoadScene made while Purchases is current. The static helpers read the instance field,
 * so the first Awake has to run before they are called.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Assets.Sources.Util;
using TelsaFen.MeldaVel.Client.Native;
using TelsaFen.MeldaVel.Client.Scenes;
using TelsaFen.MeldaVel.Client.Scenes.Arena;
using TelsaFen.MeldaVel.Client.Scenes.Map;
using TelsaFen.MeldaVel.Client.Scenes.Purchases;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Purchases;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class HudStateController : MonoBehaviour {
	private const string BasePostfix = "Behaviour";

	public static string CurrentSceneName { get; private set; }

	/// <summary>
	/// Holds each tracked scene's root objects with their activeSelf as first seen. A key being
	/// present means the scene is already loaded and can be reactivated; UnloadScene removes the
	/// key.
	/// </summary>
	private static readonly Dictionary<Scene, Dictionary<GameObject, bool>> ScenesWithInitialRootStates
		= new Dictionary<Scene, Dictionary<GameObject, bool>>();

	/// <summary>
	/// Holds, per scene, a root RenderSettingsOverride that has no parentSettings;
	/// ActivatePreloadedScene applies it whenever that scene is opened.
	/// </summary>
	private static readonly Dictionary<Scene, RenderSettingsOverride> SceneRenderSettings
		= new Dictionary<Scene, RenderSettingsOverride>();

	/// <summary>
	/// ObjectArgs key of the PurchasesBehaviour.Anchor that LoadPurchaceSceneAndReturnTo opens the
	/// shop at.
	/// </summary>
	public const string PurchasesAnchorArgsKey = "__mf_purchases_anchor";

	[SerializeField]
	private PendingScreen pendingScreen;

	private EventSystem firstEventSystem;
	private static HudStateController instance;
	/// <summary>
	/// Set by LoadPurchaceSceneAndReturnTo and cleared by the first LoadScene call made while
	/// CurrentSceneName is "Purchases".
	/// </summary>
	private static Type purchasesReturnType;
	private static Action<Unit> onPurchasesReturn;

	[UsedImplicitly]
	private void Awake() {
		Debug.Log("HUD INIT");
		// A second controller destroys itself, so only the first one persists and stays subscribed
		// to sceneLoaded; before returning it records its own scene as the current one.
		if (instance != null) {
			Destroy(gameObject);
			CurrentSceneName = gameObject.scene.name;
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
		// Returning here keeps the initial states recorded on the first load from being
		// overwritten.
		if (ScenesWithInitialRootStates.ContainsKey(scene)) {
			Debug.LogError("SCENE " + scene.name + " LOADED TWICE - THIS IS WRONG");
			return;
		}

		// The entry exists straight away, but its root states are filled in only on the next
		// frame.
		ScenesWithInitialRootStates[scene] = new Dictionary<GameObject, bool>();
		StartCoroutine(RichCoroutine.OnNextFrame(() => {
			// If the scene was unloaded during that frame, nothing is recorded, but the activation
			// below still runs and deactivates the roots of every other tracked scene.
			if (scene.isLoaded) {
				foreach (var rootObj in scene.GetRootGameObjects()) {
					ScenesWithInitialRootStates[scene][rootObj] = rootObj.activeSelf;
					DestroyRedundantEventSystems(rootObj);
					var renderOverride = rootObj.GetComponent<RenderSettingsOverride>();
					if (renderOverride != null && renderOverride.parentSettings == null) {
						SceneRenderSettings[scene] = renderOverride;
					}
				}
			}
			else {
				Debug.LogFormat("scene {0} is unloaded in one frame", scene.name);
			}
            
			ActivatePreloadedScene(scene);
		}));
	}

	/// <summary>
	/// The first EventSystem found on any root survives scene changes. A later one loses its
	/// EventSystem and StandaloneInputModule components, but its GameObject stays.
	/// </summary>
	private void DestroyRedundantEventSystems(GameObject rootObj) {
		var eventSystem = rootObj.GetComponent<EventSystem>();
		if (eventSystem) {
			if (firstEventSystem) {
				var input = rootObj.GetComponent<StandaloneInputModule>();
				Destroy(input);
				Destroy(eventSystem);
			}
			else {
				firstEventSystem = eventSystem;
				DontDestroyOnLoad(firstEventSystem);
			}
		}
	}

	public static void LoadScene<T>() {
		LoadScene(typeof(T));
	}

	/// <summary>
	/// Runs doWhenHidden once the pending screen has faded out, or at once when it is not shown.
	/// </summary>
	public static void HidePendingScreen(Action doWhenHidden = null) {
		if (instance.pendingScreen.isActiveAndEnabled) {
			instance.pendingScreen.Hide(PendingScreen.DefaultFadeInDuration, doWhenHidden);
		}
		else if (doWhenHidden != null) {
			doWhenHidden();
		}
	}

	/// <summary>
	/// Opens the shop at the anchor; leaving the shop then goes back to returnTo instead of the
	/// shop's own target and calls onReturn once it is loaded.
	/// </summary>
	public static void LoadPurchaceSceneAndReturnTo(Type returnTo, PurchasesBehaviour.Anchor anchor, Action<Unit> onReturn) {
		var args = ArgsBehaviour.Instance;
		// The anchor travels to the shop through ArgsBehaviour's ObjectArgs under
		// PurchasesAnchorArgsKey.
		args.ObjectArgs = args.ObjectArgs.PutSafe(PurchasesAnchorArgsKey, anchor);
		purchasesReturnType = returnTo;
		onPurchasesReturn = onReturn;
		LoadScene(typeof(PurchasesBehaviour));
	}

	/// <summary>
	/// Shows the pending screen (BoxReward hides it once its chest is loaded) and opens BoxReward,
	/// which reveals the purchase and then loads nextScene.
	/// </summary>
	public static void LoadBoxRewardScene(PurchaseEntity entity, Type nextScene) {
		PutRewardArgs(entity, nextScene);
		instance.pendingScreen.Show(PendingScreen.DefaultFadeInDuration);
		LoadScene(typeof(BoxRewardBehaviour));
	}

	/// <summary>
	/// Opens the AR chest scene when the camera may be used, otherwise the plain BoxReward scene.
	/// </summary>
	public static void LoadAugmentedTreasureSceneIfAllowed(PurchaseEntity entity, Type nextScene) {
		if (StorageImpl.Instance.IsDenyCameraUsage || !AndroidPermissions.IsAllowed(AndroidPermissions.Permissions.CAMERA)) {
			LoadBoxRewardScene(entity, nextScene);
			return;
		}

		PutRewardArgs(entity, nextScene);
		LoadScene(typeof(TreasureARBehaviour));
	}

	private static void PutRewardArgs(PurchaseEntity entity, Type nextScene) {
		var args = ArgsBehaviour.Instance;
		args.ObjectArgs = args.ObjectArgs.PutSafe(BoxRewardBehaviour.PurchaceEntityKey, entity).PutSafe("__mf_next_scene", nextScene);
	}

	public static void LoadScene(Type type, IProgress<float> progress = null, Action OnFinished = null, bool forceReload = false) {
		// The shop detour: for example, Map calls
		// LoadPurchaceSceneAndReturnTo(typeof(MapBehaviour), …), and when Purchases later calls
		// LoadScene(typeof(X)), Map is loaded instead. The caller's OnFinished runs first and
		// onReturn runs after it. Clearing the field makes the redirect apply only once.
		if (purchasesReturnType != null && CurrentSceneName == "Purchases") {
			// Locals keep the callbacks as they are now, for the closure that runs after loading.
			var onReturn = onPurchasesReturn;
			var onFinished = OnFinished;
			type = purchasesReturnType;
			purchasesReturnType = null;
			OnFinished = () => {
				if (onFinished != null) {
					onFinished();
				}
				if (onReturn != null) {
					onReturn(Unit.Default);
				}
			};
		}

		// For example, typeof(ArenaBehaviour) gives "Arena"; Replace removes every occurrence of
		// the postfix.
		var newSceneName = type.Name.Replace(BasePostfix, string.Empty);
		var sceneToOpen = SceneManager.GetSceneByName(newSceneName);
		IObservable<AsyncOperation> loadScene;
		if (forceReload) {
			// UnloadScene drops the tracking entry synchronously, before OpenScene is evaluated as
			// the argument below, so OpenScene takes the additive-load path.
			var unloadScene = UnloadScene(sceneToOpen);
			loadScene = unloadScene.ContinueWith(OpenScene(progress, sceneToOpen, newSceneName));
		}
		else {
			loadScene = OpenScene(progress, sceneToOpen, newSceneName);
		}

		loadScene.Subscribe(_ => {
			if (OnFinished != null) {
				OnFinished();
			}
		});
	}

	private static IObservable<AsyncOperation> OpenScene(IProgress<float> progress, Scene sceneToOpen,
		string newSceneName) {
		if (ScenesWithInitialRootStates.ContainsKey(sceneToOpen)) {
			instance.ActivatePreloadedScene(sceneToOpen);
			return OnLoadingNewScene(newSceneName).ContinueWith(OnNewSceneLoaded(newSceneName));
		}

		// The additive load is deferred until OnLoadingNewScene emits. Its sceneLoaded event then
		// schedules the root recording and activation.
		return OnLoadingNewScene(newSceneName).ContinueWith(_ => {
			return SceneManager.LoadSceneAsync(newSceneName, LoadSceneMode.Additive).AsAsyncOperationTracked(progress);
		}).ContinueWith(__ => OnNewSceneLoaded(newSceneName));
	}

	private static IObservable<AsyncOperation> OnLoadingNewScene(string newSceneName) {
		// Entering "Loading" first unloads "Map" if it is loaded. GetSceneByName returns an
		// invalid scene, equal to default(Scene), when nothing matches.
		if (newSceneName == "Loading") {
			var map = SceneManager.GetSceneByName("Map");
			if (map != default(Scene)) {
				Debug.Log("____________________________________ UNLOADED MAP _____________________________");
				return UnloadScene(map);
			}
		}
		return Observable.Return(default(AsyncOperation));
	}

	private static IObservable<AsyncOperation> OnNewSceneLoaded(string newSceneName) {
		var unloadCurrent = Observable.Return<AsyncOperation>(null);
		// Only Arena and Story are unloaded when they are left. Other scenes stay loaded with
		// their roots inactive, so returning to them skips loading.
		if ((CurrentSceneName == "Arena" || CurrentSceneName == "Story") && CurrentSceneName != newSceneName) {
			var currentScene = SceneManager.GetSceneByName(CurrentSceneName);
			unloadCurrent = UnloadScene(currentScene);
		}
		// CurrentSceneName changes only after any unload has finished.
		return unloadCurrent.ContinueWith((a) => {
			Debug.Log("current scene is " + newSceneName);
            CurrentSceneName = newSceneName;
            return Observable.Return(a);
		});
	}
    
	private static IObservable<AsyncOperation> UnloadScene(Scene scene, IProgress<float> progress = null) {
		if (scene == default(Scene)) {
			Debug.Log("tried unloading " + scene.name + " but it is not loaded anyways");
			return Observable.Return<AsyncOperation>(null);
		}
		Debug.Log("unloaded " + scene.name);
		ScenesWithInitialRootStates.Remove(scene);
		return SceneManager.UnloadSceneAsync(scene).AsAsyncOperationTracked(null);
	}

	private void ActivatePreloadedScene(Scene sceneToOpen) {
		foreach (var pair in ScenesWithInitialRootStates) {
			var scene = pair.Key;
			foreach (var rootGamePair in pair.Value) {
				// For example, with Map and Arena tracked, opening Map restores Map's roots to
				// their recorded states and sets every Arena root inactive.
				var newState = sceneToOpen == scene ? rootGamePair.Value : false;
				var gameObject = rootGamePair.Key;
				gameObject.SetActive(newState);
			}
		}

		// The kept EventSystem's GameObject is still listed under the scene it came from, so the
		// loop above may just have deactivated it.
		if (firstEventSystem) {
			firstEventSystem.gameObject.SetActive(true);
		}

		RenderSettingsOverride renderOverride;
		if (SceneRenderSettings.TryGetValue(sceneToOpen, out renderOverride) && renderOverride != null) {
			renderOverride.ApplyOverrideSettings();
		}
	}
}
