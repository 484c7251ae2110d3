/*
 * Keeps a scrolling list of the tracked player's last 11 inputs. Start builds a fixed pool of
 * hidden rows, hooks the controller's press and release events, and shows or hides the list
 * according to the training settings. Each event writes the controller's full current input into
 * the next row of the ring and restacks the rows with the newest first.
 */
using UnityEngine;

public class EHTrainingInputHistory : MonoBehaviour
{
    private const int MaxTrainingInputs = 11;

    [SerializeField]
    private EHTrainingInput TrainingInputPrefab;

    private EHTrainingInput[] TrainingInputs;

    private int CurrentIndex;

    private EHBaseController CachedPlayerOneController;

    private void Start()
    {
        InitializeControllerSetup();

        // Starts at -1 so the first event advances to slot 0.
        CurrentIndex = -1;
        TrainingInputs = new EHTrainingInput[MaxTrainingInputs];
        for (int i = 0; i < TrainingInputs.Length; i++)
        {
            TrainingInputs[i] = Instantiate(TrainingInputPrefab, transform);
            TrainingInputs[i].gameObject.SetActive(false);
        }

        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        GameUserSettings.OnTrainingOptionsChanged += OnTrainingOptionsChanged;

        OnTrainingOptionsChanged();
    }

    private void OnDestroy()
    {
        if (EHGameInstance.Instance)
        {
            EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
            if (GameUserSettings)
            {
                GameUserSettings.OnTrainingOptionsChanged -= OnTrainingOptionsChanged;
            }
        }
    }

    private void InitializeControllerSetup()
    {
        EHGameInstance GameInstance = EHGameInstance.Instance;
        // The tracked controller is index 0 when Player1InputDevice is set and index 1 otherwise.
        int ControllerIndex = GameInstance.Player1InputDevice != null ? 0 : 1;

        CachedPlayerOneController = GameInstance.GameState.GetPlayerControllerByIndex(ControllerIndex);
        CachedPlayerOneController.OnButtonPressedEvent += OnInputUpdated;
        CachedPlayerOneController.OnButtonReleasedEvent += OnInputUpdated;
    }

    private void OnInputUpdated(EHBaseController.EButtonInput ButtonInput)
    {
        // The event argument is replaced with the whole current input, so each row shows every
        // held button, not just the one that changed.
        ButtonInput = CachedPlayerOneController.CurrentInput;
        CurrentIndex = (CurrentIndex + 1) % MaxTrainingInputs;

        if (!TrainingInputs[CurrentIndex].gameObject.activeSelf)
        {
            TrainingInputs[CurrentIndex].gameObject.SetActive(true);
        }

        TrainingInputs[CurrentIndex].SetupFromInput(ButtonInput);

        for (int i = 0; i < TrainingInputs.Length; i++)
        {
            // Walking back from the newest slot places it at y = 0 and each older slot 8 units
            // lower. With CurrentIndex 2, slot 1 sits at -8 and slot 0 at -16.
            TrainingInputs[EHMath.Mod(CurrentIndex - i, MaxTrainingInputs)].GetRectTransform().anchoredPosition = new Vector2(0, -8 * i);
        }
    }

    private void OnTrainingOptionsChanged()
    {
        EHGameUserSettings GameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        gameObject.SetActive(GameUserSettings.GetShowTrainingInputHistory());
    }
}
