/*
 * Displays a controller's number with left and right arrows and slides the icon's anchored
 * position to a target. Each new move stops the running one and starts from wherever the icon is,
 * so moves never overlap.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EHControllerIcon : MonoBehaviour
{
    [SerializeField] private Image LeftArrow;
    [SerializeField] private Image RightArrow;
    [SerializeField] private TMPro.TMP_Text ControllerNumberText;
    [SerializeField] private float TimeToReachDestination = 0.3f;
    
    private Coroutine CurrentMoveRoutine = null;

    public void SetControllerNumber(int ControllerNumber)
    {
        ControllerNumberText.text = ControllerNumber.ToString();
    }

    public void SetSelectedPlayerNumber(int PlayerNum)
    {
        // Player 1 shows only the right arrow, player 2 only the left, and any other number shows
        // both.
        switch (PlayerNum)
        {
            case 1:
                LeftArrow.gameObject.SetActive(false);
                RightArrow.gameObject.SetActive(true);
                break;
            
            case 2:
                LeftArrow.gameObject.SetActive(true);
                RightArrow.gameObject.SetActive(false);
                break;
            
            default:
                LeftArrow.gameObject.SetActive(true);
                RightArrow.gameObject.SetActive(true);
                break;
        }
    }

    public void MoveToPosition(Vector2 Position)
    {
        if (CurrentMoveRoutine != null)
        {
            StopCoroutine(CurrentMoveRoutine);
        }
        
        CurrentMoveRoutine = StartCoroutine(MoveToPositionCoroutine(Position));
    }

    IEnumerator MoveToPositionCoroutine(Vector2 Position)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 OriginalPosition = rectTransform.anchoredPosition;
        Vector2 Destination = Position;
        // Yields before each step and times with scaled Time.deltaTime. The loop stops just short
        // of t = 1, so the final assignment snaps exactly to the target.
        for (float TimeThatHasPassed = 0; TimeThatHasPassed < TimeToReachDestination; TimeThatHasPassed += Time.deltaTime)
        {
            yield return null;
            rectTransform.anchoredPosition = Vector2.Lerp(OriginalPosition, Destination, TimeThatHasPassed / TimeToReachDestination);
        }
        rectTransform.anchoredPosition = Destination;
        
        CurrentMoveRoutine = null;
    }
}
