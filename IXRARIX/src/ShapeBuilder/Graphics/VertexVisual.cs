/*
 * Draws a vertex as a small shared sphere placed at the vertex's X and Y with Z fixed at 0. The
 * sphere mesh and preferences are static, built on first use and rebuilt when the base graphics
 * raise their preferences-changed event. Each instance adds one model using the shared frozen
 * mesh, and line and picture views share the same visuals and transform.
 */
using Ab3d.Meshes;
using IXRARIX.Data.Annotations;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace IXRARIX.ShapeBuilder.Graphics
{
    public class VertexVisual : SBBaseVisual3D
    {
        public static int vertexLength;
        public static Color vertexColor;
        private DimensionTarget mVertex;
        /// <summary>
        /// Replaced by UpdateStaticObjects, which the Preferences getter runs first when the sphere
        /// has not yet been built.
        /// </summary>
        public static PreferenceData vertexPreferences = new PreferenceData(vertexLength, new SolidColorBrush(vertexColor),
            new SolidColorBrush(vertexColor));
        private static Geometry3D mSphere = null;

        private static void OnPreferencesChange(object sender, System.EventArgs args)
        {
            UpdateStaticObjects();
        }

        /// <summary>
        /// Subscribes once per type, so every preferences change rebuilds the shared mesh and
        /// preferences for all vertices.
        /// </summary>
        static VertexVisual()
        {
            BaseGraphics.PreferencesChangedEvent += OnPreferencesChange;
        }

        /// <summary>
        /// Sets fixed size 5 and red, and builds the sphere with radius and segment count both 5;
        /// freezing it makes it unmodifiable so all instances can share it.
        /// </summary>
        public static void UpdateStaticObjects()
        {
            vertexLength = 5;
            vertexColor = Colors.Red;

            vertexPreferences = new PreferenceData(vertexLength, new SolidColorBrush(vertexColor),
                new SolidColorBrush(vertexColor));

            SphereMesh3D mesh = new SphereMesh3D(new Point3D(0, 0, 0), 5, 5);
            mSphere = mesh.Geometry;
            mSphere.Freeze();
        }

        /// <summary>
        /// Uses the static sphere, which has to be built by this point; InitializeClass builds it
        /// when it is still null.
        /// </summary>
        public VertexVisual(DimensionTarget v, GraphicObjectLayer myLayer)
            : base(v, VisualObjectType.MODEL_OBJECT, myLayer)
        {
            mVertex = v;

            lineViewTransform = new VisualTransform(VisualTransform.ETTransformType.PIXEL_ALL_TRANFORM |
                                                    VisualTransform.ETTransformType.LINE_TRANSFORM |
                                                    VisualTransform.ETTransformType.SELECTION_ALL_EXPANDER |
                                                    VisualTransform.ETTransformType.OFFSET_TRANSFORM);

            // Both views share one transform and one visual collection, so updating either updates
            // both.
            pictureViewTransform = lineViewTransform;

            pictureViewLines = new GeometryModel3D();
            pictureViewLines.Geometry = mSphere;
            pictureViewLines.Material = Material;
            pictureViewVisuals.Children.Add(pictureViewLines);

            lineViewVisuals = pictureViewVisuals;

            pictureViewVisuals.Transform = pictureViewTransform.Transform;
        }



        protected override void InitializeClass()
        {
            if (mSphere == null)
            {
                UpdateStaticObjects();
            }
        }

        public DimensionTarget Vertex
        {
            get { return mVertex; }
        }

        protected override PreferenceData Preferences
        {
            get
            {
                if (mSphere == null)
                {
                    UpdateStaticObjects();
                }

                return vertexPreferences;
            }
        }

        /// <summary>
        /// Only Position and Everything changes move the sphere; other change types leave its
        /// position as it is.
        /// </summary>
        protected override void SetTransformation(ETGraphicChangeType type = ETGraphicChangeType.Everything)
        {
            base.SetTransformation(type);

            if (type == ETGraphicChangeType.Position || type == ETGraphicChangeType.Everything)
            {
                CurrentTransform.UpdatePosition(mVertex.CurrentLocation.X, mVertex.CurrentLocation.Y, 0);
            }
        }

        /// <summary>
        /// Vertices show no labels; a new empty list is returned on each read.
        /// </summary>
        public override System.Collections.Generic.List<GraphicText> Text
        {
            get
            {
                return new System.Collections.Generic.List<GraphicText>();
            }
        }

        /// <summary>
        /// X is formatted with its unit and Y without one.
        /// </summary>
        public override string FlyOverText
        {
            get
            {
                return
                    "Vertex:\n"
                    +
                    " X: " + IXRARIX.Core.Units.Unit.show(IXRARIX.Core.Units.ETUnit.LENGTH_LARGE_UNIT, Vertex.CurrentLocation.X, IXRARIX.Core.Units.ETUnitFormat.NICE_UNIT, -1, IXRARIX.Core.Units.ETShowUnit.SHOW_UNIT) + "\n" +
                    " Y: " + IXRARIX.Core.Units.Unit.show(IXRARIX.Core.Units.ETUnit.LENGTH_LARGE_UNIT, Vertex.CurrentLocation.Y, IXRARIX.Core.Units.ETUnitFormat.NICE_UNIT, -1, IXRARIX.Core.Units.ETShowUnit.NO_UNIT);
            }
        }
    }
}
