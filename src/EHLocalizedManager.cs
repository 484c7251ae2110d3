/*
 * Loads one language's key/value text from a JSON text asset chosen by the ELocalizedLanguage
 * value, and answers lookups by each key's string hash code. LoadLanguage rebuilds the whole table
 * and then raises OnLanguageUpdated.
 */
using System.Collections.Generic;
using UnityEngine;
using VeldeTra.ProjectHolo.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

[System.Serializable]
public class LocalizedContainer
{
    public List<LocalizedValue> KeyValueList;
}

[System.Serializable]
public class LocalizedValue
{
    public string Key;
    public string Value;
}

public class EHLocalizedManager : MonoBehaviour
{
    [SerializeField] private TextAsset[] LocalizedTextAssets;
    private Dictionary<int, string> LanguageLookupTable;
    [SerializeField] private ELocalizedLanguage CurrentLanguage;

    public UnityAction OnLanguageUpdated;
    
    public void LoadLanguage(ELocalizedLanguage Language)
    {

        CurrentLanguage = Language;
        // The enum value doubles as the index into LocalizedTextAssets. An out-of-range value
        // leaves the previous table in place, even though CurrentLanguage has already been
        // changed.
        int LanguageIndex = (int)CurrentLanguage;
        if (LanguageIndex < 0 || LanguageIndex >= LocalizedTextAssets.Length)
        {
            Debug.LogWarning("Invalid Localized Index " + LanguageIndex);
            return;
        }
        
        LocalizedContainer Container = JsonUtility.FromJson<LocalizedContainer>(LocalizedTextAssets[LanguageIndex].text);
        LanguageLookupTable = new Dictionary<int, string>();
        foreach (var Item in Container.KeyValueList)
        {
            // Keys with equal hash codes count as duplicates, and the first one is kept.
            int Hash = Item.Key.GetHashCode();
            if (LanguageLookupTable.ContainsKey(Hash))
            {
                Debug.LogError("Duplicate Key Found: " + Item.Key);
                continue;
            }
            LanguageLookupTable.Add(Hash, Item.Value);
        }

        OnLanguageUpdated?.Invoke();
    }

    /// <summary>
    /// TextId must be the hash code of the key string; an unknown id returns null.
    /// </summary>
    public string GetTextById(int TextId)
    {
        if (LanguageLookupTable.ContainsKey(TextId))
        {
            return LanguageLookupTable[TextId];
        }

        return null; 
    }
}
