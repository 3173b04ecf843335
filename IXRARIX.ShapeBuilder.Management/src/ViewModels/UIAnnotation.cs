/*
 * Presents a TextAnnotation in a property grid. Size, Bold and Itallic edits build a new
 * TextAnnotation from Wrapped, change one font attribute and pass old and new to
 * SB.Controller.ModifyAnnotation without touching Wrapped. An annotation with a negative ID is
 * shown with every property read-only.
 */
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using System;
using System.ComponentModel;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
	[DisplayName("Text Annotation")]
	public class UIAnnotation : UIObject
	{
		[Browsable(false)]
		public TextAnnotation Wrapped { get; }
		[Browsable(false)]
		public TextAnnotation Template { get; private set; }
		public void ClearTemplate()
		{
			Template = null;
		}

		public UIAnnotation(TextAnnotation dimension) : base()
		{
			Wrapped = dimension;
		}

		[Category("Annotation")]
		public string Text
		{
			get
			{
				return "Double click the graphic to edit.";
			}
		}


		[Category("Font")]
		[Description("Set default font 'face' in Preferences")]
		[DisplayName("Face")]
		public string Face
		{
			get
			{
				return Wrapped.FontFamily;
			}
		}

		/// <summary>
		/// The Units attribute declares a font range of 6 to 50. The setter compares exactly and
		/// skips the modification when the size is unchanged.
		/// </summary>
		[Category("Font")]
		[Description("Toggle the font attribute for the annotation")]
		[Units(ETUnit.Font, ETUnitRange.MinMax, 6, 50)]
		public double Size
		{
			get
			{
				return Wrapped.FontPointSize;
			}
			set
			{
				if (value != Wrapped.FontPointSize)
				{
					TextAnnotation ta = new TextAnnotation(Wrapped);
					ta.FontPointSize = value;
					SB.Controller.ModifyAnnotation(Wrapped, ta);
				}
			}
		}

		/// <summary>
		/// ToggleFontFlag flips the flag instead of setting it. The value != IsBold guard is what
		/// makes the flip land on the requested value: not bold plus true gives bold. Without the
		/// guard, setting true on a bold annotation would unbold it.
		/// </summary>
		[Category("Font")]
		[Description("Toggle the font attribute for the annotation")]
		public bool Bold
		{
			get
			{
				return Wrapped.IsBold;
			}
			set
			{
				if (value != Wrapped.IsBold)
				{
					TextAnnotation ta = new TextAnnotation(Wrapped);
					ta.ToggleFontFlag(IXRARIXFontStyle.Bold);
					SB.Controller.ModifyAnnotation(Wrapped, ta);
				}
			}
		}

		/// <summary>
		/// Same guarded toggle as Bold, applied to the italic flag.
		/// </summary>
		[Category("Font")]
		[Description("Toggle the font attribute for the annotation")]
		public bool Itallic
		{
			get
			{
				return Wrapped.IsItalic;
			}
			set
			{
				if (value != Wrapped.IsItalic)
				{
					TextAnnotation ta = new TextAnnotation(Wrapped);
					ta.ToggleFontFlag(IXRARIXFontStyle.Italic);
					SB.Controller.ModifyAnnotation(Wrapped, ta);
				}
			}
		}

		/// <summary>
		/// Formats both coordinates with Unit.report, passing 0 and NumericOnly, and joins them as
		/// "x, y".
		/// </summary>
		[Category("Location")]
		[ReadOnly(true)]
		[Description("Drag the label in the graphics to move it!")]
		public string Location
		{
			get
			{
				var pt = Wrapped.TextLocation;
				var x = Unit.report(ETUnit.Length, pt.X, 0, ETUnitFormat.NumericOnly);
				var y = Unit.report(ETUnit.Length, pt.Y, 0, ETUnitFormat.NumericOnly);
				return x + ", " + y;
			}
		}

		/// <summary>
		/// Any negative ID locks every property, regardless of the base rules.
		/// </summary>
		public override bool IsPropertyReadOnly(string propertyName)
		{
			if (Wrapped.ID < 0)
			{
				return true;
			}
			return base.IsPropertyReadOnly(propertyName);
		}

	}
}
