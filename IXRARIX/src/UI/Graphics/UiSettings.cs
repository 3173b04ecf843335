namespace IXRARIX.UI.Graphics
{
    public static class UiSettings
    {
        /// <summary>
        /// Drawing qualities by name: Draft is the filled (picture) drawing.
        /// </summary>
        public static class Quality
        {
            public const GraphicObjectLayer.DrawingQualityType Draft = GraphicObjectLayer.DrawingQualityType.PICTURE_VIEW_QUALITY;
        }
    }
}
