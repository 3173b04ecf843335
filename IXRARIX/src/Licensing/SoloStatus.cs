/*
 * Four licensing outcomes: no license, no free network seats, a missing network license, or a
 * result.
 */
using IXRARIX.Licensing;
using System.Net.Http;
using System.Net.Http.Headers;

namespace IXRARIX.Licensing
{
    internal enum SoloStatus
    {
        NoLicense,
        OutOfNetworkSeats,
        NetworkLicenseMissing,
        HaveResult
    }
}
