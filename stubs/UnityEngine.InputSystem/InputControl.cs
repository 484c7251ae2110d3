// Stand-in for UnityEngine.InputSystem: InputControl (a button, key, stick or d-pad of a device) and the control kinds behind it.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly List<InputControl> Children = new List<InputControl>();
        internal string[] Aliases = Array.Empty<string>();

        /** The actuation that the last InputSystem.Update saw; a press is a rise from below to at least the press point. */
        internal float PreviousMagnitude;

        internal InputControl(string name, InputControl parent)
        {
            this.name = name;
            this.parent = parent;
            if (parent != null)
            {
                parent.Children.Add(this);
            }
        }

        public string name { get; internal set; }

        public InputControl parent { get; }

        public virtual InputDevice device => parent?.device;

        public string path => parent == null ? "/" + name : parent.path + "/" + name;

        public override string ToString()
        {
            return path;
        }

        /** True when the control's value is a Vector2 (a stick or d-pad); otherwise it is a float. */
        internal virtual bool IsVector => false;

        /** How far the control is actuated, 0..1 (a vector's length, capped at 1). */
        internal abstract float ReadMagnitude();

        internal virtual float ReadFloat()
        {
            return ReadMagnitude();
        }

        internal virtual Vector2 ReadVector2()
        {
            return Vector2.zero;
        }

        /** The path below the device, e.g. "buttonSouth" or "dpad/up". */
        internal string RelativePath => parent == null || parent is InputDevice ? name : parent.RelativePath + "/" + name;

        internal bool IsNamed(string controlName)
        {
            if (string.Equals(name, controlName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            foreach (string alias in Aliases)
            {
                if (string.Equals(alias, controlName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        internal InputControl FindChild(string controlName)
        {
            foreach (InputControl child in Children)
            {
                if (child.IsNamed(controlName))
                {
                    return child;
                }
            }
            return null;
        }

        /** The control at a path below this one ("dpad/up"), or null. */
        internal InputControl FindControl(string relativePath)
        {
            InputControl control = this;
            foreach (string segment in relativePath.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                control = control.FindChild(segment);
                if (control == null)
                {
                    return null;
                }
            }
            return control == this ? null : control;
        }

        internal bool IsSelfOrDescendantOf(InputControl other)
        {
            for (InputControl c = this; c != null; c = c.parent)
            {
                if (c == other)
                {
                    return true;
                }
            }
            return false;
        }

        internal void CollectLeaves(List<InputControl> leaves)
        {
            foreach (InputControl child in Children)
            {
                if (child.Children.Count == 0)
                {
                    leaves.Add(child);
                }
                else
                {
                    child.CollectLeaves(leaves);
                }
            }
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /** A button, trigger or key: a float that is 0 up and 1 down. */
    internal class ButtonControl : InputControl
    {
        internal float Value;

        internal ButtonControl(string name, InputControl parent, params string[] aliases) : base(name, parent)
        {
            Aliases = aliases;
        }

        internal override float ReadMagnitude()
        {
            return Math.Clamp(Value, 0f, 1f);
        }

        internal override float ReadFloat()
        {
            return Value;
        }
    }

    internal sealed class KeyControl : ButtonControl
    {
        internal KeyControl(Key key, InputControl parent) : base(Keyboard.ControlNameOf(key), parent)
        {
            keyCode = key;
        }

        internal Key keyCode { get; }
    }

    /** A thumbstick: a Vector2 set by player/, with up/down/left/right parts that read its positive and negative halves. */
    internal sealed class StickControl : InputControl
    {
        internal Vector2 Value;

        internal StickControl(string name, InputControl parent) : base(name, parent)
        {
            new StickDirectionControl("up", this, 0f, 1f);
            new StickDirectionControl("down", this, 0f, -1f);
            new StickDirectionControl("left", this, -1f, 0f);
            new StickDirectionControl("right", this, 1f, 0f);
        }

        internal override bool IsVector => true;

        internal override float ReadMagnitude()
        {
            return Math.Min(Value.magnitude, 1f);
        }

        internal override Vector2 ReadVector2()
        {
            return Value;
        }
    }

    internal sealed class StickDirectionControl : InputControl
    {
        readonly float DirX;
        readonly float DirY;

        internal StickDirectionControl(string name, StickControl parent, float dirX, float dirY) : base(name, parent)
        {
            DirX = dirX;
            DirY = dirY;
        }

        StickControl Stick => (StickControl)parent;

        internal override float ReadMagnitude()
        {
            Vector2 v = Stick.Value;
            return Math.Clamp(v.x * DirX + v.y * DirY, 0f, 1f);
        }

        /** Pushes the stick fully toward this direction (down) or lets that axis go back to the middle (up). */
        internal void Set(bool down)
        {
            Vector2 v = Stick.Value;
            if (DirX != 0f)
            {
                if (down)
                {
                    v.x = DirX;
                }
                else if (Math.Sign(v.x) == Math.Sign(DirX))
                {
                    v.x = 0f;
                }
            }
            else
            {
                if (down)
                {
                    v.y = DirY;
                }
                else if (Math.Sign(v.y) == Math.Sign(DirY))
                {
                    v.y = 0f;
                }
            }
            Stick.Value = v;
        }
    }

    /** A d-pad: four buttons read together as a Vector2 (right - left, up - down). */
    internal sealed class DpadControl : InputControl
    {
        internal readonly ButtonControl Up;
        internal readonly ButtonControl Down;
        internal readonly ButtonControl Left;
        internal readonly ButtonControl Right;

        internal DpadControl(string name, InputControl parent) : base(name, parent)
        {
            Up = new ButtonControl("up", this);
            Down = new ButtonControl("down", this);
            Left = new ButtonControl("left", this);
            Right = new ButtonControl("right", this);
        }

        internal override bool IsVector => true;

        internal override float ReadMagnitude()
        {
            return Math.Min(ReadVector2().magnitude, 1f);
        }

        internal override Vector2 ReadVector2()
        {
            return new Vector2(Right.ReadMagnitude() - Left.ReadMagnitude(), Up.ReadMagnitude() - Down.ReadMagnitude());
        }
    }
}
