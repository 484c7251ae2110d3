/*
 * Shows the training recorder's state and frame progress. Start looks up the training controller
 * through the current game state, subscribes to its recording-state event and hides the panel. The
 * event handler then sets the label and frame limit and shows the panel, or hides it again for
 * None. While shown, Update writes the current index over that limit.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;
using TMPro;
using VeldeTra.Training;

public class EHTrainingUI : MonoBehaviour
{
    [SerializeField] private TMP_Text RecordingText;
    [SerializeField] private TMP_Text FrameCountText;

    EHTrainingController TrainingController;
    /// <summary>
    /// Frame limit for the active mode: the maximum recording time while recording, or the playback
    /// length during playback.
    /// </summary>
    private int MaxFrames;

    private void Start()
    {
        InitializeTrainingUI();
    }

    private void Update()
    {
        // Both numbers are zero-padded to three digits, so index 7 of 300 reads "007/300".
        FrameCountText.text = $"{TrainingController.GetRecordingIndex():000}/{MaxFrames:000}";
    }

    private void InitializeTrainingUI()
    {
        EHTrainingGameState TrainingGameState = EHGameInstance.Instance.GameState as EHTrainingGameState;

        if (TrainingGameState != null)
        {
            TrainingController = TrainingGameState.GetTrainingController();
        }

        if (TrainingController != null)
        {
            TrainingController.OnRecordingStateUpdated += OnRecordingStateUpdated;

        }
        // The panel stays hidden until the controller reports a recording state, so Update does
        // not run before then.
        gameObject.SetActive(false);
    }

    private void OnRecordingStateUpdated(ERecordingState RecordingState)
    {
        switch (RecordingState)
        {
            case ERecordingState.None:
                gameObject.SetActive(false);
                // Returning here keeps the panel from being shown again below.
                return;
            case ERecordingState.Recording:
                RecordingText.text = "Recording";
                MaxFrames = TrainingController.GetMaxRecordingTime();
                break;
            case ERecordingState.Playback:
                RecordingText.text = "Playback";
                MaxFrames = TrainingController.GetPlaybackLength();
                break;
        }

        gameObject.SetActive(true);
    }
}
