/*
 * Shows one on/off setting as a sprite that a button press flips. InitializeSettingsValue reads
 * the stored flag into CachedValue and picks the on or off sprite. Each press of the linked button
 * inverts CachedValue and redraws it, and SaveValue writes CachedValue to the setting chosen by
 * SettingType. Selection and press calls from the menu are passed on to the inner button.
 */
using UnityEngine;
using UnityEngine.UI;

public class EHSettingsToggle : EHSelectableSettingsUI
{
    [SerializeField]
    private ESettingsType SettingType;

    [SerializeField]
    private EHButton Button;
    [SerializeField]
    private Image ToggleImage;

    [SerializeField]
    private Sprite SpriteOptionOn;

    [SerializeField]
    private Sprite SpriteOptionOff;

    /// <summary>
    /// The pending value. After a press it differs from the stored setting until SaveValue writes
    /// it. Other code can read it, but only this class changes it.
    /// </summary>
    public bool CachedValue { get; private set; } = false;

    private enum ESettingsType
    {
        FullScreen,
        Training_ShowHitBoxes,
        Training_ShowUserInput,
        Training_ShowInputHistory,
        Training_ShowHitstun,
    }

    protected override void Awake()
    {
        base.Awake();
        // Subscribed in Awake, so the listener exists before Start loads the value. Later presses
        // then reach OnButtonPressed.
        Button.OnButtonPressedEvent.AddListener(OnButtonPressed);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    public override void OnSelected()
    {
        Button.OnSelected();
    }

    public override void OnDeselected()
    {
        Button.OnDeselected();
    }

    public override void OnPressed()
    {
        Button.OnPressed();
    }

    public override void InitializeSettingsValue()
    {
        CachedValue = GetSettingsValue();
        UpdateValue();
    }

    /// <summary>
    /// Each SettingType maps to one setter, and a value outside the enum writes nothing.
    /// </summary>
    public override void SaveValue()
    {
        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();

        switch (SettingType)
        {
            case ESettingsType.FullScreen:
                GameUserSettings.SetFullScreen(CachedValue);
                break;
            case ESettingsType.Training_ShowHitBoxes:
                GameUserSettings.SetShowTrainingHitboxes(CachedValue);
                break;
            case ESettingsType.Training_ShowInputHistory:
                GameUserSettings.SetShowTrainingInputHistory(CachedValue);
                break;
            case ESettingsType.Training_ShowUserInput:
                GameUserSettings.SetShowTrainingUserInput(CachedValue);
                break;
            case ESettingsType.Training_ShowHitstun:
                GameUserSettings.SetShowTrainingHitstun(CachedValue);
                break;
        }
    }

    /// <summary>
    /// The sprite is the only visible sign of CachedValue, so each place that changes CachedValue
    /// calls this afterwards.
    /// </summary>
    private void UpdateValue()
    {
        ToggleImage.sprite = CachedValue ? SpriteOptionOn : SpriteOptionOff;
    }

    private bool GetSettingsValue()
    {
        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();

        switch (SettingType)
        {
            case ESettingsType.FullScreen:
                return GameUserSettings.GetFullScreen();

            case ESettingsType.Training_ShowHitBoxes:
                return GameUserSettings.GetShowTrainingHitboxes();

            case ESettingsType.Training_ShowHitstun:
                return GameUserSettings.GetShowTrainingHitstun();
            case ESettingsType.Training_ShowInputHistory:
                return GameUserSettings.GetShowTrainingInputHistory();

            case ESettingsType.Training_ShowUserInput:
                return GameUserSettings.GetShowTrainingUserInput();

            default:
                return false;
        }
    }

    /// <summary>
    /// Flipping only changes the displayed state. The stored setting is untouched until SaveValue
    /// runs.
    /// </summary>
    private void OnButtonPressed()
    {
        CachedValue = !CachedValue;
        UpdateValue();
    }

    /// <summary>
    /// After the base tints the title, this tints only the toggle image.
    /// </summary>
    public override void SetDisabled(bool IsDisabled)
    {
        base.SetDisabled(IsDisabled);

        Color DisabledTextColor = IsDisabled ? DisabledColor : Color.white;

        ToggleImage.color = DisabledTextColor;
    }
}
