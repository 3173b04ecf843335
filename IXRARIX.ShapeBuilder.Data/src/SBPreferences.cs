/*
 * Holds the shape builder's user preferences in the categories Project, Operations, Colors, Sketch
 * View, Graphics and Report, all built in the constructor. It mixes private instance preference
 * fields with static preferences owned by HistoryFiles, StructuralSection, ArrayPart, UIObject,
 * BaseTextReport and SBColors. Typed properties read the instance fields, and a few of them also
 * write. The two font preferences are copied into the TextAnnotation and Dimension defaults at
 * three points: at construction, after a successful Load, and before each Save.
 */
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Report;
using IXRARIX.ShapeBuilder.Data.Model;
using System;
using IXRARIX.Data.Materials;

namespace IXRARIX.ShapeBuilder.Data
{
    public class SBPreferences : UserPreferences
    {
        /// <summary>
        /// SBSettings calls the same base constructor with "Settings" as the third argument, where
        /// this class passes "Preferences".
        /// </summary>
        public SBPreferences(string productName, string majorVersion)
            : base(productName, majorVersion, "Preferences")
        {
            IPreferenceCategory generalcategory = AddCategory("Project");
            generalcategory.AddPreference(HistoryFiles.HistoryFileCount);
            generalcategory.AddPreference(mShowStartup);
            generalcategory.AddPreference(mShowDefaultGrid);
            // The second argument is a description string attached to the preference.
            generalcategory.AddPreference(StructuralSection.ParametricMaterial, "Enter a material name or path to be used as the default when parametric shapes are added to the model.");

            IPreferenceCategory operationscategory = AddCategory("Operations");
            operationscategory.AddPreference(mMoveDistance);
            operationscategory.AddPreference(mSnapWithin);
            operationscategory.AddPreference(ArrayPart.SidePoints);
            operationscategory.AddPreference(ArrayPart.MinSidePointSide);
            operationscategory.AddPreference(mRotateShape);
            operationscategory.AddPreference(UIObject.TreatEnterAsTab);

            // Colors must exist before SetupColorPreferences is called. The color preferences
            // themselves are static, so this instance only supplies the method.
            Colors = new SBColors();
            IPreferenceCategory colorscategory = AddCategory("Colors");
            Colors.SetupColorPreferences(colorscategory);

            IPreferenceCategory sketchViewcategory = AddCategory("Sketch View");
            sketchViewcategory.AddPreference(mShowAxes);
            sketchViewcategory.AddPreference(mShowVertices);
            sketchViewcategory.AddPreference(mShowCentroid);
            sketchViewcategory.AddPreference(mShowShearCenter);
            sketchViewcategory.AddPreference(mShowPNA);
            sketchViewcategory.AddPreference(mVertexSize);
            sketchViewcategory.AddPreference(mDimensionFont);
            sketchViewcategory.AddPreference(mAnnotationFont);

            IPreferenceCategory graphicsCategory = AddCategory("Graphics");
            graphicsCategory.AddPreference(mPrecision, "Graphic images will use this resolution when printing and saving to files.");

            IPreferenceCategory reportcategory = AddCategory("Report");
            reportcategory.AddPreference(BaseTextReport.PageTitleFont);
            reportcategory.AddPreference(BaseTextReport.TableTitleFont);
            reportcategory.AddPreference(BaseTextReport.TableTextFont);
            reportcategory.AddPreference(BaseTextReport.HeaderFont);
            reportcategory.AddPreference(BaseTextReport.FooterFont);
            reportcategory.AddPreference(BaseTextReport.CustomImageFilePath);

            // Field initializers run before the constructor body, so the font fields read here are
            // already set.
            InitializeDataClasses();
        }

