/*
 * Menu that shows one chest in a 3D preview panel and drives its unlocking and opening.
 * PreviewChest moves the chest into the panel on the UI layer. While the chest unlocks, Update
 * shows the remaining time and the diamond price. The buttons start unlocking, pay diamonds, or
 * play a reward video that skips 20 minutes. Clicking an available chest opens it, grants
 * currencies and then steps through its weapons one per click via NextWeapon. OnClose returns an
 * unopened chest, or hands out every remaining weapon of an opened one and saves. PreviewChest
 * must run before clicks or buttons, which use m_currentChest without a null check.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GoogleMobileAds.Api;

public class ChestPreviewMenu : MenuBehaviour, IPointerClickHandler
{
    [SerializeField]
    CanvasElement3D PreviewPanel;
    [SerializeField]
    ParticleSystem m_openPS;

    Chest m_currentChest;

    public ChestPreviewWeaponElement WeaponPreview;

    public Transform InfoPanel;
    public Text InfoTimer;

    public Button OpenWithDiamondsButton;
    public Text OpenWithDiamondsButtonDimondsCount;

    public Button UnlockButton;
    public Text UnlockButtonText;

    public Button SkipWithADButton;

    void Awake()
    {
        OpenWithDiamondsButton.onClick.AddListener(OpenWithDiamondsButtonPress);
        SkipWithADButton.onClick.AddListener(SkipWithADButtonPress);
        UnlockButton.onClick.AddListener(StartUnlocking);
    }

    public void OnEnable()
    {
        // The button appears only if a video is already loaded; RewardVideoOnOnAdLoaded shows it
        // later otherwise. Both subscriptions are removed in OnDisable.
        SkipWithADButton.gameObject.SetActive(AdController.RewardVideo.IsLoaded());
        AdController.RewardVideo.OnAdLoaded += RewardVideoOnOnAdLoaded;
        AdController.RewardVideo.OnAdRewarded += RewardVideoOnOnAdRewarded;
    }

    public void OnDisable()
    {
        AdController.RewardVideo.OnAdLoaded -= RewardVideoOnOnAdLoaded;
        AdController.RewardVideo.OnAdRewarded -= RewardVideoOnOnAdRewarded;
    }

    public void PreviewChest(Chest c)
    {
        m_currentChest = c;
        c.transform.parent = PreviewPanel.transform;
        // The position and scale are reset after reparenting, so the chest sits at the panel's
        // origin whatever its previous placement.
        c.transform.localPosition = Vector3.zero;
        c.transform.rotation = Quaternion.Euler(-10.0f, -20.0f, 3.0f);
        c.transform.localScale = Vector3.one;
        PreviewPanel.SetTransformWithMeshes(c.transform);
        // The chest and every child go onto the UI layer while previewed; OnClose puts them back
        // on the Chest layer.
        m_currentChest.gameObject.layer = LayerMask.NameToLayer("UI");
        foreach (var trans in m_currentChest.gameObject.GetComponentsInChildren(typeof(Transform)))
        {
            trans.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        // Minutes are shown as hours with at most one decimal: 90 gives "UNLOCK 1.5H" and 120
        // gives "UNLOCK 2H".
        UnlockButtonText.text = string.Format("UNLOCK {0:0.#}H", m_currentChest.MinutesToOpen / 60.0f);
    }

    public override void OnClose()
    {
        base.OnClose();
        m_currentChest.gameObject.layer = LayerMask.NameToLayer("Chest");
        foreach (var trans in m_currentChest.gameObject.GetComponentsInChildren(typeof(Transform)))
        {
            trans.gameObject.layer = LayerMask.NameToLayer("Chest");
        }
        if (!m_currentChest.IsOpen)
        {
            MonoBehaviourSingleton<ChestController>.Instance.PlaceChest(m_currentChest);
        } else
        {
            MonoBehaviourSingleton<ChestController>.Instance.DestroyChest(m_currentChest);
            // Each NextWeapon call stores the previewed weapon in the workshop and previews the
            // next one. The extra call after the loop stores the last weapon and leaves the
            // preview empty.
            while (m_currentChest.ItemsCount > 0 || m_currentChest.Weapons.Count > 0)
            {
                NextWeapon();
            }
            NextWeapon();
            MonoBehaviourSingleton<GameController>.Instance.SaveGame();
        }
        MonoBehaviourSingleton<AudioController>.Instance.GetSource("ChestWeaponOpen").Stop();
        m_currentChest = null;
        PreviewPanel.SetTransformWithMeshes(null);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The first click opens the chest. Later clicks act only once a weapon is previewed, which
        // happens 0.7 s after opening.
        if (!m_currentChest.IsOpen && m_currentChest.AvailableToOpen)
        {
            OpenChest();
            m_currentChest.IsOpen = true;
        }
        else if (m_currentChest.IsOpen && WeaponPreview.Weapon)
        {
            if (m_currentChest.ItemsCount == 0 && m_currentChest.Weapons.Count == 0)
            {
                // Closing runs OnClose, which stores the weapon still on display.
                MenuController.Close();
            }
            else
            {
                NextWeapon();
            }
        }
    }

    void OpenChest()
    {
        m_currentChest.PlayOpenAnimation();
        m_openPS.Play();
        // Money is scaled by a random factor from 0.8 to 1.15, so 100 gives 80 to 115. Diamonds
        // are scaled by 0.9 to 1.2. Convert.ToInt32 rounds to the nearest integer.
        MonoBehaviourSingleton<GameController>.Instance.AddMoney(Convert.ToInt32(m_currentChest.Money * UnityEngine.Random.Range(0.8f, 1.15f)));
        MonoBehaviourSingleton<GameController>.Instance.AddDiamonds(Convert.ToInt32(m_currentChest.Diamonds * UnityEngine.Random.Range(0.9f, 1.2f)));
        MonoBehaviourSingleton<GameController>.Instance.AddGears(m_currentChest.Gears);

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Chest:Openned:" + m_currentChest.CurrentGrade);        

        // The first weapon is delayed so the opening animation and particles play first.
        Invoke("NextWeapon", 0.7f);
    }


    void NextWeapon()
    {
        // The invoked call can fire after OnClose has cleared the chest, and then does nothing.
        if (m_currentChest == null)
        {
            return;
        }
        MonoBehaviourSingleton<AudioController>.Instance.PlaySound("ChestWeaponOpen");
        // The weapon being replaced is handed to the workshop first, so none is lost between
        // previews.
        if (WeaponPreview.Weapon != null)
        {
            WeaponWorkshopMenu.Instance.AddWeapon(WeaponPreview.Weapon);
        }
        Weapon w = null;
        // The chest's fixed weapon list is emptied before any random items are drawn.
        if (m_currentChest.Weapons.Count > 0)
        {
            w = MonoBehaviourSingleton<WeaponsController>.Instance.Create(m_currentChest.Weapons[0]);
            m_currentChest.Weapons.RemoveAt(0);
        } else if (m_currentChest.ItemsCount > 0)
        {
            m_currentChest.ItemsCount--;
            // Chances are tried from lowest to highest, with a fresh roll for each; the first
            // success sets the grade and grade 1 is the fallback. With 0.1 for grade 3 and 0.5 for
            // grade 2, the results are grade 3 at 10%, grade 2 at 0.9·0.5 = 45%, and grade 1 at
            // 45%.
            var orderedChances = m_currentChest.Chances.OrderBy(x => x.Chance);
            var grade = 1;
            foreach(var item in orderedChances)
            {
                if (UnityEngine.Random.value <= item.Chance)
                {
                    grade = item.WeaponGrade;
                    break;
                }
            }
            w = MonoBehaviourSingleton<WeaponsController>.Instance.CreateRandomWeaponByGrade(grade);
        }
        // A null weapon, when the chest is empty, hides the preview element.
        WeaponPreview.SetWeapon(w);
    }

    void Update()
    {
        if (m_currentChest != null)
        {
            // The timer panel is shown only while the chest is unlocking and not yet available.
            if (m_currentChest.AvailableToOpen || !m_currentChest.Unlocking)
            {
                if (InfoPanel.gameObject.activeSelf)
                {
                    InfoPanel.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!InfoPanel.gameObject.activeSelf)
                {
                    InfoPanel.gameObject.SetActive(true);
                }

                // TimeSpan custom format: 1 h 5 min 3 s shows as "01:05:03". The texts are
                // assigned only when they change.
                var infoTimer = string.Format("{0:hh\\:mm\\:ss}", m_currentChest.OpenTimeLeft);
                if (InfoTimer.text != infoTimer)
                {
                    InfoTimer.text = infoTimer;
                }
                // The price is one diamond per started ten minutes: 25 minutes left costs 3.
                var openWithDiamondsButtonDiamondsCount = string.Format("{0}", Mathf.CeilToInt((float)m_currentChest.OpenTimeLeft.TotalMinutes / 10));
                if (OpenWithDiamondsButtonDimondsCount.text != openWithDiamondsButtonDiamondsCount)
                {
                    OpenWithDiamondsButtonDimondsCount.text = openWithDiamondsButtonDiamondsCount;
                }
            }
           UnlockButton.gameObject.SetActive(!m_currentChest.Unlocking);
        }
    }

    public void StartUnlocking()
    {
        m_currentChest.StartUnlocking();
    }

    public void OpenWithDiamondsButtonPress()
    {
        var diamentsAmount = Mathf.CeilToInt((float)m_currentChest.OpenTimeLeft.TotalMinutes / 10);
        if (MonoBehaviourSingleton<GameController>.Instance.Diamonds >= diamentsAmount)
        {
            MonoBehaviourSingleton<GameController>.Instance.Diamonds -= diamentsAmount;
            m_currentChest.SkipMinutes(0);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Chest:OpenWithDiamonds");
        }
        else
        {
            // When diamonds are short, the purchase menu opens instead.
            MenuController.Open<iAPMenu>(true);
        }
    }

    public void SkipWithADButtonPress()
    {
        if (AdController.RewardVideo.IsLoaded())
        {
            AdController.RewardVideo.Show();
        }
        // The button hides after any press and reappears on the next ad-loaded event.
        SkipWithADButton.gameObject.SetActive(false);
    }

    private void RewardVideoOnOnAdRewarded(object sender, Reward reward)
    {
        // A reward that arrives after the menu closed finds no chest and is ignored.
        if (m_currentChest != null)
        {
            m_currentChest.SkipMinutes(20);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Chest:SkipWithAd");
        }
    }

    private void RewardVideoOnOnAdLoaded(object sender, EventArgs eventArgs)
    {
        SkipWithADButton.gameObject.SetActive(AdController.RewardVideo.IsLoaded());
    }
}
