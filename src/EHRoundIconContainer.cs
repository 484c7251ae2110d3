/*
 * Shows the first N round icons of a set and marks the first M as won, and OnValidate applies
 * TotalRounds in the editor. With five icons, SetTotalRoundsForSet(3) shows icons 0 to 2 and hides
 * 3 and 4.
 */
using UnityEngine;

public class EHRoundIconContainer : MonoBehaviour
{
    [SerializeField] private VeldeTra.ProjectHolo.UI.EHRoundIcon[] RoundIconList;
    [SerializeField] private int TotalRounds = 1;

    private void OnValidate()
    {
        SetTotalRoundsForSet(TotalRounds);
    }

    public void SetTotalRoundsForSet(int RoundCount)
    {
        for (int i = 0; i < RoundIconList.Length; i++)
        {
            RoundIconList[i].gameObject.SetActive(i < RoundCount);
        }
    }

    public void SetRoundsWon(int RoundsWon)
    {
        for (int i = 0; i < RoundIconList.Length; i++)
        {
            RoundIconList[i].SetRoundIconWon(i < RoundsWon);
        }
    }
}
