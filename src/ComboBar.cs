/*
 * Combo HUD bar driven by ComboCounter and GameController events. It shows the multiplier while a
 * combo grows and the best combo otherwise, and every frame it fills its image with the share of
 * combo time left. It is visible only while a game is started.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class ComboBar : MonoBehaviour
{
    [SerializeField] private Image m_fillImage;
    [SerializeField] private Text m_Text;
    private Animator m_animator;
    
    public void Start()
    {
        m_animator = GetComponent<Animator>();

        MonoBehaviourSingleton<ComboCounter>.Instance.ComboIncrease += ComboIncrease;
        MonoBehaviourSingleton<ComboCounter>.Instance.ComboEnded += ComboEnded;
        MonoBehaviourSingleton<ComboCounter>.Instance.BestComboValueChanged += BestComboValueChanged;
        GameController.OnRestartLevel += OnRestartLevel;
        GameController.OnGameStartedStateChanged += OnGameStartedStateChanged;

        SetBestComboText();
        // Hidden only after subscribing, so the handlers stay attached and
        // OnGameStartedStateChanged can show the bar later.
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        GameController.OnRestartLevel -= OnRestartLevel;
        GameController.OnGameStartedStateChanged -= OnGameStartedStateChanged;
    }

    private void OnGameStartedStateChanged()
    {
        if (GameController.IsGameStarted)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    
    private void BestComboValueChanged()
    {
        // Skipped while combo time remains, so the running x count stays on screen until
        // ComboEnded writes the best text.
        if (MonoBehaviourSingleton<ComboCounter>.Instance.ComboTimeLeft <= 0)
        {
            SetBestComboText();
        }
    }

    private void OnRestartLevel()
    {
    }

    private void ComboEnded(int i)
    {
        SetFill(0);
        SetBestComboText();
    }
    
    private void ComboIncrease()
    {
        // N0 prints no decimals and adds group separators, so a count of 1234 shows as x1,234 in
        // an English culture.
        m_Text.text = string.Format("x{0:N0}", MonoBehaviourSingleton<ComboCounter>.Instance.Count);
        if (m_animator != null)
        {
            m_animator.SetTrigger("OnIncrease");
        }
    }

    private void SetFill(float fill)
    {
        m_fillImage.fillAmount = fill;
    }

    private void SetBestComboText()
    {
        m_Text.text = string.Format("BEST {0:N0}", MonoBehaviourSingleton<ComboCounter>.Instance.BestCombo);
    }

    private void AnimationOnHide()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        var c = MonoBehaviourSingleton<ComboCounter>.Instance;
        float cur = c.ComboTimeLeft;
        float max = c.CurrentComboTime;
        // CurrentComboTime is 0 after a combo ends, so this check avoids dividing by zero.
        if (max == 0)
        {
            SetFill(0);
            return;
        }

        // Clamped so the fill never drops to exactly empty. For example, 1.5 s left of 3 s fills
        // half the bar.
        if (cur < 0.001f)
        {
            cur = 0.001f;
        }
        SetFill(cur / max);
    }
}
