/*
 * Checks that the Resources value type adds, subtracts, compares and copies across every resource
 * at once, and that Player.HasResources accepts a cost only when each resource is covered, unless
 * debug settings make resources unlimited.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ResourcesTests
{
	public ResourcesTests()
	{
		// xUnit builds a new instance for each fact, so this reset runs before every test in the
		// class.
		PlayerLoop.Reset();
	}

	[Fact]
	public void ArithmeticAndComparisonsTakeEveryResource()
	{
		Resources stock = new Resources(3, 100, 2);
		Resources cost = new Resources(1, 40, 2);

		Assert.True(stock + cost == new Resources(4, 140, 4));
		Assert.True(stock - cost == new Resources(2, 60, 0));
		// The two-argument constructor leaves the third resource at zero.
		Assert.True(new Resources(1, 40) == new Resources(1, 40, 0));
		Assert.True(stock != new Resources(3, 100, 3));
		Assert.False(stock != stock.Copy());
		Assert.True(stock != null && null != stock && (Resources)null == null);

		// enough only when no single resource falls short
		Assert.True(stock >= cost && cost <= stock);
		Assert.False(stock >= new Resources(4, 40, 0));
		Assert.False(stock >= new Resources(1, 101, 0));
		Assert.False(stock >= new Resources(1, 40, 3));
		// Against null, neither >= nor <= holds.
		Assert.False(stock >= null || null <= stock);
		// strictly more or less in every resource
		Assert.True(stock > new Resources(2, 99, 1) && new Resources(2, 99, 1) < stock);
		// Here 3 > 1 and 100 > 40, but the third resource is 2 on both sides, so strict comparison
		// fails.
		Assert.False(stock > cost || cost < stock);

		// the copy is its own
		Resources copy = stock.Copy();
		copy.gold = 0;
		Assert.Equal(100, stock.gold);
	}

	[Fact]
	public void PlayerHasResourcesOnlyWhenEveryCostIsCoveredUnlessUnlimited()
	{
		GameSystem gameSystem = GameObjects.CreateGameSystem();
		Player player = GameObjects.Create<Player>();
		GameObjects.SetProperty(player, "m_resources", new Resources(2, 50, 1));

		Assert.True(player.HasResources(new Resources(2, 50, 1)));
		Assert.True(player.HasResources(new Resources(0, 10)));
		Assert.False(player.HasResources(new Resources(3, 10)));
		Assert.False(player.HasResources(new Resources(1, 51)));
		// Only the third resource falls short, 2 against 1, and that alone refuses.
		Assert.False(player.HasResources(new Resources(0, 0, 2)));

		gameSystem.m_debugSettings.m_unlimitedResources = true;
		Assert.True(player.HasResources(new Resources(99, 9999, 9)));
	}
}
