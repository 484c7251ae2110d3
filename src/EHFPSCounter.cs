/*
 * Shows an average frame rate, refreshed every 20 frames from the time elapsed over that batch.
 */
using UnityEngine;
using UnityEngine.UI;

public class EHFPSCounter : MonoBehaviour
{
    const byte FrameAverageCount = 20;

    byte CurrentFrameCount;

    [SerializeField]
    Text FPSCounterText;

    float LastSavedTime;

    // Start is called before the first frame update
    void Start()
    {
        LastSavedTime = Time.time;

        SetTextFromCachedDeltaTime();
    }

    // Update is called once per frame
    void Update()
    {
        CurrentFrameCount++;
        if(CurrentFrameCount >= FrameAverageCount)
        {
            CurrentFrameCount = 0;
            SetTextFromCachedDeltaTime();
            LastSavedTime = Time.time;
        }
    }

    void SetTextFromCachedDeltaTime()
    {
        // Example: 20 frames over 0.4 s gives 1 / (0.4 / 20) = 50.0 FPS.
        FPSCounterText.text = (1.0f / ((Time.time - LastSavedTime) / FrameAverageCount)).ToString("0.0") + " FPS";
    }
}
