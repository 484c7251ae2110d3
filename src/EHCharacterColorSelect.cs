/*
 * Shows a zero-based color index as a one-based, two-digit label and animates the change by
 * direction, treating a jump of more than one as a wraparound.
 */
using TMPro;
using UnityEngine;

public class EHCharacterColorSelect : MonoBehaviour
{
    private readonly int Anim_Increment = Animator.StringToHash("CharacterColorIncrement");
    private readonly int Anim_Decrement = Animator.StringToHash("CharacterColorDecrement");

    [SerializeField]
    private TMP_Text ColorSelectionText;
    private Animator Anim;

    /// <summary>
    /// -1 means nothing has been shown yet, so the first update after enabling sets the label
    /// without animating.
    /// </summary>
    private int Index = -1;

    private void Awake()
    {
        Anim = GetComponent<Animator>();
    }

    private void OnDisable()
    {
        Index = -1;
    }

    public void UpdateColorSelection(int ColorSelectionIndex) 
    {
        int lastIndex = Index;
        // Index 0 shows as "01"; Index stores this shifted value.
        ++ColorSelectionIndex;
        ColorSelectionText.text = ColorSelectionIndex.ToString("00");
        Index = ColorSelectionIndex;

        int indexDelta = Index - lastIndex;
        if (lastIndex < 0)
        {
            return;
        }
        else if (indexDelta == 1 || indexDelta < -1)
        {
            Anim?.Play(Anim_Increment, 0, 0);
        }
        else if (indexDelta == -1 || indexDelta > 1)
        {
            Anim?.Play(Anim_Decrement, 0, 0);
        }
    }
}
