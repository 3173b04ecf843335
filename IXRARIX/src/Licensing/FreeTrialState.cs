/*
 * Five free trial states, from NotStarted to Disabled.
 */
using Newtonsoft.Json;

namespace IXRARIX.Licensing
{
    internal enum FreeTrialState
    {
        NotStarted,
        Registered,
        Unlocked,
        Expired,
        Disabled
    }
}
