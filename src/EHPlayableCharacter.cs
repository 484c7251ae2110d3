/*
 * Base class for a fighter that a controller drives. Awake gathers its sibling components, loads
 * its attack table from character data looked up by CharacterId, and hooks the death event. Start
 * finds the opponent through the game state, and Tick turns the character to face that opponent.
 * Stats and the attacking flag live in a PlayableCharacterStateHolder, so they are saved and
 * rewound with the rest of the actor state. PossessCharacter must run before Start, because Start
 * looks up the opponent through CharacterController; the meter subscription it adds keeps the
 * animator's EXBars value in step with the player's meter.
 */
using VeldeTra.ProjectHolo;
using VeldeTra.Training;
using UnityEngine;
using VeldeTra.ProjectHolo.CharacterComponent;
using VeldeTra.ProjectHolo.Core;
using VeldeTra.ProjectHolo.Effects;
using VeldeTra.ProjectHolo.Physics;
using UnityEngine.Events;


public class EHPlayableCharacter : EHActor, ITickable
{
    public UnityAction OnCharacterResetEvent;
    /// <summary>
    /// Animator parameter names are hashed once here, so later calls pass ints instead of strings.
    /// </summary>
    private static readonly int Anim_CharacterWin = Animator.StringToHash("Win");
    private static readonly int Anim_MeterCount = Animator.StringToHash("EXBars");
    /// <summary>
    /// Extends the actor state with the fields that must rewind along with a character.
    /// </summary>
    protected class PlayableCharacterStateHolder : ActorStateHolder
    {
        public FCharacterStatData[] CharacterStats;

        public bool IsAttacking;
    }

    /// <summary>
    /// These values index into r_CharacterStats; Size comes last, so its value, 3, is the count of
    /// the stats before it.
    /// </summary>
    public enum ECharacterStats : byte
    {
        Health,
        MaxHealth,
        Stamina,
        Size
    }

    /** Current Player Controller */
    public EHBaseController CharacterController { get; private set; }
    public EHBoxCollider2D BoxCollider2D { get; private set; }
    public EHCharacterAttackComponent AttackComponent { get; private set; }
    public EHCharacterDamageableComponent CharacterDamageComponent { get; private set; }
    public EHPlayableCharacter CachedOpponent { get; private set; }

    public EHMovementComponent MovementComponent { get; private set; }
    public EHCharacterPalette CharacterPalette { get; private set; }
    
    public EHCharacterInputComponent CharacterInputComponent { get; private set; }
    public EHProjectileLaunchComponent ProjectileLaunchComponent { get; private set; }
    private PlayableCharacterStateHolder playableCharacterStateHolder;

    [SerializeField] private EHEffect EXEffect; 
    
    /// <summary>
    /// Reads and writes go straight to the current state holder, so loading a state at once changes
    /// which stats are seen.
    /// </summary>
    public FCharacterStatData[] r_CharacterStats
    {
        get { return playableCharacterStateHolder.CharacterStats; }
        set { playableCharacterStateHolder.CharacterStats = value; }
    }

    public bool IsAttacking
    {
        get { return playableCharacterStateHolder.IsAttacking; }
        set { playableCharacterStateHolder.IsAttacking = value; }
    }
    
    [Tooltip("The character id associated with our character. Can be used to gather information from various tables")]
    [SerializeField] private string CharacterId;

    [SerializeField] private ECharacterType CharacterType;

    protected override void Awake()
    {
        base.Awake();
        
        /** Grab Our Box Collider here for easy access */
        BoxCollider2D = GetComponent<EHBoxCollider2D>();
        AttackComponent = GetComponent<EHCharacterAttackComponent>();
        
        // The damage component is only cast when one exists.
        if (DamageComponent)
        {
            CharacterDamageComponent = (EHCharacterDamageableComponent)DamageComponent;
        }

        EHCharacterData characterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(CharacterId);
        MovementComponent = GetComponent<EHMovementComponent>();
        CharacterPalette = GetComponent<EHCharacterPalette>();
        CharacterInputComponent = GetComponent<EHCharacterInputComponent>();
        
        
        /** Grab State Holders */
        playableCharacterStateHolder = (PlayableCharacterStateHolder)actorStateHolder;
        ProjectileLaunchComponent = GetComponent<EHProjectileLaunchComponent>();
     
        
        // If no data is found for CharacterId, the attack table is left unset.
        if (characterData != null)
        {
            AttackComponent.SetCharacterAttackTable(characterData.CharacterAttackTable);
        }

        /** Bind Events */
        CharacterDamageComponent.r_OnDeadEvent += OnCharacterDeadEvent;

        InitializeTrainingHitstunMeter();
    }

