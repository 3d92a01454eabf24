using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

// Every creep and structure type of the game in Level09, played through the start's input lines.
[Collection("Engine")]
public class UnitTypesTests
{
	const string C_LEVEL = "Level09";
	readonly ITestOutputHelper m_output;

	public UnitTypesTests(ITestOutputHelper output)
	{
		m_output = output;
	}

	/// <summary>
	/// Returns a started game that the caller must dispose. The cake goes at (13, 5), so later
	/// clicks must avoid that square.
	/// </summary>
	static GameRun StartLevel()
	{
		GameRun game = new GameRun();
		game.Run("frames 90", "click m_playButton", "frames 120");
		game.Unlock(C_LEVEL);
		game.Run("click " + C_LEVEL, "frames 2", "click m_mapNodePopupPanel.m_playResumeButton", "frames 60");
		Assert.Equal(C_LEVEL, SceneManager.GetActiveScene().name);
		game.Run("key PlaceCake", "mouse 13 5", "clickworld 13 5", "frames 1");
		Assert.NotNull(UnitSystem.Get().m_cakeUnit);
		return game;
	}

	// What was seen of each creep while a night ran: spawned, killed, took cake, got away.
	class Seen
	{
		public HashSet<string> m_spawned = new HashSet<string>();
		public HashSet<string> m_died = new HashSet<string>();
		public HashSet<string> m_tookCake = new HashSet<string>();
		public bool m_spiceSeen;
		public Dictionary<EnemyUnit, bool> m_alive = new Dictionary<EnemyUnit, bool>();

		/// <summary>
		/// Must be called every few frames. A creep that spawns and is removed between two calls is
		/// never seen.
		/// </summary>
		public void Look()
		{
			m_spiceSeen |= UnitSystem.Get().m_activeSpiceUnits.Count > 0;
			foreach (EnemyUnit e in UnitSystem.Get().m_activeEnemyUnits)
			{
				m_spawned.Add(e.m_id);
				m_alive[e] = true;
				if (e.m_cakeChunks.Count > 0)
				{
					m_tookCake.Add(e.m_id);
				}
			}
			// ToList takes a snapshot so m_alive can be written inside the loop. The true check
			// handles each creep's removal only once.
			foreach (EnemyUnit e in m_alive.Keys.ToList())
			{
				if (!UnitSystem.Get().m_activeEnemyUnits.Contains(e) && m_alive[e])
				{
					m_alive[e] = false;
					// A creep removed without its "dead" flag, such as one that reached the cake
					// or got away, is not counted as died.
					if (e.m_animator.GetBool("dead"))
					{
						m_died.Add(e.m_id);
					}
				}
			}
		}
	}

	// Ready, then the night runs (looking at the creeps every few frames) until the next day or the end of the level.
	static void Night(GameRun game, Seen seen)
	{
		int day = GameSystem.Get().m_currentDay;
		// a dropped slice is brought back by day first: the button waits for the cake's repair
		for (int i = 0; i < 20 && GameSystem.Get().m_isDay; i++)
		{
			game.Run("click m_readyDefendButton", "frames 60");
		}
		Assert.False(GameSystem.Get().m_isDay);
		// At most 6000 frames in steps of 5, i.e. 1200 looks.
		for (int i = 0; i < 6000 && GameSystem.Get().m_currentDay == day && !UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(); i += 5)
		{
			game.Run("frames 5");
			seen.Look();
		}
		Assert.True(GameSystem.Get().m_currentDay > day || UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(), "night " + day + " did not end");
	}

	[Fact]
	public void EveryCreepTypeSpawnsAndDiesOrReachesTheCakeNightByNight()
	{
		string[] creeps = { "Ant", "Spider", "Grasshopper", "Worm", "CrabApple", "RocketSnail", "CaterpillarButterfly", "TrojanHorse", "Centipede", "CentipedeSegment", "QueenAnt", "BroAnt" };
		Seen all = new Seen();
		using (GameRun game = StartLevel())
		{
			for (int night = 1; night <= 6; night++)
			{
				// The same Seen is used every night, so each line of output is cumulative, not per
				// night.
				Seen seen = all;
				Night(game, seen);
				// -1 stands for no cake.
				m_output.WriteLine("night " + night + ": spawned " + string.Join(",", seen.m_spawned) + "; died " + string.Join(",", seen.m_died) + "; cake " + string.Join(",", seen.m_tookCake) + "; cake hp " + (UnitSystem.Get().m_cakeUnit ? UnitSystem.Get().m_cakeUnit.m_currentHP : -1));
				Assert.Null(PlayerLoop.LastException);
				if (UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy())
				{
					break;
				}
			}
			// Up to 300 more frames for the victory panel, in case the last night ended on defeat
			// or a late frame.
			for (int i = 0; i < 300 && !UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy(); i += 10)
			{
				game.Run("frames 10");
			}
			Assert.True(UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy()); // the level played to its end
			foreach (string creep in creeps)
			{
				Assert.Contains(creep, all.m_spawned);
				Assert.True(all.m_died.Contains(creep) || all.m_tookCake.Contains(creep), creep + " neither died nor reached the cake");
			}
			Assert.True(all.m_spiceSeen); // dropped by the creeps' death clips' event (SpawnSpiceFromAnim)
		}
	}

