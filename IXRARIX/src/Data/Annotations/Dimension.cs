using System;
using System.Collections.Generic;
using System.IO;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;

namespace IXRARIX.Data.Annotations
{
  /// <summary>
  /// A dimension between two targets (or the angle at a third), drawn as two leader lines and a
  /// dimension line or arc with the measured value as its text. The annotation's own location is
  /// the offset the user dragged the text by, so the dimension keeps its place beside the targets
  /// when they move.
  /// </summary>
  public class Dimension : TextAnnotation
  {
    public enum Measure
    {
      Horizontal,
      Vertical,
      Parallel,
      Angular
    }

    private const int CURRENT_VERSION = 20261214;

    /// <summary>
    /// How far a new dimension line is set off from the points it measures (a length).
    /// </summary>
    public const double DefaultPerpendicularOffset = 1.0;

    private static IXRARIXFont smDefaultFont = new IXRARIXFont( "Arial", 16, IXRARIXFontStyle.Regular );

    private Measure mMeasure;
    private DimensionTarget mStart;
    private DimensionTarget mEnd;
    private DimensionTarget mAngleCenter;
    private bool mAutoCreated;

    #region Constructors

    public Dimension( Measure option, DimensionTarget start, DimensionTarget end, DimensionTarget angleCenter = null, bool autoCreated = false )
      : this()
    {
      Debugging.AssertObject( start, "start sent to Dimension" );
      Debugging.AssertObject( end, "end sent to Dimension" );
      Debugging.AssertCondition( option != Measure.Angular || angleCenter != null, "an angular dimension needs a center" );
      mMeasure = option;
      mStart = start;
      mEnd = end;
      mAngleCenter = option == Measure.Angular ? angleCenter : null;
      mAutoCreated = autoCreated;
    }

    /// <summary>
    /// An empty dimension, to be filled by Read.
    /// </summary>
    public Dimension()
      : base( Point3D.Origin, "dimension" )
    {
      PrivateProjectRename( "dimension" );
      mFont = smDefaultFont;
    }

    public Dimension( Dimension toCopy )
      : base( toCopy )
    {
      mMeasure = toCopy.mMeasure;
      mStart = toCopy.mStart;
      mEnd = toCopy.mEnd;
      mAngleCenter = toCopy.mAngleCenter;
      mAutoCreated = toCopy.mAutoCreated;
    }

    #endregion Constructors

    #region Fonts

    public static void SetDefaultDimensionFont( IXRARIXFont font )
    {
      Debugging.AssertObject( font, "font sent to SetDefaultDimensionFont" );
      smDefaultFont = font;
    }

    /// <summary>
    /// Takes the current default dimension font.
    /// </summary>
    public void SetDefaultFont()
    {
      mFont = smDefaultFont;
    }

    #endregion Fonts

    #region Targets

    public DimensionTarget Start => mStart;

    public DimensionTarget End => mEnd;

    /// <summary>
    /// The vertex of an angular dimension; null for the others.
    /// </summary>
    public DimensionTarget AngleCenter => mAngleCenter;

    public IEnumerable<DimensionTarget> Targets => mAngleCenter == null ? new[] { mStart, mEnd } : new[] { mStart, mEnd, mAngleCenter };

    public bool IsAngle => mMeasure == Measure.Angular;

    public bool IsAutoCreated => mAutoCreated;

    #endregion Targets

    #region Geometry

    /// <summary>
    /// The dragged offset of the text, kept as the annotation's own location.
    /// </summary>
    private IPoint3D Offset => base.TextLocation;

    /// <summary>
    /// Direction of a linear dimension line.
    /// </summary>
    private IVector3D Along
    {
      get
      {
        switch( mMeasure )
        {
          case Measure.Vertical:
            return Vector3D.GlobalY;
          case Measure.Parallel:
            IPoint3D a = mStart.CurrentLocation, b = mEnd.CurrentLocation;
            double length = Math.Sqrt( a.DistanceSquaredTo( b ) );
            return length > DoubleUtility.Tolerance ? new Vector3D( ( b.X - a.X ) / length, ( b.Y - a.Y ) / length, 0.0 ) : Vector3D.GlobalX;
          default:
            return Vector3D.GlobalX;
        }
      }
    }

