/*
 * Cycles one setting through a list of text options chosen by SettingType and stores the chosen
 * one. InitializeSettingsValue fetches the option list from the game user settings, finds the
 * index of the current selection and shows its text. Left and right input step that index with
 * wraparound and refresh the label. SaveValue later converts the index back into the matching
 * settings value. Options and CurrentIndex are the shared state, and every method that indexes
 * Options relies on InitializeSettingsValue having filled it first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EHSettingsOption : EHSelectableSettingsUI
{
    /// <summary>
    /// Raised after each change to the shown option, including the first one from
    /// InitializeSettingsValue.
    /// </summary>
    public UnityAction OnSelectionChanged;

    [SerializeField]
    private ESettingsType SettingType = ESettingsType.Resolution;

    [SerializeField]
    private Image OptionNotchPrefab = null;

    [SerializeField]
    private Sprite OptionNotchSelected = null;

    [SerializeField]
    private Sprite OptionNotchDeselected = null;

    private Image[] OptionNotches;

    private enum ESettingsType
    {
        Resolution,
        Language,
        ActiveDisplay,
        Training_BotStance,
        Training_BotBlockType,
        Training_BotAwakeType,
        Training_TimeScale,
        OnlineCharacter,
        OnlineColor,
    }

    /// <summary>
    /// Filled by InitializeSettingsValue, and empty when the widget is disabled.
    /// </summary>
    private FText[] Options;

    [SerializeField]
    private EHLocalizedTextComponent OptionText;

    [SerializeField]
    private Image RightArrow;

    [SerializeField]
    private Image LeftArrow;

    [SerializeField]
    private Image Frame;

    /// <summary>
    /// Position in Options of the shown entry. For every type except Resolution it also serves as
    /// the enum or number value that SaveValue writes.
    /// </summary>
    private int CurrentIndex = 0;

    public override void OnSelected()
    {
    }

    public override void OnDeselected()
    {
    }

    public override void OnPressed()
    {
    }

    public virtual FText[] GetAllAvailableOptions()
    {
        // A disabled widget gets an empty list, so the input and display paths below return early.
        if (IsDisabled)
        {
            return new FText[] { };
        }

        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();

        switch (SettingType)
        {
            case ESettingsType.Resolution:
                return GameUserSettings.GetAllResolutionStrings();

            case ESettingsType.Language:
                return GameUserSettings.GetAllAvailableLanguages();

            case ESettingsType.ActiveDisplay:
                return GameUserSettings.GetAllActiveDisplays();

            case ESettingsType.Training_BotStance:
                return GameUserSettings.GetTrainingBotStanceOptions();

            case ESettingsType.Training_BotAwakeType:
                return GameUserSettings.GetBotAwakeTypeOptions();

            case ESettingsType.Training_BotBlockType:
                return GameUserSettings.GetTrainingBotBlockTypeOptions();

            case ESettingsType.Training_TimeScale:
                return GameUserSettings.GetTrainingTimeScaleOptions();

            case ESettingsType.OnlineCharacter:
                return GameUserSettings.GetOnlineCharacterOptions();

            case ESettingsType.OnlineColor:
                return GameUserSettings.GetOnlineColorOptions();

            default:
                return null;
        }
    }

    /// <summary>
    /// Maps the stored setting to an index into Options. Apart from Resolution, each case casts an
    /// enum or number straight to the index, so the options from GetAllAvailableOptions must be in
    /// the same order as that value.
    /// </summary>
    public virtual int GetSelectedOption()
    {
        if (IsDisabled)
        {
            return 0;
        }

        EHGameUserSettings UserSettings = EHGameInstance.Instance.GetGameUserSettings();

        switch (SettingType)
        {
            case ESettingsType.Resolution:
                // Resolution is matched by its text. If the current resolution string equals
                // Options[2].ToString(), the result is 2, and with no match the first entry is
                // shown.
                string CurrentResolution = UserSettings.GetCurrentResolution();

                for (int i = 0; i < Options.Length; i++)
                {
                    if (CurrentResolution == Options[i].ToString())
                    {
                        return i;
                    }
                }

                return 0;

            case ESettingsType.Language:
                return (int)UserSettings.GetCurrentlySelectedLanguage();

            case ESettingsType.ActiveDisplay:
                return UserSettings.GetActiveDisplay();

            case ESettingsType.Training_BotStance:
                return (int)UserSettings.GetTrainingBotStance();

            case ESettingsType.Training_BotAwakeType:
                return (int)UserSettings.GetBotAwakeType();

            case ESettingsType.Training_BotBlockType:
                return (int)UserSettings.GetTrainingBotBlockType();

            case ESettingsType.Training_TimeScale:
                return (int)UserSettings.GetTrainingTimeScale();

            case ESettingsType.OnlineCharacter:
                return (byte)UserSettings.GetOnlineCharacterId();

            case ESettingsType.OnlineColor:
                return UserSettings.GetOnlineColorIndex();

            default:
                return 0;
        }
    }

    /// <summary>
    /// Writes the shown option back by converting CurrentIndex with the inverse of the casts in
    /// GetSelectedOption. Nothing is written while the widget is disabled.
    /// </summary>
    public override void SaveValue()
    {
        if (IsDisabled)
        {
            return;
        }
        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();

        switch (SettingType)
        {
            case ESettingsType.Resolution:
                // Resolution is stored as a string, so it needs an existing entry to read. The
                // other cases only pass the index number.
                if (Options.Length == 0)
                {
                    return;
                }

                GameUserSettings.SetResolutionByString(Options[CurrentIndex].ToString());
                break;

            case ESettingsType.Language:
                GameUserSettings.SetLanguage((ELocalizedLanguage)CurrentIndex);
                break;

            case ESettingsType.ActiveDisplay:
                GameUserSettings.SetActiveDisplay(CurrentIndex);
                break;

            case ESettingsType.Training_BotStance:
                GameUserSettings.SetTrainingBotStance((VeldeTra.Training.EOpponentStanceType)CurrentIndex);
                break;

            case ESettingsType.Training_BotAwakeType:
                GameUserSettings.SetBotAwakeType((VeldeTra.Training.EOpponentAwakeType)CurrentIndex);
                break;

            case ESettingsType.Training_BotBlockType:
                GameUserSettings.SetTrainingBotBlockType((VeldeTra.Training.EOpponentBlock)CurrentIndex);
                break;

            case ESettingsType.Training_TimeScale:
                GameUserSettings.SetTrainingTimeScale((VeldeTra.Training.ETrainingTimeScale)CurrentIndex);
                break;

            case ESettingsType.OnlineCharacter:
                GameUserSettings.SetOnlineCharacterId((ECharacterType)CurrentIndex);
                break;

            case ESettingsType.OnlineColor:
                GameUserSettings.SetOnlineCharacterColor(CurrentIndex);
                break;
        }
    }

    public override void OnHorizontalDirectionChanged(int XInput)
    {
        base.OnHorizontalDirectionChanged(XInput);

        if (Options.Length == 0 || XInput == 0)
        {
            return;
        }

        // The result indexes Options directly. With three options, stepping left from 0 relies on
        // Mod returning 2, which wraps to the last entry.
        CurrentIndex = EHMath.Mod(CurrentIndex + XInput, Options.Length);
        UpdateValue();
    }

    /// <summary>
    /// Shows the text of the current option and notifies OnSelectionChanged listeners. It is
    /// reached both from initialization and from each horizontal step.
    /// </summary>
    private void UpdateValue()
    {
        if (IsDisabled)
        {
            return;
        }

        if (Options.Length == 0)
        {
            return;
        }

        OptionText.SetText(Options[CurrentIndex]);
        OnSelectionChanged?.Invoke();
    }

    public override void InitializeSettingsValue()
    {
        // Options must be fetched first, because the Resolution case of GetSelectedOption searches
        // it by text.
        Options = GetAllAvailableOptions();

        CurrentIndex = GetSelectedOption();

        UpdateValue();
    }

    /// <summary>
    /// Runs the base title coloring, then tints the option text, both arrows and the frame with the
    /// same color. These four are used without checks, so each must be assigned in the inspector.
    /// </summary>
    public override void SetDisabled(bool IsDisabled)
    {
        base.SetDisabled(IsDisabled);

        Color DisabledTextColor = IsDisabled ? DisabledColor : Color.white;

        OptionText.SetTextColor(DisabledTextColor);
        RightArrow.color = DisabledTextColor;
        LeftArrow.color = DisabledTextColor;
        Frame.color = DisabledTextColor;
    }

    public int GetCurrentIndex()
    {
        return CurrentIndex;
    }
}
