// Stand-in for UnityEngine.InputSystem: InputActionRebindingExtensions (binding overrides and interactive rebinding).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        /** Makes binding bindingIndex of the action use another path; its effectivePath becomes that path. */
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            action.SetOverride(bindingIndex, path);
        }

        /** Drops the override of binding bindingIndex: the binding goes back to its path. */
        public static void RemoveBindingOverride(this InputAction action, int bindingIndex)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            action.SetOverride(bindingIndex, null);
        }

        /** Prepares a rebinding of binding bindingIndex to the next control pressed; it listens once Start is called. */
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (bindingIndex < 0 || bindingIndex >= action.bindings.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Binding index {bindingIndex} is out of range of the {action.bindings.Count} bindings of action '{action}'.");
            }
            if (action.bindings[bindingIndex].isComposite)
            {
                throw new ArgumentException($"Binding {bindingIndex} of action '{action}' is a composite; rebind one of its parts.", nameof(bindingIndex));
            }
            return new RebindingOperation(action, bindingIndex);
        }

        /**
         * Listens, from Start on, for the next control pressed on any device (a key, button, trigger, or a stick or d-pad
         * direction). A control matching a canceling path cancels (OnCancel); an excluded one (or one inside an excluded
         * control, e.g. "<Gamepad>/leftStick" excludes its directions) is ignored; any other completes: the binding gets the
         * override "<Keyboard>/key" or "<Gamepad>/control", selectedControl is that control, then OnComplete runs.
         */
        public sealed class RebindingOperation : IDisposable
        {
            readonly List<string> m_CancelPaths = new List<string>();
            readonly List<string> m_ExcludedPaths = new List<string>();
            readonly int m_BindingIndex;
            Action<RebindingOperation> m_OnComplete;
            Action<RebindingOperation> m_OnCancel;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                this.action = action;
                m_BindingIndex = bindingIndex;
            }

            public InputAction action { get; }

            public InputControl selectedControl { get; private set; }

            public bool started { get; private set; }

            public bool completed { get; private set; }

            public bool canceled { get; private set; }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                m_CancelPaths.Add(binding);
                return this;
            }

            public RebindingOperation WithControlsExcluding(string path)
            {
                m_ExcludedPaths.Add(path);
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                m_OnComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                m_OnCancel = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                if (started)
                {
                    return this;
                }
                started = true;
                completed = false;
                canceled = false;
                selectedControl = null;
                InputSystem.Rebindings.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!started)
                {
                    return;
                }
                Finish();
                canceled = true;
                Invoke(m_OnCancel);
            }

            public void Dispose()
            {
                Finish();
            }

            void Finish()
            {
                started = false;
                InputSystem.Rebindings.Remove(this);
            }

            /** Called by InputSystem.Update with the controls pressed since the last update, in device order. */
            internal void OnControlsPressed(List<InputControl> pressed)
            {
                if (!started)
                {
                    return;
                }
                foreach (InputControl control in pressed)
                {
                    if (Matches(control, m_CancelPaths))
                    {
                        Cancel();
                        return;
                    }
                    if (Matches(control, m_ExcludedPaths))
                    {
                        continue;
                    }
                    Finish();
                    selectedControl = control;
                    action.SetOverride(m_BindingIndex, "<" + control.device.LayoutName + ">/" + control.RelativePath);
                    completed = true;
                    Invoke(m_OnComplete);
                    return;
                }
            }

            static bool Matches(InputControl control, List<string> paths)
            {
                foreach (string path in paths)
                {
                    InputControl named = control.device.TryGetControl(path);
                    if (named != null && control.IsSelfOrDescendantOf(named))
                    {
                        return true;
                    }
                }
                return false;
            }

            void Invoke(Action<RebindingOperation> callback)
            {
                try
                {
                    callback?.Invoke(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
