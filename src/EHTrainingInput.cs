/*
 * Renders one input snapshot. Each of the four attack buttons gets its down or up color from the
 * button bits. The direction bits become an arrow sprite rotated to the held direction, or a
 * neutral sprite when no net direction is held. The history list positions these rows through
 * GetRectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class EHTrainingInput : MonoBehaviour
{
    [SerializeField]
    private Color LightDown;

    [SerializeField]
    private Color LightUp;

    [SerializeField]
    private Color MediumDown;

    [SerializeField]
    private Color MediumUp;

    [SerializeField]
    private Color HeavyDown;

    [SerializeField]
    private Color HeavyUp;

    [SerializeField]
    private Color SpecialDown;

    [SerializeField]
    private Color SpecialUp;

    [SerializeField]
    private Sprite DirectionalSprite;

    [SerializeField]
    private Sprite DirectionalSpriteNeutral;

    [SerializeField]
    private Image DirectionalInput;

    [SerializeField]
    private Image LightInput;

    [SerializeField]
    private Image MediumInput;

    [SerializeField]
    private Image HeavyInput;

    [SerializeField]
    private Image SpecialInput;

    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = (RectTransform)transform;
    }

    public void SetupFromInput(EHBaseController.EButtonInput ButtonInput)
    {
        // A set bit picks the Down color and a clear bit picks the Up color.
        LightInput.color = (ButtonInput & EHBaseController.EButtonInput.Light) != 0 ? LightDown : LightUp;
        MediumInput.color = (ButtonInput & EHBaseController.EButtonInput.Medium) != 0 ? MediumDown : MediumUp;
        HeavyInput.color = (ButtonInput & EHBaseController.EButtonInput.Heavy) != 0 ? HeavyDown : HeavyUp;
        SpecialInput.color = (ButtonInput & EHBaseController.EButtonInput.Special) != 0 ? SpecialDown : SpecialUp;

        // Opposite directions cancel. Up plus Down gives Y = 0, and with no horizontal bit the
        // neutral sprite is shown.
        int Y = 0;
        Y += (ButtonInput & EHBaseController.EButtonInput.Up) != 0 ? 1 : 0;
        Y += (ButtonInput & EHBaseController.EButtonInput.Down) != 0 ? -1 : 0;

        int X = 0;
        X += (ButtonInput & EHBaseController.EButtonInput.Right) != 0 ? 1 : 0;
        X += (ButtonInput & EHBaseController.EButtonInput.Left) != 0 ? -1 : 0;

        if (X == 0 && Y == 0)
        {
            DirectionalInput.sprite = DirectionalSpriteNeutral;
            DirectionalInput.rectTransform.rotation = Quaternion.identity;
        }
        else
        {
            DirectionalInput.sprite = DirectionalSprite;

            // Atan2(-X, Y) measures the angle from up. Up gives 0 degrees and Right gives -90.
            // Down plus Left gives Atan2(1, -1) = 135 degrees, which turns the arrow toward the
            // lower left.
            float Angle = Mathf.Atan2(-X, Y);
            DirectionalInput.rectTransform.rotation = Quaternion.Euler(0, 0, Angle * Mathf.Rad2Deg);
        }
    }

    public RectTransform GetRectTransform()
    {
        return rectTransform;
    }
}
