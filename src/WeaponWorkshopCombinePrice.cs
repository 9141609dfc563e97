/*
 * Shows the price of combining the selected weapon with the one being dragged, and is visible only
 * during a drag.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponWorkshopCombinePrice : MonoBehaviour {

    [SerializeField]
    Text m_price = null;

    void Awake()
    {
        WeaponWorkshopElement.OnDragWeapon += OnDragWeapon;
        WeaponWorkshopElement.OnEndDragWeapon += OnEndDragWeapon;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        WeaponWorkshopElement.OnDragWeapon -= OnDragWeapon;
        WeaponWorkshopElement.OnEndDragWeapon -= OnEndDragWeapon;
    }

    void OnDragWeapon(WeaponWorkshopElement element, Vector3 position)
    {
        // The text is set once per drag, since the activeSelf check skips later drag events, and
        // nothing is shown while no weapon is selected.
        if(!gameObject.activeSelf && WeaponWorkshopElement.SelectedElement != null)
        {
            gameObject.SetActive(true);
            // The "#" format prints no decimals and turns a zero price into an empty string.
            m_price.text = string.Format("{0:#}", WeaponWorkshopElement.SelectedElement.Weapon.Params.GetCombinePrice(element.Weapon.Params));
        }
    }

    void OnEndDragWeapon(WeaponWorkshopElement element)
    {
        gameObject.SetActive(false);
    }
   
}
