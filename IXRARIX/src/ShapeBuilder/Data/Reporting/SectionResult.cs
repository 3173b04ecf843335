/*
 * A double report result that carries E and Fy transformation flags and a short description;
 * BaseSimpleTable reads these for its Definition column and footnote.
 */
using IXRARIX.Core.Utility.Reporting;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class SectionResult : DoubleReportResult
    {
        public const string E_Mod_Note = @"* means transformed by E/E_base";
       
        public const string Fy_Mod_Note = @"** means transformed by Fy/Fy_base";

        public bool EMod => isEMod;
        public bool FyMod => isFyMod;

        public string ShortDescription => mShortDescription;



        private readonly bool isEMod, isFyMod;
        private readonly string mShortDescription;



        private static string FullName(string name, bool emod, bool fymod)
        {
            // The E flag wins: with both flags set the name gets one star, so "Ix" becomes "Ix*",
            // not "Ix**".
            if (emod) return name + "*";
            return fymod
                   ? name + "**" 
                   : name;
        }

        private static string FullDescription(string description, bool emod, bool fymod)
        {
            // Uses the same precedence as FullName, and App joins with a comma, so "Area" with the
            // E flag gives "Area, * means transformed by E/E_base".
            if (emod) return App(description, E_Mod_Note);
            return fymod
                   ? App(description, Fy_Mod_Note) 
                   : description;
        }

        private static string App(string description, string note)
        {
            return description + @", " + note;
        }
    }
}
