/*
 * Preview panel for the selected workshop weapon that also serves as the drop target for
 * combining. On select, it stretches the selected entry into the preview rect and fills a level
 * bar and parameter rows; on unselect, it hides them. While another entry is dragged and MouseOver
 * is set, it shows an outline and previews the stats as if combined. On release over the panel,
 * found by a UI raycast, it pays the combine price directly or through the diamond exchange popup,
 * merges the dragged weapon's params into the selected one and destroys the dragged entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WeaponWorkshopSelectedWeaponPreview : MonoBehaviour {
    [SerializeField]
    private RectTransform WeaponPreview = null;
    [SerializeField]
    private Image WeaponPreviewOutline = null;
    [SerializeField]
    private ParticleSystem OnCombinePS = null;

    [SerializeField]
    private List<VisibleParameter> m_visibleParameters = new List<VisibleParameter>();
    /// <summary>
    /// Holds one reused row per parameter type, created the first time that type is shown.
    /// </summary>
    private Dictionary<ParameterType, WeaponWorkshopPreviewParameter> m_parametersPreviews = new Dictionary<ParameterType, WeaponWorkshopPreviewParameter>();
    [SerializeField]
    private Transform PreviewParametersTransform = null;
    [SerializeField]
    private WeaponWorkshopPreviewParameter PreviewParameterPrefab = null;

    [SerializeField]
    private WeaponPreviewLevel PreviewLevel = null;

    [System.Serializable]
    public struct VisibleParameter
    {
        public ParameterType Type;
        public Sprite TypeIcon;
    }

    /// <summary>
    /// Not assigned in this class; drag highlighting reads it, while the drop decision uses
    /// CheckIsMouseOver instead.
    /// </summary>
    public bool MouseOver
    {
        get; set;
    }

    void Awake()
    {
        WeaponWorkshopElement.OnBeginDragWeapon += OnBeginDragWeapon;
        WeaponWorkshopElement.OnDragWeapon += OnDragWeapon;
        WeaponWorkshopElement.OnEndDragWeapon += OnEndDragWeapon;
        WeaponWorkshopElement.OnWeaponSelect += OnWeaponSelect;
        WeaponWorkshopElement.OnWeaponUnselect += OnWeaponUnselect;
        WeaponPreviewOutline.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        WeaponWorkshopElement.OnBeginDragWeapon -= OnBeginDragWeapon;
        WeaponWorkshopElement.OnDragWeapon -= OnDragWeapon;
        WeaponWorkshopElement.OnEndDragWeapon -= OnEndDragWeapon;
        WeaponWorkshopElement.OnWeaponSelect -= OnWeaponSelect;
        WeaponWorkshopElement.OnWeaponUnselect -= OnWeaponUnselect;
    }

    void OnWeaponSelect(WeaponWorkshopElement weaponWorkshopElement)
    {
        ((RectTransform)WeaponWorkshopElement.SelectedElement.transform).anchorMin = Vector2.zero;
        ((RectTransform)WeaponWorkshopElement.SelectedElement.transform).anchorMax = Vector2.one;
        ((RectTransform)WeaponWorkshopElement.SelectedElement.transform).offsetMax = Vector2.zero;
        ((RectTransform)WeaponWorkshopElement.SelectedElement.transform).offsetMin = Vector2.zero;
        // After the anchors and offsets above set it to stretch, the entry is reparented with its
        // local values kept, so it fills WeaponPreview.
        WeaponWorkshopElement.SelectedElement.transform.SetParent(WeaponPreview, false);
        SetSelectedWeaponParameters();
    }

    void OnWeaponUnselect(WeaponWorkshopElement element)
    {
        ClearPreviewParameters();
    }

    void OnEndDragWeapon(WeaponWorkshopElement element)
    {
        WeaponPreviewOutline.gameObject.SetActive(false);

        // A combine needs a selected weapon and the pointer over this panel at the moment of
        // release.
        if (CheckIsMouseOver() && WeaponWorkshopElement.SelectedElement != null)
        {
            var price = WeaponWorkshopElement.SelectedElement.Weapon.Params.GetCombinePrice(element.Weapon.Params);
            if (MonoBehaviourSingleton<GameController>.Instance.Money >= price)
            {
                CombineWithSelected(element);
                SetSelectedWeaponParameters();
            }
            else
            {
                var menu = MenuController.Open<ExchangeDiamondsPopupMenu>(true);
                // The popup receives only the shortfall. Parameters are refreshed even if the
                // exchange fails, which clears the combine preview.
                menu.Set(price - MonoBehaviourSingleton<GameController>.Instance.Money, result =>
                {
                    if (result)
                    {
                        CombineWithSelected(element);
                    }
                    SetSelectedWeaponParameters();
                });
            }
        }
    }

    public bool CheckIsMouseOver()
    {
        // Raycasts through all UI raycasters at the mouse position and matches this exact object,
        // not its children.
        PointerEventData pointerData = new PointerEventData(null);

        pointerData.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);

        foreach (var r in results)
        {
            if (r.gameObject == this.gameObject)
            {
                return true;
            }
        }

        return false;
    }

    void OnBeginDragWeapon(WeaponWorkshopElement element)
    {
    }

    private void CombineWithSelected(WeaponWorkshopElement element)
    {
        // The price is checked again here because the popup callback reaches this method after the
        // exchange.
        if (element != null && MonoBehaviourSingleton<GameController>.Instance.Money >= WeaponWorkshopElement.SelectedElement.Weapon.Params.GetCombinePrice(element.Weapon.Params))
        {
            MonoBehaviourSingleton<GameController>.Instance.Money -= WeaponWorkshopElement.SelectedElement.Weapon.Params.GetCombinePrice(element.Weapon.Params);
            MonoBehaviourSingleton<AudioController>.Instance.PlaySound("CombineWeapon");
            OnCombinePS.Play();

            var p = element.Weapon.Params;
            // Combine changes the selected weapon's params in place; destroying the dragged entry
            // then removes it from AllElements through its OnDestroy.
            WeaponWorkshopElement.SelectedElement.Weapon.Params.Combine(p);

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Weapon:Combined:" + WeaponWorkshopElement.SelectedElement.Weapon.Name);
            Destroy(element.gameObject);
        }
    }

    void OnDragWeapon(WeaponWorkshopElement element, Vector3 position)
    {

        // The outline toggles only when the state changes, so the combine preview is computed once
        // on entering and once on leaving.
        if (MouseOver && WeaponWorkshopElement.SelectedElement != null)
        {
            if (!WeaponPreviewOutline.gameObject.activeSelf)
            {
                WeaponPreviewOutline.gameObject.SetActive(true);
                SetSelectedWeaponParameters(element.Weapon.Params);
            }
        }
        else
        {
            if (WeaponPreviewOutline.gameObject.activeSelf)
            {
                WeaponPreviewOutline.gameObject.SetActive(false);
                SetSelectedWeaponParameters();
            }
        }
    }

    void SetSelectedWeaponParameters(WeaponParams combineParams = null)
    {
        ClearPreviewParameters();

        var selectedWeaponParams = WeaponWorkshopElement.SelectedElement.Weapon.Params;

        PreviewLevel.Show();
        // Without combineParams, exp and level stay at their current values, so the level delta
        // passed on is 0 and progress is 0.
        int exp = (int)selectedWeaponParams.Experience;
        int level = (int)selectedWeaponParams.Level;
        float progress = 0f;
        if (combineParams != null)
        {
            exp = selectedWeaponParams.GetExperinceWithCombine(combineParams);
            level = selectedWeaponParams.GetLevelByExperience(exp);
            // A level gain shows a full bar. Otherwise progress is the fraction within the level;
            // for example, exp 150 in a level spanning 100 to 200 gives 0.5.
            if (level > (int)selectedWeaponParams.Level)
            {
                progress = 1f;
            }
            else
            {
                progress = (float)(exp - selectedWeaponParams.GetLevelExp(level)) / (float)(selectedWeaponParams.GetLevelExp(level + 1) - selectedWeaponParams.GetLevelExp(level));
            }
        }
        // The current fraction through the present level, measured between this level's and the
        // next level's experience thresholds.
        float currentProgress = (float)((int)selectedWeaponParams.Experience - selectedWeaponParams.GetLevelExp((int)selectedWeaponParams.Level)) / (float)(selectedWeaponParams.GetNextLevelExp() - selectedWeaponParams.GetLevelExp((int)selectedWeaponParams.Level));
        PreviewLevel.Set((int)selectedWeaponParams.Level, level - (int)selectedWeaponParams.Level, currentProgress, progress);

        foreach (var vp in m_visibleParameters)
        {
            ParameterType type = vp.Type;

            // A row is shown only for types listed in m_visibleParameters that the weapon actually
            // has.
            if (selectedWeaponParams.Parameters.Exists(x => x.Type == type))
            {
                WeaponWorkshopPreviewParameter preview = null;
                if (m_parametersPreviews.ContainsKey(type))
                {
                    preview = m_parametersPreviews[type];
                }
                else
                {
                    preview = Instantiate(PreviewParameterPrefab, PreviewParametersTransform, false);
                    m_parametersPreviews.Add(type, preview);
                }
                preview.gameObject.SetActive(true);

                var param = selectedWeaponParams.GetParameter(type);
                var changedParam = 0f;
                // A change appears only when the combine preview reaches a different level; it
                // equals the parameter's value at that level minus its current value.
                if (combineParams != null && level != (int)selectedWeaponParams.Level)
                {
                    var c = selectedWeaponParams.GetParameterValueForLevel(type, level);
                    changedParam = c - param;
                }
                preview.Set(vp.TypeIcon, param, changedParam);
            }
        }
    }

    void ClearPreviewParameters()
    {
        // Rows are hidden rather than destroyed so the dictionary can reuse them.
        PreviewLevel.Hide();
        foreach (var p in m_parametersPreviews)
        {
            p.Value.Hide();
        }
    }

}
