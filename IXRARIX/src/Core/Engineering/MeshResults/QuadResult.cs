using System.Collections;
using System.Collections.Generic;

namespace IXRARIX.Core.Engineering.MeshResults
{
	/// <summary>
	/// One value at each of the four nodes of a mesh element. Immutable.
	/// </summary>
	public class QuadResult : IEnumerable<double>
	{
		private readonly double[] mValues;

		public static QuadResult Zero { get; } = new QuadResult(0.0, 0.0, 0.0, 0.0);

		public QuadResult(double v0, double v1, double v2, double v3)
		{
			mValues = new[] { v0, v1, v2, v3 };
		}

		public double this[int node] => mValues[node];

		/// <summary>
		/// A copy holding value at the node.
		/// </summary>
		public QuadResult With(int node, double value)
		{
			var copy = new QuadResult(mValues[0], mValues[1], mValues[2], mValues[3]);
			copy.mValues[node] = value;
			return copy;
		}

		public IEnumerator<double> GetEnumerator()
		{
			return ((IEnumerable<double>)mValues).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mValues.GetEnumerator();
		}
	}
}
