/*
 * One side of the match intro, showing a character's intro portrait and localized name looked up
 * by id; player 2's frame mirrors the portrait horizontally.
 */
using UnityEngine;
using UnityEngine.UI;

public class EHMatchIntroCharFrame : MonoBehaviour
{
    [SerializeField]
    Image CharacterPortrait;

    [SerializeField]
    EHLocalizedTextComponent CharacterNameText;

    public bool IsPlayer2;

    private void OnValidate()
    {
        // OnValidate runs in the editor when the inspector changes, so the flip is stored in the
        // serialized scale rather than set at runtime.
        CharacterPortrait.rectTransform.localScale = new Vector3(IsPlayer2 ? -1 : 1, 1, 1);
    }

    public void SetCharacterData(string CharacterId)
    {
        EHCharacterData CharacterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(CharacterId);
        if(CharacterData == null)
        {
            // An unknown id leaves the previous portrait and name unchanged.
            return;
        }

        CharacterPortrait.sprite = CharacterData.MatchIntroPortrait;
        CharacterNameText.SetText(CharacterData.CharacterName);
    }
}
