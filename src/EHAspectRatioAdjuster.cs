using UnityEngine;

public class EHAspectRatioAdjuster : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        var platform = Application.platform;
    }

    void AdjustAspectRatio()
    {
        float targetaspect = 16.0f / 9.0f;
        float windowaspect = (float)Screen.width / Screen.height;

        // Current Aspect Ratio to target when going Vertical (window height instead of width)
        float VerticalAspect = windowaspect / targetaspect;

        Camera ThisCamera = gameObject.GetComponent<Camera>();
        if (VerticalAspect < 1.0f)
        {
            Rect VerticalRect = ThisCamera.rect;
            VerticalRect.width = 1.0f;
            VerticalRect.height = VerticalAspect;
            VerticalRect.x = 0;
            VerticalRect.y = (1.0f - VerticalAspect) / 2.0f;

            ThisCamera.rect = VerticalRect;
        }
        else // add letterbox side to side
        {
            float scaleheight = 1.0f / VerticalAspect;

            Rect HorizontalRect = ThisCamera.rect;
            HorizontalRect.width = scaleheight;
            HorizontalRect.height = 1.0f;
            HorizontalRect.x = (1.0f - scaleheight) / 2.0f;
            HorizontalRect.y = 0;

            ThisCamera.rect = HorizontalRect;
        }
    }
}
