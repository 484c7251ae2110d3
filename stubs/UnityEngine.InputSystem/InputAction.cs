// Stand-in for UnityEngine.InputSystem: InputAction, its CallbackContext, InputActionType and InputActionPhase.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    /**
     * An action: bindings by path, enabled or not. InputSystem.Update samples an enabled action's bound controls on the
     * devices it may use, with overrides applied. A Button fires started and performed when pressed, canceled when released;
     * a Value fires started when it leaves zero, performed on every change to a non-zero value, canceled when back to zero.
     * Among several bound controls the most actuated one counts. Disabling resets the action without callbacks, and a
     * Button that is held when its action is enabled needs releasing first, as in Unity.
     */
    public sealed class InputAction
    {
        /// <summary>
        /// Fixed values here, so changed settings have no effect. Unity takes the press point from
        /// InputSystem.settings.defaultButtonPressPoint (0.5 by default) or from the control's own
        /// press point. It takes the release point as the press point times buttonReleaseThreshold
        /// (0.75 by default).
        /// </summary>
        internal const float PressPoint = 0.5f;
        internal const float ReleasePoint = 0.375f;

        InputBinding[] m_Bindings = Array.Empty<InputBinding>();
        ActionValue m_Value;
        InputControl m_ActiveControl;
        bool m_Pressed;
        bool m_WaitForRelease;

        /// <summary>
        /// This constructor is internal here, so actions exist only inside a map, through
        /// AddAction. Unity's InputAction has a public constructor for standalone actions.
        /// </summary>
        internal InputAction(string name, InputActionType type, string expectedControlType)
        {
            this.name = name;
            this.type = type;
            this.expectedControlType = expectedControlType;
        }

        public string name { get; }

        public InputActionType type { get; }

        /** "Vector2", "Button" or null, as given when the action was added. */
        public string expectedControlType { get; }

        public InputActionMap actionMap { get; internal set; }

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings);

        public bool enabled { get; private set; }

        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled)
            {
                return;
            }
            enabled = true;
            phase = InputActionPhase.Waiting;
            m_Value = default;
            m_ActiveControl = null;
            m_Pressed = false;
            m_WaitForRelease = false;
            if (type == InputActionType.Button)
            {
                Sample(out ActionValue held, out InputControl _);
                m_WaitForRelease = held.Magnitude >= PressPoint;
            }
            InputSystem.EnabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            enabled = false;
            // Here, disabling a started or performed action changes its phase without any
            // callback. Unity instead cancels an action that is in progress and fires canceled.
            phase = InputActionPhase.Disabled;
            m_Value = default;
            m_ActiveControl = null;
            m_Pressed = false;
            m_WaitForRelease = false;
            InputSystem.EnabledActions.Remove(this);
        }

        /** The value as of the last InputSystem.Update (Vector2 for sticks, d-pads and 2D composites, float for buttons). */
        public TValue ReadValue<TValue>() where TValue : struct
        {
            return m_Value.Read<TValue>(this, m_ActiveControl);
        }

        public override string ToString()
        {
            return actionMap != null ? actionMap.name + "/" + name : name;
        }

        internal void AppendBinding(InputBinding binding)
        {
            Array.Resize(ref m_Bindings, m_Bindings.Length + 1);
            m_Bindings[m_Bindings.Length - 1] = binding;
        }

        internal void SetOverride(int bindingIndex, string path)
        {
            if (bindingIndex < 0 || bindingIndex >= m_Bindings.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Binding index {bindingIndex} is out of range of the {m_Bindings.Length} bindings of action '{this}'.");
            }
            m_Bindings[bindingIndex].overridePath = path;
        }

        internal InputAction Copy()
        {
            InputAction copy = new InputAction(name, type, expectedControlType);
            copy.m_Bindings = (InputBinding[])m_Bindings.Clone();
            return copy;
        }

        InputDevice[] DeviceRestriction => actionMap?.DeviceRestriction ?? actionMap?.asset?.DeviceRestriction;

        /** One input frame for this action. */
        internal void Process()
        {
            Sample(out ActionValue value, out InputControl control);
            if (type == InputActionType.Button)
            {
                ProcessButton(value, control);
            }
            else
            {
                // PassThrough takes the Value path here, so it gets started and canceled and keeps
                // only the most actuated control. Unity's PassThrough skips started, fires
                // performed on every value change and does not pick among controls.
                ProcessValue(value, control);
            }
        }

        void ProcessButton(ActionValue value, InputControl control)
        {
            if (m_WaitForRelease)
            {
                if (value.Magnitude < ReleasePoint)
                {
                    m_WaitForRelease = false;
                }
                return;
            }
            if (!m_Pressed)
            {
                if (value.Magnitude >= PressPoint)
                {
                    m_Pressed = true;
                    m_Value = value;
                    m_ActiveControl = control;
                    Fire(InputActionPhase.Started);
                    if (enabled && m_Pressed)
                    {
                        Fire(InputActionPhase.Performed);
                    }
                }
                return;
            }
            if (value.Magnitude < ReleasePoint)
            {
                m_Pressed = false;
                m_Value = ActionValue.Zero(false);
                Fire(InputActionPhase.Canceled);
                if (enabled)
                {
                    phase = InputActionPhase.Waiting;
                    m_ActiveControl = null;
                }
                return;
            }
            m_Value = value;
            m_ActiveControl = control;
        }

        void ProcessValue(ActionValue value, InputControl control)
        {
            if (value.SameAs(m_Value))
            {
                if (control != null)
                {
                    m_ActiveControl = control;
                }
                return;
            }
            m_Value = value;
            if (!value.IsZero)
            {
                m_ActiveControl = control;
                if (phase == InputActionPhase.Waiting)
                {
                    Fire(InputActionPhase.Started);
                }
                if (enabled && !m_Value.IsZero)
                {
                    Fire(InputActionPhase.Performed);
                }
                return;
            }
            Fire(InputActionPhase.Canceled);
            if (enabled)
            {
                phase = InputActionPhase.Waiting;
                m_ActiveControl = null;
            }
        }

        void Fire(InputActionPhase newPhase)
        {
            phase = newPhase;
            Action<CallbackContext> callbacks = newPhase == InputActionPhase.Started ? started
                : newPhase == InputActionPhase.Performed ? performed
                : canceled;
            if (callbacks == null)
            {
                return;
            }
            CallbackContext context = new CallbackContext(this, m_ActiveControl, m_Value, newPhase);
            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList())
            {
                try
                {
                    callback(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /** Reads every binding on the devices the action may use and keeps the most actuated control. */
        void Sample(out ActionValue best, out InputControl bestControl)
        {
            List<InputDevice> devices = InputSystem.DevicesFor(DeviceRestriction);
            best = ActionValue.Zero(expectedControlType == "Vector2");
            bestControl = null;
            for (int i = 0; i < m_Bindings.Length; i++)
            {
                InputBinding binding = m_Bindings[i];
                if (binding.isPartOfComposite)
                {
                    continue;
                }
                if (binding.isComposite)
                {
                    int end = i + 1;
                    while (end < m_Bindings.Length && m_Bindings[end].isPartOfComposite)
                    {
                        end++;
                    }
                    ActionValue composite = SampleComposite(binding, i + 1, end, devices, out InputControl partControl);
                    if (composite.Magnitude > best.Magnitude)
                    {
                        best = composite;
                        bestControl = partControl;
                    }
                    i = end - 1;
                    continue;
                }
                foreach (InputDevice device in devices)
                {
                    InputControl control = device.TryGetControl(binding.effectivePath);
                    if (control == null)
                    {
                        continue;
                    }
                    ActionValue value = ActionValue.Of(control);
                    if (value.Magnitude > best.Magnitude)
                    {
                        best = value;
                        bestControl = control;
                    }
                }
            }
        }

        /**
         * A 2D-vector composite: each part pressed counts 1, the vector is (right - left, up - down), normalized.
         * Its control is the part that was pressed last (else the most actuated one).
         */
        ActionValue SampleComposite(InputBinding composite, int first, int end, List<InputDevice> devices, out InputControl partControl)
        {
            float up = 0f;
            float down = 0f;
            float left = 0f;
            float right = 0f;
            float strongest = 0f;
            partControl = null;
            for (int i = first; i < end; i++)
            {
                float part = 0f;
                foreach (InputDevice device in devices)
                {
                    InputControl control = device.TryGetControl(m_Bindings[i].effectivePath);
                    if (control == null)
                    {
                        continue;
                    }
                    float magnitude = control.ReadMagnitude();
                    float score = magnitude > control.PreviousMagnitude ? magnitude + 1f : magnitude;
                    if (score > strongest)
                    {
                        strongest = score;
                        partControl = control;
                    }
                    part = Math.Max(part, magnitude >= PressPoint ? 1f : 0f);
                }
                switch ((m_Bindings[i].name ?? "").ToLowerInvariant())
                {
                    case "up":
                        up = Math.Max(up, part);
                        break;
                    case "down":
                        down = Math.Max(down, part);
                        break;
                    case "left":
                        left = Math.Max(left, part);
                        break;
                    case "right":
                        right = Math.Max(right, part);
                        break;
                }
            }
            Vector2 vector = new Vector2(right - left, up - down);
            if (vector.x != 0f || vector.y != 0f)
            {
                vector = vector.normalized;
            }
            else
            {
                partControl = null;
            }
            return ActionValue.OfVector(vector);
        }

        /** An action's value: a float or a Vector2, and how far it is actuated. */
        internal struct ActionValue
        {
            internal bool IsVector;
            internal Vector2 Vector;
            internal float Scalar;
            internal float Magnitude;

            internal static ActionValue Zero(bool isVector)
            {
                return new ActionValue { IsVector = isVector };
            }

            internal static ActionValue Of(InputControl control)
            {
                if (control.IsVector)
                {
                    return OfVector(control.ReadVector2());
                }
                return new ActionValue { Scalar = control.ReadFloat(), Magnitude = control.ReadMagnitude() };
            }

            internal static ActionValue OfVector(Vector2 vector)
            {
                return new ActionValue { IsVector = true, Vector = vector, Magnitude = Math.Min(vector.magnitude, 1f) };
            }

            internal bool IsZero => IsVector ? Vector.x == 0f && Vector.y == 0f : Scalar == 0f;

            internal bool SameAs(ActionValue other)
            {
                if (IsZero && other.IsZero)
                {
                    return true;
                }
                return IsVector == other.IsVector && Vector.x == other.Vector.x && Vector.y == other.Vector.y && Scalar == other.Scalar;
            }

            internal TValue Read<TValue>(InputAction action, InputControl control) where TValue : struct
            {
                // Only float and Vector2 can be read here, and any other type throws even while
                // the action is at rest. Unity returns default for any type when no control
                // actuates the action, and it reads other value types that the bound controls
                // have.
                if (IsZero && (typeof(TValue) == typeof(Vector2) || typeof(TValue) == typeof(float)))
                {
                    return default;
                }
                if (typeof(TValue) == typeof(Vector2) && IsVector)
                {
                    return (TValue)(object)Vector;
                }
                if (typeof(TValue) == typeof(float) && !IsVector)
                {
                    return (TValue)(object)Scalar;
                }
                string kind = IsVector ? "Vector2" : "float";
                throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from control '{control}' bound to action '{action}' (its value is a {kind}).");
            }
        }

        /// <summary>
        /// Unlike Unity's CallbackContext, this one has no action, phase, started, performed,
        /// canceled, time or interaction members. A callback can use only control, the value
        /// readers and ToString.
        /// </summary>
        public struct CallbackContext
        {
            readonly InputAction m_Action;
            readonly InputControl m_Control;
            readonly ActionValue m_Value;
            readonly InputActionPhase m_Phase;

            internal CallbackContext(InputAction action, InputControl control, ActionValue value, InputActionPhase phase)
            {
                m_Action = action;
                m_Control = control;
                m_Value = value;
                m_Phase = phase;
            }

            /** The control that triggered the callback (for a composite, the part's key); .device is its device. */
            public InputControl control => m_Control;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return m_Value.Read<TValue>(m_Action, m_Control);
            }

            /** True while pressed (started / performed), false on canceled. */
            public bool ReadValueAsButton()
            {
                return m_Value.Magnitude >= PressPoint;
            }

            public override string ToString()
            {
                return $"{{ action={m_Action} phase={m_Phase} control={m_Control} }}";
            }
        }
    }
}
