/*
 * Holds read-only display data for a tree of parametric shapes. Each category has a name, an image
 * and a list of items, and each item has a shape name and an image. Names and images are
 * debug-asserted when constructed. When asked, an item creates a new parametric shape from its
 * name and passes it, with the drop position, to the shared controller.
 */
using System.Linq;
using System.Collections.Generic;

using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.ShapeBuilder.Management;

namespace IXRARIX.ShapeBuilder.Controls
{
    public class ParaTreeItem
    {
        #region Constructor

        public ParaTreeItem(string shapeName, string image)
        {
            Debugging.AssertString(shapeName, $"{nameof(shapeName)} sent to {nameof(ParaTreeItem)}");
            Debugging.AssertString(image, $"{nameof(image)} sent to {nameof(ParaTreeItem)}");

            this.mShapeName = shapeName;
            this.mShapeImage = image;
        }

        #endregion

        #region Methods

        public string ShapeName
        {
            get
            { return this.mShapeName; }
        }

        public string ShapeImage
        {
            get
            { return this.mShapeImage; }
        }

        public void CreateShape(double dropX, double dropY, bool zeroIfFirst)
        {
            // Get the shape via making a new copy of the shape.
            var shape = ParametricShapeManager.NewParametricShape(this.ShapeName);
            // If the manager returns no shape for this name, nothing is added and the drop is
            // silently ignored.
            if (shape == null)
                return;
            // The drop coordinates and the zeroIfFirst flag are passed to the controller
            // unchanged.
            SB.Controller.AddShape(shape, dropX, dropY, zeroIfFirst);
        }

        #endregion

        #region Data

        private readonly string mShapeName;
        private readonly string mShapeImage;

        #endregion
    }

    /// <summary>
    /// ParaTreeCategory
    /// </summary>
    public class ParaTreeCategory
    {
        #region Constructor

        public ParaTreeCategory(string name, string image, IEnumerable<ParaTreeItem> shapes)
        {
            Debugging.AssertString(name, $"{nameof(name)} sent to {nameof(ParaTreeCategory)}");
            Debugging.AssertString(image, $"{nameof(image)} sent to {nameof(ParaTreeCategory)}");
            Debugging.AssertObject(shapes, $"{nameof(shapes)} sent to {nameof(ParaTreeCategory)}");

            this.mCategoryName = name;
            this.mImage = image;
            // ToList builds a new list, so later changes to the caller's sequence do not alter
            // this category's items, although the items themselves are shared.
            this.mShapes = shapes.ToList();
        }

        #endregion

        #region Properties

        public string CategoryName
        {
            get
            { return this.mCategoryName; }
        }

        public IEnumerable<ParaTreeItem> Shapes
        {
            get
            { return this.mShapes; }
        }

        public string ShapeImage
        {
            get
            { return this.mImage; }
        }

        #endregion

        #region Data
        private string mCategoryName;
        private string mImage;
        private List<ParaTreeItem> mShapes;
        #endregion
    }
}
