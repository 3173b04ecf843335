/*
 * Five education states, from NotStarted to Disabled.
 */
using Newtonsoft.Json;

namespace IXRARIX.Licensing
{
    internal enum EduState
    {
        NotStarted,
        Registered,
        Unlocked,
        Expired,
        Disabled
    }
}
