/*
 * Holds on and off colors and button images for a joystick input display, and calls UpdateInputs
 * at start and on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestJoystickInputUI : MonoBehaviour
{
    public Color OffColor;
    public Color OnColor;

    public Image[] ButtonInputs;

    private void Start()
    {
        UpdateInputs();
    }

    private void Update()
    {
        UpdateInputs();
    }

    void UpdateInputs()
    {
    }
}
