/*
 * Plot settings for annotations, data points, grid lines and shadows, plus a customize dialog, a
 * visibility flag and an image snapshot.
 */
using Gigasoft.ProEssentials.Enums;
using System.Windows.Media.Imaging;

namespace IXRARIX.UI.Graphics.Plotting
{
    public interface IPlotBase
    {
        bool Annotations {get;set;}
        bool DataPoints {get;set;}
        GridStyle GridLines {get;set;}
        DataShadows Shadows {get;set;}
        void DoCustomizeDialog();
        bool IsVisible { get; }
        BitmapSource GetImage();
    }
}
