/*
 * Two drawing qualities: picture view or line view.
 */
namespace IXRARIX.UI.Filters
{
    public enum GraphicQuality { PICTURE_VIEW, LINE_VIEW };
}
