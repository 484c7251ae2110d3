/*
 * Serializable settings snapshot written and read by EHGameUserSettings, with a nested training
 * options block. Each save is stamped with SettingsVersion, and after loading,
 * ValidateSavedGameUserSettings resets fields that older versions lacked or stored differently.
 */
using System.Collections.Generic;
using VeldeTra.Training;

[System.Serializable]
public class EHSettingsSave
{
    /// <summary>
    /// Written into SavedSettingsVersion on every save.
    /// </summary>
    public const int SettingsVersion = 7;
    
    public bool IsFullScreen
    {
        get;
        set;
    }
    public int MasterVolume
    {
        get;
        set;
    }
    public int SoundFXVolume
    {
        get;
        set;
    }
    public int Display
    {
        get;
        set;
    }
    public int MusicVolume
    {
        get;
        set;
    }
    public string Resolution
    {
        get;
        set;
    }
    public ELocalizedLanguage Language
    {
        get;
        set;
    }
    public List<FKeybindData> Player1GamepadBindings
    {
        get;
        set;
    }
    public List<FKeybindData> Player2GamepadBindings
    {
        get;
        set;
    }
    public List<FKeybindData> OnlineGamepadBindings
    {
        get;
        set;
    }
    public List<FKeybindData> Player1KeyboardBindings
    {
        get;
        set;
    }
    public List<FKeybindData> Player2KeyboardBindings
    {
        get;
        set;
    }
    public List<FKeybindData> OnlineKeyboardBindings
    {
        get;
        set;
    }
    public EHTrainingSettingsSave TrainingSettingsSave
    {
        get;
        set;
    }
    
    public FOnlineData OnlineData
    {
        get;
        set;
    }
    /// <summary>
    /// Zero for objects built in code, such as the defaults, so those run every migration step.
    /// </summary>
    public int SavedSettingsVersion { get; set; }


    // Used to catch edge cases where the player may have old data and need the newer data
    public void ValidateSavedGameUserSettings()
    {
        // 0-2 indicate unused or beta versions, Always reset to defaults if loading these file versions
        if(SavedSettingsVersion < 3)
        {
            // The checks are independent, not else-if: a version 2 file gets all three resets, a
            // version 4 file only the two binding resets, a version 7 file none.
            MusicVolume = 10;
            SoundFXVolume = 10;
        }

        if(SavedSettingsVersion < 6)
        {
            // Clears local player bindings for both device kinds; the online lists are handled by
            // the next step.
            Player1GamepadBindings = new List<FKeybindData>();
            Player2GamepadBindings = new List<FKeybindData>();
            Player1KeyboardBindings = new List<FKeybindData>();
            Player2KeyboardBindings = new List<FKeybindData>();
        }

        if(SavedSettingsVersion < 7)
        {
            OnlineGamepadBindings = new List<FKeybindData>();
            OnlineKeyboardBindings = new List<FKeybindData>();
        }
    }
}

[System.Serializable]
public class EHTrainingSettingsSave
{
    /// <summary>
    /// A new training block shows user input and input history, hides hitboxes and hitstun, and
    /// leaves the enums at their zero value.
    /// </summary>
    public bool Training_ShowHitboxes
    {
        get;
        set;
    }
    public bool Training_ShowUserInput
    {
        get;
        set;
    } =  true;
    public bool Training_ShowInputHistory
    {
        get;
        set;
    } =  true;

    public bool Training_ShowHitstun
    {
        get;
        set;
    }

    public ETrainingTimeScale Training_TimeScale
    {
        get;
        set;
    }
    
    public EOpponentStanceType Training_BotStance
    {
        get;
        set;
    }

    public EOpponentBlock Training_BotBlock
    {
        get;
        set;
    }
    
    public EOpponentAwakeType Training_BotAwake
    {
        get;
        set;
    }
}
