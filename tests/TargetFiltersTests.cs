/*
 * Builds creeps, buffs and towers by hand in a reset player loop, without a scene, and checks the
 * ordering and filtering functions of TargetFilters on them. Creep sets HP, pathing type and
 * distance to goal; BuffPrefab makes a buff asset that Buff.CreateBuff applies to a unit; Tower
 * wires a StructureUnit to a Tower before activating it. Names joins names in list order, so each
 * assertion checks both which units a filter keeps and their order.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TargetFiltersTests
{
	/// <summary>
	/// xUnit constructs the class again for each test, so every test starts from a reset loop and a
	/// new game system.
	/// </summary>
	public TargetFiltersTests()
	{
		PlayerLoop.Reset();
		GameObjects.CreateGameSystem();
	}

	static EnemyUnit Creep(string name, int hp = 10, float distanceToGoal = 0f, bool flying = false)
	{
		EnemyUnit creep = GameObjects.Create<EnemyUnit>(e =>
		{
			e.m_maxHP = hp;
			e.m_pathingType = flying ? PathingType.flyer : PathingType.ground;
		});
		creep.name = name;
		// The farthest-advanced filters sort on this value; it is stored as FixedPoint through
		// SetProperty rather than assigned.
		GameObjects.SetProperty(creep, "m_distanceToGoal", (FixedPoint)distanceToGoal);
		return creep;
	}

	static T BuffPrefab<T>(string id, float duration, bool invulnerable = false, bool projectileMarker = false) where T : Buff
	{
		return PlayerLoop.BuildAsset(() =>
		{
			T buff = new GameObject(id).AddComponent<T>();
			buff.m_id = id;
			buff.m_duration = (FixedPoint)duration;
			buff.m_invulnerable = invulnerable;
			buff.m_isProjectileMarker = projectileMarker;
			return buff;
		});
	}

	// an active tower: a structure with its Tower component, as the tower prefabs have
	static StructureUnit Tower(float x, float y)
	{
		GameObject go = new GameObject("Tower");
		// The object stays inactive while its components are added and wired, and
		// GameObjects.Activate turns it on only once the tower's fields are set.
		go.SetActive(false);
		StructureUnit structure = go.AddComponent<StructureUnit>();
		structure.m_buildCost = new Resources();
		Tower tower = go.AddComponent<Tower>();
		tower.m_structureUnit = structure;
		tower.m_rotationTransform = go.transform;
		tower.m_projectileProps = new ProjectileProps();
		tower.m_splitProjectileProps = new ProjectileProps();
		tower.m_rangeIndicatorPrefab = PlayerLoop.BuildAsset(() =>
		{
			GameObject indicator = new GameObject("RangeIndicator");
			indicator.AddComponent<RangeIndicator>();
			return indicator;
		});
		structure.m_towerComponent = tower;
		GameObjects.Activate(go);
		structure.SetPosition(new FVector2(x, y));
		return structure;
	}

	static string Names<T>(List<T> units) where T : Component
	{
		return string.Join(",", units.ConvertAll(u => u.name));
	}

	[Fact]
	public void FarthestAdvancedIsTheCreepNearestItsGoal()
	{
		EnemyUnit a = Creep("a", distanceToGoal: 5f);
		EnemyUnit b = Creep("b", distanceToGoal: 2f);
		EnemyUnit c = Creep("c", distanceToGoal: 9f);
		EnemyUnit d = Creep("d", distanceToGoal: 2f);
		List<EnemyUnit> creeps = new List<EnemyUnit> { a, b, c, d };

		// b and d tie at 2: the single pick is b, first in the list, and the sort keeps b before
		// d, then a at 5 and c at 9; an empty list yields null.
		Assert.Same(b, TargetFilters.TargetFarthestAdvanced(creeps));
		Assert.Null(TargetFilters.TargetFarthestAdvanced(new List<EnemyUnit>()));
		Assert.Equal("b,d,a,c", Names(TargetFilters.SortByFarthestAdvanced(creeps)));
	}

	[Fact]
	public void HighestHPKeepsEveryCreepTiedAtTheTop()
	{
		List<EnemyUnit> creeps = new List<EnemyUnit> { Creep("a", 10), Creep("b", 30), Creep("c", 20), Creep("d", 30) };

		// Both creeps at 30 are kept in list order; c at 20 and a at 10 drop out.
		Assert.Equal("b,d", Names(TargetFilters.TargetHighestHP(creeps)));
	}

	[Fact]
	public void FiltersKeepOnlyTheCreepsATowerMayTake()
	{
		EnemyUnit walker = Creep("walker");
		EnemyUnit flyer = Creep("flyer", flying: true);
		EnemyUnit shielded = Creep("shielded");
		EnemyUnit dead = Creep("dead");
		List<EnemyUnit> creeps = new List<EnemyUnit> { walker, flyer, shielded, dead };

		// The two flags pick ground and flying creeps; the four calls cover every combination of
		// them.
		Assert.Equal("walker,shielded,dead", Names(TargetFilters.CanHit(creeps, true, false)));
		Assert.Equal("flyer", Names(TargetFilters.CanHit(creeps, false, true)));
		Assert.Equal(4, TargetFilters.CanHit(creeps, true, true).Count);
		Assert.Empty(TargetFilters.CanHit(creeps, false, false));

		Buff.CreateBuff(BuffPrefab<EnemyBuff>("shield", 0f, invulnerable: true), shielded, shielded);
		Assert.Equal("walker,flyer,dead", Names(TargetFilters.NotInvulnerable(creeps)));

		GameObjects.SetProperty(dead, "m_isAlive", false);
		Assert.Equal("walker,flyer,shielded", Names(TargetFilters.AreAlive(creeps)));

		// With no creep holding cake the same list object comes back; once flyer carries a chunk,
		// only it remains.
		Assert.Same(creeps, TargetFilters.PreferCreepsWithCake(creeps));
		flyer.m_cakeChunks.Add(GameObjects.Create<CakeChunkUnit>());
		Assert.Equal("flyer", Names(TargetFilters.PreferCreepsWithCake(creeps)));
	}

	[Fact]
	public void MaximizeBuffsPrefersCreepsWithoutTheBuffThenThoseWhoseBuffEndsFirst()
	{
		EnemyBuff slow = BuffPrefab<EnemyBuff>("slow", 4f); // 64 game loops
		EnemyBuff other = BuffPrefab<EnemyBuff>("other", 4f);
		EnemyUnit a = Creep("a");
		EnemyUnit b = Creep("b");
		EnemyUnit c = Creep("c");
		EnemyUnit d = Creep("d");
		Buff.CreateBuff(slow, a, a).SetApplyLoop(-54); // 10 loops left
		Buff.CreateBuff(other, b, b);
		Buff.CreateBuff(slow, c, c).SetApplyLoop(-61); // 3 loops left
		Buff.CreateBuff(slow, d, d).SetApplyLoop(-61);

		// b lacks slow, so it wins alone; without b, c and d tie at 3 loops left and beat a's 10;
		// a alone is still picked though slowed.
		Assert.Equal("b", Names(TargetFilters.TargetMaximizeBuffs(new List<EnemyUnit> { a, b, c, d }, "slow")));
		Assert.Equal("c,d", Names(TargetFilters.TargetMaximizeBuffs(new List<EnemyUnit> { a, c, d }, "slow")));
		Assert.Equal("a", Names(TargetFilters.TargetMaximizeBuffs(new List<EnemyUnit> { a }, "slow")));
	}

	[Fact]
	public void ClosestTowerIgnoresStructuresWithoutATowerAndTowersOutOfRange()
	{
		StructureUnit wall = GameObjects.Create<StructureUnit>(s => s.m_buildCost = new Resources());
		wall.SetPosition(new FVector2(1, 0));
		StructureUnit near = Tower(3, 0);
		StructureUnit far = Tower(0, 6);
		List<StructureUnit> structures = new List<StructureUnit> { wall, far, near };

		// The wall at 1 is closer than near at 3 but has no tower; with a limit of 3 near still
		// counts, at 2.5 nothing does; from (0,5), far is 1 away while near is about 5.8.
		Assert.Same(near, TargetFilters.ClosestTowerToPoint(structures, FVector2.zero));
		Assert.Same(near, TargetFilters.ClosestTowerToPoint(structures, FVector2.zero, (FixedPoint)3));
		Assert.Null(TargetFilters.ClosestTowerToPoint(structures, FVector2.zero, (FixedPoint)2.5f));
		Assert.Same(far, TargetFilters.ClosestTowerToPoint(structures, new FVector2(0, 5), (FixedPoint)3));
	}

	[Fact]
	public void MarkedTowersAreLeftOutOnlyForTheSameMarker()
	{
		Buff marker = BuffPrefab<Buff>("marker", 0f, projectileMarker: true);
		EnemyUnit caster = Creep("caster");
		EnemyUnit otherCaster = Creep("otherCaster");
		StructureUnit a = Tower(0, 0);
		StructureUnit b = Tower(1, 0);
		StructureUnit c = Tower(2, 0);
		a.name = "a";
		b.name = "b";
		c.name = "c";
		Buff.CreateBuff(marker, a, caster);
		Buff.CreateBuff(marker, b, otherCaster);
		List<StructureUnit> towers = new List<StructureUnit> { a, b, c };

		// NoMarker drops every tower holding the marker; the caster-aware filter drops only a,
		// marked by caster, and keeps b, marked by otherCaster.
		Assert.Equal("c", Names(TargetFilters.NoMarker(towers, marker)));
		Assert.Equal("b,c", Names(TargetFilters.NoMarkerFromSameCaster(towers, marker, caster)));
	}
}
