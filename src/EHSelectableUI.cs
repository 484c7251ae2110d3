/*
 * Abstract base for navigable menu elements. Subclasses implement select, deselect and press, and
 * may override SetDisabled to change how they look.
 */
using UnityEngine;

public abstract class EHSelectableUI : MonoBehaviour
{
    [SerializeField] protected bool IsDisabled = false;
    protected Color DisabledColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);

    /* EHSelectableUI Interface */
    public abstract void OnSelected();
    public abstract void OnDeselected();
    public abstract void OnPressed();

    protected virtual void Start()
    {
        // Pushes the inspector's disabled value through the virtual SetDisabled in Start, so
        // subclass visuals match it from the start.
        SetDisabled(IsDisabled);
    }
    /* !EHSelectableUI Interface */

    /* UnityEditor only, Ingame on validate */
    protected virtual void OnValidate() { }
    /* !UnityEditor only, Ingame on validate */

    public virtual void OnHorizontalDirectionChanged(int XInput) { }
    /// <summary>
    /// Overrides need to call this base version, because GetIsDisabled reads the field it sets.
    /// </summary>
    public virtual void SetDisabled(bool IsDisabled) { this.IsDisabled = IsDisabled; }

    public bool GetIsDisabled() { return IsDisabled; }
}
