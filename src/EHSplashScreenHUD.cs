/*
 * Waits on the splash screen for Submit or Confirm, then runs a one-way transition to the main
 * menu. It records the last-used device as player 1's, plays the submit sound and button
 * animation, waits 0.3 seconds, starts a 0.5-second fade, waits 0.5 seconds and loads
 * MainMenuScene. Added devices rebuild the controller's input the same way as the lobby HUD.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class EHSplashScreenHUD : EHBaseHUD
{
    private Animator SplashScreenAnimator = null;
    
    [SerializeField] private Animator StartButtonAnimator = null;

    [SerializeField] private SceneField MainMenuScene;
    
    private EHFadeInUI FadeIn = null;

    private bool IsTransitioning = false;
    
    protected override void Awake()
    {
        base.Awake();

        OnSubmitButtonDel += BeginLoadMainMenu;
        OnConfirmButtonDel += BeginLoadMainMenu;
        FadeIn = GetComponentInChildren<EHFadeInUI>();
        
        InputSystem.onDeviceChange += OnPlayerInputDeviceAdded;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        InputSystem.onDeviceChange -= OnPlayerInputDeviceAdded;
    }

    private void BeginLoadMainMenu()
    {
        if(IsTransitioning)
            return;
        
        EHGameInstance.Instance.Player1InputDevice = UIPlayerController.LastUsedDevice;
        StartCoroutine(BeginLoadMainMenuCoroutine());
    }
    
    IEnumerator BeginLoadMainMenuCoroutine()
    {
        // StartCoroutine runs this at once up to the first yield. The flag is therefore set before
        // BeginLoadMainMenu returns, and every later press is ignored.
        IsTransitioning = true;
        
        AudioComponent.PlaySoundFX(AudioSubmit);
        StartButtonAnimator.Play("SplashStartLoad");
        
        //Wait for Animation to Finish
        yield return new WaitForSeconds(0.3f);
        
        FadeIn.FadeIn(0.5f);
        
        yield return new WaitForSeconds(0.5f);
        
        EHGameInstance.Instance.LoadLevel(MainMenuScene, null);        
    }

    
    private void OnPlayerInputDeviceAdded(InputDevice NewDevice, InputDeviceChange DeviceChange)
    {
        if (DeviceChange != InputDeviceChange.Added)
        {
            return;
        }

        UIPlayerController.UninitializePlayerInput();
        UIPlayerController.InitializePlayerInput(InputSystem.devices.ToArray());
    }
}
