/*
 * ScriptableObject that owns the player's saved settings: it loads them from a binary file in the
 * persistent data path, applies them to the audio mixer, screen and localization manager, and
 * writes them back on save. LoadGameSettings or ResetToDefaults must run before the getters and
 * setters that read CurrentSettings. Setters change the in-memory settings and, for audio,
 * display, resolution and language, apply them at once; nothing persists until SaveGameSettings,
 * which also fires OnTrainingOptionsChanged. Per-player key bindings are chosen by player index
 * and by whether that player's device is a keyboard.
 */
using VeldeTra.Training;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;
using UnityEngine.Audio;
using UnityEngine.InputSystem;

[CreateAssetMenu(fileName = "GameUserSettings", menuName = "ScriptableObjects/GameUserSettings", order = 1)]
public class EHGameUserSettings : ScriptableObject
{
    /// <summary>
    /// Invoked at the end of every SaveGameSettings call, whether or not the file write succeeded.
    /// </summary>
    public UnityEngine.Events.UnityAction OnTrainingOptionsChanged;

	const string GameUserSettingsFileName = "GameUserSettings.dat";
    public const string FullScreenKey = "IsFullScreen";
    /// <summary>
    /// Names of the exposed SoundMixer parameters that the volume setters write to.
    /// </summary>
    const string MasterVolumeKey = "MasterVolume";
    const string MusicVolumeKey = "MusicVolume";
    const string SoundFxKey = "SoundFxVolume";
    
    /// <summary>
    /// Null until LoadGameSettings or ResetToDefaults runs; the settings accessors dereference it.
    /// </summary>
    private EHSettingsSave CurrentSettings;

    [SerializeField]
    AudioMixer SoundMixer;
    /// <summary>
    /// Mixer value written for a volume setting of 0, where the log curve in
    /// SettingsVolumeToSoundMixerVolume would give negative infinity.
    /// </summary>
    const float MutedVolume = -80;
    public void SaveGameSettings()
    {
        try
        {
            // Stamps the current version so a later load knows which steps of
            // ValidateSavedGameUserSettings apply.
            CurrentSettings.SavedSettingsVersion = EHSettingsSave.SettingsVersion;
            BinaryFormatter bf = new BinaryFormatter();
            // FileMode.Create overwrites any earlier file, so each save replaces the whole
            // settings file.
            FileStream file = new FileStream(Path.Join(Application.persistentDataPath, GameUserSettingsFileName), FileMode.Create);
            bf.Serialize(file, CurrentSettings);
            file.Close();
        }
        catch (Exception e)
        {
            // A failed write is only logged; the in-memory settings stay as they are.
            Debug.LogError(e);
        }

        OnTrainingOptionsChanged?.Invoke();
    }

    public void LoadGameSettings()
    {
        var userSettingPath = Path.Join(Application.persistentDataPath, GameUserSettingsFileName);
        
        if (File.Exists(userSettingPath))
        {
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                using FileStream file = new FileStream(userSettingPath, FileMode.Open);
                // The as cast yields null when the file holds another type, which falls back to
                // defaults below.
                CurrentSettings = bf.Deserialize(file) as EHSettingsSave;
                file.Close();
                if (CurrentSettings == null)
                {
                    CurrentSettings = GetDefaultSettingsSave();
                }
            }
            catch (Exception e)
            {
                // Any read or format error also falls back to defaults, so CurrentSettings is
                // never left unset after loading.
                CurrentSettings = GetDefaultSettingsSave();
                Debug.LogError(e);
            }
        }
        else
        {
            CurrentSettings = GetDefaultSettingsSave();
        }

        // Defaults and older files can carry no training block, so one is created before the
        // training accessors dereference it.
        if (CurrentSettings.TrainingSettingsSave == null)
        {
            CurrentSettings.TrainingSettingsSave = new EHTrainingSettingsSave();
        }

