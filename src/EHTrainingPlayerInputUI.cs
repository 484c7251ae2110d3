/*
 * Mirrors the tracked player's live input in training. Every press or release event reads the
 * controller's current input and passes it to the joystick display and to the four attack button
 * icons. The panel's visibility follows the show-user-input training setting, checked on Start and
 * again whenever OnTrainingOptionsChanged is raised.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.UI;

public class EHTrainingPlayerInputUI : MonoBehaviour
{
    [SerializeField]
    private EHTrainingJoystickUI JoystickUI;

    [SerializeField]
    private EHTrainingButton LightAttackButton;

    [SerializeField]
    private EHTrainingButton MediumAttackButton;

    [SerializeField]
    private EHTrainingButton HeavyAttackButton;

    [SerializeField]
    private EHTrainingButton SpecialAttackButton;

    private EHBaseController CachedPlayerOneController;

    private void Start()
    {
        InitializeController();

        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        GameUserSettings.OnTrainingOptionsChanged += OnTrainingUserSettingsChanged;
        OnTrainingUserSettingsChanged();
    }

    private void OnDestroy()
    {
        // The instance and the settings are checked because they may already be gone when this
        // object is destroyed.
        if (EHGameInstance.Instance)
        {
            EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
            if (GameUserSettings)
            {
                GameUserSettings.OnTrainingOptionsChanged -= OnTrainingUserSettingsChanged;
            }
        }
    }

    private void InitializeController()
    {
        EHGameInstance GameInstance = EHGameInstance.Instance;
        // Uses controller index 0 when Player1InputDevice is set and index 1 otherwise, the same
        // rule EHTrainingInputHistory uses.
        int ControllerIndex = GameInstance.Player1InputDevice != null ? 0 : 1;

        CachedPlayerOneController = GameInstance.GameState.GetPlayerControllerByIndex(ControllerIndex);
        CachedPlayerOneController.OnButtonPressedEvent += OnPlayerInputUpdated;
        CachedPlayerOneController.OnButtonReleasedEvent += OnPlayerInputUpdated;
    }

    private void OnPlayerInputUpdated(EHBaseController.EButtonInput ButtonInput)
    {
        // The whole current input is used instead of the single button in the event, so a release
        // redraws all the buttons and the joystick together.
        ButtonInput = CachedPlayerOneController.CurrentInput;

        JoystickUI.SetJoystickPosition(ButtonInput);

        LightAttackButton.UpdateButtonOn((ButtonInput & EHBaseController.EButtonInput.Light) != 0);
        MediumAttackButton.UpdateButtonOn((ButtonInput & EHBaseController.EButtonInput.Medium) != 0);
        HeavyAttackButton.UpdateButtonOn((ButtonInput & EHBaseController.EButtonInput.Heavy) != 0);
        SpecialAttackButton.UpdateButtonOn((ButtonInput & EHBaseController.EButtonInput.Special) != 0);
    }

    private void OnTrainingUserSettingsChanged()
    {
        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        gameObject.SetActive(GameUserSettings.GetShowTrainingUserInput());
    }
}
