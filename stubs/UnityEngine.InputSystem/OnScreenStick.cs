// Stand-in for UnityEngine.InputSystem: OnScreenStick (the touch stick of the mobile overlay; the desktop game never shows it).
namespace UnityEngine.InputSystem.OnScreen
{
    public class OnScreenStick : MonoBehaviour
    {
    }
}
