/*
 * Lobby menu button that drives a "Selected" Animator bool from its selection callbacks, greys out
 * its image and text when disabled, and finds neighbouring selectables for directional navigation.
 * The neighbours come from a serialized list of direction/target pairs. Callers pass a stick or
 * d-pad vector to GetSelectableUIInDirection, which tries the vertical neighbour before the
 * horizontal one and returns null when neither can be used.
 */
using UnityEngine;
using VeldeTra.ProjectHolo;

public class EHButtonLobby : EHButton
{
    enum EDirection
    {
        North,
        South,
        East,
        West
    }

    [System.Serializable]
    class DirectionalNode
    {
        public EDirection Direction;
        public EHSelectableUI SelectableUI;
    }

    Animator Anim;

    [SerializeField] DirectionalNode[] ConnectedButtons;

    protected void Awake()
    {
        Anim = GetComponent<Animator>();
    }

    protected void OnEnable()
    {
        // Replays the stored selection state so the animation matches IsSelected each time the
        // object becomes active again.
        Anim.SetBool(Anim_Selected, IsSelected);
    }

    public override void OnSelected()
    {
        base.OnSelected();
        Anim.SetBool(Anim_Selected, true);
    }

    public override void SetDisabled(bool IsDisabled)
    {
        base.SetDisabled(IsDisabled);

        // Disabled buttons are tinted dark grey at full opacity, and enabled ones are set back to
        // white.
        Color newColor = IsDisabled ? new Color(0.35f, 0.35f, 0.35f, 1.0f) : Color.white;

        if (UI_ButtonImage)
        {
            UI_ButtonImage.color = newColor;
        }

        if (UI_ButtonText)
        {
            UI_ButtonText.SetTextColor(newColor);
        }
    }

    public override void OnDeselected()
    {
        base.OnDeselected();
        Anim.SetBool(Anim_Selected, false);
    }

    public EHSelectableUI GetSelectableUIInDirection(FVector2Int Direction)
    {
        int XInput = Direction.X;
        int YInput = Direction.Y;
        EHSelectableUI InputUI = null;
        // Negative Y picks the North entry and positive Y the South entry. A missing or disabled
        // vertical neighbour falls through to the horizontal check, so (1, -1) with North disabled
        // returns the East entry.
        if (YInput != 0)
        {
            InputUI = YInput < 0 ? GetUIInDirection(EDirection.North) : GetUIInDirection(EDirection.South);
            if(InputUI != null && !InputUI.GetIsDisabled())
            {
                return InputUI;
            }
        }

        if (XInput != 0)
        {
            InputUI = XInput > 0 ? GetUIInDirection(EDirection.East) : GetUIInDirection(EDirection.West);
            if (InputUI != null && !InputUI.GetIsDisabled())
            {
                return InputUI;
            }
        }

        return null;
    }

    EHSelectableUI GetUIInDirection(EDirection Direction)
    {
        // Linear scan where the first entry with the matching direction wins, so any later
        // duplicate for the same direction is never reached.
        foreach(DirectionalNode node in ConnectedButtons)
        {
            if(node.Direction == Direction)
            {
                return node.SelectableUI;
            }
        }
        return null;
    }

    /// <summary>
    /// Hashed once so the Animator calls can use the integer id instead of the string.
    /// </summary>
    readonly int Anim_Selected = Animator.StringToHash("Selected");
}
