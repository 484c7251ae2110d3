/*
 * Swaps its Image sprite between the pressed and released sprites on pointer down and up, giving
 * visual press feedback without performing any action itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EHMobileOverlayButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] Sprite ButtonUpImage;
    [SerializeField] Sprite ButtonDownImage;

    Image ButtonSprite;

    void Awake()
    {
        ButtonSprite = GetComponent<Image>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ButtonSprite.sprite = ButtonDownImage;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ButtonSprite.sprite = ButtonUpImage;
    }
}
