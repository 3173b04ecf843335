using System.Drawing.Printing;
using IXRARIX.Data.Report;

namespace IXRARIX.UI.Utilities.Printers
{
    /// <summary>
    /// The page the reports print on: the default printer's paper, and the margins and orientation of the report
    /// settings (hundredths of an inch, as System.Drawing.Printing counts).
    /// </summary>
    public static class Printers
    {
        private static PaperSize smPaperSize;

        /// <summary>
        /// The paper of the default printer; null when no printer is installed.
        /// </summary>
        public static PaperSize PaperSize
        {
            get
            {
                if (smPaperSize == null)
                    UpdatePrinterSettings();
                return smPaperSize;
            }
        }

        public static Margins Margins => new Margins(Hundredths(BaseTextReport.LeftMargin.DoubleValue), Hundredths(BaseTextReport.RightMargin.DoubleValue),
            Hundredths(BaseTextReport.TopMargin.DoubleValue), Hundredths(BaseTextReport.BottomMargin.DoubleValue));

        public static bool Landscape => BaseTextReport.PrintLandscape.BoolValue;

        /// <summary>
        /// Reads the default printer's paper again (it may have changed in a print dialog).
        /// </summary>
        public static void UpdatePrinterSettings()
        {
            var settings = new PrinterSettings();
            smPaperSize = settings.IsValid ? settings.DefaultPageSettings.PaperSize : null;
        }

        /// <summary>
        /// Lets the user choose paper, orientation and margins; the margins and orientation go to the report
        /// settings. True when the user accepted.
        /// </summary>
        public static bool PageSetup()
        {
            var settings = new PageSettings { Landscape = Landscape, Margins = Margins };
            if (PaperSize != null)
                settings.PaperSize = PaperSize;
            using (var dialog = new System.Windows.Forms.PageSetupDialog { PageSettings = settings, EnableMetric = true })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
            }
            smPaperSize = settings.PaperSize;
            BaseTextReport.PrintLandscape.BoolValue = settings.Landscape;
            BaseTextReport.LeftMargin.DoubleValue = settings.Margins.Left / 100.0;
            BaseTextReport.RightMargin.DoubleValue = settings.Margins.Right / 100.0;
            BaseTextReport.TopMargin.DoubleValue = settings.Margins.Top / 100.0;
            BaseTextReport.BottomMargin.DoubleValue = settings.Margins.Bottom / 100.0;
            return true;
        }

        private static int Hundredths(double inches) => (int)System.Math.Round(inches * 100);
    }
}
