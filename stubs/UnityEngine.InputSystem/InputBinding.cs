// Stand-in for UnityEngine.InputSystem: InputBinding (a path, an optional override, and the composite flags).
using System;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputBinding
    {
        [SerializeField] string m_Name;
        [SerializeField] string m_Path;
        [SerializeField] string m_OverridePath;
        [SerializeField] string m_Action;
        [SerializeField] bool m_IsComposite;
        [SerializeField] bool m_IsPartOfComposite;

        internal InputBinding(string path, string action, string name, bool isComposite, bool isPartOfComposite)
        {
            m_Path = path;
            m_Action = action;
            m_Name = name;
            m_OverridePath = null;
            m_IsComposite = isComposite;
            m_IsPartOfComposite = isPartOfComposite;
        }

        /** A composite's part name ("up", "down", "left", "right"); null for a plain binding. */
        public string name => m_Name;

        public string overridePath
        {
            get { return m_OverridePath; }
            internal set { m_OverridePath = value; }
        }

        public bool isComposite => m_IsComposite;

        public bool isPartOfComposite => m_IsPartOfComposite;

        /** The override if there is one, else the path. */
        public string effectivePath => m_OverridePath ?? m_Path;

        public override string ToString()
        {
            string text = m_IsPartOfComposite ? m_Name + ":" + effectivePath : effectivePath;
            return m_Action != null ? m_Action + ":" + text : text;
        }
    }
}
