/*
 * Single-object inspector for an export builder that always lists the required property category
 * before the optional one, whatever category names are passed in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.ShapeBuilder.Data.DBBuilders;
using IXRARIX.UI.Inspector;

namespace IXRARIX.ShapeBuilder.Inspectors
{

	/// <summary>
	/// This inspector is rigged specifically for exports.
	/// </summary>
	public class ExportInspector : SingleInspector
	{
		private BaseBuilder mUIData
		{
			// Single throws unless Objects holds exactly one BaseBuilder.
			get { return Objects.OfType<BaseBuilder>().Single(); }
		}

		private static readonly List<string> mCategoryOrder = new List<string>()
		{
			"Required Properties", "Optional Properties"
		};

		public ExportInspector(BaseBuilder builder)
			: base(builder)
		{
		}

		/// <summary>
		/// The incoming names are ignored; the fixed list is always returned.
		/// </summary>
		protected override List<string> CustomCategoryOrder(IEnumerable<string> categoryNames)
		{
			return mCategoryOrder;
		}
	}
}
