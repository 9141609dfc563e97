/*
 * Saves the slider value under "Volume" on each change; the saved value, default 0, loads after
 * the listener is added.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Slider))]
public class VolumeSlider : MonoBehaviour
{
    private Slider m_slider;

	void Awake () 
    {
        m_slider = GetComponent<Slider>();
        m_slider.onValueChanged.AddListener(OnValueChanged);

        m_slider.value = PlayerPrefs.GetFloat("Volume", 0);
	}

    void OnValueChanged(float v)
    {
        PlayerPrefs.SetFloat("Volume", v);
    }
	
}
