/*
 * Wraps a localization key so it can be built from a string and serialized by Unity, with a cached
 * hash of the key that the localization manager looks texts up by. The hash is refreshed in the
 * constructor and before each serialization. ToString asks the manager by hash and falls back to
 * the raw key when it gets null.
 */
using TMPro;
using UnityEngine;

[System.Serializable]
public class FText : ISerializationCallbackReceiver
{
    [SerializeField] private string TextId;

    [SerializeField]
    [HideInInspector]
    private int TextHashCode;

    public FText(string TextId)
    {
        this.TextId = TextId;
        if (string.IsNullOrEmpty(TextId)) return;
        
        TextHashCode = this.TextId.GetHashCode();
    }
    public void OnAfterDeserialize()
    {
    }

    public void OnBeforeSerialize()
    {
        if (string.IsNullOrEmpty(TextId)) return;

        TextHashCode = TextId.GetHashCode();
    }

    private void UpdateHashCode()
    {
        if (string.IsNullOrEmpty(TextId)) return;
        
        TextHashCode = TextId.GetHashCode();
    }

    public bool IsValid()
    {
        // A null or empty key never sets the hash, so it stays 0 and such a text reports invalid.
        return TextHashCode != 0;
    }

    public static implicit operator FText(string TextKey)
    {
        return new FText(TextKey);
    }

    public override string ToString()
    {
        return EHGameInstance.Instance.GetLocalizedManager().GetTextById(TextHashCode) ?? TextId;
    }
};
