using System;
using System.Linq;
using Ab3d.Common.Models;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Management;
using IXRARIX.ShapeBuilder.Data.Model;
using Ab3d.Visuals;
using IXRARIX.ShapeBuilder.Data.Model.SketchObjects;
using IXRARIX.Data;
using IXRARIX.Data.EngineeringData;

namespace IXRARIX.ShapeBuilder.Data
  {
  ///////////////////////////////////////////////////////////////////////////////
  ///
  /// Selection subclass for keeping track of the user's selections (different
  /// from standard desktop selection).
  ///

  public class SBSelection : Selection<Change>
  {
    #region Private Variables

    // Create and initialize the singleton object
    private static System.Lazy<SBSelection> mInstance = new  System.Lazy<SBSelection>( ()=>new SBSelection() );

    #endregion Private Variables


    #region Private Constructor

    // Private so that only the singleton instance can be created.
    private SBSelection()
      : base()
    { }

    /// <summary>
    /// Created on first access; System.Lazy makes the construction thread-safe by default.
    /// </summary>
    public static SBSelection Instance
    {
      get { return mInstance.Value; }
    }

    #endregion Private Constructor

    #region Private functions

    // Use the Change constructor to build an object
    protected override Change BuildSelectionChange()
    {
      return new Change( ChangeType.Selection );
    }


    protected override void Modify( Change change, BaseData item )
    {
      // Nothing to do.
    }


    /// <summary>
    /// Returning true lets every item be selected regardless of its display state.
    /// </summary>
    protected override bool IsGraphicsVisible( BaseData item )
    {
      // It should always be selectable if it's in the structure.
      return true;
    }
    #endregion Private Functions
  }
  }
