/*
 * Purchase button for the product in ProductID. Each time it is enabled, it takes clicks only if
 * the store client is connected and the product is listed. OnClick checks the ID again before
 * purchasing.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Button))]
public class iAPButton : MonoBehaviour
{
    public string ProductID = string.Empty;
    private Button m_btn;

    void Awake()
    {
        m_btn = GetComponent<Button>();
        m_btn.onClick.AddListener(OnClick);
    }

    void OnEnable()
    {
        m_btn.interactable = UM_InAppPurchaseManager.Client.IsConnected;
        if (!UM_InAppPurchaseManager.InAppProducts.Exists(p => p.id == ProductID))
        {
            Debug.Log("Wrong ProductID " + ProductID);
            m_btn.interactable = false;
        }
    }

    void OnClick()
    {
        if (ProductID != string.Empty && UM_InAppPurchaseManager.InAppProducts.Exists(p => p.id == ProductID))
        {
            UM_InAppPurchaseManager.Client.Purchase(ProductID);
        }
    }
}
