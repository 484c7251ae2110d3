/*
 * Drives the in-match overlay from match state changes. Awake applies the same wide-screen scaler
 * adjustment as the HUD, and InitializeGameConfig fills one intro frame per player config, in
 * order. OnMatchStateChanged plays each handled state's overlay animation, updating the round
 * number at round start and the winner text at match end. States without a case are ignored.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EHUIOverlay : MonoBehaviour
{
    [Header("UI Members")]
    [SerializeField] private TMP_Text RoundCountText;
    [SerializeField] private EHFadeInUI FadeUI;
    [SerializeField] private RectTransform BorderMask;
    [SerializeField] private Animator anim;
    [SerializeField] private EHMatchIntroCharFrame[] CharFrames;
    [SerializeField] private EHLocalizedTextComponent WinnerText;
    [SerializeField] private Image UnderlayImage;

    /// <summary>
    /// Localization keys handed to WinnerText; the win key gets the player label as a parameter.
    /// </summary>
    private FText winnerText = "Gam_Win";
    private FText drawText = "Gam_Draw";
    
    /// <summary>
    /// Hashed once per instance so Play does not hash the state names on every call.
    /// </summary>
    private readonly int Anim_MatchStart =      Animator.StringToHash("GameIntro_Overlay");
    private readonly int Anim_RoundStart =      Animator.StringToHash("RoundStart_Overlay");
    private readonly int Anim_RoundEnd =        Animator.StringToHash("RoundEnd_Overlay");
    private readonly int Anim_RoundEndTransition = Animator.StringToHash("RoundTransition_Overlay");
    private readonly int Anim_EndMatch =        Animator.StringToHash("EndMatch_Overlay");

    void Awake()
    {
        float DefaultAspect = 16.0f / 9.0f;
        float ScreenAspect = (float)Screen.width / Screen.height;
        
        if (ScreenAspect > DefaultAspect)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1.0f;
        }
    }

    public void SetUnderlayImageVisible(bool Visible)
    {
        UnderlayImage.gameObject.SetActive(Visible);
    }
    
    /// <summary>
    /// CharFrames needs at least as many entries as there are player configs.
    /// </summary>
    public void InitializeGameConfig(EHMatchConfig Config)
    {
        int NumPlayers = 0;
        
        foreach (var config in Config.PlayerConfigs)
        {
            CharFrames[NumPlayers].SetCharacterData(config.CharacterId);
            NumPlayers++;
        }
    }
    
    public void OnMatchStateChanged(EHGameState.EMatchState MatchState)
    {
        switch (MatchState)
        {
            case EHGameState.EMatchState.Intro:
                anim.Play(Anim_MatchStart);
                break;
        
            case EHGameState.EMatchState.RoundStart:
                // The round counter is zero-based, so round 0 shows 1.
                RoundCountText.text = (EHGameInstance.Instance.GameState.r_CurrentMatchRound + 1).ToString();
                anim.Play(Anim_RoundStart);
                break;
            
            case EHGameState.EMatchState.EndRound:
                anim.Play(Anim_RoundEnd);
                break;
            
            case EHGameState.EMatchState.EndRoundTransition : 
                anim.Play(Anim_RoundEndTransition);
                break;
            
            case EHGameState.EMatchState.EndMatch:
                anim.Play(Anim_EndMatch);
                SetWinnerText();
                break;
            
            case EHGameState.EMatchState.EndMatchTransition:
                // This state only fades; the end-of-match animation was already started at
                // EndMatch.
                FadeUI.FadeIn(1.0f);
                break;
        }
    }

    /// <summary>
    /// A negative winner means a draw; otherwise index 0 is labelled P1 and index 1 P2.
    /// </summary>
    private void SetWinnerText()
    {
        int Winner = EHGameInstance.Instance.GameState.GetWinner();
        if(Winner < 0)
        {
            WinnerText.SetText(drawText);
            return;
        }
        WinnerText.SetTextWithParams(winnerText, string.Format("P{0}", Winner + 1));
    }

    public EHFadeInUI GetFadeInUI()
    {
        return FadeUI;
    }
}
