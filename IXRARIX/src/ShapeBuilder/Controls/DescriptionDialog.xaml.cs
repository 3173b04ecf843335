/*
 * Shows a modal window where the user edits a name and an optional PNG image path through a
 * property inspector bound to a private editable object. Categories also get a shape type. The
 * static entry points build that object and hand it to the private constructor. Result then shows
 * the window and turns the edited object into an immutable description only when the OK handler
 * has set DialogResult to true. OK runs the object's validation first and keeps the window open
 * with a warning when it fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Inspector;

using static
IXRARIX.Core.Utility.MessageBoxLink;

namespace IXRARIX.ShapeBuilder.Controls
{
    public partial class DescriptionDialog : Window
    {
        #region Public Methods

        /// <summary>
        /// Displays a dialog allowing the user to confirm or modify the passed initial values.
        /// </summary>
        /// <param name="initialName"></param>
        /// <param name="initialImage"></param>
        /// <returns>Null is the user cancels else contains the set values.</returns>
        public static ShapeDatabase.Description GetDescription(string initialName, string initialImage = null, string dialogTitle = null)
        {
            return Result(new DescriptionDialog(new UIDescription(initialName, initialImage), dialogTitle));
        }

        /// <summary>
        /// Displays a dialog allowing the user to confirm or modify the passed initial values.
        /// </summary>
        /// <param name="initialName"></param>
        /// <param name="initialImage"></param>
        /// <returns>Null is the user cancels else contains the set values.</returns>
        public static ShapeDatabase.Description
        GetCategoryDescription(string initialName, string initialImage = null, System.Type initialShapeType = null, string dialogTitle = null)
        {
            // With no type passed, the default shape type is the first entry of
            // ExportManager.DisplayShapeTypes that is not ShapeDatabase's own display name. If
            // there is none, FirstOrDefault gives null, which IsValid later rejects. Passing a
            // type also locks the field as read-only.
            UIDescription uiObj = new UICategoryDescription(initialName, initialImage,
                (initialShapeType != null) ? initialShapeType.DisplayName() : (ExportManager.DisplayShapeTypes.Except(typeof(ShapeDatabase).DisplayName()).FirstOrDefault()),
                readOnlyShapeType : (initialShapeType != null));
            return Result(new DescriptionDialog(uiObj, dialogTitle));
        }

        #endregion

        #region Private Methods

        private static ShapeDatabase.Description Result(DescriptionDialog dlg)
        {
            // ShowDialog returns a nullable bool, so cancelling or closing the window (false or
            // null) both yield null here.
            if (dlg.ShowDialog() != true)
                return null;

            return dlg.GetResult();
        }

        private DescriptionDialog(UIDescription uiObj, string dialogTitle) : base()
        {
            // Set up the window properties.
            this.Owner = Application.Current.MainWindow;
            // A null title falls back to "Description".
            this.Title = dialogTitle ?? "Description";
            this.InitializeComponent();

            // The inspector is the only holder of the edited object, and GetUIDescription casts it
            // back to read it, so it must stay a SingleInspector<UIDescription>.
            this.mDescriptionInsp.Inspector = new SingleInspector<UIDescription>(uiObj);
        }

        private ShapeDatabase.Description GetResult()
        {
            // ToImmutable is virtual, so a category object produces a CategoryDescription through
            // this same call.
            return this.GetUIDescription().ToImmutable();
        }

        private UIDescription GetUIDescription()
        {
            return ((SingleInspector<UIDescription>) this.mDescriptionInsp.Inspector).Single;
        }

        #endregion

        #region Button Handlers

        /// <summary>
        /// OK button click event handler.
        /// </summary>
        private void OKClick(object sender, RoutedEventArgs e)
        {
            // IsValid returns null when every check passes, otherwise the message to show.
            string error = this.GetUIDescription().IsValid();
            if (error != null)
            {
                ShowWarning(error, Product.Information.Name);
                return;
            }
            // Setting DialogResult closes the modal window and makes ShowDialog in Result return
            // true.
            this.DialogResult = true;
        }

        /// <summary>
        /// Cancel button click event handler.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion

        private class UIDescription : UIObject
        {
            public UIDescription(string name, string image)
            {
                this.Name = name;
                // A missing or nonexistent path becomes an empty string, so the field never starts
                // out showing a file that is not there.
                this.Image = File.Exists(image) ? image : string.Empty;
            }

            virtual public ShapeDatabase.Description ToImmutable()
            {
                // A blank image is stored as null in the immutable description, not as an empty
                // string.
                return new ShapeDatabase.Description(this.Name,
                    string.IsNullOrWhiteSpace(this.Image) ? null : this.Image);
            }

            #region Properties

            [Description("The name to use for the database.")]
            public string Name { get; set; }

            [DialogControl]
            [ReadOnly(true)]
            [DisplayName("Image Path")]
            [Description("The full uri filepath to the database image.")]
            public string Image { get; set; }

            #endregion

            #region Overrides

            public override string Category(string propertyName)
            {
                return "Description";
            }

            public override string DisplayValue(string propertyName, bool showUnit)
            {
                // An empty path shows "Not Set", and a long path is shortened to 50 characters for
                // display only; the stored value keeps the full path.
                if (propertyName == nameof(this.Image))
                    return String.IsNullOrWhiteSpace(this.Image)
                        ? "Not Set"
                        : this.Image.ShortenPathname(50);

                return base.DisplayValue(propertyName, showUnit);
            }

            public override void ShowDialog(string propertyName)
            {
                if (propertyName == nameof(this.Image)) {
                    // Only .png files can be picked, and CheckFileExists makes the dialog refuse
                    // names that do not exist. If the user cancels, Image keeps its previous
                    // value.
                    var dlg = new Microsoft.Win32.OpenFileDialog {
                        Filter = "Portable Graphics Image|*.png",
                        CheckFileExists = true,
                    };
                    if (dlg.ShowDialog() == true)
                        this.Image = dlg.FileName;
                }

                // The base handler runs for every property, including Image after the file picker
                // closes.
                base.ShowDialog(propertyName);
            }

            #endregion

            #region Validation

            virtual public string IsValid()
            {
                if (string.IsNullOrWhiteSpace(this.Name))
                    return "The name field cannot be empty.";

                // The image is checked again at OK time because the file may have been removed or
                // become inaccessible after it was chosen.
                if (!string.IsNullOrWhiteSpace(this.Image) && !File.Exists(this.Image))
                    return "The Image path file does not exist or you do not have permissions to access it.  Please enter a valid file path.";

                return null;
            }

            #endregion
        }

        private class UICategoryDescription : UIDescription
        {
            public UICategoryDescription(string name, string image, string initialShapeType, bool readOnlyShapeType)
                : base(name, image)
            {
                // Stored for IsPropertyReadOnly, which locks the shape type when the caller
                // supplied one.
                this.mReadOnlyShapeType = readOnlyShapeType;

                this.ShapeType = initialShapeType;
            }

            override public ShapeDatabase.Description ToImmutable()
            {
                // The display name chosen in the combo box is converted back into a type here.
                var shapeType = ExportManager.SetTypeFromString(this.ShapeType);
                return new ShapeDatabase.CategoryDescription(this.Name,
                    string.IsNullOrWhiteSpace(this.Image) ? null : this.Image, shapeType);
            }

            #region Properties

            [StringComboBox]
            [DisplayName("Shape Type")]
            [Description("The shape type of the shapes within the Category.")]
            public string ShapeType { get; set; }

            #endregion

            #region Overrides

            public override string IsValid()
            {
                // The shape type is checked before the base checks, so when both it and the name
                // are empty, the shape type message is the one shown.
                if (string.IsNullOrWhiteSpace(this.ShapeType))
                    return "Must define a Shape Type.";

                return base.IsValid();
            }

            public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
            {
                // The drop-down lists every display shape type, including ShapeDatabase's own,
                // although the default chosen in GetCategoryDescription skips that one.
                if (propertyName == nameof(this.ShapeType))
                    return ExportManager.DisplayShapeTypes.ToArray();

                return base.StringDropDownOptions(propertyName);
            }

            public override bool IsPropertyReadOnly(string propertyName)
            {
                if (propertyName == nameof(this.ShapeType))
                    return this.mReadOnlyShapeType;

                return base.IsPropertyReadOnly(propertyName);
            }

            #endregion

            #region Private Data

            private readonly bool mReadOnlyShapeType;

            #endregion
        }
    }
}
