/*
 * Records a joist girder by its section values and outline polygons alone, with no dimensions of
 * its own to build geometry from.
 */
using System.Collections.Generic;
using IXRARIX.Core.Geometry;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// The equivalent section of a joist girder, known by its section values only.
    /// </summary>
    public class DB_VirtualJoistGirder : DB_AnalysisBlob
    {
        /// <summary>
        /// Every argument goes unchanged to DB_AnalysisBlob; the empty object array fills its last
        /// parameter.
        /// </summary>
        public DB_VirtualJoistGirder(string name, bool isSectionLibrary, string database, string category, string material,
            double area, double I1, double I2, double J, double S1Plus, double S1Minus, double S2Plus, double S2Minus,
            double ShearArea1, double ShearArea2, double angle, List<Arc2D[]> polygonOutlines, List<Arc2D[]> polygonHoles)
            : base(name, isSectionLibrary, database, category, material, area, I1, I2, J, S1Plus, S1Minus, S2Plus, S2Minus,
                  ShearArea1, ShearArea2, angle, polygonOutlines, polygonHoles, new object[0])
        {
        }
    }
}
