/*
 * Edits one volume setting as an integer slider between MinValue and MaxValue.
 * InitializeSettingsValue reads the stored volume into CachedValue and moves the slider.
 * Horizontal input nudges the slider by the input amount, and the slider's change event updates
 * the label and CachedValue. SaveValue writes CachedValue back to the chosen volume.
 */
using TMPro;
using UnityEngine;

public class EHSettingsSlider : EHSelectableSettingsUI
{
    [SerializeField]
    private ESettingsValue SettingType = ESettingsValue.MasterVolume;

    [SerializeField]
    private TMP_Text SliderValueText;

    [SerializeField]
    private EHSlider Slider;

    [SerializeField]
    private int MinValue, MaxValue;

    private enum ESettingsValue
    {
        MasterVolume,
        MusicVolume,
        SoundFXVolume,
    }

    private int CachedValue = 0;

    protected override void Start()
    {
        // base.Start runs InitializeSettingsValue, so the first load happens before the range is
        // set and before the change listener is added.
        base.Start();

        Slider.SetMinValue(MinValue);
        Slider.SetMaxValue(MaxValue);

        Slider.OnValueChanged.AddListener(OnSliderValueChanged);
    }

    public override void OnSelected()
    {
    }

    public override void OnDeselected()
    {
    }

    public override void OnPressed()
    {
    }

    public override void InitializeSettingsValue()
    {
        CachedValue = GetSettingsValue();
        // Called directly so CachedValue and the label are refreshed without relying on the
        // slider's change event, which is not yet subscribed on the first call.
        OnSliderValueChanged(CachedValue);
        Slider.SetValue(CachedValue);
    }

    private int GetSettingsValue()
    {
        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();

        switch (SettingType)
        {
            case ESettingsValue.MasterVolume:
                return GameUserSettings.GetMasterVolume();

            case ESettingsValue.MusicVolume:
                return GameUserSettings.GetMusicVolume();

            case ESettingsValue.SoundFXVolume:
                return GameUserSettings.GetSoundFXVolume();

            default:
                return 0;
        }
    }

    public override void SaveValue()
    {
        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();

        switch (SettingType)
        {
            case ESettingsValue.MasterVolume:
                GameUserSettings.SetMasterVolume(CachedValue);
                break;

            case ESettingsValue.MusicVolume:
                GameUserSettings.SetMusicVolume(CachedValue);
                break;

            case ESettingsValue.SoundFXVolume:
                GameUserSettings.SetSoundFXVolume(CachedValue);
                break;
        }
    }

    public override void OnHorizontalDirectionChanged(int XInput)
    {
        base.OnHorizontalDirectionChanged(XInput);

        if (XInput == 0)
        {
            return;
        }

        int PreviousValue = Slider.GetValue();

        Slider.SetValue(Slider.GetValue() + XInput);

        // Comparing the value before and after plays the scroll sound only when SetValue actually
        // changed it. Input that SetValue ignores stays silent.
        if (PreviousValue != Slider.GetValue())
        {
            EHGameInstance.Instance.GameHUD.PlayAudio(EHBaseHUD.EAudioType.Scroll);
        }
    }

    /// <summary>
    /// The label reads the slider's own value, while CachedValue takes the event argument.
    /// SaveValue uses only CachedValue.
    /// </summary>
    private void OnSliderValueChanged(int Value)
    {
        SliderValueText.text = Slider.GetValue().ToString();
        CachedValue = Value;
    }

    public override void SetDisabled(bool IsDisabled)
    {
        base.SetDisabled(IsDisabled);

        Color DisabledTextColor = IsDisabled ? DisabledColor : Color.white;
        SliderValueText.color = DisabledTextColor;
        Slider.SetSliderColor(DisabledTextColor);
    }
}