	// Night 1 begun; a creep of the type spawned at the level's spawn point as its waves spawn them.
	static EnemyUnit Spawn(string id)
	{
		SpawnPoint spawn = Level.Get().m_spawnPoints[0];
		EnemyUnit e = UnitSystem.Get().SpawnUnit(id, spawn.m_gridPosition) as EnemyUnit;
		e.SetPath(spawn, new FVector2());
		return e;
	}

	static void Frames(GameRun game, int frames)
	{
		game.Run("frames " + frames);
	}

	[Fact]
	public void WormBurrowsAndRisesQueenOpensSpawnPointsTrojanHorseSplitsIntoAnts()
	{
		using (GameRun game = StartLevel())
		{
			game.Run("click m_readyDefendButton", "frames 1");
			Assert.False(GameSystem.Get().m_isDay);
			Level level = Level.Get();
			int spawnPoints = level.m_spawnPoints.Count;

			// the worm: burrowed (out of reach) and moving; then up in place, its animator rising; then down again further on
			Worm worm = Spawn("Worm") as Worm;
			Assert.Equal(WormState.burrowed, worm.m_wormState);
			Assert.True(worm.m_invulnerable);
			// Burrowed at 30 frames, up by 70; it then stays in place for 20 frames and is under
			// again by 120.
			Frames(game, 30);
			Assert.Equal(WormState.burrowed, worm.m_wormState);
			Frames(game, 40);
			Assert.Equal(WormState.unburrowed, worm.m_wormState);
			Assert.False(worm.m_invulnerable);
			Assert.True(worm.m_animator.GetCurrentAnimatorStateInfo(0).IsName("rise"));
			FVector2 up = worm.GetPosition();
			Frames(game, 20);
			Assert.Equal(up, worm.GetPosition());
			Assert.True(worm.m_animator.GetCurrentAnimatorStateInfo(0).IsName("dive"));
			Frames(game, 30);
			Assert.Equal(WormState.burrowed, worm.m_wormState);
			Assert.True(worm.m_invulnerable);
			Assert.True(worm.m_animator.GetCurrentAnimatorStateInfo(0).IsName("burrowed"));
			Assert.NotEqual(up, worm.GetPosition());
			// up again and killed: its death clip plays through to the spice it drops
			for (int i = 0; i < 20 && worm.m_wormState != WormState.unburrowed; i++)
			{
				Frames(game, 5);
			}
			int spice = UnitSystem.Get().m_activeSpiceUnits.Count;
			worm.TakeDamage(worm.m_currentHP);
			// 40 frames let the death clip reach the event that drops spice.
			Frames(game, 40);
			Assert.True(UnitSystem.Get().m_activeSpiceUnits.Count > spice);

			// the trojan horse: killed, the three ants inside come out where it was, on its path
			EnemyUnit horse = Spawn("TrojanHorse");
			Frames(game, 30);
			FVector2 at = horse.GetPosition();
			// Taken before the kill: the ants are checked with no frames run in between, so they
			// must be spawned inside TakeDamage itself.
			List<EnemyUnit> before = UnitSystem.Get().m_activeEnemyUnits.ToList();
			horse.TakeDamage(horse.m_currentHP);
			List<EnemyUnit> fromHorse = UnitSystem.Get().m_activeEnemyUnits.Where(e => !before.Contains(e)).ToList();
			Assert.Equal(3, fromHorse.Count);
			Assert.All(fromHorse, a => Assert.Equal("Ant", a.m_id));
			Assert.All(fromHorse, a => Assert.True(FVector2.Distance(a.GetPosition(), at) < (FixedPoint)1f));
			Assert.All(fromHorse, a => Assert.Same(level.m_spawnPoints[0], a.m_spawnPoint));

			// the queen flies over the rocks; on open ground she lays eggs: new spawn points, dynamic, of the level's spawn point
			EnemyUnit queen = Spawn("QueenAnt");
			Assert.True(queen.m_isFlying);
			Assert.True(UISystem.Get().m_bossBarPanel.GetVisibleInHierarchy());
			// Up to 1000 frames for the first egg.
			for (int i = 0; i < 200 && level.m_spawnPoints.Count == spawnPoints; i++)
			{
				Frames(game, 5);
			}
			Assert.True(level.m_spawnPoints.Count > spawnPoints, "the queen laid no eggs");
			// The new point is appended after the existing ones, so it sits at the old count.
			SpawnPoint eggs = level.m_spawnPoints[spawnPoints];
			Assert.True(eggs.m_dynamic);
			Assert.Same(level.m_spawnPoints[0], eggs.m_dynamicParentSpawn);
			Assert.Equal(Grid.Get().GetGridCoordsFromWorldPosition(queen.GetPosition()), eggs.m_gridPosition);
			// its ant comes out of the eggs and walks the ground path from there
			Frames(game, 120);
			Assert.Contains(UnitSystem.Get().m_activeEnemyUnits, e => e.m_id == "Ant" && e.m_pathingType == PathingType.dynamicGround);
			Assert.Null(PlayerLoop.LastException);
		}
	}

