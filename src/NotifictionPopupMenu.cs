/*
 * Menu that shows one message and closes the top menu when its button is pressed.
 */
using UnityEngine.UI;

public class NotifictionPopupMenu : MenuBehaviour
{
    public Text Text;

    public void Set(string text)
    {
        Text.text = text;
    }

    public void OnButtonClick()
    {
        MenuController.Close();
    }
}
