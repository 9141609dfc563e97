/*
 * Keeps a stack of open menus found under MenusParent and shows only the topmost. Menus are
 * collected once in Start, including inactive ones, so an open before Start finds nothing. Opening
 * the first menu pauses the game, hides the footer and disables the main camera, and closing the
 * last menu reverses all of this. A parallel stack stores each menu's close-button choice, so the
 * button is restored when an earlier menu returns to the top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MenuController : MonoBehaviourSingleton<MenuController>, IResetGameHandler
{
    private List<MenuBehaviour> m_allMenus = new List<MenuBehaviour>();
    private Stack<MenuBehaviour> m_menusStack = new Stack<MenuBehaviour>();
    /// <summary>
    /// Pushed and popped together with m_menusStack, so both always have the same count.
    /// </summary>
    private Stack<bool> m_closeButtonStack = new Stack<bool>();

    public Transform MenusParent;
    public Transform FooterUIParent;
    public static Camera UICamera;

    public Button CloseButton;

    public bool IsMenuOpen;


    public static System.Action<MenuBehaviour> OnMenuOpen;
    public static System.Action OnMenusClosed;


    public void Start()
    {       
        MenusParent.GetComponentsInChildren(true, m_allMenus);
        MenusParent.gameObject.SetActive(false);
        foreach (MenuBehaviour menu in m_allMenus)
        {
            menu.gameObject.SetActive(false);
        }
        

        // Needs an object tagged UICamera in the scene.
        UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
    }


    public static T Open<T>(bool showCloseButton = true) where T : MenuBehaviour
    {
        if (typeof(T) == typeof(MenuBehaviour))
        {
            Debug.LogWarning("Wrong menu type");
        }

        // Matches the exact runtime type, so a subclass of T is not found.
        MenuBehaviour menu = MonoBehaviourSingleton<MenuController>.Instance.m_allMenus.Find(x => x.GetType() == typeof(T));
        if (menu == null)
        {
            Debug.LogWarning("Not found menu " + typeof (T));
        }
        else
        {
           MonoBehaviourSingleton<MenuController>.Instance.OpenMenu(menu, showCloseButton);
        }

        // Null when no menu of that type exists.
        return menu as T;
    }

    public static void Close()
    {
       MonoBehaviourSingleton<MenuController>.Instance.CloseCurrentMenu();
    }

    public void Open(string type)
    {
        var t = Type.GetType(type);
        // Lets UI events pass a type name as a string: the name resolves through Type.GetType, and
        // the static generic Open is then invoked with the close button shown.
        typeof(MenuController).GetMethod("Open", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).MakeGenericMethod(t).Invoke(this, new object[]{true});
    }

    public void OpenWithoutCloseButton(string type)
    {
        var t = Type.GetType(type);
        typeof(MenuController).GetMethod("Open", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).MakeGenericMethod(t).Invoke(this, new object[] { false });
    }

    public static void CloseAll()
    {
        var menu = MonoBehaviourSingleton<MenuController>.Instance;
        // Each call pops one menu, so the loop ends with the stack empty.
        while (menu.m_menusStack.Count > 0)
        {
            menu.CloseCurrentMenu();
        }
    }

    public void CloseButtonPress()
    {
        CloseCurrentMenu();
    }

    void OpenMenu(MenuBehaviour menu, bool showCloseButton = true)
    {
        // Opening the menu already on top does nothing, so repeated clicks do not stack
        // duplicates.
        if (m_menusStack.Count > 0 && m_menusStack.Peek().GetType() == menu.GetType())
        {
            return;
        }
        FooterUIParent.gameObject.SetActive(false);
        MenusParent.gameObject.SetActive(true);
        CloseButton.gameObject.SetActive(showCloseButton);
        if (m_menusStack.Count > 0)
        {
            m_menusStack.Peek().gameObject.SetActive(false);
        }
        else
        {
            // Pauses only on the first menu; nested menus keep the game paused.
            GameController.Pause();
        }
        
        m_menusStack.Push(menu);
        m_closeButtonStack.Push(showCloseButton);
        menu.gameObject.SetActive(true);
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().enabled = false;

        menu.OnOpen();

        // Set before raising OnMenuOpen, so listeners that read IsMenuOpen see the new state.
        IsMenuOpen = true;
        MonoBehaviourSingleton<AudioController>.Instance.PlaySound("MenuOpen");
        
        if (OnMenuOpen != null) OnMenuOpen(menu);
    }

    void CloseCurrentMenu()
    {
        if (m_menusStack.Count > 0)
        {
            MenuBehaviour menu = m_menusStack.Pop();
            m_closeButtonStack.Pop();
            menu.gameObject.SetActive(false);
            // Shows the button when the stack becomes empty or when the menu now on top was opened
            // with one.
            CloseButton.gameObject.SetActive(m_closeButtonStack.Count == 0 || m_closeButtonStack.Peek());
            MonoBehaviourSingleton<AudioController>.Instance.PlaySound("MenuOpen");
            if (m_menusStack.Count == 0)
            {
                GameController.Unpause();
                GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().enabled = true;
                MenusParent.gameObject.SetActive(false);
                FooterUIParent.gameObject.SetActive(true);
                IsMenuOpen = false;
                if (OnMenusClosed != null) OnMenusClosed();
            }
            else
            {
                m_menusStack.Peek().gameObject.SetActive(true);
            }

            // Called last, after the menu below is reactivated or the closed-menus event has
            // fired.
            menu.OnClose();
        }
        else
        {
            Debug.LogWarning("No open menu!");
        }
    }

    public void OnGameReset()
    {
        // Resetting the game closes every open menu, and the last close unpauses.
        CloseAll();
    }
}
