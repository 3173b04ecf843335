/*
 * One shared instance that names the ASCE 7-16 specification; the private constructor prevents any
 * other.
 */
namespace IXRARIX.Core.Utility.Calculation
{
    public sealed class ASCE716Spec
    {
        public static ASCE716Spec Instance { get; } = new ASCE716Spec();

        private ASCE716Spec()
        {
        }

        public string Name => "ASCE 7-16";
    }
}
