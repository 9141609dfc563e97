/*
 * Fills an Image by the given progress; Unity clamps fillAmount to 0–1.
 */
using UnityEngine;
using UnityEngine.UI;

public class CooldownBar : MonoBehaviour
{
    [SerializeField]
    private Image CooldownImage;

    public void SetProgress(float progress)
    {
        CooldownImage.fillAmount = progress;
    }
}
