/*
 * Links attack animation clips to hit data and, given a clip and a normalized playback time,
 * returns the hit data that applies at that time. InitializeTable must run before any lookup,
 * because it fills the private dictionary keyed by the Animator hash of each clip name. Both
 * lookup methods hash the same clip name, so their keys match. In the editor, OnValidate keeps
 * each row's Id equal to its clip name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AttackDataTable", menuName = "ScriptableObjects/AttackTables", order =1)]
public class EHCharacterAttackTable : EHDataTable<EHHitDataRow>
{
    public EHHitFX HitConfirmFX;
#region editor
private void OnValidate()
{
    foreach(EHHitDataRow TableRow in Rows)
    {
        if(TableRow.AttackClip != null)
        {
            TableRow.Id = TableRow.AttackClip.name;

            for(int i = 0; i <TableRow.HitDataList.Length; i++)
            {
                FHitData HitData =TableRow.HitDataList[i].HitData;
                // Each edit copies hit stun into tech stun, overwriting any tech stun value set in
                // the inspector. The entry is read, changed and then assigned back to its array
                // slot.
                HitData.TechStunFrames = HitData.HitStunFrames;
                TableRow.HitDataList[i].HitData = HitData;
            }
        }
    }
}
#endregion editor

    public override void InitializeTable()
    {
        base.InitializeTable();
        foreach(EHHitDataRow TableRow in Rows)
        {
            if(TableRow.AttackClip == null)
            {
                // Rows with no clip are logged and left out of the lookup dictionary.
                Debug.LogError(string.Format("Null Clip for Row: {0}", TableRow.Id));
                continue;
            }
            // Add throws on a key that is already present. Clip names must therefore be unique
            // within the table, and the table must be initialized only once while it is loaded.
            AttackTableDictionary.Add(Animator.StringToHash(TableRow.AttackClip.name), TableRow);
        }
    }
    public bool GetHitDataFromAnimation(AnimationClip animClip, float NormalizedTime, out FHitData HitData)
    {
        return GetHitDataFromAnimationId(Animator.StringToHash(animClip.name), NormalizedTime, out HitData);
    }

    public bool GetHitDataFromAnimationId(int AnimationId, float NormalizedTime, out FHitData HitData)
    {
        if (AttackTableDictionary.ContainsKey(AnimationId))
        {
            var hitRow = AttackTableDictionary[AnimationId];

            // The scan runs backwards, so HitDataList must be in ascending NormalizeTimeForHit
            // order. With thresholds 0, 0.4 and 0.7 and a time of 0.5, the scan skips 0.7 and
            // returns the 0.4 entry.
            for(int i = hitRow.HitDataList.Length-1; i >= 0 ; i--)
            {
                if(NormalizedTime >= hitRow.HitDataList[i].NormalizeTimeForHit)
                {
                    HitData = hitRow.HitDataList[i].HitData;
                    return true;
                }
            }
        }

        // Reached for an unknown clip or for a time before the first threshold; the caller gets a
        // default value and false.
        HitData = new FHitData();
        return false;
    }

    private Dictionary<int, EHHitDataRow> AttackTableDictionary = new Dictionary<int, EHHitDataRow>();
}

[System.Serializable]
public class EHHitDataRow : EHTableRow
{
    [Tooltip("The animation clip that is associated with this attack data")]
    public AnimationClip AttackClip;

    [Tooltip("")]
    public FHitDataTime[] HitDataList;
}
