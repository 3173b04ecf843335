/*
 * Wraps one text annotation for a property grid. Font size and the bold and italic flags are
 * edited by copying the annotation, changing the copy, and handing the original and the copy to
 * SB.Controller.ModifyAnnotation. The face, location and text rows are display-only, and an
 * annotation with a negative ID has all of its properties read-only.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using System;
using System.ComponentModel;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
    [DisplayName("Text Annotation")]
    public class UIAnnotation : UIObject
    {
        #region Public Properties
        /// <summary>
        /// Returns what the user is viewing/editing
        /// </summary>
        [Browsable(false)]
        public TextAnnotation Wrapped
        {
            get { return mRealShapePart; }
        }

        /// <summary>
        /// In this class only ClearTemplate writes this property, resetting it to null.
        /// </summary>
        [Browsable(false)]
        public TextAnnotation Template { get; private set; }

        [Category("Annotation")]
        public string Text { get { return "Double click the graphic to edit."; } }

        [Description("Set default font 'face' in Preferences")]
        [Category("Font")]
        [DisplayName("Face")]
        public string Face
        {
            get { return Wrapped.FontFamily; }
        }

        [Description("Toggle the font attribute for the annotation")]
        [Category("Font")]
        [Reflection.Units(ETUnit.UNITLESS_UNIT, ETUnitRange.SPECIFIED_RANGE, 6, 50)]
        public double Size
        {
            get { return Wrapped.FontPointSize; }
            // No copy is made when the size is unchanged; the Units attribute gives the allowed
            // range as 6 to 50.
            set { if (value != Wrapped.FontPointSize) { TextAnnotation mod = new TextAnnotation(Wrapped); mod.FontPointSize = value; SB.Controller.ModifyAnnotation(Wrapped, mod); } }
        }

        [Description("Toggle the font attribute for the annotation")]
        [Category("Font")]
        public bool Bold
        {
            get { return Wrapped.IsBold; }
            // ToggleFontFlag flips the flag rather than setting it, and it yields the requested
            // value only because the setter runs just when the value differs from IsBold; for
            // example, setting true on a non-bold annotation toggles it once to bold.
            set { if (value != Wrapped.IsBold) { TextAnnotation mod = new TextAnnotation(Wrapped); mod.ToggleFontFlag(IXRARIXFontStyle.Bold); SB.Controller.ModifyAnnotation(Wrapped, mod); } }
        }

        [Description("Toggle the font attribute for the annotation")]
        [Category("Font")]
        public bool Itallic
        {
            get { return Wrapped.IsItalic; }
            set { if (value != Wrapped.IsItalic) { TextAnnotation mod = new TextAnnotation(Wrapped); mod.ToggleFontFlag(IXRARIXFontStyle.Italic); SB.Controller.ModifyAnnotation(Wrapped, mod); } }
        }

        [Description("Drag the label in the graphics to move it!")]
        [Category("Location")]
        [ReadOnly(true)]
        public string Location
        {
            get
            {
                IPoint3D pt = Wrapped.TextLocation;
                // Both coordinates are formatted in small length units with ETShowUnit.NO_UNIT, so
                // the row reads as two bare numbers joined by ", ".
                string x = Unit.report(ETUnit.LENGTH_SMALL_UNIT, pt.X, 0, ETUnitFormat.FIXED_UNIT, -1, ETShowUnit.NO_UNIT);
                string y = Unit.report(ETUnit.LENGTH_SMALL_UNIT, pt.Y, 0, ETUnitFormat.FIXED_UNIT, -1, ETShowUnit.NO_UNIT);
                return x + ", " + y;
            }
        }
        #endregion

        #region Public Methods
        public UIAnnotation(TextAnnotation dimension) : base()
        {
            mRealShapePart = dimension;
        }

        public void ClearTemplate() { Template = null; }

        public override bool IsPropertyReadOnly(string propertyName)
        {
            // A negative ID locks every property, whatever the base class would allow.
            if (Wrapped.ID < 0)
                return true;
            else
                return base.IsPropertyReadOnly(propertyName);
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// This field is set only by the constructor and is exposed through Wrapped; being
        /// readonly, it keeps this object bound to one annotation.
        /// </summary>
        private readonly TextAnnotation mRealShapePart;

        #endregion
    }
}
