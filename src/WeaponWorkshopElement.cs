/*
 * Wraps one Weapon as an entry in the workshop list and drives its selection and dragging. Static
 * state links all entries: SelectedElement holds at most one selected entry, and AllElements is a
 * registry that the menu fills and that OnDestroy removes from. Static events broadcast select,
 * unselect and the drag phases to the other workshop components. After pointer down, Update sums
 * vertical mouse motion; past a threshold the entry leaves the layout and follows the pointer
 * until the mouse button or touch is released. A click selects the entry, and its weapon then
 * spins every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasElement3D), typeof(LayoutElement))]
public class WeaponWorkshopElement : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    [SerializeField]
    private Vector3 m_rotate = new Vector3(0f, 30f, 0f);

    [SerializeField]
    private Transform m_levelLabelInfo = null;
    private Text m_levelInfoLabelText = null;

    private bool m_pointerDown = false;
    /// <summary>
    /// Sum of the negated vertical mouse axis since pointer down; a drag starts once its magnitude
    /// exceeds 5.
    /// </summary>
    private float m_mouseDistance = 0f;
    private bool m_drag = false;

    private Weapon m_weapon;

    public static WeaponWorkshopElement SelectedElement = null;
    public static List<WeaponWorkshopElement> AllElements = new List<WeaponWorkshopElement>();

    private LayoutElement m_layoutElement;

    public static System.Action<WeaponWorkshopElement> OnBeginDragWeapon;
    public static System.Action<WeaponWorkshopElement> OnEndDragWeapon;
    public static System.Action<WeaponWorkshopElement,Vector3> OnDragWeapon;

    public static System.Action<WeaponWorkshopElement> OnWeaponSelect;
    public static System.Action<WeaponWorkshopElement> OnWeaponUnselect;

    public Weapon Weapon
    {
        get
        {
            return m_weapon;
        }
    }

    public bool Selected
    {
        get
        {
            return SelectedElement == this;
        }
    }

    private void UpdateLevelInfoLabel()
    {
        // The level label shows only when the level is above zero and the entry is neither
        // selected nor dragged; every state change calls this method to refresh it.
        if (m_weapon.Params.Level > 0 && !Selected && !m_drag)
        {
            if (m_levelInfoLabelText == null)
            {
                // The Text is fetched on first use, including from inactive children, because the
                // label object may be hidden.
                m_levelInfoLabelText = m_levelLabelInfo.GetComponentInChildren<Text>(true);
            }
            m_levelInfoLabelText.text = "LEVEL " + m_weapon.Params.Level;
            m_levelLabelInfo.gameObject.SetActive(true);
        }
        else
        {
            m_levelLabelInfo.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        m_layoutElement = GetComponent<LayoutElement>();
    }

    void OnDestroy()
    {
        WeaponWorkshopElement.AllElements.Remove(this);
    }

    public void SetWeapon(Weapon weapon)
    {
        m_weapon = weapon;
        transform.name = weapon.name;

        // Puts the weapon and all of its children on the layer named UI, then parents it here with
        // physics off so it stays fixed in the list.
        Weapon.gameObject.layer = LayerMask.NameToLayer("UI");
        foreach (var component in Weapon.gameObject.GetComponentsInChildren(typeof(Transform)))
        {
            component.gameObject.layer = LayerMask.NameToLayer("UI");
        }

        var canvasElement = GetComponent<CanvasElement3D>();
        canvasElement.parentTransform = Weapon.transform;

        Weapon.transform.SetParent(transform, false);
        Weapon.transform.localPosition = Vector3.zero;
        Weapon.transform.rotation = Quaternion.Euler(0f, 15f, 90f);
        Weapon.Collider.enabled = false;
        Weapon.Rigidbody2D.simulated = false;

        UpdateLevelInfoLabel();
    }

    public void Update()
    {
        if (Weapon == null)
        {
            return;
        }

        if (m_pointerDown)
        {
            // Motion is summed only before a drag starts. A frame with more than 1 of horizontal
            // axis resets the sum, so mostly sideways movement does not begin a drag.
            if (!m_drag && Mathf.Abs(Input.GetAxis("Mouse Y")) > 0.1f)
            {
                m_mouseDistance += Input.GetAxis("Mouse Y") * -1f;
                if (Mathf.Abs(Input.GetAxis("Mouse X")) > 1f)
                {
                    m_mouseDistance = 0f;
                }
            }

            if (!m_drag && Mathf.Abs(m_mouseDistance) > 5f)
            {
                BeginDrag();
                // The dragged entry is offset to local z -600, and EndDrag restores z to 0.
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -600f);
            }

            Drag();

            // Releasing the mouse button or ending the first touch ends the press even when no
            // drag started, which also resets the summed distance.
            if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                EndDrag();
            }
        }

        if (Selected)
        {
            // Only the selected entry rotates, by m_rotate degrees per second in world space.
            Weapon.transform.Rotate(m_rotate * Time.deltaTime, Space.World);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {        
        if(!Selected)
        {
            // Clearing the press flag stops Update from treating the click as the start of a drag.
            m_pointerDown = false;
            Select();
        }
    }

    public void Select()
    {
        // The previous entry is unselected first, so its unselect event fires before this entry's
        // select event and only one entry stays selected.
        if(SelectedElement != null)
        {
            SelectedElement.Unselect();
        }
        MonoBehaviourSingleton<AudioController>.Instance.PlaySound("ButtonClick");
        // Set before the event is raised because subscribers read SelectedElement rather than the
        // argument.
        SelectedElement = this;

        if(OnWeaponSelect != null)
        {
            OnWeaponSelect(this);
        }
        UpdateLevelInfoLabel();
        // Selecting shifts the weapon -400 on local z and Unselect adds 400 back, so the two calls
        // must stay paired.
        Weapon.transform.localPosition = new Vector3(Weapon.transform.localPosition.x, Weapon.transform.localPosition.y, Weapon.transform.localPosition.z - 400f);
    }

    public void Unselect()
    {
        // The event is raised while SelectedElement still points here, so handlers can move this
        // entry; the field is cleared only afterwards.
        if (OnWeaponUnselect != null)
        {
            OnWeaponUnselect(this);
        }
        Weapon.transform.localPosition = new Vector3(Weapon.transform.localPosition.x, Weapon.transform.localPosition.y, Weapon.transform.localPosition.z + 400f);
        SelectedElement = null;
        UpdateLevelInfoLabel();
    }

    public void BeginDrag()
    {
        if (Selected)
        {
            Unselect();
        }
        m_drag = true;
        // With layout ignored, the entry leaves its list slot; sizeDelta is set to the preferred
        // size so it keeps its size while free.
        m_layoutElement.ignoreLayout = true;
        RectTransform rect = (RectTransform)transform;
        rect.sizeDelta = new Vector2(m_layoutElement.preferredWidth, m_layoutElement.preferredHeight);

        if (OnBeginDragWeapon != null)
        {
            OnBeginDragWeapon(this);
        }
        UpdateLevelInfoLabel();
    }

    void Drag()
    {
        if(m_drag)
        {
            // The mouse screen position is projected through the UI camera at the entry's current
            // depth.
            transform.position = MenuController.UICamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, transform.position.z));
            if (OnDragWeapon != null)
            {
                OnDragWeapon(this, transform.position);
            }
        }
    }

    public void EndDrag()
    {
        m_mouseDistance = 0f;
        m_pointerDown = false;

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
        if (m_drag)
        {
            m_drag = false;
            m_layoutElement.ignoreLayout = false;

            if (OnEndDragWeapon != null)
            {
                OnEndDragWeapon(this);
            }
            UpdateLevelInfoLabel();
        }       
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_pointerDown = true;
    }

}
