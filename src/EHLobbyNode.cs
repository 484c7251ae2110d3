/// <summary>
/// An EHButton that carries a lobby's FLobbyInfo in CachedLobbyInfo.
/// </summary>
public class EHLobbyNode : EHButton
{
    public FLobbyInfo CachedLobbyInfo;

    private void Awake()
    {
    }

    public void OnSelectNode()
    {
    }
}
