// Stand-in for UnityEngine.InputSystem: InputActionAsset (the .inputactions asset: action maps, lookup by name, a device restriction).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        [NonSerialized] readonly List<InputActionMap> m_ActionMaps = new List<InputActionMap>();
        [NonSerialized] internal InputDevice[] DeviceRestriction;

        /** When set, the actions listen only to these devices (a map's own restriction wins); null: every device. */
        public ReadOnlyArray<InputDevice>? devices
        {
            get { return DeviceRestriction == null ? (ReadOnlyArray<InputDevice>?)null : new ReadOnlyArray<InputDevice>(DeviceRestriction); }
            set { DeviceRestriction = value?.ToArray(); }
        }

        /** The action by name ("Move" or "Map/Move"); throws KeyNotFoundException if there is none. */
        public InputAction this[string actionNameOrId]
        {
            get
            {
                InputAction action = FindAction(actionNameOrId);
                if (action == null)
                {
                    throw new KeyNotFoundException($"Cannot find action '{actionNameOrId}' in '{name}'.");
                }
                return action;
            }
        }

        public void Enable()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                map.Disable();
            }
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                // Maps are matched by name only here; Unity also accepts a map's id.
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase))
                {
                    return map;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'.", nameof(nameOrId));
            }
            return null;
        }

        /** The first action of that name, maps in order; "Map/Action" names the map too. */
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null)
            {
                throw new ArgumentNullException(nameof(actionNameOrId));
            }
            // Only names are matched here. Unity also finds an action by its id, so an id string
            // gives null here, or throws when throwIfNotFound is set.
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
            {
                InputAction inMap = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
                if (inMap != null)
                {
                    return inMap;
                }
            }
            else
            {
                foreach (InputActionMap map in m_ActionMaps)
                {
                    InputAction action = map.FindAction(actionNameOrId);
                    if (action != null)
                    {
                        return action;
                    }
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'.", nameof(actionNameOrId));
            }
            return null;
        }

        internal void AddActionMap(InputActionMap map)
        {
            if (FindActionMap(map.name) != null)
            {
                throw new InvalidOperationException($"'{name}' already has an action map '{map.name}'.");
            }
            map.asset = this;
            m_ActionMaps.Add(map);
        }

        /** A separate, disabled copy with the same maps, actions, bindings, overrides and restriction (one per PlayerInput). */
        internal InputActionAsset Copy()
        {
            InputActionAsset copy = CreateInstance<InputActionAsset>();
            copy.name = name;
            copy.DeviceRestriction = DeviceRestriction;
            foreach (InputActionMap map in m_ActionMaps)
            {
                copy.AddActionMap(map.Copy());
            }
            return copy;
        }
    }
}
