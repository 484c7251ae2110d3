/*
 * Shows whether a player slot is taken: a white background when occupied, otherwise half-grey with
 * the CPU label. It also reports the anchored position of the slot's controller marker.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EHControllerPlayerPanel : MonoBehaviour
{
    [SerializeField] private Image BackgroundPanel;
    [SerializeField] private TMP_Text CPUText = null;
    [SerializeField] private RectTransform ControllerPosition = null;

    public void SetIsOccupied(bool IsOccupied)
    {
        BackgroundPanel.color = IsOccupied ? Color.white : new Color(0.5f, 0.5f, 0.5f);
        CPUText.gameObject.SetActive(!IsOccupied);
    }

    public Vector2 GetControllerPosition()
    {
        return ControllerPosition.anchoredPosition;
    }
}
