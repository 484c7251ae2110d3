/*
 * Data table row describing one selectable stage: its display name, the scene to load, its preview
 * icons and whether it may be selected.
 */
using UnityEngine;

[System.Serializable]
public class EHWorldDataRow : EHTableRow
{
    /// <summary>
    /// Serialized yet hidden from the Inspector, so it is kept in the data but not edited by hand.
    /// </summary>
    [SerializeField, HideInInspector] public byte WorldId; //Make sure to not remove this

    [Tooltip("The display name that will appear in the selection screen UI")]
    public FText DisplayName;
    [Tooltip("The background game scene that will be loaded for this world Id")]
    public SceneField SceneToLoad;
    [Tooltip("The preview icon that will appear in the world selection UI")]
    public Sprite PreviewIcon;
    [Tooltip("Larger Icon Display for Stage Selector")]
    public Sprite PreviewIconLarge;
    [Tooltip("Determines if the world is allowed to be selected")]
    public bool IsSceneValid;
}
