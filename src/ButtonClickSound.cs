/*
 * Plays the sound named ButtonClick through the AudioController singleton whenever the Button on
 * the same object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonClickSound : MonoBehaviour
{
    public void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        MonoBehaviourSingleton<AudioController>.Instance.PlaySound("ButtonClick");
    }
}
