/*
 * Works out, for a list of section parts, whether they touch and how much area they share, and
 * exposes the answers as three read-only properties in the Proximity category. Refresh recomputes
 * both answers and sets each property's visibility and text. The touch and overlap rows become
 * visible only when exactly two parts are given and each has exactly one boundary; otherwise their
 * text is "?". The area row also needs a positive overlap before it shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Units;
using IXRARIX.Core.Interfaces;
using IXRARIX.ShapeBuilder.Management.ViewModels;
using IXRARIX.Data;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using static IXRARIX.Core.Utility.FunctionalExtensions;

namespace IXRARIX.ShapeBuilder.Inspectors
{
   /// <summary>Compute the relative proximity of two items</summary>
   public class Proximity
   {
      private readonly IReadOnlyList<UISectionPart> mParts;
      private readonly ReadOnlyPropertyInfo mTouchingInfo;
      private readonly ReadOnlyPropertyInfo mOverlapInfo;
      private readonly ReadOnlyPropertyInfo mOverlapAreaInfo;

      public Proximity(IReadOnlyList<UISectionPart> parts)
      {
         mParts = parts;
         mTouchingInfo = ProximityInfo(nameof(Touching), "Just Touch?", "Do the selected parts share a boundary line or point?");
         mOverlapInfo = ProximityInfo("Overlap", "Has Overlap?", "Do the selected parts have area in common?");
         mOverlapAreaInfo = ProximityInfo(nameof(OverlapArea), "   Overlap Area", "The area common to the selected parts.");
      }

      private ReadOnlyPropertyInfo ProximityInfo(string id, string displayName, string description)
      {
         return new ReadOnlyPropertyInfo(id, displayName, description, "Proximity", "?");
      }

      public void Refresh()
      {
         UpdateTouching();
         UpdateOverlap();
      }

      public IEnumerable<ReadOnlyPropertyInfo> Properties => new[] {mTouchingInfo, mOverlapInfo, mOverlapAreaInfo}.Enumerate();

      private void UpdateTouching()
      {
         var touching = Touching();

         mTouchingInfo.IsVisible = touching.HasValue;
         mTouchingInfo.UpdateValue(TouchingMsg(touching));
      }

      private void UpdateOverlap()
      {
         var overlap = OverlapArea();

         mOverlapInfo.IsVisible = overlap.HasValue;
         mOverlapInfo.UpdateValue(OverlapMsg(overlap));
         // A null area compares as not greater than zero, so the area row appears only when the
         // parts really overlap.
         mOverlapAreaInfo.IsVisible = overlap > 0 && overlap.HasValue;
         mOverlapAreaInfo.UpdateValue(OverlapAreaMsg(overlap));
      }

      private string TouchingMsg(bool? touching) => touching.HasValue ? (touching.Value ? "Yes" : "No") : "?";

      private string OverlapMsg(double? area) => area.HasValue ? (area > 0 ? "Yes" : "No") : "?";

      /// <summary>
      /// This also falls back to "?" if the unit formatter returns null.
      /// </summary>
      private string OverlapAreaMsg(double? area) => (area.HasValue ? Unit.ShowWithUnit(area.Value, ETUnit.AREA_SMALL_UNIT) : null) ?? "?";

      private bool? Touching()
      {
         // The two-part, single-boundary check protects the index and First calls that follow.
         return !HaveTwoSingleBoundaryParts ? null : Clipper.Touch(FirstBoundary(mParts[0]), FirstBoundary(mParts[1]));
      }

      private double? OverlapArea()
      {
         // Example: an intersection that yields pieces with areas 2 and 3 gives 5; a failed
         // intersection gives 0, which shows as "No".
         if (HaveTwoSingleBoundaryParts)
            return Clipper.Intersect(FirstBoundary(mParts[0]), FirstBoundary(mParts[1]), out List<Polygon3D> result)
               ? result.Sum(p => p.Area)
               : 0;
         return null;
      }

      /// <summary>
      /// Each part's boundaries come from the geometry of its wrapped shape, so a part made of two
      /// geometries fails this check.
      /// </summary>
      private bool HaveTwoSingleBoundaryParts => mParts.Count == 2 && Boundaries(mParts[0]).Count() == 1 && Boundaries(mParts[1]).Count() == 1;

      private static Polygon3DClipper Clipper => Polygon3DClipper.Default;

      private static IPolygon3D FirstBoundary(UISectionPart uiPart) => Boundaries(uiPart).First();

      private static IEnumerable<IPolygon3D> Boundaries(UISectionPart uiPart) => uiPart.WrappedShape.Geometry.Select(g => g.Boundary);
   }
}
