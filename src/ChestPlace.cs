/*
 * A slot that shows a countdown while its chest unlocks. Each place creates its own copy of a
 * timer Text prefab, which is loaded once from Resources and kept in a static field. Update hides
 * the timer when the slot is empty, not unlocking or ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestPlace : MonoBehaviour
{
    public Chest Chest;
    public Text TimerText;
    private static Text m_chestTimerPrefab = null;
	
    private void Awake()
    {
        if (m_chestTimerPrefab == null)
        {
            m_chestTimerPrefab = Resources.Load("Prefabs/ChestTimer", typeof(Text)) as Text;
        }

        TimerText = GameObject.Instantiate(m_chestTimerPrefab, transform, false);
        TimerText.gameObject.SetActive(false);
    }

	void Update ()
    {		
        if (Chest != null)
        {
            if (!Chest.AvailableToOpen && Chest.Unlocking)
            {
                if (!TimerText.gameObject.activeSelf)
                {
                    TimerText.gameObject.SetActive(true);
                }
                // Formats the time left as hours, minutes and seconds, so 1:05:09 left shows
                // 01:05:09. The text is set only when it changes.
                string t = string.Format("{0:hh\\:mm\\:ss}", Chest.OpenTimeLeft);
                if (TimerText.text != t)
                {
                    TimerText.text = t;
                }
            }
            else if (TimerText.gameObject.activeSelf)
            {
                TimerText.gameObject.SetActive(false);
            }
        }
        else if (TimerText.gameObject.activeSelf)
        {
            TimerText.gameObject.SetActive(false);
        }
    }
}
