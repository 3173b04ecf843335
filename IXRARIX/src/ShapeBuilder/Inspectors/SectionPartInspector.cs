using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Materials;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Management.ViewModels;
using IXRARIX.UI.Dialogs.Materials;
using IXRARIX.UI.Inspector;

namespace IXRARIX.ShapeBuilder.Inspectors
{
    /// <summary>
    /// An inspector for table driven sections.
    /// </summary>
    /// <typeparam name="TPart">The type of the UISectionPart</typeparam>
    public abstract class SectionPartInspector<TPart> : SBBaseInspector<TPart> where TPart : UISectionPart
    {
        /// <summary>
        /// Shared over the same parts as the inspector, so its properties are listed next to the
        /// part properties and refreshed with them.
        /// </summary>
        private readonly Proximity mProximity;

        protected SectionPartInspector(IEnumerable<TPart> uidata)
            : base(uidata)
        {
            mProximity = new Proximity(mObjects);
        }

        protected override List<IXRARIXPropertyInfo> InspectorItems()
        {
            var ret = base.InspectorItems();
            ret.AddRange(mProximity.Properties);
            return ret;
        }

        protected override void RefreshInspectorLevelItems()
        {
            mProximity.Refresh();
            base.RefreshInspectorLevelItems();
        }

        public override void OnObjectsModified()
        {
            // Only parts whose Template is set produce a pair; GetPair returns null for the rest.
            var set = InspectorUtilites.CollectModifiedObjects<StructuralSectionPart, TPart>(mObjects, GetPair);
            // With pending template edits, those edits take priority and the base material branch
            // is skipped.
            if (set.Any())
            {
                SB.Controller.ModifyShapes(set);
            }
            else if (mObjects.FirstOrDefault() is UISectionPart selected && selected.BaseMaterialTemplate != null)
            {
                // With no template edits, a base material chosen on the first part is applied
                // through the controller instead.
                SB.Controller.ChangeBaseMaterial(selected.BaseMaterialTemplate);
            }
            // Templates are cleared after every apply so the next modification starts with no
            // pending edits.
            mObjects.ForEach(o => o.ClearTemplate());

            base.OnObjectsModified();
        }

        private ModificationPair<StructuralSectionPart> GetPair(TPart part)
        {
            if (part != null && part.Template != null)
            {
                return ModificationPair.Create(part.WrappedShape, part.Template);
            }
            return null;
        }

        protected override bool IncludesDelete()
        {
            // A negative ID on any wrapped shape is treated as a delete, so HandleChange resets
            // the objects instead of only refreshing.
            return mObjects.Select(o => o.WrappedShape).Any(shape => shape.ID < 0);
        }

        public override void ShowDialog(string propertyName)
        {
            if (propertyName == nameof(UISectionPart.Material))
            {
                // Material opens its own dialog in place of the base dialog.
                ShowMaterialDialog(mObjects);
                return;
            }
            base.ShowDialog(propertyName);
        }

        protected static Window ImageWindow(string imagePath)
        {
            Window titleWindow = new Window();
            System.Windows.Controls.Image im = new System.Windows.Controls.Image();
            BitmapImage i3 = new BitmapImage();
            i3.BeginInit();
            i3.UriSource = new Uri(imagePath);
            i3.EndInit();
            im.Source = i3;
            // Stretch None shows the image at its natural size inside the 350 by 350 window, so
            // larger images are cropped.
            im.Stretch = System.Windows.Media.Stretch.None;

            titleWindow.Content = im;
            titleWindow.Height = 350.0;
            titleWindow.Width = 350.0;
            titleWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            titleWindow.WindowStyle = WindowStyle.ToolWindow;
            // CenterOwner depends on this owner; without it the window cannot centre on the main
            // window.
            titleWindow.Owner = MainWindow.UIParent;
            titleWindow.Title = "Shape Dimension Definitions";

            return titleWindow;
        }

        /// <summary>
        /// Shows a material dialog as an override to the default material dialog.
        /// Will set default material in the SBApplication static settings and
        /// will set the material in all of the given shapes.
        /// </summary>
        private static void ShowMaterialDialog(IEnumerable<UISectionPart> parts)
        {
            Material selected = AskForMaterial(parts);

            if (selected != null)
            {
                // Materials are written to the shapes first, then the choice becomes the default
                // for later shapes.
                SetMaterials(selected, parts);
                SBSettings.DefaultGeneralMaterial = selected;
            }
        }

        /// <summary>
        /// Asks the user via a material dialog for a new material to set the 
        /// current selection of shapes's internal material to.
        /// </summary>
        private static Material AskForMaterial(IEnumerable<UISectionPart> parts)
        {
            // The dialog opens on the first part's current material, or on null when no parts are
            // given.
            var selected = parts.FirstOrDefault()?.CurrentMaterial;
            return MaterialDialog.Show(selected);
        }

        /// <summary>
        /// Take the old shapes and replaces them with edited shapes at the given locations
        /// </summary>
        /// <param name="selected">new material to set the shapes to</param>
        /// <param name="parts">Parts that need to be updated</param>
        private static void SetMaterials(Material selected, IEnumerable<UISectionPart> parts)
        {
            if (selected == null)
            {
                return;
            }
            foreach (var shape in parts)
            {
                shape.SetMaterial(selected);
            }
            // Every part is included here, unlike OnObjectsModified, which filters through
            // GetPair.
            var set = ModificationSet.Create(parts.Select(shape => ModificationPair.Create(shape.WrappedShape, shape.Template)));
            SB.Controller.ModifyShapes(set);
        }
    }
}
