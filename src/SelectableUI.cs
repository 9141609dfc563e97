/*
 * Floating move and destroy buttons for the weapon selected in WeaponsController. Set places them
 * at the weapon and shows them. A click outside them while a weapon is selected unselects it and
 * hides them, and both button handlers do nothing when no weapon is selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SelectableUI : MonoBehaviourSingleton<SelectableUI>
{
    [SerializeField]
    private HorizontalLayoutGroup m_layout;
    
    // Use this for initialization
    void Awake()
    {
        Hide();
    }


    public void OnMoveButtonClick()
    {
        if (MonoBehaviourSingleton<WeaponsController>.Instance.SelectedWeapon != null)
        {
            MonoBehaviourSingleton<WeaponsController>.Instance.MoveSelected();
            Hide();
        }
    }

    public void OnDestructButtonClick()
    {
        if (MonoBehaviourSingleton<WeaponsController>.Instance.SelectedWeapon != null)
        {
            Hide();
            MonoBehaviourSingleton<WeaponsController>.Instance.DestructSelected();            
        }
    }

    public void Set(Weapon weapon)
    {
        transform.position = weapon.transform.position;
        var y = Camera.main.WorldToScreenPoint(transform.position).y;
        // A weapon in the upper half of the screen aligns the buttons to the lower edge, and the
        // reverse, e.g. y 900 on a 1280 screen gives 0.70, so LowerCenter.
        m_layout.childAlignment = y/Screen.height >= 0.5f ? TextAnchor.LowerCenter : TextAnchor.UpperCenter;
        Show();
    }

    public void Hide()
    {
        m_layout.gameObject.SetActive(false);
    }

    public void Show()
    {
        m_layout.gameObject.SetActive(true);
    }

    void Update()
    {
        // Only a mouse-down outside the shown layout's rect, tested with the main camera, cancels
        // the selection.
        if (MonoBehaviourSingleton<WeaponsController>.Instance.SelectedWeapon != null && Input.GetMouseButtonDown(0) && m_layout.gameObject.activeSelf && !RectTransformUtility.RectangleContainsScreenPoint(m_layout.GetComponent<RectTransform>(), Input.mousePosition, Camera.main))
        {
            MonoBehaviourSingleton<WeaponsController>.Instance.UnselectWeapon();
            Hide();
        }
    }
 
}
