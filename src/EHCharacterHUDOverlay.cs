/*
 * On screens wider than 16:9, switches the CanvasScaler to match height, so UI scales by screen
 * height.
 */
using UnityEngine;
using UnityEngine.UI;

public class EHCharacterHUDOverlay : MonoBehaviour
{
    void Awake()
    {
        float referenceAspectRatio = 1920f / 1080f;

        if ((float)Screen.width / Screen.height > referenceAspectRatio)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        }
    }
}
