/*
 * Controls the in-game button bar: whether store or restart is shown, whether the whole bar is
 * visible, and whether its buttons take clicks. Visibility follows static GameController and
 * MenuController events. These stay subscribed while the object is inactive, so ShowHide can turn
 * the bar back on after hiding it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMenu : MonoBehaviour {

    public Button PlayButton;
    public Button StoreButton;
    public Button RestartButton;
    public Button ConfigMenuButton;

    private WeaponsController m_weaponController;

    public void Awake()
    {
        StoreButton.gameObject.SetActive(!GameController.IsGameStarted);
        RestartButton.gameObject.SetActive(GameController.IsGameStarted);
        GameController.OnGameStartedStateChanged += OnGameStartedStateChanged;
        

        MenuController.OnMenuOpen += OnMenuOpen;
        MenuController.OnMenusClosed += OnMenusClosed;
        GameController.EditModeStateChanged += EditModeStateChanged;
        
        m_weaponController = MonoBehaviourSingleton<WeaponsController>.Instance;
    }

    void OnDestroy()
    {
        GameController.OnGameStartedStateChanged -= OnGameStartedStateChanged;
        MenuController.OnMenuOpen -= OnMenuOpen;
        MenuController.OnMenusClosed -= OnMenusClosed;
        GameController.EditModeStateChanged -= EditModeStateChanged;
    }

    void EditModeStateChanged()
    {
        ShowHide();
    }

    void OnMenusClosed()
    {
        ShowHide();
    }

    void OnMenuOpen(MenuBehaviour menuBehaviour)
    {
        ShowHide();
    }

    void ShowHide()
    {
        // MenuController sets IsMenuOpen before raising its events, so this reads the new state;
        // the bar is hidden in edit mode or while any menu is open.
        gameObject.SetActive(!GameController.IsEditMode && !MonoBehaviourSingleton<MenuController>.Instance.IsMenuOpen);
    }

    void OnGameStartedStateChanged()
    {
        StoreButton.gameObject.SetActive(!GameController.IsGameStarted);
        RestartButton.gameObject.SetActive(GameController.IsGameStarted);
    }

    private void Update()
    {
        // Re-evaluated every frame, so all four buttons lock while the reward popup is open.
        StoreButton.interactable = !RagdollDieRewardPopup.IsOpen;
        PlayButton.interactable = !RagdollDieRewardPopup.IsOpen;
        RestartButton.interactable = !RagdollDieRewardPopup.IsOpen;
        ConfigMenuButton.interactable = !RagdollDieRewardPopup.IsOpen;
    }
}
