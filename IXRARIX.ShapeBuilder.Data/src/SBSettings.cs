/*
 * Keeps application settings: the last project path, display precision, default mesh ratio,
 * general material path and report page layout. All of these are held in static preferences and
 * shared by every reader. Load copies Precision into Unit.DisplayDecimalPlaces, and Save copies it
 * back. Between those two calls, the unit setting is therefore the live value.
 */
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data
{
    public class SBSettings : UserPreferences
    {
        /// <summary>
        /// The starting value comes from the user's Personal special folder as returned by
        /// Environment.GetFolderPath.
        /// </summary>
        public static readonly StringPreference DefaultProjectPath = new StringPreference("Last Open Path", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));

        public static readonly IntPreference Precision = new IntPreference("Precision", 3, Unit.MinDecimalPlace, Unit.MaxDecimalPlace);

        private static PhysicalPreference mDefaultMeshRatio = new PhysicalPreference("MeshRatio", 3, ETUnit.Dimensionless, -.0001, 10.0001);
        public static double DefaultMeshRatio
        {
            get { return mDefaultMeshRatio.DoubleValue; }
            set { mDefaultMeshRatio.DoubleValue = value; }
        }
        /// <summary>
        /// This field stays null until an SBSettings is constructed, so DefaultGeneralMaterial must
        /// not be used before that.
        /// </summary>
        private static StringPreference mGeneralMaterialPath;
        public static Material DefaultGeneralMaterial
        {
            get
            {
                // The material is looked up by its stored path on every read. If no material has
                // that path, the getter falls back to Steel.Default.
                Material theMaterial = MaterialDatabase.DB.FindMaterial(mGeneralMaterialPath.ValueText);
                if (theMaterial == null) theMaterial = Steel.Default;
                return theMaterial;
            }
            set
            {
                Debugging.AssertObject(value, "Material must be valid/defined");
                // Only the path is stored, so the next read performs a fresh lookup in
                // MaterialDatabase.DB.
                mGeneralMaterialPath.SetValue(value.Path);
            }
        }

        public SBSettings(string productName, string majorVersion)
            : base(productName, majorVersion, "Settings")
        {
            IPreferenceCategory allcategory = AddCategory("All");
            mGeneralMaterialPath = new StringPreference("General Material", @"IXRARIX\Steel\ASTM A36");
            allcategory.AddPreference(mGeneralMaterialPath);
            allcategory.AddPreference(DefaultProjectPath);
            allcategory.AddPreference(Precision);
            allcategory.AddPreference(mDefaultMeshRatio);

            IPreferenceCategory reportcategory = AddCategory("Reports");
            reportcategory.AddPreference(BaseTextReport.PrintLandscape);
            reportcategory.AddPreference(BaseTextReport.LeftMargin);
            reportcategory.AddPreference(BaseTextReport.RightMargin);
            reportcategory.AddPreference(BaseTextReport.TopMargin);
            reportcategory.AddPreference(BaseTextReport.BottomMargin);
        }

        #region Overrides

        public override bool Load()
        {
            bool retvalue = base.Load();
            // This runs whether or not base.Load succeeded. On failure, the current Precision
            // value is still applied to Unit.
            Unit.DisplayDecimalPlaces = Precision.IntValue;
            return retvalue;
        }

        public override bool Save()
        {
            // The live unit precision is copied back first, so the saved value reflects changes
            // made through Unit since Load.
            Precision.IntValue = Unit.DisplayDecimalPlaces;
            return base.Save();
        }

        #endregion
    }
}
