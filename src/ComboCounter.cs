/*
 * Tracks the hit combo. Each ragdoll damage event raises the count and restarts a countdown that
 * gets shorter as the count grows. The combo ends when the countdown runs out, a ragdoll dies or
 * the level restarts. Ending records any new best, raises ComboEnded and then clears the count.
 * The best value is written to PlayerPrefs on save and read back on load.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ComboCounter : MonoBehaviourSingleton<ComboCounter>, ILoadGameHandler
{
    private ObscuredInt _count = 0;
    private float _comboTimeLeft;
    private float _currentComboTime = 3;
    private int m_bestCombo;
    public Action ComboStarted;
    public Action<int> ComboEnded;
    public Action ComboIncrease;
    public Action BestComboValueChanged;

    public int BestCombo
    {
        get { return m_bestCombo; }
        set
        {
            bool changed = value != m_bestCombo;
            if (changed)
            {
                m_bestCombo = value;
                if (BestComboValueChanged != null)
                    BestComboValueChanged();
            }
        }
    }

    public float ComboTimeLeft
    {
        get { return _comboTimeLeft; }
    }

    public float CurrentComboTime
    {
        get { return _currentComboTime; }
    }

    public int Count
    {
        get { return _count; }
    }

    private void Awake()
    {
        GameController.OnRestartLevel += EndCombo;
        Ragdoll.OnRagdollDie += (Ragdoll x) =>
        {
            EndCombo();
        };
        SaveGameSystem.OnSaveGame += OnSaveGame;

        Ragdoll.OnRagdollDamage += (Ragdoll r, float f) =>
        {
            OnRagdollDamage(f);
        };
    }

    void OnDestroy()
    {
        GameController.OnRestartLevel -= EndCombo;
        SaveGameSystem.OnSaveGame -= OnSaveGame;
    }
    
    private void OnSaveGame()
    {
        PlayerPrefs.SetInt("BestCombo", BestCombo);
    }

    private void EndCombo()
    {
        // Without an active combo nothing happens, so several end triggers in a row raise
        // ComboEnded only once.
        if (_count < 1) return;

        if (_count > BestCombo)
        {
            BestCombo = _count;
        }
        _comboTimeLeft = 0;
        if (ComboEnded != null)
            ComboEnded(Count);

        _currentComboTime = 0;
        _count = 0;
    }

    public void OnRagdollDamage(float dmg)
    {
        _count++;

        if (Count == 1 && ComboStarted != null)
            ComboStarted();

        // The window is 5 minus the fourth root of the count: 4 s at count 1, 3 s at 16 and 2 s at
        // 81. From 600 on, the last window is reused.
        if (Count < 600)
        {
            _currentComboTime = _comboTimeLeft = 5 - Mathf.Pow(Count, 0.25f);
        }
        else
        {
            _comboTimeLeft = _currentComboTime;
        }
        if (ComboIncrease != null)
            ComboIncrease();
    }

    private void Update()
    {
        // The countdown stops while the game is paused. Only after it reaches zero does Update end
        // a combo with a positive count.
        if (_comboTimeLeft > 0)
        {
            if (!GameController.Paused)
            {
                _comboTimeLeft -= Time.deltaTime;
            }
        }
        else if (Count > 0)
        {
            EndCombo();
        }

    }

    public void OnLoad(GameSaveData data)
    {
        BestCombo = PlayerPrefs.GetInt("BestCombo", 0);
    }
}
