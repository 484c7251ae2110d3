/*
 * Runs a local match from FixedUpdate. On each fixed step, TickGameFrame reads the match state,
 * advances the world through UpdateGameFrame, and moves to the next state once that state's frame
 * count is passed. The world advances on every step, or on every second or third step in the
 * slowed end phases. InitializeGameMode spawns controllers, characters, player states and the
 * camera from the match config through the overridden InstantiateObject, which queues tickable
 * children and registers serializable ones. FramesPassed lives in a saveable state holder, and
 * OnMatchStateChanged zeroes it on each state-change event. OnRoundEnded scores a round, whether
 * it ended by knockout or by the timer, and picks the next state.
 */
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Core;
using VeldeTra.ProjectHolo.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using static EHGameState;

#region Netcode Connect

public class EHLocalGameMode : EHBaseGameMode, ISerializable
{
    [SerializeField] 
    protected EHMatchConfig DebugGameConfig = new EHMatchConfig();

    [SerializeField]
    protected SceneField CharacterSelectReturnToScene;

    /// <summary>
    /// The same name is used both to push and to pop the pause scene, so the two calls must match.
    /// </summary>
    private const string PauseMenuSceneName = "PauseMenu";

    /// <summary>
    /// Each count below is a number of fixed-update steps spent in one match state. The counter is
    /// checked with a post-increment, so a state lasts count + 1 steps: for example, 301 steps of
    /// PreGame for a count of 300.
    /// </summary>
    [Header("Match State Times")] 
    
    [SerializeField]
    private int PregameFrameCount = 300;

    [SerializeField]
    private int IntroFrameCount = 90;

    [SerializeField]
    private int RoundStartFrameCount = 60;

    [SerializeField] 
    private int EndRoundFrameCount = 60;

    [SerializeField]
    private int EndRoundTransitionFrameCount = 60;

    [SerializeField]
    private int EndMatchFrameCount = 120;

    [SerializeField] 
    [FormerlySerializedAs("EndMatchWinPose")]
    private int EndMatchWinPoseFrameCount = 150;

    [SerializeField] 
    private int EndMatchTransitionFrameCount = 180;

    public EHGameWorld GameWorldSettings { get; private set; }

    /// <summary>
    /// Forwards to the state holder, so the counter travels with SaveStateHolder and
    /// LoadStateHolder. It cannot be used before InitializeGameMode creates the holder.
    /// </summary>
    private int FramesPassed
    {
        get => gameModeStateHolder.FramesPassed;
        set => gameModeStateHolder.FramesPassed = value;
    }
    
    /// <summary>
    /// Ticked in insertion order by UpdateGameFrame. Entries are only appended with the current
    /// frame, so FrameAdded never decreases along the list, and DeleteTickableComponentsFromFrame
    /// relies on that.
    /// </summary>
    private List<FTickableWrapper> TickableActorList = new List<FTickableWrapper>();
    /// <summary>
    /// Components spawned during a frame wait here and join TickableActorList at the end of
    /// UpdateGameFrame. This means the list being iterated is never changed mid-loop, and new
    /// objects first tick on the following frame.
    /// </summary>
    private List<ITickable> PendingTickableActorList = new List<ITickable>();
    /// <summary>
    /// Holds every EHActor created through InstantiateObject, in creation order.
    /// DeleteActorsFromFrame trims it from the end.
    /// </summary>
    private List<EHActor> ActiveActors = new List<EHActor>();
    private EHLocalGameMode.GameModeStateHolder gameModeStateHolder;

    private class GameModeStateHolder : EHStateHolder
    {
        public int FramesPassed = 0;
    }

    private struct FTickableWrapper
    {
        /// <summary>
        /// The frame number read from GameState.r_CurrentFrame when the component left the pending
        /// list.
        /// </summary>
        public int FrameAdded;
        public ITickable Tickable;
    }
    
    public EHFollowCamera MainGameCamera { get; private set; }

    public EHKnockbackEffect DefaultKnockbackEffect { get; private set; }
    public EHHitstunEffect DefaultHitstunEffect { get; private set; }
    public EHHitFreezeEffect DefaultHitFreezEffect { get; private set; }
    
