/*
 * AI property kinds, ordered differently from the global EPropertyType.
 */
using UnityEngine;

namespace VeldeTra.ProjectHolo.AI
{
    public enum EPropertyType
    {
        Bool,
        Int,
        Float,
        Trigger
    }
}
