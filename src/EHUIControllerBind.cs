/*
 * One row of the controls screen. It names an action and the index of one of its bindings,
 * resolves that action inside the screen's HoloGameInput instance, and refreshes its key icon from
 * it. In the editor, OnValidate copies the chosen binding into the inspector-visible Binding
 * field.
 */
using UnityEngine.InputSystem;
using UnityEngine;

public class EHUIControllerBind : EHButton
{
    [SerializeField] InputActionReference ActionToBind;
    [SerializeField] int SelectedBinding; // Mouse, Gamepad, etc
    [Header("Binding Info")]
    [SerializeField] InputBinding Binding;
    [SerializeField] EHUIInputKey UIInputKeyIcon;

    InputAction AssociatedAction;

    public void SetUpInputAction(HoloGameInput Input)
    {
        // Finds the same-named action in the given instance and throws if it is missing, so the
        // row shows and edits the overrides applied to that instance.
        AssociatedAction = Input.FindAction(ActionToBind.action.name, true);
        UpdateBindingUI();
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if(ActionToBind == null)
        {
            return;
        }

        GetBindingInfo(ActionToBind);
    }

    void GetBindingInfo(InputAction Action)
    {
        if (Action == null)
        {
            UnityEngine.Debug.LogWarning($"GetBindingInfo - Invalid Action Set");
            return;
        }

        // Logs a warning and keeps the previous Binding when SelectedBinding is past the end, for
        // example index 2 on an action with two bindings.
        if (Action.bindings.Count <= SelectedBinding)
        {
            UnityEngine.Debug.LogWarning($"GetBindingInfo - Selected Binding Index out of range: TOTAL = {Action.bindings.Count} - INDEX = {SelectedBinding} ");
            return;
        }

        Binding = Action.bindings[SelectedBinding];
    }

    public void UpdateBindingUI()
    {
        GetBindingInfo(AssociatedAction);
        UIInputKeyIcon?.SetAction(AssociatedAction);
    }

    /// <summary>
    /// Falls back to the asset's action until SetUpInputAction has run.
    /// </summary>
    public InputAction GetInputAction() { return AssociatedAction ?? ActionToBind.action; }
    
    public int GetBindingIndex() { return SelectedBinding; }
}
