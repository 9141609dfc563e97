/*
 * Shows this object only in edit mode; the state is set in Awake and again on each
 * EditModeStateChanged event until destroyed.
 */
using UnityEngine;

public class EditModeGrid : MonoBehaviour
{
    void Awake()
    {
        GameController.EditModeStateChanged += EditModeStateChanged;
        gameObject.SetActive(GameController.IsEditMode);
    }

    void OnDestroy()
    {
        GameController.EditModeStateChanged -= EditModeStateChanged;
    }

    void EditModeStateChanged()
    {
        gameObject.SetActive(GameController.IsEditMode);
    }
}
