/*
 * Popup that offers a money amount in exchange for diamonds. Set stores the amount and a close
 * callback and shows both prices. Pressing exchange either moves the currencies and closes, or
 * closes all menus and opens the purchase menu. OnClose passes the outcome to the callback. OnOpen
 * clears every callback, so Set must run after opening for its callback to survive.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExchangeDiamondsPopupMenu : MenuBehaviour
{
    System.Action m_onSuccess;
    System.Action m_onFailure;
    System.Action<bool> m_onClose;
    int m_moneyAmount;
    int m_diamondsAmount;
    bool m_isSuccess;

    [SerializeField]
    Text m_moneyText;
    [SerializeField]
    Text m_diamondsText;

    public void Set(int MoneyAmount, System.Action<bool> OnClose = null)
    {
        m_onClose = OnClose;
        m_moneyAmount = MoneyAmount;
        // The money amount is divided by the exchange rate and rounded up to give the diamond
        // price.
        m_diamondsAmount = Mathf.CeilToInt(m_moneyAmount / GameController.DiamondsToMoneyExchangeRate);
        // The "#" format prints zero as an empty string, so a zero amount shows nothing.
        m_moneyText.text = string.Format("{0:#;-#}", m_moneyAmount);
        m_diamondsText.text = string.Format("{0:#;-#}", m_diamondsAmount);
    }

    public void OnExchangeButtonPress()
    {
        if (MonoBehaviourSingleton<GameController>.Instance.Diamonds >= m_diamondsAmount)
        {
            m_isSuccess = true;
            MonoBehaviourSingleton<GameController>.Instance.Diamonds -= m_diamondsAmount;
            MonoBehaviourSingleton<GameController>.Instance.Money += m_moneyAmount;
            if (m_onSuccess != null)
            {
                m_onSuccess();
            }
            MenuController.Close();
        }
        else
        {
            m_isSuccess = false;
            if (m_onFailure != null)
            {
                m_onFailure();
            }
            // On failure every menu is closed, so the close callback receives false before the
            // purchase menu opens.
            MenuController.CloseAll();
            MenuController.Open<iAPMenu>(true);
        }
    }

    public override void OnOpen()
    {
        m_isSuccess = false;
        m_onSuccess = null;
        m_onFailure = null;
        m_onClose = null;
    }

    public override void OnClose()
    {
        if (m_onClose != null)
        {
            m_onClose(m_isSuccess);
        }
    }
}
