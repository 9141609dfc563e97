/*
 * A highlight that appears when a workshop weapon drag begins, follows the dragged position's x
 * and y on each drag event while keeping its own z, and hides when the drag ends.
 */
using UnityEngine;

public class WeaponWorkshopDragHighlight : MonoBehaviour {

    void Awake()
    {
        WeaponWorkshopElement.OnBeginDragWeapon += OnBeginDragWeapon;
        WeaponWorkshopElement.OnEndDragWeapon += OnEndDragWeapon;
        WeaponWorkshopElement.OnDragWeapon += OnDragWeapon;
        // The handlers are subscribed before the object is deactivated, so they stay live while it
        // is hidden and the begin-drag event can show it again.
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        WeaponWorkshopElement.OnBeginDragWeapon -= OnBeginDragWeapon;
        WeaponWorkshopElement.OnEndDragWeapon -= OnEndDragWeapon;
        WeaponWorkshopElement.OnDragWeapon -= OnDragWeapon;
    }

    void OnDragWeapon(WeaponWorkshopElement weaponWorkshopElement, Vector3 position)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    void OnEndDragWeapon(WeaponWorkshopElement weaponWorkshopElement)
    {
        gameObject.SetActive(false);
    }

    void OnBeginDragWeapon(WeaponWorkshopElement weaponWorkshopElement)
    {
        gameObject.SetActive(true);
    }
}
