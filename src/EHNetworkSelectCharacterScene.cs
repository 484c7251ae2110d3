/*
 * Lets the player pick a character and colour palette through two settings options while a live
 * preview follows the choice. Awake finds the preview object, including inactive ones, subscribes
 * to every EHSettingsOption's change event and hides the preview; showing the scene re-enables and
 * refreshes it, hiding disables it again. Backing out pops the scene and saves both choices.
 */
using VeldeTra.ProjectHolo.UI;
using UnityEngine;
using UnityEngine.UI;

public class EHNetworkSelectCharacterScene : EHBaseScene
{
    private EHCharacterPreview CharacterPreview;
    [SerializeField] private EHSettingsOption CharacterSelect;
    [SerializeField] private EHSettingsOption ColorSelect;
    [SerializeField] private Image HighlightImage;

    protected override void Awake()
    {
        base.Awake();
        // Passing true lets the search find a preview whose GameObject is currently inactive.
        CharacterPreview = FindObjectOfType<EHCharacterPreview>(true);

        foreach (EHSelectableUI CurrSelectable in SelectableUIList)
        {
            if (CurrSelectable is EHSettingsOption)
            {
                EHSettingsOption CurrSettingOption = (EHSettingsOption)CurrSelectable;
                CurrSettingOption.OnSelectionChanged += OnSettingUpdated;
            }
        }

        CharacterPreview.gameObject.SetActive(false);
    }

    public override void OnShowScene()
    {
        base.OnShowScene();
        CharacterPreview?.gameObject.SetActive(true);
        UpdatePreviewCharacter();
    }

    public override void OnHideScene()
    {
        base.OnHideScene();
        CharacterPreview?.gameObject.SetActive(false);
    }

    protected override void SelectUIElement(int SelectableIndex, bool ForceSelect = false)
    {
        base.SelectUIElement(SelectableIndex, ForceSelect);
        // The highlight bar keeps x at 0 and takes the selected row's local y.
        HighlightImage.rectTransform.localPosition =
            new VeldeTra.ProjectHolo.FVector2(0, GetCurrentlySelectedUI().transform.localPosition.y);
    }

    public void OnSettingUpdated()
    {
        UpdatePreviewCharacter();
    }

    private void UpdatePreviewCharacter()
    {
        // The option index is cast straight to ECharacterType, so the option list must follow the
        // enum's order; an index with no data row logs the warning and leaves the preview as it
        // was.
        EHCharacterData CharacterData =
            EHGameInstance.Instance.DataTableManager
                .GetCharacterDataByCharacterType((ECharacterType) CharacterSelect.GetCurrentIndex());

        if (CharacterData == null)
        {
            Debug.LogWarning("Invalid Character Id Set");
            return;
        }

        if (CharacterPreview)
        {
            CharacterPreview.UpdateCharacterPreview(CharacterData.Id);
            // The colour option's index is used directly as the palette number.
            CharacterPreview.SetCharacterColorPalette(ColorSelect.GetCurrentIndex());
        }
    }

    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);
        PopMe();

        // Both values are saved on back input, after the scene is popped.
        CharacterSelect.SaveValue();
        ColorSelect.SaveValue();
    }
}