    /** By this point, all characters should've been initialized and we can set up any
     * references to an opponent */
    protected virtual void Start()
    {
        // This depends on PossessCharacter having set CharacterController before Start runs.
        EHBaseController opponentController = EHGameInstance.Instance.GameState.GetOpponentController(CharacterController);
        if (opponentController == null)
        {
            Debug.LogError("Opponent Controller was not valid");
            return;
        }
        CachedOpponent = opponentController.PossessedCharacter;

        // A missing shadow only logs a warning; otherwise the shadow is told which character it
        // follows.
        EHCharacterShadow characterShadow = GetComponentInChildren<EHCharacterShadow>();
        if (characterShadow)
        {
            characterShadow.AssociatedCharacter = this;
            /** Remove Parenting so we don't rotate together */
            characterShadow.transform.SetParent(null);

        }
        else
        {
            Debug.LogWarning("No Character Shadow was set up for " + name);
        }
    }

    public virtual void Tick()
    {
        // The facing check runs on every tick, so the character turns as soon as the opponent
        // crosses over.
        CheckOpponentDirection();
    }

    protected override SceneComponentState InitializeActorStateHolder()
    {
        return new PlayableCharacterStateHolder();
    }

    /** Should generally be called on initializing the board */
    public void PossessCharacter(EHBaseController CharacterController)
    {
        // The controller and character are linked both ways before the controller is notified, so
        // its handler can already reach PossessedCharacter.
        this.CharacterController = CharacterController;
        CharacterController.PossessedCharacter = this;
        CharacterController.OnCharacterWasPossessed();

        EHPlayerState PlayerState = CharacterController.PlayerState;
        // From here on, every meter change updates the EXBars animator value through
        // OnMeterUpdated.
        PlayerState.OnMeterUpdated += OnMeterUpdated;
    }

    public string GetCharacterId()
    {
        return CharacterId;
    }

    
    /** Checks the opponent to determine what direction we should be in relative to them */
    public void CheckOpponentDirection(bool ForceChangeDirection = false)
    {
        // For example, an opponent at X 3 and this character at X 5 give distX -2, so a character
        // facing right turns left; a distX of 0 never changes facing.
        float distX = CachedOpponent.r_Position.X - r_Position.X;
     
        /** If we are currently facing left, and the opponent is to the right of us */
        if (MovementComponent.r_IsFacingLeft)
        {
            if (distX > 0.0f)
            {
                MovementComponent.SetIsFacingLeft(false, ForceChangeDirection);
            }
           
        }
        else
        {
            /** Not facing left, opponent is to the left of us */
            if (distX < 0.0f)
            {
                MovementComponent.SetIsFacingLeft(true, ForceChangeDirection);
            }
          
        }
        
    }
    
    /** Getters */
    public int GetCharacterStatInt(byte CharacterStat)
    {
        // An index past the end of the stat array logs a warning and reads as 0 instead of
        // throwing.
        if (CharacterStat < 0 || CharacterStat >= r_CharacterStats.Length)
        {
            Debug.LogWarning("Invalid stat was passed in");
            return 0;
        }
            

        return r_CharacterStats[CharacterStat].Value;
    }
    
    /** Setters */
    public void SetCharacterStatInt(byte CharacterStat, int Value)
    {
        // An out-of-range index logs a warning and leaves every stat unchanged.
        if (CharacterStat < 0 || CharacterStat >= r_CharacterStats.Length)
        {
            Debug.LogWarning("Invalid Stat was passed in");
            return;
        }
            
        
        r_CharacterStats[CharacterStat].Value = Value;
    }


    public void SetLocationIgnoreSweep(FVector2 Location)
    {
        // Setting r_Position moves the transform directly, then the collider is refreshed at the
        // new spot, with no sweep between the old and new positions.
        r_Position = Location;
        BoxCollider2D?.UpdateColliderSize();
        
    }

    public int GetHealth()
    {
        // Current health comes from the damage component, while the maximum below is a stat.
        return CharacterDamageComponent.r_Health;
    }
    
    public int GetMaxHealth()
    {
        // This reads index 1 directly, skipping the range check in GetCharacterStatInt.
        return r_CharacterStats[(int)ECharacterStats.MaxHealth].Value;
    }
    
