/*
 * Stretches a UI rectangle between two joystick positions to draw a trace. After a fixed delay it
 * hands itself back to its joystick UI's pool.
 */
using System.Collections;
using System.Collections.Generic;
using VeldeTra.ProjectHolo;
using UnityEngine;

public class EHTrailingLine : MonoBehaviour
{
    private RectTransform CachedRect;

    private EHTrainingJoystickUI JoystickUI;

    private void Awake()
    {
        CachedRect = GetComponent<RectTransform>();
    }

    public void StartTrailingLine(EHTrainingJoystickUI JoystickUI, FVector2 Origin, FVector2 End)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        this.JoystickUI = JoystickUI;
        // The bottom-center pivot fixes the line's base at Origin. A move of zero length still
        // gets a height of 0.5.
        CachedRect.pivot = new Vector2(0.5f, 0);
        CachedRect.anchoredPosition = Origin;
        CachedRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Vector2.Distance(Origin, End) + 0.5f);

        FVector2 Direction = End - Origin;
        // Atan2(-x, y) is the angle measured from up. A direction of (1, 0) gives -90 degrees,
        // which points the line to the right.
        CachedRect.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(-Direction.X, Direction.Y) * Mathf.Rad2Deg);

        StartCoroutine(DeleteLineAfterTime());
    }

    private IEnumerator DeleteLineAfterTime()
    {
        yield return new WaitForSeconds(0.32000002f);

        JoystickUI.OnTrailingLineComplete(this);
    }
}
