/// <summary>
/// Opens the controller rebinding screen for the HUD's UI player controller each time this scene is
/// shown, and pops itself when that screen reports it closed, whatever player index it reports.
/// </summary>
public class EHNetworkControllerBind : EHBaseScene
{
    [UnityEngine.SerializeField] private EHUIControllerBindingScreen ControllerBindingScreen;

    protected override void Awake()
    {
        base.Awake();
        ControllerBindingScreen.OnRebindScreenClosed += OnRebindScreenClosed;
    }

    private void OnRebindScreenClosed(int PlayerIndex)
    {
        PopMe();
    }
    
    public override void OnShowScene()
    {
        base.OnShowScene();
        ControllerBindingScreen.OpenControllerRebindingScreen(AssociatedHUD.UIPlayerController);
    }
}
