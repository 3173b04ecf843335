using System.Windows;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Utility;

namespace IXRARIX.Licensing
{
    /// <summary>
    /// Obtains the licence at start-up and tells the user its state. Whatever the server does not
    /// grant leaves the copy unlicensed.
    /// </summary>
    public static class LicensingServices
    {
        /// <summary>
        /// Asks the licence server for a seat; networkOnly leaves out single-user licences.
        /// </summary>
        public static void CommercialStartup(bool networkOnly)
        {
            SoloStatus status = LicenseServer.RequestSeat(Product.Information, networkOnly, out string message);
            Log.Information("Licence request: " + status + ". " + message);
            LicenseeInformation.SetUnlicensed(message);
        }

        /// <summary>
        /// Shows the licence state over the main window when the copy is not licensed.
        /// </summary>
        public static void ShowStartupUI(Window owner)
        {
            if (LicenseeInformation.License == LicenseType.Unlicensed)
            {
                MessageBox.Show(owner, LicenseeInformation.Status, Product.Information.Name, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        public static void OnExit()
        {
            Log.Information("Licence session ended (" + LicenseeInformation.LicenseText(LicenseeInformation.License) + ").");
        }
    }
}
