/*
 * Shows the application version, and rebuilds the UI controller's input from every connected
 * device whenever one is added. Other device changes are ignored, and the static onDeviceChange
 * subscription is removed in OnDestroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class EHLobbyHUD : EHBaseHUD
{
    [SerializeField] private TMP_Text VersionText;
    
    protected override void Awake()
    {
        base.Awake();

        VersionText.text = $"Ver. {Application.version}";
        InputSystem.onDeviceChange += OnPlayerInputDeviceAdded;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        InputSystem.onDeviceChange -= OnPlayerInputDeviceAdded;
    }

    private void OnPlayerInputDeviceAdded(InputDevice NewDevice, InputDeviceChange DeviceChange)
    {
        if (DeviceChange != InputDeviceChange.Added)
        {
            return;
        }

        UIPlayerController.UninitializePlayerInput();
        UIPlayerController.InitializePlayerInput(InputSystem.devices.ToArray());
    }
}
