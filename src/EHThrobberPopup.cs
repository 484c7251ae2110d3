/*
 * Popup scene with a settable title that spins a throbber image one full turn every
 * ThrobberRotationTime seconds while active. Each enable starts a new spin from zero rotation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EHThrobberPopup : EHBaseScene
{
    [Header("Animation Values")]
    [SerializeField] float ThrobberRotationTime = 2.0f;

    [SerializeField] Text PopupTitle;
    [SerializeField] Image ThrobberImage;

    void OnEnable()
    {
        StartCoroutine(AnimateThrobber());
    }

    public void SetPopupTitleText(string UpdatedText)
    {
        PopupTitle.text = UpdatedText;
    }

    public IEnumerator AnimateThrobber()
    {
        // With the default of 2 seconds this gives 180 degrees per second.
        float DegreesPerSecond = 360.0f / (ThrobberRotationTime);
        float TotalRotation = 0.0f;

        while (gameObject.activeSelf)
        {
            yield return null;
            TotalRotation += Time.deltaTime * DegreesPerSecond;
            if (TotalRotation > 360)
            {
                TotalRotation -= 360;
            }
            // The negative Z angle turns the image clockwise on screen.
            ThrobberImage.rectTransform.localRotation = Quaternion.Euler(0, 0, -TotalRotation);
        }
    }
}
