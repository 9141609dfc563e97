/*
 * Captures a snapshot of persisted progress. Get copies counters from GameController, built and
 * workshop weapons from WeaponsController and the workshop elements, and chests from
 * ChestController. It then turns the whole snapshot into a JObject with a shared serializer that
 * can write obscured values.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[Serializable]
public class GameSaveData
{
    public int Money;
    public int Diamonds;
    public int Gears;
    public int UsedGears;
    [NonSerialized]
    static JsonSerializer m_serealizer = null;
    public int RagdollKills;
    public int TotalChests;
    public uint KillRateMask;

    public List<Weapon.SaveData> BuildedWeapons = new List<Weapon.SaveData>();
    public List<Weapon.SaveData> WorkshopWeapons = new List<Weapon.SaveData>();
    public List<Chest.SaveData> ChestData = new List<Chest.SaveData>();

    /// <summary>
    /// Get leaves this empty.
    /// </summary>
    public string Hash = string.Empty;

    /// <summary>
    /// Json.NET skips this private field, and only Get fills it, so GetJsonObject returns null on
    /// any instance not built by Get.
    /// </summary>
    private JObject m_jsonObject = null;

    /// <summary>
    /// The serializer is created lazily on first use and reused afterward, with
    /// ObscuredValueConverter registered.
    /// </summary>
    public static JsonSerializer GetSerializer()
    {
        if (m_serealizer == null)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Converters.Add(new ObscuredValueConverter());

            m_serealizer = JsonSerializer.CreateDefault(settings);
        }
        return m_serealizer;
    }

    public static GameSaveData Get()
    {
        GameSaveData data = new GameSaveData();
        data.Money = MonoBehaviourSingleton<GameController>.Instance.Money;
        data.Diamonds = MonoBehaviourSingleton<GameController>.Instance.Diamonds;
        data.Gears = MonoBehaviourSingleton<GameController>.Instance.Gears;
        data.UsedGears = MonoBehaviourSingleton<GameController>.Instance.UsedGears;
        data.RagdollKills = MonoBehaviourSingleton<GameController>.Instance.RagdollKills;

        data.KillRateMask = MonoBehaviourSingleton<GameController>.Instance.KillRateMask;
        data.TotalChests = MonoBehaviourSingleton<GameController>.Instance.TotalChests;

        data.Hash = string.Empty;

        foreach (Weapon weapon in MonoBehaviourSingleton<WeaponsController>.Instance.GetBuildedWeapons())
        {
            data.BuildedWeapons.Add(weapon.GetSaveData());
        }

        // The workshop list holds the unbuilt weapon first, when there is one, then each workshop
        // element's weapon.
        if (MonoBehaviourSingleton<WeaponsController>.Instance.HaveUnbuildedWeapons())
        {
            data.WorkshopWeapons.Add(MonoBehaviourSingleton<WeaponsController>.Instance.UnbuildedWeapon().GetSaveData());
        }

        foreach (var element in WeaponWorkshopElement.AllElements)
        {
            data.WorkshopWeapons.Add(element.Weapon.GetSaveData());
        }

        foreach (Chest chest in MonoBehaviourSingleton<ChestController>.Instance.GetAllChests())
        {
            data.ChestData.Add(chest.GetSaveData());
        }

        // This runs last so the JObject includes the weapon and chest lists filled above.
        data.m_jsonObject = JObject.FromObject(data, GetSerializer());

        return data;
    }

    public JObject GetJsonObject()
    {
        return m_jsonObject;
    }

}
