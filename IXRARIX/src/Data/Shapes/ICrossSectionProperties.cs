/*
 * Defines the common read-only size and section properties that the channel, circle, double-angle,
 * pipe, rectangle and tube interfaces build on: inertias, elastic and plastic moduli, shear
 * center, radii of gyration and centroid. Every property carries attributes giving its category,
 * description, display name and unit kind. Values that a shape may lack are nullable doubles.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data.Shapes
{
    public interface ICrossSectionProperties : IAnalysisBlob
    {
        /// <summary>
        /// Depth and Width are the only members here with an Abbreviation and a positive range tag;
        /// every other property gives just a unit kind.
        /// </summary>
        [Category("Dimensions"), Description("Overall length in the Y direction, length units."), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double Depth {get;}

        [Category("Dimensions"), Description("Overall length in the X direction, length units."), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double Width {get;}

        /// <summary>
        /// Has no range tag because a product of inertia is negative for some orientations and zero
        /// when either axis is an axis of symmetry.
        /// </summary>
        [Category("Cross-Section Properties"), Description("Product of inertia about the centroidal x and y axes, length^4 units."), DisplayName("Ixy"), Units(ETUnit.INERTIA_UNIT)]
        double Ixy {get;}

        [Category("Cross-Section Properties"), Description("Moment of inertia about the centroidal x axis, length^4 units."), DisplayName("Ix"), Units(ETUnit.INERTIA_UNIT)]
        double Ix {get;}

        [Category("Cross-Section Properties"), Description("Moment of inertia about the centroidal y axis, length^4 units."), DisplayName("Iy"), Units(ETUnit.INERTIA_UNIT)]
        double Iy {get;}

        /// <summary>
        /// For a centroidal polar moment, Ip equals Ix + Iy, so Ix = 100 and Iy = 40 give 140.
        /// </summary>
        [Category("Cross-Section Properties"), Description("Polar moment of inertia about the centroid, length^4 units."), DisplayName("Ip"), Units(ETUnit.INERTIA_UNIT)]
        double Ip {get;}

        /// <summary>
        /// The plus and minus moduli differ when the centroid is not midway between the extreme
        /// fibres. Ix = 100 with fibres 4 above and 6 below gives SxPlus 25 and SxMinus about 16.7,
        /// and a symmetric section gives equal values.
        /// </summary>
        [Category("Cross-Section Properties"), Description("Elastic Section Modulus about the x axis in the positive y direction, length^3 units."), DisplayName("Sxplus"), Units(ETUnit.SECTION_MODULUS_UNIT)]
        double SxPlus {get;}

        [Category("Cross-Section Properties"), Description("Elastic Section Modulus about the x axis in the negative y direction, length^3 units."), DisplayName("Sxminus"), Units(ETUnit.SECTION_MODULUS_UNIT)]
        double SxMinus {get;}

        [Category("Cross-Section Properties"), Description("Elastic Section Modulus about the y axis in the positive x direction, length^3 units."), DisplayName("Syplus"), Units(ETUnit.SECTION_MODULUS_UNIT)]
        double SyPlus {get;}

        [Category("Cross-Section Properties"), Description("Elastic Section Modulus about the y axis in the negative x direction, length^3 units."), DisplayName("Syminus"), Units(ETUnit.SECTION_MODULUS_UNIT)]
        double SyMinus {get;}

        [Category("Cross-Section Properties"), Description("Plastic section modulus about the x plastic neutral axis, length^3 units."), DisplayName("Zx"), Units(ETUnit.SECTION_MODULUS_UNIT)]
        double Zx {get;}

        [Category("Cross-Section Properties"), Description("Plastic section modulus about the y plastic neutral axis, length^3 units."), DisplayName("Zy"), Units(ETUnit.SECTION_MODULUS_UNIT)]
        double Zy {get;}

        /// <summary>
        /// Nullable, so callers must handle an unknown shear center. It is measured from the
        /// centroid, while CentroidX and CentroidY are measured from the left and bottom extremes.
        /// </summary>
        [Category("Cross-Section Properties"), Description("X coordinate of the shear center relative to the centroid, length units."), DisplayName("Xsc"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double? ShearCenterX {get;}

        [Category("Cross-Section Properties"), Description("Y coordinate of the shear center relative to the centroid, length units."), DisplayName("Ysc"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double? ShearCenterY {get;}

        /// <summary>
        /// Gives the same point as ShearCenterX and ShearCenterY but in the principal axes, which
        /// differ from x and y whenever Ixy is not zero.
        /// </summary>
        [Category("Cross-Section Properties"), Description("Coordinate of the shear center, relative to the centroid,\r\nin the principal coordinate system."), DisplayName("Principal S.C."), Units(ETUnit.LENGTH_SMALL_UNIT)]
        IPoint3D PrincipalShearCenter {get;}

        /// <summary>
        /// R1 and R2 belong to the principal axes, so R2 is the smallest radius of gyration; when
        /// Ixy is zero they equal Rx and Ry in some order.
        /// </summary>
        [Category("Cross-Section Properties"), Description("Radius of gyration about the major principal axis, length units."), DisplayName("r1"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double R1 {get;}

        [Category("Cross-Section Properties"), Description("Radius of gyration about the minor principal axis, length units."), DisplayName("r2"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double R2 {get;}

        [Category("Cross-Section Properties"), Description("Radius of gyration about the x axis, length units."), DisplayName("rx"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double Rx {get;}

        [Category("Cross-Section Properties"), Description("Radius of gyration about the y axis, length units."), DisplayName("ry"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double Ry {get;}

        /// <summary>
        /// In AISC 360 E4, ro squared is xo^2 + yo^2 + (Ix + Iy)/Ag, where xo and yo are the shear
        /// center coordinates from the centroid.
        /// </summary>
        [Category("Cross-Section Properties"), Description("Polar radius of gyration about the shear center, length units."), DisplayName("ro"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double? Ro {get;}

        /// <summary>
        /// H is 1 - (xo^2 + yo^2)/ro^2, so it lies above 0 and at most 1, and equals 1 when the
        /// shear center sits at the centroid.
        /// </summary>
        [Category("Cross-Section Properties"), Description("AISC flexural constant, derived from the polar radius of gyration about the shear center (see AISC 360 E4, unitless.)"), DisplayName("H"), Units(ETUnit.UNITLESS_UNIT)]
        double? H {get;}

        [Category("Cross-Section Properties"), Description("X coordinate of the cross-section's centroid relative to the extreme left side of the shape, length units."), DisplayName("Xc"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double CentroidX {get;}

        [Category("Cross-Section Properties"), Description("Y coordinate of the cross-section's centroid relative to the extreme bottom of the shape, length units."), DisplayName("Yc"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double CentroidY {get;}
    }
}