    /// <summary>
    /// For a linear dimension the in-plane normal of the dimension line; for an angle the normal of
    /// the plane swept from the start leader to the end leader.
    /// </summary>
    public IVector3D Perpendicular
    {
      get
      {
        if( IsAngle )
          return StartLeaderLine.Cross( EndLeaderLine );
        IVector3D along = Along;
        return new Vector3D( -along.Y, along.X, 0.0 );
      }
    }

    /// <summary>
    /// Where the dimension line meets the start leader (for an angle, where the arc starts).
    /// </summary>
    public IPoint3D OffsetStartPoint => IsAngle ? ArcPoint( mStart ) : LinePoint( mStart.CurrentLocation );

    public IPoint3D OffsetEndPoint => IsAngle ? ArcPoint( mEnd ) : LinePoint( mEnd.CurrentLocation );

    public ILine3D StartLeaderLine => new Line3D( IsAngle ? mAngleCenter.CurrentLocation : mStart.CurrentLocation, OffsetStartPoint );

    public ILine3D EndLeaderLine => new Line3D( IsAngle ? mAngleCenter.CurrentLocation : mEnd.CurrentLocation, OffsetEndPoint );

    /// <summary>
    /// The angle at the center, in radians from 0 to pi; 0 for a linear dimension.
    /// </summary>
    public double Angle => IsAngle ? Ray( mStart ).Angle( Ray( mEnd ) ) : 0.0;

    /// <summary>
    /// The text sits on the middle of the dimension line, moved along it by the dragged offset; the
    /// text of an angle sits where it was dragged, on the arc through it.
    /// </summary>
    public override IPoint3D TextLocation
    {
      get
      {
        if( IsAngle )
          return DefaultAngleText().WithAdd( Offset );
        IPoint3D start = OffsetStartPoint, end = OffsetEndPoint;
        IVector3D along = Along;
        double shift = Dot( Offset, along );
        return new Point3D( ( start.X + end.X ) / 2 + shift * along.X, ( start.Y + end.Y ) / 2 + shift * along.Y, ( start.Z + end.Z ) / 2 );
      }
    }

    /// <summary>
    /// The measured value in the current units.
    /// </summary>
    public override string Text => IsValid() != null ? "?" : IsAngle ? Unit.show( ETUnit.Angle, Angle ) : Unit.show( ETUnit.Length, Value );

    private double Value
    {
      get
      {
        IPoint3D a = mStart.CurrentLocation, b = mEnd.CurrentLocation;
        switch( mMeasure )
        {
          case Measure.Horizontal:
            return Math.Abs( b.X - a.X );
          case Measure.Vertical:
            return Math.Abs( b.Y - a.Y );
          default:
            return Math.Sqrt( a.DistanceSquaredTo( b ) );
        }
      }
    }

    /// <summary>
    /// The point on the dimension line level with p: the line runs through the midpoint of the
    /// targets, moved across by the dragged offset.
    /// </summary>
    private IPoint3D LinePoint( IPoint3D p )
    {
      IPoint3D a = mStart.CurrentLocation, b = mEnd.CurrentLocation;
      IVector3D normal = Perpendicular;
      var middle = new Point3D( ( a.X + b.X ) / 2, ( a.Y + b.Y ) / 2, ( a.Z + b.Z ) / 2 );
      double across = Dot( middle.WithSubtract( p ), normal ) + Dot( Offset, normal );
      return p.WithAdd( across * normal.X, across * normal.Y, 0.0 );
    }

    private IVector3D Ray( DimensionTarget target )
    {
      return new Line3D( mAngleCenter.CurrentLocation, target.CurrentLocation );
    }

