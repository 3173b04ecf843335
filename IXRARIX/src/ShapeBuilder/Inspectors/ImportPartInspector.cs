/*
 * Shows the imported section parts selected in the open project in a property inspector.
 * TryConstruct wraps each selected ImportedStructuralSectionPart in a UIImportPart and returns
 * null when none is selected. GetUIObjects repeats the same selection query to refresh the
 * wrappers, and categories follow a fixed order that adds side points and cross-section
 * properties.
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
	public class ImportPartInspector : SectionPartInspector<UIImportPart>
	{
		public static ImportPartInspector TryConstruct()
		{
			return
				GetUIParts()
				.Map(uiParts => !uiParts.Any() ? null : new ImportPartInspector(uiParts));
		}


		private static IEnumerable<UIImportPart> GetUIParts()
		{
			return
				SelectedParts()
				.Select(p => new UIImportPart(p))
				.ToList();
		}


		private static IEnumerable<ImportedStructuralSectionPart> SelectedParts()
		{
			// With no open project the selection is empty, so TryConstruct yields null without
			// reading Controller.Project.
			if (!Controller.IsProjectOpen)
				return Enumerable.Empty<ImportedStructuralSectionPart>();

			return
				Controller.Project.Model.ShapeParts
				.Where(p => p.IsSelected)
				.OfType<ImportedStructuralSectionPart>();
		}

		private ImportPartInspector(IEnumerable<UIImportPart> uidata)
			: base(uidata)
		{
		}

		protected override IEnumerable<UIImportPart> GetUIObjects()
		{
			return GetUIParts();
		}

		protected override List<string> CustomCategoryOrder(IEnumerable<string> categoryNames)
		{
			return
				new[]
				{
					"General", "Proximity", "Array",
					"Location", "Side Points", "Cross-Section Properties"
				}
				.Enumerate()
				.ToList();
		}
	}
}
