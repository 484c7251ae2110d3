// The game instance prefab that every scene holds a copy of, with its global assets: the text tables, the user
// settings asset and its mixer, the match config, the controller collection, the global game data and the data tables.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using VeldeTra.ProjectHolo;

namespace ProjectHolo.Assets
{
    public static class GameInstance
    {
        public static readonly string[] Languages = { "en", "cn", "cn_tr", "jp" };

        public static EHGameInstance GetPrefab()
        {
            return Cache.Get("GameInstance", BuildPrefab);
        }

        /** The music group of the settings' mixer, the output of each scene's music. */
        public static AudioMixerGroup GetMusicGroup()
        {
            return Cache.Get("MusicGroup", () => new AudioMixerGroup { name = "Music", audioMixer = new AudioMixer { name = "SoundMixer" } });
        }

        static EHGameInstance BuildPrefab()
        {
            EHGameInstance prefab;
            using (Engine.AssetScope())
            {
                GameObject go = Editor.Object("GameInstance");
                EHLocalizedManager localized = go.AddComponent<EHLocalizedManager>();
                TextAsset[] tables = new TextAsset[Languages.Length];
                for (int i = 0; i < Languages.Length; i++)
                {
                    tables[i] = Editor.TextResource(Languages[i]);
                }
                localized.Set("LocalizedTextAssets", tables);

                EHGameUserSettings settings = Editor.Asset<EHGameUserSettings>("GameUserSettings");
                settings.Set("SoundMixer", GetMusicGroup().audioMixer);

                EHDataTableManager dataTables = new EHDataTableManager();
                dataTables.Set("CharacterDataTable", DataTables.Characters());
                dataTables.Set("WorldDataTable", DataTables.Worlds());
                dataTables.Set("GameModeTable", DataTables.GameModes());
                dataTables.Set("UserSettingTable", Editor.Asset<EHGameUserSettingsTable>("UserSettingTable"));
                dataTables.Set("InputBindingTable", InputBindings.Table());
                prefab = go.AddComponent<EHGameInstance>();
                prefab.Set("GameUserSettings", settings);
                prefab.DataTableManager = dataTables;
                prefab.GameConfig = new EHMatchConfig();
                prefab.VisualFX = FighterPrefabs.GetVisualFX();
                prefab.ControllerCollection = DataTables.Controllers();
                prefab.Set("globalGameData", new FGlobalGameData
                {
                    CounterHitDamageScale = 1.2f,
                    CounterHitFrameAdd = 2,
                    CounterFreezeFrames = 4,
                    BurstDamageScaleHit = 0.5f,
                    BurstDamageScaleBlock = 0.25f,
                });
            }
            return prefab;
        }

        /** The copy a scene holds: the prefab with that scene's world settings, woken with the scene. */
        public static EHGameInstance Place(FWorldSettings worldSettings)
        {
            EHGameInstance instance = Object.Instantiate(GetPrefab());
            instance.name = "GameInstance";
            instance.Set("WorldSettings", worldSettings);
            return instance;
        }
    }
}
