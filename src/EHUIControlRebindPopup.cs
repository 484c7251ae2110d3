/*
 * Popup that captures one new control for a single binding of an action, using the Input System's
 * interactive rebinding. The binding screen opens it with a player index and a bind row. Two
 * frames later it starts an operation that accepts only controls from that player's device and
 * restarts itself on rejected input. On acceptance or cancel it asks the binding screen to close
 * it, and it disposes any operation it still holds on destroy.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;
using static UnityEngine.InputSystem.InputActionRebindingExtensions;

public class EHUIControlRebindPopup : MonoBehaviour
{
    EHUIControllerBindingScreen AssociatedBindingScreen;

    [SerializeField] EHLocalizedTextComponent RebindInputText;

    InputDevice CachedDevice;
    InputAction ActionToBind;
    InputControl LastControlPressed;

    void Awake()
    {
        AssociatedBindingScreen = GetComponentInParent<EHUIControllerBindingScreen>();
    }

    RebindingOperation rebind;

    void OnDestroy()
    {
        if(rebind != null)
        {
            rebind.Dispose();
        }
    }

    public void OpenUIRebindPopup(int PlayerIndex, EHUIControllerBind Asset, int BindingIndex)
    {
        ActionToBind = Asset.GetInputAction();
        CachedDevice = EHGameInstance.Instance.GetPlayerInputDeviceByIndex(PlayerIndex);

        RebindInputText.SetText(Asset.GetButtonText());

        int BindingOverrideIndex = Asset.GetBindingIndex();
        // The row's own binding index wins when it is above 0. Otherwise the screen's device index
        // is used, which is 1 for keyboards and 0 for other devices.
        StartCoroutine(BlockForOneFrame(BindingOverrideIndex > 0 ? BindingOverrideIndex : BindingIndex));
    }

    void CloseUIRebindPopup()
    {
        AssociatedBindingScreen.CloseRebindPopup();
    }

    void DoRebind(InputAction Action, int BindingIndex)
    {
        // A null action or negative index starts nothing, leaving the popup open with no operation
        // running.
        if (Action == null || BindingIndex < 0)
            return;

        // Disposing before replacing keeps a single live operation, and restarts from OnComplete
        // also pass through here.
        if (rebind != null)
        {
            rebind.Dispose();
        }

        rebind = Action.PerformInteractiveRebinding(BindingIndex);

        rebind.OnComplete( operation =>
        {
            // The operation restarts instead of closing in three cases: a control from another
            // device, a repeat of the previously accepted control, or a non-keyboard device whose
            // action's first binding path lacks "<Gamepad>". On acceptance, the Input System has
            // already applied the control as a binding override, which the binding screen later
            // saves.
            if (operation.selectedControl.device == CachedDevice)
            {
                InputControl NewControl = operation.selectedControl;

                if (NewControl != LastControlPressed)
                {
                    // LastControlPressed persists across popups, so the same control cannot be
                    // accepted twice in a row, even for different actions.
                    LastControlPressed = NewControl;
                    if (CachedDevice is Keyboard || Action.bindings[0].effectivePath.Contains("<Gamepad>"))
                    {
                        operation.Dispose();
                        CloseUIRebindPopup();
                    }
                    else
                    {
                        DoRebind(Action, BindingIndex);
                    }
                }
                else
                {
                    DoRebind(Action, BindingIndex);
                }
            }
            else
            {
                DoRebind(Action, BindingIndex);
            }

            // in editor we must dispose, packaged game we keep this open
            if (!Application.isPlaying)
            {
                operation.Dispose();
            }
        });

        rebind.OnCancel( Operation =>
        {
            Operation.Dispose();
            CloseUIRebindPopup();
        });

        // Start on a gamepad or Escape on a keyboard cancels the operation. Enter, both sticks,
        // the d-pad and Select cannot be chosen.
        rebind = rebind.WithCancelingThrough("<Gamepad>/start")
                   .WithCancelingThrough("<Keyboard>/escape")
                   .WithControlsExcluding("<Keyboard>/enter")
                   .WithControlsExcluding("<Gamepad>/leftStick")
                   .WithControlsExcluding("<Gamepad>/rightStick")
                   .WithControlsExcluding("<Gamepad>/dpad")
                   .WithControlsExcluding("<Gamepad>/select");

        rebind.Start();
    }

    IEnumerator BlockForOneFrame(int BindingIndex)
    {
        // Two frames pass before the operation starts.
        yield return null;
        yield return null;
        DoRebind(ActionToBind, BindingIndex);
    }
}
