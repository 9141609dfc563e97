using System;
using UnityEngine;

public class WeaponSurface : MonoBehaviour
{
    /// <summary>
    /// The values 1, 2, 4, 8 are distinct bits, so allowed surfaces combine.
    /// </summary>
    [Flags]
    public enum SurfaceType
    {
        Top = 1 << 0,
        Bottom = 2 << 0,
        Left = 4 << 0,
        Right = 8 << 0
    }

    public SurfaceType Type;
    public Vector2 SurfaceStart;
    public Vector2 SurfaceEnd;
}
