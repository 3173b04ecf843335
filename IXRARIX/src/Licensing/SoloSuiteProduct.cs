/*
 * Suite product choices: None, Total, Building or Quick.
 */
using Newtonsoft.Json;

namespace IXRARIX.Licensing
{
    internal enum SoloSuiteProduct
    {
        None,
        Total,
        Building,
        Quick
    }
}
