/*
 * Holds a menu page's ordered list of selectable elements and a cursor index into it, where -1
 * means nothing is chosen. The HUD calls OnShowScene and OnHideScene as the scene is pushed or
 * popped, and forwards button and directional input to it. Vertical input moves the cursor with
 * wrap-around, skipping disabled elements, and horizontal input goes to the selected element. The
 * cursor survives hide and show, and PopMe clears it so the next show starts at the first element.
 */
using System.Collections.Generic;
using UnityEngine;
using OT = VeldeTra.ProjectHolo;

public class EHBaseScene : MonoBehaviour
{
    private OT.FVector2Int PreviousInput = OT.FVector2Int.Zero;

    [SerializeField] private AnimationClip OnShowAnimation;
    
    [SerializeField] 
    [Tooltip("Mark this true if this is a scene that will act as a popup instead of an entirely different window")]
    private bool isPopupScene;
    
    [SerializeField] private bool shouldNotStack;
    
    protected EHBaseHUD AssociatedHUD;
    [SerializeField] protected List<EHSelectableUI> SelectableUIList;
    protected Animator Anim;
    protected int CurrentSelectableIndex = -1;
    
    public bool IsPopupScene => isPopupScene;

    /// <summary>
    /// Falls back to the game instance's HUD when the scene is not under one. For scenes in its
    /// ScenesTable, the HUD's Awake overwrites this through SetAssociatedHUD.
    /// </summary>
    protected virtual void Awake()
    {
        AssociatedHUD = GetComponentInParent<EHBaseHUD>();

        if (!AssociatedHUD)
        {
            // Hacky, but in the interest of simply placing the menu scenes in the level first then coming back to parent it later on
            AssociatedHUD = EHGameInstance.Instance.GameHUD;
        }


        Anim = GetComponent<Animator>();
    }
    
    protected virtual void Start(){}

    public void SetAssociatedHUD(EHBaseHUD AssociatedHUD)
    { 
        this.AssociatedHUD = AssociatedHUD;
    }
    
    /// <summary>
    /// Clears every highlight first, then force-selects the stored index without a sound. Anim must
    /// exist whenever OnShowAnimation is set.
    /// </summary>
    public virtual void OnShowScene()
    {
        DeselectAllElements();

        gameObject.SetActive(true);
        
        if (CurrentSelectableIndex < 0 && SelectableUIList.Count > 0)
        {
            CurrentSelectableIndex = 0;
        }
        SelectUIElement(CurrentSelectableIndex, true);
        
        if (OnShowAnimation)
        {
            Anim.Play(OnShowAnimation.name);
        }
    }

    public virtual void OnHideScene()
    {
        gameObject.SetActive(false);
        PreviousInput = OT.FVector2Int.Zero;
    }

    /// <summary>
    /// The push already reselects the stored index silently. Selecting 0 afterwards plays the
    /// Select sound only if the stored index was not 0.
    /// </summary>
    public virtual void PushMe()
    {
        AssociatedHUD.PushScene(this);
        
        // Reselect the first element
        SelectUIElement(0);
    }
    
    public virtual void PopMe()
    {
        AssociatedHUD.PopScene(this);
        
        CurrentSelectableIndex = -1;
    }

    protected bool IsOnStack()
    {
        return AssociatedHUD.IsSceneInStack(this);
    }

    /// <summary>
    /// Wraps the index: with 4 elements, -1 becomes 3 and 4 becomes 0, but indexes below minus the
    /// count stay negative. Nothing happens on an empty list, or when the index is unchanged and
    /// not forced.
    /// </summary>
    protected virtual void SelectUIElement(int SelectableIndex, bool ForceSelect = false)
    {
        int NumSelectableUIElements = SelectableUIList.Count;
        if (NumSelectableUIElements == 0)
        {
            return;
        }

        int NextSelectableIndex = (SelectableIndex + NumSelectableUIElements) % NumSelectableUIElements;
        if (NextSelectableIndex != CurrentSelectableIndex || ForceSelect)
        {
            if (CurrentSelectableIndex >= 0)
            {
                SelectableUIList[CurrentSelectableIndex].OnDeselected();
            }
            
            CurrentSelectableIndex = NextSelectableIndex;
            SelectableUIList[CurrentSelectableIndex].OnSelected();
            
            if (!ForceSelect)
            {
                AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Select);
            }
        }
    }

    protected void DeselectAllElements()
    {
        foreach (var CurrentUI in SelectableUIList)
        {
            CurrentUI.OnDeselected();
        }
    }
    public virtual void OnSubmitButtonPressed(bool IsDown, int Index)
    {
        if (IsDown && CurrentSelectableIndex >= 0)
        {
            SelectableUIList[CurrentSelectableIndex].OnPressed();
        } 
    }
    public virtual void OnBackButtonPressed(bool IsDown, int Index) {}
    public virtual void OnConfirmButtonPressed(bool IsDown, int Index) {}
    public virtual void OnRebindButtonPressed(bool IsDown, int Index) {}
    public virtual void OnCreditsButtonPressed(bool isDown, int Index) {}
    /// <summary>
    /// If the cursor lands on a disabled element while moving vertically, the method recurses and
    /// keeps stepping the same way. With A, disabled B, C and the cursor on A, a step of 1 ends on
    /// C, and each step plays Select. When every element is disabled, it stops where it landed and
    /// ignores horizontal input.
    /// </summary>
    public virtual void OnDirectionalInput(OT.FVector2Int InputDirection, int Index)
    {
        SelectUIElement(CurrentSelectableIndex + InputDirection.Y);

        EHSelectableUI SelectedUI = GetCurrentlySelectedUI();
        if (SelectedUI && SelectedUI.GetIsDisabled())
        {
            if (InputDirection.Y != 0 && SelectableUIList.Exists(UI => !UI.GetIsDisabled()))
            {
                OnDirectionalInput(InputDirection, Index);
            }
            return;
        }
        
        if (SelectedUI != null)
        {
            SelectedUI.OnHorizontalDirectionChanged(InputDirection.X);
        }
        PreviousInput = InputDirection;
    }

    public EHSelectableUI GetCurrentlySelectedUI()
    {
        if (CurrentSelectableIndex < 0 || CurrentSelectableIndex >= SelectableUIList.Count)
        {
            return null;
        }
        
        return SelectableUIList[CurrentSelectableIndex];
    }
}