        /// <summary>
        /// These fields are declared after the constructor but still initialize before its body
        /// runs, so the AddPreference calls above receive non-null objects.
        /// </summary>
        private readonly BoolPreference mShowStartup =
            new BoolPreference("Startup Dialog", true);
        private readonly BoolPreference mShowDefaultGrid =
            new BoolPreference("Show Default Grid", false);
        private readonly PhysicalPreference mMoveDistance =
            new PhysicalPreference("Arrow Move Distance", .125, ETUnit.Length);
        /// <summary>
        /// Created with .125 plus two further numbers, 1.0 / 16.0 (0.0625) and 0.999.
        /// </summary>
        private readonly PhysicalPreference mSnapWithin =
            new PhysicalPreference("Snap Within", .125, ETUnit.Length, 1.0 / 16.0, 0.999);
        /// <summary>
        /// Math.PI / 12 is 15 degrees expressed in radians.
        /// </summary>
        private readonly PhysicalPreference mRotateShape =
            new PhysicalPreference("Rotate Shape", Math.PI / 12, ETUnit.Angle);
        private readonly BoolPreference mShowAxes =
            new BoolPreference("Show Axes", true);
        private readonly BoolPreference mShowVertices =
            new BoolPreference("Show Vertices", true);
        private readonly BoolPreference mShowCentroid =
            new BoolPreference("Show Center of Gravity (CG)", true);
        private readonly BoolPreference mShowPNA =
            new BoolPreference("Show Plastic Neutral Axis (PNA)", false);
        private readonly BoolPreference mShowShearCenter =
            new BoolPreference("Show Shear Center (SC)", false);
        /// <summary>
        /// Created with 4 plus the further numbers 2 and 8.
        /// </summary>
        private readonly IntPreference mVertexSize =
            new IntPreference("Vertex Size", 4, 2, 8);
        private readonly FontPreference mDimensionFont =
            new FontPreference("Dimensions", new IXRARIXFont("Arial", 16, IXRARIXFontStyle.Regular), false);
        private readonly FontPreference mAnnotationFont =
            new FontPreference("Annotations", new IXRARIXFont("Arial", 12, IXRARIXFontStyle.Regular), false);
        /// <summary>
        /// Unlike the other physical preferences, this one also receives Document.Precision as an
        /// extra argument.
        /// </summary>
        private readonly PhysicalPreference mPrecision =
            new PhysicalPreference("Print Resolution", 300, ETUnit.Dimensionless, 96, 600, Document.Precision);

        /// <summary>
        /// Only ShowStartup, MoveDistance, SnapWithin and RotateAmount have setters. The other
        /// properties can only be read here.
        /// </summary>
        public bool ShowStartup
        {
            get { return mShowStartup.BoolValue; }
            set { mShowStartup.BoolValue = value; }
        }

        public double MoveDistance
        {
            get { return mMoveDistance.DoubleValue; }
            set { mMoveDistance.DoubleValue = value; }
        }
        public double SnapWithin
        {
            get { return mSnapWithin.DoubleValue; }
            set { mSnapWithin.DoubleValue = value; }
        }
        public double RotateAmount
        {
            get { return mRotateShape.DoubleValue; }
            set { mRotateShape.DoubleValue = value; }
        }
        public bool ShowDefaultGrid
        {
            get { return mShowDefaultGrid.BoolValue; }
        }
        public bool ShowAxes
        {
            get { return mShowAxes.BoolValue; }
        }
        public bool ShowVertices
        {
            get { return mShowVertices.BoolValue; }
        }
        public bool ShowCentroid
        {
            get { return mShowCentroid.BoolValue; }
        }
        public bool ShowShearCenter
        {
            get { return mShowShearCenter.BoolValue; }
        }
        public bool ShowPNA
        {
            get { return mShowPNA.BoolValue; }
        }
        public int VertexSize
        {
            get { return mVertexSize.IntValue; }
        }
        public double GraphicsResolution
        {
            get { return mPrecision.DoubleValue; }
        }
        public IXRARIXFont DimensionFont
        {
            get { return mDimensionFont.FontValue; }
        }
        public IXRARIXFont AnnotationFont
        {
            get { return mAnnotationFont.FontValue; }
        }

        #region Colors

        /// <summary>
        /// Assigned once in the constructor and read-only afterwards.
        /// </summary>
        public SBColors Colors { get; }

        #endregion

        #region Overrides

        /// <summary>
        /// The fonts are pushed out only when base.Load returns true. If loading fails, the static
        /// annotation and dimension defaults keep their previous values.
        /// </summary>
        public override bool Load()
        {
            bool retvalue = base.Load();
            if (retvalue)
            {
                InitializeDataClasses();
            }
            return retvalue;
        }

        public override bool Save()
        {
            // Pushing the fonts before saving makes the static defaults match the values being
            // saved, even if the fonts changed since the last load.
            InitializeDataClasses();
            return base.Save();
        }

        #endregion

        /// <summary>
        /// Both calls set static defaults, so the most recent call from any SBPreferences instance
        /// wins.
        /// </summary>
        private void InitializeDataClasses()
        {
            TextAnnotation.SetDefaultAnnotationFont(mAnnotationFont.FontValue);
            Dimension.SetDefaultDimensionFont(mDimensionFont.FontValue);
        }
    }
}
