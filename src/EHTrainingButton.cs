/*
 * Shows one attack button's held or released sprite and plays a press animation each time the
 * button turns held. Repeated reports of the same state are ignored unless forced.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EHTrainingButton : MonoBehaviour
{
    [SerializeField]
    private Image ButtonIcon;

    [SerializeField]
    private Sprite ButtonHeldSprite;

    [SerializeField]
    private Sprite ButtonReleasedSprite;

    private bool CachedIsButtonHeld = false;

    private readonly int ButtonPressedAnimationHash = Animator.StringToHash("TrainingButtonPressed");
    private Animator Anim;

    private void Awake()
    {
        // Forced so the released sprite is set even though the cached state already starts false.
        // This runs before Anim is fetched, which works because false never reaches Anim.Play.
        UpdateButtonOn(false, true);
        Anim = GetComponent<Animator>();
    }

    public void UpdateButtonOn(bool IsButtonHeld, bool ForceUpdate = false)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (CachedIsButtonHeld == IsButtonHeld && !ForceUpdate)
        {
            return;
        }

        CachedIsButtonHeld = IsButtonHeld;

        ButtonIcon.sprite = IsButtonHeld ? ButtonHeldSprite : ButtonReleasedSprite;

        if (IsButtonHeld)
        {
            Anim.Play(ButtonPressedAnimationHash);
        }
    }
}
