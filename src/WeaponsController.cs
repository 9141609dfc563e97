/*
 * Holds weapon prototypes, one pending unbuilt weapon and the drag-to-place flow for weapons
 * parented under this object. Update reads mouse clicks: a press in paused edit mode raycasts to
 * select a weapon, and a release after MoveSelected either builds it or puts it back. While a move
 * runs, FixedUpdate snaps the weapon to the nearest allowed WeaponSurface through MoveWeapon and
 * stores in m_allowPlace whether it may be placed, which Update reads on release. Built weapons
 * are found by scanning children, so every placed weapon must stay parented here; OnLoad recreates
 * them from save data and OnGameReset destroys them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;

public class WeaponsController : MonoBehaviourSingleton<WeaponsController>, ILoadGameHandler, IResetGameHandler
{
    /// <summary>
    /// Prototypes that Create and CreateRandomWeaponByGrade instantiate from; filled by OnValidate
    /// in the editor.
    /// </summary>
    public List<Weapon> AllWeapons = new List<Weapon>();

    public Transform WeaponSpawnPosition;
    public Transform UnbuildedHighlight;
    /// <summary>
    /// At most one pending weapon; set by AddUnbuildedWeapon, cleared when it gets built or
    /// destructed.
    /// </summary>
    private Weapon m_unbuildedWeapon;

    public Weapon SelectedWeapon;
    /// <summary>
    /// True from MoveSelected until the mouse is released; gates both FixedUpdate snapping and
    /// Update's release handling.
    /// </summary>
    private bool m_moveSelected;
    /// <summary>
    /// Pose captured in MoveSelected, restored when a built weapon is dropped on an invalid spot.
    /// </summary>
    private Vector3 m_prevPosition = Vector3.zero;
    private Quaternion m_prevRotation = Quaternion.identity;
    /// <summary>
    /// Recomputed every physics step during a move and read once on mouse release.
    /// </summary>
    private bool m_allowPlace;

    public SpriteRenderer RadiusCircle;

    public void OnValidate()
    {
        // Runs only in the editor outside play mode; FindObjectsOfTypeAll also returns loaded
        // assets, so prefabs end up in the list.
        if (!Application.isPlaying && Application.isEditor)
        {
            var res = Resources.FindObjectsOfTypeAll<Weapon>();
            AllWeapons.Clear();
            foreach (var item in res)
            {
                AllWeapons.Add(item);
            }
        }
    }

    void Start()
    {
        RadiusCircle.gameObject.SetActive(false);
    }

    public void OnGameReset()
    {
        var buildedWeapons = new List<Weapon>();
        // Includes inactive children, so every weapon under this object is destroyed, built or
        // not.
        GetComponentsInChildren(true, buildedWeapons);
        foreach (var weapon in buildedWeapons)
        {
            Destroy(weapon.gameObject);
        }
    }

    public Weapon CreateRandomWeaponByGrade(int grade)
    {
        // Grade is compared as an int; a missing grade logs a warning and returns null.
        var weapons = AllWeapons.FindAll(w => (int)w.Params.Grade == grade);
        if (weapons.Count == 0)
        {
            Debug.LogWarning("Can't create weapon with grade " + grade);
            return null;
        }

        // Integer Random.Range excludes the max, so the index stays within 0 to Count - 1.
        var prototype = weapons[UnityEngine.Random.Range(0, weapons.Count)];
        var weapon = Instantiate(prototype);
        // Copies the prototype name so the instance does not carry Unity's "(Clone)" suffix.
        weapon.name = prototype.name;
        return weapon;
    }

    public Weapon Create(string name, WeaponParams parameters = null)
    {
		// Matches on the Name property and takes the first hit.
		var protoype = AllWeapons.Find(o => o.Name == name);
		if (protoype != null)
		{
			var weapon = Instantiate(protoype);
			weapon.name = protoype.Name;
			// With null parameters the instance keeps the Params it got from instantiation.
			if (parameters != null)
			{
				weapon.Params = new WeaponParams(parameters);
			}
            return weapon;
		}

        Debug.LogWarning("Can't create weapon! Name: " + name);
        return null;
    }

    public void AddUnbuildedWeapon(Weapon w)
    {
        // Replaces the pending reference without destroying any earlier one, then parks the weapon
        // at the spawn point, rotated 90 degrees, with collider and physics on so selection and
        // overlap checks can see it.
        m_unbuildedWeapon = w;
        w.Builded = false;
        w.transform.parent = transform;
        w.transform.position = WeaponSpawnPosition.position;
        w.transform.localScale = Vector3.one;
        w.transform.rotation = Quaternion.Euler(0, 0, 90);
        w.gameObject.layer = LayerMask.NameToLayer("Weapon");
        w.Collider.enabled = true;
        w.Rigidbody2D.simulated = true;
        UnbuildedHighlight.gameObject.SetActive(true);
        UnbuildedHighlight.position = w.transform.position;

        // GetComponentsInChildren includes the root itself, so the root also lands on the Weapon
        // layer unless it carries one of the special names.
        var childs = w.gameObject.GetComponentsInChildren(typeof (Transform), true);
        foreach (var child in childs)
        {
            // Only SelectCollider children can be hit by CastRay, which masks on that layer alone.
            if (child.gameObject.name == "SelectCollider")
            {
                child.gameObject.layer = LayerMask.NameToLayer("SelectCollider");
            }
            else if (child.gameObject.name == "Range")
            {
                // Keeps the range child off the Weapon layer so FixedUpdate's Weapon overlap test
                // does not count it.
                child.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            }
            else
            {
                child.gameObject.layer = LayerMask.NameToLayer("Weapon");
            }
        }

        GameController.Instance.SetEditMode(true);
    }

    public List<Weapon> GetBuildedWeapons()
    {
        // Scans children including inactive ones on every call; only the Builded flag decides
        // membership.
        return GetComponentsInChildren<Weapon>(true).Where(x => x.Builded).ToList();
    }

    public int GetWeaponCountByType(Weapon w)
    {
        return GetWeaponCountByType(w.Name);
    }

    public int GetWeaponCountByType(string name)
    {
        return GetBuildedWeapons().Count(x => x.Name == name && x.Builded);
    }

    public bool HaveUnbuildedWeapons()
    {
        return m_unbuildedWeapon != null;
    }

    public Weapon UnbuildedWeapon()
    {
        return m_unbuildedWeapon;
    }

    #region MonoBehaviour

    void Update()
    {
        // Selection starts only when paused, in edit mode and with nothing selected; Camera.main
        // is checked because CastRay uses it.
        if (Input.GetMouseButtonDown(0) && GameController.Paused && GameController.IsEditMode)
        {
            if (SelectedWeapon == null && Camera.main != null)
            {
                CastRay();
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // A release does nothing unless MoveSelected started a move.
            if (m_moveSelected)
            {
                if (m_allowPlace)
                {
                    AudioController.Instance.PlaySound("WeaponBuild");
                    // A weapon that is already built just stays at its new pose; only an unbuilt
                    // one is charged through BuildSelected.
                    if (!SelectedWeapon.Builded)
                    {
                        BuildSelected();
                        if (SelectedWeapon == m_unbuildedWeapon)
                        {
                            // Clearing the pending slot lets AddUnbuildedWeapon take a new weapon.
                            m_unbuildedWeapon = null;
                        }
                    }
                }
                else
                {
                    // Invalid drop: an unbuilt weapon goes back to the spawn point with its
                    // highlight, and a built one gets its saved pose back.
                    if (!SelectedWeapon.Builded)
                    {
                        SelectedWeapon.transform.position = WeaponSpawnPosition.position;
                        SelectedWeapon.transform.rotation = Quaternion.Euler(0, 0, 90);
                        UnbuildedHighlight.gameObject.SetActive(true);
                        UnbuildedHighlight.position = SelectedWeapon.transform.position;
                    }
                    else
                    {
                        SelectedWeapon.transform.position = m_prevPosition;
                        SelectedWeapon.transform.rotation = m_prevRotation;
                    }
                }

                UnselectWeapon();
            }
        }
    }

    void FixedUpdate()
    {
        // Runs in the physics step so IsTouchingLayers reflects contacts at the snapped pose.
        if (m_moveSelected)
        {
            var surface = MoveWeapon();

            // GetNearestSurface already filters by the same mask, so the flag test can fail only
            // on MoveWeapon's Bottom fallback when no surface was found.
            if (SelectedWeapon.Collider.IsTouchingLayers(LayerMask.GetMask("Weapon")) || (surface & SelectedWeapon.Params.Surfaces) == 0)
            {
                m_allowPlace = false;
                SelectedWeapon.SetDisallowColor();
            }
            else
            {
                m_allowPlace = true;
                SelectedWeapon.SetAllowColor();
            }
        }
    }

    #endregion

    #region Select

    private void CastRay()
    {
        // The loop breaks after the first hit, so only that one intersection is tried; if it has
        // no Weapon, nothing is selected.
        var raycasts = Physics2D.GetRayIntersectionAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100, LayerMask.GetMask("SelectCollider"));
        foreach (var raycast in raycasts)
        {
            var w = raycast.transform.GetComponent<Weapon>();
            if (w != null)
            {
                SelectWeapon(w);
                SelectableUI.Instance.Set(w);
            }
            break;
        }
    }

    public void SelectWeapon(Weapon w)
    {
        SelectedWeapon = w;
        SelectedWeapon.SetAllowColor();

        // The circle shows only when the range exceeds 1.5 and scales linearly with it, e.g. range
        // 3 gives 0.1960518 * 3 = 0.5881554.
        if (w.Params.GetParameter(ParameterType.ActivationRange) > 1.5f)
        {
            RadiusCircle.gameObject.SetActive(true);
            RadiusCircle.transform.position = w.transform.position;
            RadiusCircle.transform.localScale = new Vector3(0.1960518f, 0.1960518f, 0.1960518f) * w.Params.GetParameter(ParameterType.ActivationRange);
        }
    }

    public void UnselectWeapon()
    {
        // Does nothing when nothing is selected; otherwise it ends any move and hides the circle.
        if (SelectedWeapon != null)
        {
            SelectedWeapon.ResetColor();
            m_allowPlace = false;
            m_moveSelected = false;
            m_prevPosition = Vector3.zero;
            m_prevRotation = Quaternion.identity;
            SelectedWeapon = null;

            RadiusCircle.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Actions with selected

    public void BuildSelected()
    {
        // Price and Gears are cast to int before use, so fractional parts are dropped.
        MonoBehaviourSingleton<GameController>.Instance.Money -= (int)SelectedWeapon.Params.Price;
        MonoBehaviourSingleton<GameController>.Instance.UsedGears += (int)SelectedWeapon.Params.Gears;
        // GetBuildedWeapons filters on this flag.
        SelectedWeapon.Builded = true;

        GameAnalytics.NewDesignEvent("Weapon:Build:" + SelectedWeapon.Params.Grade);
    }

    public void DestructSelected()
    {
        // Frees the pending slot so a new unbuilt weapon can be added.
        if (SelectedWeapon == m_unbuildedWeapon)
        {
            UnbuildedHighlight.gameObject.SetActive(false);
            m_unbuildedWeapon = null;
        }

        if (SelectedWeapon.Builded)
        {
            // Gears are given back only for a built weapon.
            MonoBehaviourSingleton<GameController>.Instance.UsedGears -= (int)SelectedWeapon.Params.Gears;
            AudioController.Instance.PlaySound("WeaponDestruct");
        }

        // Kept in a local because UnselectWeapon sets SelectedWeapon to null.
        var weapon = SelectedWeapon;
        SelectedWeapon.Builded = false;

        UnselectWeapon();

        WeaponWorkshopMenu.Instance.AddWeapon(weapon);
    }

    public void MoveSelected()
    {
        m_moveSelected = true;

        if (SelectedWeapon == m_unbuildedWeapon)
        {
            // The highlight marks the spawn point only while the pending weapon sits there.
            UnbuildedHighlight.gameObject.SetActive(false);
        }

        m_prevPosition = SelectedWeapon.transform.position;
        m_prevRotation = SelectedWeapon.transform.rotation;
    }

    /// <summary>
    /// Clamps the cursor along the nearest allowed surface, pushes it out from the surface by
    /// GetBaseOffset().x and sets the z rotation for that side; returns the side used.
    /// </summary>
    private WeaponSurface.SurfaceType MoveWeapon()
    {
        // The depth -camera.z is the camera's distance to the z = 0 plane, e.g. a camera at z =
        // -10 gives 10.
        var worldPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,
            -Camera.main.gameObject.transform.position.z));
        worldPos.z = 0;

        var surface = WeaponSurfaces.GetNearestSurface(worldPos, SelectedWeapon.Params.Surfaces);
        if (surface == null)
        {
			Debug.Log ("Not found nearest surface");
            // Leaves the weapon where it is and reports Bottom.
            return WeaponSurface.SurfaceType.Bottom;
        }

        var newRotation = SelectedWeapon.transform.rotation;

        switch (surface.Type)
        {
            case WeaponSurface.SurfaceType.Top:
                // Bounds come from the first registered surface of this type through GetSurface;
                // for Top and Bottom, SurfaceStart.x and SurfaceEnd.x are world x values.
                var wsurface = WeaponSurfaces.GetSurface(WeaponSurface.SurfaceType.Top);
                if (worldPos.x < wsurface.SurfaceStart.x)
                {
                    worldPos.x = wsurface.SurfaceStart.x;
                }
                else if (wsurface.SurfaceEnd.x < worldPos.x)
                {
                    worldPos.x = wsurface.SurfaceEnd.x;
                }

                worldPos.y = wsurface.transform.position.y + SelectedWeapon.GetBaseOffset().x;

                // Only z changes: -90 on Top, 90 on Bottom, 0 on Left, 180 on Right.
                newRotation = Quaternion.Euler(SelectedWeapon.transform.rotation.eulerAngles.x, SelectedWeapon.transform.rotation.eulerAngles.y, -90);
                break;
            case WeaponSurface.SurfaceType.Bottom:
                wsurface = WeaponSurfaces.GetSurface(WeaponSurface.SurfaceType.Bottom);
                if (worldPos.x < wsurface.SurfaceStart.x)
                {
                    worldPos.x = wsurface.SurfaceStart.x;
                }
                else if (wsurface.SurfaceEnd.x < worldPos.x)
                {
                    worldPos.x = wsurface.SurfaceEnd.x;
                }

                worldPos.y = wsurface.transform.position.y - SelectedWeapon.GetBaseOffset().x;

                newRotation = Quaternion.Euler(SelectedWeapon.transform.rotation.eulerAngles.x, SelectedWeapon.transform.rotation.eulerAngles.y, 90);
                break;
            case WeaponSurface.SurfaceType.Left:
                wsurface = WeaponSurfaces.GetSurface(WeaponSurface.SurfaceType.Left);
                // For Left and Right the y bounds are offsets from the surface position, e.g. y =
                // 2 with start -3 and end 3 clamps to -1 through 5.
                if (worldPos.y < wsurface.SurfaceStart.y + wsurface.transform.position.y)
                {
                    worldPos.y = wsurface.SurfaceStart.y + wsurface.transform.position.y;
                }
                else if (wsurface.SurfaceEnd.y + wsurface.transform.position.y < worldPos.y)
                {
                    worldPos.y = wsurface.SurfaceEnd.y + wsurface.transform.position.y;
                }

                worldPos.x = wsurface.transform.position.x - SelectedWeapon.GetBaseOffset().x;

                newRotation = Quaternion.Euler(SelectedWeapon.transform.rotation.eulerAngles.x, SelectedWeapon.transform.rotation.eulerAngles.y, 0);
                break;
            case WeaponSurface.SurfaceType.Right:
                wsurface = WeaponSurfaces.GetSurface(WeaponSurface.SurfaceType.Right);
                if (worldPos.y < wsurface.SurfaceStart.y + wsurface.transform.position.y)
                {
                    worldPos.y = wsurface.SurfaceStart.y + wsurface.transform.position.y;
                }
                else if (wsurface.SurfaceEnd.y + wsurface.transform.position.y < worldPos.y)
                {
                    worldPos.y = wsurface.SurfaceEnd.y + wsurface.transform.position.y;
                }

                worldPos.x = WeaponSurfaces.GetSurface(WeaponSurface.SurfaceType.Right).transform.position.x + SelectedWeapon.GetBaseOffset().x;

                newRotation = Quaternion.Euler(SelectedWeapon.transform.rotation.eulerAngles.x, SelectedWeapon.transform.rotation.eulerAngles.y, 180);
                break;
        }

        SelectedWeapon.transform.position = worldPos;
        SelectedWeapon.transform.rotation = newRotation;
        // Keeps the range circle centred on the weapon while it moves.
        RadiusCircle.transform.position = worldPos;

        return surface.Type;
    }

    #endregion

    #region Save & Load

    public void OnLoad(GameSaveData data)
    {
        // Names with no prototype are skipped after Create logs a warning.
        foreach (var weaponData in data.BuildedWeapons)
        {
            var weapon = Create(weaponData.Name, weaponData.Params);
            if (weapon == null) continue;
            // Parenting here keeps the weapon visible to GetBuildedWeapons; position and rotation
            // are then set in world space.
            weapon.transform.SetParent(transform, false);
            // Set directly rather than through BuildSelected, so Money and UsedGears stay
            // unchanged.
            weapon.Builded = true;
            weapon.transform.position = weaponData.Position;
            weapon.transform.rotation = weaponData.Rotation;
        }
    }

    #endregion
}
