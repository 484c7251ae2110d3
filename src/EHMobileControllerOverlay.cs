/*
 * On-screen touch controls overlay that exists only on Android or, when ShowInEditor is set, in
 * the editor. Everywhere else it destroys itself in Awake. The surviving overlay persists across
 * scene loads and places its joystick near the lower left after a frame. It raises its canvas sort
 * order after each world initialization, and a button can toggle the controls between visible and
 * hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Windows;

public class EHMobileControllerOverlay : MonoBehaviour
{
    [SerializeField] bool ShowInEditor;
    [SerializeField] Vector2 JoystickOffset;
    [SerializeField] Image OnScreenJoystick;
    [SerializeField] Image HideIcon;
    [SerializeField] CanvasGroup Container;

    Canvas CanvasComponent;

    bool IsHidingOverlay = false;

    void Awake()
    {
        if (Application.platform != RuntimePlatform.Android && !(Application.isEditor && ShowInEditor))
        {
            Destroy(gameObject);
            return;
        }

        CanvasComponent = GetComponent<Canvas>();

        float referenceAspectRatio = 16.0f / 9.0f;

        // On screens wider than 16:9 the canvas scaler follows screen height (match value 1). For
        // example, 2400x1080 gives 2.22, which is above 1.78.
        if ((float)Screen.width / (float)Screen.height > referenceAspectRatio)
        {
            GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 1.0f;
        }

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        StartCoroutine(WaitOneFrameBeforeSet());

        EHGameInstance.Instance.OnWorldInitializedEvent += OnWorldInitializedEvent;
    }

    void OnWorldInitializedEvent()
    {
        StartCoroutine(WaitOneFrameSortingOrder());
    }

    IEnumerator WaitOneFrameSortingOrder()
    {
        // wait for a frame before updating sort order, so it's above the gamemode mobile overlay
        yield return null;
        CanvasComponent.sortingOrder = 10;
    }

    IEnumerator WaitOneFrameBeforeSet()
    {
        // Reads the canvas scale factor and joystick rect only after one frame has passed.
        yield return null;

        Vector2 ScreenSize = new Vector2(Screen.width / CanvasComponent.scaleFactor, Screen.height / CanvasComponent.scaleFactor);
        ScreenSize /= 2;
        Vector2 ImageSize = new Vector2(OnScreenJoystick.rectTransform.rect.width, OnScreenJoystick.rectTransform.rect.height) / 2;

        // Negating half the canvas size gives the lower-left corner relative to a centred anchor,
        // and adding half the joystick size and the offset moves its centre inward. With a
        // 1920x1080 canvas at scale 1, a 200x200 joystick and offset (50, 50), the result is
        // (-960, -540) + (50, 50) + (100, 100) = (-810, -390).
        ScreenSize *= -1;
        ScreenSize += JoystickOffset + ImageSize;

        OnScreenJoystick.rectTransform.anchoredPosition = ScreenSize;

        yield return null;

        // The stick component is switched on only a frame after the joystick has been moved.
        OnScreenJoystick.GetComponent<UnityEngine.InputSystem.OnScreen.OnScreenStick>().enabled = true;
    }

    public void OnHideOverlay()
    {
        // The icon takes the old flag value, so hiding the overlay turns the icon off and showing
        // it turns the icon back on.
        HideIcon.gameObject.SetActive(IsHidingOverlay);

        IsHidingOverlay = !IsHidingOverlay;

        // Visible controls sit at 60% opacity. Hidden ones are fully transparent and stop taking
        // raycasts, so touches pass through them.
        Container.alpha = !IsHidingOverlay ? 0.6f : 0.0f;

        foreach(Image image in Container.GetComponentsInChildren<Image>())
        {
            image.raycastTarget = !IsHidingOverlay;
        }
    }
}
