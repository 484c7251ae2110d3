/*
 * Stage select scene: moving the selection updates the preview image and name from the world data
 * row for the selected button's StageId. Submit fades out over one second, then loads the game
 * mode's scene together with the chosen stage scene. IsTransitioning blocks selection, submit and
 * back once the transition begins, and is cleared only when the world data lookup fails.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EHStageSelectScene : EHBaseScene
{
    [SerializeField] private Image StagePreivewImage;
    [SerializeField] private EHLocalizedTextComponent StageNameText;
    [SerializeField] private EHFadeInUI FadeInUI;
    
    private bool IsTransitioning; 
    
    public override void OnShowScene()
    {
        base.OnShowScene();

        UpdateStagePreview();
    }

    public override void OnHideScene()
    {
        base.OnHideScene();
        EHSelectableUI CurrSelected = GetCurrentlySelectedUI();
        // Deselecting on hide resets the current button's visuals before the scene goes away.
        CurrSelected?.OnDeselected();
    }

    protected override void SelectUIElement(int SelectableIndex, bool ForceSelect = false)
    {
        if (IsTransitioning)
        {
            return;
        }
        base.SelectUIElement(SelectableIndex, ForceSelect);
        UpdateStagePreview();
    }

    /// <summary>
    /// This updates the visual representation of the stage we have currently selected. 
    /// </summary>
    private void UpdateStagePreview()
    {
        // Every selectable must be an EHStageSelectButton for this cast; a null result means
        // nothing is selected.
        EHStageSelectButton CurrSelected = (EHStageSelectButton) GetCurrentlySelectedUI();
        if (CurrSelected == null)
        {
            return;
        }

        EHWorldDataRow WorldData = EHGameInstance.Instance.DataTableManager.GetWorldDataById(CurrSelected.StageId);

        // An unknown StageId leaves the previous image and name showing.
        if (WorldData == null)
        {
            return;
        }

        StagePreivewImage.sprite = WorldData.PreviewIconLarge;
        StageNameText.SetText(WorldData.DisplayName);
    }

    public override void OnSubmitButtonPressed(bool IsDown, int Index)
    {
        if (IsTransitioning)
        {
            return;
        }
        
        base.OnSubmitButtonPressed(IsDown, Index);

        if (!IsDown)
        {
            return;
        }

        // Only the press starts the transition; the release is passed to the base and ignored.
        StartCoroutine(TransitionFromSelectToGameCoroutine());
    }

    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        if (IsTransitioning)
        {
            return;
        }
        base.OnBackButtonPressed(IsDown, Index);
        PopMe();
    }

    /// <summary>
    /// This transition back into the game after selecting the stage we want to visit
    /// </summary>
    /// <returns></returns>
    private IEnumerator TransitionFromSelectToGameCoroutine()
    {
        IsTransitioning = true;
        float LoadTime = 1.0f;
        FadeInUI.FadeIn(LoadTime);
        yield return new WaitForSeconds(LoadTime);
        
        // Read after the fade; the selection cannot change meanwhile because SelectUIElement
        // returns early while transitioning.
        EHStageSelectButton CurrSelected = (EHStageSelectButton)GetCurrentlySelectedUI();
        
        // The assignment inside the call stores StageId in GameConfig.WorldId and passes that same
        // value to the lookup.
        EHWorldDataRow WorldData =
            EHGameInstance.Instance.DataTableManager.GetWorldDataById(EHGameInstance.Instance.GameConfig.WorldId = CurrSelected.StageId);

        if (WorldData == null)
        {
            // On a failed lookup the fade reverses and input is unblocked so another stage can be
            // chosen.
            IsTransitioning = false;
            FadeInUI.FadeOut(LoadTime);
            yield break;
        }

        //if there are any random stages, grab one
        if (WorldData.SceneToLoad == null)
        {
            // A row with no SceneToLoad stands for a random choice and is swapped for a random
            // valid stage; GameConfig.WorldId keeps the random row's id.
            WorldData = EHGameInstance.Instance.DataTableManager.GetWorldDataTable().GetRandomValidStage();
        }

        EHMatchConfig CurrMatch = EHGameInstance.Instance.GameConfig;
        
        // The game mode row comes from GameModeType, which the main menu sets before controller
        // select.
        EHGameModeDataRow GameMode =
            EHGameInstance.Instance.DataTableManager.GetGameModeSceneFromId(CurrMatch.GameModeType);

        EHGameInstance.Instance.LoadLevel(GameMode.GameSceneToLoad, WorldData.SceneToLoad);
    }
}
