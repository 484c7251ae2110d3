using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;

/// <summary>
/// The game's in-match input actions: the class Unity's Input System generates from the project's .inputactions asset.
/// One map, "Gameplay". Every action has binding 0 = gamepad and binding 1 = keyboard (player 1's keys).
/// Move: 0 = gamepad left stick, 1 = keyboard 2D-vector composite whose parts are 2 up, 3 down, 4 left, 5 right, 6 = gamepad d-pad.
/// </summary>
public partial class HoloGameInput : IDisposable
{
    public const string MapName = "Gameplay";

    public InputActionAsset asset { get; }

    public HoloGameInput()
    {
        asset = ScriptableObject.CreateInstance<InputActionAsset>();
        asset.name = "HoloGameInput";

        InputActionMap Gameplay = asset.AddActionMap(MapName);

        InputAction Move = Gameplay.AddAction("Move", InputActionType.Value, "<Gamepad>/leftStick", expectedControlLayout: "Vector2");
        Move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        Move.AddBinding("<Gamepad>/dpad");

        AddButton(Gameplay, "Light", "<Gamepad>/buttonWest", "<Keyboard>/j");
        AddButton(Gameplay, "Medium", "<Gamepad>/buttonNorth", "<Keyboard>/k");
        AddButton(Gameplay, "Heavy", "<Gamepad>/buttonEast", "<Keyboard>/l");
        AddButton(Gameplay, "Special", "<Gamepad>/buttonSouth", "<Keyboard>/i");
        AddButton(Gameplay, "Dash", "<Gamepad>/rightShoulder", "<Keyboard>/o");
        AddButton(Gameplay, "Grab", "<Gamepad>/leftShoulder", "<Keyboard>/u");
        AddButton(Gameplay, "Burst", "<Gamepad>/rightTrigger", "<Keyboard>/p");
        AddButton(Gameplay, "Pause", "<Gamepad>/start", "<Keyboard>/escape");
        AddButton(Gameplay, "TrainingReset", "<Gamepad>/select", "<Keyboard>/r");
        AddButton(Gameplay, "TrainingRecord", "<Gamepad>/leftTrigger", "<Keyboard>/t");
        AddButton(Gameplay, "TrainingPlayback", "<Gamepad>/rightStickPress", "<Keyboard>/y");
    }

    private static void AddButton(InputActionMap Map, string ActionName, string GamepadPath, string KeyboardPath)
    {
        InputAction Action = Map.AddAction(ActionName, InputActionType.Button, GamepadPath);
        Action.AddBinding(KeyboardPath);
    }

    public void Dispose()
    {
        asset.Disable();
    }

    /// <summary>When set, the actions listen only to these devices; null means every device.</summary>
    public ReadOnlyArray<InputDevice>? devices
    {
        get { return asset.devices; }
        set { asset.devices = value; }
    }

    public void Enable()
    {
        asset.Enable();
    }

    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
    {
        return asset.FindAction(actionNameOrId, throwIfNotFound);
    }
}
