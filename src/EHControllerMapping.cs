/*
 * Asset holding a controller mapping's one setting: whether it is a keyboard.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ControllerMapping", menuName = "ScriptableObjects/ControllerMapping", order = 1)]
public class EHControllerMapping : ScriptableObject
{
    public bool IsKeyboard;
}
