/*
 * Workshop menu that owns the list of WeaponWorkshopElement entries, building them from save data
 * on load and destroying them on reset. A static Instance found on first access gives other code a
 * handle to it. It reacts to the elements' static events: a drag disables list scrolling and shows
 * a fader, and an unselect moves the selected entry from the preview back into the list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WeaponWorkshopMenu : MenuBehaviour, ILoadGameHandler, IResetGameHandler
{
    private static readonly object mLock = new object();
    private static WeaponWorkshopMenu m_instance;
    [SerializeField]
    private Transform WeaponsList;
    [SerializeField]
    ScrollRect m_weaponListScrollRect = null;
    [SerializeField]
    WeaponWorkshopElement WorkshopElementPrefab = null;

    [SerializeField]
    Image m_fader = null;

    public static WeaponWorkshopMenu Instance
    {
        get
        {
            // The lookup is locked and cached. Resources.FindObjectsOfTypeAll also finds inactive
            // objects; when none exist, an error is logged and null is returned.
            lock (mLock)
            {
                if (m_instance == null)
                {
                    WeaponWorkshopMenu[] instances = Resources.FindObjectsOfTypeAll<WeaponWorkshopMenu>();
                    if (instances.Length < 1)
                    {
                        Debug.LogError("Can't find instance of " + typeof(WeaponWorkshopMenu));
                    }
                    else
                    {
                        m_instance = instances[0];
                    }
                }
                return m_instance;
            }
        }
    }

    public static Camera UICamera;


    public void Awake()
    {
        UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
        WeaponWorkshopElement.OnBeginDragWeapon += BeginDragWeapon;
        WeaponWorkshopElement.OnEndDragWeapon += EndDragWeapon;
        WeaponWorkshopElement.OnWeaponUnselect += UnselectWeapon;
    }

    void OnDestroy()
    {
        WeaponWorkshopElement.OnBeginDragWeapon -= BeginDragWeapon;
        WeaponWorkshopElement.OnEndDragWeapon -= EndDragWeapon;
        WeaponWorkshopElement.OnWeaponUnselect -= UnselectWeapon;
    }

    public void Start()
    {
        m_fader.gameObject.SetActive(false);
    }

    /// <summary>
    /// Any positive amount shows the fader and any other value hides it; the amount does not set
    /// the fader's opacity.
    /// </summary>
    public void Fade(float amount)
    {
        if(amount > 0f)
        {
            m_fader.gameObject.SetActive(true);
        }
        else
        {
            m_fader.gameObject.SetActive(false);
        }
    }

    public void AddWeapon(Weapon w)
    {
        var element = Instantiate(WorkshopElementPrefab, WeaponsList);
        element.SetWeapon(w);
        WeaponWorkshopElement.AllElements.Add(element);
        // Each new entry is placed first in the list.
        element.transform.SetAsFirstSibling();
    }

    public void UnselectWeapon(WeaponWorkshopElement element)
    {
        if (WeaponWorkshopElement.SelectedElement != null)
        {            
            // Runs from the unselect event while SelectedElement is still set. It moves the entry
            // out of the preview to the top of the list and restores the rotation that SetWeapon
            // applies.
            WeaponWorkshopElement.SelectedElement.transform.SetParent(WeaponsList, false);
            WeaponWorkshopElement.SelectedElement.Weapon.transform.rotation = Quaternion.Euler(0f, 15f, 90f);
            WeaponWorkshopElement.SelectedElement.transform.SetAsFirstSibling();
        }
    }

    public void BeginDragWeapon(WeaponWorkshopElement element)
    {
        m_weaponListScrollRect.enabled = false;
        Fade(1f);
    }

    public void EndDragWeapon(WeaponWorkshopElement element)
    {
        m_weaponListScrollRect.enabled = true;
        Fade(0f);
    }

    public void OnLoad(GameSaveData data)
    {
        var weapons = data.WorkshopWeapons;
        // Weapons are iterated in reverse because AddWeapon puts each entry first, which leaves
        // the list in save order; weapons that Create returns as null are skipped.
        for (int i = weapons.Count - 1; i >= 0; i--)
        {
            Weapon weapon = MonoBehaviourSingleton<WeaponsController>.Instance.Create(weapons[i].Name, weapons[i].Params);
            if (weapon != null)
            {
                AddWeapon(weapon);
            }
        }

        ObscuredIntComparer comparer = new ObscuredIntComparer();


        // Sorts all entries by level, then by grade, both descending, and writes each rank as the
        // sibling index. For example, levels 2, 3, 3 with grades 1, 0, 2 become level 3 grade 2,
        // then level 3 grade 0, then level 2.
        var sortedPosWorkshop = WeaponWorkshopElement.AllElements.OrderByDescending(
            (WeaponWorkshopElement x) => x.Weapon.Params.Level, comparer)
            .ThenByDescending(
            (WeaponWorkshopElement x) => x.Weapon.Params.Grade, comparer);

        for (int i = 0; i < sortedPosWorkshop.Count(); i++)
        {
            sortedPosWorkshop.ElementAt(i).transform.SetSiblingIndex(i);
        }
    }

    public void OnGameReset()
    {
        // The entry is unselected first so the unselect handlers run before the entries are
        // destroyed.
        if (WeaponWorkshopElement.SelectedElement != null)
        {
            WeaponWorkshopElement.SelectedElement.Unselect();
        }

        foreach (var e in WeaponWorkshopElement.AllElements)
        {
            Destroy(e.gameObject);
        }

        // The list is cleared here because Destroy takes effect later, so each entry's own removal
        // in OnDestroy would come too late.
        WeaponWorkshopElement.AllElements.Clear();
    }
}
