/*
 * Shows a bar for a playable character's remaining hitstun in training mode. Effect add and remove
 * events set or clear the tracked hitstun effect and show or hide the bar sprite, and LateUpdate
 * sizes and colors the bar from the frames left. The training hitstun setting toggles the whole
 * meter object, while hitstun itself toggles only the child sprite. InitializeHistunMeter supplies
 * the character, so it must run before hitstun events can arrive.
 */
using VeldeTra.ProjectHolo.Physics;
using UnityEngine;

public class EHTrainingHitstunMeter : MonoBehaviour 
{
    /// <summary>
    /// 12 frames make one world unit, so the 3-unit cap below corresponds to 36 frames.
    /// </summary>
    private const int CountPerUnit = 12;
    private const int MaxFrames = 36;

    [SerializeField]
    private Color DefaultColor = Color.green;

    [SerializeField]
    private Color LessThan10Color = Color.yellow;

    [SerializeField]
    private Color LessThan5Color = Color.red;

    private SpriteRenderer MeterSpriteRenderer;
    private EHPlayableCharacter CachedCharacter;
    
    private EHHitstunEffect CurrentEffect;

    private void OnEffectAdded(EEffectType EffectType) 
    {
        if (EffectType == EEffectType.HitStun) 
        {
            // Looks up the effect rather than receiving it, taking the first hitstun effect found
            // on the character.
            CurrentEffect = (EHHitstunEffect)CachedCharacter.EffectManagerComponent.GetFirstEffectOfType(EEffectType.HitStun);
            MeterSpriteRenderer.gameObject.SetActive(true);
        }
    }

    private void OnEffectRemoved(EEffectType EffectType) 
    {
        if (EffectType == EEffectType.HitStun) 
        {
            CurrentEffect = null;
            MeterSpriteRenderer.gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        EHGameUserSettings gameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        gameUserSettings.OnTrainingOptionsChanged += OnTrainingSettingsUpdated;

        MeterSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void OnDestroy()
    {
        if (!EHGameInstance.Instance) {
            return;
        }

        EHGameUserSettings gameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        if (gameUserSettings != null)
        {
            gameUserSettings.OnTrainingOptionsChanged -= OnTrainingSettingsUpdated;
        }
    }

    public void InitializeHistunMeter(EHPlayableCharacter Character)
    {
        CachedCharacter = Character;
        CachedCharacter.OnCharacterResetEvent += OnCharacterResetEvent;

        EHEffectManagerComponent effectManager = CachedCharacter.EffectManagerComponent;
        effectManager.r_OnEffectAdded += OnEffectAdded;
        effectManager.r_OnEffectRemoved += OnEffectRemoved;

        // re-disable
        MeterSpriteRenderer.gameObject.SetActive(false);

        // Applies the current setting immediately instead of waiting for the next options change.
        OnTrainingSettingsUpdated();
    }

    private void LateUpdate()
    {
        if (!CurrentEffect) 
        {
            return;
        }

        int hitstunFrames = CurrentEffect.GetHitstunFramesRemaining();
        // For example, 18 frames give 1.5 units, and 48 frames give 4, which is capped to 3 below.
        float meterSize = hitstunFrames / (float)CountPerUnit;

        // The color is chosen from the uncapped frame count.
        MeterSpriteRenderer.color = GetColorForMeter(hitstunFrames);

        meterSize = Mathf.Min (meterSize, 3f);
        MeterSpriteRenderer.size = new Vector2(meterSize, 0.15f);
    }

    private void OnTrainingSettingsUpdated() 
    {
        bool showHitstunMeter = EHGameInstance.Instance.GetGameUserSettings().GetShowTrainingHitstun();
        gameObject.SetActive(showHitstunMeter);
    }

    /// <summary>
    /// The thresholds are inclusive: 5 frames or fewer get LessThan5Color, 6 to 10 frames get
    /// LessThan10Color, and anything above 10 gets the default color.
    /// </summary>
    private Color GetColorForMeter(int HitstunFrames) 
    {
        if (HitstunFrames <= 5) 
        {
            return LessThan5Color;
        }
        else if (HitstunFrames <= 10) 
        {
            return LessThan10Color;
        }

        return DefaultColor;
    }

    private void OnCharacterResetEvent() 
    {
        MeterSpriteRenderer.gameObject.SetActive(false);
    }
}
