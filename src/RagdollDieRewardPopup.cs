/*
 * Shows and grants the reward for killing a ragdoll. On death it works out money, a combo bonus,
 * diamonds and gears, and stores each through its Set method. The popup appears after 0.7 seconds.
 * ContinueButtonPress restarts the level, spawns a new ragdoll and grants exactly the stored
 * amounts. Other UI polls the static IsOpen flag to lock buttons, and it turns true at death,
 * before the popup appears. The best combo of a play is tracked through ComboCounter and cleared
 * once the reward is granted.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class RagdollDieRewardPopup : MonoBehaviour
{
    public static System.Action OnRewardPopupClose;
    public static bool IsOpen;

    public Transform MoneyContainer;
    public Transform DiamondsContainer;
    public Transform GearsContainer;
    public Transform ComboBonusContainer;
    public Text ComboCountText;
    public Text ComboMoneyText;
    int m_money;
    int m_comboMoney;
    int m_diamonds;
    int m_gears;
    
    int m_bestComboInLastPlay;
    /// <summary>
    /// Persisted, so the five starter diamonds are given only once per saved profile.
    /// </summary>
    bool GotStarterDiamonds;

    public void ContinueButtonPress()
    {
        gameObject.SetActive(false);
        // The restart comes before the reward is granted, and IsOpen is cleared only after both.
        MonoBehaviourSingleton<GameController>.Instance.RestartLevel();
        MonoBehaviourSingleton<GameController>.Instance.SpawnRagdoll();
        GiveReward();
        IsOpen = false;
        if(OnRewardPopupClose != null) OnRewardPopupClose();
    }

    void ComboIncrease()
    {
        m_bestComboInLastPlay = Mathf.Max(m_bestComboInLastPlay, MonoBehaviourSingleton<ComboCounter>.Instance.Count);
    }

    private void Awake()
    {
        Ragdoll.OnRagdollDie += OnRagdollDie;
        MonoBehaviourSingleton<ComboCounter>.Instance.ComboIncrease += ComboIncrease;
        SetComboValue(0, 0);
        SetMoneyValue(0);
        SetDiamondsValue(0);
        SetGearsValue(0);

        // Hidden until the next death; the zero values set above also hide every container.
        gameObject.SetActive(false);

        GotStarterDiamonds = ObscuredPrefs.GetBool("StarterDiamonds");
    }

    void OnDestroy()
    {
        Ragdoll.OnRagdollDie -= OnRagdollDie;
    }

    void GiveReward()
    {
        MonoBehaviourSingleton<GameController>.Instance.AddMoney(m_money + m_comboMoney);
        MonoBehaviourSingleton<GameController>.Instance.AddDiamonds(m_diamonds);
        MonoBehaviourSingleton<GameController>.Instance.AddGears(m_gears);        
        m_bestComboInLastPlay = 0;
    }

    public static Action OnRewardPopupOpen = null;

    void OnRagdollDie(Ragdoll ragdoll)
    {
        Invoke("DelayEnable", 0.7f);
        MonoBehaviourSingleton<AudioController>.Instance.PlaySound("RagdollDiePopup");

        // The int overload of Random.Range gives 5 to 9, plus one per 100 max health, e.g. a roll
        // of 7 with MaxHealth 300 gives 10.
        float money=UnityEngine.Random.Range(5,10) + ragdoll.MaxHealth/100f;

        float comboKoef = 1f + 0.15f*MonoBehaviourSingleton<GameController>.Instance.KillsInRow;
        // 15% per kill in a row, capped at double: 2 kills give 1.3, and 7 or more give 2. With
        // the example above and 2 kills, money becomes 13.
        comboKoef = comboKoef > 2 ? 2 : comboKoef;

        money *= comboKoef;

        float comboMoney = 0;
        if (m_bestComboInLastPlay > 5)
        {
            // Only for a best combo above 5, e.g. combo 10 with money 13 gives 13*0.2 + 7.5 =
            // 10.1, shown and granted as 10.
            comboMoney = money*(0.02f*m_bestComboInLastPlay) + m_bestComboInLastPlay*0.75f;
        }        
        
        SetComboValue((int)comboMoney, m_bestComboInLastPlay);
        SetMoneyValue((int)money);

        // One diamond with about a 5% chance.
        int diamonds = UnityEngine.Random.value > 0.95f? 1 : 0;
        if (!GotStarterDiamonds)
        {
            GotStarterDiamonds = true;
            ObscuredPrefs.SetBool("StarterDiamonds", true);
            diamonds += 5;
        }

        SetDiamondsValue(diamonds);        
        
        // One gear with about a 1% chance.
        int gears = UnityEngine.Random.value >= 0.99f ? 1 : 0;
        SetGearsValue(gears);

        IsOpen = true;        
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("RagdollDie", ragdoll.MaxHealth);
        if(OnRewardPopupOpen != null) OnRewardPopupOpen();
    }

    void DelayEnable()
    {
        gameObject.SetActive(true);   
    }

    void SetComboValue(int comboMoney, int comboCount)
    {
        m_comboMoney = comboMoney;
        // A zero amount hides its container, so only nonzero rewards are listed.
        if (comboMoney != 0)
        {
            ComboBonusContainer.gameObject.SetActive(true);
            ComboCountText.text = String.Format("COMBO x{0:D}", comboCount);
            ComboMoneyText.text = String.Format("{0:D}", comboMoney);
        }
        else
        {
            ComboBonusContainer.gameObject.SetActive(false);
        }
    }

    void SetMoneyValue(int amount)
    {
        m_money = amount;
        if (amount != 0)
        {
            MoneyContainer.gameObject.SetActive(true);
            MoneyContainer.GetComponentInChildren<Text>(true).text = String.Format("{0:D}", amount);
        }
        else
        {
            MoneyContainer.gameObject.SetActive(false);
        }
    }

    void SetDiamondsValue(int amount)
    {
        m_diamonds = amount;
        if (amount != 0)
        {
            DiamondsContainer.gameObject.SetActive(true);
            DiamondsContainer.GetComponentInChildren<Text>(true).text = String.Format("{0:D}", amount);
        }
        else
        {
            DiamondsContainer.gameObject.SetActive(false);
        }
    }

    void SetGearsValue(int amount)
    {
        m_gears = amount;
        if (amount != 0)
        {
            GearsContainer.gameObject.SetActive(true);
            GearsContainer.GetComponentInChildren<Text>(true).text = String.Format("{0:D}", amount);
        }
        else
        {
            GearsContainer.gameObject.SetActive(false);
        }
    }
    
}
