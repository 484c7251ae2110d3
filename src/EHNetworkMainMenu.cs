using System.Collections;
using UnityEngine;

public class EHNetworkMainMenu : EHBaseScene
{
    [SerializeField] private SceneField LobbyScene;

    protected override void Awake()
    {
        base.Awake();

        AssociatedHUD.GetComponent<Canvas>().worldCamera = Camera.main;
    }

    protected override void Start()
    {
        base.Start();

        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            StartCoroutine(ShowWebGLMessage());
            return;
        }

        BeginLoginAuthentication();
    }

    /// <summary>
    /// The WebGL build does not allow for connections to Authentication. 
    /// If we are in WebGL we need to let the user know they do not have access to this section.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowWebGLMessage()
    {
        EHNetworkMessage MessageScene = (EHNetworkMessage) AssociatedHUD.FindSceneByName("Notice");
        MessageScene.ShowMessage("Please Download the Game To Access Online Features!");
        yield return new WaitForSecondsRealtime(3.5f);
        OnReturnToLobbyButtonPressed();
    }

    /// <summary>
    /// Use Unity's Authentication System to Login with Anonymous. 
    /// </summary>
    private async void BeginLoginAuthentication()
    {
        if (EHAuthenticationService.IsSignedIn())
        {
            return;
        }
        
        EHNetworkMessage MessageScene = (EHNetworkMessage) AssociatedHUD.FindSceneByName("Notice");
        MessageScene.ShowMessage("Mul_SnIn");

        await EHAuthenticationService.Login();

        AssociatedHUD.PopScene(MessageScene);
    }

    /// <summary>
    /// This will logout and destroy our account, allowing us to then login on a different account
    /// </summary>
    private void Logout()
    {
        EHAuthenticationService.Logout();
    }

    public override void OnRebindButtonPressed(bool IsDown, int Index)
    {
        base.OnRebindButtonPressed(IsDown, Index);

        if (IsDown)
        {
            AssociatedHUD.PushScene("ControllerBind");
        }
    }

    public void OnReturnToLobbyButtonPressed()
    {
        ReturnToLobbyScreen();
    }

    public void OnQuickMatchButtonPressed()
    {
        CreateOrJoinAMatch();
    }

    private void CreateOrJoinAMatch()
    {
        EHNetworkMessage MessageScene = (EHNetworkMessage) AssociatedHUD.FindSceneByName("Notice");
        MessageScene.ShowMessage("Mul_Src");
        EHNetworkManager.Instance.CreateOrJoinLobby();
    }

    public void OnChangeCharacterButtonPressed()
    {
        OpenCharacterSelectScreen();
    }

    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);

        if (IsDown)
        {
            ReturnToLobbyScreen();
        }
    }

    /// <summary>
    /// This will return us to the lobby scene and logout the player.
    /// This is intended to mimic the process of leaving the lobby and will also logout the player.
    /// If you would like to rejoin the player will need to press the "Play Online" Button.
    /// </summary>
    private void ReturnToLobbyScreen()
    {
        Logout();
        EHGameInstance.Instance.LoadLevel(LobbyScene);
    }
    
    /// <summary>
    /// This will open the Character select screen, allowing us to change our character color or what character we are.
    /// </summary>
    private void OpenCharacterSelectScreen()
    {
        AssociatedHUD.PushScene("CharacterSelect");
    }
}
