/*
 * A taper that gives the member shape at a position x and its volume.
 */
using IXRARIX.FEA.Local;

namespace IXRARIX.FEA.Model
{
    public interface IAnalysisTaper
    {
        MemberShape Shape(double x);
        double Volume { get; }
    }
}
