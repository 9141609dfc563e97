/*
 * Drop target for selling weapons in the workshop. It listens to static drag events from
 * WeaponWorkshopElement and shows the sell price during a drag. When a drag ends over it, it adds
 * the price to the money, logs a design event with GameAnalytics and destroys the dragged element.
 * MouseOver, set outside this class, drives the animator during the drag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WorkshopTrashcan : MonoBehaviour
{
	private Animator m_animator;
	[SerializeField] public RectTransform m_sellPriceTransform;
	[SerializeField] private Text m_sellPriceText;
	private bool m_mouseOver;
	public bool MouseOver { get { return m_mouseOver ; } set { m_mouseOver  = value;} }
	private void Awake()
	{
		m_animator = GetComponent < Animator > ();
		WeaponWorkshopElement.OnDragWeapon += OnDragWeapon;
		WeaponWorkshopElement.OnBeginDragWeapon += OnBeginDragWeapon;
		WeaponWorkshopElement.OnEndDragWeapon += OnEndDragWeapon;
	}

	private void OnDestroy()
	{
		// Static events outlive this object, so the same handlers must be removed here or they
		// would keep firing on a destroyed instance.
		WeaponWorkshopElement.OnDragWeapon -= OnDragWeapon;
		WeaponWorkshopElement.OnBeginDragWeapon -= OnBeginDragWeapon;
		WeaponWorkshopElement.OnEndDragWeapon -= OnEndDragWeapon;
	}

	private void Start()
	{
		m_sellPriceTransform.gameObject.SetActive(false);
	}

	private void OnBeginDragWeapon(WeaponWorkshopElement weaponWorkshopElement)
	{
		m_sellPriceTransform.gameObject.SetActive(true);
		m_sellPriceText.text = $"SELL {weaponWorkshopElement.Weapon.Params.GetSellPrice()}";
	}

	private void OnEndDragWeapon(WeaponWorkshopElement element)
	{
		m_animator.SetBool("MouseOver", false);
		m_sellPriceTransform.gameObject.SetActive(false);

		if (CheckIsMouseOver())
		{
			m_animator.SetTrigger("WeaponSold");
			MonoBehaviourSingleton<GameController>.Instance.AddMoney(element.Weapon.Params.GetSellPrice());
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Weapon:Sold:" + element.Weapon.Name);
			Destroy(element.gameObject);
		}
	}

	public bool CheckIsMouseOver()
	{
		PointerEventData pointerEventData = new PointerEventData(null);
		pointerEventData.position = Input.mousePosition;
		List <RaycastResult> raycastResults = new List < RaycastResult > ();
		EventSystem.current.RaycastAll(pointerEventData, raycastResults);
		foreach (RaycastResult raycastResult in raycastResults)
		{
			// Only a hit on this exact GameObject counts; child UI elements under the pointer do
			// not.
			if (raycastResult.gameObject == gameObject)
			{
				return true;
			}
		}
		return false;
	}

    private void OnDragWeapon(WeaponWorkshopElement element, Vector3 position)
    {
		if (m_animator != null)
		{
			m_animator.SetBool("MouseOver", MouseOver);
		}
	}
}
