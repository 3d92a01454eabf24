using Xunit;

public class FVector2Tests
{
	[Fact]
	public void LengthsDistancesAndNormalize()
	{
		FVector2 v = new FVector2(3, 4);
		Assert.Equal((FixedPoint)25, v.SqrMagnitude());
		Assert.Equal((FixedPoint)5, v.Magnitude());
		Assert.Equal((FixedPoint)5, FVector2.Distance(FVector2.zero, v));
		// 3 + 4 = 7.
		Assert.Equal((FixedPoint)7, FVector2.FastManhattanDistance(FVector2.zero, v));
		// 3/5 and 4/5.
		Assert.Equal(new FVector2(0.6f, 0.8f), v.Normalize());
		Assert.Equal((FixedPoint)11, FVector2.DotProduct(v, new FVector2(1, 2)));
		// (-3, -4) × -1 = (3, 4), and adding (-6, 0) gives (-3, 4).
		Assert.Equal(new FVector2(-3, 4), new FVector2(-3, -4) * -1 + new FVector2(-6, 0));
	}

	[Fact]
	public void MoveTowardsStopsAtTheEnd()
	{
		FVector2 start = new FVector2(0, 0);
		FVector2 end = new FVector2(10, 0);
		Assert.Equal(new FVector2(4, 0), FVector2.MoveTowardsClamped(start, end, 4));
		Assert.Equal(end, FVector2.MoveTowardsClamped(start, end, 40));
		// A negative step goes away from end, and its size is also capped at the distance of 10:
		// -40 gives -10.
		Assert.Equal(new FVector2(-10, 0), FVector2.MoveTowardsClamped(start, end, -40));
		Assert.Equal(new FVector2(5, 0), FVector2.Lerp(start, end, 0.5f));
	}

	[Fact]
	public void EqualityHandlesNullAndConvertsToGridCoords()
	{
		// == takes null on either side without throwing.
		FVector2 nothing = null;
		Assert.True(nothing == null);
		Assert.False(new FVector2(1, 1) == null);
		// Each coordinate rounds to the nearest whole number: 2.75 gives 3, 1.25 gives 1.
		GridCoords coords = (GridCoords)new FVector2(2.75f, 1.25f);
		Assert.Equal(3, coords.x);
		Assert.Equal(1, coords.y);
	}
}
