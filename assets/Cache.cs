// Each prefab and asset is built once per run, as Unity loads it once; a new run (GameScenes.Register) builds them anew,
// so that what a run changes in an asset does not leak into the next one in the same process.
using System;
using System.Collections.Generic;

namespace ProjectHolo.Assets
{
    public static class Cache
    {
        static readonly Dictionary<string, object> Built = new Dictionary<string, object>();

        public static T Get<T>(string key, Func<T> build)
        {
            if (!Built.TryGetValue(key, out object value))
            {
                value = build();
                Built[key] = value;
            }
            return (T)value;
        }

        internal static void Clear()
        {
            Built.Clear();
        }
    }
}