    /// <summary>
    /// Pins the render frame rate to the game's desired rate, then creates the three default hit
    /// effects at runtime as ScriptableObject instances.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        Application.targetFrameRate = EHTime.DesiredFrameRate;

        DefaultKnockbackEffect = ScriptableObject.CreateInstance<EHKnockbackEffect> ();
        DefaultKnockbackEffect.name = "KnockbackEffect";

        DefaultHitstunEffect = ScriptableObject.CreateInstance<EHHitstunEffect>();
        DefaultHitstunEffect.name = "HitstunEffect";

        DefaultHitFreezEffect = ScriptableObject.CreateInstance<EHHitFreezeEffect>();
        DefaultHitFreezEffect.name = "HitFreezeEffect";
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        TickGameFrame();
    }

    /// <summary>
    /// FramesPassed++ compares the old value. With PregameFrameCount at 300, the switch to Intro
    /// happens on the step where the counter reads 300, and the state-change event then starts the
    /// next window from zero.
    /// </summary>
    protected void TickGameFrame()
    {
        switch (GameState.r_MatchState)
        {
            case EMatchState.PreGame:
            {
                UpdateGameFrame();
                if (FramesPassed++ >= PregameFrameCount)
                {
                    GameState.SetMatchState(EMatchState.Intro);
                }
                break;
            }
            case EMatchState.Intro:
            {
                UpdateGameFrame(); 
                if (FramesPassed++ >= IntroFrameCount)
                {
                    GameState.SetMatchState(EMatchState.RoundStart);
                }
                break;
            }
            case EMatchState.RoundStart:
            {
                UpdateGameFrame(); 
                if (FramesPassed++ >= RoundStartFrameCount)
                {
                    GameState.SetMatchState(EMatchState.InMatch);
                }
                break;
            }
            case EMatchState.EndRound:
            {
                // The world advances only on even counter values, so the 60-step window (counter 0
                // to 60) runs 31 game frames, about half speed. Controller inputs are not read in
                // this state.
                if (FramesPassed % 2 == 0)
                {
                    UpdateGameFrame();
                }

                if (FramesPassed++ >= EndRoundFrameCount)
                {
                    GameState.SetMatchState(EMatchState.EndRoundTransition);
                }

                break;
            }
            case EMatchState.EndRoundTransition:
            {
                if (FramesPassed % 2 == 0)
                {
                    UpdateGameFrame();
                }

                if (FramesPassed++ >= EndRoundTransitionFrameCount)
                {
                    GameState.SetMatchState(EMatchState.RoundStart);
                }
                
                // This check comes after the increment, so with a count of 60 it fires once, when
                // the counter reaches 30. That puts the fighters back at their spawns midway
                // through the transition, before RoundStart begins.
                if (FramesPassed == EndRoundTransitionFrameCount / 2)
                {
                    ResetGameForRound();
                }

                break;
            }
            case EMatchState.EndMatch:
            {
                // Advances only every third step: with EndMatchFrameCount at 120, the counter
                // values 0, 3, ..., 120 give 41 game frames.
                if (FramesPassed % 3 == 0)
                {
                    UpdateGameFrame();
                }

                if (FramesPassed++ >= EndMatchFrameCount)
                {
                    GameState.SetMatchState(EMatchState.EndWinPose);
                }
                
                break;
            }
            case EMatchState.EndWinPose:
            {
                UpdateGameFrame();
                if (FramesPassed++ >= EndMatchWinPoseFrameCount)
                {
                    GameState.SetMatchState(EMatchState.EndMatchTransition);
                }

                break;
            }
            case EMatchState.InMatch:
            {
                // This is the only state that reads controller inputs. They are read before the
                // frame so the frame uses this step's input. FramesPassed is not counted here;
                // round length comes from GameState.TicksRemaining instead.
                UpdateControllerInputs();
                UpdateGameFrame();
                // Handles the timer running out; knockouts end the round separately through
                // OnCharacterHealthUpdate.
                if (GameState.TicksRemaining <= 0)
                {
                    OnRoundEnded();
                }
                break;
            }
            case EMatchState.EndMatchTransition:
            {
                UpdateGameFrame();
            
                if (FramesPassed++ >= EndMatchTransitionFrameCount)
                {
                    ReturnToLobbyAfterMatchEnd();
                }

                break;
            }
            // While paused nothing ticks and FramesPassed holds its value until PauseGame switches
            // back to InMatch.
            case EMatchState.GamePaused:
            default:
                break; // do nothing 
        }
    }

    /// <summary>
    /// Deactivating the game object stops Unity from calling FixedUpdate on it, so no match state
    /// keeps ticking after the return.
    /// </summary>
    public virtual void ReturnToLobbyAfterMatchEnd()
    {
        EHGameInstance.Instance.LoadLevel(CharacterSelectReturnToScene);
        gameObject.SetActive(false);
    }

    protected virtual void InitializeInputDelay()
    {
        // The delay is static, so each initialized mode resets it to the default for all
        // controllers.
        EHBaseController.InputButtonDelay = EHBaseController.DefaultInputButtonDelay;
    }

    protected virtual void UpdateControllerInputs()
    {
        UpdateControllerInputs_Internal();
    }
    
    /// <summary>
    /// Runs in this order: actor tickables (skipping any whose behaviour is inactive or disabled),
    /// physics, hitboxes, game state, camera, HUD, and last the pending tickables. As a result,
    /// anything spawned during this frame starts ticking on the next one.
    /// </summary>
    public virtual void UpdateGameFrame()
    {
        for (int i = 0; i < TickableActorList.Count; i++)
        {
            if (TickableActorList[i].Tickable.BaseBehaviour.isActiveAndEnabled)
            {
                TickableActorList[i].Tickable.Tick();
            }
        }

        EHGameInstance.Instance.PhysicsManager.TickManager();
        EHGameInstance.Instance.HitboxManager.TickManager();
        EHGameInstance.Instance.GameState.TickGameState();
        MainGameCamera.TickCamera();
        EHGameInstance.Instance.GameHUD.TickHUD();
        AddPendingTickableComponents();
    }

    protected void UpdateControllerInputs_Internal()
    {
        List<EHBaseController> ControllersList = GameState.PlayerControllers;
        for (int i = 0; i < ControllersList.Count; i++)
        {
            ControllersList[i].TickInput();
        }
    }

    /// <summary>
    /// FrameAdded is read after TickGameState has already run for this frame.
    /// </summary>
    private void AddPendingTickableComponents()
    {
        if (PendingTickableActorList.Count > 0)
        {
            foreach (ITickable Actor in PendingTickableActorList)
            {
                TickableActorList.Add(new FTickableWrapper() { Tickable = Actor, FrameAdded = GameState.r_CurrentFrame });
            }

            PendingTickableActorList.Clear();
        }
    }
    
    #endregion

    #region Load Game 

    /// <summary>
    /// Resets the input delay, spawns the match from the game instance's config, then hooks
    /// OnMatchStateChanged and creates the holder that backs FramesPassed.
    /// </summary>
    public override void InitializeGameMode(FWorldSettings WorldSettings)
    {
        base.InitializeGameMode(WorldSettings);

        InitializeInputDelay();
        LoadFromMatchConfig(EHGameInstance.Instance.GameConfig, WorldSettings);

        GameState.OnCurrentGameStateChanged += OnMatchStateChanged;
        
        gameModeStateHolder = new EHLocalGameMode.GameModeStateHolder();
    }

    protected virtual void LoadFromMatchConfig(EHMatchConfig gameConfig, FWorldSettings WorldSettings)
    {
        GameWorldSettings = GameObject.FindObjectOfType<EHGameWorld>();
        FSpawnPointData SpawnPointData = GetSpawnPointData();
        EHCameraSpawnPoint CameraSpawn = SpawnPointData.CameraSpawnPoint; 
        
        int SpawnPointCount = 0;

        // SpawnPointCount advances for every config slot, including slots with no controller, so
        // each player's spawn point matches its slot. For example, with slots [empty, P], P spawns
        // at point 1.
        foreach (FPlayerMatchConfig playerConfig in gameConfig.PlayerConfigs)
        {
            if (playerConfig.CharacterController == null)
            {
                SpawnPointCount++;
                continue;
            }

            EHSpawnPoint CharacterSpawn = SpawnPointData.CharacterSpawnPoints[SpawnPointCount]; 
            
            EHBaseController controller = InstantiateObject<EHBaseController>(playerConfig.CharacterController, CharacterSpawn.transform.position);
            
            EHCharacterData CharacterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(playerConfig.CharacterId); 
            if (CharacterData == null)
            {
                Debug.LogError("Could not find " + playerConfig.CharacterId + " in our DataTable");
            }

            // The character is placed at its controller's position, which is the spawn point.
            EHPlayableCharacter playableCharacter = InstantiateObject<EHPlayableCharacter>(CharacterData.CharacterToLoad, controller.transform.position);
            
            // The controller and the player state reference each other. The player state is
            // initialized only after the character is fully set up.
            EHPlayerState playerState = InstantiateObject(WorldSettings.PlayerState, Vector2.zero);
            controller.PlayerState = playerState;
            playerState.OwningController = controller;

            playableCharacter.PossessCharacter(controller);
            // PlayerId 0 draws as Player1; any other id draws as Player2.
            playableCharacter.ActorStateMachine.SetDrawOrder((playerConfig.PlayerId == 0) ? EDrawOrder.Player1 : EDrawOrder.Player2);

            EHCharacterDamageableComponent characterHealth = playableCharacter.CharacterDamageComponent; 
            // Each character's health changes are routed to OnCharacterHealthUpdate, which can end
            // the round.
            characterHealth.r_OnHealthUpdatedEvent += OnCharacterHealthUpdate;
            playableCharacter.MovementComponent.r_IsFacingLeft = CharacterSpawn.IsFacingLeft;
            
            playableCharacter.CharacterPalette.AssignColorPalette(CharacterData.Id, playerConfig.ColorPalette);

            playerState.Initialize();
            EHGameInstance.Instance.GameState.AddPlayerController(controller);
            SpawnPointCount++;
        }

        // Created through the overridden InstantiateObject, so the camera's components are tracked
        // like those of any spawned actor.
        MainGameCamera = InstantiateObject<EHFollowCamera>(CameraSpawn.CameraTypeToSpawn, CameraSpawn.transform.position);

        // The spawn pool is registered before it is initialized. This mode, the game state, and
        // the hitbox and physics managers are registered next, and then StartIntro starts the
        // match.
        AddSerializable(EHGameInstance.Instance.SpawnPoolManager);
        EHGameInstance.Instance.SpawnPoolManager.InitializeSpawnPool();

        AddSerializable(this);
        AddSerializable(GameState);
        AddSerializable(EHGameInstance.Instance.HitboxManager);
        AddSerializable(EHGameInstance.Instance.PhysicsManager);
        
        StartIntro();
    }

    /// <summary>
    /// Only InMatch and GamePaused react; presses in any other state are ignored.
    /// </summary>
    public virtual void PauseGame(int PlayerNum)
    {
        switch (EHGameInstance.Instance.GameState.r_MatchState)
        {
            case EMatchState.InMatch:
            {
                EHGameInstance.Instance.GameState.SetMatchState(EMatchState.GamePaused, false);
                EHGameInstance.Instance.GameHUD.PushScene(PauseMenuSceneName);
                // The cast assumes PushScene made the pause scene the active scene.
                EHPauseScreen PauseScreen = (EHPauseScreen)EHGameInstance.Instance.GameHUD.ActiveScene;
                PauseScreen.AssignPlayerControllerFromPlayerNum(PlayerNum);
                break;
            }
            case EMatchState.GamePaused:
            {
                // Resumes only when the pause screen is on top, so a press while another scene is
                // stacked over it does nothing.
                if (EHGameInstance.Instance.GameHUD.ActiveScene is EHPauseScreen)
                {
                    EHGameInstance.Instance.GameState.SetMatchState(EMatchState.InMatch, false);
                    EHGameInstance.Instance.GameHUD.PopScene(PauseMenuSceneName);
                }
                break;
            }
        }
    }

    public virtual void TrainingResetMatch()
    {
        ResetGameForRound();
    }

    /// <summary>
    /// Walks the list from the end, removing entries added at or after FrameToReturn and stopping
    /// at the first older one. For example, with FrameAdded values 5, 8, 8, 12 and FrameToReturn 8,
    /// the last three entries are removed.
    /// </summary>
    private void DeleteTickableComponentsFromFrame(int FrameToReturn)
    {
        for (int i = TickableActorList.Count - 1; i >= 0; i--)
        {
            if (TickableActorList[i].FrameAdded >= FrameToReturn)
            {
                TickableActorList.RemoveAt(i);
                continue;
            }
            
            break;
        }
    }

    /// <summary>
    /// Uses the same backward walk over ActiveActors, comparing FrameCreated, and also destroys
    /// each removed actor's game object. It stops at the first actor created before the frame.
    /// </summary>
    private void DeleteActorsFromFrame(int FrameToReturn)
    {
        for (int i = ActiveActors.Count - 1; i >= 0; i--)
        {
            if (ActiveActors[i].FrameCreated >= FrameToReturn)
            {
                Destroy(ActiveActors[i].gameObject);
                ActiveActors.RemoveAt(i);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Tickable children are queued rather than added at once, so they start ticking after the
    /// current UpdateGameFrame ends. Every ISerializable child is handed to AddSerializable.
    /// </summary>
    public override T InstantiateObject<T>(T Actor, FVector2 Position)
    {
        T newActor = base.InstantiateObject(Actor, Position);

        if (newActor is EHActor BaseActor)
        {
            ActiveActors.Add(BaseActor);
        }
        
        ITickable[] TickableComponents = newActor.GetComponentsInChildren<ITickable>();
        
        foreach (ITickable TickableComponent in TickableComponents)
        {
            PendingTickableActorList.Add(TickableComponent);
        }
        
        ISerializable[] Serializables = newActor.GetComponentsInChildren<ISerializable>();
        foreach (ISerializable ActorSerializable in Serializables)
        {
            AddSerializable(ActorSerializable);
        }
        
        return newActor;
    }

    /// <summary>
    /// Built only from TickableActorList, so actors whose components are still pending this frame
    /// are not included.
    /// </summary>
    public List<EHActor> GetAllSpawnedActors()
    {
        List<EHActor>  actors = new List<EHActor>();
        foreach (var tickable in TickableActorList)
        {
            if (tickable.Tickable.BaseBehaviour is EHActor actor)
            {
                actors.Add(actor);
            }
        }

        return actors;
    }
    
    public virtual void StartIntro()
    {

        // The cheat flag skips PreGame and Intro and goes straight to RoundStart.
        GameState.SetMatchState(EHCheatComponent.SkipMatchIntro?EMatchState.RoundStart:EMatchState.PreGame);
    }

    /// <summary>
    /// Runs on every state-change event, so each state's frame window starts from zero.
    /// </summary>
    private void OnMatchStateChanged(EHGameState.EMatchState MatchState, EHGameState.EMatchState OldState)
    {
        FramesPassed = 0;
        
        if (MatchState == EHGameState.EMatchState.EndWinPose)
        {
            // Every player at or above TotalRoundsToWin plays the win, so after a drawn final
            // round both players can.
            foreach (EHBaseController Player in GameState.PlayerControllers)
            {
                if (Player.PlayerState.r_RoundsWon >= GameState.TotalRoundsToWin)
                {
                    Player.PossessedCharacter.OnCharacterWin();
                }
            }
        }
    }

    /// <summary>
    /// Called midway through EndRoundTransition and by TrainingResetMatch. When
    /// IgnoreResetGameState is set, the game state is left as it is and only its OnResetRound
    /// listeners are invoked.
    /// </summary>
    public void ResetGameForRound(bool IgnoreResetGameState = false)
    {
        FSpawnPointData SpawnPointData = GetSpawnPointData();
        MainGameCamera.r_Position = SpawnPointData.CameraSpawnPoint.transform.position;

        if (!IgnoreResetGameState)
        {
            GameState.ResetForRound();
        }
        else
        {
            GameState.OnResetRound?.Invoke();
        }
        
        // The i-th controller goes to the i-th spawn point. The cinematic UI is cleared inside the
        // loop, so it is cleared once per player.
        for (int i = 0; i < GameState.PlayerControllers.Count; i++)
        {
            EHPlayableCharacter Character = GameState.PlayerControllers[i].PossessedCharacter;
            Character.ResetPlayerCharacter();

            EHSpawnPoint CharacterSpawn = SpawnPointData.CharacterSpawnPoints[i];
            Character.r_Position = CharacterSpawn.transform.position;
            Character.MovementComponent.SetIsFacingLeft(CharacterSpawn.IsFacingLeft);
            ((EHGameHUD)EHGameInstance.Instance.GameHUD).GetCinematicUI().SetState(EHCinematicUI.ECinematicState.None);
        }
    }

    /// <summary>
    /// Always returns the Center region here; because the method is virtual, derived modes can
    /// override it.
    /// </summary>
    protected virtual FSpawnPointData GetSpawnPointData()
    {
        return GameWorldSettings.GetSpawnPointDataByRegion(ESpawnRegion.Center);
    }

    #endregion Load Game 

    #region GameRules

    /// <summary>
    /// Ignored outside InMatch, so hits during the end phases never score another round. The early
    /// return stops a double knockout from ending the round twice in one call.
    /// </summary>
    private void OnCharacterHealthUpdate(FHitData HitData)
    {
        if (GameState.r_MatchState != EMatchState.InMatch)
        {
            return;
        }

        for (int i = 0; i < GameState.PlayerControllers.Count; i++)
        {
            if (GameState.PlayerControllers[i].PossessedCharacter.CharacterDamageComponent.r_Health <= 0)
            {
                OnRoundEnded();
                return;
            }
        }
    }
    
    /// <summary>
    /// Uses the controllers at indexes 0 and 1. Higher remaining health wins the round; equal
    /// health, including a double knockout, gives both players a round. For example, with
    /// TotalRoundsToWin at 2 and both players on 1, a draw takes both to 2, so the match ends and
    /// both win poses play.
    /// </summary>
    private void OnRoundEnded()
    {
        EHPlayerState PlayerOne = GameState.GetPlayerControllerByIndex(0).PlayerState;
        EHPlayerState PlayerTwo = GameState.GetPlayerControllerByIndex(1).PlayerState;

        EHPlayableCharacter PlayerOneCharacter = GameState.GetPlayerControllerByIndex(0).PossessedCharacter;
        EHPlayableCharacter PlayerTwoCharacter = GameState.GetPlayerControllerByIndex(1).PossessedCharacter;

        int PlayerOneHealth = PlayerOneCharacter.GetHealth();
        int PlayerTwoHealth = PlayerTwoCharacter.GetHealth();

        if (PlayerOneHealth > PlayerTwoHealth)
        {
            PlayerOne.IncrementPlayerWonRound();
        } else if (PlayerTwoHealth > PlayerOneHealth)
        {
            PlayerTwo.IncrementPlayerWonRound();
        }
        else
        {
            PlayerOne.IncrementPlayerWonRound();
            PlayerTwo.IncrementPlayerWonRound();
        }

        GameState.IncrementTotalRounds();

        List<EHBaseController> PlayerControllers = GameState.PlayerControllers;
        foreach (EHBaseController PlayerController in PlayerControllers)
        {
            if (PlayerController.PlayerState.r_RoundsWon >= GameState.TotalRoundsToWin)
            {
                // The first player found at the win count sends the match to EndMatch; otherwise
                // EndRound leads into another round.
                GameState.SetMatchState(EMatchState.EndMatch);
                return;
            }
        }

        GameState.SetMatchState(EMatchState.EndRound);
    }
    
    public virtual void AddSerializable(ISerializable Serializable)
    {
        
    }

    /// <summary>
    /// Returns the live holder object itself, not a snapshot.
    /// </summary>
    public EHStateHolder SaveStateHolder()
    {
        return gameModeStateHolder;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        // The as cast leaves the holder null when ReloadState is of any other type.
        gameModeStateHolder = ReloadState as EHLocalGameMode.GameModeStateHolder;
    }

    #endregion GameRules
}
