/*
 * Two inspectors built on one pattern: gather the selected annotations or dimensions of the open
 * project, wrap each in a UI object, and construct only when at least one is selected.
 * GetUIObjects re-queries the current selection each time it is called. Delete is offered when any
 * wrapped item has a negative ID.
 */
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Annotations;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Management.ViewModels;
using IXRARIX.UI.Inspector;

namespace IXRARIX.ShapeBuilder.Inspectors
{
    /// <summary>
    /// This inspector is rigged specifically for annotations.
    /// </summary>
    public class AnnotationInspector : SBBaseInspector<UIAnnotation>
    {
        /// <summary>
        /// Gives null when no project is open or nothing is selected, so callers can skip showing
        /// an inspector.
        /// </summary>
        public static AnnotationInspector TryConstruct()
        {
            return GetUIDimensions().Map(uiParts => uiParts.Any() ? new AnnotationInspector(uiParts) : null);
        }

        private static IEnumerable<UIAnnotation> GetUIDimensions()
        {
            // ToList materialises the wrappers so Any and the inspector share one set; a bare
            // Select would create fresh wrappers on every enumeration.
            return SelectedDimensions().Select(dim => new UIAnnotation(dim)).ToList();
        }

        private static IEnumerable<TextAnnotation> SelectedDimensions()
        {
            // Guards against reading Project when no project is open.
            if (!SB.Controller.IsProjectOpen) return Enumerable.Empty<TextAnnotation>();

            return SB.Controller.Project.Annotations.Where(d => d.IsSelected);
        }

        private AnnotationInspector(IEnumerable<UIAnnotation> data) : base(data)
        {
        }

        protected override IEnumerable<UIAnnotation> GetUIObjects()
        {
            return GetUIDimensions();
        }

        /// <summary>
        /// One selected item with a negative ID is enough for delete to be offered, even if other
        /// selected items have database IDs.
        /// </summary>
        protected override bool IncludesDelete()
        {
            return mObjects.Select(o => o.Wrapped).Any(dim => dim.ID < 0);   // Currently able to delete only non-database annotations
        }
    }

    public class DimensionInspector : SBBaseInspector<UIDimension>
    {
        public static DimensionInspector TryConstruct()
        {
            // Same null-when-empty rule as AnnotationInspector.TryConstruct.
            return GetUIDimensions().Map(uiDimensions => uiDimensions.Any() ? new DimensionInspector(uiDimensions) : null);
        }

        private static IEnumerable<UIDimension> GetUIDimensions()
        {
            // Materialised for the same reason as the annotation wrappers.
            return SelectedDimensions().Select(dim => new UIDimension(dim)).ToList();
        }

        private static IEnumerable<Dimension> SelectedDimensions()
        {
            if (!SB.Controller.IsProjectOpen) 
                return Enumerable.Empty<Dimension>();
            var t = SB.Controller.Project.Dimensions.Where(d => d.IsSelected);
            return t;
        }

        private DimensionInspector(IEnumerable<UIDimension> data) : base(data)
        {
        }

        protected override IEnumerable<UIDimension> GetUIObjects()
        {
            return GetUIDimensions();
        }

        protected override bool IncludesDelete()
        {
            return mObjects.Select(o => o.Wrapped).Any(dim => dim.ID < 0);   // Currently able to delete only non-database dimensions
        }
    }
}
