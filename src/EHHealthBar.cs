/*
 * Two-layer health bar for one character. The top slider tracks current health immediately. The
 * bottom slider holds the earlier value and drains toward current health once the opponent's combo
 * resets. InitializeHealthBar binds to the character's damageable component, its training reset
 * event, its burst meter and the opponent's combo reset. Tick, driven through ITickable, moves the
 * bottom slider. The drain state lives in a HealthStateHolder, so saving and loading state carries
 * it and the bar resumes where it was.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Health Bar to be controlled entirely by UI, this way we have more control over how the actual health looks like
// Receives inputs from associated character to update proper moment
public class EHHealthBar : MonoBehaviour, ITickable, ISerializable
{
    /// <summary>
    /// State that survives save and load: whether the bottom bar is draining, and the health value
    /// it drains to.
    /// </summary>
    public class HealthStateHolder : EHStateHolder
    {
        public bool IsMovingTowardCurrentHealth;
        public int LastHealthUpdate;
    }

    HealthStateHolder healthStateHolder = new HealthStateHolder();

    [Tooltip("The display for our character actual remaining health")]
    [SerializeField]
    private EHSlider TopSliderBar;

    [Tooltip("The display for our character's potential remaining health")]
    [SerializeField]
    private EHSlider BottomSlider;

    [Header("Burst Values")]
    [Tooltip("Display to show when our burst mechanic is available")]
    [SerializeField]
    private EHSlider BurstSlider;

    [SerializeField]
    private Sprite MaxBurstSprite;

    [SerializeField]
    private Sprite ChargingBurstSprite;

    /// <summary>
    /// Reads and writes go through the holder, so a holder loaded by LoadStateHolder takes effect
    /// at once.
    /// </summary>
    bool r_MovingTowardCurrentHealth
    {
        get
        {
            return healthStateHolder.IsMovingTowardCurrentHealth;
        }
        set
        {
            healthStateHolder.IsMovingTowardCurrentHealth = value;
        }
    }

    [SerializeField]
    float HealthDecrementRate = 1000;
    int r_LastHealthUpdate
    {
        get
        {
            return healthStateHolder.LastHealthUpdate;
        }
        set
        {
            healthStateHolder.LastHealthUpdate = value;
        }
    }

    EHDamageableComponent CachedCharacterDamageComponent;

    /// <summary>
    /// Set by the training reset event and consumed by the next health update.
    /// </summary>
    bool Training_ResetHealth;
    /////////////////////////////////////
    // ~ Public Functions

    public void InitializeHealthBar(EHPlayableCharacter Character)
    {
        if(Character == null)
        {
            Debug.LogWarning("Character was null.....");
            return;
        }

        EHDamageableComponent CharacterDamageableComponent = Character.GetComponent<EHDamageableComponent>();
        if (CharacterDamageableComponent == null)
        {
            Debug.LogWarning("Character '" + Character.name + "' did not have a Damageable Component attached. Cannot track health in UI component");
            return;
        }

        // Bind Events
        CachedCharacterDamageComponent = CharacterDamageableComponent;

        CharacterDamageableComponent.r_OnHealthUpdatedEvent += OnCharacterHealthUpdated;
        // Both sliders start at current health out of max health.
        TopSliderBar.SetMaxValue(CharacterDamageableComponent.GetMaxHealth());
        TopSliderBar.SetValue(CharacterDamageableComponent.r_Health);

        BottomSlider.SetMaxValue(CharacterDamageableComponent.GetMaxHealth());
        BottomSlider.SetValue(CharacterDamageableComponent.r_Health);

        EHPlayerState CharacterPlayerState = Character.CharacterController.PlayerState;

        EHCharacterDamageableComponent CharacterDamageComponent = Character.CharacterDamageComponent;
        CharacterDamageComponent.OnTrainingHealthReset += OnTrainingHealthReset;

        // Burst Slider
        BurstSlider.SetMaxValue((int)EHPlayerState.MaxBurst);
        // Applied once here so the meter is correct before the first burst event arrives.
        OnBurstMeterUpdated((int)CharacterPlayerState.r_TotalBurst);
        CharacterPlayerState.OnBurstUpdated += OnBurstMeterUpdated;

        // This controller is the opponent to this health bar, their events control the updating from chip health to current health
        EHBaseController OpponentController = EHGameInstance.Instance.GameState.GetOpponentController(CharacterPlayerState.OwningController);
        OpponentController.PlayerState.OnComboCountReset += OnComboResetValue;
    }

    public void OnCharacterHealthUpdated(FHitData HitData)
    {
        // The top bar follows health at once; the bottom bar is left behind to show the chunk just
        // lost.
        TopSliderBar.SetValue(CachedCharacterDamageComponent.r_Health);

        // Make sure value bar is at minimum this value
        if (BottomSlider.GetValue() < TopSliderBar.GetValue())
        {
            BottomSlider.SetValue(TopSliderBar.GetValue());
        }

        // After a training reset the bottom bar jumps to max and any drain is cancelled.
        if (Training_ResetHealth)
        {
            BottomSlider.SetValue(CachedCharacterDamageComponent.GetMaxHealth());
            Training_ResetHealth = false;
            r_MovingTowardCurrentHealth = false;
        }
    }

    private void OnBurstMeterUpdated(float BurstValue)
    {
        BurstSlider.SetValue((int)BurstValue);
        // The charging sprite shows below MaxBurst, and the max sprite shows at or above it.
        BurstSlider.SetFillImage(BurstValue < EHPlayerState.MaxBurst ? ChargingBurstSprite : MaxBurstSprite);
    }

    public void Tick()
    {
        if (r_MovingTowardCurrentHealth)
        {
            int BottomHealth = BottomSlider.GetValue();
            int TopHealth = r_LastHealthUpdate;

            // Example: bottom 5000, target 3200 and rate 1000 give 4000, then 3200 on the next
            // tick, where the drain stops.
            int NewBottomHealth = (int)Mathf.MoveTowards(BottomHealth, TopHealth, HealthDecrementRate);
            BottomSlider.SetValue(NewBottomHealth);

            // MoveTowards never overshoots, so the drain ends exactly on the target.
            if (NewBottomHealth <= TopHealth)
            {
                r_MovingTowardCurrentHealth = false;
            }
        }
    }

    void OnComboResetValue()
    {
        // The drain starts when the opponent's combo ends.
        r_MovingTowardCurrentHealth = true;
        // While a training reset is pending the target keeps its old value; the next health update
        // cancels the drain anyway.
        if (!Training_ResetHealth)
        {
            r_LastHealthUpdate = CachedCharacterDamageComponent.r_Health;
        }
    }

    void OnTrainingHealthReset()
    {
        Training_ResetHealth = true;
    }

    #region ITickable
    MonoBehaviour ITickable.BaseBehaviour { get { return this; } }
    #endregion

    #region State Saving
    public void LoadStateHolder(EHStateHolder ReloadedState)
    {
        // Replaces the live holder so the properties read the reloaded values; 'as' yields null
        // for a holder of any other type.
        healthStateHolder = ReloadedState as HealthStateHolder;
    }

    public EHStateHolder SaveStateHolder()
    {
        // Returns the live holder rather than a copy, so later changes show in it.
        return healthStateHolder;
    }
    #endregion
}
