// Stand-in for the licence server the licence services ask for a seat. No server can be reached
// here, so every request is refused; the program then runs as it runs for an unlicensed user.
using IXRARIX.Core.Licensing;

namespace IXRARIX.Licensing
{
    internal static class LicenseServer
    {
        /// <summary>
        /// Asks for a seat of the product; the answer is always NoLicense, with the reason in message.
        /// </summary>
        public static SoloStatus RequestSeat(ProductInformation product, bool networkOnly, out string message)
        {
            message = "No licence server could be reached for " + product.ProductBuild + " (" + product.Product + " " + product.Code + ", released "
                + product.ReleaseDate.ToString("yyyy-MM-dd") + (networkOnly ? ", network seat" : "") + "), so it runs unlicensed.";
            return SoloStatus.NoLicense;
        }
    }
}