    public void SetMaxHealth(int Value)
    {
        SetCharacterStatInt((int)ECharacterStats.MaxHealth, Value);
    }
    public int GetStamina()
    {
        return r_CharacterStats[(int)ECharacterStats.Stamina].Value;
    }
    
    public void SetStamina(int Value)
    {
        SetCharacterStatInt((int)ECharacterStats.Stamina, Value);
    }

    public ECharacterType GetCharacterType()
    {
        return CharacterType;
    }

    public void ResetPlayerCharacter()
    {
        // Returns the character to its starting condition; restoring white undoes the gray tint
        // set on death.
        ActorStateMachine.ResetToDefault();
        SpriteComponent.material.SetColor("_Color", Color.white);
        ActorPhysics.r_Velocity = Vector2.zero;
        CharacterDamageComponent.ResetDamageComponent();
        EffectManagerComponent.RemoveAllEffects();
        CharacterController.PlayerState.ResetComboCount();
        /** 0 Out Meter */
        CharacterController.PlayerState.IncrementMeter(0, EMeterType.NoAdjustment);
        CharacterInputComponent.ResetCharacterInput();
        // Raised last, so listeners see the fully reset character.
        OnCharacterResetEvent?.Invoke();
    }
    
    public void OnCharacterBurst()
    {
        MovementComponent.OnAirStopMovement(); /** Force Gravity Calculation  */
        EffectManagerComponent.RemoveEffectByType(EEffectType.Knockback);  /** Remove knockback to reset position */
        CharacterController.PlayerState.ResetBurst();   /** Reset Burst, but do not add */
  
    }

    public bool CanCharacterBurst()
    {
        return CharacterController.PlayerState.IsBurstAvailable();
    }

    /** Notifier for animation when we actually hard land */
    public void OnHardLanding()
    {
        /** Just a lame way to grab current game mode as local  */
        ((EHLocalGameMode)EHGameInstance.Instance.GameMode).MainGameCamera.StartCameraShake();
    }
    
    /** Events */
    private void OnCharacterDeadEvent(EHAttackComponent Instigator)
    {
        // Grays the sprite to 40% brightness; ResetPlayerCharacter sets it back to white.
        SpriteComponent.material.SetColor("_Color", new Color(.4f, .4f, .4f, 1.0f));
    }   

    /** Called whenever the game decides to add onto our meter. Need to ensure to set animation variable for meter to adjust
     * our animation based on meter */
    private void OnMeterUpdated(float CurrentMeter)
    {
        // The meter is a float, but the animator gets a whole bar count from MeterToBars.
        ActorStateMachine.SetInteger(Anim_MeterCount, EHPlayerState.MeterToBars(CurrentMeter));
    }
    
    /** Animation Notify */
    public void OnBeginEXMove(int BarsToUse)
    {
        // The effect comes from the spawn pool and is applied after BarsToUse bars are requested
        // from the meter.
        EHEffect SpawnedEXEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHEffect>(EXEffect);
        CharacterController.PlayerState.AttemptUseMeter(BarsToUse);
        EffectManagerComponent.ApplyEffect(SpawnedEXEffect);
    }

    public FVector2 GetActorCenterPoint()
    {
        return BoxCollider2D.GetCenterPosition();
    }

    public virtual void OnCharacterWin()
    {
        ActorStateMachine.SetTrigger(Anim_CharacterWin, -1);
    }

    public void InitializeTrainingHitstunMeter()
    {
        // Outside training mode, no hitstun meter is created.
        if (EHGameInstance.Instance.GameMode is EHTrainingGameMode)
        {
            EHTrainingHitstunMeter HitstunMeter = Instantiate(
                ((EHTrainingGameMode)EHGameInstance.Instance.GameMode).GetTrainingHitstunMeter());
            // Parented at the character's origin, so the meter moves with it.
            HitstunMeter.transform.SetParent(transform);
            HitstunMeter.transform.localPosition = Vector3.zero;
            HitstunMeter.InitializeHistunMeter(this);
        }

    }

    public override void LoadStateHolder(EHStateHolder ReloadedState)
    {
        base.LoadStateHolder(ReloadedState);
        // The base call swaps in the reloaded holder; caching it again here stops r_CharacterStats
        // and IsAttacking from reading the old one.
        playableCharacterStateHolder = ReloadedState as PlayableCharacterStateHolder;
    }
}
