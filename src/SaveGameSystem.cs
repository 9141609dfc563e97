/*
 * SaveGame lets listeners update the game state, then builds the save JSON. It stamps the JSON
 * with a SHA-256 hash over its text, a fixed salt and the device identifier, rotates the older
 * files and writes the newest. LoadGame takes the newest save that loads and passes it to every
 * ILoadGameHandler in the active scene. Because the device identifier is part of the hash, a file
 * passes the check only on the device that wrote it.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Saves go to five rotating files, newest in slot 1; loading falls back to older slots when a
/// newer one is missing, can't be read or fails the hash check.
/// </summary>
public class SaveGameSystem
{

    /// <summary>
    /// Invoked before the snapshot is taken, so handlers can push their state into the data first.
    /// </summary>
    public static Action OnSaveGame;

    const string SAVE_DATA_FILE_PREFIX = "save_data";
    const int SavesCount = 5;

    static public void SaveGame()
    {
        if (OnSaveGame != null)
        {
            OnSaveGame();
        }
        var userData = GameSaveData.Get();
        var json = userData.GetJsonObject();
        // The hash is computed with the Hash field blanked, which is how CheckHash recomputes it.
        json["Hash"] = CalculateHash(json);

        try
        {
            // Rotation runs before the write, so a failed write leaves slot 1 empty and loading
            // falls back to slot 2.
            OffsetSavesByOne();
            // Indented JSON is written only in the editor; the format does not affect the hash,
            // which is taken over re-serialized text.
            File.WriteAllText(GetFilePath(1), json.ToString(Application.isEditor ? Formatting.Indented : Formatting.None));
            Debug.Log(GetFilePath(1));
        }
        catch (Exception e)
        {
            Debug.LogError("Save game error: " + e.ToString());
        }
    }

    static public GameSaveData LoadSaveDataFromFile(int fileNumber = 1)
    {
        GameSaveData saveData = null;
        // Ends the fallback chain: past the last slot there is nothing to load.
        if (fileNumber > SavesCount)
        {
            return null;
        }

        var filePath = GetFilePath(fileNumber);

        if (File.Exists(filePath))
        {
            try
            {
                var data = File.ReadAllText(filePath);
                var json = JObject.Parse(data);
                if (CheckHash(json))
                {
                    saveData = json.Root.ToObject<GameSaveData>(GameSaveData.GetSerializer());
                }
                else
                {
                    Debug.LogWarning("Wrong save file (" + fileNumber + ") hash!");
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SaveLoad:WrongSaveFileHash");
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Can't load save file (" + fileNumber + ")   " + ex.ToString());
                // A parse or read failure moves on to older slots, as a hash mismatch does.
                saveData = null;
            }
        }
        // A missing, unreadable or altered file moves on to the next older slot.
        return saveData ?? LoadSaveDataFromFile(fileNumber + 1);
    }

    static public void LoadGame()
    {
        var userData = LoadSaveDataFromFile();
        if (userData != null)
        {
            Scene scene = SceneManager.GetActiveScene();
            var rootObjects = scene.GetRootGameObjects();
            foreach (var ro in rootObjects)
            {
                // Passing true includes handlers on inactive objects.
                var saveHandlers = ro.GetComponentsInChildren<ILoadGameHandler>(true);
                foreach (var handler in saveHandlers)
                {
                    if (handler == null) continue;
                    handler.OnLoad(userData);
                }
            }
        }
        
    }

    static public bool CheckHash(JObject j)
    {
        string hash = CalculateHash(j);
        string saveHash = j["Hash"].Value<string>();
        return hash == saveHash;
    }

    static string GetFilePath(int n)
    {
        return Application.persistentDataPath + "/" + SAVE_DATA_FILE_PREFIX + "_" + n + ".sd";
    }

    static void OffsetSavesByOne()
    {
        // Slots are walked from the oldest down: slot 5 is deleted, then 4 moves to 5, down to 1
        // moving to 2. Each move therefore goes into a slot already emptied.
        for (var i = SavesCount; i >= 1; i -= 1)
        {
            var p = GetFilePath(i);
            if (File.Exists(p))
            {
                if (i == SavesCount)
                { 
                    File.Delete(p);
                } else {
                    File.Move(p, GetFilePath(i + 1));
                }
            }
        }
    }

    static string CalculateHash(JObject j)
    {
        var saveHash = j["Hash"].Value<string>();
        // Blanking the field keeps the hash from covering itself; the old value is put back
        // afterwards, so the caller's object ends unchanged.
        j["Hash"] = string.Empty;
        SHA256Managed crypt = new SHA256Managed();
        // The input is the object's JSON text followed by the salt and the device identifier; the
        // digest is returned as Base64.
        string hash = System.Convert.ToBase64String(crypt.ComputeHash(Encoding.UTF8.GetBytes(j + "SAVE_HASH_SALT_PLACEHOLDER" + SystemInfo.deviceUniqueIdentifier)));
        j["Hash"] = saveHash;
        return hash;
    }
}
