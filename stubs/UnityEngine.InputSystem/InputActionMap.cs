// Stand-in for UnityEngine.InputSystem: InputActionMap (a named set of actions inside an asset, with an optional device restriction).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        readonly List<InputAction> m_Actions = new List<InputAction>();

        /// <summary>
        /// This constructor is internal here; Unity's InputActionMap has a public constructor.
        /// </summary>
        internal InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public InputActionAsset asset { get; internal set; }

        internal InputDevice[] DeviceRestriction;

        public void Enable()
        {
            foreach (InputAction action in m_Actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in m_Actions)
            {
                action.Disable();
            }
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            foreach (InputAction action in m_Actions)
            {
                // Only the name is compared here; Unity also matches an action's id.
                if (string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
                {
                    return action;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'.", nameof(actionNameOrId));
            }
            return null;
        }

        public override string ToString()
        {
            return asset != null ? asset.name + ":" + name : name;
        }

        internal void AddAction(InputAction action)
        {
            if (FindAction(action.name) != null)
            {
                throw new InvalidOperationException($"Map '{name}' already has an action '{action.name}'.");
            }
            action.actionMap = this;
            m_Actions.Add(action);
        }

        internal InputActionMap Copy()
        {
            InputActionMap copy = new InputActionMap(name);
            copy.DeviceRestriction = DeviceRestriction;
            foreach (InputAction action in m_Actions)
            {
                copy.AddAction(action.Copy());
            }
            return copy;
        }
    }
}
