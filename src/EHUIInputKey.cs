/*
 * Shows the key or button currently bound to an action as text or an icon, adapted to the player's
 * device type. The device type is worked out from the player's input device. SetAction then picks
 * binding 1 for keyboards or 0 for every other type and draws it. Keyboard keys appear as
 * upper-case text over a default sprite, and other devices use a sprite looked up by binding path
 * in the game's input binding table.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.UI;

public class EHUIInputKey : MonoBehaviour {

    [SerializeField] int DefaultPlayerIndex = -1;
    [SerializeField] InputActionReference DefaultBinding;
    [SerializeField] Image KeybindImage;
    [SerializeField] TMP_Text Text;
    [SerializeField] Sprite DefaultSprite;
    [SerializeField] bool HideIfDefaultControllerNull;

    EControllerType ControllerType;

    public void Awake()
    {
        // A negative DefaultPlayerIndex skips device detection.
        if(DefaultPlayerIndex >= 0)
        {
            SetControllerTypeByPlayerIndex(DefaultPlayerIndex);
        }

        if(DefaultBinding != null)
        {
            SetAction(DefaultBinding);
        }

        // Hides the parent object, not just this one, when no device is found for
        // DefaultPlayerIndex.
        if(HideIfDefaultControllerNull && EHGameInstance.Instance.GetPlayerInputDeviceByIndex(DefaultPlayerIndex) == null)
        {
            transform.parent.gameObject.SetActive(false);
        }
    }

    public void SetControllerTypeByPlayerIndex(int PlayerIndex)
    {
        // Index 1 maps to player 2, and every other index, including -1, maps to player 1.
        InputDevice Device = PlayerIndex == 1 ? EHGameInstance.Instance.Player2InputDevice : EHGameInstance.Instance.Player1InputDevice;

        if (Device == null)
        {
            ControllerType = EControllerType.Default;
            return;
        }

        if (Device is UnityEngine.InputSystem.XInput.XInputController)
        {
            ControllerType = EControllerType.Xbox;
        }
        else if (Device is UnityEngine.InputSystem.DualShock.DualShockGamepad)
        {
            ControllerType = EControllerType.PlayStation;
        }
        else if (Device is Keyboard)
        {
            ControllerType = EControllerType.Keyboard;
        }
        else
        {
            ControllerType = EControllerType.Default;
        }

        // Redraws the default binding so that it matches the new device type.
        if (DefaultBinding)
        {
            SetAction(DefaultBinding);
        }
    }

    public void SetAction(InputAction Action)
    {
        if (Action == null)
        {
            return;
        }

        ReadOnlyArray<InputBinding> bindings = Action.bindings;

        // The keyboard binding is expected at index 1 and every other device's at 0, the same
        // split the controls screen uses when saving.
        SetKeyBind(bindings[ControllerType == EControllerType.Keyboard ? 1 : 0]);
    }

    void SetKeyBind(InputBinding Keybind)
    {
        // Cleared first so that a non-keyboard device shows no leftover text.
        Text.text = "";

        EHInputBindingRow InputBindingRow = EHGameInstance.Instance.DataTableManager.GetInputBindingTable().GetInputByPath(Keybind.effectivePath);
        if (ControllerType == EControllerType.Keyboard)
        {
            // For example, "<Keyboard>/space" is shown as "SPACE".
            string[] bindPath = Keybind.effectivePath.Split("/");
            if (bindPath.Length > 0)
            {
                KeybindImage.sprite = DefaultSprite;
                string bindKey = bindPath[bindPath.Length - 1];
                Text.text = bindKey.ToUpper();
            }
        }
        else if (InputBindingRow != null)
        {
            // On a non-keyboard device with no matching table row, the sprite is left unchanged
            // and the text stays empty.
            KeybindImage.sprite = InputBindingRow.GetSpriteByType(ControllerType);
        }
    }
}
