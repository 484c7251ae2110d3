using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class EHPlayerState : MonoBehaviour, ITickable, ISerializable
{
    /// <summary>
    /// Holds useful information about current combo count of this character, which can be useful to games implementing combo systems
    /// </summary>
    public struct FComboData
    {
        /// <summary>
        /// How many hits we've struck our opponent in the current combo chain
        /// </summary>
        public int ComboCount;

        /// <summary>
        /// How much cumulative damage we've struck our opponent for while attacking
        /// </summary>
        public int ComboDamage;
    }

    private class EHPlayerStateStateHolder : EHStateHolder
    {
        public int RoundsWon;
        public float TotalMeter;
        public float TotalBurst;
        public FComboData ComboData;
    }

    /// <summary>
    /// The controller that owns this player state
    /// </summary>
    public EHBaseController OwningController;

    private EHPlayerStateStateHolder PlayerStateStateHolder = new EHPlayerStateStateHolder();
    public int r_RoundsWon { get => PlayerStateStateHolder.RoundsWon; private set => PlayerStateStateHolder.RoundsWon = value; }
    public float r_TotalMeter { get => PlayerStateStateHolder.TotalMeter; private set => PlayerStateStateHolder.TotalMeter = value; }
    public float r_TotalBurst { get => PlayerStateStateHolder.TotalBurst; private set => PlayerStateStateHolder.TotalBurst = value; }
    public FComboData ComboData { get => PlayerStateStateHolder.ComboData; private set => PlayerStateStateHolder.ComboData = value; }

    public UnityAction<float> OnMeterUpdated;

    /// <summary>
    /// Fires whenever the owning player won a round
    /// Parameters is the current amount of rounds they've won
    /// </summary>
    public UnityAction<int> OnRoundWonEvent;
    public UnityAction<float> OnBurstUpdated;
    public UnityAction<FComboData> OnComboCountUpdated;
    public UnityAction OnComboCountReset;
    public UnityAction OnComboBreakStarted;
    public UnityAction<EEventNoticeType> OnEventNotice;

    public const int MaxMeterBars = 4;
    public const int MeterIncrements = 6000;
    
    public const float MaxBurst = 1000.0f;
    private int NumberOfFramesToFillBurst = 60 * 60;


    private int ComboTrackerIndex = 0;
    private int[] ComboMoveTracker = new int[4];

    private int ComboBreakCount = 0;
    private bool ComboBreakInitiated = false;

    [FormerlySerializedAs("ComboDecayManager")]
    [SerializeField] private EHComboManager ComboScaleManager;

    public void IncrementMeter(int MeterToAdd, EMeterType MeterType)
    {
        float MeterMultiplier = 0;
        switch (MeterType)
        {
            case EMeterType.HitConfirm:
                MeterMultiplier = 0.75f;
                break;
            case EMeterType.HitBlocked:
                MeterMultiplier = 0.2f;
                break;
            case EMeterType.WasHit:
                MeterMultiplier = 0.4f;
                break;
            case EMeterType.BlockedHit:
                MeterMultiplier = 0.2f;
                break;
            case EMeterType.NoAdjustment:
                MeterMultiplier = 1;
                break;
            default:
                Debug.LogWarning("MeterType not defined: " + MeterType.ToString());
                break;
        }

        r_TotalMeter = Mathf.Clamp(r_TotalMeter + (MeterMultiplier * MeterToAdd), 0, 24000);
        OnMeterUpdated?.Invoke(r_TotalMeter);
    }

    public void Initialize()
    {
        if(!OwningController)
        {
            return;
        }

        EHEffectManagerComponent EffectManager = OwningController.PossessedCharacter.EffectManagerComponent;
        EffectManager.r_OnEffectRemoved += OnHitstunEnd;
    }

    /// <summary>
    /// Sets our Meter value to the maximum meter total
    /// </summary>
    public void SetMeterToMax()
    {
        IncrementMeter(24000, EMeterType.NoAdjustment);
    }

    /// <summary>
    /// Attempt to use meter amount, will succeed if the user has enough meter for the request
    /// </summary>
    /// <param name="RequiredBars"></param>
    /// <returns></returns>
    public bool AttemptUseMeter(int RequiredBars)
    {
        if(RequiredBars <= 0)
        {
            return false;
        }

        if(MeterToBars(r_TotalMeter) >= RequiredBars)
        {
            r_TotalMeter -= (RequiredBars * MeterIncrements);
            OnMeterUpdated?.Invoke(r_TotalMeter);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Converts Meter units to bars to be appropriately used by UI
    /// </summary>
    /// <param name="Meter"></param>
    /// <returns></returns>
    public static int MeterToBars(float Meter)
    {
        return (int)(Meter / MeterIncrements);
    }

    /// <summary>
    /// Gives this player an additional round win
    /// </summary>
    /// <returns>The number of rounds won (playerstate)</returns>
    public int IncrementPlayerWonRound()
    {
        OnRoundWonEvent?.Invoke(++r_RoundsWon);
        return r_RoundsWon;
    }
    
    /// <summary>
    /// Resets Combo Count to 0 and fires OnComboCountReset
    /// </summary>
    public void ResetComboCount()
    {
        SetComboCount(0, 0);
        ComboTrackerIndex = 0;
        for (int i = 0; i < ComboMoveTracker.Length; i++)
        {
            ComboMoveTracker[i] = 0;
        }
        ComboBreakInitiated = false;
        ComboBreakCount = 0;

        OnComboCountReset?.Invoke();
    }
    
    /// <summary>
    /// Increments our current combo count and cumulative ComboDamage by HitBox after a successful hit to our opponent
    /// Fires OnComboCountUpdated
    /// </summary>
    public void IncrementComboCount(int AttackDamage, EHActor Instigator)
    {
        SetComboCount(ComboData.ComboCount + 1, ComboData.ComboDamage + AttackDamage);

        // Require the attack instigator to be the same as this class
        if(Instigator == OwningController.PossessedCharacter)
        {
            int AttackId = OwningController.PossessedCharacter.ActorStateMachine.GetCurrentAnimationId();
            
            // Dont start combo break twice
            if(ComboBreakInitiated)
            {
                return;
            }
            
            // Check we are attacking, and check if the attack we made has already been done recently (for combo breaking logic)
            if(AttackId != 0 && VerifyRepeatAttack(AttackId))
            {
                ComboBreakCount = ComboData.ComboCount;
                ComboBreakInitiated = true;
                OnComboBreakStarted?.Invoke();
            }
        }
    }

    /// <summary>
    /// returns true if we've attacked with the AttackId factoring recent history
    /// </summary>
    private bool VerifyRepeatAttack(int AttackId)
    {
        bool bIsCurrentJump = OwningController.PossessedCharacter.MovementComponent.r_IsInAir;
        
        // Is the most recent attack
        if(ComboMoveTracker[ComboTrackerIndex] == AttackId)
        {
            return false;
        }

        // Grounded attacks are checked against the whole recent history
        if(!bIsCurrentJump)
        {
            for(int i = 0; i < ComboMoveTracker.Length; i++)
            {
                if(ComboMoveTracker[i] == AttackId)
                {
                    return true;
                }
            }
        }
        
        ComboTrackerIndex = (ComboTrackerIndex + 1) % ComboMoveTracker.Length;
        ComboMoveTracker[ComboTrackerIndex] = AttackId;

        return false;
    }

    /// <summary>
    /// if combo break is in progress, gives the reduction in combo count
    /// </summary>
    /// <returns>reduction of combo after taking combo breaking into account</returns>
    public int GetComboBreakPenalty()
    {
        if(!ComboBreakInitiated)
        {
            return 0;
        }

        // Ensure we do at least one damage penalty if the combo-break is in progress
        return ComboData.ComboCount - ComboBreakCount + 1;
    }

    /// <summary>
    /// Increase the owner's current value of burst
    /// </summary>
    public void IncrementBurst(float BurstAmount)
    {
        SetBurstValue(r_TotalBurst + BurstAmount);
    }

    private void SetComboCount(int NewComboCount, int NewComboDamage)
    {
        ComboData = new FComboData()
        {
            ComboCount = NewComboCount,
            ComboDamage = NewComboDamage
        };
        
        OnComboCountUpdated?.Invoke(ComboData);
    }

    /// <summary>
    /// Returns whether or not we have consumed the total amount of Burst available to us
    /// </summary>
    public bool IsBurstAvailable()
    {
        return r_TotalBurst >= MaxBurst;
    }

    /// <summary>
    /// Consumes Burst, setting it to 0
    /// </summary>
    public void ResetBurst()
    {
        SetBurstValue(0);
    }

    /// <summary>
    /// Sets the players burst to their maximum amount
    /// </summary>
    public void SetBurstToMax()
    {
        SetBurstValue(MaxBurst);
    }

    /// <summary>
    /// Sets the burst value to the value provided
    /// </summary>
    /// <param name="NewBurstValue"></param>
    public void SetBurstValue(float NewBurstValue)
    {
        float OldValue = r_TotalBurst;
        r_TotalBurst = NewBurstValue;
        if(OldValue != r_TotalBurst)
        {
            OnBurstUpdated?.Invoke(r_TotalBurst);
        }
    }

    private void OnHitstunEnd(EEffectType EffectType)
    {
        if(EffectType != EEffectType.HitStun)
        {
            return;
        }

        EHGameInstance.Instance.GameState.GetOpponentController(OwningController).PlayerState.ResetComboCount();
    }

    protected void Awake()
    {
        SetBurstValue(MaxBurst);
    }

    public void Tick()
    {
        SetBurstValue(Mathf.Clamp(r_TotalBurst + MaxBurst / NumberOfFramesToFillBurst, 0, MaxBurst));
    }

    public MonoBehaviour BaseBehaviour { get => this; }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        PlayerStateStateHolder = (EHPlayerStateStateHolder)ReloadState;
    }

    public EHStateHolder SaveStateHolder()
    {
        return PlayerStateStateHolder;
    }

    public float GetComboHitScale()
    {
        return ComboScaleManager.GetComboDecay(ComboData.ComboCount);
    }
}
