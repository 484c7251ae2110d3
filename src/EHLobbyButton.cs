/*
 * Mirrors an EHButton's selection state into the Selected bool of an Animator on the same object.
 * Awake copies the button's current IsSelected, then follows its selected and deselected events,
 * so both components must be present.
 */
using UnityEngine;

public class EHLobbyButton : MonoBehaviour
{
    readonly int Anim_Selected = Animator.StringToHash("Selected");

    private Animator AssociatedAnimator;
    private EHButton AssociatedButton;

    private void Awake()
    {
        AssociatedAnimator = GetComponent<Animator>();
        AssociatedButton = GetComponent<EHButton>();

        AssociatedAnimator.SetBool(Anim_Selected, AssociatedButton.IsSelected);
        AssociatedButton.OnButtonSelected.AddListener(OnButtonSelected);
        AssociatedButton.OnButtonDeselected.AddListener(OnButtonDeselected);
    }

    private void OnButtonSelected()
    {
        AssociatedAnimator.SetBool(Anim_Selected, true);
    }

    private void OnButtonDeselected()
    {
        AssociatedAnimator.SetBool(Anim_Selected, false);
    }
}
