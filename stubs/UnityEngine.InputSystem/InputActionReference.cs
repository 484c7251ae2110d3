// Stand-in for UnityEngine.InputSystem: InputActionReference (an asset that points at one action of an InputActionAsset).
namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        InputAction m_Action;

        public InputAction action => m_Action;

        /** A reference to an action (assets/ uses it where the editor would pick an action of the .inputactions asset). */
        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.m_Action = action;
            reference.name = action?.ToString();
            return reference;
        }

        public static implicit operator InputAction(InputActionReference reference)
        {
            return reference?.action;
        }

        public override string ToString()
        {
            return m_Action != null ? m_Action.ToString() : base.ToString();
        }
    }
}
