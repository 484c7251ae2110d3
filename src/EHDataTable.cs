/*
 * Base class for asset tables: rows are edited in the inspector, found by id with a linear
 * first-match scan, and an overridable hook handles initialization.
 */
using UnityEngine;

public class EHDataTable<T> : ScriptableObject where T :EHTableRow
{
    [SerializeField] protected T[] Rows = new T[0];
    
    public virtual void InitializeTable()
    {
    }
    public T FindRow(string Id)
    {
        foreach (var Row in Rows)
        {
            if (Row.Id == Id)
            {
                return Row;
            }
        }

        // Returns null when no row's Id equals the argument.
        return null;
    }
}

[System.Serializable]
public class EHTableRow
{
    public string Id;
}
