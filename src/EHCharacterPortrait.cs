/*
 * Shows one character's portrait on a select screen. It swaps the sprite and the locked label when
 * given new character data, and resets its animator when a selection is cancelled.
 * UpdateFromCharacterData skips all work when the id matches the one already shown, so repeated
 * calls with the same character cost nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Serialization;

public class EHCharacterPortrait : MonoBehaviour
{
    // Animation hash names
    readonly int Anim_OnSelect = Animator.StringToHash("OnSelect");
    readonly int Anim_OnConfirmCharacter = Animator.StringToHash("OnConfirmCharacter");

    // Components
    Animator CharacterPortraitAnimator;

    // SerializeFields
    [SerializeField]
    Image CharacterPortaitImage;
    [SerializeField]
    TMP_Text LockedText;

    string CurrentCharacterId;

    private void Awake()
    {
        CharacterPortraitAnimator = GetComponent<Animator>();
        // The locked label starts hidden and only appears once UpdateFromCharacterData finds a
        // locked character.
        LockedText.gameObject.SetActive(false);
    }

    public void UpdateFromCharacterData(EHCharacterData CharacterData)
    {
        // Return Early
        if (CurrentCharacterId == CharacterData.Id)
        {
            return;
        }

        // Remembering the id lets the early return above skip redundant sprite and label updates.
        CurrentCharacterId = CharacterData.Id;

        CharacterPortaitImage.sprite = CharacterData.CharacterSelectImage;
        // In Training mode the locked label stays hidden, so locked characters look available
        // there.
        LockedText.gameObject.SetActive(CharacterData.IsLocked && !EHGameInstance.Instance.IsGameModeTypeSelected(EGameModeType.Training));
    }

    public void ConfirmCharacterSelection()
    {
    }

    public void CancelCharacterSelection()
    {
        // Rebind resets the animator to its default state, and the zero-length Update applies that
        // pose at once; the Update is only done while the object itself is active.
        CharacterPortraitAnimator.Rebind();

        if (gameObject.activeSelf)
        {
            CharacterPortraitAnimator.Update(0.0f);
        }
    }

    public void SetPortraitOpacity(float Alpha)
    {
        // A white tint keeps the sprite's own colours, so only the alpha changes.
        CharacterPortaitImage.color = new Color(1.0f, 1.0f, 1.0f, Alpha);
    }
}
