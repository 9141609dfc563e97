/*
 * On Awake, sets the ObscuredPrefs encryption key from the inspector field and hides its object.
 * When a cheat is reported, it flags the player, shows the object, adds one to a stored cheater
 * counter and sends a GameAnalytics design event.
 */
using UnityEngine;
using GameAnalyticsSDK;
using CodeStage.AntiCheat.ObscuredTypes;

public class DoNotUseCheats : MonoBehaviour
{
    public string k = "YOUR_CRYPTO_KEY";
    public static bool IsCheater = false;
    public void Awake()
    {
        ObscuredPrefs.CryptoKey = k;
        gameObject.SetActive(false);
    }

    private void OnValidate()
    {
        if (Application.isPlaying)
        {
            ObscuredPrefs.CryptoKey = k;
        }
    }

    public void CheatDetected()
    {
        IsCheater = true;
        gameObject.SetActive(true);

        ObscuredPrefs.SetInt("cheater", ObscuredPrefs.GetInt("cheater", 0) + 1);
        Debug.Log("Cheater " + ObscuredPrefs.GetInt("cheater", 0));
        GameAnalytics.NewDesignEvent("Cheat detected");
    }
}
