// Stand-in for UnityEngine.InputSystem: PlayerInput (a component that owns a copy of an actions asset, enabled with the component).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /**
     * Each PlayerInput works on its own copy of the assigned asset (so two players' restrictions do not mix); the copy's
     * actions, every map of it, are enabled while the component is enabled. SwitchCurrentControlScheme limits them to the
     * given devices.
     */
    public class PlayerInput : MonoBehaviour
    {
        [SerializeField] InputActionAsset m_Actions;
        [NonSerialized] InputActionAsset m_OwnActions;
        [NonSerialized] bool m_Enabled;

        /** The actions of this player: a copy of the asset that was assigned (assets/ assigns the UI actions asset here). */
        public InputActionAsset actions
        {
            get
            {
                if (m_OwnActions is null && !(m_Actions is null))
                {
                    m_OwnActions = m_Actions.Copy();
                    if (m_Enabled)
                    {
                        m_OwnActions.Enable();
                    }
                }
                return m_OwnActions;
            }
            set
            {
                m_OwnActions?.Disable();
                m_OwnActions = null;
                m_Actions = value;
                if (m_Enabled)
                {
                    actions?.Enable();
                }
            }
        }

        /** Limits the actions to these devices (the null entries are left out). */
        public bool SwitchCurrentControlScheme(params InputDevice[] devices)
        {
            InputActionAsset asset = actions;
            if (asset is null || devices == null)
            {
                return false;
            }
            List<InputDevice> kept = new List<InputDevice>();
            foreach (InputDevice device in devices)
            {
                if (device != null)
                {
                    kept.Add(device);
                }
            }
            asset.devices = kept.ToArray();
            return kept.Count > 0;
        }

        void OnEnable()
        {
            m_Enabled = true;
            actions?.Enable();
        }

        void OnDisable()
        {
            m_Enabled = false;
            m_OwnActions?.Disable();
        }
    }
}
