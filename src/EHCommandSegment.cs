/*
 * Fills one row of the command list with a command's name, icon and image; EHCommandScene pools
 * these rows and calls SetCommandData each time a row is reused.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EHCommandSegment : MonoBehaviour
{
    [SerializeField]
    TMP_Text CommandNameText;

    [SerializeField]
    Image CommandIcon;

    [SerializeField]
    Image CharacterSprite;

    public void SetCommandData(EHCharacterCommandData CommandData)
    {
        CommandNameText.text = CommandData.CommandName;
        CommandIcon.sprite = CommandData.CommandIcons;
        CharacterSprite.sprite = CommandData.CommandImage;
    }
}
