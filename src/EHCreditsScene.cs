/// <summary>
/// Closes the credits by popping this scene whenever back or credits input arrives, on press and on
/// release alike.
/// </summary>
public class EHCreditsScene : EHBaseScene
{
    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);
        PopMe();
    }

    public override void OnCreditsButtonPressed(bool isDown, int Index)
    {
        base.OnCreditsButtonPressed(isDown, Index);
        PopMe();
    }
}
