/*
 * Maps an input binding path to the sprites and display text that show that control, with an
 * optional PlayStation image.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[CreateAssetMenu(fileName = "ButtonKeybindTable", menuName = "ScriptableObjects/ButtonKeybindTable", order = 1)]
public class EHInputBindingTable : EHDataTable<EHInputBindingRow>
{
    public EHInputBindingRow GetInputByPath(string InputPath)
    {
        foreach(EHInputBindingRow InputBindingRow in Rows)
        {
           // Uses an exact, case-sensitive comparison. The first matching row wins, and null means
           // nothing matched.
           if(InputPath == InputBindingRow.InputPath)
           {
            return InputBindingRow;
           } 
        }

        return null;
    }
}

[System.Serializable]
public class EHInputBindingRow : EHTableRow
{
    public string InputPath;
    public Sprite DefaultImage;
    public Sprite PlayStationImage;
    public FText keyDisplayId;

    public Sprite GetSpriteByType(EControllerType ControllerType)
    {
        // Falls back to the default image when the PlayStation image is unset.
        if(ControllerType == EControllerType.PlayStation
        && PlayStationImage != null)
        {
            return PlayStationImage;
        }

        return DefaultImage;
    }
}
