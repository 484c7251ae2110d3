/// <summary>
/// A scene with no behaviour of its own beyond EHBaseScene.
/// </summary>
public class EHMultiplayerMenu : EHBaseScene
{
}
