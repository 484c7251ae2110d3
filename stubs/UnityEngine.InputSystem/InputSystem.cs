// Stand-in for UnityEngine.InputSystem: InputSystem (the device list, onDeviceChange and the per-frame Update that fires the actions).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;
using static UnityEngine.InputSystem.InputActionRebindingExtensions;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static readonly List<InputDevice> Devices = new List<InputDevice>();
        static readonly Dictionary<string, InputDevice> LayoutPrototypes = new Dictionary<string, InputDevice>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<InputAction> EnabledActions = new List<InputAction>();
        internal static readonly List<RebindingOperation> Rebindings = new List<RebindingOperation>();
        static int NextDeviceId = 1;

        static InputSystem()
        {
            AddDevice<Keyboard>();
        }

        /** Runs the static constructor, which plugs in the keyboard. */
        internal static void EnsureInitialized()
        {
        }

        /** Every device plugged in, the keyboard first. */
        public static ReadOnlyArray<InputDevice> devices => Devices.ToArray();

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        /** Plugs in a new device (player/: AddDevice<Gamepad>() for "plug gamepad") and raises onDeviceChange with Added. */
        public static TDevice AddDevice<TDevice>() where TDevice : InputDevice
        {
            TDevice device = (TDevice)Activator.CreateInstance(typeof(TDevice), true);
            string baseName = device.name;
            int count = 0;
            foreach (InputDevice existing in Devices)
            {
                if (existing.LayoutName == device.LayoutName)
                {
                    count++;
                }
            }
            if (count > 0)
            {
                device.name = baseName + count;
            }
            device.deviceId = NextDeviceId++;
            device.added = true;
            foreach (InputControl control in device.AllControls())
            {
                control.PreviousMagnitude = 0f;
            }
            Devices.Add(device);
            if (device is Keyboard keyboard)
            {
                Keyboard.current = keyboard;
            }
            else if (device is Gamepad gamepad)
            {
                Gamepad.current = gamepad;
            }
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        /**
         * One input frame (Engine.RunFrame runs it before the scripts' updates):
         * rebinding operations see the controls pressed since the last update, then every enabled action samples its bound
         * controls (limited to its devices, overrides applied) and fires started / performed / canceled on the changes.
         */
        public static void Update()
        {
            if (Rebindings.Count > 0)
            {
                List<InputControl> pressed = new List<InputControl>();
                foreach (InputDevice device in Devices)
                {
                    foreach (InputControl control in device.LeafControls())
                    {
                        if (control.PreviousMagnitude < InputAction.PressPoint && control.ReadMagnitude() >= InputAction.PressPoint)
                        {
                            pressed.Add(control);
                        }
                    }
                }
                if (pressed.Count > 0)
                {
                    foreach (RebindingOperation operation in Rebindings.ToArray())
                    {
                        operation.OnControlsPressed(pressed);
                    }
                }
            }

            foreach (InputAction action in EnabledActions.ToArray())
            {
                if (action.enabled)
                {
                    action.Process();
                }
            }

            foreach (InputDevice device in Devices)
            {
                foreach (InputControl control in device.AllControls())
                {
                    control.PreviousMagnitude = control.ReadMagnitude();
                }
            }
        }

        /**
         * Stand-in only, for a new run in the same process (tests): disables every action, drops rebinding operations and
         * onDeviceChange listeners, unplugs every device and plugs in a fresh keyboard.
         */
        public static void Reset()
        {
            foreach (InputAction action in EnabledActions.ToArray())
            {
                action.Disable();
            }
            EnabledActions.Clear();
            Rebindings.Clear();
            onDeviceChange = null;
            foreach (InputDevice device in Devices)
            {
                device.added = false;
            }
            Devices.Clear();
            Keyboard.current = null;
            Gamepad.current = null;
            AddDevice<Keyboard>();
        }

        /** The devices an action listens to: its restriction (map, else asset) among the plugged devices, else all of them. */
        internal static List<InputDevice> DevicesFor(InputDevice[] restriction)
        {
            if (restriction == null)
            {
                return new List<InputDevice>(Devices);
            }
            List<InputDevice> allowed = new List<InputDevice>();
            foreach (InputDevice device in restriction)
            {
                if (device != null && device.added && !allowed.Contains(device))
                {
                    allowed.Add(device);
                }
            }
            return allowed;
        }

        /** Whether a binding path names a control that a device of its layout has ("<Keyboard>/space", "<Gamepad>/dpad/up"). */
        internal static bool IsValidPath(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("<", StringComparison.Ordinal) || path.IndexOf('>') < 0)
            {
                return false;
            }
            string layout = path.Substring(1, path.IndexOf('>') - 1);
            if (!LayoutPrototypes.TryGetValue(layout, out InputDevice prototype))
            {
                Type type = FindLayoutType(layout);
                if (type == null)
                {
                    return false;
                }
                prototype = (InputDevice)Activator.CreateInstance(type, true);
                LayoutPrototypes[layout] = prototype;
            }
            return prototype.TryGetControl(path) != null;
        }

        static Type FindLayoutType(string layout)
        {
            foreach (Type type in typeof(InputDevice).Assembly.GetTypes())
            {
                if (typeof(InputDevice).IsAssignableFrom(type) && type != typeof(InputDevice) && !type.IsAbstract
                    && string.Equals(type.Name, layout, StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }
            return null;
        }
    }
}
