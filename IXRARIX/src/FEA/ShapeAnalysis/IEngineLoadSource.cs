/*
 * A shape analysis load source that gives total moments, global shears for an angle thetaP, and
 * copies made with dx and dy.
 */
namespace IXRARIX.FEA.ShapeAnalysis
{
    public interface IEngineLoadSource 
    {
        EngineShapeLoad GetTotalMoments(double scA, double scB, double cA, double cB, double thetaP);
        void GlobalShears(double thetaP, out double globalVx, out double globalVy);
        IEngineLoadSource Clone(double dx, double dy);
    }
}
