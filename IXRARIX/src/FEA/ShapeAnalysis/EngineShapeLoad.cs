namespace IXRARIX.FEA.ShapeAnalysis
{
    /// <summary>
    /// Section forces for the analysis: the axial force, the moments about the centroidal global
    /// axes and the torque about the shear centre.
    /// </summary>
    public class EngineShapeLoad
    {
        public EngineShapeLoad(double p, double centroidalMx, double centroidalMy, double t)
        {
            P = p;
            CentroidalMx = centroidalMx;
            CentroidalMy = centroidalMy;
            T = t;
        }

        public double P { get; }

        public double CentroidalMx { get; }

        public double CentroidalMy { get; }

        public double T { get; }
    }
}
