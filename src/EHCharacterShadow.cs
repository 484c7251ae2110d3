/*
 * Each late update, puts the shadow on the ground under its character and shrinks it as the
 * character rises.
 */
using UnityEngine;

public class EHCharacterShadow : MonoBehaviour
{
    private const float MaxHeight = 8f;
    public EHPlayableCharacter AssociatedCharacter { get; set; }

    public void LateUpdate()
    {
        transform.position = new Vector2(AssociatedCharacter.r_Position.X, 0);
        // Scale is linear in height: Y 4 gives 0.5, Y 8 or above gives 0, and a negative Y is
        // clamped to 1.
        transform.localScale = Vector3.one * Mathf.Clamp(1f - AssociatedCharacter.r_Position.Y / MaxHeight, 0f, 1f);
    }
}
