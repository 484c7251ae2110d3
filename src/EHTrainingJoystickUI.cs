/*
 * Moves a joystick icon to the held direction and draws a trace line from the previous position to
 * the new one on every update. Trace lines are taken from a queue of finished lines, or
 * instantiated as children when the queue is empty. They return to the queue through
 * OnTrailingLineComplete.
 */
using System.Collections;
using System.Collections.Generic;
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.UI;

public class EHTrainingJoystickUI : MonoBehaviour
{
    [SerializeField]
    private EHTrailingLine PrefabTrailingLine;

    [SerializeField]
    private float JoystickOffset;

    [SerializeField]
    private Image JoystickIcon;

    private EHBaseController CachedPlayerOneController;
    private Queue<EHTrailingLine> TrailingLines = new Queue<EHTrailingLine>();

    private FVector2 PreviousPosition;

    public void SetJoystickPosition(EHBaseController.EButtonInput JoystickInput)
    {
        // Each direction bit adds a unit vector, and opposite bits cancel. Up plus Right lands at
        // (1, 1) times JoystickOffset, which is farther out than a single direction.
        FVector2 Position = (FVector2.Zero + FVector2.Up * ((JoystickInput & EHBaseController.EButtonInput.Up) != 0 ? 1 : 0) +
                          FVector2.Right * ((JoystickInput & EHBaseController.EButtonInput.Right) != 0 ? 1 : 0) +
                          FVector2.Down * ((JoystickInput & EHBaseController.EButtonInput.Down) != 0 ? 1 : 0) +
                          FVector2.Left * ((JoystickInput & EHBaseController.EButtonInput.Left) != 0 ? 1 : 0)) * JoystickOffset;

        JoystickIcon.rectTransform.localPosition = Position;
        // A trace is drawn on every call, even when the position repeats.
        GetNextAvailableTrailingLine().StartTrailingLine(this, PreviousPosition, Position);
        PreviousPosition = Position;
    }

    public EHTrailingLine GetNextAvailableTrailingLine()
    {
        if (TrailingLines.Count > 0)
        {
            EHTrailingLine TrailingLine = TrailingLines.Dequeue();
            TrailingLine.gameObject.SetActive(true);
            return TrailingLine;
        }

        return Instantiate(PrefabTrailingLine, transform);
    }

    public void OnTrailingLineComplete(EHTrailingLine TrailingLine)
    {
        TrailingLine.gameObject.SetActive(false);
        TrailingLines.Enqueue(TrailingLine);
    }
}
