/*
 * Shows the array parts selected in the open project in a property inspector. TryConstruct wraps
 * each selected ArrayPart in a UIArrayPart and returns null when none is selected. GetUIObjects
 * repeats the same selection query to refresh the wrappers, and categories follow a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data.Model;
using static IXRARIX.ShapeBuilder.Management.SB;
using IXRARIX.ShapeBuilder.Management.ViewModels;


namespace IXRARIX.ShapeBuilder.Inspectors
{
	public class ArrayPartInspector : SectionPartInspector<UIArrayPart>
	{
		public static ArrayPartInspector TryConstruct()
		{
			return
				GetUIParts()
				.Map(uiParts => !uiParts.Any() ? null : new ArrayPartInspector(uiParts));
		}

		private static IEnumerable<UIArrayPart> GetUIParts()
		{
			// The wrappers are materialized so the emptiness check in TryConstruct and the new
			// inspector share one set of wrappers.
			return
				SelectedParts()
				.Select(p => new UIArrayPart(p))
				.ToList();
		}


		private static IEnumerable<ArrayPart> SelectedParts()
		{
			if (!Controller.IsProjectOpen)
				return Enumerable.Empty<ArrayPart>();

			return
				Controller.Project.Model.ShapeParts
				.Where(p => p.IsSelected)
				.OfType<ArrayPart>();
		}

		private ArrayPartInspector(IEnumerable<UIArrayPart> uidata)
			: base(uidata)
		{
		}

		protected override IEnumerable<UIArrayPart> GetUIObjects()
		{
			return GetUIParts();
		}

		protected override List<string> CustomCategoryOrder(IEnumerable<string> categoryNames)
		{
			return new[] { "General", "Proximity", "Array", "Location" }
				.Enumerate()
				.ToList();
		}
	}
}
