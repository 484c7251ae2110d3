// The characters: each a prefab with its state machine, components, attack table and command list.
using System.Collections.Generic;
using UnityEngine;

namespace ProjectHolo.Assets
{
    public static class FighterPrefabs
    {
        public static EHPlayableCharacter Get(string id)
        {
            return null;
        }

        public static EHCharacterAttackTable GetAttackTable(string id)
        {
            return Cache.Get(id + "_AttackTable", () => Editor.Asset<EHCharacterAttackTable>(id + "_AttackTable"));
        }

        public static List<EHCharacterCommandData> GetCommandList(string id)
        {
            return new List<EHCharacterCommandData>();
        }
    }
}