	// The rolling pin's first upgrade rolls the upgraded doughball, which picks up the creeps it meets head-on.
	[Fact]
	public void TheRollingPinsUpgradedDoughballPicksUpTheCreepsItMeetsHeadOn()
	{
		using (GameRun game = StartLevel())
		{
			// beside a wall to its east it faces west, down the row the creeps take over the ridge
			game.Run("click BuildingButton1", "mouse 8.5 6.5", "clickworld 8.5 6.5", "frames 1");
			game.Run("click BuildingButton3", "mouse 7.5 6.5", "clickworld 7.5 6.5", "frames 1");
			StructureUnit pin = UnitSystem.Get().m_activeStructureUnits.Find(u => u.m_id == "RollingPin");
			Assert.Equal(FVector2.left, pin.m_facing);
			Night(game, new Seen());
			// Unlimited resources pay for the upgrade. The menu is toggled open and then shut
			// again.
			game.Run("key DebugMenu", "set m_debugPanel.m_unlimitedResourcesCheckbox true", "key DebugMenu");
			game.Run("mouse 7.5 6.5", "frames 1", "click m_commandButtonCenter", "frames 1");
			Assert.NotNull(pin.GetStructureBuff("RollingPinHeavyDough"));

			game.Run("click m_readyDefendButton", "frames 1");
			// Up to 1500 frames of the next night for a creep to be picked up.
			for (int i = 0; i < 300 && !UnitSystem.Get().m_activeEnemyUnits.Exists(e => Buff.GetUnitBuffByID("DoughballPickup", e) != null); i++)
			{
				Frames(game, 5);
			}
			Assert.Contains(UnitSystem.Get().m_activeEnemyUnits, e => Buff.GetUnitBuffByID("DoughballPickup", e) != null);
			Assert.Contains(UnitSystem.Get().m_activeProjectileUnits, p => p is RollingPinDoughballUpgraded);
			Assert.Null(PlayerLoop.LastException);
		}
	}

	// The score attack sends a worm wave, then the spawn point's stronger one (two worms) once a block is strong enough; a creep's
	// HP bar shows once it is hit, the rocket snail's overlay its rocket's HP.
	[Fact]
	public void TheScoreAttackSendsWormWavesAndACreepsHPBarShowsOnceHit()
	{
		using (GameRun game = StartLevel())
		{
			// A debug victory, 240 frames for the panel, then endless mode.
			game.Run("key DebugMenu", "click DebugVictoryButton", "key DebugMenu", "frames 240", "click m_victoryDefeatPanel.m_playEndlessButton", "frames 60");
			Assert.True(GameSystem.Get().m_endlessMode);
			// m_endlessNight is private, so it is read through reflection.
			SpawnNight night = (SpawnNight)typeof(SpawnPoint).GetField("m_endlessNight", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Level.Get().m_spawnPoints[0]);
			List<string> worms = night.m_waves.Where(w => w.m_count == 1 && w.m_swarmPattern.StartsWith("Worm")).Select(w => w.m_swarmPattern).ToList();
			Assert.Equal(new[] { "Worm", "Worm2" }, worms.Take(2));

			EnemyUnit snail = Spawn("RocketSnail");
			Frames(game, 1);
			Assert.False(snail.m_HPBar.gameObject.activeSelf);
			// Before any hit the bar is hidden and the overlay reads 2; one point of damage shows
			// the bar and drops the overlay to 1.
			Assert.Equal(2, snail.m_HPBar.m_overlaySlider.value);
			snail.TakeDamage(1);
			Assert.True(snail.m_HPBar.gameObject.activeSelf);
			Assert.Equal(1, snail.m_HPBar.m_overlaySlider.value);
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
