/*
 * Declares an area load with a boundary polygon, a name, load case and ID. It gives the load's
 * direction and span settings, and evaluates its magnitude at a global point under some load
 * criteria. It also gives its resultant, and hit-tests points against the area.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Geometry;

namespace IXRARIX.FEA.LoadGeneration
{
    public interface IAreaLoad
    {
        bool LoadPlates { get; }
        bool IsTwoWaySpan { get; }
        IVector3D OneWaySpanDirection { get; }
        AreaLoadDirection Direction { get; }

        double MagnitudeAtPoint(IPoint3D global, ILoadCriteria criteria);
        /// <summary>
        /// This overload also takes an ETAreaHit, the same type that HitTest returns, next to the
        /// point.
        /// </summary>
        double MagnitudeAtPoint(IPoint3D global, ETAreaHit hitResult, ILoadCriteria criteria);
        double CalculateResultant(ILoadCriteria criteria);

        string AreaName { get; }
        string LoadCaseName { get; }
        int ID { get; }
        IPolygon3D Boundary { get; }
        /// <summary>
        /// The tolerance is nullable, so callers can pass null instead of an override value.
        /// </summary>
        ETAreaHit HitTest(IPoint3D global, double? toleranceOverride);
    }
}
