/*
 * Source of a load case. Each member has an explicit value from 0 to 41, so a member keeps its
 * number even if members are reordered.
 */
using IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.Data.Load {
    public enum LoadSource {
        Dead_Loads = 0,

        Live_Loads = 1,

        Live_Assembly_Loads = 2,

        Roof_Loads = 3,

        Rain_Loads = 4,

        Snow_Loads = 5,

        Earth_Loads = 6,

        Fluid_Loads = 7,

        Flood_Loads = 8,

        Self_Straining_Loads = 9,

        /// <summary>
        /// Values 10 to 15 are single-axis wind directions; 16 to 27 are two-axis sign pairs, four
        /// per plane, in the order XY, YZ, ZX.
        /// </summary>
        Wind_PosX_Loads = 10,

        Wind_NegX_Loads = 11,

        Wind_PosY_Loads = 12,

        Wind_NegY_Loads = 13,

        Wind_PosZ_Loads = 14,

        Wind_NegZ_Loads = 15,

        Wind_PosXPosY_Loads = 16,

        Wind_PosXNegY_Loads = 17,

        Wind_NegXPosY_Loads = 18,

        Wind_NegXNegY_Loads = 19,

        Wind_PosYPosZ_Loads = 20,

        Wind_PosYNegZ_Loads = 21,

        Wind_NegYPosZ_Loads = 22,

        Wind_NegYNegZ_Loads = 23,

        Wind_PosZPosX_Loads = 24,

        Wind_PosZNegX_Loads = 25,

        Wind_NegZPosX_Loads = 26,

        Wind_NegZNegX_Loads = 27,

        /// <summary>
        /// Seismic sources 28 to 33 have single-axis signs only, with no two-axis pairs.
        /// </summary>
        Seismic_PosX_Loads = 28,

        Seismic_NegX_Loads = 29,

        Seismic_PosY_Loads = 30,

        Seismic_NegY_Loads = 31,

        Seismic_PosZ_Loads = 32,

        Seismic_NegZ_Loads = 33,

        Other_Loads = 34,

        Ice_Weight_Loads = 35,

        /// <summary>
        /// Wind-on-ice values 36 to 41 follow the same axis and sign order as 10 to 15.
        /// </summary>
        Wind_On_Ice_PosX_Loads = 36,

        Wind_On_Ice_NegX_Loads = 37,

        Wind_On_Ice_PosY_Loads = 38,

        Wind_On_Ice_NegY_Loads = 39,

        Wind_On_Ice_PosZ_Loads = 40,

        Wind_On_Ice_NegZ_Loads = 41
    }
}
