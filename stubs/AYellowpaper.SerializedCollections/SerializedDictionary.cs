// Stand-in for AYellowpaper.SerializedCollections: a Dictionary that Unity's serializer can keep.
using System;
using System.Collections.Generic;

namespace AYellowpaper.SerializedCollections
{
    [Serializable]
    public class SerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
