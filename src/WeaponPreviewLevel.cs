/*
 * Weapon level display with a progress bar, an extra-progress bar and an optional "+N" level
 * increase. Start hides the container, so a Show called earlier is undone before the first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponPreviewLevel : MonoBehaviour {

    [SerializeField]
    private Transform m_container;

    [SerializeField]
    private Image m_progress;

    [SerializeField]
    private Image m_addProgress;

    [SerializeField]
    private Text m_levelText;

    [SerializeField]
    private Text m_increaseLevelText;
    
	public void Start () {

        m_container.gameObject.SetActive(false);
	}
	
    public void Show()
    {
        m_container.gameObject.SetActive(true);
    }

    public void Hide()
    {
        m_container.gameObject.SetActive(false);
    }

    public void Set(int level, float progress)
    {
        // Passing 0 clears the extra bar and hides the increase label.
        Set(level, 0, progress, 0);
    }

    public void Set(int level, int increaseLevel, float progress, float addProgress = 0)
    {
        m_progress.fillAmount = progress;
        m_addProgress.fillAmount = addProgress;
        m_levelText.text = "LEVEL " + level;

        // Only positive increases appear, e.g. Set(3, 2, 0.4f, 0.7f) shows "LEVEL 3" and "+2".
        if (increaseLevel > 0)
        {
            m_increaseLevelText.gameObject.SetActive(true);
            m_increaseLevelText.text = "+" + increaseLevel;
        }
        else
        {
            m_increaseLevelText.gameObject.SetActive(false);
        }
    }
}
