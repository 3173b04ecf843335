/*
 * Builds a property inspector for the selected database section parts, but only when at least one
 * part is selected and all of them share one contained type. GetUIParts reads the selection from
 * the open project, checks the types and wraps each part in a UIDatabaseSectionPart. TryConstruct
 * returns null when that list is empty, and GetUIObjects rebuilds the list from the current
 * selection on each call. The contained type of the first wrapped part also sets the first
 * category heading and chooses the definitions image.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Management.ViewModels;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.Data.Management;
using IXRARIX.ShapeBuilder.Data.Model;
using static IXRARIX.Core.Utility.FunctionalExtensions;

namespace IXRARIX.ShapeBuilder.Inspectors
{
   public class DatabasePartInspector : SectionPartInspector<UIDatabaseSectionPart>
   {
      /// <summary>Create a new inspector if the current parts are of a consistent type</summary>
      public static DatabasePartInspector TryConstruct()
      {
         // Example: two selected parts with different contained types give an empty list, so no
         // inspector is made.
         return GetUIParts().Map(uiParts => uiParts.Any() ? new DatabasePartInspector(uiParts) : null);
      }

      private DatabasePartInspector(IEnumerable<UIDatabaseSectionPart> uidata) : base(uidata)
      {
      }
      #region Overrides of SBBaseInspector<UIDatabaseSectionPart>
      
      public override void ShowDialog(string propertyName)
      {
         if (propertyName == "Definitions")
         {
            var filePath = ImagePath();
            if (filePath != null)
               ImageWindow(filePath).Show();
         }
         
         // This runs after any image window is shown, so the base handling applies to every
         // property, Definitions included.
         base.ShowDialog(propertyName);
      }

      #endregion
      #region Overrides of DatabasePartInspector<UISectionPart<DatabaseSectionPart>>
      #region Overrides of DatabasePartInspector<UISectionPart<DatabaseSectionPart>>
      
      protected override IEnumerable<UIDatabaseSectionPart> GetUIObjects()
      {
         return GetUIParts();
      }
      #endregion
      #region Overrides of SectionPartInspector

      protected override List<string> CustomCategoryOrder(IEnumerable<string> categoryNames)
      {
         // The incoming category names are not used; the order is fixed and starts with the
         // display name of the contained type.
         return new[] {ReflectionUtility.DisplayName(ContainedType), "Proximity", "Location", "Dimensions", "Array", "Side Points", "Cross-Section Properties"}
            .Enumerate().ToList();
      }

      #endregion
      #endregion
      #region Methods
      private static IEnumerable<UIDatabaseSectionPart> GetUIParts()
      {
         return SelectedParts().ToList().Map(parts => !SameDatabaseType(parts) ? Enumerable.Empty<UIDatabaseSectionPart>() : parts.Select(p => new UIDatabaseSectionPart(p)).ToList());
      }

      private static IEnumerable<DatabaseSectionPart> SelectedParts()
      {
         return !SB.Controller.IsProjectOpen ? Enumerable.Empty<DatabaseSectionPart>() : SB.Controller.Project.Model.ShapeParts.Where(p => p.IsSelected).OfType<DatabaseSectionPart>();
      }

      private static bool SameDatabaseType(IEnumerable<DatabaseSectionPart> parts)
      {
         // An empty selection forms zero groups, so it counts as mixed and yields no inspector.
         return parts.GroupBy(p => p.ContainedType).Count() == 1;
      }

      private string ImagePath()
      {
         return IXRARIX.Data.Shapes.ShapeImage.Image(ContainedType, false);
      }

      /// <summary>
      /// Falls back to I_IShape when there are no objects or the first one has no wrapped shape.
      /// </summary>
      Type ContainedType => mObjects.FirstOrDefault()?.WrappedDatabaseShape?.ContainedType ?? typeof(IXRARIX.Data.Shapes.I_IShape);
      #endregion
   }
}
