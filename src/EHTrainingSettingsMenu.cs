/*
 * Saves every settings widget in the list when leaving the training menu with the back button. It
 * then raises OnTrainingOptionsChanged so the training overlays re-read their visibility.
 * Accepting saves nothing.
 */
using UnityEngine;

public class EHTrainingSettingsMenu : EHSettingsMenu
{
    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);
        foreach (EHSelectableUI SelectableUI in SelectableUIList)
        {
            ((EHSelectableSettingsUI)SelectableUI).SaveValue();
        }

        EHGameInstance.Instance.GetGameUserSettings().OnTrainingOptionsChanged?.Invoke();
    }

    public override void SaveOnAcceptButtonPressed()
    {
    }
}
