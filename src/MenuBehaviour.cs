/*
 * Base for menus; MenuController calls OnOpen after showing a menu and OnClose after hiding it.
 */
using UnityEngine;

public class MenuBehaviour : MonoBehaviour
{
    public virtual void OnOpen()
    {
    }

    public virtual void OnClose()
    {
    }

    public virtual void OnReopen()
    {
        
    }
}
