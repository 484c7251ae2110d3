/*
 * Stretches a border rect to cover screens wider or narrower than 16:9, then toggles the
 * GameObject a frame later.
 */
using System.Collections;
using UnityEngine;

public class EHUIBorder : MonoBehaviour
{
    [SerializeField] private RectTransform BorderTransform;

    private void Start()
    {
        StartCoroutine(WaitOneFrameToResize());
    }

    private IEnumerator WaitOneFrameToResize()
    {
        float DefaultAspect = 16.0f / 9.0f;
        float ScreenAspect = (float)Screen.width / Screen.height;

        if (BorderTransform)
        {
            Rect MyRect = BorderTransform.rect;
            
            // At 2560x1080 (about 2.37) the width grows by 2.37/1.78, about 1.33, and at 4:3 the
            // height grows by the same factor. Exactly 16:9 takes the else branch with a factor of
            // 1.
            if (ScreenAspect > DefaultAspect)
            {
                float AspectDifference = ScreenAspect / DefaultAspect;
                float ResizedWidth = MyRect.width * AspectDifference;
                BorderTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ResizedWidth);
            }
            else
            {
                float AspectDifference = DefaultAspect / ScreenAspect;
                float ResizedHeight = MyRect.height * AspectDifference;
                BorderTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ResizedHeight);
            }

        }

        yield return null;
        
        // Stupid hack to get the overlay canvas to refresh after setting the transform anchors
        gameObject.SetActive(false);
        // Start runs once per component, so re-enabling does not restart the resize.
        gameObject.SetActive(true);
    }
}
