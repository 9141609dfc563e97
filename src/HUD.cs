/*
 * Keeps the money, gear and diamond counters in step with GameController and recolors them while a
 * menu is open. Start subscribes to the static change events and then pushes the current values
 * once, so the labels are right before any event fires. OnDestroy removes the same handlers,
 * because static events would otherwise keep calling this destroyed object. Each change handler
 * ignores its arguments and rereads the singleton, so a label always shows the controller's
 * current value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
    public Text Money;
    public Text Gears;
    public Text Diamonds;
    public Button InAppButton;

    public Color InGameTextColor;
    public Color InMenuTextColor;

	void Start ()
	{
        GameController.OnMoneyChange += OnMoneyChange;
        GameController.OnGearsCountChange += OnGearsCountChange;
        GameController.OnDiamondsCountChange += OnDiamondsCountChange;
        GameController.OnGameStartedStateChanged += OnGameStartedStateChanged;
        MenuController.OnMenuOpen += OnMenuOpen;
        MenuController.OnMenusClosed += OnMenusClosed;

        OnMoneyChange(MonoBehaviourSingleton<GameController>.Instance.Money);
        OnDiamondsCountChange(MonoBehaviourSingleton<GameController>.Instance.Diamonds);
        OnGearsCountChange(MonoBehaviourSingleton<GameController>.Instance.UsedGears, MonoBehaviourSingleton<GameController>.Instance.Gears);

        // Starts with the in-game color; OnMenuOpen and OnMenusClosed switch between the two
        // colors after that.
        Money.color = InGameTextColor;
        Gears.color = InGameTextColor;
        Diamonds.color = InGameTextColor;
    }

    void OnDestroy()
    {
        GameController.OnMoneyChange -= OnMoneyChange;
        GameController.OnGearsCountChange -= OnGearsCountChange;
        GameController.OnDiamondsCountChange -= OnDiamondsCountChange;
        GameController.OnGameStartedStateChanged -= OnGameStartedStateChanged;
        MenuController.OnMenuOpen -= OnMenuOpen;
        MenuController.OnMenusClosed -= OnMenusClosed;
    }

    void OnMenusClosed()
    {
        Money.color = InGameTextColor;
        Gears.color = InGameTextColor;
        Diamonds.color = InGameTextColor;
    }

    void OnMenuOpen(MenuBehaviour menuBehaviour)
    {
        Money.color = InMenuTextColor;
        Gears.color = InMenuTextColor;
        Diamonds.color = InMenuTextColor;
    }

    void OnGameStartedStateChanged()
    {

    }

    void OnDiamondsCountChange(int i)
    {
        Diamonds.text = String.Format("{0}", MonoBehaviourSingleton<GameController>.Instance.Diamonds);
    }

    void OnGearsCountChange(int used, int total)
    {
        // Shows used over total, e.g. 3 used of 10 gears reads "3/10".
        Gears.text = String.Format("{0}/{1}", MonoBehaviourSingleton<GameController>.Instance.UsedGears, MonoBehaviourSingleton<GameController>.Instance.Gears);
    }

    void OnMoneyChange(int i)
    {
        // Custom format with a positive and a negative section: no decimals, and a minus sign for
        // negative amounts.
        Money.text = String.Format("{0:0;-0}", MonoBehaviourSingleton<GameController>.Instance.Money);
    }

    private void Update()
    {
        // Checked every frame: the purchase button only takes clicks before a game starts and
        // while the ragdoll reward popup is closed.
        InAppButton.interactable = !GameController.IsGameStarted && !RagdollDieRewardPopup.IsOpen;
    }
}
