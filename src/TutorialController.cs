/*
 * Runs the tutorial, which consists of placing a starter chest. Three seconds after Start it
 * places the chest if the tutorial is not completed, and otherwise deactivates itself. The
 * completion flag is stored in ObscuredPrefs and read back on load. A reset clears the flag and
 * reruns the tutorial after 0.5 s.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialController : MonoBehaviour, ILoadGameHandler, IResetGameHandler
{
    public Chest StarterKitChest;

    public static bool IsCompleted = false;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(3.0f);
        if (IsCompleted == false)
        {
            StartTutorial();
        } else {
            gameObject.SetActive(false);
        }
    }

    public void OnGameReset()
    {
        IsCompleted = false;
        Invoke("StartTutorial", 0.5f);
    }

    public void OnLoad(GameSaveData data)
    {
        // The flag comes from ObscuredPrefs rather than the save data passed in.
        IsCompleted = ObscuredPrefs.GetBool("TutorialCompleted", false);
    }

    void StartTutorial()
    {
        var chest = MonoBehaviourSingleton<ChestController>.Instance.CreateChest(StarterKitChest, true);
        MonoBehaviourSingleton<ChestController>.Instance.PlaceChest(chest, true);
        // Completion is recorded as soon as the chest is placed, both in memory and in prefs.
        IsCompleted = true;

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:Completed");
        ObscuredPrefs.SetBool("TutorialCompleted", true);
    }
}
