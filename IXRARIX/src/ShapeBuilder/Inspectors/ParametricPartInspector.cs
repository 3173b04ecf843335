/*
 * Inspects the selected parametric section parts, but only when they all share one parametric
 * shape type; a mixed or empty selection yields no inspector. Edits wait as templates on the
 * wrappers until OnObjectsModified sends each part with its template to Controller.ModifyShapes
 * and then clears the templates. The shared type also names the leading category and picks the
 * image shown for the Definitions property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.ShapeBuilder.Data.Model;
using static IXRARIX.ShapeBuilder.Management.SB;
using IXRARIX.ShapeBuilder.Management.ViewModels;


namespace IXRARIX.ShapeBuilder.Inspectors
{
	public class ParametricPartInspector : SectionPartInspector<UIParametricSectionPart>
	{
		public static ParametricPartInspector TryConstruct()
		{
			return
				GetUIParts()
				.Map(uiParts => !uiParts.Any() ? null : new ParametricPartInspector(uiParts));
		}

		private static IEnumerable<UIParametricSectionPart> GetUIParts()
		{
			// The selection is listed once so the type check and the wrapping read the same parts.
			return
				SelectedParts()
				.ToList()
				.Map
				(
					parts =>
						!SameParametricType(parts) ?
							Enumerable.Empty<UIParametricSectionPart>() :
							parts.Select(p => new UIParametricSectionPart(p)).ToList()
				);
		}

		private static IEnumerable<ParametricStructuralSectionPart> SelectedParts()
		{
			if (!Controller.IsProjectOpen)
				return Enumerable.Empty<ParametricStructuralSectionPart>();

			return
				Controller.Project.Model.ShapeParts
				.Where(p => p.IsSelected)
				.OfType<ParametricStructuralSectionPart>();
		}

		private static bool SameParametricType(IEnumerable<ParametricStructuralSectionPart> parts)
		{
			// Exactly one group is required: an empty selection gives zero groups and a mix of two
			// shape types gives two, so both cases produce no wrappers.
			return parts.GroupBy(p => p.ContainedType).Count() == 1;
		}


		private ParametricPartInspector(IEnumerable<UIParametricSectionPart> uidata)
			: base(uidata)
		{
		}

		public override void ShowDialog(string propertyName)
		{
			if (propertyName == "Definitions")
				ImageWindow(ImagePath()).Show();

			base.ShowDialog(propertyName);
		}

		protected override IEnumerable<UIParametricSectionPart> GetUIObjects()
		{
			return GetUIParts();
		}

		protected override List<string> CustomCategoryOrder(IEnumerable<string> categoryNames)
		{
			return 
				new[]
				{
					ParametricShapeManager.DisplayName(ContainedType), "Dimensions", "Proximity", "Location",
					"Array", "Side Points", "Cross-Section Properties"
				}
				.Enumerate()
				.ToList();
		}

		public override void OnObjectsModified()
		{
			var modified = CollectModifiedParametric();

			if (modified.Any())
			{
				Controller.ModifyShapes(modified);
				// Templates are cleared after submitting so the next modification does not send
				// them again; the list is already materialized, so clearing does not empty it.
				mObjects.ForEach(o => o.ClearTemplate());
			}

			base.OnObjectsModified();
		}

		private IEnumerable<Tuple<ParametricStructuralSectionPart, BaseParametricShape>> CollectModifiedParametric()
		{
			// Both sequences use the same filter over mObjects, so Zip pairs each part with its
			// own template by position.
			return
				mObjects
				.Where(o => o.ParametricTemplate != null)
				.Select(o => o.WrappedParametricShape)
				.Zip
				(
					mObjects.Where(o => o.ParametricTemplate != null).Select(o => o.ParametricTemplate),
					Tuple.Create
				)
				.ToList();
		}

		private string ImagePath() { return ShapeImage.Image(ContainedType, false); }

		/// <summary>
		/// Falls back to FlatPlate when there are no objects.
		/// </summary>
		private Type ContainedType => mObjects.FirstOrDefault()?.WrappedParametricShape?.ContainedType ?? typeof(FlatPlate);
	}
}
