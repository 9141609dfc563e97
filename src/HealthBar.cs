/*
 * Shows the ragdoll's health as a fast bar and a trailing bar, visible only while a game is
 * running. FirstBar jumps to the new health fraction on damage, and Update eases SecondBar toward
 * it, so the gap between them shows recent damage shrinking away.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [SerializeField]
    private Image FirstBar;
    [SerializeField]
    private Image SecondBar;
    [SerializeField]
    private Text HealthText;

    private void Start()
    {
        Ragdoll.OnRagdollDamage += OnRagdollDamage;
        Ragdoll.OnRagdollSpawn += OnRagdollSpawn;
        GameController.OnRestartLevel += OnRestartLevel;
        GameController.OnGameStartedStateChanged += IsGameStartedStateChanged;
        IsGameStartedStateChanged();
    }

    void OnDestroy()
    {
        Ragdoll.OnRagdollDamage -= OnRagdollDamage;
        Ragdoll.OnRagdollSpawn -= OnRagdollSpawn;
        GameController.OnRestartLevel -= OnRestartLevel;
        GameController.OnGameStartedStateChanged -= IsGameStartedStateChanged;
    }

    void IsGameStartedStateChanged()
    {
        gameObject.SetActive(GameController.IsGameStarted);
    }


    private void OnRagdollSpawn(Ragdoll ragdoll)
    {        
        HealthText.text = String.Format("HP {0:0}", ragdoll.Health);

        FirstBar.fillAmount = 1;
    }

    private void OnRestartLevel()
    {
        FirstBar.fillAmount = SecondBar.fillAmount = 1;
    }

    void OnRagdollDamage(Ragdoll ragdoll, float f)
    {
        // Fraction of max health, e.g. 30 of 120 gives 0.25.
        FirstBar.fillAmount = ragdoll.Health/ragdoll.MaxHealth;

        HealthText.text = String.Format("HP {0}", (int)ragdoll.Health);
    }

    void Update()
    {
        if (FirstBar.fillAmount != SecondBar.fillAmount)
        {
            // Moves deltaTime*3 of the gap each frame: at 60 fps, going from 1.0 toward 0.5 gives
            // 0.975 after one frame. This also refills SecondBar after a spawn resets FirstBar to
            // 1.
            SecondBar.fillAmount = Mathf.Lerp(SecondBar.fillAmount, FirstBar.fillAmount, Time.deltaTime * 3f);
        }
    }
}
