/*
 * Stage select button whose image comes from the world data row for its serialized stageId. It is
 * dimmed when deselected and shown in full colour when selected, and an animator Selected flag
 * mirrors that state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EHStageSelectButton : EHButton
{
    // Anim Variables
    static readonly int Anim_Selected = Animator.StringToHash("Selected");

    // Components
    Animator Anim;

    // Serialize Fields
    [SerializeField]
    private string stageId;
    public string StageId
    {
        get
        {
            return stageId;
        }
    }

    private void Awake()
    {
        Anim = GetComponent<Animator>();
    }

    protected override void Start()
    {
        base.Start();

        UpdateButtonFromStageId();
        // Syncs the animator with the selection state the base class already holds at Start.
        Anim.SetBool(Anim_Selected, IsSelected);
    }

    public void UpdateButtonFromStageId()
    {
        EHWorldDataRow CachedData = EHGameInstance.Instance.DataTableManager.GetWorldDataById(stageId);

        if (CachedData == null)
        {
            // A missing row leaves the prefab's sprite in place.
            Debug.LogWarning("No World Data Was Found for StageId");
            return;
        }

        UI_ButtonImage.sprite = CachedData.PreviewIcon;
    }

    public override void OnSelected()
    {
        base.OnSelected();
        UI_ButtonImage.color = Color.white;
        // The ?. skips the animator while Anim is still unset.
        Anim?.SetBool(Anim_Selected, true);
    }

    public override void OnDeselected()
    {
        base.OnDeselected();
        // A mid-grey tint dims the stage preview.
        UI_ButtonImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        Anim?.SetBool(Anim_Selected, false);
    }
}
