/*
 * Displays a player's meter as a bar count, a colour and a fill amount, and keeps the last value
 * in a state holder for saving and loading. InitializeBindCharacter subscribes to the player
 * state's meter event and applies the current value at once. LoadStateHolder adopts a saved holder
 * and redraws from it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EHPlayerMeter : MonoBehaviour, ISerializable
{
    #region Serialized Members
    
    [SerializeField] private Color[] MeterColors;
    [SerializeField] private Image MeterFrontImage;
    [SerializeField] private Image MeterBackImage;
    [SerializeField] private TMP_Text MeterText;
    [SerializeField] private int TestMeterProgress = 0;

    #endregion

    private float r_TotalMeter
    {
        get
        {
            return playerMeterStateHolder.TotalMeter;
        }

        set
        {
            playerMeterStateHolder.TotalMeter = value;
        }
    }
    
    private PlayerMeterStateHolder playerMeterStateHolder = null;
    
    void Awake ()
    {
        playerMeterStateHolder = new PlayerMeterStateHolder();
    }

    public void InitializeBindCharacter(EHPlayableCharacter PlayableCharacter)
    {
        EHPlayerState playerState = PlayableCharacter.CharacterController.PlayerState;
        playerState.OnMeterUpdated += SetMeterProgress;
        SetMeterProgress(PlayableCharacter.CharacterController.PlayerState.r_TotalMeter);
    }
    
    void SetMeterLevel(int MeterLevel)
    {
        // The colour index clamps to the array, while the text shows the raw level. Level 5 with
        // three colours uses MeterColors[2] but still reads 5.
        int clampedMeterIndex = Mathf.Clamp(MeterLevel, 0, MeterColors.Length - 1);
        MeterText.text = MeterLevel.ToString();
        MeterFrontImage.color = MeterColors[clampedMeterIndex];
    }

    void SetMeterProgress(float TotalMeter)
    {
        r_TotalMeter = TotalMeter;
        
        int meterLevel = EHPlayerState.MeterToBars(TotalMeter);
        SetMeterLevel(meterLevel);

        // Fill is the fraction of 24000, so 12000 gives 0.5.
        float meterProgress = TotalMeter / 24000f;
        
        MeterFrontImage.fillAmount = meterProgress;
    }

    /// <summary>
    /// Returns the live holder object, so later meter updates change what was returned.
    /// </summary>
    public EHStateHolder SaveStateHolder()
    {
        return playerMeterStateHolder;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        playerMeterStateHolder = ReloadState as PlayerMeterStateHolder;
        SetMeterProgress(playerMeterStateHolder.TotalMeter);
    }
    
    class PlayerMeterStateHolder : EHStateHolder
    {
        public float TotalMeter;      
    }
}
