/*
 * Pause menu scene that hands UI input to the player who paused and shows the underlay while it is
 * open. Its buttons lead to resume, the command list, settings, training settings or quit.
 * AssignPlayerControllerFromPlayerNum rebinds the HUD's UI controller to that player's device, and
 * OnHideScene releases it. Confirm is ignored for the first frame after showing. Resuming waits
 * one frame, then calls the game mode's PauseGame with the cached player number.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class EHPauseScreen : EHBaseScene
{
    [SerializeField]
    SceneField MainMenuScene;

    // Tells what player index this pause menu came from
    int CachedPlayerNum;

    [SerializeField]
    TMP_Text PlayerText;

    [SerializeField]
    RectTransform PauseCursor;

    [SerializeField]
    Image Highlight;

    bool CantUnpause;

    EHUIOverlay Overlay;

    // Meant to be on when game is playing
    protected override void Awake()
    {
        base.Awake();
        // The object switches itself off as soon as it wakes, so the pause screen starts hidden.
        gameObject.SetActive(false);

        Overlay = GetComponentInParent<EHUIOverlay>();
    }

    public override void OnShowScene()
    {
        base.OnShowScene();

        CantUnpause = true; // help with double press bugs
        // The flag is cleared one frame later by WaitToUnpauseAfterOneFrame.
        StartCoroutine(WaitToUnpauseAfterOneFrame());

        IList<InputDevice> DevicesToPauseGame = new List<InputDevice>();

        AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Submit);

        Overlay.SetUnderlayImageVisible(true);
    }

    public void AssignPlayerControllerFromPlayerNum(int PlayerNum)
    {
        CachedPlayerNum = PlayerNum;
        InputDevice PlayerDevice = EHGameInstance.Instance.GetPlayerInputDeviceByIndex(PlayerNum - 1); // Minus one because we start at 1 but device index is 0

        // Right now we only support keyboard and wasd players
        // if player two is gamepad, we just support that too
        AssociatedHUD.UIPlayerController.UninitializePlayerInput();
        // Uninitializing first leaves only this player's device driving the menu.
        AssociatedHUD.UIPlayerController.InitializePlayerInput(PlayerDevice);

        // Example: PlayerNum 2 shows P2.
        PlayerText.text = $"P{PlayerNum}";
    }

    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);

        // Back resumes immediately, without the one-frame guard that confirm has.
        OnResumePressed();
    }

    public override void OnConfirmButtonPressed(bool IsDown, int Index)
    {
        if(CantUnpause)
        {
            return;
        }

        base.OnConfirmButtonPressed(IsDown, Index);

        OnResumePressed();
    }

    public override void OnHideScene()
    {
        base.OnHideScene();

        AssociatedHUD.UIPlayerController.UninitializePlayerInput();
        AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Cancel);

        Overlay.SetUnderlayImageVisible(false);
    }

    protected override void SelectUIElement(int SelectableIndex, bool ForceSelect = false)
    {
        base.SelectUIElement(SelectableIndex, ForceSelect);

        EHSelectableUI PotentialSelectable = GetCurrentlySelectedUI();
        if(PotentialSelectable)
        {
            // The cursor moves to the selected element's world position.
            PauseCursor.position = PotentialSelectable.transform.position;
        }
    }

    // Resuming pressed
    public void OnResumePressed()
    {
        StartCoroutine(ResumeAfterOneFrame());
    }

    public void OnCommandUIButtonPressed()
    {
        AssociatedHUD.PushScene("Command");
        
        EHBaseScene Scene = AssociatedHUD.FindSceneByName("Command");

        // The scene is pushed first, then found by name and given the zero-based player index.
        if(Scene != null)
        {
            ((EHCommandScene)Scene).SetPlayerControllerNum(CachedPlayerNum - 1);
        }
    }

    public void OnSettingsPressed()
    {
        AssociatedHUD.PushScene("Settings");
    }

    public void OnTrainingSettingsPressed()
    {
        AssociatedHUD.PushScene("TrainingSettings");
    }

    public void OnQuitPressed()
    {
        EHGameInstance.Instance.LoadLevel(MainMenuScene);
    }

    IEnumerator ResumeAfterOneFrame()
    {
        // Resume goes through the game mode's PauseGame with the cached 1-based player number, one
        // frame after the press.
        yield return null;
        ((EHLocalGameMode)EHGameInstance.Instance.GameMode).PauseGame(CachedPlayerNum);
    }

    IEnumerator WaitToUnpauseAfterOneFrame()
    {
        yield return null;
        CantUnpause = false;
    }
}
