// Stands in for Stan's Assets (Ultimate Mobile / iOS Native): singletons, local notifications and in-app billing.
using System;
using System.Collections.Generic;
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace SA.Common.Pattern
{
    public static class Singleton<T> where T : class, new()
    {
        private static readonly Lazy<T> m_instance = new Lazy<T>(() => new T());

        public static T Instance
        {
            get { return m_instance.Value; }
        }
    }
}

public class ISN_LocalNotificationsController
{
    public void RequestNotificationPermissions()
    {
        // Only logs; the real controller asks iOS for permission.
        Debug.Log("Notification permissions requested");
    }
}

/// <summary>
/// Records scheduled local notifications; nothing is shown.
/// </summary>
public class UM_NotificationController
{
    private int m_lastId;

    /// <summary>The scheduled notifications as "title - message in N s".</summary>
    internal List<string> Scheduled { get; } = new List<string>();

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        m_lastId++;
        // Only recorded; nothing appears when the time is up, unlike a real local notification.
        Scheduled.Add(title + " - " + message + " in " + seconds + " s");
        Debug.Log("Notification scheduled: " + Scheduled[Scheduled.Count - 1]);
        return m_lastId;
    }

    public void CancelAllLocalNotifications()
    {
        Debug.Log("Notifications cancelled: " + Scheduled.Count);
        Scheduled.Clear();
    }
}

/// <summary>
/// The store. Purchases answer unpaid; only a test that sets PaidForTests gets paid answers.
/// </summary>
public static class UM_InAppPurchaseManager
{
    internal static bool PaidForTests;

    private static readonly UM_InAppClient m_client = new UM_InAppClient();

    public static UM_InAppClient Client
    {
        get { return m_client; }
    }

    public static List<UM_InAppProduct> InAppProducts { get; set; } = new List<UM_InAppProduct>();
}

public class UM_InAppClient
{
    private const int UnpaidCode = 1;
    private const int UnknownProductCode = 4;

    private readonly List<UM_InAppProduct> m_consumed = new List<UM_InAppProduct>();

    internal UM_InAppClient()
    {
    }

    public event Action<UM_BillingConnectionResult> OnServiceConnected;
    public event Action<UM_PurchaseResult> OnPurchaseFinished;

    public bool IsConnected { get; private set; }

    internal List<UM_InAppProduct> Consumed
    {
        get { return m_consumed; }
    }

    public void Connect()
    {
        // Connects at once and always succeeds, with no store behind it.
        IsConnected = true;
        OnServiceConnected?.Invoke(new UM_BillingConnectionResult { isSuccess = true });
    }

    public void Purchase(string productId)
    {
        // An unknown id answers code 4 with a null product; a known id answers code 1 unless
        // PaidForTests is set. The real client asks the store instead.
        UM_InAppProduct product = UM_InAppPurchaseManager.InAppProducts.Find(p => p.id == productId);
        UM_PurchaseResult result = new UM_PurchaseResult { product = product };
        if (product == null)
        {
            result.ResponceCode = UnknownProductCode;
            Debug.Log("Purchase failed: unknown product " + productId);
        }
        else if (UM_InAppPurchaseManager.PaidForTests)
        {
            result.isSuccess = true;
            Debug.Log("Purchase paid (test): " + productId);
        }
        else
        {
            result.ResponceCode = UnpaidCode;
            Debug.Log("Purchase not paid: " + productId);
        }
        OnPurchaseFinished?.Invoke(result);
    }

    public void Consume(UM_InAppProduct product)
    {
        m_consumed.Add(product);
        Debug.Log("Purchase consumed: " + (product != null ? product.id : "null"));
    }
}

public class UM_BillingConnectionResult
{
    public bool isSuccess { get; internal set; }
}

public class UM_PurchaseResult
{
    public bool isSuccess { get; internal set; }
    public UM_InAppProduct product { get; internal set; }
    public int ResponceCode { get; internal set; }
}

public class UM_InAppProduct
{
    public string id { get; set; }
    public string DisplayName { get; set; }
    public float ActualPriceValue { get; set; }
}
