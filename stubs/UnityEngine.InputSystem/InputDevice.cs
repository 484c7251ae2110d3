// Stand-in for UnityEngine.InputSystem: InputDevice, Keyboard and Gamepad, whose control states player/ sets through SetKey / SetButton / SetStick.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added,
        Removed
    }

    public class InputDevice : InputControl
    {
        public InputDevice() : base(null, null)
        {
            name = LayoutName;
        }

        public override InputDevice device => this;

        public int deviceId { get; internal set; }

        public bool added { get; internal set; }

        internal override float ReadMagnitude()
        {
            return 0f;
        }

        /** The layout this device is bound by in paths: the first stand-in class below InputDevice (Keyboard or Gamepad). */
        internal string LayoutName
        {
            get
            {
                Type t = GetType();
                while (t.BaseType != null && t.BaseType != typeof(InputDevice))
                {
                    t = t.BaseType;
                }
                return t.Name;
            }
        }

        /** True for "<Gamepad>" on any gamepad, "<XInputController>" only on an XInputController, and so on. */
        internal bool HasLayout(string layout)
        {
            for (Type t = GetType(); t != null && t != typeof(InputDevice); t = t.BaseType)
            {
                if (string.Equals(t.Name, layout, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /** The control a binding path ("<Gamepad>/dpad/up") names on this device, or null. */
        internal InputControl TryGetControl(string bindingPath)
        {
            if (string.IsNullOrEmpty(bindingPath))
            {
                return null;
            }
            string trimmed = bindingPath.Trim();
            if (!trimmed.StartsWith("<", StringComparison.Ordinal))
            {
                return null;
            }
            int close = trimmed.IndexOf('>');
            if (close < 0 || !HasLayout(trimmed.Substring(1, close - 1)))
            {
                return null;
            }
            return FindControl(trimmed.Substring(close + 1));
        }

        /** Every control without parts (keys, buttons, stick and d-pad directions): what a rebinding listens to. */
        internal List<InputControl> LeafControls()
        {
            List<InputControl> leaves = new List<InputControl>();
            CollectLeaves(leaves);
            return leaves;
        }

        /** Every control of the device, parents before their parts. */
        internal List<InputControl> AllControls()
        {
            List<InputControl> all = new List<InputControl>();
            Stack<InputControl> pending = new Stack<InputControl>();
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                pending.Push(Children[i]);
            }
            while (pending.Count > 0)
            {
                InputControl control = pending.Pop();
                all.Add(control);
                for (int i = control.Children.Count - 1; i >= 0; i--)
                {
                    pending.Push(control.Children[i]);
                }
            }
            return all;
        }
    }

    public class Keyboard : InputDevice
    {
        static readonly Key[] AllKeys = (Key[])Enum.GetValues(typeof(Key));

        readonly Dictionary<Key, KeyControl> Keys = new Dictionary<Key, KeyControl>();

        public Keyboard()
        {
            foreach (Key key in AllKeys)
            {
                if (key != Key.None)
                {
                    Keys[key] = new KeyControl(key, this);
                }
            }
        }

        static Keyboard Current;

        public static Keyboard current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return Current;
            }
            internal set
            {
                Current = value;
            }
        }

        /** Puts a key down or up; the change is seen by the next InputSystem.Update. */
        public void SetKey(Key key, bool down)
        {
            if (!Keys.TryGetValue(key, out KeyControl control))
            {
                throw new ArgumentException($"There is no key {key}.", nameof(key));
            }
            control.Value = down ? 1f : 0f;
        }

        /** Same, by the key's control name ("space", "enter", "a", "1", "upArrow") or its Key name ("Digit1"); false if unknown. */
        public bool SetKey(string keyName, bool down)
        {
            if (!TryParseKey(keyName, out Key key))
            {
                return false;
            }
            SetKey(key, down);
            return true;
        }

        /** Reads a key by its control name ("upArrow", "1") or its Key name ("UpArrow", "Digit1"), case ignored. */
        public static bool TryParseKey(string keyName, out Key key)
        {
            key = Key.None;
            if (string.IsNullOrWhiteSpace(keyName))
            {
                return false;
            }
            string wanted = keyName.Trim();
            foreach (Key candidate in AllKeys)
            {
                if (candidate == Key.None)
                {
                    continue;
                }
                if (string.Equals(ControlNameOf(candidate), wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(candidate.ToString(), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    key = candidate;
                    return true;
                }
            }
            return false;
        }

        /** The name of a key's control, as in "<Keyboard>/name": camelCase of the Key name, digits as "0".."9". */
        public static string ControlNameOf(Key key)
        {
            string text = key.ToString();
            if (text.StartsWith("Digit", StringComparison.Ordinal) && text.Length == 6)
            {
                return text.Substring(5);
            }
            return char.ToLowerInvariant(text[0]) + text.Substring(1);
        }
    }

    public class Gamepad : InputDevice
    {
        /** The button names player/ may use with SetButton (aliases a/b/x/y and cross/circle/square/triangle work too). */
        public static readonly string[] ButtonNames =
        {
            "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "leftShoulder", "rightShoulder", "leftTrigger", "rightTrigger",
            "start", "select", "leftStickPress", "rightStickPress",
            "dpad/up", "dpad/down", "dpad/left", "dpad/right",
            "leftStick/up", "leftStick/down", "leftStick/left", "leftStick/right",
            "rightStick/up", "rightStick/down", "rightStick/left", "rightStick/right"
        };

        public Gamepad()
        {
            new ButtonControl("buttonSouth", this, "a", "cross");
            new ButtonControl("buttonEast", this, "b", "circle");
            new ButtonControl("buttonWest", this, "x", "square");
            new ButtonControl("buttonNorth", this, "y", "triangle");
            new ButtonControl("leftShoulder", this);
            new ButtonControl("rightShoulder", this);
            new ButtonControl("leftTrigger", this);
            new ButtonControl("rightTrigger", this);
            new ButtonControl("start", this);
            new ButtonControl("select", this);
            new ButtonControl("leftStickPress", this);
            new ButtonControl("rightStickPress", this);
            new DpadControl("dpad", this);
            new StickControl("leftStick", this);
            new StickControl("rightStick", this);
        }

        static Gamepad Current;

        public static Gamepad current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return Current;
            }
            internal set
            {
                Current = value;
            }
        }

        public static ReadOnlyArray<Gamepad> all
        {
            get
            {
                List<Gamepad> pads = new List<Gamepad>();
                foreach (InputDevice device in InputSystem.devices)
                {
                    if (device is Gamepad pad)
                    {
                        pads.Add(pad);
                    }
                }
                return pads.ToArray();
            }
        }

        /** Puts a button down or up: a name from ButtonNames (or an alias); a stick direction pushes that stick fully. False if unknown. */
        public bool SetButton(string controlName, bool down)
        {
            InputControl control = string.IsNullOrWhiteSpace(controlName) ? null : FindControl(controlName.Trim());
            if (control is ButtonControl button)
            {
                button.Value = down ? 1f : 0f;
                return true;
            }
            if (control is StickDirectionControl direction)
            {
                direction.Set(down);
                return true;
            }
            return false;
        }

        /** Sets the left stick's position (each axis -1..1). */
        public void SetStick(Vector2 value)
        {
            SetStick("leftStick", value);
        }

        /** Sets "leftStick" or "rightStick" to a position, or "dpad" to the directions of the value's signs. False if unknown. */
        public bool SetStick(string stickName, Vector2 value)
        {
            InputControl control = string.IsNullOrWhiteSpace(stickName) ? null : FindControl(stickName.Trim());
            if (control is StickControl stick)
            {
                stick.Value = value;
                return true;
            }
            if (control is DpadControl dpad)
            {
                dpad.Right.Value = value.x > 0f ? 1f : 0f;
                dpad.Left.Value = value.x < 0f ? 1f : 0f;
                dpad.Up.Value = value.y > 0f ? 1f : 0f;
                dpad.Down.Value = value.y < 0f ? 1f : 0f;
                return true;
            }
            return false;
        }
    }
}

namespace UnityEngine.InputSystem.XInput
{
    /** An Xbox-style gamepad (the game shows Xbox glyphs for it). */
    public class XInputController : Gamepad
    {
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    /** A PlayStation-style gamepad (the game shows PlayStation glyphs for it). */
    public class DualShockGamepad : Gamepad
    {
    }
}