        // Defaults have SavedSettingsVersion 0, so they also pass through every migration step,
        // which only reassigns the same volumes and empty lists.
        CurrentSettings.ValidateSavedGameUserSettings();
        InitializeGameUserSettings();
    }

    /// <summary>
    /// Display, Resolution and Language keep their type defaults; a null Resolution leaves the
    /// current screen resolution in place when applied.
    /// </summary>
    EHSettingsSave GetDefaultSettingsSave()
    {
        return new EHSettingsSave()
        {
            IsFullScreen = true,
            MasterVolume = 10, 
            MusicVolume = 10, 
            SoundFXVolume = 10, 
            Player1GamepadBindings = new List<FKeybindData>(), 
            Player2GamepadBindings = new List<FKeybindData>(), 
            Player1KeyboardBindings = new List<FKeybindData>(), 
            Player2KeyboardBindings = new List<FKeybindData>(),
            OnlineGamepadBindings = new List<FKeybindData>(),
            OnlineKeyboardBindings = new List<FKeybindData>()
        };
    }

    /// <summary>
    /// Looks up Key in the game user settings data table; for a missing row, Name is null and the
    /// result is false.
    /// </summary>
    public bool GetSettingName(string Key, out string Name)
    {
        var UserSettingRow = EHGameInstance.Instance.DataTableManager.GetGameUserSettingsTable().FindRow(Key);
        if (UserSettingRow == null)
        {
            Name = null;
            return false;
        }
        Name = UserSettingRow.SettingName;
        return true;
    }

    /// <summary>
    /// Stores the given list itself, so later changes to it by the caller show up in the settings.
    /// An index below 0 means online, 0 is player 1 and any positive index is player 2.
    /// </summary>
    public void SetPlayerGamepadInputBindings(List<FKeybindData> ReboundInputs, int PlayerIndex)
    {
        // A null device is not a Keyboard, so it selects the gamepad list.
        bool isKeyboard = EHGameInstance.Instance.GetPlayerInputDeviceByIndex(PlayerIndex) is Keyboard; 

        if (PlayerIndex < 0) // Negative indicates online
        {
            if(isKeyboard)
                CurrentSettings.OnlineKeyboardBindings = ReboundInputs;
            else
                CurrentSettings.OnlineGamepadBindings = ReboundInputs;
        }
        else if (PlayerIndex == 0)
        {
            if(isKeyboard)
                CurrentSettings.Player1KeyboardBindings = ReboundInputs;
            else
                CurrentSettings.Player1GamepadBindings = ReboundInputs;
        }
        else
        {
            if(isKeyboard)
                CurrentSettings.Player2KeyboardBindings = ReboundInputs;
            else
                CurrentSettings.Player2GamepadBindings = ReboundInputs;
        }
    }

    public List<FKeybindData> GetPlayerGamepadInputBindings(int PlayerIndex)
    {
        bool isKeyboard = EHGameInstance.Instance.GetPlayerInputDeviceByIndex(PlayerIndex) is Keyboard; 
        List<FKeybindData> bindings;

        if (PlayerIndex < 0) // Negative indicates online
        {
            bindings = isKeyboard 
                ? CurrentSettings.OnlineKeyboardBindings 
                : CurrentSettings.OnlineGamepadBindings;
        }
        else if (PlayerIndex == 0)
        {
            bindings = isKeyboard 
                ? CurrentSettings.Player1KeyboardBindings 
                : CurrentSettings.Player1GamepadBindings;
        }
        else
        {
            bindings = isKeyboard 
                ? CurrentSettings.Player2KeyboardBindings 
                : CurrentSettings.Player2GamepadBindings;
        }
        // A missing list gives the caller a new empty list; the stored setting stays null until
        // SetPlayerGamepadInputBindings assigns one.
        return bindings ?? (bindings = new List<FKeybindData>());
    }

    /// <summary>
    /// Replaces all settings with defaults and applies them, without saving.
    /// </summary>
    public void ResetToDefaults()
    {
        CurrentSettings = GetDefaultSettingsSave();
        InitializeGameUserSettings();
    }

    /// <summary>
    /// Fullscreen is applied before display and resolution because SetActiveDisplay acts only in
    /// fullscreen and SetResolutionByString reads the fullscreen flag.
    /// </summary>
    public void InitializeGameUserSettings()
    {
        SetMasterVolume(CurrentSettings.MasterVolume);
        SetMusicVolume(CurrentSettings.MusicVolume);
        SetSoundFXVolume(CurrentSettings.SoundFXVolume);
        // Set Display Active
        SetFullScreen(CurrentSettings.IsFullScreen);
        SetActiveDisplay(CurrentSettings.Display);
        SetResolutionByString(CurrentSettings.Resolution);
        SetLanguage(CurrentSettings.Language);
    }

    public void SetMasterVolume( int Value)
    {
        // Settings use the range 0 to 10; values outside it are clamped before being stored.
        Value = Mathf.Clamp(Value, 0, 10);
        CurrentSettings.MasterVolume = Value;
        var setting = CurrentSettings.MasterVolume;
        // Zero mutes directly instead of going through the log curve.
        if (setting == 0)
        {
            SoundMixer.SetFloat(MasterVolumeKey, MutedVolume);
            return;
        }
        var volume = SettingsVolumeToSoundMixerVolume(setting);
        SoundMixer.SetFloat(MasterVolumeKey, volume);
    }

    public int GetMasterVolume()
    {
        return CurrentSettings.MasterVolume;
    }
    
    public void SetMusicVolume(int Value)
    {
        // Same clamp, mute and curve as SetMasterVolume, applied to the music parameter.
        Value = Mathf.Clamp(Value, 0, 10);
        CurrentSettings.MusicVolume = Value;
        var setting = CurrentSettings.MusicVolume;
        if (setting == 0)
        {
            SoundMixer.SetFloat(MusicVolumeKey, MutedVolume);
            return;
        }
        var volume = SettingsVolumeToSoundMixerVolume(setting);
        SoundMixer.SetFloat(MusicVolumeKey, volume);
    }

    public int GetMusicVolume()
    {
        return CurrentSettings.MusicVolume;
    }
    
    public void SetSoundFXVolume(int Value)
    {
        // Same clamp, mute and curve as SetMasterVolume, applied to the sound effects parameter.
        Value = Mathf.Clamp(Value, 0, 10);
        CurrentSettings.SoundFXVolume = Value;
        var setting = CurrentSettings.SoundFXVolume;
        if (setting == 0)
        {
            SoundMixer.SetFloat(SoundFxKey, MutedVolume);
            return;
        }
        var volume = SettingsVolumeToSoundMixerVolume(setting);
        SoundMixer.SetFloat(SoundFxKey, volume);
    }

    public int GetActiveDisplay()
    {
        return CurrentSettings.Display;
    }
    
    public void SetActiveDisplay(int ActiveDisplay)
    {
        // Skipped on WebGL and in windowed mode, where the stored display index is also left
        // unchanged.
        if(Application.platform == RuntimePlatform.WebGLPlayer)
            return;
        if (!CurrentSettings.IsFullScreen)
            return;

        
        // An index outside the connected displays falls back to display 0.
        if (ActiveDisplay >= Display.displays.Length || ActiveDisplay < 0)
            ActiveDisplay = 0;
        
        CurrentSettings.Display = ActiveDisplay;
        var Displays = new List<DisplayInfo>();
        Screen.GetDisplayLayout(Displays);
        DisplayInfo SelectedDisplay = Displays[ActiveDisplay];
        // Moves the main window to position (0,0) of the chosen display.
        Screen.MoveMainWindowTo(ref SelectedDisplay, Vector2Int.zero);
    }

    public int GetSoundFXVolume()
    {
        return CurrentSettings.SoundFXVolume;
    }

    float SettingsVolumeToSoundMixerVolume(int SettingsVolume)
    {
        // Computes 40*log10(v/10): 10 gives 0, 5 gives about -12.04 and 1 gives -40. The callers
        // handle 0 before reaching here.
        return Mathf.Log10(SettingsVolume / 10f) * 40f;
    }
    


    public void SetFullScreen(bool Value)
    {
        // Ignored on iPhone; elsewhere keeps the current screen width and height and only switches
        // the fullscreen mode.
        if(Application.platform == RuntimePlatform.IPhonePlayer)
            return;
        
        CurrentSettings.IsFullScreen = Value;
        Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, Value);
    }

    public bool GetFullScreen()
    {
        return CurrentSettings.IsFullScreen;
    }

    public void SetResolutionByString(string ResolutionString)
    {
        // Null or empty, as in the default settings, leaves the resolution untouched without
        // logging.
        if (String.IsNullOrEmpty(ResolutionString))
            return;
        
        // Expects WIDTHxHEIGHT: "1920x1080" splits into "1920" and "1080". Parts after the second
        // are ignored, so "1920x1080x60" is accepted and stored whole.
        var Resolution = ResolutionString.Split('x');
        if (Resolution.Length < 2)
        {
            Debug.LogError("Not Enough Parameters in resolution string");
            return;
        }

        if(!int.TryParse(Resolution[0], out var Width))
        {
            Debug.LogError("Invalid Width Value Parsed");
            return;
        }
        if(!int.TryParse(Resolution[1], out var Height))
        {
            Debug.LogError("Invalid Height Value Parsed");
            return;
        }

        // Stored only once both numbers parse, so strings that fail to parse never reach the save.
        CurrentSettings.Resolution = ResolutionString;
        Screen.SetResolution(Width, Height, GetFullScreen());
    }

    public FText[] GetAllActiveDisplays()
    {
        var displays = new List<DisplayInfo>();
        Screen.GetDisplayLayout(displays);
        var Strings = new FText[displays.Count];
        for (var i = 0; i < displays.Count; i++)
        {
            Strings[i] = displays[i].name;
        }

        return Strings;
    }

    public FText[] GetAllResolutionStrings()
    {
        var Resolutions = GetAllAvailableResolutions();
        var Strings = new FText[Resolutions.Length];
        for (var i = 0; i < Resolutions.Length; i++)
        {
            var Resolution = Resolutions[i];
            // Uses the same WIDTHxHEIGHT form that SetResolutionByString parses, so an entry can
            // be passed back to it directly.
            Strings[i] = $"{Resolution.width}x{Resolution.height}";
        }

        return Strings;
    }

    public string GetCurrentResolution()
    {
        // Without a stored choice, reports the current screen resolution in the same format.
        if (String.IsNullOrEmpty(CurrentSettings.Resolution))
            return $"{Screen.currentResolution.width}x{Screen.currentResolution.height}";
        return CurrentSettings.Resolution;
    }
    
    public Resolution[] GetAllAvailableResolutions()
    {
        var ResolutionList = new List<Resolution>();
        var AspectRatio = 16f / 9f;
        
        var allScreenResolutions = Screen.resolutions;
        foreach (var Resolution in allScreenResolutions)
        {
            var CurrentRatio = (float)Resolution.width / (float)Resolution.height;
            // Keeps modes within 0.001 of 16/9: 1366x768 (about 1.7786) passes, 1280x800 (1.6)
            // does not.
            if (Mathf.Abs(AspectRatio - CurrentRatio) < 0.001f)
                ResolutionList.Add(Resolution);
        }
        
        return ResolutionList.ToArray();
    }

    public FText[] GetAllAvailableLanguages()
    {
        return new[]
        {
            (FText)"English",
            (FText)"简体中文",
            (FText)"繁體中文",
            (FText)"日本語"
        };
    }

    public ELocalizedLanguage GetCurrentlySelectedLanguage()
    {
        // Stored values outside the four entries of GetAllAvailableLanguages fall back to EN.
        if((int)CurrentSettings.Language < 0)
            return ELocalizedLanguage.EN;
        if((int)CurrentSettings.Language >= GetAllAvailableLanguages().Length)
            return ELocalizedLanguage.EN;
        return CurrentSettings.Language;
    }

    public void SetLanguage(ELocalizedLanguage Language)
    {
        CurrentSettings.Language = Language;
        // Stores the language and has the localization manager load it right away.
        EHGameInstance.Instance.GetLocalizedManager().LoadLanguage(CurrentSettings.Language);
    }
    
    
    
    /// <summary>
    /// The training accessors read and write the training block directly; changes persist only
    /// after SaveGameSettings, which also notifies OnTrainingOptionsChanged listeners.
    /// </summary>
    public bool GetShowTrainingHitboxes()
    {
        return CurrentSettings.TrainingSettingsSave.Training_ShowHitboxes;
    }

    public bool GetShowTrainingHitstun()
    {
        return CurrentSettings.TrainingSettingsSave.Training_ShowHitstun;
    }

    public void SetShowTrainingHitboxes(bool ShowHitboxes)
    {
        CurrentSettings.TrainingSettingsSave.Training_ShowHitboxes = ShowHitboxes;
    }
    
    public bool GetShowTrainingUserInput()
    {
        return CurrentSettings.TrainingSettingsSave.Training_ShowUserInput;
    }
    
    public void SetShowTrainingUserInput(bool ShowUserInput)
    {
        CurrentSettings.TrainingSettingsSave.Training_ShowUserInput = ShowUserInput;
    }

    public void SetShowTrainingHitstun(bool ShowHitstun)
    {
        CurrentSettings.TrainingSettingsSave.Training_ShowHitstun = ShowHitstun;
    }
    
    public bool GetShowTrainingInputHistory()
    {
        return CurrentSettings.TrainingSettingsSave.Training_ShowInputHistory;
    }
    
    public void SetShowTrainingInputHistory(bool ShowInputHistory)
    {
        CurrentSettings.TrainingSettingsSave.Training_ShowInputHistory = ShowInputHistory;
    }
    
    public EOpponentStanceType GetTrainingBotStance()
    {
        return CurrentSettings.TrainingSettingsSave.Training_BotStance;
    }

    public FText[] GetTrainingBotStanceOptions()
    {
        return new[] {(FText)"Trn_Stnd", (FText)"Trn_Crch", (FText)"Trn_Jmp"};
    }

    public void SetTrainingBotStance(EOpponentStanceType OpponentStanceType)
    {
        CurrentSettings.TrainingSettingsSave.Training_BotStance = OpponentStanceType;
    }

    public EOpponentBlock GetTrainingBotBlockType()
    {
        return CurrentSettings.TrainingSettingsSave.Training_BotBlock;
    }
    
    public FText[] GetTrainingBotBlockTypeOptions()
    {
        return new[] { (FText)"Trn_Nne", (FText)"Trn_BlckAll", (FText)"Trn_BlckFrst", (FText)"Trn_BlckAftrHit"};
    }

    public void SetTrainingBotBlockType(EOpponentBlock BotBlock)
    {
        CurrentSettings.TrainingSettingsSave.Training_BotBlock = BotBlock;
    }
    
    public EOpponentAwakeType GetBotAwakeType()
    {
        return CurrentSettings.TrainingSettingsSave.Training_BotAwake;
    }
    
    public FText[] GetBotAwakeTypeOptions()
    {
        return new [] {(FText)"Trn_Nne",  (FText)"Trn_Atk",  (FText)"Trn_Grab",  (FText)"Key_Brst",  (FText)"Trn_BkDsh",  (FText)"Trn_Supa"};
    }

    public void SetBotAwakeType(EOpponentAwakeType AwakeType)
    {
        CurrentSettings.TrainingSettingsSave.Training_BotAwake = AwakeType;
    }

    public ETrainingTimeScale GetTrainingTimeScale()
    {
        return CurrentSettings.TrainingSettingsSave.Training_TimeScale;
    }
    
    public FText[] GetTrainingTimeScaleOptions()
    {
        return new[] {(FText)"1X", (FText)"1/2X",  (FText)"1/4X"};
    }

    public void SetTrainingTimeScale(ETrainingTimeScale TimeScale)
    {
        CurrentSettings.TrainingSettingsSave.Training_TimeScale = TimeScale;
    }

    public FText[] GetOnlineCharacterOptions()
    {
        return new[] { (FText)"Char_ShrtGura", (FText)"Char_ShrtIna", (FText)"Char_ShrtKiara" };
    }

    public ECharacterType GetOnlineCharacterId()
    {
        return CurrentSettings.OnlineData.CharacterId;
    }

    public void SetOnlineCharacterId(ECharacterType CharacterSelect)
    {
        // Read, changed and written back through the property, so the change lands in
        // CurrentSettings whether FOnlineData is a class or a struct.
        var onlineData = CurrentSettings.OnlineData;
        onlineData.CharacterId = CharacterSelect;
        CurrentSettings.OnlineData = onlineData;
    }


    public FText[] GetOnlineColorOptions()
    {
        // One entry per color palette of the currently stored online character.
        var options = new FText[EHGameInstance.Instance.DataTableManager.GetCharacterDataByCharacterType(CurrentSettings.OnlineData.CharacterId).ColorPalettes.Count];
        for (var i = 0; i < options.Length; i++)
        {
            // Zero-padded labels: index 3 gives "03", index 12 gives "12".
            options[i] = i.ToString("00");
        }
        return options;
    }

    public int GetOnlineColorIndex()
    {
        return CurrentSettings.OnlineData.CharacterColor; 
    }

    public void SetOnlineCharacterColor(int ColorIndex)
    {
        var onlineData = CurrentSettings.OnlineData;
        onlineData.CharacterColor = ColorIndex;
        CurrentSettings.OnlineData = onlineData;
    }

    public void IncrementOnlineGamesPlayed(bool DidWin)
    {
        var onlineData = CurrentSettings.OnlineData;
        onlineData.GamesPlayed += 1;
        onlineData.GamesWon = DidWin ? onlineData.GamesWon + 1 : onlineData.GamesWon;
        CurrentSettings.OnlineData = onlineData;
        // Saves immediately so the match record is persisted; this also raises
        // OnTrainingOptionsChanged.
        SaveGameSettings();
    }

    public FOnlineData GetOnlineData()
    {
        return CurrentSettings.OnlineData;
    }
}
