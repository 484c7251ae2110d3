/*
 * Converts one player's device input into the EButtonInput bit set that the base controller reads
 * through GetCurrentInputState. Start builds an action set, applies the player's gamepad binding
 * overrides, limits the set to that player's device and subscribes the callbacks. OnDestroy
 * unsubscribes the callbacks and then disposes the set. Button and stick callbacks set or clear
 * bits in CachedButtonInput as events arrive. The dash, grab and burst shortcuts press several
 * face buttons at once and queue them for release through ClearNextFrame and ClearThisFrame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;


public class EHPlayerController : EHBaseController
{
    #region Player Input
    //This is the name of the Input Action InputFile.Where to look for the different buttons for player input
    private const string LightActionName = "Light";
    private const string MediumActionName = "Medium";
    private const string HeavyActionName = "Heavy";
    private const string SpecialActionName = "Special";
    private const string PauseActionName = "Pause";
    private const string TrainingResetName = "TrainingReset";
    private const string MoveActionName = "Move";
    private const string DashActionName = "Dash";
    private const string GrabActionName = "Grab";
    private const string BurstActionName = "Burst";


    //This constant ensures Button can register as a justPressed Instead of it being considered consistantly held
    //This must match the frame count of the AnimState::BUTTON_INPUT_DELAY animon controller
    private const int BUTTON_INPUT_DELAY = 3;
    /// <summary>
    /// A stick deflection below this value on an axis counts as centred.
    /// </summary>
    private const float JoystickThreshold = 0.45f;
    protected HoloGameInput InGamePlayerInput;
    private InputAction MoveInputAction;

    /// <summary>
    /// Bits stay set for as long as their input is held; callbacks write this value between reads.
    /// </summary>
    protected EButtonInput CachedButtonInput = EButtonInput.None;

    /// <summary>
    /// Two-stage release queue for shortcut presses. A shortcut writes ClearNextFrame, the next
    /// read moves it to ClearThisFrame, and the read after that clears those bits.
    /// </summary>
    private EButtonInput ClearNextFrame = EButtonInput.None;
    private EButtonInput ClearThisFrame = EButtonInput.None;
    protected virtual void Start()
    {
        InitializePlayerInputs();
    }

    private void OnDestroy()
    {
        // Unsubscribes first, while the actions can still be found, then disposes. The
        // null-conditional skips disposal when Start never created the set.
        UninitializePlayerInputs();
        InGamePlayerInput?.Dispose();
    }

    protected override EButtonInput GetCurrentInputState()
    {
        // Clearing happens before the move below, so a shortcut press made between two reads
        // appears in the first read and is removed at the start of the second. For a dash, the
        // first read sees Medium and Heavy and the second drops them, even if the Medium or Heavy
        // button is itself still held.
        if(ClearThisFrame != EButtonInput.None)
        {
            UpdateCachedInput(ClearThisFrame, false);
            ClearThisFrame = EButtonInput.None;
        }

        if (ClearNextFrame != EButtonInput.None)
        {
            ClearThisFrame = ClearNextFrame;
            ClearNextFrame = EButtonInput.None;
        }
        return CachedButtonInput;
    }

    /// <summary>
    /// Reduces one stick axis to -1, 0 or 1; with the 0.45 threshold, 0.3 gives 0 and -0.8 gives
    /// -1.
    /// </summary>
    private int GetAxisFromPlayerInput(float rawAxisValue)
    {
        if (Mathf.Abs(rawAxisValue) < JoystickThreshold)
        {
            return 0;
        }
        return (int)Mathf.Sign(rawAxisValue);
    }

    /// <summary>
    /// The OR sets and the AND NOT clears only the bits in ButtonInput, leaving all other bits
    /// unchanged. A mask with several bits changes them all together.
    /// </summary>
    private void UpdateCachedInput(EButtonInput ButtonInput, bool IsPressed)
    {
        if (IsPressed)
        {
            CachedButtonInput |= ButtonInput;
        }
        else
        {
            CachedButtonInput &= ~ButtonInput;
        }
    }

    protected virtual void InitializePlayerInputs()
    {
        InGamePlayerInput = new HoloGameInput();

        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();

        int LocalDevicesOverrides = -1; //Only necessary if playing Local, otherwise we just want the users first device mapping.
        // Networked play keeps -1; in local play, PlayerNum 1 gives override index 0 and PlayerNum
        // 2 gives 1.
        if (!EHGameInstance.Instance.IsGameModeTypeSelected(EGameModeType.Networked))
        {
            LocalDevicesOverrides = PlayerNum - 1; //player index matches our enum for Local Devices overrides
        }

        //Only allows controller inputs right now. Keyboard and Joystick need a seperate mapping
        foreach (FKeybindData KeyBindData in GameUserSettings.GetPlayerGamepadInputBindings(LocalDevicesOverrides))
        {
            // Each saved override replaces the binding at the given index of the named action with
            // the saved path.
            InGamePlayerInput.FindAction(KeyBindData.ActionName).ApplyBindingOverride(KeyBindData.BindingIndex, KeyBindData.KeybindPath);
        }

        // Ensures the In Game Input Class only listens to the specified device for the player.
        InputDevice SelectedPlayerDevice = PlayerNum == 1 ? EHGameInstance.Instance.Player1InputDevice : EHGameInstance.Instance.Player2InputDevice;
        List<InputDevice> SelectedDevices = new List<InputDevice>();
        // When no device is stored for this player, the device array is left empty.
        if (SelectedPlayerDevice != null)
        {
            SelectedDevices.Add(SelectedPlayerDevice);
        }
        InGamePlayerInput.devices = SelectedDevices.ToArray();

        InGamePlayerInput.Enable();

        InputAction LightAction = InGamePlayerInput.FindAction(LightActionName, true);
        // Subscribing to both started and canceled lets one handler set the bit on press and clear
        // it on release. ReadValueAsButton reads true when started and false when canceled.
        LightAction.started += OnLightAction;
        LightAction.canceled += OnLightAction;

        InputAction MediumAction = InGamePlayerInput.FindAction(MediumActionName, true);
        MediumAction.started += OnMediumAction;
        MediumAction.canceled += OnMediumAction;

        InputAction HeavyAction = InGamePlayerInput.FindAction(HeavyActionName, true);
        HeavyAction.started += OnHeavyAction;
        HeavyAction.canceled += OnHeavyAction;

        InputAction SpecialAction = InGamePlayerInput.FindAction(SpecialActionName, true);
        SpecialAction.started += OnSpecialAction;
        SpecialAction.canceled += OnSpecialAction;

        // Pause, dash, grab and burst listen only to started, so releasing those buttons does
        // nothing.
        InGamePlayerInput.FindAction(PauseActionName).started += OnGamePausePressed;

        InGamePlayerInput.FindAction(DashActionName, true).started += OnDashActionPressed;
        InGamePlayerInput.FindAction(GrabActionName, true).started += OnGrabActionPressed;
        InGamePlayerInput.FindAction(BurstActionName, true).started += OnBurstActionPressed;

        InputAction MoveAction = InGamePlayerInput.FindAction(MoveActionName);
        // Performed fires as the stick value changes. Canceled delivers a zero vector, which
        // centres both axes.
        MoveAction.performed += OnMoveAction;
        MoveAction.canceled += OnMoveAction;

        MoveInputAction = InGamePlayerInput.FindAction(MoveActionName, true);

    }
    protected virtual void UninitializePlayerInputs()
    {
        // Guarded because the action set exists only after Start has run.
        if (InGamePlayerInput != null)
        {
            InputAction LightAction = InGamePlayerInput.FindAction(LightActionName);
            LightAction.started -= OnLightAction;
            LightAction.canceled -= OnLightAction;

            InputAction MediumAction = InGamePlayerInput.FindAction(MediumActionName);
            MediumAction.started -= OnMediumAction;
            MediumAction.canceled -= OnMediumAction;

            InputAction HeavyAction = InGamePlayerInput.FindAction(HeavyActionName);
            HeavyAction.started -= OnHeavyAction;
            HeavyAction.canceled -= OnHeavyAction;

            InputAction SpecialAction = InGamePlayerInput.FindAction(SpecialActionName);
            SpecialAction.started -= OnSpecialAction;
            SpecialAction.canceled -= OnSpecialAction;

            InGamePlayerInput.FindAction(DashActionName).started -= OnDashActionPressed;
            InGamePlayerInput.FindAction(GrabActionName).started -= OnGrabActionPressed;
            InGamePlayerInput.FindAction(BurstActionName).started -= OnBurstActionPressed;
            
            InputAction MoveAction = InGamePlayerInput.FindAction(MoveActionName);
            MoveAction.performed -= OnMoveAction;
            MoveAction.canceled -= OnMoveAction;

            InGamePlayerInput.FindAction(PauseActionName).started -= OnGamePausePressed;
        }
    }

    private void OnMoveAction(InputAction.CallbackContext Context)
    {
        // Each axis is handled on its own, so a diagonal sets one horizontal bit and one vertical
        // bit.
        var Value = Context.ReadValue<Vector2>();
        UpdateHorizontalInput(Value.x);
        UpdateVerticalInput(Value.y);
    }

    private void OnLightAction(InputAction.CallbackContext Context)
    {
        bool IsPressed = Context.ReadValueAsButton();
        UpdateCachedInput(EButtonInput.Light, IsPressed);
    }

    private void OnMediumAction(InputAction.CallbackContext Context)
    {
        UpdateCachedInput(EButtonInput.Medium, Context.ReadValueAsButton());
    }

    private void OnHeavyAction(InputAction.CallbackContext Context)
    {
        UpdateCachedInput(EButtonInput.Heavy, Context.ReadValueAsButton());
    }

    private void OnSpecialAction(InputAction.CallbackContext Context)
    {
        UpdateCachedInput(EButtonInput.Special, Context.ReadValueAsButton());
    }

    private void UpdateHorizontalInput(float XAxis)
    {
        int XAxisValue = GetAxisFromPlayerInput(XAxis);
        if (XAxisValue == 0)
        {
            // A centred axis clears both directions in one call.
            UpdateCachedInput(EButtonInput.Left | EButtonInput.Right, false);
            return;
        }

        // Setting one side and clearing the other means Left and Right are never set together; the
        // vertical axis does the same for Up and Down.
        UpdateCachedInput(EButtonInput.Right, XAxisValue > 0);
        UpdateCachedInput(EButtonInput.Left, XAxisValue < 0);
    }

    private void UpdateVerticalInput(float YAxis)
    {
        int YAxisValue = GetAxisFromPlayerInput(YAxis);
        if (YAxisValue == 0)
        {
            UpdateCachedInput(EButtonInput.Up | EButtonInput.Down, false);
            return;
        }

        UpdateCachedInput(EButtonInput.Up, YAxisValue > 0);
        UpdateCachedInput(EButtonInput.Down, YAxisValue < 0);
    }

    private void OnDashActionPressed(InputAction.CallbackContext Context)
    {
        // A dash arrives as Medium and Heavy pressed together and is queued for release after one
        // read; grab and burst work the same way with their own masks.
        EButtonInput DashCommand = EButtonInput.Medium | EButtonInput.Heavy;

        UpdateCachedInput(DashCommand, true);
        ClearNextFrame |= DashCommand;
    }

    private void OnGrabActionPressed(InputAction.CallbackContext context)
    {
        EButtonInput GrabCommand = EButtonInput.Light | EButtonInput.Special;

        UpdateCachedInput(GrabCommand, true);
        ClearNextFrame |= GrabCommand;
    }

    private void OnBurstActionPressed(InputAction.CallbackContext Context)
    {
        EButtonInput BurstCommand = EButtonInput.FaceButtons;

        UpdateCachedInput(BurstCommand, true);
        ClearNextFrame |= BurstCommand;
    }

    private void OnGamePausePressed(InputAction.CallbackContext Context)
    {
        // Only the press triggers a pause. The game mode must be an EHLocalGameMode, because the
        // cast throws for any other type.
        if(Context.ReadValueAsButton())
        {
            EHLocalGameMode LocalGameMode = (EHLocalGameMode)EHGameInstance.Instance.GameMode;
            LocalGameMode.PauseGame(PlayerNum);
        }
    }
    #endregion Player Input
}
