/*
 * Toggles the game pause and shows the matching icon. The sprite changes from the
 * PauseStateChanged event rather than in OnClick. Awake calls the handler once so the icon matches
 * the state at load.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PlayButton : MonoBehaviour
{
    public Sprite PauseSprite;
    public Sprite UnpauseSprite;

    public Image Image;
    private Button m_button;

	void Awake ()
	{
        GameController.PauseStateChanged += PauseStateChanged;
	    m_button = GetComponent<Button>();
        m_button.onClick.AddListener(OnClick);
        PauseStateChanged();
	}

    void OnDestroy()
    {
        GameController.PauseStateChanged -= PauseStateChanged;
    }

    void OnClick()
    {
        if (GameController.Paused)
        {
           GameController.Unpause();
        }
        else
        {
            GameController.Pause();            
        }
    }

    void PauseStateChanged()
    {
        Image.sprite = GameController.Paused ?  UnpauseSprite : PauseSprite;
    }

}
