/*
 * Table of user setting definitions; each row gives a name, a description, a setting type, a
 * default integer and the allowed integer range.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameUserSettingTable", menuName = "ScriptableObjects/DataTables/GameUserSettings", order = 1)]
public class EHGameUserSettingsTable : EHDataTable<EHGameUserSettingRow>
{
}

[System.Serializable]
public class EHGameUserSettingRow : EHTableRow
{
    public string SettingName;
    public string SettingDescription;
    public ESettingType SettingType;
    public int DefaultInt;

    public int MinIntValue;
    public int MaxIntValue;
}
