/*
 * Plate release bit flags, three translations and three rotations, which combine with bitwise OR.
 */
using System;

namespace IXRARIX.FEA.Model
{
    [Flags]
    public enum PlateReleases
    {
        /// <summary>
        /// Zero means no flag is set; each other member takes its own bit.
        /// </summary>
        None = 0,
        Dx = 1 << 0,
        Dy = 1 << 1,
        Dz = 1 << 2,
        Rx = 1 << 3,
        Ry = 1 << 4,
        Rz = 1 << 5
    }
}
