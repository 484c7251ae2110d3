/*
 * Selectable wrapper around a child EHSlider that finds the slider in Awake and warns if there is
 * none. Its select, deselect and press callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class EHSelectableSlider : EHSelectableUI
{
    public UnityAction<int> OnValueChangedDel;

    [SerializeField] EHSlider Slider;

    protected void Awake()
    {
        // Replaces any inspector-assigned slider with the first one found on this object or its
        // children.
        Slider = GetComponentInChildren<EHSlider>();

        if (Slider == null)
        {
            Debug.LogWarning("No Associated Slider was found for " + name);
        }
    }

    void InitializeSlider()
    {

    }

    /* EHSelectableUI Interface */
    public override void OnSelected()
    {

    }

    public override void OnDeselected()
    {

    }

    public override void OnPressed()
    {

    }
}
