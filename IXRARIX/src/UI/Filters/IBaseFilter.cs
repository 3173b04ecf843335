/*
 * A display filter with drawing quality, highlighting, fly-by tips, color mode and a per-object
 * Visible test, which raises change notifications.
 */
using System.ComponentModel;
using IXRARIX.Data;

namespace IXRARIX.UI.Filters
{
    public interface IBaseFilter
    {
        event PropertyChangedEventHandler PropertyChanged;
        GraphicQuality DrawingQuality { get; }
        bool HighLightViewMode { get; }
        bool FlyByTips { get; }
        ColorMode ColorMode { get; }
        bool Visible(IBaseData obj);
    }
}
