/*
 * Holds inspector-assigned references to five data tables: character, world, game mode, user
 * settings and input binding. It serves lookups on those tables by string row id. Initialize
 * prepares only the character and world tables, and logs a warning instead of failing when either
 * is unassigned. Lookups keyed by an enum first turn the enum into a string row id, then call that
 * table's FindRow. None of the getters or lookups check for a null table, so a table must be
 * assigned before anything asks it for rows.
 */
using UnityEngine;

namespace VeldeTra.ProjectHolo
{
    [System.Serializable]
    public class EHDataTableManager : EHBaseGameManager
    {
        [SerializeField]
        private EHCharacterTable CharacterDataTable;

        [SerializeField]
        private EHWorldTable WorldDataTable;

        [SerializeField]
        private EHGameModeTable GameModeTable;

        [SerializeField]
        private EHGameUserSettingsTable UserSettingTable;

        [SerializeField]
        private EHInputBindingTable InputBindingTable;

        /// <summary>
        /// Only the character and world tables get InitializeTable here; the game mode, user
        /// setting and input binding tables are handed out exactly as assigned.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (CharacterDataTable != null)
            {
                CharacterDataTable.InitializeTable();
            }
            else
            {
                Debug.LogWarning("Character Data Table is Null");
            }

            if (WorldDataTable != null)
            {
                WorldDataTable.InitializeTable();
            }
            else
            {
                Debug.LogWarning("World Data Table is NULL");
            }
        }

        public EHCharacterTable GetCharacterDataTable()
        {
            return CharacterDataTable;
        }

        public EHCharacterData GetCharacterDataById(string CharacterId)
        {
            return CharacterDataTable.FindRow(CharacterId);
        }

        /// <summary>
        /// Two steps: the static EHCharacterTable.GetCharacterIdByCharacterType maps the enum to a
        /// row id, then the same FindRow path as GetCharacterDataById runs.
        /// </summary>
        public EHCharacterData GetCharacterDataByCharacterType(ECharacterType CharacterType)
        {
            return GetCharacterDataById(EHCharacterTable.GetCharacterIdByCharacterType(CharacterType));
        }

        public EHWorldTable GetWorldDataTable()
        {
            return WorldDataTable;
        }

        public EHWorldDataRow GetWorldDataById(string WorldId)
        {
            return WorldDataTable.FindRow(WorldId);
        }


        public EHGameModeTable GetGameModeDataTable()
        {
            return GameModeTable;
        }

        /// <summary>
        /// For example, EGameModeType.Training becomes the row id "training", which is then looked
        /// up in GameModeTable.
        /// </summary>
        public EHGameModeDataRow GetGameModeSceneFromId(EGameModeType GameModeType)
        {
            return GameModeTable.FindRow(GetRowIdFromGameModeType(GameModeType));
        }

        #region SettingsMenu

        public EHGameUserSettingsTable GetGameUserSettingsTable()
        {
            return UserSettingTable;
        }

        public EHGameUserSettingRow GetUserSettingByRow(string UserSettingId)
        {
            return UserSettingTable.FindRow(UserSettingId);
        }

        public EHInputBindingTable GetInputBindingTable()
        {
            return InputBindingTable;
        }

        /// <summary>
        /// The returned ids must match the row keys in the game mode table exactly, lowercase
        /// included; any enum value outside these three cases yields null.
        /// </summary>
        private string GetRowIdFromGameModeType(EGameModeType GameModeType)
        {
            switch (GameModeType)
            {
                case EGameModeType.Local:
                    return "local";
                case EGameModeType.Training:
                    return "training";
                case EGameModeType.Networked:
                    return "networked";
            }

            return null;
        }
        #endregion
    }
}
