/*
 * Four direct-integration time history analysis kinds: harmonic, or driven by an amplitude,
 * displacement or acceleration file.
 */
namespace IXRARIX.FEA.Load
{
    public enum TimeHistoryAnalysisType
    {
        DIRECT_INTEGRATION_HARMONIC,
        DIRECT_INTEGRATION_AMPLITUDE_FILE,
        DIRECT_INTEGRATION_DISPlACEMENT_FILE ,
        DIRECT_INTEGRATION_ACCELERATION_FILE ,
    };
}
