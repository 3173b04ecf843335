using System;
using System.Collections.Generic;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// Incremental Delaunay triangulation (Bowyer-Watson) of points in the plane. Three far
	/// vertices of an enclosing triangle come first (indices 0 to 2); triangles touching them are
	/// not part of the result.
	/// </summary>
	internal class Triangulator
	{
		private readonly List<double> mX = new List<double>();
		private readonly List<double> mY = new List<double>();
		private readonly List<int> mVertices = new List<int>();
		private readonly List<int> mNeighbours = new List<int>();
		private readonly List<bool> mAlive = new List<bool>();
		private readonly List<int> mMark = new List<int>();
		private readonly List<int> mFree = new List<int>();
		private readonly double mTolerance;
		private int mStamp;
		private int mLast;

		public Triangulator(double minX, double minY, double maxX, double maxY, double tolerance)
		{
			mTolerance = tolerance;
			double cx = 0.5 * (minX + maxX);
			double cy = 0.5 * (minY + maxY);
			double d = 50.0 * Math.Max(Math.Max(maxX - minX, maxY - minY), 1e-9);
			AddPoint(cx - d, cy - d);
			AddPoint(cx + d, cy - d);
			AddPoint(cx, cy + d);
			NewTriangle(0, 1, 2, -1, -1, -1);
		}

		public double X(int i) => mX[i];

		public double Y(int i) => mY[i];

		public void Move(int i, double x, double y)
		{
			mX[i] = x;
			mY[i] = y;
		}

		/// <summary>
		/// Inserts a point and returns its index, the index of an existing point closer than the
		/// tolerance, or -1 when it lies outside the enclosing triangle.
		/// </summary>
		public int Insert(double x, double y)
		{
			int t0 = Locate(x, y);
			if (t0 < 0)
			{
				return -1;
			}
			for (int k = 0; k < 3; k++)
			{
				int v = mVertices[3 * t0 + k];
				if (Math.Abs(mX[v] - x) <= mTolerance && Math.Abs(mY[v] - y) <= mTolerance)
				{
					return v;
				}
			}

			int p = AddPoint(x, y);
			mStamp++;
			var cavity = new List<int> { t0 };
			mMark[t0] = mStamp;
			for (int i = 0; i < cavity.Count; i++)
			{
				int t = cavity[i];
				for (int k = 0; k < 3; k++)
				{
					int n = mNeighbours[3 * t + k];
					if (n >= 0 && mMark[n] != mStamp && InCircle(n, x, y))
					{
						mMark[n] = mStamp;
						cavity.Add(n);
					}
				}
			}

			// The boundary edges of the cavity, in the counter-clockwise order of their triangles.
			var edgeA = new List<int>();
			var edgeB = new List<int>();
			var outside = new List<int>();
			foreach (int t in cavity)
			{
				for (int k = 0; k < 3; k++)
				{
					int n = mNeighbours[3 * t + k];
					if (n < 0 || mMark[n] != mStamp)
					{
						edgeA.Add(mVertices[3 * t + (k + 1) % 3]);
						edgeB.Add(mVertices[3 * t + (k + 2) % 3]);
						outside.Add(n);
					}
				}
			}
			foreach (int t in cavity)
			{
				mAlive[t] = false;
				mFree.Add(t);
			}

			var created = new int[edgeA.Count];
			for (int e = 0; e < edgeA.Count; e++)
			{
				int n = outside[e];
				created[e] = NewTriangle(p, edgeA[e], edgeB[e], n, -1, -1);
				if (n >= 0)
				{
					for (int k = 0; k < 3; k++)
					{
						if (mVertices[3 * n + (k + 1) % 3] == edgeB[e] && mVertices[3 * n + (k + 2) % 3] == edgeA[e])
						{
							mNeighbours[3 * n + k] = created[e];
						}
					}
				}
			}
			// Triangle (p, a, b): the neighbour across p-a is the new triangle whose edge ends at a,
			// and the one across b-p is the new triangle whose edge starts at b.
			for (int e = 0; e < created.Length; e++)
			{
				for (int f = 0; f < created.Length; f++)
				{
					if (edgeB[f] == edgeA[e])
					{
						mNeighbours[3 * created[e] + 2] = created[f];
					}
					if (edgeA[f] == edgeB[e])
					{
						mNeighbours[3 * created[e] + 1] = created[f];
					}
				}
			}
			mLast = created[0];
			return p;
		}

		/// <summary>
		/// Every undirected edge of the live triangles, keyed by <see cref="EdgeKey"/>.
		/// </summary>
		public HashSet<long> Edges()
		{
			var edges = new HashSet<long>();
			for (int t = 0; t < mAlive.Count; t++)
			{
				if (mAlive[t])
				{
					for (int k = 0; k < 3; k++)
					{
						edges.Add(EdgeKey(mVertices[3 * t + k], mVertices[3 * t + (k + 1) % 3]));
					}
				}
			}
			return edges;
		}

		public static long EdgeKey(int a, int b)
		{
			return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
		}

		/// <summary>
		/// The live triangles that do not touch the enclosing triangle, counter-clockwise.
		/// </summary>
		public List<int[]> Triangles()
		{
			var result = new List<int[]>();
			for (int t = 0; t < mAlive.Count; t++)
			{
				if (mAlive[t] && mVertices[3 * t] > 2 && mVertices[3 * t + 1] > 2 && mVertices[3 * t + 2] > 2)
				{
					result.Add(new[] { mVertices[3 * t], mVertices[3 * t + 1], mVertices[3 * t + 2] });
				}
			}
			return result;
		}

		private int AddPoint(double x, double y)
		{
			mX.Add(x);
			mY.Add(y);
			return mX.Count - 1;
		}

		private int NewTriangle(int a, int b, int c, int na, int nb, int nc)
		{
			int t;
			if (mFree.Count > 0)
			{
				t = mFree[mFree.Count - 1];
				mFree.RemoveAt(mFree.Count - 1);
				mVertices[3 * t] = a; mVertices[3 * t + 1] = b; mVertices[3 * t + 2] = c;
				mNeighbours[3 * t] = na; mNeighbours[3 * t + 1] = nb; mNeighbours[3 * t + 2] = nc;
				mAlive[t] = true;
			}
			else
			{
				t = mAlive.Count;
				mVertices.Add(a); mVertices.Add(b); mVertices.Add(c);
				mNeighbours.Add(na); mNeighbours.Add(nb); mNeighbours.Add(nc);
				mAlive.Add(true);
				mMark.Add(0);
			}
			return t;
		}

		/// <summary>
		/// The distance of the point from the line a-b, positive on its left.
		/// </summary>
		private double Orient(int a, int b, double x, double y)
		{
			double dx = mX[b] - mX[a], dy = mY[b] - mY[a];
			return (dx * (y - mY[a]) - dy * (x - mX[a])) / Math.Sqrt(dx * dx + dy * dy);
		}

		private bool InCircle(int t, double x, double y)
		{
			int a = mVertices[3 * t], b = mVertices[3 * t + 1], c = mVertices[3 * t + 2];
			double adx = mX[a] - x, ady = mY[a] - y;
			double bdx = mX[b] - x, bdy = mY[b] - y;
			double cdx = mX[c] - x, cdy = mY[c] - y;
			double det = (adx * adx + ady * ady) * (bdx * cdy - cdx * bdy)
				- (bdx * bdx + bdy * bdy) * (adx * cdy - cdx * ady)
				+ (cdx * cdx + cdy * cdy) * (adx * bdy - bdx * ady);
			return det > 0.0;
		}

		private int Locate(double x, double y)
		{
			int t = mLast < mAlive.Count && mAlive[mLast] ? mLast : mAlive.FindLastIndex(a => a);
			int limit = mAlive.Count + 100;
			for (int step = 0; step < limit; step++)
			{
				int next = -1;
				for (int j = 0; j < 3 && next < 0; j++)
				{
					// Starting at a different edge each step keeps the walk from cycling; a point within
					// the tolerance of an edge belongs to both its triangles, so rounding cannot cycle it.
					int k = (j + step) % 3;
					if (Orient(mVertices[3 * t + (k + 1) % 3], mVertices[3 * t + (k + 2) % 3], x, y) < -mTolerance)
					{
						next = mNeighbours[3 * t + k];
						if (next < 0)
						{
							return -1;
						}
					}
				}
				if (next < 0)
				{
					return t;
				}
				t = next;
			}
			for (t = 0; t < mAlive.Count; t++)
			{
				if (mAlive[t] && Orient(mVertices[3 * t], mVertices[3 * t + 1], x, y) >= -mTolerance && Orient(mVertices[3 * t + 1], mVertices[3 * t + 2], x, y) >= -mTolerance && Orient(mVertices[3 * t + 2], mVertices[3 * t], x, y) >= -mTolerance)
				{
					return t;
				}
			}
			return -1;
		}
	}
}
