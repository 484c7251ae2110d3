/*
 * Main menu scene whose buttons route to controller select, multiplayer, settings, credits or the
 * online lobby, setting GameModeType in the shared game config along the way. Selecting an entry
 * shows the localized description stored at the same index in SelectableOptionData. Directional
 * input asks the current button for its neighbour in that direction and selects that neighbour's
 * index in SelectableUIList.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.UI;

public class EHMainMenuScene : EHBaseScene
{
    [System.Serializable]
    private struct FMainMenuOptionData
    {
        public FText OptionText;
        public Sprite OptionImage;
    }

    [SerializeField] private SceneField OnlineLobbyScene;
    [SerializeField] private FMainMenuOptionData[] SelectableOptionData;
    [SerializeField] private EHLocalizedTextComponent SelectionDescText;
    [SerializeField] private Image OptionIcon;
    [SerializeField] private SceneField OnBackScene;

    private FVector2Int LastDirectionalInput;

    protected override void Start()
    {
        base.Start();
        // Forces the first entry selected so a description is shown from the start.
        SelectUIElement(0, true);
    }

    protected override void SelectUIElement(int SelectableIndex, bool ForceSelect = false)
    {
        base.SelectUIElement(SelectableIndex, ForceSelect);
        // Entries past the end of the data array keep the previous text; with 5 selectables and 4
        // data entries, index 4 leaves the description unchanged.
        if (CurrentSelectableIndex < 0 || CurrentSelectableIndex >= SelectableOptionData.Length)
        {
            return;
        }

        SelectionDescText.SetText(SelectableOptionData[CurrentSelectableIndex].OptionText);
    }

    public void OnLocalGamePressed()
    {
        AssociatedHUD.PushScene("ControllerSelect");
        // Local and training games open the same controller select scene and differ only in
        // GameModeType.
        EHGameInstance.Instance.GameConfig.GameModeType = EGameModeType.Local;
    }

    public void OnTrainingGamePressed()
    {
        AssociatedHUD.PushScene("ControllerSelect");

        EHGameInstance.Instance.GameConfig.GameModeType = EGameModeType.Training;
    }

    public void OnNetworkedGamePressed()
    {
        AssociatedHUD.PushScene("Multiplayer");
    }

    public void OnSettingsPressed()
    {
        AssociatedHUD.PushScene("Settings");
    }

    public void OnExitGamePressed()
    {
        Application.Quit();
    }

    public void OnOnlinePressed()
    {
        EHGameInstance.Instance.LoadLevel(OnlineLobbyScene);
        // Online play skips controller select: both player slots get the device last used on the
        // menu.
        EHGameInstance.Instance.Player1InputDevice = AssociatedHUD.UIPlayerController.LastUsedDevice;
        EHGameInstance.Instance.Player2InputDevice = AssociatedHUD.UIPlayerController.LastUsedDevice;
        EHGameInstance.Instance.GameConfig.GameModeType = EGameModeType.Networked;
    }

    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);
        if (IsDown)
        {
            EHGameInstance.Instance.LoadLevel(OnBackScene);
        }
    }

    public override void OnCreditsButtonPressed(bool IsDown, int Index)
    {
        base.OnCreditsButtonPressed(IsDown, Index);
        if (IsDown)
        {
            AssociatedHUD.PushScene("Credits");
        }
    }

    public override void OnDirectionalInput(FVector2Int InputDirection, int Index)
    {
        LastDirectionalInput = InputDirection;

        // Releasing the stick is only recorded; no selection change happens.
        if (InputDirection == FVector2Int.Zero)
        {
            return;
        }

        EHSelectableUI CurrSelected = GetCurrentlySelectedUI();

        // The cast needs every selectable to be an EHButtonLobby. If the returned neighbour is not
        // in SelectableUIList, the loop finds no match and the selection stays put.
        EHSelectableUI NewButtonToSelect = ((EHButtonLobby)CurrSelected).GetSelectableUIInDirection(InputDirection);

        for (int i = 0; i < SelectableUIList.Count; i++)
        {
            if (NewButtonToSelect == SelectableUIList[i])
            {
                SelectUIElement(i);
                break;
            }
        }
    }
}
