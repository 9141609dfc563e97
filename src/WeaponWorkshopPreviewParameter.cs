/*
 * One row in the preview parameter list, showing an icon, a value and an optional signed change.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponWorkshopPreviewParameter : MonoBehaviour {

    public Image Icon;
    public Text Value;
    public Text ChangeValue;

    public void Set(Sprite s, float value, float changeValue)
    {
        if(s != null)
        {
            Icon.sprite = s;
        }

        Value.text = value.ToString("0.#");
        // A zero change leaves the change label unchanged, since only Hide deactivates it. Values
        // print with at most one decimal, so 2.46 shows as 2.5.
        if(changeValue != 0f)
        {
            ChangeValue.gameObject.SetActive(true);
            ChangeValue.text = changeValue.ToString("+0.#;-0.#");
        }
    }

    public void Hide()
    {
        ChangeValue.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

}
