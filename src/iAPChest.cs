/*
 * Button that buys a chest of the given Grade for diamonds and opens its preview. Whether it takes
 * clicks follows the diamond balance at load and on each diamond-count change.
 */
using UnityEngine;
using UnityEngine.UI;

public class iAPChest : MonoBehaviour
{
    public int DiamondsAmount;
    public Text DiamondsText;
    public Chest.Grade Grade;
    private Button m_btn;

    void Awake()
    {
        m_btn = GetComponentInChildren<Button>(true);
        m_btn.onClick.AddListener(OnButtonClick);
        m_btn.interactable = MonoBehaviourSingleton<GameController>.Instance.Diamonds >= DiamondsAmount;
        DiamondsText.text = DiamondsAmount.ToString();

        GameController.OnDiamondsCountChange += OnDiamondsCountChange;
    }

    void OnDestroy()
    {
        GameController.OnDiamondsCountChange -= OnDiamondsCountChange;
    }

    void OnDiamondsCountChange(int i)
    {
        m_btn.interactable = MonoBehaviourSingleton<GameController>.Instance.Diamonds >= DiamondsAmount;
    }

    void OnButtonClick()
    {
        // Takes the diamonds without checking the balance and relies on the button being disabled
        // when too few are held; the preview menu opens without a close button.
        MonoBehaviourSingleton<GameController>.Instance.Diamonds -= DiamondsAmount;
        Chest chest = MonoBehaviourSingleton<ChestController>.Instance.CreateChest(Grade, true);
        MenuController.Open<ChestPreviewMenu>(false).PreviewChest(chest);
    }
}
