/*
 * Marks one weapon placement surface: a flag side plus start and end bounds along it.
 */
using System;
using UnityEngine;

public class WeaponSurface : MonoBehaviour
{
    [Flags]
    public enum SurfaceType
    {
        Top = 1 << 0,
        Bottom = 1 << 1,
        Left = 1 << 2,
        Right = 1 << 3
    }

    public SurfaceType Type;
    public Vector2 SurfaceStart;
    public Vector2 SurfaceEnd;
}
