/*
 * Keeps local save data, made up of a default character selection and up to 200 game replays, in a
 * JSON file under Application.persistentDataPath. Initialize sets the path, loads the file or
 * writes a fresh default one, and hooks SaveGameFile to the game-closed event. Replays are held in
 * memory and reach disk only on the next SaveGameFile call.
 */
using VeldeTra.ProjectHolo;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class EHLocalGameSaveManager : EHBaseGameManager
{
    private const string SaveGameFileName = "ProjectHoloSave.dat";
    /// <summary>
    /// Static and set in Initialize, so Initialize must run before LoadSavedGameFile or
    /// SaveGameFile.
    /// </summary>
    private static string SaveFilePath;
    
    [System.Serializable]
    private class EHLocalSaveData
    {
        public const int MAX_REPLAYS = 200;
        public FCharacterSelection CharacterSelection = new FCharacterSelection()
        {
            CharacterId = "labrys",
            CharacterColor = 0    
        };

        /// Used for replays
        public List<FGameReplay> GameReplayList = new List<FGameReplay>();
    }

    private EHLocalSaveData LocalSaveData; 
    public override void Initialize()
    {
        SaveFilePath = Path.Combine(Application.persistentDataPath, SaveGameFileName);
        base.Initialize();
        // A missing or unreadable file leaves the defaults in memory, and they are written out at
        // once.
        if (!LoadSavedGameFile())
        {
            SaveGameFile();
        }

        EHGameInstance.Instance.OnGameClosedEvent += SaveGameFile;
    }

    bool LoadSavedGameFile()
    {
        FileStream file = null;
        try
        {
            // FileMode.Open throws a FileNotFoundException, which is an IOException, when the file
            // is absent, and JsonUtility raises ArgumentException on malformed JSON. Both are
            // logged rather than rethrown.
            file = new FileStream(SaveFilePath, FileMode.Open);
            StreamReader reader = new StreamReader(file);
            LocalSaveData = JsonUtility.FromJson<EHLocalSaveData>(reader.ReadToEnd());
        }
        catch (System.ArgumentException exception)
        {
            Debug.LogError("Error deserializing save file: " + exception);
        }
        catch (IOException exception)
        {
            Debug.LogWarning("File Does Not Exist" + exception.ToString());
        }
        finally
        {
            if (file != null)
            {
                file.Close();
            }
        }

        // Create a new save file
        if (LocalSaveData == null)
        {
            LocalSaveData = new EHLocalSaveData();
            Debug.Log("Save File Was Empty, Generating New Local Save File");
            return false;
        }

        return true;
    }

    public void SaveGameFile()
    {
        // FileMode.Create replaces any existing file, and the Flush before Close pushes the
        // buffered JSON to disk.
        FileStream file = new FileStream(SaveFilePath, FileMode.Create);
        StreamWriter writer = new StreamWriter(file);
        try
        {
            writer.Write(JsonUtility.ToJson(LocalSaveData));
        }
        catch (System.ArgumentException exception)
        {
            Debug.LogError("Error serializing save file: " + exception);
        }

        writer.Flush();
        file.Close();
    }

    public bool GetCharacterSelection(ref FCharacterSelection outCharacterSelection)
    {
        // Returns false only before any save data has been loaded or created.
        if (LocalSaveData == null)
        {
            return false;
        }

        outCharacterSelection = LocalSaveData.CharacterSelection;
        return true;
    }

    public void AddReplayData(FGameReplay GameReplay)
    {

        LocalSaveData.GameReplayList.Add(GameReplay);

        // The oldest replays sit at the front, so adding the 201st replay removes index 0.
        while (LocalSaveData.GameReplayList.Count > EHLocalSaveData.MAX_REPLAYS)
        {
            LocalSaveData.GameReplayList.RemoveAt(0);
        }
    }

    public List<FGameReplay> GetAllGameReplays()
    {
        // Returns the live list, so changes made by callers reach the next save.
        return LocalSaveData.GameReplayList;
    }

    public void SaveCharacterSelection(FCharacterSelection characterSelection)
    {
    } 
}
