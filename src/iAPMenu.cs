/*
 * Handles in-app purchase results for the diamond packs. A successful purchase is consumed,
 * credited by product id, saved and reported to analytics. A failed one opens a notification
 * popup.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using GameAnalyticsSDK;
using Debug = UnityEngine.Debug;

public class iAPMenu : MenuBehaviour
{
	void Awake () {

	    UM_InAppPurchaseManager.Client.OnPurchaseFinished += ClientOnOnPurchaseFinished;
	}

    void OnDestroy()
    {
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= ClientOnOnPurchaseFinished;
    }

    void ClientOnOnPurchaseFinished(UM_PurchaseResult umPurchaseResult)
    {
        if (umPurchaseResult.isSuccess)
        {
            // Consumed before crediting, so the pack can be bought again.
            UM_InAppPurchaseManager.Client.Consume(umPurchaseResult.product);

            switch (umPurchaseResult.product.id)
            {
                case "diamonds_100":
                    MonoBehaviourSingleton<GameController>.Instance.AddDiamonds(100);                    
                    break;

                case "diamonds_300":
                    MonoBehaviourSingleton<GameController>.Instance.AddDiamonds(300);              
                    break;

                case "diamonds_700":
                    MonoBehaviourSingleton<GameController>.Instance.AddDiamonds(700);                    
                    break;

                case "diamonds_1700":
                    MonoBehaviourSingleton<GameController>.Instance.AddDiamonds(1700);                    
                    break;

                case "diamonds_5000":
                    MonoBehaviourSingleton<GameController>.Instance.AddDiamonds(5000);                    
                    break;

                case "diamonds_13000":
                    MonoBehaviourSingleton<GameController>.Instance.AddDiamonds(13000);                    
                    break;


                default:
                    Debug.LogWarning("Wrong product " + umPurchaseResult.product.id);
                    break;
            }
            // Set after every successful purchase, including unknown ids that only log a warning,
            // and saved with the game state right after.
            ObscuredPrefs.SetBool("noad", true);
            MonoBehaviourSingleton<GameController>.Instance.SaveGame();
            // The price is sent in hundredths and labelled USD, e.g. 2.5 becomes 250.
            GameAnalytics.NewBusinessEvent("USD", (int)(umPurchaseResult.product.ActualPriceValue*100), umPurchaseResult.product.DisplayName, umPurchaseResult.product.id, "iAPMenu");
        }
        else
        {
            // Opens with a close button; the response code goes only to the log.
            var menu = MenuController.Open<NotifictionPopupMenu>();
            menu.Set("PURCHASE FAILED");
            Debug.LogWarning("PURCHASE FAILED (" + umPurchaseResult.ResponceCode + ")");
        }
    }	
}
