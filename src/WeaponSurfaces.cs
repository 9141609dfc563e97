/*
 * Gathers every WeaponSurface under this object into a static list in Awake, then answers static
 * queries from any caller: an exact-type lookup and a nearest-surface search filtered by a flag
 * mask. Both queries iterate m_surfaces, so they assume Awake has already run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponSurfaces : MonoBehaviour
{
    private static List<WeaponSurface> m_surfaces = null;

    private void Awake()
    {
        m_surfaces = GetComponentsInChildren<WeaponSurface>().ToList();
    }

    public static WeaponSurface GetSurface(WeaponSurface.SurfaceType t)
    {
        foreach (var surface in m_surfaces)
        {
            // Plain equality, so a combined flag value only matches a surface whose Type is
            // exactly that value.
            if (surface.Type == t)
            {
                return surface;
            }
        }

        return null;
    }

    public static WeaponSurface GetNearestSurface(Vector3 pos, WeaponSurface.SurfaceType allowedSurfaces)
    {
        WeaponSurface surface = null;

        foreach (var s in m_surfaces)
        {
            if ((allowedSurfaces & s.Type) == 0)
            {
                continue;
            }

            surface = NearestSurface(s, surface, pos);
        }

        return surface;
    }

    private static WeaponSurface NearestSurface(WeaponSurface next, WeaponSurface prev, Vector3 pos)
    {
        if (prev == null)
        {
            return next;
        }

        var nextDistance = Vector3.Distance(next.transform.position, pos);
        var prevDistance = Vector3.Distance(prev.transform.position, pos);

        // Switches only if next is more than 2.7 units closer than the current pick, e.g. prev 5
        // and next 2 gives 3, so next wins; next at 3 keeps prev, so list order biases close
        // cases.
        if (prevDistance - nextDistance > 2.7)
        {
            return next;
        }
        return prev;
    }
}
