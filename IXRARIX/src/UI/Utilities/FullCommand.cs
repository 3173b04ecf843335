using System;
using System.Windows.Input;

namespace IXRARIX.UI.Utilities
{
    /// <summary>
    /// A routed command with what a ribbon button or menu item shows: label, tooltip and icons.
    /// </summary>
    public class FullCommand : RoutedUICommand
    {
        public FullCommand(string text, string name, Type ownerType, InputGestureCollection gestures, string toolTipTitle, string toolTipDescription, string smallImage, string image)
            : base(text, name, ownerType, gestures)
        {
            ToolTipTitle = toolTipTitle;
            ToolTipDescription = toolTipDescription;
            SmallImage = smallImage;
            Image = image;
        }

        public string ToolTipTitle { get; }

        public string ToolTipDescription { get; }

        /// <summary>
        /// Pack URI of the large (32 pixel) icon.
        /// </summary>
        public string SmallImage { get; }

        /// <summary>
        /// Pack URI of the small (20 pixel) icon.
        /// </summary>
        public string Image { get; }
    }
}
