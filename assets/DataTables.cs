// The data tables that EHDataTableManager builds: characters, worlds (stages), game modes, user settings and the
// input glyphs; and the controller collection.
using System.Collections.Generic;
using UnityEngine;

namespace ProjectHolo.Assets
{
    public static class DataTables
    {
        public static readonly string[] CharacterIds = { "kiara", "ina", "gura" };

        public const string LocalGameScene = "BaseGame";
        public const string TrainingGameScene = "BaseGameTraining";
        public const string NetworkedGameScene = "BaseGameNetworked";

        public static EHCharacterTable Characters()
        {
            EHCharacterTable table = Editor.Asset<EHCharacterTable>("CharacterTable");
            List<EHCharacterData> rows = new List<EHCharacterData>();
            foreach (string id in CharacterIds)
            {
                string title = char.ToUpper(id[0]) + id.Substring(1);
                rows.Add(new EHCharacterData
                {
                    Id = id,
                    CharacterName = new FText("Char_" + title),
                    CharacterStats = new EHCharacterStats(),
                    CharacterToLoad = FighterPrefabs.Get(id),
                    CharacterAttackTable = FighterPrefabs.GetAttackTable(id),
                    CharacterIcon = Editor.Sprite(title + "_Icon"),
                    CharacterSelectImage = Editor.Sprite(title + "_Select"),
                    MatchIntroPortrait = Editor.Sprite(title + "_Portrait"),
                    ColorPalettes = new List<Texture2D> { Palette(title + "_Colour1"), Palette(title + "_Colour2"), Palette(title + "_Colour3") },
                    CharacterCommandList = FighterPrefabs.GetCommandList(id),
                });
            }
            table.Set("Rows", rows.ToArray());
            return table;
        }

        static Texture2D Palette(string name)
        {
            return new Texture2D(8, 1) { name = name };
        }

        public static EHWorldTable Worlds()
        {
            EHWorldTable table = Editor.Asset<EHWorldTable>("WorldTable");
            List<EHWorldDataRow> rows = new List<EHWorldDataRow>();
            // The stages the code names; the online lobby draws its stage from them too.
            foreach (string id in EHNetworkContants.StageTypes)
            {
                string title = char.ToUpper(id[0]) + id.Substring(1);
                rows.Add(new EHWorldDataRow
                {
                    Id = id,
                    WorldId = EHWorldTable.WorldNameToId(id),
                    DisplayName = new FText("Stg_" + title),
                    SceneToLoad = Editor.Scene(StageScene(id)),
                    PreviewIcon = Editor.Sprite(title + "_Preview"),
                    PreviewIconLarge = Editor.Sprite(title + "_PreviewLarge"),
                    IsSceneValid = true,
                });
            }
            rows.Add(new EHWorldDataRow
            {
                Id = "random",
                WorldId = EHWorldTable.WorldNameToId("random"),
                DisplayName = new FText("Stg_Random"),
                PreviewIcon = Editor.Sprite("Random_Preview"),
                PreviewIconLarge = Editor.Sprite("Random_PreviewLarge"),
            });
            table.Set("Rows", rows.ToArray());
            return table;
        }

        public static string StageScene(string stageId)
        {
            return "Stage_" + char.ToUpper(stageId[0]) + stageId.Substring(1);
        }

        public static EHGameModeTable GameModes()
        {
            EHGameModeTable table = Editor.Asset<EHGameModeTable>("GameModeTable");
            table.Set("Rows", new[]
            {
                new EHGameModeDataRow { Id = "local", GameSceneToLoad = Editor.Scene(LocalGameScene) },
                new EHGameModeDataRow { Id = "training", GameSceneToLoad = Editor.Scene(TrainingGameScene) },
                new EHGameModeDataRow { Id = "networked", GameSceneToLoad = Editor.Scene(NetworkedGameScene) },
            });
            return table;
        }

        public static EHControllerCollection Controllers()
        {
            EHControllerCollection collection = Editor.Asset<EHControllerCollection>("ControllerCollection");
            using (Engine.AssetScope())
            {
                collection.PlayerController = Editor.Object("PlayerController").AddComponent<EHPlayerController>();
                collection.OldAIController = Editor.Object("AIController").AddComponent<EHAIController>();
                collection.DefaultController = Editor.Object("DefaultController").AddComponent<EHBaseController>();
            }
            return collection;
        }
    }
}
