using System.Globalization;
using Xunit;

public class FixedPointTests
{
	/// <summary>
	/// Compared as a double within ± tolerance, since the fixed-point step is not exact.
	/// </summary>
	static void Near(double expected, FixedPoint actual, double tolerance = 0.01)
	{
		Assert.InRange(actual.ToDouble(), expected - tolerance, expected + tolerance);
	}

	[Fact]
	public void ArithmeticKeepsSixteenFractionBits()
	{
		FixedPoint a = 7;
		FixedPoint b = 2;
		Assert.Equal((FixedPoint)9, a + b);
		Assert.Equal((FixedPoint)5, a - b);
		Assert.Equal((FixedPoint)14, a * b);
		Assert.Equal((FixedPoint)3.5f, a / b);
		// 7 = 3 × 2 + 1.
		Assert.Equal((FixedPoint)1, a % b);
		Assert.Equal((FixedPoint)(-7), -a);
		// ^ raises to a power here; it is not XOR: 2³ = 8, 2⁻¹ = 0.5.
		Assert.Equal((FixedPoint)8, b ^ 3);
		Assert.Equal((FixedPoint)0.5f, b ^ -1);
		// 1/65536 is the smallest step with 16 fraction bits.
		Assert.Equal(1.0 / 65536, new FixedPoint(1, 65536).ToDouble());
		Assert.True(a > b && b <= a && a != b);
	}

	[Fact]
	public void ConversionsRoundAsTheSimulationExpects()
	{
		FixedPoint x = 2.75f;
		Assert.Equal(2, x.FloorToInt());
		Assert.Equal(3, x.RoundToInt());
		Assert.Equal(3, x.CeilToInt());
		// Floor goes toward negative infinity: -2.25 gives -3.
		Assert.Equal(-3, ((FixedPoint)(-2.25f)).FloorToInt());
		// An exact half rounds down here: 2.5 gives 2.
		Assert.Equal(2, ((FixedPoint)2.5f).RoundToInt());
		// 16 loops a second: 1 s is 16 loops, and 32 loops is 2 s.
		Assert.Equal(16, ((FixedPoint)1).ToGameLoops());
		Assert.Equal((FixedPoint)2, FixedPoint.GameLoopsToTime(32));
		Assert.Equal((FixedPoint)1.25f, FixedPoint.Parse("1.25"));
		// the spawn data's numbers are read the same on a machine whose language writes a decimal comma
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE writes a decimal comma; the old culture is put back in finally so other tests run
		// unchanged.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal((FixedPoint)1.25f, FixedPoint.Parse("1.25"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		// ToString writes a point, not a comma.
		Assert.Equal("1.25", ((FixedPoint)1.25f).ToString());
	}

	[Fact]
	public void SquareRootAndTrigonometryMatchKnownValues()
	{
		Assert.Equal((FixedPoint)4, FixedPoint.Sqrt(16));
		Near(1.41421, FixedPoint.Sqrt(2), 0.001);
		Assert.Equal((FixedPoint)0, FixedPoint.Sqrt(0));
		Near(0, FixedPoint.Sin(0));
		Near(1, FixedPoint.Sin(FixedPoint.pi / 2));
		Near(-1, FixedPoint.Sin(FixedPoint.pi * 3 / 2));
		Near(0.5, FixedPoint.Sin(FixedPoint.pi / 6));
		Near(-1, FixedPoint.Cos(FixedPoint.pi));
		// π/4 ≈ 0.7854; (-1, -1) gives -3π/4 ≈ -2.3562; (0, 0) gives 0.
		Near(0.7854, FixedPoint.Atan2(1, 1));
		Near(-2.3562, FixedPoint.Atan2(-1, -1));
		Near(0, FixedPoint.Atan2(0, 0));
		// A wider tolerance, since the error in π is multiplied by about 57.3.
		Near(180, FixedPoint.pi * FixedPoint.Rad2Deg, 0.05);
	}

	[Fact]
	public void LerpClampAndMinMax()
	{
		Assert.Equal((FixedPoint)15, FixedPoint.Lerp(10, 20, 0.5f));
		// t is held to [0, 1]: 2 gives the end, and -1 gives the start.
		Assert.Equal((FixedPoint)20, FixedPoint.Lerp(10, 20, 2));
		Assert.Equal((FixedPoint)10, FixedPoint.Lerp(10, 20, -1));
		// Clamp(value, min, max): 7 is held to 3.
		Assert.Equal((FixedPoint)3, FixedPoint.Clamp(7, 1, 3));
		Assert.Equal((FixedPoint)(-2), FixedPoint.Min(-2, 5));
		Assert.Equal((FixedPoint)2, FixedPoint.Abs(-2));
	}
}
