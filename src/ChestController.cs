/*
 * Manages the chest slots. Chests are cloned from templates picked by grade, put into the first
 * free ChestPlace and can play a drop animation. Every fifth kill in a row spawns a level-1 chest.
 * Loading respawns the saved chests and restores their timers, and a reset destroys them all. On
 * pause it schedules local notifications for chests that are idle or still counting down, and on
 * resume it cancels them.
 */
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;

public class ChestController : MonoBehaviourSingleton<ChestController>, ILoadGameHandler, IResetGameHandler
{
    public List<ChestPlace> ChestPlaces = new List<ChestPlace>();
    public List<Chest> AvailableChests = new List<Chest>();

    public void OnValidate()
    {
        // Runs only in the editor outside play mode. It gathers every loaded Chest, prefab assets
        // included, as templates for CreateChest.
        if (!Application.isPlaying && Application.isEditor)
        {
            var all = Resources.FindObjectsOfTypeAll<Chest>();
            AvailableChests.Clear();
            foreach (var c in all)
            {
                AvailableChests.Add(c);
            }
        }
    }

    public void Awake()
    {
        GameController.KillsInRowCountChange += KillsInRowCountChange;
    }

    void OnDestroy()
    {
        GameController.KillsInRowCountChange -= KillsInRowCountChange;
    }

    private void KillsInRowCountChange()
    {
        // Zero is excluded because 0 % 5 is also 0. Streaks of 5, 10 and 15 each drop one chest.
        if (MonoBehaviourSingleton<GameController>.Instance.KillsInRow != 0 && MonoBehaviourSingleton<GameController>.Instance.KillsInRow % 5 == 0)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("5KillsInARow");
            MonoBehaviourSingleton<AudioController>.Instance.PlaySound("ChestDrop");
            SpawnChest(Chest.Grade.Level_1);
        }
    }

    public Chest[] GetAllChests()
    {
        return GetComponentsInChildren<Chest>();
    }

    public Chest CreateChest(Chest.Grade g, bool isOpen = false)
    {
        // Takes the first template with a matching grade, so if several templates share a grade
        // the earliest in the list wins.
        var c = AvailableChests.Find(x => x.CurrentGrade == g);

        if (c == null)
        {
            Debug.Log("Can't create chest");
            return null;
        }

        return CreateChest(c, isOpen);
    }

    public Chest CreateChest(Chest prefab, bool isOpen = false)
    {
        MonoBehaviourSingleton<GameController>.Instance.TotalChests += 1;
        var chest = GameObject.Instantiate(prefab, transform, false);
        chest.OnCreate(isOpen);
        return chest;
    }

    public Chest SpawnChest(Chest.Grade g, bool withAnimation = true, bool isOpen = false)
    {
        // Checked before anything is created, so no chest is made or counted in TotalChests when
        // every place is full.
        if (GetEmptySpace() == null)
        {
            Debug.Log("No empty spaces");
            return null;
        }

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Chest:Spawn:" + g.ToString());
        var chest = CreateChest(g, isOpen);
        PlaceChest(chest, withAnimation);
        return chest;
    }

    public void PlaceChest(Chest c, bool withAnimation = true)
    {
        if (c == null)
        {
            Debug.LogWarning("Chest is null");
            return;
        }

        // A chest already in a place stays in it. Otherwise it takes the first empty place, and a
        // chest with nowhere to go is destroyed.
        var space = ChestPlaces.Find(x => x.Chest == c);
        if (space == null)
        {
            space = GetEmptySpace();
            if (space == null)
            {
                Debug.LogWarning("No empty space for chest");
                DestroyChest(c);
                return;
            }
        }

        space.Chest = c;
        // Reset after parenting, so the chest sits at the place's origin with no rotation and unit
        // scale.
        c.transform.SetParent(space.transform, false);
        c.transform.localPosition = Vector3.zero;
        c.transform.localRotation = Quaternion.identity;
        c.transform.localScale = Vector3.one;

        if (withAnimation)
        {
            c.PlayDropAnimation();
        }
    }

    public void DestroyChest(Chest c)
    {
        RemoveChest(c);
        GameObject.Destroy(c.gameObject);
    }

    public void RemoveChest(Chest c)
    {
        var space = ChestPlaces.Find(x => x.Chest == c);
        if (space != null)
        {
            space.Chest = null;
        }
    }

    private ChestPlace GetEmptySpace()
    {
        var free = ChestPlaces.Find(x => x.Chest == null);
        return free;
    }

    public void OnLoad(GameSaveData data)
    {
        var saveData = data.ChestData;
        foreach (var cd in saveData)
        {
            Chest chest = SpawnChest(cd.Grade, false);
            // SpawnChest returns null when places run out or no template matches, so those saved
            // chests are dropped.
            if (chest == null) continue;

            chest.SetOpenTime(cd.OpenTime);
            chest.Unlocking = cd.Unlocking;
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Sends one reminder after five minutes if any placed chest has not started unlocking.
            // Then it sends one notice for each chest still counting down, timed to its remaining
            // seconds.
            if (ChestPlaces.Exists(x => x.Chest != null && !x.Chest.Unlocking))
            {
                Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("Chest opening", "It seems you forgot to start opening the chest", 5*60);
            }
            foreach (var c in ChestPlaces)
            {
                if (c.Chest != null && !c.Chest.AvailableToOpen && c.Chest.Unlocking)
                {
                    Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("Chest opened", "Chest opened!", c.Chest.OpenTimeLeftSeconds);
                }
            }
        }
        else
        {
            // Resuming cancels every pending notification, and the next pause schedules them again
            // from the current state.
            Singleton<UM_NotificationController>.Instance.CancelAllLocalNotifications();
        }
    }

    public void OnGameReset()
    {
        foreach (var chest in GetAllChests())
        {
            GameObject.Destroy(chest.gameObject);
        }
    }
}
