namespace IXRARIX.FEA.ShapeAnalysis
{
    /// <summary>
    /// Section properties from the finite-element solution of the torsion and shear problems,
    /// about the section's own origin: area, centroid, moments of inertia, shear centre, warping
    /// constant Cm and torsion constant It.
    /// </summary>
    public class GruttmannSectionProperties
    {
        public GruttmannSectionProperties(double a, double xCentroid, double yCentroid, double ix, double iy, double ixy, double xShearCenter, double yShearCenter, double cm, double it)
        {
            A = a;
            XCentroid = xCentroid;
            YCentroid = yCentroid;
            Ix = ix;
            Iy = iy;
            Ixy = ixy;
            XShearCenter = xShearCenter;
            YShearCenter = yShearCenter;
            Cm = cm;
            It = it;
        }

        public double A { get; }

        public double XCentroid { get; }

        public double YCentroid { get; }

        public double Ix { get; }

        public double Iy { get; }

        public double Ixy { get; }

        public double XShearCenter { get; }

        public double YShearCenter { get; }

        public double Cm { get; }

        public double It { get; }
    }
}
