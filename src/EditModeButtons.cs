/*
 * Shows these buttons only in edit mode by following GameController's edit-mode event until
 * destroyed. Every frame it disables both buttons while any weapon is still unbuilt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditModeButtons : MonoBehaviour
{
    public Button WorkshopButton;
    public Button DoneEditModeButton;

    public void Awake()
    {
        GameController.EditModeStateChanged += EditModeStateChanged;
        // The state is applied right away, since the event only reports later changes.
        EditModeStateChanged();
    }

    void OnDestroy()
    {
        GameController.EditModeStateChanged -= EditModeStateChanged;
    }

    void EditModeStateChanged()
    {
        gameObject.SetActive(GameController.IsEditMode);
    }

    void Update()
    {
        WorkshopButton.interactable = !MonoBehaviourSingleton<WeaponsController>.Instance.HaveUnbuildedWeapons();
        DoneEditModeButton.interactable = !MonoBehaviourSingleton<WeaponsController>.Instance.HaveUnbuildedWeapons();
    }
}
