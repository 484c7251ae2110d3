/*
 * A persistent singleton that owns the game-wide managers, builds each level's world objects from
 * world settings, loads scenes and assigns input devices to players. The first instance to wake
 * becomes Instance and survives scene loads. Any later instance hands its world settings to that
 * one and destroys itself, so each scene's settings rebuild the world on the surviving object.
 * InitializeFromWorldSettings tears down the previous HUD, mode and spawn pool, creates fresh
 * physics and hitbox managers, and instantiates the configured objects. It then initializes them
 * in a fixed order before raising OnWorldInitializedEvent. Static helpers route instantiation
 * through the current game mode when one exists.
 */
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Core;
using VeldeTra.ProjectHolo.Physics;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class EHGameInstance : MonoBehaviour
{
	public EHPhysicsManager PhysicsManager { get; private set; } = new EHPhysicsManager();
	public EHHitboxManager HitboxManager { get; private set; } = new EHHitboxManager();
	public EHDataTableManager DataTableManager = new EHDataTableManager();
	public EHLocalGameSaveManager GameSaveManager { get; private set; } = new EHLocalGameSaveManager();
	public UnityAction OnGameClosedEvent;
	public UnityAction OnWorldInitializedEvent;

	private static EHGameInstance instance;
	public static EHGameInstance Instance => instance;

    private EHLocalizedManager LocalizedManager;

	[SerializeField]
	private EHMobileControllerOverlay MobileControllerOverlay;

	[SerializeField]
	private FWorldSettings WorldSettings;

	[SerializeField]
	private FGlobalGameData globalGameData;

	public FGlobalGameData GlobalGameData
	{
		get
		{
			return globalGameData;
		}
	}

	public EHMatchConfig GameConfig;
	public EHControllerCollection ControllerCollection;

	[Header("Global Assets")]
	public EHHitFX VisualFX;

	[SerializeField]
	private EHGameUserSettings GameUserSettings;

	public EHGameState GameState { get; private set; }
	public EHBaseGameMode GameMode { get; private set; }
	public EHBaseHUD GameHUD { get; private set; }
	public EHSpawnPoolManager SpawnPoolManager { get; private set; }
	public EHWorldTimeManager WorldTimeManager { get; private set; }

	public float SceneLoadProgress { get; private set; }
	private SceneField ActiveScene { get; set; } // The level the players are currently on
	private List<SceneField> BackgroundScenes { get; set; } = new List<SceneField>(); // Any scene that is loaded currently but not visible
	public InputDevice Player1InputDevice { get; set; }
	public InputDevice Player2InputDevice { get; set; }

	private void Awake()
	{
		// A later copy forwards its own world settings to the existing instance, then removes
		// itself; its OnDestroy skips lobby cleanup because it is not the instance.
		if (instance != null && instance != this)
		{
			instance.InitializeFromWorldSettings(ref WorldSettings);
			Destroy(gameObject);
			return;
		}

		Application.targetFrameRate = EHTime.DesiredFrameRate;

		// Assigned before InitializeFromWorldSettings runs, since InstantiateObject reads Instance
		// statically.
		instance = this;

        LocalizedManager = GetComponent<EHLocalizedManager>();

        LocalizedManager.LoadLanguage(ELocalizedLanguage.EN);
		GameUserSettings.LoadGameSettings();
		InitializeFromWorldSettings(ref WorldSettings);
		InitializeManagers();

		// Keeps this object alive when AsyncLoadScene loads a level in Single mode, which
		// otherwise unloads every object in the loaded scenes.
		DontDestroyOnLoad(gameObject);

		InitializeControllerOrder();

		if(!Application.isEditor)
		{
			Cursor.visible = false;
		}

		if(MobileControllerOverlay)
		{
			Instantiate(MobileControllerOverlay);
		}
	}

	/// <summary>
	/// Runs after Awake has already loaded the saved settings.
	/// </summary>
	private void Start()
	{
		GameUserSettings.InitializeGameUserSettings();
	}

	private void OnDestroy()
	{
		if (this == instance)
		{
			NetworkCleanupOnDestroy();
		}
	}

    /// <summary>
    /// With two or more gamepads, the first two go to the players; with one, player 1 gets it and
    /// player 2 gets the keyboard; with none, only player 1 is set, to the keyboard.
    /// </summary>
    private void InitializeControllerOrder()
	{
		if (Gamepad.all.Count > 1)
		{
			Player1InputDevice = Gamepad.all[0];
			Player2InputDevice = Gamepad.all[1];
		}
		else if (Gamepad.all.Count > 0)
		{
			Player1InputDevice = Gamepad.all[0];
			Player2InputDevice = Keyboard.current;
		}
		else
		{
			Player1InputDevice = Keyboard.current;
		}
	}

	private void InitializeManagers()
	{
		DataTableManager.Initialize();
		GameSaveManager.Initialize();
	}

	private void OnApplicationQuit()
	{
		// Listeners run before the user settings are saved.
		OnGameClosedEvent?.Invoke();
		GameUserSettings.SaveGameSettings();
	}

	public EHGameUserSettings GetGameUserSettings()
	{
		return GameUserSettings;
	}

    public void SetGameConfig(EHMatchConfig gameConfig)
	{
		GameConfig = gameConfig;
	}

	public void InitializeFromWorldSettings(ref FWorldSettings WorldSettings)
	{
		if (GameHUD)
			Destroy(GameHUD.gameObject);

		if (GameMode)
			Destroy(GameMode.gameObject);

		if (SpawnPoolManager)
			Destroy(SpawnPoolManager.gameObject);

        Application.targetFrameRate = 30;

		// GameMode is cleared here, so the GameState and GameMode below are created with plain
		// Instantiate, while the HUD and world manager go through the new GameMode's
		// InstantiateObject.
		GameHUD = null;
		GameMode = null;
		GameState = null;
		SpawnPoolManager = null;
		PhysicsManager = new EHPhysicsManager();
		HitboxManager = new EHHitboxManager();

		if (WorldSettings.GameState != null)
		{
			GameState = InstantiateObject(WorldSettings.GameState, FVector2.Zero);
		}

		if (WorldSettings.GameMode)
		{
			GameMode = InstantiateObject(WorldSettings.GameMode, FVector2.Zero);
		}

		if (WorldSettings.GameHUD)
		{
			GameHUD = InstantiateObject(WorldSettings.GameHUD, FVector2.Zero);
		}

		if (WorldSettings.GameWorldManager)
		{
			EHGameWorldManager InstantiatedGameWorldManager = InstantiateObject(WorldSettings.GameWorldManager, FVector2.Zero);
			SpawnPoolManager = InstantiatedGameWorldManager.SpawnPoolManager;
			WorldTimeManager = InstantiatedGameWorldManager.WorldTimeManager;
		}

		// Initialization waits until every object exists; the HUD uses GameConfig as last set
		// through SetGameConfig.
		GameMode?.InitializeGameMode(WorldSettings);
		GameState?.InitializeGameState();
		GameHUD?.InitializeGameHUD(GameConfig);

		// The physics and hitbox managers recreated above are initialized last, just before
		// listeners hear that the world is ready.
		HitboxManager.Initialize();
		PhysicsManager.Initialize();
		OnWorldInitializedEvent?.Invoke();
	}

	public void LoadLevel(SceneField Scene, SceneField BackgroundScene = null)
	{
        StartCoroutine(AsyncLoadScene(Scene, BackgroundScene));
    }

    public void LoadBackgroundLevel(SceneField Scene)
	{

    }

	public void UnloadAllCurrentScenes()
	{
		SceneManager.UnloadSceneAsync(ActiveScene.SceneName);

		foreach(SceneField BackgroundScene in BackgroundScenes)
		{
			SceneManager.UnloadSceneAsync(BackgroundScene);
		}

		ActiveScene = null;
		BackgroundScenes.Clear();
	}

	public void OnLoadLevelComplete(SceneField Scene)
	{
		Debug.Log(Scene.SceneName + " Completed Load");
	}

	System.Collections.IEnumerator AsyncLoadScene(SceneField Scene, SceneField BackgroundScene = null)
	{
        // ActiveScene is recorded and the background list cleared at once, before the load
        // finishes.
        AsyncOperation LoadLevelTask = SceneManager.LoadSceneAsync(Scene.SceneName, LoadSceneMode.Single);
        ActiveScene = Scene;
        BackgroundScenes.Clear();

        while (!LoadLevelTask.isDone)
        {
			yield return null;
        }

        // The background scene starts loading additively only after the main level is done, and is
        // tracked so UnloadAllCurrentScenes can unload it.
        if (BackgroundScene != null)
        {
            AsyncOperation BackgroundLevelTask = SceneManager.LoadSceneAsync(BackgroundScene.SceneName, LoadSceneMode.Additive);
            BackgroundScenes.Add(BackgroundScene);

            while (!BackgroundLevelTask.isDone)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Requires Instance to be set; when a game mode exists the mode decides how the object is
    /// created, otherwise Unity's Instantiate places it at Position with identity rotation.
    /// </summary>
    public static T InstantiateObject<T>(T Actor, FVector2 Position) where T : MonoBehaviour
    {
        T InstantiatedActor = default;

        if (Instance.GameMode != null)
		{
			InstantiatedActor = Instance.GameMode.InstantiateObject(Actor, Position);
		}
		else
		{
            InstantiatedActor = Instantiate(Actor, Position, Quaternion.identity);
        }

        return InstantiatedActor;
    }

    public static T InstantiateActor<T>(T Actor, FVector2 Position, EHActor Owner = null) where T : EHActor
    {
        var InstantiatedActor = InstantiateObject(Actor, Position);
		InstantiatedActor.SetOwner(Owner);
		return InstantiatedActor;
    }

	public static InputDevice[] GetAllValidDevices()
	{
		List<InputDevice> ValidControllers = new();

		// Gamepads come first, in Gamepad.all order, then the current keyboard if there is one, so
		// the keyboard is always last.
		foreach (Gamepad device in Gamepad.all)
		{
            ValidControllers.Add(device);
		}

		if (Keyboard.current != null)
		{
			ValidControllers.Add(Keyboard.current);
		}

		return ValidControllers.ToArray();
	}

	public EHLocalizedManager GetLocalizedManager()
	{
		return LocalizedManager;
	}

	public InputDevice GetPlayerInputDeviceByIndex(int PlayerIndex)
	{
		// Only index 1 selects player 2; 0, 2 or -1 all return player 1.
		if (PlayerIndex != 1)
		{
			return Player1InputDevice;
		}

		return Player2InputDevice;
	}

	public bool IsGameModeTypeSelected(EGameModeType GameModeType)
	{
		// Requires GameConfig to be assigned.
		return GameConfig.GameModeType == GameModeType;
	}

    private void NetworkCleanupOnDestroy()
	{
		EHMatchmakingService.LeaveLobby();
	}
}
