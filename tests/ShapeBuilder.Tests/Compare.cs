using System;
using Xunit;

namespace ShapeBuilder.Tests
{
	internal static class Compare
	{
		/// <summary>
		/// Equal within the fraction of the expected value.
		/// </summary>
		internal static void Near(double expected, double actual, double fraction)
		{
			Assert.True(Math.Abs(actual - expected) <= fraction * Math.Abs(expected), $"expected {expected}, got {actual}");
		}
	}
}
