/*
 * Settings scene: each time it is shown, every selectable loads its current value and a highlight
 * bar tracks the selected row, and submit saves every selectable. In the Windows editor the
 * options in SelectableUIToDisable are disabled.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.UI;

public class EHSettingsMenu : EHBaseScene
{
    [SerializeField] private Image HighlightImage;
    [SerializeField] private EHSelectableSettingsUI[] SelectableUIToDisable;

    public override void OnShowScene()
    {
        base.OnShowScene();

        // The foreach casts each entry, so every item in SelectableUIList must be an
        // EHSelectableSettingsUI or iteration throws InvalidCastException.
        foreach (EHSelectableSettingsUI SelectableUI in SelectableUIList)
        {
            SelectableUI.InitializeSettingsValue();

            HighlightImage.rectTransform.localPosition =
                new VeldeTra.ProjectHolo.FVector2(0, GetCurrentlySelectedUI().transform.localPosition.y);
        }

        // Only the Windows editor platform matches; builds and other editors leave these options
        // enabled.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            foreach (EHSelectableSettingsUI SelectableUI in SelectableUIToDisable)
            {
                SelectableUI.SetDisabled(true);
            }
        }
    }

    protected override void SelectUIElement(int SelectableIndex, bool ForceSelect = false)
    {
        base.SelectUIElement(SelectableIndex, ForceSelect);

        HighlightImage.rectTransform.localPosition =
            new VeldeTra.ProjectHolo.FVector2(0, GetCurrentlySelectedUI().transform.localPosition.y);
    }

    public override void OnSubmitButtonPressed(bool IsDown, int Index)
    {
        base.OnSubmitButtonPressed(IsDown, Index);

        // IsDown is not checked, so saving runs on both the press and the release of submit.
        SaveOnAcceptButtonPressed();
    }

    /// <summary>
    /// Virtual, so a subclass can change what submit saves.
    /// </summary>
    public virtual void SaveOnAcceptButtonPressed()
    {
        foreach (EHSelectableSettingsUI SelectableUI in SelectableUIList)
        {
            SelectableUI.SaveValue();
        }
    }

    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);

        if (IsDown)
        {
            PopMe();
            AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Cancel);
        }
    }
}
