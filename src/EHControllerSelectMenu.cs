/*
 * Lets each connected gamepad, plus the keyboard, claim the Player 1 or Player 2 slot by pushing
 * left or right, then passes the claimed devices to the game instance and loads character select.
 * OnShowScene rebuilds the device list and icons through InitializeControllers and subscribes
 * OnMoveController to the Move action; OnHideScene removes that subscription.
 * AllAvailableControllers and AllControllerIcons are filled in the same order, so one index
 * addresses both a device and its icon. Player1Device and Player2Device hold the claims, and once
 * submit starts the transition, IsTransitioning blocks all further input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// This controller select menu is a complicated process
/// It is for both using the keyboard or controllers of various types
/// Every controller will spawn an icon and if the controller's stick is pushed left or right
/// it will set that controller for Player 1 or player 2 if it can. 
/// However, because we are using the new input system we would need to determine which players are assigned
/// which controller types and then assign the controller type to each. 
/// We do not want players to load into a scene and possibly reconfigure their controllers
/// to be another input device.
/// </summary>
public class EHControllerSelectMenu : EHBaseScene
{
    /// <summary>
    /// Remembers the last horizontal direction per device, so holding the stick past the deadzone
    /// acts once instead of on every callback.
    /// </summary>
    private class EHInputDeviceInfo
    {
        public FVector2Int PreviousInput;
        public InputDevice Device;
    }

    /// <summary>
    /// Minimum absolute horizontal value that counts as a push: x = 0.5 resets the device's
    /// previous input, while x = 0.7 counts as a push right.
    /// </summary>
    private const float ControllerDeadzone = 0.6f;

    [SerializeField] private EHControllerIcon ControllerTemplate;
    [SerializeField] private List<EHControllerPlayerPanel> PlayerPanels;

    /// <summary>
    /// This is the vertical position where controllers will start.
    /// </summary>
    [SerializeField] private RectTransform ControllerStartingPivot;
    [SerializeField] private SceneField CharacterSelectSceneToLoad;
    [SerializeField] private EHFadeInUI fadeInUI; 

    /// <summary>
    /// Icon i belongs to device i in AllAvailableControllers; both lists are rebuilt together in
    /// InitializeControllers.
    /// </summary>
    private readonly List<EHControllerIcon> AllControllerIcons = new List<EHControllerIcon>();
    private List<EHInputDeviceInfo> AllAvailableControllers;

    /// <summary>
    /// The device that claimed each slot, or null when the slot is free; each slot holds at most
    /// one device.
    /// </summary>
    private UnityEngine.InputSystem.InputDevice Player1Device = null;
    private InputDevice Player2Device = null;
    private PlayerInput AllPlayerInput;

    private bool IsTransitioning;

    protected override void Awake()
    {
        base.Awake();
        AllAvailableControllers = new List<EHInputDeviceInfo>();

        // A PlayerInput on this same object is required; its Move action and control scheme are
        // used below.
        AllPlayerInput = GetComponent<PlayerInput>();
    }

    public override void OnShowScene()
    {
        base.OnShowScene();

        InitializeControllers();

        InputAction MoveAction = AllPlayerInput.actions["Move"];
        // Canceled is also handled because releasing the stick reports a zero value, which falls
        // under the deadzone and clears PreviousInput.
        MoveAction.performed += OnMoveController;
        MoveAction.canceled += OnMoveController;
    }

    public override void OnHideScene()
    {
        base.OnHideScene();

        InputAction MoveAction = AllPlayerInput.actions["Move"];

        // Must remove exactly the handlers added in OnShowScene; otherwise each later show would
        // add another subscription and every push would be handled more than once.
        MoveAction.performed -= OnMoveController;
        MoveAction.canceled -= OnMoveController;
    }

    private void OnMoveController(InputAction.CallbackContext Context)
    {
        if (IsTransitioning)
        {
            return;
        }

        Vector2 InputValue = Context.ReadValue<Vector2>();

        // Only the sign of x is kept, e.g. x = -0.8 becomes X = -1, so any push past the deadzone
        // compares equally with the previous one.
        FVector2Int CurrentInput = new FVector2Int((int) Mathf.Sign(InputValue.x), 0);

        for (int i = 0; i < AllAvailableControllers.Count; i++)
        {
            // Events from a device not in the list, such as one connected after the scene was
            // shown, match nothing and are ignored.
            if (Context.control.device == AllAvailableControllers[i].Device)
            {
                if (Mathf.Abs(InputValue.x) < ControllerDeadzone)
                {
                    // Returning to centre clears the memory, so the next push in the same
                    // direction counts again.
                    AllAvailableControllers[i].PreviousInput = FVector2Int.Zero;
                    return;
                }

                if (InputValue.x < 0.0f)
                {
                    // Edge detection: with PreviousInput.X already -1 and the stick still held
                    // left, nothing happens.
                    if (CurrentInput.X != AllAvailableControllers[i].PreviousInput.X)
                    {
                        // Pushing left from Player 2 only frees that slot; the stick must return
                        // to centre and be pushed left again to claim Player 1, and a device
                        // already holding Player 1 gets no effect.
                        if (Context.control.device == Player2Device)
                        {
                            SetPlayerUnoccupied(1, i);
                            Player2Device = null;
                        }
                        else if (Player1Device == null)
                        {
                            Player1Device = Context.control.device;
                            SetPlayerOccupied(0, i);
                        }
                    }
                }
                else if (InputValue.x > 0.0f)
                {
                    if (CurrentInput.X != AllAvailableControllers[i].PreviousInput.X)
                    {
                        // Mirror of the left branch: pushing right from Player 1 frees it,
                        // otherwise the device takes Player 2 if free.
                        if (Context.control.device == Player1Device)
                        {
                            SetPlayerUnoccupied(0, i);
                            Player1Device = null;
                        }
                        else if (Player2Device == null)
                        {
                            Player2Device = Context.control.device;
                            SetPlayerOccupied(1, i);
                        }
                    }
                }

                // Recorded even when no slot changed, so a blocked claim is not retried until the
                // stick is released.
                AllAvailableControllers[i].PreviousInput = CurrentInput;
                return;
            }
        }
    }

    private void InitializeControllers()
    {
        // Claims are reset each time the scene is shown, along with panels and icons below.
        Player1Device = null;
        Player2Device = null;

        foreach (EHControllerIcon ControllerIcon in AllControllerIcons)
        {
            Destroy(ControllerIcon.gameObject);
        }

        foreach (EHControllerPlayerPanel ControllerPanel in PlayerPanels)
        {
            ControllerPanel.SetIsOccupied(false);
        }

        AllAvailableControllers.Clear();
        AllControllerIcons.Clear();

        int CurrentControllerDrawIndex = 0;

        //logic to determine what controllers are available
        foreach (Gamepad CurrGamepad in Gamepad.all)
        {
            // Gamepads are added first and the keyboard last, so the keyboard always gets the
            // highest icon number.
            AllAvailableControllers.Add(new EHInputDeviceInfo
            {
                PreviousInput = FVector2Int.Zero,
                Device = CurrGamepad
            });
        }

        //always assign a keyboard as a usable device
        if (Keyboard.current != null)
        {
            AllAvailableControllers.Add(new EHInputDeviceInfo
            {
                PreviousInput = FVector2Int.Zero,
                Device = Keyboard.current
            });
        }

        List<InputDevice> Devices = new List<InputDevice>();

        foreach (EHInputDeviceInfo CurrDevice in AllAvailableControllers)
        {
            Devices.Add(CurrDevice.Device);
        }

        // Pairs every listed device with this PlayerInput so that Move events can arrive from each
        // of them.
        AllPlayerInput.SwitchCurrentControlScheme(Devices.ToArray());

        //spawn our icons in front of the user
        foreach (EHInputDeviceInfo CurrDevice in AllAvailableControllers)
        {
            EHControllerIcon NewControllerIcon = Instantiate(ControllerTemplate, transform);

            NewControllerIcon.SetControllerNumber(CurrentControllerDrawIndex + 1);

            // Each icon sits 25 units below the previous one; the third device (index 2) starts 50
            // units below the pivot. The post-increment advances the index after use.
            NewControllerIcon.GetComponent<RectTransform>().anchoredPosition =
                ControllerStartingPivot.anchoredPosition +
                (CurrentControllerDrawIndex++ * 25) * Vector2.down;

            AllControllerIcons.Add(NewControllerIcon);
        }
    }

    /// <summary>
    /// PlayerIndex 0 is Player 1 and 1 is Player 2; the icon shows PlayerIndex + 1 and moves onto
    /// that player's panel.
    /// </summary>
    private void SetPlayerOccupied(int PlayerIndex, int ControllerIndex)
    {
        PlayerPanels[PlayerIndex].SetIsOccupied(true);

        AllControllerIcons[ControllerIndex].SetSelectedPlayerNumber(PlayerIndex + 1);
        AllControllerIcons[ControllerIndex].MoveToPosition(PlayerPanels[PlayerIndex].GetControllerPosition());

        AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Move);
    }

    private void SetPlayerUnoccupied(int PlayerIndex, int ControllerIndex)
    {
        PlayerPanels[PlayerIndex].SetIsOccupied(false);

        AllControllerIcons[ControllerIndex].SetSelectedPlayerNumber(0);
        // Number 0 clears the icon's player label, and the position repeats the layout from
        // InitializeControllers, returning the icon to its own row.
        AllControllerIcons[ControllerIndex].MoveToPosition(ControllerStartingPivot.anchoredPosition +
                                                           (ControllerIndex * 25) * Vector2.down);

        AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Move);
    }

    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        if (IsTransitioning)
        {
            return;
        }
        
        base.OnBackButtonPressed(IsDown, Index);

        // Only the press pops the scene; the release is passed to the base and otherwise ignored.
        if (IsDown)
        {
            PopMe();
            AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Cancel);
        }
    }

    public override void OnSubmitButtonPressed(bool IsDown, int Index)
    {
        base.OnSubmitButtonPressed(IsDown, Index);
        if (!IsDown || IsTransitioning)
        {
            return;
        }

        // At least one slot must be claimed; a single player is allowed and the free slot is
        // stored as null.
        if (Player1Device == null && Player2Device == null)
        {
            return;
        }

        StartCoroutine(BeginTransitionToCharacterSelect());
    }

    private IEnumerator BeginTransitionToCharacterSelect()
    {
        AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Submit);
        
        // Never cleared here, since the level load follows; it stops submit, back and movement
        // from acting during the fade.
        IsTransitioning = true;
        EHGameInstance.Instance.Player1InputDevice = Player1Device;
        EHGameInstance.Instance.Player2InputDevice = Player2Device;
        
        // The fade length matches the wait, so the load starts as the fade completes.
        fadeInUI.FadeIn(.5f);
        yield return new WaitForSeconds(.5f);
        
        EHGameInstance.Instance.LoadLevel(CharacterSelectSceneToLoad);
    }
}
