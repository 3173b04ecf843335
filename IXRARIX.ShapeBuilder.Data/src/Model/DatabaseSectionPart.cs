/*
 * Wraps a shape from the shape database as an array part and hands it to the base class as the
 * shape to lay out and turn into geometry. Every path that sets the shape, including the
 * constructors, project assignment and Read, goes through InternalChangeDBShape, which stores the
 * shape, makes a rebar shape target centroids only and rebuilds the geometry parts. An analysis
 * blob with no outlines is laid out from its drawing geometry instead, and a part holding exactly
 * a DB_AnalysisBlob reports that its location is not a centroid.
 */
#region using
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using System;
using System.IO;
#endregion

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public class DatabaseSectionPart : ArrayPart
    {
        /// <summary>
        /// Starts with the default rectangle so the part has a shape before any other call.
        /// </summary>
        public DatabaseSectionPart()
        {
            InternalChangeDBShape(DB_Rectangle.Default);
        }

        public DatabaseSectionPart(string name, DB_Base shape, Material material, int number1, int number2, double spacing1, double spacing2)
            :
            base(name, material, number1, number2, spacing1, spacing2)
        {
            InternalChangeDBShape(shape);
        }

        public DatabaseSectionPart(string name, DB_Base shape, Material material)
            :
            base(name, material, Point3D.Origin, false)
        {
            InternalChangeDBShape(shape);
        }
        
        /// <summary>
        /// Takes the material from the shape's default material setting.
        /// </summary>
        public DatabaseSectionPart(string name, DB_Base shape)
            :
            base(name, FindDefaultMaterial(shape), Point3D.Origin, false)
        {
            InternalChangeDBShape(shape);
        }

        /// <summary>
        /// Looks the shape's default material up first as a path and then as a short name, and
        /// falls back to the general default material from the settings when neither finds one; a
        /// null shape passes null to both lookups.
        /// </summary>
        private static Material FindDefaultMaterial(DB_Base shape)
        {
            Material material = MaterialDatabase.DB.MaterialFromPath(shape?.DefaultMaterial);

            if (material == null)
            {
                material = MaterialDatabase.DB.MaterialFromShortName(shape?.DefaultMaterial) ?? SBSettings.DefaultGeneralMaterial;
            }

            return material;
        }

        /// <summary>
        /// Uses the same shape object as the source, and rebuilds the geometry parts for this
        /// instance.
        /// </summary>
        public DatabaseSectionPart(DatabaseSectionPart ssa)
            :
            base(ssa)
        {
            InternalChangeDBShape(ssa.mShape);
        }

        public override StructuralSectionPart Clone()
        {
            return new DatabaseSectionPart(this);
        }

        public override ArrayPart ArrayPartClone()
        {
            return new DatabaseSectionPart(this);
        }

        public Type ContainedType
        {
            get { return mShape.GetType(); }
        }

        public override string ContainedName
        {
            get { return mShape.Name; }
        }

        public void ChangeDataBaseShape(DB_Base shape)
        {
            CheckID();

            InternalChangeDBShape(shape);
        }

        public string DBShapeCategory
        {
            get { return mShape.CategoryPath; }            
        }

        
        public string Path
        {
            get { return mShape.Path; }
        }

        DB_Base mShape;
        public DB_Base DBShape
        {
            get { return mShape; }
        }

        /// <summary>
        /// False only for an analysis blob with no outlines; any other shape counts as having
        /// geometry.
        /// </summary>
        public bool HasRealGeometry
        {
            get
            {
                bool hasOutline = true;
                var blob = mShape as DB_AnalysisBlob;
                if (blob != null)
                    hasOutline = blob.Outlines > 0;

                return hasOutline;                
            }
        }


        public override bool LocationPointIsCentroid
        {
            get
            {
                return ContainedType != typeof(DB_AnalysisBlob);
            }
        }

        /// <summary>
        /// An analysis blob with no outlines gives its drawing geometry instead, so the array code
        /// still has outlines to copy.
        /// </summary>
        protected override IShapeGeometry Shape
        {
            get
            {
                IShapeGeometry shape = mShape;

                var blob = mShape as DB_AnalysisBlob;
                if (blob != null)
                {
                    if (blob.Outlines == 0)
                        shape = blob.DrawingGeometry;
                }

                return shape;
            }
        }

        /// <summary>
        /// Requires a non-null, valid shape; a rebar shape switches the target points to centroids
        /// only.
        /// </summary>
        private void InternalChangeDBShape(DB_Base shape)
        {
            Debugging.AssertObject(shape, "shape must be defined");
            Debugging.AssertCondition(shape.IsValid() == null, "this needs to be checked before changing the shape");

            mShape = shape;

            if (shape is DB_Rebar)
            {
                mTargetCentroidsOnly = true;
            }

            SetupGeometryParts();
        }

        public override void PrivateProjectAssignment(IBaseData d)
        {
            var b = d as DatabaseSectionPart;

            base.PrivateProjectAssignment(b);

            // Runs the shape change again so the geometry parts reflect both the copied layout and
            // the shape.
            InternalChangeDBShape(b.mShape);
        }

        /// <summary>
        /// Checks the array settings first, and the shape only when those pass.
        /// </summary>
        public override string IsValid()
        {
            string result = base.IsValid();
            if (result == null)
                result = mShape.IsValid();

            return result;
        }

        #region scaffolding
        private int FirstVersion { get { return 20130626; } }
        private int CurrentVersion { get { return 20130626; } }
        #endregion

        #region file

        /// <summary>
        /// Base fields are written before the shape, in the order Read expects.
        /// </summary>
        public override void Write(BinaryWriter stream)
        {
            Debugging.CheckCondition(ID > 0);

            stream.Write(CurrentVersion);

            base.Write(stream);

            DBShapeFactory.Write(stream, mShape);

            stream.Write(CurrentVersion);
        }

        public override void Read(BinaryReader stream, Core.Interfaces.IReadReference project)
        {
            int version = ReadFile.CheckVersion(stream, "DatabaseSectionPart", CurrentVersion);

            base.Read(stream, project);

            mShape = DBShapeFactory.Read(stream);

            ReadFile.DoubleCheckVersion(stream, version);

            // Runs after the trailing version check, so the geometry is rebuilt from the fully
            // read layout and shape.
            InternalChangeDBShape(mShape);
        }
        #endregion
    }
}
