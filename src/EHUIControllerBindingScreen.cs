/*
 * Controls settings screen for one player, or for the online configuration, which is stored under
 * player index -1. On opening it builds a private HoloGameInput loaded with that player's saved
 * overrides, points every bind row at it, and subscribes to the controller's button events. Cancel
 * closes the screen, Rebind walks every row through the rebind popup in turn, and ResetDefaults
 * clears overrides. Each popup close returns through CloseRebindPopup, which either advances the
 * walk or saves. Saved data goes to the user settings as an action name, binding index and
 * effective path for each row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using VeldeTra.ProjectHolo;

public class EHUIControllerBindingScreen : MonoBehaviour
{
    public UnityAction<int> OnRebindScreenClosed;

    [SerializeField] List<EHUIControllerBind> ControllerBinds;
    [SerializeField] EHUIControlRebindPopup PopupBindingScreen;

    [SerializeField] bool IsOnlineConfig = false;

    InputDevice AssociatedInputDevice;
    EControllerType ControllerType;
    FVector2Int PreviousInput;
    /// <summary>
    /// -1 means no walk-through is running; otherwise it is the row whose popup is open.
    /// </summary>
    int ConfigureAllInputsIndex = -1;

    /// <summary>
    /// ConfigureAll is set for single-row popups too. While it is set, the Cancel, Rebind and
    /// ResetDefaults buttons do nothing.
    /// </summary>
    EControllerBindState CurrentState = EControllerBindState.Idle;

    enum EControllerBindState
    {
        Idle,
        ConfigureAll
    }

    EHUIController AssociatedController;

    HoloGameInput GameInput;

    void OnDestroy()
    {
        GameInput?.Dispose();
    }

    void InitializeGameInput()
    {
        // Disposed in OnDestroy.
        GameInput = new HoloGameInput();

        foreach (FKeybindData Data in EHGameInstance.Instance.GetGameUserSettings().GetPlayerGamepadInputBindings(GetKeybindPlayerIndex()))
        {
            InputAction Action = GameInput.FindAction(Data.ActionName);
            // Each saved record reapplies its stored path at its stored binding index, on this
            // instance only.
            Action.ApplyBindingOverride(Data.BindingIndex, Data.KeybindPath);
        }
    }

    public void OpenControllerRebindingScreen(EHUIController Controller)
    {
        gameObject.SetActive(true);

        AssociatedController = Controller;

        // The instance and the row wiring are created only once, and later openings just refresh
        // the rows.
        if (GameInput == null)
        {
            InitializeGameInput();
            foreach (EHUIControllerBind bind in ControllerBinds)
            {
                bind.SetUpInputAction(GameInput);
            }
        }

        // Subscribes to the controller's buttons; CloseControllerRebindScreen removes the same
        // handler.
        BindPlayerInput(true);

        // Opening the screen clears any walk-through left over from before.
        ConfigureAllInputsIndex = -1;

        foreach (EHUIControllerBind bind in ControllerBinds)
        {
            bind.UpdateBindingUI();
        }
    }

    void CloseControllerRebindScreen()
    {
        BindPlayerInput(false);
        gameObject.SetActive(false);

        // Listeners receive the player index, which is -1 for the online configuration.
        OnRebindScreenClosed?.Invoke(GetKeybindPlayerIndex());
    }

    public void OpenKeyRebindPopup(int Index)
    {
        EHUIControllerBind Asset = ControllerBinds[Index];
        PopupBindingScreen.gameObject.SetActive(true);
        // Passes the device's binding index (1 for keyboards, 0 otherwise) as the fallback. Rows
        // with a nonzero index of their own use that index instead.
        PopupBindingScreen.OpenUIRebindPopup(GetKeybindPlayerIndex(), Asset, GetKeybindIndex());
        CurrentState = EControllerBindState.ConfigureAll;
    }

    public void CloseRebindPopup()
    {
        PopupBindingScreen.gameObject.SetActive(false);

        // During a walk-through, each close refreshes the finished row and opens the next one.
        // After the last row the walk ends and everything is saved once. With 10 rows on a
        // gamepad, rows 4 to 9 are visited and the close after row 9 saves.
        if (ConfigureAllInputsIndex >= 0)
        {
            ControllerBinds[ConfigureAllInputsIndex].UpdateBindingUI();
            ConfigureAllInputsIndex++;

            if (ConfigureAllInputsIndex >= ControllerBinds.Count)
            {
                ConfigureAllInputsIndex = -1;
                CurrentState = EControllerBindState.Idle;
                SaveKeybinds();
            }
            else
            {
                OpenKeyRebindPopup(ConfigureAllInputsIndex);
            }
        }
        else
        {
            // A single-row popup saves as soon as it closes.
            SaveKeybinds();
            ConfigureAllInputsIndex = -1;
            CurrentState = EControllerBindState.Idle;
        }
    }

    void OnButtonPressedEvent(EHUIController.EUIButtonInput ButtonInput, int PlayerIndex)
    {
        // Any input other than these three is ignored.
        switch (ButtonInput)
        {
            case EHUIController.EUIButtonInput.Cancel:
                OnCancelButtonPressed();
                break;
            case EHUIController.EUIButtonInput.Rebind:
                OnRebindButtonPressed();
                break;
            case EHUIController.EUIButtonInput.ResetDefaults:
                OnResetDefaultsPressed();
                break;
        }
    }

    void OnAcceptButtonPressed()
    {

    }

    void OnCancelButtonPressed()
    {
        switch (CurrentState)
        {
            case EControllerBindState.Idle:
                CloseControllerRebindScreen();
                break;
        }
    }

    void OnRebindButtonPressed()
    {
        switch (CurrentState)
        {
            case EControllerBindState.Idle:
                ConfigureAllInputs();
                break;
        }
    }

    void OnResetDefaultsPressed()
    {
        switch (CurrentState)
        {
            case EControllerBindState.Idle:
                ResetToDefaults();
                break;
        }
    }

    /* Player Input Only */
    public void BindPlayerInput(bool BindInput)
    {
        if (BindInput)
        {
            AssociatedController.OnButtonPressedEvent += OnButtonPressedEvent;
        }
        else
        {
            AssociatedController.OnButtonPressedEvent -= OnButtonPressedEvent;
        }
    }

    public void ConfigureAllInputs()
    {
        ConfigureAllInputsIndex = EHGameInstance.Instance.GetPlayerInputDeviceByIndex(GetKeybindPlayerIndex()) is Keyboard ? 0 : /* Skip Keyboard keybinds for Controller Controls I.E. Start at context sensitive input*/ 4;
        // The walk-through starts here and continues from CloseRebindPopup.
        OpenKeyRebindPopup(ConfigureAllInputsIndex);
    }


    public void SaveKeybinds()
    {
        System.Collections.Generic.List<FKeybindData> Datas = new System.Collections.Generic.List<FKeybindData>();
        foreach (EHUIControllerBind bind in ControllerBinds)
        {
            InputAction Action = bind.GetInputAction();
            // Rows with binding index 0 follow the device (1 for keyboards, otherwise 0), while a
            // row with index 3 is saved at index 3 for any device.
            int BindingIndex = bind.GetBindingIndex() == 0 ? GetKeybindIndex() : bind.GetBindingIndex();
            // effectivePath holds the override when one exists and the default path otherwise.
            FKeybindData Data = new FKeybindData()
            {
                ActionName = Action.name,
                BindingIndex = BindingIndex,
                KeybindPath = Action.bindings[BindingIndex].effectivePath
            };
            Datas.Add(Data);
        }

        EHGameInstance.Instance.GetGameUserSettings().SetPlayerGamepadInputBindings(Datas, GetKeybindPlayerIndex());
    }

    public void ResetToDefaults()
    {
        foreach (var controllerBind in ControllerBinds)
        {
            var action = controllerBind.GetInputAction();
            // Uses the same index rule as SaveKeybinds.
            action.RemoveBindingOverride(controllerBind.GetBindingIndex() == 0 ? GetKeybindIndex() : controllerBind.GetBindingIndex());
            controllerBind.UpdateBindingUI();
        }

        // Saving after removal replaces the stored overrides with the default paths.
        SaveKeybinds();
    }

    int GetKeybindIndex()
    {
        InputDevice Device = EHGameInstance.Instance.GetPlayerInputDeviceByIndex(GetKeybindPlayerIndex());

        // Binding 1 is used for keyboards and 0 for any other device, including when no device is
        // found.
        return Device is Keyboard ? 1 : 0;
    }

    int GetKeybindPlayerIndex()
    {
        if (IsOnlineConfig)
        {
            // The online configuration uses -1 for settings and device lookups instead of the
            // controller's index.
            return -1;
        }

        return AssociatedController.Index;
    }
}
