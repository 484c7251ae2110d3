// Stand-in for UnityEngine.InputSystem: InputActionSetupExtensions, building an asset in code (maps, actions, bindings, 2D-vector composites).
using System;

namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            InputActionMap map = new InputActionMap(name);
            asset.AddActionMap(map);
            return map;
        }

        /** Adds an action; binding (optional) becomes its binding 0; expectedControlLayout "Vector2" for a stick-like Value. */
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = InputActionType.Value, string binding = null, string expectedControlLayout = null)
        {
            InputAction action = new InputAction(name, type, expectedControlLayout);
            map.AddAction(action);
            if (binding != null)
            {
                action.AddBinding(binding);
            }
            return action;
        }

        /** Adds a binding by path, "<Keyboard>/space" or "<Gamepad>/buttonSouth"; an unknown path throws. */
        public static void AddBinding(this InputAction action, string path)
        {
            // Unity's AddBinding returns a BindingSyntax and takes any path string without
            // checking it. Here it returns nothing, and a path that InputSystem.IsValidPath
            // rejects throws.
            if (!InputSystem.IsValidPath(path))
            {
                throw new ArgumentException($"'{path}' names no control (expected \"<Keyboard>/key\" or \"<Gamepad>/control\").", nameof(path));
            }
            action.AppendBinding(new InputBinding(path, action.name, null, false, false));
        }

        /** Adds a composite ("2DVector" or "Dpad"); its parts follow through With("Up" | "Down" | "Left" | "Right", path). */
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite)
        {
            // Unity accepts any registered composite, such as 1DAxis; here only 2DVector and Dpad
            // pass, and both build the same up/down/left/right parts.
            if (!string.Equals(composite, "2DVector", StringComparison.OrdinalIgnoreCase) && !string.Equals(composite, "Dpad", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"Unknown composite '{composite}' (only \"2DVector\" is supported).", nameof(composite));
            }
            action.AppendBinding(new InputBinding(composite, action.name, null, true, false));
            return new CompositeSyntax(action);
        }

        public struct CompositeSyntax
        {
            readonly InputAction m_Action;

            internal CompositeSyntax(InputAction action)
            {
                m_Action = action;
            }

            public CompositeSyntax With(string name, string binding)
            {
                string part = (name ?? "").ToLowerInvariant();
                if (part != "up" && part != "down" && part != "left" && part != "right")
                {
                    throw new ArgumentException($"A 2D-vector composite has no part '{name}'.", nameof(name));
                }
                if (!InputSystem.IsValidPath(binding))
                {
                    throw new ArgumentException($"'{binding}' names no control.", nameof(binding));
                }
                m_Action.AppendBinding(new InputBinding(binding, m_Action.name, part, false, true));
                return this;
            }
        }
    }
}
