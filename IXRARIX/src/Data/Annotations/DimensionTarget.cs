using System;
using System.IO;
using System.Threading;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data.Annotations
{
  /// <summary>
  /// A point a dimension can attach to: a corner of a part or a special point of the section. The
  /// target holds no position itself; its resolver (the part or the project) says where it is now,
  /// so dimensions follow the parts they measure.
  /// </summary>
  public class DimensionTarget : BaseData
  {
    private const int CURRENT_VERSION = 20261214;
    private static long smSelections;

    /// <summary>
    /// Makes a target's graphic; set by the graphics view, unset while none exists.
    /// </summary>
    public static Action<DimensionTarget> GraphicsFactory;

    public DimensionTarget( IDimensionTargetResolver resolver )
      : base( "target" )
    {
      Core.Utility.Debugging.AssertObject( resolver, "resolver sent to DimensionTarget" );
      TargetResolver = resolver;
    }

    /// <summary>
    /// Reads a saved target, keeping its saved ID so dimensions read later find it.
    /// </summary>
    public DimensionTarget( BinaryReader stream, IReadReference project, IDimensionTargetResolver resolver )
      : this( resolver )
    {
      Read( stream, project );
    }

    public IDimensionTargetResolver TargetResolver { get; }

    /// <summary>
    /// Where the target is now; null when its resolver cannot place it (a point not calculated yet).
    /// </summary>
    public IPoint3D CurrentLocation => TargetResolver.GetTargetLocation( this );

    public bool HasValidCurrentLocation => CurrentLocation != null;

    /// <summary>
    /// Rises with each selection of any target, so ordering by it gives the order the targets were
    /// picked in.
    /// </summary>
    public long SelectionTime { get; private set; }

    public bool References( IDimensionTargetResolver resolver ) => ReferenceEquals( TargetResolver, resolver );

    public override void PrivateProjectSelect( SelectAction action )
    {
      bool wasSelected = IsSelected;
      base.PrivateProjectSelect( action );
      if( IsSelected && !wasSelected )
        SelectionTime = Interlocked.Increment( ref smSelections );
    }

    protected override void CreateVisual()
    {
      GraphicsFactory?.Invoke( this );
    }

    public override string IsValid()
    {
      return HasValidCurrentLocation ? null : "The point has no location yet.";
    }

    public override void Write( BinaryWriter stream )
    {
      stream.Write( CURRENT_VERSION );
      base.Write( stream );
      stream.Write( CURRENT_VERSION );
    }

    public override void Read( BinaryReader stream, IReadReference project )
    {
      int version = ReadFile.CheckVersion( stream, nameof( DimensionTarget ), CURRENT_VERSION );
      base.Read( stream, project );
      ReadFile.DoubleCheckVersion( stream, version );
    }
  }
}
