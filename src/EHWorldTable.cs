/*
 * Table of stages; each row has a one-byte WorldId derived from its Id string. Rows are looked up
 * by that byte or picked at random from those marked scene-valid.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "WorldTable", menuName = "ScriptableObjects/WorldTable", order = 1)]
public class EHWorldTable : EHDataTable<EHWorldDataRow>
{

    private void OnValidate()
    {
        // WorldIds are recomputed only while editing, not during play.
        if(Application.isPlaying)
        {
            return;
        }
        foreach(EHWorldDataRow TableRow in Rows)
        {
            if(TableRow.Id != null)
            {
                TableRow.WorldId = EHWorldTable.WorldNameToId(TableRow.Id);
            }
        }
    }

    public EHWorldDataRow GetWorldDataById(byte WorldId)
    {
        foreach(EHWorldDataRow TableRow in Rows)
        {
            if(TableRow == null)
            {
                continue;
            }

            // WorldIds are 8-bit hashes, so two names can share one; the earlier row then wins.
            if(TableRow.WorldId == WorldId)
            {
                return TableRow;
            }
        }

        return null;
    }

    public static byte WorldNameToId(string WorldName)
    {
        // The remainder can range from -255 to 255, and the byte cast keeps its low eight bits, so
        // -1 becomes 255.
        return (byte)(WorldName.GetHashCode() % 256);
    }

    public EHWorldDataRow GetRandomValidStage()
    {
        List<EHWorldDataRow> PossibleStages= new List<EHWorldDataRow>();

        foreach(EHWorldDataRow WorldDataRow in Rows)
        {
            if(WorldDataRow.IsSceneValid)
            {
                PossibleStages.Add(WorldDataRow);
            }
        }

        // The integer Random.Range excludes its upper bound, so every valid stage can be picked.
        // At least one row must be valid.
        return PossibleStages[UnityEngine.Random.Range(0,PossibleStages.Count)];
    }
}
