/*
 * Shows the combo count and damage for one character, driven by events from that character's
 * player state. Counts of one or less clear tracking and leave the display unchanged. The first
 * real combo hit restores the normal colour that a combo break had tinted.
 */
using TMPro;
using UnityEngine;

public class EHComboCounter : MonoBehaviour
{
    readonly int Anim_HitComboAnimation = Animator.StringToHash("OnHitAnimation");

    Animator Anim;

    [SerializeField]
    TMP_Text ComboCountText;

    [SerializeField]
    TMP_Text DamageText;

    [SerializeField]
    Color ComboBreakColor;

    Color DefaultColor;

    int PreviousCount;

    private void Awake()
    {
        Anim = GetComponent<Animator>();
        DefaultColor = ComboCountText.color;
    }

    public void InitializeBindToCharacter(EHPlayableCharacter Character)
    {
        EHPlayerState CharacterPlayerState = Character.CharacterController.PlayerState;
        CharacterPlayerState.OnComboCountUpdated += OnComboCountUpdated;
        CharacterPlayerState.OnComboBreakStarted += OnComboBreakStarted;
    }

    void OnComboCountUpdated(EHPlayerState.FComboData ComboData)
    {
        // A single hit is not shown as a combo; clearing PreviousCount makes the next count of 2
        // or more reset the colour.
        if (ComboData.ComboCount <= 1)
        {
            PreviousCount = 0;
            return;
        }

        if (PreviousCount == 0)
        {
            ComboCountText.color = DefaultColor;
        }

        ComboCountText.text = ComboData.ComboCount.ToString();
        DamageText.text = ComboData.ComboDamage.ToString();
        // Restarts the hit animation from the beginning on every counted hit.
        Anim.Play(Anim_HitComboAnimation, -1, 0);

        PreviousCount = ComboData.ComboCount;
    }

    void OnComboBreakStarted()
    {
        // The tint stays until a later combo's first counted hit restores DefaultColor.
        ComboCountText.color = ComboBreakColor;
    }
}
