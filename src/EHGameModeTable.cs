/*
 * Table whose rows each pair a game mode id with the scene to load for that mode.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameModeTable", menuName = "ScriptableObjects/GameModeTable", order = 1)]
public class EHGameModeTable : EHDataTable<EHGameModeDataRow>
{
}

[System.Serializable]
public class EHGameModeDataRow : EHTableRow
{
    public SceneField GameSceneToLoad;
}
