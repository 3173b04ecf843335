using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Annotations;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Management.ViewModels;

namespace IXRARIX.ShapeBuilder.Inspectors
{
    /// <summary>
    /// Inspector which displays selection and property information for
    /// <see cref="DimensionTarget"/>s
    /// </summary>
    public class DimensionTargetInspector : SBBaseInspector<UIDimensionTarget>
    {
        /// <summary>
        ///  Attempts to create an inspector out of the currently selected <see cref="DimensionTarget"/>s
        /// </summary>
        public static DimensionTargetInspector TryConstruct()
        {
            // Returns null when nothing is selected, so no empty inspector is cached.
            return GetUIDimensions().Map(uiParts => uiParts.Any() ? new DimensionTargetInspector(uiParts) : null);
        }

        /// <summary>
        /// Gets the UISelected parts currently selected in the model
        /// </summary>
        private static IEnumerable<UIDimensionTarget> GetUIDimensions()
        {
            // ToList takes a snapshot, so later selection changes do not alter an existing
            // inspector's objects.
            return SelectedDimensions().Select(dim => new UIDimensionTarget(dim)).ToList();
        }

        /// <summary>
        /// Gets the currently selected dimension targets from the model
        /// </summary>
        private static IEnumerable<DimensionTarget> SelectedDimensions()
        {
            if (!SB.Controller.IsProjectOpen)
            {
                // With no project open, the selection is empty rather than read from a missing
                // project.
                return Enumerable.Empty<DimensionTarget>();
            }
            return SB.Controller.Project.AllProjectDimensionTargets.Where(d => d.IsSelected);
        }

        /// <inheritdoc />
        private DimensionTargetInspector(IEnumerable<UIDimensionTarget> data) : base(data)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<UIDimensionTarget> GetUIObjects()
        {
            return GetUIDimensions();
        }

        /// <inheritdoc />
        protected override bool IncludesDelete()
        {
            // A negative ID marks the target as deleted, so a data change resets objects instead
            // of refreshing.
            return mObjects.Select(o => o.Wrapped).Any(dim => dim.ID < 0);
        }
    }
}
