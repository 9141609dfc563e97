/*
 * Holds the central game state. It owns the pause counter, the started and edit-mode flags, the
 * currencies and the kill statistics, and raises static events when any of them change. Start
 * reads diamonds from ObscuredPrefs, loads the save and calls StopGame, which kills any ragdoll
 * and pauses. When the last Unpause brings the counter to zero with no game running,
 * OnPauseStateChanged calls StartGame, which spawns a ragdoll whose health scales with progress
 * and recent kill rate. Ragdoll deaths come back through OnRagdollDie to update the kill counters.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

public class GameController : MonoBehaviourSingleton<GameController>, ILoadGameHandler
{
    public const float DiamondsToMoneyExchangeRate = 1500;

    public static System.Action<int> OnMoneyChange;
    public static System.Action<int> OnMoneyIncome;
    public static System.Action<int> OnDiamondsCountChange;
    public static System.Action<int> OnDiamondsIncome;
    /// <summary>
    /// The Gears setter passes (0, change) and the UsedGears setter passes (change, 0), so only one
    /// argument is nonzero per call.
    /// </summary>
    public static System.Action<int /*Old Gears*/,
                                int /*New Gears*/> OnGearsCountChange;

    public static System.Action PauseStateChanged;

    public static System.Action OnRestartLevel;
    public static System.Action OnGameStopped;
    public static System.Action OnGameStartedStateChanged;
    public static System.Action EditModeStateChanged;

    public static System.Action KillsInRowCountChange;

    #region Fields
    /// <summary>
    /// This is a nesting counter rather than a flag. Each Pause adds one, each Unpause removes one,
    /// and Paused is true while the count is above zero, so every pause needs a matching unpause.
    /// </summary>
    private static int m_paused = 0;
    private static bool m_gameStarted = false;
    private static bool m_editMode = false;

    private ObscuredInt m_diamonds;
    private ObscuredInt m_gears;
    private ObscuredInt m_money;
    private ObscuredInt m_usedGears;

    private ObscuredInt m_killsInRow = 0;

    public ObscuredInt RagdollKills;
    public Ragdoll RagdollPrefab;
    public Transform RagdollSpawnPosition;
    public ObscuredInt TotalChests;

    [System.NonSerialized]
    public uint KillRateMask = 0xAAAAAAAA;
    /// <summary>
    /// Only this many low bits count toward the rate, and the range keeps the count within the 32
    /// bits of the mask.
    /// </summary>
    [Range(2, 32)]
    public int KillRateSamples = 20;

    #endregion
    #region Properties

    public Ragdoll CurrentRagdoll { get; private set; }

    public static bool Paused
    {
        get
        {
            return m_paused > 0;
        }
    }

    public static bool IsGameStarted
    {
        get
        {
            return m_gameStarted;
        }
        private set
        {
            // The event fires only on a real change, so setting the same value twice notifies
            // once.
            bool changed = m_gameStarted != value;

            m_gameStarted = value;

            if (changed && OnGameStartedStateChanged != null)
            {
                OnGameStartedStateChanged();
            }
        }
    }

    public static bool IsEditMode
    {
        get
        {
            return m_editMode;
        }
        private set
        {
            bool changed = m_editMode != value;

            m_editMode = value;

            if (changed && EditModeStateChanged != null)
            {
                EditModeStateChanged();
            }
        }
    }

    public int Money
    {
        get
        {
            return m_money;
        }
        set
        {
            if (m_money != value)
            {
                // Listeners receive the signed difference, not the new total; for example, 500 to
                // 300 reports -200.
                int income = value - m_money;
                m_money = value;

                if (OnMoneyChange != null)
                {
                    OnMoneyChange(income);
                }
            }
        }
    }

    public int Gears
    {
        get
        {
            return m_gears;
        }

        set
        {
            if (m_gears != value)
            {
                int income = value - m_gears;
                m_gears = value;
                if (OnGearsCountChange != null)
                {
                    OnGearsCountChange(0, income);
                }
            }
        }
    }

    public int UsedGears
    {
        get
        {
            return m_usedGears;
        }

        set
        {
            if (m_usedGears != value)
            {
                // The difference is computed before clamping, so 2 set to -1 reports -3 while 0 is
                // stored.
                int income = value - m_usedGears;
                m_usedGears = value;
                if (m_usedGears < 0)
                {
                    m_usedGears = 0;
                }
                if (OnGearsCountChange != null)
                {
                    OnGearsCountChange(income, 0);
                }
            }
        }
    }

    public int Diamonds
    {
        get
        {
            return m_diamonds;
        }
        set
        {
            // Unlike the other setters, this one runs even when the value is unchanged. It clamps
            // to zero after the difference is taken and writes the "diamonds" pref every time,
            // which Start reads back.
            int diff = value - m_diamonds;
            m_diamonds = value;
            if (m_diamonds < 0)
            {
                m_diamonds = 0;
            }

            ObscuredPrefs.SetInt("diamonds", m_diamonds);

            if (OnDiamondsCountChange != null)
            {
                OnDiamondsCountChange(diff);
            }
        }
    }

    public int KillsInRow
    {
        get
        {
            return m_killsInRow;
        }
        set
        {
            if(m_killsInRow != value)
            {
                m_killsInRow = value;
                if (KillsInRowCountChange != null)
                {
                    KillsInRowCountChange();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Assigns the backing fields directly, so no change events fire during load. Diamonds are not
    /// taken from the data; they come from prefs.
    /// </summary>
    public void OnLoad(GameSaveData data)
    {
        m_money = data.Money;
        m_gears = data.Gears;
        m_usedGears = data.UsedGears;
        RagdollKills = data.RagdollKills;
        TotalChests = data.TotalChests;
        KillRateMask = data.KillRateMask;
    }

    #region Mono

    private void Awake()
    {
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
        // This subscription is the link that starts a round once pausing fully ends.
        PauseStateChanged += OnPauseStateChanged;
        Ragdoll.OnRagdollDie += OnRagdollDie;
    }

    void OnDestroy()
    {
        PauseStateChanged -= OnPauseStateChanged;
        Ragdoll.OnRagdollDie -= OnRagdollDie;
    }

    private void OnRagdollDie(Ragdoll ragdoll)
    {
        KillRateAddKill();
        KillsInRow++;
    }

    /// <summary>
    /// Counts set bits among the lowest KillRateSamples bits. For example, with 20 samples and only
    /// bits 0 to 2 set, it returns 3/20 = 0.15.
    /// </summary>
    private float GetKillRate()
    {
        uint mask = KillRateMask;
        int ones = 0;
        for (int i = 0; i < KillRateSamples; i++)
        {
            if ((mask >> i & 1) == 1)
            {
                ones++;
            }
        }
        return (float)ones / (float)KillRateSamples;
    }

    private void KillRateAddKill()
    {
        KillRateMask = KillRateMask << 1 | 1;
    }

    private void KillRateAddGameStart()
    {
        KillRateMask = KillRateMask << 1 & 0xFFFFFFFE;
    }

    /// <summary>
    /// Diamonds load first, then the save. StopGame then takes the first pause, and that pause also
    /// saves.
    /// </summary>
    private void Start()
    {
        Diamonds = ObscuredPrefs.GetInt("diamonds", 0);

        SaveGameSystem.LoadGame();

        StopGame();

        AdController.Init();

        SA.Common.Pattern.Singleton<ISN_LocalNotificationsController>.Instance.RequestNotificationPermissions();

        InAppInit();
    }

    void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
        if (result.isSuccess)
        {
            Debug.Log("Connected to billing service");
        }
        else
        {
            // The handler removes itself before this, so each retry after 15 seconds holds a
            // single subscription.
            Invoke("InAppInit", 15);
        }
    }

    public void InAppInit()
    {
        UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
        UM_InAppPurchaseManager.Client.Connect();
    }

    /// <summary>
    /// Calls the parameterless static debug helpers, not the instance AddMoney(int) and similar
    /// overloads.
    /// </summary>
    public void Woohooo()
    {
        AddMoney();
        AddGears();
        AddDiamonds();
    }

    #endregion

    #region Logic

    public static void Pause()
    {
        m_paused++;

        // Only the step from 0 to 1 raises PauseStateChanged and saves; deeper pauses only count.
        if (m_paused == 1)
        {
            if (PauseStateChanged != null)
            {
                PauseStateChanged();
            }

            MonoBehaviourSingleton<GameController>.Instance.SaveGame();
        }
    }

    public static void Unpause()
    {
        // Calls at zero are ignored so the counter never goes negative, and the event fires only
        // when the count returns to zero.
        if (Paused)
        {
            m_paused--;

            if (!Paused && PauseStateChanged != null)
            {
                PauseStateChanged();
            }
        }
    }

    /// <summary>
    /// The pause comes last, after IsGameStarted is false, so the next Unpause that empties the
    /// counter triggers a new round. If something else already holds a pause, this one only deepens
    /// the count and does not save.
    /// </summary>
    public void StopGame()
    {
        KillsInRow = 0;
        RestartLevel();

        if (OnGameStopped != null)
        {
            OnGameStopped();
        }

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:Stopped");

        IsGameStarted = false;
        Pause();
    }

    public void StartGame()
    {
        // The ragdoll spawns before the flag turns true, so OnGameStartedStateChanged listeners
        // already see CurrentRagdoll set.
        SpawnRagdoll();

        IsGameStarted = true;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:Started");
        KillRateAddGameStart();
    }

    public void RestartLevel()
    {
        Debug.Log("Restart level");

        if (CurrentRagdoll != null)
        {
            // Die zeroes every part so they detach and destroy themselves. It raises no
            // OnRagdollDie and counts no kill, which only ApplyDamage does.
            CurrentRagdoll.Die();
            CurrentRagdoll = null;
        }

        if (OnRestartLevel != null)
        {
            OnRestartLevel();
        }
    }

    public void AddMoney(int amount)
    {
        Money += amount;

        // OnMoneyIncome fires on every call, even for zero, after OnMoneyChange, which fires only
        // when the value changes.
        if (OnMoneyIncome != null)
        {
            OnMoneyIncome(amount);
        }
    }

    public void AddDiamonds(int amount)
    {
        Diamonds += amount;

        if (OnDiamondsIncome != null)
        {
            OnDiamondsIncome(amount);
        }
    }

    public void AddGears(int amount)
    {
        Gears += amount;
    }

    public void SpawnRagdoll()
    {
        // RagdollKills/2 is integer division. For example, 10 kills and 2 chests give 50+5+6 = 61;
        // 4 kills in a row give ×1.2 = 73.2; a kill rate of 0.5 lerps to ×1.0, so health is 73.2.
        // A rate of 0 gives ×0.6 and a rate of 1 gives ×1.4.
        float health = 50 + (int)RagdollKills / 2 + (int)TotalChests * 3;
        health *= 1f + 0.05f * KillsInRow;
        health *= Mathf.Lerp(0.6f, 1.4f, GetKillRate());
        if (DoNotUseCheats.IsCheater)
        {
            health = 100000000;
        }

        Ragdoll ragdoll = Instantiate(RagdollPrefab);
        ragdoll.transform.position = RagdollSpawnPosition.transform.position;
        // Sets the shared pool and the maximum, and spreads the same value down the joint tree
        // from the chest.
        ragdoll.SetHealth(health);

        CurrentRagdoll = ragdoll;
    }

    public void SetEditMode(bool enable)
    {
        IsEditMode = enable;
    }

    /// <summary>
    /// A running game is stopped first so the ragdoll is removed and the game paused before values
    /// reset; a stopped game already holds its pause. Diamonds are left as they are.
    /// </summary>
    public void ResetGame()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:Reseted");

        if (IsGameStarted)
        {
            StopGame();
        }

        // These go through the setters, so listeners receive negative differences.
        Money = 0;
        Gears = 0;
        UsedGears = 0;

        RagdollKills = 0;
        TotalChests = 0;
        // Restores the starting history, whose kill rate is 0.5.
        KillRateMask = 0xAAAAAAAA;

        // Reset all fields that has implemented IResetGameHandler
        Scene scene = SceneManager.GetActiveScene();
        GameObject[] rootGameObjects = scene.GetRootGameObjects();

        foreach (GameObject rootGameObject in rootGameObjects)
        {
            // Passing true includes inactive objects, so disabled handlers are reset too; each
            // root's own components are included as well.
            IResetGameHandler[] components = rootGameObject.GetComponentsInChildren<IResetGameHandler>(true);
            foreach (IResetGameHandler component in components)
            {
                if (component != null)
                {
                    component.OnGameReset();
                }
            }
        }
    }

    public void SaveGame()
    {
        SaveGameSystem.SaveGame();
    }

    #endregion
    #region Debug Code

    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.O))
        {
            Screenshot();
        }    
    }

    private void TestCreateNonStatic()
    {
        foreach (Weapon weaponPrefab in MonoBehaviourSingleton<WeaponsController>.Instance.AllWeapons)
        {
            Weapon weapon = MonoBehaviourSingleton<WeaponsController>.Instance.Create(weaponPrefab.name, null);
            WeaponWorkshopMenu.Instance.AddWeapon(weapon);
        }
    }

    private void OnApplicationPause(bool appPause)
    {
        if (appPause)
        {
            // Pause saves again when it is the first pause, and the matching Unpause on resume
            // balances this pause.
            SaveGame();
            Pause();
        }
        else
        {
            Unpause();
        }
    }

    private void OnPauseStateChanged()
    {
        // Starts a round whenever pausing fully ends while no game is running; this is how play
        // resumes after StopGame.
        if (!Paused && !IsGameStarted)
        {
            StartGame();
        }
    }

    public void DropChestNonStatic()
    {
        DropChest();
    }

    private static void TestCreate()
    {
        if (Application.isPlaying)
        {
            MonoBehaviourSingleton<GameController>.Instance.TestCreateNonStatic();
        }
    }

    private static void AddMoney()
    {
        if (Application.isPlaying)
        {
            MonoBehaviourSingleton<GameController>.Instance.Money += 10000;

        }
    }

    private static void AddGears()
    {
        if (Application.isPlaying)
        {
            MonoBehaviourSingleton<GameController>.Instance.Gears += 5;
        }
    }

    private static void AddDiamonds()
    {
        if (Application.isPlaying)
        {
            MonoBehaviourSingleton<GameController>.Instance.Diamonds += 15;
        }
    }

    private static void DropChest()
    {
        if (Application.isPlaying)
        {
            MonoBehaviourSingleton<ChestController>.Instance.SpawnChest(Chest.Grade.Level_1, true, true);
        }
    }

    private static void OpenChest()
    {
        Chest chest = MonoBehaviourSingleton<ChestController>.Instance.CreateChest(Chest.Grade.Level_3, true);
        ChestPreviewMenu previewMenu = MenuController.Open<ChestPreviewMenu>(true);
        previewMenu.PreviewChest(chest);
    }

    private static void SaveGameDebug()
    {
        if (Application.isPlaying)
        {
            MonoBehaviourSingleton<GameController>.Instance.SaveGame();
        }
    }

    private static void Screenshot()
    {
        // The millisecond timestamp keeps file names distinct, and CreateDirectory does nothing
        // when the folder already exists.
        string path = Application.persistentDataPath + "/screenshots/" + System.DateTime.Now.ToString("MM-dd_HH-mm-ss-fff") + ".png";
        System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/screenshots");
        ScreenCapture.CaptureScreenshot(path);
        Debug.Log("Screenshot saved at " + path);
    }
    #endregion
}
