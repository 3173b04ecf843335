/*
 * Holds two lists of shear flow positions, one for X and one for Y, writes them to a versioned
 * binary stream and compares instances by value. The ordinary constructor passes both inputs
 * through FixIfy. The stream constructor reads back what Write stores, in the same order and
 * between matching version stamps. Equality compares both lists in sequence using
 * DoubleUtility.EqualityComparer.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    /// <summary>
    /// a small class for holding and comparing shear flow locations.  
    /// </summary>
    public sealed class ShearFlowLocations
    {
        /// <summary>
        /// Shared instance whose X and Y lists both have zero entries.
        /// </summary>
        private static readonly ShearFlowLocations sNone = new ShearFlowLocations(Enumerable.Empty<double>(), Enumerable.Empty<double>());
        /// <summary>
        /// return an empty locations
        /// </summary>
        public static ShearFlowLocations None { get { return sNone; } }

        private readonly IReadOnlyList<double> mXLocations;
        private readonly IReadOnlyList<double> mYLocations;

        public ShearFlowLocations(IEnumerable<double> xloc, IEnumerable<double> yloc)
        {
            mXLocations = FixIfy(xloc);
            mYLocations = FixIfy(yloc);
        }

        public IReadOnlyList<double> XLocations { get { return mXLocations; } }
        public IReadOnlyList<double> YLocations { get { return mYLocations; } }

        /// <summary>
        /// Distinct uses default double equality, so only exact repeats are dropped and first-seen
        /// order is kept; e.g. {1.0, 2.0, 1.0} becomes [1.0, 2.0].
        /// </summary>
        internal static IReadOnlyList<double> FixIfy(IEnumerable<double> loc)
        {
            Debugging.AssertObject(loc, "loc sent to ShearFlowLocations");
            return loc.Distinct().ToImmutableArray();
        }

        public string IsValid() { return null; }

        #region read/write
        static int CurrentVersion { get { return 20181107; } }
        /// <summary>
        /// write this object to a binary writer stream
        /// </summary>
        /// <param name="stream"></param>
        public void Write(System.IO.BinaryWriter stream)
        {
            // Layout is version, X count, X values, Y count, Y values, then the version again; the
            // reading constructor must consume them in exactly this order.
            stream.Write(CurrentVersion);

            stream.Write(XLocations.Count);
            foreach (var loc in XLocations)
                stream.Write(loc);

            stream.Write(YLocations.Count);
            foreach (var loc in YLocations)
                stream.Write(loc);

            stream.Write(CurrentVersion);
        }
        public ShearFlowLocations(System.IO.BinaryReader stream)
        {
            var version = Core.Interfaces.ReadFile.CheckVersion(stream, "ShearFlowLocations", CurrentVersion);

            // Values are stored as read, without passing through FixIfy; the X count and values
            // must come before the Y count because the stream is sequential.
            var readXValues = Enumerable.Range(0, stream.ReadInt32()).Select(i => stream.ReadDouble()).ToImmutableArray();
            var readYValues = Enumerable.Range(0, stream.ReadInt32()).Select(i => stream.ReadDouble()).ToImmutableArray();

            mXLocations = readXValues;
            mYLocations = readYValues;

            Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);
        }
        #endregion
        #region equality

        public override bool Equals(object obj)
        {
            return Equals(obj as ShearFlowLocations);
        }
        public override int GetHashCode()
        {
            // Only the list counts feed the hash, so instances that compare equal get the same
            // hash; e.g. 2 X and 3 Y locations give 5.
            return XLocations.Count + YLocations.Count;
        }
        public bool Equals(ShearFlowLocations other)
        {
            return (object)other != null
                && mXLocations.SequenceEqual(other.mXLocations, DoubleUtility.EqualityComparer)
                && mYLocations.SequenceEqual(other.mYLocations, DoubleUtility.EqualityComparer);
        }
        public static bool operator == (ShearFlowLocations a, ShearFlowLocations b)
        {
            // The casts to object compare references without re-entering this operator, and this
            // check also returns true when both sides are null.
            if ((object)a == (object)b)
                return true;

            if ((object)a == null || (object)b == null)
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(ShearFlowLocations a, ShearFlowLocations b)
        {
            return !(a == b);
        }
        #endregion
    }
}
