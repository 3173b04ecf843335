/*
 * Holds two immutable lists of x and y locations, and adds model extension helpers for extents and
 * materials. The public constructor removes exact duplicates from each list. The lists can be
 * written to a binary stream and rebuilt from one. Two instances compare equal when their lists
 * match element by element within DoubleUtility's tolerance.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Materials;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public sealed class ShearFlowLocations
    {
        const int CURRENT_VERSION = 20181107;

        public IReadOnlyList<double> XLocations { get; }

        public IReadOnlyList<double> YLocations { get; }

        public ShearFlowLocations(IEnumerable<double> xloc, IEnumerable<double> yloc)
        {
            XLocations = DistinctLocations(xloc);
            YLocations = DistinctLocations(yloc);
        }

        /// <summary>
        /// Distinct uses default double equality, so only exactly equal values are dropped. Values
        /// that differ within tolerance stay, even though Equals treats them as equal.
        /// </summary>
        internal static IReadOnlyList<double> DistinctLocations(IEnumerable<double> loc)
        {
            Debugging.AssertObject(loc, "loc sent to ShearFlowLocations");
            return loc.Distinct().ToImmutableArray();
        }

        /// <summary>
        /// A shared empty instance; it compares equal to any instance whose two lists are both
        /// empty.
        /// </summary>
        public static ShearFlowLocations None { get; } = new ShearFlowLocations(Enumerable.Empty<double>(), Enumerable.Empty<double>());

        public string IsValid() => null;

        /// <summary>
        /// Layout: version, x count, x values, y count, y values, version. The stream constructor
        /// reads this exact order.
        /// </summary>
        public void Write(System.IO.BinaryWriter stream)
        {
            void StreamWriteLocations(IReadOnlyList<double> Locations)
            {
                foreach (var l in Locations)
                {
                    stream.Write(l);
                }
            }

            stream.Write(CURRENT_VERSION);
            stream.Write(XLocations.Count);
            StreamWriteLocations(XLocations);
            stream.Write(YLocations.Count);
            StreamWriteLocations(YLocations);
            stream.Write(CURRENT_VERSION);
        }

        /// <summary>
        /// Lists are stored as read, without DistinctLocations, and a count of zero yields an empty
        /// list.
        /// </summary>
        public ShearFlowLocations(System.IO.BinaryReader stream)
        {
            var num = Core.Interfaces.ReadFile.CheckVersion(stream, "ShearFlowLocations", CURRENT_VERSION);
            ImmutableArray<double> streamReadLocations()
            {
                int count = stream.ReadInt32();
                return Enumerable.Range(0, count).Select(i => stream.ReadDouble()).ToImmutableArray();
            }
            XLocations = streamReadLocations();
            YLocations = streamReadLocations();
            Core.Interfaces.ReadFile.DoubleCheckVersion(stream, num);
        }

        public override bool Equals(object obj) => Equals(obj as ShearFlowLocations);

        /// <summary>
        /// Uses only the counts, because lists that are equal under the tolerance comparer must
        /// have equal lengths even when their values differ slightly.
        /// </summary>
        public override int GetHashCode() => XLocations.Count + YLocations.Count;

        public bool Equals(ShearFlowLocations other)
            => other != null && XLocations.SequenceEqual(other.XLocations, DoubleUtility.EqualityComparer) && YLocations.SequenceEqual(other.YLocations, DoubleUtility.EqualityComparer);

        /// <summary>
        /// The reference check comes first so that two nulls compare equal; a single null gives
        /// false before Equals is reached.
        /// </summary>
        public static bool operator ==(ShearFlowLocations a, ShearFlowLocations b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (a is null || b is null)
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(ShearFlowLocations a, ShearFlowLocations b) => !(a == b);
    }

    public static class ModelExtensions
    {
        public static IBox3D Extents(this IReadOnlyModel model)
        {
            var parts = model.ShapeParts.Where(p => !p.IsAHole).ToArray();

            // With no non-hole parts a fixed default box is returned. Otherwise the bounds cover
            // every corner point of every outline of the non-hole parts.
            if (!parts.Any()) { return new Core.Geometry.Box3D(12, 12, 0.0); }

            return IBox3DExtensions.Bounds(from part in parts
                                           from outline in part.Geometry
                                           from pt in outline.Boundary.CornerPoints
                                           select pt);
        }

        public static bool IsComposite(this IReadOnlyModel model) => model.MaterialsUsed().Count > 1;

        /// <summary>
        /// Includes hole parts, since no filter is applied, and merges materials that
        /// EqualMaterials treats as equal; IsComposite is true only when more than one material
        /// remains.
        /// </summary>
        public static IReadOnlyList<Material> MaterialsUsed(this IReadOnlyModel model)
            => (from part in model.ShapeParts
                select part.Material)
               .Distinct(EqualMaterials.Instance)
               .ToList();
    }
}