    /// <summary>
    /// Text of an angle before any drag: on the bisector, at half the shorter leg.
    /// </summary>
    private IPoint3D DefaultAngleText()
    {
      IPoint3D center = mAngleCenter.CurrentLocation;
      IVector3D a = Unit3( Ray( mStart ) ), b = Unit3( Ray( mEnd ) );
      var bisector = new Vector3D( a.X + b.X, a.Y + b.Y, 0.0 );
      double size = Math.Sqrt( bisector.Dot( bisector ) );
      IVector3D direction = size > DoubleUtility.Tolerance ? Unit3( bisector ) : new Vector3D( -a.Y, a.X, 0.0 );
      double radius = 0.5 * Math.Min( Length( Ray( mStart ) ), Length( Ray( mEnd ) ) );
      return center.WithAdd( radius * direction.X, radius * direction.Y, 0.0 );
    }

    /// <summary>
    /// Where the arc through the text crosses the ray to target.
    /// </summary>
    private IPoint3D ArcPoint( DimensionTarget target )
    {
      IPoint3D center = mAngleCenter.CurrentLocation;
      double radius = Math.Sqrt( center.DistanceSquaredTo( TextLocation ) );
      IVector3D ray = Unit3( Ray( target ) );
      return center.WithAdd( radius * ray.X, radius * ray.Y, radius * ray.Z );
    }

    private static double Dot( IPoint3D p, IVector3D v ) => p.X * v.X + p.Y * v.Y + p.Z * v.Z;

    private static double Length( IVector3D v ) => Math.Sqrt( v.Dot( v ) );

    private static IVector3D Unit3( IVector3D v )
    {
      double length = Length( v );
      return new Vector3D( v.X / length, v.Y / length, v.Z / length );
    }

    #endregion Geometry

    #region BaseData

    /// <summary>
    /// Null when every target has a location and the measured points are apart.
    /// </summary>
    public override string IsValid()
    {
      foreach( DimensionTarget target in Targets )
      {
        if( target == null || !target.HasValidCurrentLocation )
          return "A point of the dimension has no location.";
      }
      if( IsAngle )
      {
        if( mAngleCenter.CurrentLocation.IsSameLocation( mStart.CurrentLocation ) || mAngleCenter.CurrentLocation.IsSameLocation( mEnd.CurrentLocation ) )
          return "The center of an angle must differ from its two other points.";
      }
      else if( Value <= DoubleUtility.Tolerance )
      {
        return "The two points of the dimension are at the same place in the direction measured.";
      }
      return null;
    }

    public override void PrivateProjectAssignment( IBaseData data )
    {
      var toCopy = data as Dimension;
      Debugging.AssertObject( toCopy, "data null or not a Dimension" );
      base.PrivateProjectAssignment( data );
      mMeasure = toCopy.mMeasure;
      mStart = toCopy.mStart;
      mEnd = toCopy.mEnd;
      mAngleCenter = toCopy.mAngleCenter;
      mAutoCreated = toCopy.mAutoCreated;
    }

    /// <summary>
    /// The targets are written by ID; Read finds them in the project, so the targets must be read
    /// before the dimensions.
    /// </summary>
    public override void Write( BinaryWriter stream )
    {
      stream.Write( CURRENT_VERSION );
      base.Write( stream );
      stream.Write( (int)mMeasure );
      stream.Write( mStart.ID );
      stream.Write( mEnd.ID );
      stream.Write( mAngleCenter?.ID ?? -1 );
      stream.Write( mAutoCreated );
      stream.Write( CURRENT_VERSION );
    }

    public override void Read( BinaryReader stream, IReadReference project )
    {
      int version = ReadFile.CheckVersion( stream, nameof( Dimension ), CURRENT_VERSION );
      base.Read( stream, project );
      mMeasure = (Measure)stream.ReadInt32();
      mStart = project.FindObjectByID<DimensionTarget>( stream.ReadInt32() );
      mEnd = project.FindObjectByID<DimensionTarget>( stream.ReadInt32() );
      int center = stream.ReadInt32();
      mAngleCenter = center < 0 ? null : project.FindObjectByID<DimensionTarget>( center );
      mAutoCreated = stream.ReadBoolean();
      ReadFile.DoubleCheckVersion( stream, version );
      if( mStart == null || mEnd == null || ( mMeasure == Measure.Angular && mAngleCenter == null ) )
        throw new IXRARIXException( "The file is damaged: a dimension refers to a point that is not in the project." );
    }

    #endregion BaseData
  }
}
