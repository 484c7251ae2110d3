/*
 * Notice scene that shows a localized message: ShowMessage pushes this scene and sets its text,
 * HideMessage pops it, and back input closes it only when CanBeBackedOut is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class EHNetworkMessage : EHBaseScene
{
    [SerializeField] private EHLocalizedTextComponent MessageText;
    [SerializeField] private bool CanBeBackedOut;

    public void ShowMessage(FText TextToDisplay)
    {
        PushMe();
        MessageText.SetText(TextToDisplay);
    }

    public void HideMessage()
    {
        PopMe();
    }

    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);
        if (CanBeBackedOut)
        {
            PopMe();
        }
    }
}
