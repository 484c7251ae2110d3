/*
 * Turns a combo hit count into a damage scale: hits up to a threshold keep full scale, and each
 * later hit multiplies the scale by one minus the decay, never going below a floor.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ComboManager", menuName = "Player/ComboManager", order = 1)]
public class EHComboManager : ScriptableObject
{
    [Range(0,1)]
    [SerializeField] private float ComboScaleDecay = 0.15f;
    [SerializeField] private int HitsBeforeComboDecay = 3;
    [SerializeField] private float MinComboScale = 0.2f;

    public float GetComboDecay(int ComboCount)
    {
        if(ComboCount <= HitsBeforeComboDecay)
        {
            return 1;
        }

        int AdjustedComboCount = ComboCount - HitsBeforeComboDecay;
        float DeterminedScale = 1;
        float ScaleMult = 1- ComboScaleDecay;

        // With the defaults (0.15, 3, 0.2), count 5 gives 0.85² ≈ 0.72, and count 13 gives 0.85¹⁰
        // ≈ 0.197, which is clamped to 0.2.
        while(AdjustedComboCount-- > 0)
        {
            DeterminedScale *= ScaleMult;
        }

        return Mathf.Max(MinComboScale, DeterminedScale);
    }
}
