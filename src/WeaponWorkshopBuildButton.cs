/*
 * Shows the build price and gear cost of the selected workshop weapon and builds that weapon when
 * clicked. The button listens to WeaponWorkshopElement's static select and unselect events. A
 * select activates it, which runs OnEnable to refresh the labels, and an unselect hides it. On
 * click, enough money builds at once; otherwise an ExchangeDiamondsPopupMenu is opened for the
 * shortfall and builds only if its callback reports success. Building hands the weapon to
 * WeaponsController, destroys the list entry and closes all menus.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class WeaponWorkshopBuildButton : MonoBehaviour {

    // Button
    Button m_btn;

    [SerializeField]
    Text m_buildPrice = null;

    [SerializeField]
    Text m_buildGears = null;

    [SerializeField]
    Color DefaultTextColor;

    [SerializeField]
    Color RedTextColor;

    void Awake()
    {
        m_btn = GetComponent<Button>();
        m_btn.onClick.AddListener(OnClick);
        // Subscribed in Awake rather than OnEnable because the object is deactivated next and must
        // still receive the select event that reactivates it.
        WeaponWorkshopElement.OnWeaponSelect += OnWeaponSelect;
        WeaponWorkshopElement.OnWeaponUnselect += OnWeaponUnselect;

        gameObject.SetActive(false);
        m_buildGears.color = m_buildPrice.color = DefaultTextColor;
    }


    void OnDestroy()
    {
        WeaponWorkshopElement.OnWeaponSelect -= OnWeaponSelect;
        WeaponWorkshopElement.OnWeaponUnselect -= OnWeaponUnselect;
    }

    public void OnEnable()
    {
        if(WeaponWorkshopElement.SelectedElement != null)
        {
            // The button is disabled when the weapon's gears plus the gears already used exceed
            // the total. For example, 3 gears with 5 of 8 used gives 8, which is not over 8, so
            // the button stays enabled.
            if ((int)WeaponWorkshopElement.SelectedElement.Weapon.Params.Gears + MonoBehaviourSingleton<GameController>.Instance.UsedGears > MonoBehaviourSingleton<GameController>.Instance.Gears)
            {
                m_btn.interactable = false;
                m_buildGears.color = RedTextColor;
            }
            else
            {
                m_btn.interactable = true;
                m_buildGears.color = DefaultTextColor;
            }

            m_buildPrice.text = WeaponWorkshopElement.SelectedElement.Weapon.Params.Price.ToString();
            m_buildGears.text = WeaponWorkshopElement.SelectedElement.Weapon.Params.Gears.ToString();
        }
    }

    void OnWeaponUnselect(WeaponWorkshopElement weaponWorkshopElement)
    {
        gameObject.SetActive(false);
    }

    void OnWeaponSelect(WeaponWorkshopElement weaponWorkshopElement)
    {
        gameObject.SetActive(true);
    }

    void OnClick()
    {
        var price = (int)WeaponWorkshopElement.SelectedElement.Weapon.Params.Price;
        if(MonoBehaviourSingleton<GameController>.Instance.Money >= price)
        {
            BuildSelected();
        }
        else
        {
            ExchangeDiamondsPopupMenu menu = MenuController.Open<ExchangeDiamondsPopupMenu>(true);
            // The popup receives only the missing amount; for example, a price of 500 with 320
            // money passes 180.
            menu.Set(price - MonoBehaviourSingleton<GameController>.Instance.Money, result =>
            {
                if(result)
                {
                    BuildSelected();
                }
            });
                
        }
    }

    void BuildSelected()
    {
        // The element is cached first because Unselect sets SelectedElement to null.
        WeaponWorkshopElement element = WeaponWorkshopElement.SelectedElement;
        WeaponWorkshopElement.SelectedElement.Unselect();
        MonoBehaviourSingleton<WeaponsController>.Instance.AddUnbuildedWeapon(element.Weapon);
        Destroy(element.gameObject);
        MenuController.CloseAll();
    }
    
}
