/*
 * Holds per-character data rows and maps a character type to the string id used to find its row.
 * InitializeTable also initializes each character's attack table, so that the clip lookups inside
 * it are built. GetAttackTableFromCharacterId then finds a row by id and returns that row's attack
 * table.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "CharacterTable", menuName = "ScriptableObjects/CharacterTable", order =1)]
public class EHCharacterTable : EHDataTable<EHCharacterData>
{
    public override void InitializeTable()
    {
        base.InitializeTable();
        foreach(EHCharacterData TableRow in Rows)
        {
            // Every row needs an attack table. If two rows share one table asset, that table is
            // initialized twice, and its dictionary Add would hit duplicate keys.
            TableRow.CharacterAttackTable.InitializeTable();
        }
    }

    public EHCharacterAttackTable GetAttackTableFromCharacterId(string CharacterId)
    {
        EHCharacterData RowData = FindRow(CharacterId);
        if(RowData != null)
        {
            return RowData.CharacterAttackTable;
        }

        // An id with no matching row returns null.
        return null;
    }

    public static string GetCharacterIdByCharacterType(ECharacterType CharacterType)
    {
        switch(CharacterType)
        {
            case ECharacterType.Gura:
            return "gura";
            case ECharacterType.Ina:
            return "ina";
            case ECharacterType.Kiara:
            return "kiara";
            // Enum values without a case log a warning and return null, so each new character type
            // needs a case here to reach its row.
            default:
            Debug.LogWarning("CharacterType Not Setup " + CharacterType.ToString());
            return null;
        }
    }
}

[System.Serializable]
public class EHCharacterData : EHTableRow
{
    public FText CharacterName;
    public EHCharacterStats CharacterStats;
    public bool IsLocked;
    public EHPlayableCharacter CharacterToLoad;
    public EHCharacterAttackTable CharacterAttackTable;
    public Sprite CharacterIcon;
    public Sprite CharacterSelectImage;
    public Sprite MatchIntroPortrait;
    public EHAudioSoundFX CharacterSelectAudio;
    public List<Texture2D> ColorPalettes;
    public List<EHCharacterCommandData> CharacterCommandList;
}

[System.Serializable]
public class EHCharacterCommandData
{
    public string CommandName;
    public Sprite CommandIcons;
    public Sprite CommandImage;
}

[System.Serializable]
public class EHColorPaletteData
{
    public EHAudioSoundFX OverrideCharacterSelect;
    public Texture2D ColorPalette;
}

[System.Serializable]
public class EHCharacterStats
{
    public int MaxHealth = 10000;
}
