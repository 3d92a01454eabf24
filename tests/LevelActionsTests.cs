using System;
using System.Globalization;
using UnityEngine;
using Xunit;

// The other things a player does in a level (Level03 of the start), through typed input lines: harvest wheat and chop rocks from
// the radial menu, upgrade a tower and call its worker back, cast a tower's ability at night, the speed toggle, pause and rewind.
[Collection("Engine")]
public class LevelActionsTests
{
	const string C_LEVEL = "Level03";

	static GameRun StartLevel()
	{
		GameRun game = new GameRun();
		game.Run("frames 90", "click m_playButton", "frames 120");
		game.Unlock(C_LEVEL);
		game.Run("click " + C_LEVEL, "frames 2", "click m_mapNodePopupPanel.m_playResumeButton", "frames 60");
		Assert.True(GameSystem.Get().m_levelLoaded);
		Assert.Equal(C_LEVEL, Level.Get().name);
		return game;
	}

	static string At(float x, float y)
	{
		return x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture);
	}

	// The mouse over the square (x, y): by day this selects the structure there and opens its radial menu.
	static string[] Hover(int x, int y)
	{
		return new[] { "mouse " + At(x + 0.5f, y + 0.5f), "frames 1" };
	}

	static string[] ClickSquare(int x, int y)
	{
		return new[] { "mouse " + At(x + 0.5f, y + 0.5f), "clickworld " + At(x + 0.5f, y + 0.5f), "frames 1" };
	}

	static string[] ClickPoint(float x, float y)
	{
		return new[] { "mouse " + At(x, y), "clickworld " + At(x, y), "frames 1" };
	}

	static string[] PlaceCake(int x, int y)
	{
		return new[] { "key PlaceCake", "mouse " + (x + 1) + " " + (y + 1), "clickworld " + (x + 1) + " " + (y + 1), "frames 1" };
	}

	static string[] Build(int button, int x, int y)
	{
		string[] lines = ClickSquare(x, y);
		return new[] { "click BuildingButton" + button, lines[0], lines[1], lines[2] };
	}

	static void RunUntil(GameRun game, Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !condition(); i += 5)
		{
			game.Run("frames 5");
		}
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	static void NextNightAndDay(GameRun game)
	{
		int day = GameSystem.Get().m_currentDay;
		game.Run("mouse 11.5 0.5", "click m_readyDefendButton", "frames 1");
		Assert.False(GameSystem.Get().m_isDay);
		// the day starts; the egg birds bring back the slices dropped by the creeps killed, each taking a worker a while
		RunUntil(game, () => GameSystem.Get().m_currentDay > day && Level.Get().m_cakeRetrievalComplete, 3000);
	}

	// The structure on the square (x, y), the topmost (a tower on its wall).
	static StructureUnit StructureAt(int x, int y)
	{
		StructureUnit found = null;
		foreach (StructureUnit unit in UnitSystem.Get().m_activeStructureUnits)
		{
			if (unit.m_isAlive && unit.m_gridPosition == new GridCoords(x, y))
			{
				found = unit;
			}
		}
		return found;
	}

	static Command CenterCommand()
	{
		RadialMenu menu = RadialMenu.Get();
		return menu && menu.GetVisible() ? menu.m_commandButtonCenter.m_command : null;
	}

	[Fact]
	public void WheatIsHarvestedRocksChoppedAndWallsBuiltByAWorkerAndCancelGivesBackWhatWasTaken()
	{
		using (GameRun game = StartLevel())
		{
			Player player = Player.Get();
			game.Run(PlaceCake(9, 3));
			StructureUnit wheat = StructureAt(6, 6);
			StructureUnit rock = StructureAt(6, 1);
			Harvestable harvestable = wheat.GetComponent<Harvestable>();
			Breakable breakable = rock.GetComponent<Breakable>();
			Assert.True(Grid.Get().HasOccupyingUnit(new GridCoords(6, 6)));

			// the wheat's radial menu offers the harvest: a worker goes there, the flour comes at once, the worker is spent
			game.Run(Hover(6, 6));
			Assert.Same(wheat.m_interactCommand, CenterCommand());
			game.Run("click m_commandButtonCenter", "frames 1");
			Assert.Equal(HarvestableStates.workerAssigned, harvestable.m_state);
			Assert.Equal(StructureStates.workerAssigned, wheat.m_state);
			Assert.Equal(23, player.m_resources.gold);
			Assert.Equal(2, player.m_resources.workers);
			WorkerUnit worker = wheat.m_workerAssigned;
			Assert.Equal(WorkerJob.harvest, worker.m_job);
			Assert.Same(wheat, worker.m_structureAssignment);
			Assert.False(Grid.Get().HasOccupyingUnit(new GridCoords(6, 6)));

			// the menu now calls the worker back: the flour is taken back, the worker returned, the wheat stands again
			Assert.Same(RadialMenu.Get().m_commandCancel, CenterCommand());
			game.Run("click m_commandButtonCenter", "frames 1");
			Assert.Equal(HarvestableStates.idle, harvestable.m_state);
			Assert.Equal(StructureStates.active, wheat.m_state);
			Assert.Equal(20, player.m_resources.gold);
			Assert.Equal(3, player.m_resources.workers);
			Assert.False(worker.m_isAlive);
			Assert.True(Grid.Get().HasOccupyingUnit(new GridCoords(6, 6)));

			// chopping a rock spends a worker and frees the rock as a tower mount; cancelling gives both back
			game.Run(Hover(7, 1));
			game.Run("click m_commandButtonCenter", "frames 1");
			StructureUnit rock2 = StructureAt(7, 1);
			Assert.Equal(BreakableStates.workerAssigned, rock2.GetComponent<Breakable>().m_state);
			Assert.Equal(2, player.m_resources.workers);
			Assert.Null(rock2.m_unitMountedOnThisStructure);
			game.Run("click m_commandButtonCenter", "frames 1");
			Assert.Equal(BreakableStates.idle, rock2.GetComponent<Breakable>().m_state);
			Assert.Same(rock2, rock2.m_unitMountedOnThisStructure);
			Assert.Equal(3, player.m_resources.workers);
			Assert.False(player.ValidateMountedTowerPlacement(new GridCoords(7, 1)));

			// harvest and chop for good: at night the wheat is gone and the rock stays broken, a mount for a tower
			game.Run(Hover(6, 6));
			game.Run("click m_commandButtonCenter", "frames 1");
			game.Run(Hover(6, 1));
			game.Run("click m_commandButtonCenter", "frames 1");
			Assert.Equal(23, player.m_resources.gold);
			Assert.Equal(1, player.m_resources.workers);
			NextNightAndDay(game);
			Assert.False(wheat.m_isAlive);
			Assert.Null(StructureAt(6, 6));
			Assert.Equal(BreakableStates.done, breakable.m_state);
			Assert.False(rock.m_selectable);
			Assert.True(player.ValidateMountedTowerPlacement(new GridCoords(6, 1)));
			Assert.Equal(23 + 10, player.m_resources.gold);
			Assert.Equal(3, player.m_resources.workers);

			// the broken rock offers nothing any more
			game.Run(Hover(6, 1));
			Assert.Null(UnitSelection.Get().m_selectedUnit);

			// a wall being built: its radial menu calls the worker back, the wall goes and its cost comes back; the square takes
			// the next one built there straight after
			game.Run(Build(1, 2, 6));
			Assert.Equal(32, player.m_resources.gold);
			game.Run(Hover(2, 6));
			Assert.Same(RadialMenu.Get().m_commandCancel, CenterCommand());
			game.Run("click m_commandButtonCenter");
			Assert.Null(StructureAt(2, 6));
			Assert.Equal(33, player.m_resources.gold);
			game.Run(Build(1, 2, 6));
			Assert.NotNull(StructureAt(2, 6));
			Assert.Null(PlayerLoop.LastException);
		}
	}
	// A tower stands on a tower mount: neither a bare square nor a rock takes it until the rock is chopped; the next day it does.
	[Fact]
	public void AChoppedRockTakesATowerThatABareSquareRefuses()
	{
		using (GameRun game = StartLevel())
		{
			Player player = Player.Get();
			game.Run(PlaceCake(9, 3));
			StructureUnit rock = StructureAt(6, 1);
			game.Run(Build(2, 5, 1));
			game.Run(Build(2, 6, 1));
			game.Run("key Cancel");
			Assert.Null(StructureAt(5, 1));
			Assert.Same(rock, StructureAt(6, 1));
			Assert.Equal(20, player.m_resources.gold);

			game.Run(Hover(6, 1));
			game.Run("click m_commandButtonCenter", "frames 1");
			NextNightAndDay(game);
			game.Run(Build(2, 6, 1));
			StructureUnit tower = StructureAt(6, 1);
			Assert.Equal("Strawberry", tower.m_id);
			Assert.Same(rock, tower.m_structureThisUnitIsAttachedTo);
			Assert.Same(tower, rock.m_unitMountedOnThisStructure);
			Assert.Equal(20 + 10 - 5, player.m_resources.gold);
			Assert.Null(PlayerLoop.LastException);
		}
	}
	// At night, the spice the creeps drop as they die, each clicked as it lies: one upgradium each.
	static void PickUpSpice(GameRun game, int count)
	{
		for (int i = 0; i < count; i++)
		{
			RunUntil(game, () => UnitSystem.Get().m_activeSpiceUnits.Exists(spice => spice.m_isAlive), 1200);
			Vector3 spiceAt = UnitSystem.Get().m_activeSpiceUnits.Find(spice => spice.m_isAlive).transform.position;
			game.Run(ClickPoint(spiceAt.x, spiceAt.y));
		}
	}

	[Fact]
	public void TowerUpgradeIsBoughtFromTheRadialMenuWithSpiceAndCancelRefundsItOrTheTowerItself()
	{
		using (GameRun game = StartLevel())
		{
			Player player = Player.Get();
			game.Run(PlaceCake(9, 3));
			game.Run(Build(1, 4, 5));
			game.Run(Build(2, 4, 5));
			StructureUnit tower = StructureAt(4, 5);
			Assert.Equal("Strawberry", tower.m_id);
			Assert.Equal(14, player.m_resources.gold);

			// while it is being built, the radial menu (of the wall pointed at) calls its worker back: the tower goes, its cost
			// comes back, its wall is free for the next tower
			game.Run(Hover(4, 5));
			Assert.Same(RadialMenu.Get().m_commandCancel, CenterCommand());
			game.Run("click m_commandButtonCenter", "frames 1");
			Assert.False(tower.m_isAlive);
			Assert.Equal(19, player.m_resources.gold);
			Assert.Equal(2, player.m_resources.workers);

			game.Run(Build(2, 4, 5));
			tower = StructureAt(4, 5);
			Assert.Equal("Strawberry", tower.m_id);
			// its first night's two ants drop spice, picked up
			game.Run("mouse 11.5 0.5", "click m_readyDefendButton", "frames 1");
			PickUpSpice(game, 2);
			RunUntil(game, () => GameSystem.Get().m_currentDay == 2 && Level.Get().m_cakeRetrievalComplete, 3000);
			Assert.Equal(2, player.m_resources.upgradium);
			Assert.Equal(14 + 10, player.m_resources.gold);

			// day 2: the menu offers the first upgrade; it costs its worker, gold and spice, puts its buff on and shows the next art
			game.Run(Hover(4, 5));
			UpgradeCommand upgrade = RadialMenu.Get().m_upgradeCommand;
			Assert.Same(upgrade, CenterCommand());
			Assert.Equal("StrawberryBiggerBerries", upgrade.m_upgrade.m_id);
			game.Run("click m_commandButtonCenter", "frames 1");
			Assert.Equal(StructureStates.upgrading, tower.m_state);
			Assert.Equal("(w: 2, g: 21, u: 1)", player.m_resources.ToString());
			Assert.Equal(WorkerJob.upgrade, tower.m_workerAssigned.m_job);
			Assert.Equal(2, tower.m_towerComponent.m_currentProjectileProps.m_damage);
			Assert.True(tower.m_upgradeStateObjects[1].activeSelf);
			Assert.False(tower.m_upgradeStateObjects[0].activeSelf);

			// the menu hid as the tower went into its upgrading state; pointed at again, it calls the worker back:
			// worker, gold and spice back, buff and art undone
			Assert.Null(CenterCommand());
			game.Run(Hover(0, 0));
			game.Run(Hover(4, 5));
			Assert.Same(RadialMenu.Get().m_commandCancel, CenterCommand());
			game.Run("click m_commandButtonCenter", "frames 1");
			Assert.Equal(StructureStates.active, tower.m_state);
			Assert.Equal("(w: 3, g: 24, u: 2)", player.m_resources.ToString());
			Assert.Equal(1, tower.m_towerComponent.m_currentProjectileProps.m_damage);
			Assert.True(tower.m_upgradeStateObjects[0].activeSelf);
			Assert.Empty(tower.m_upgrades);

			// bought again (the menu pointed at anew) and kept over the night; the next day offers the second upgrade, which
			// costs two spice: with the one left it is refused, nothing taken
			game.Run(Hover(0, 0));
			game.Run(Hover(4, 5));
			Assert.Same(upgrade, CenterCommand());
			game.Run("click m_commandButtonCenter", "frames 1");
			NextNightAndDay(game);
			Assert.Equal(StructureStates.active, tower.m_state);
			Assert.NotNull(tower.GetStructureBuff("StrawberryBiggerBerries"));
			game.Run(Hover(4, 5));
			Assert.Same(upgrade, CenterCommand());
			Assert.Equal("StrawberryStickyBomb", upgrade.m_upgrade.m_id);
			Assert.Equal(1, player.m_resources.upgradium);
			string before = player.m_resources.ToString();
			game.Run("click m_commandButtonCenter", "frames 1");
			Assert.Equal(StructureStates.active, tower.m_state);
			Assert.Single(tower.m_upgrades);
			Assert.Equal(before, player.m_resources.ToString());
			Assert.Null(PlayerLoop.LastException);
		}
	}
	[Fact]
	public void AbilityIsTargetedAndCastAtNightThenCoolsDownItsProjectileHurtsItsBuffWearsOffItsPuddleSlowsAndItsWorkerRests()
	{
		using (GameRun game = StartLevel())
		{
			GameSystem gameSystem = GameSystem.Get();
			game.Run(PlaceCake(9, 3));
			// out of its own tower's reach of the creeps' row (y 3), in its ability's: the strawberry bomb
			game.Run(Build(1, 2, 7));
			game.Run(Build(2, 2, 7));
			StructureUnit tower = StructureAt(2, 7);
			AbilCommand abil = tower.m_abil;
			Assert.Equal("Strawberry", tower.m_id);

			// by day a click only selects it
			game.Run(ClickSquare(2, 7));
			Assert.Equal(TargetTypes.none, Player.Get().m_abilTargetingMode);

			game.Run("mouse 11.5 0.5", "click m_readyDefendButton", "frames 1");
			RunUntil(game, () => UnitSystem.Get().m_activeEnemyUnits.Count > 0 && (float)UnitSystem.Get().m_activeEnemyUnits[0].GetPosition().x > 1f, 600);
			EnemyUnit ant = UnitSystem.Get().m_activeEnemyUnits[0];

			// click the tower (its targeting sprite follows the pointer), then a point ahead of the ant: a worker comes to activate
			// it and the cast is recorded for replays
			game.Run(ClickSquare(2, 7));
			Assert.Equal(TargetTypes.point, Player.Get().m_abilTargetingMode);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(SpriteRenderer)), r => ((SpriteRenderer)r).sprite == abil.m_targetingSprite);
			FVector2 antAt = ant.GetPosition();
			game.Run(ClickPoint((float)antAt.x + 2f, (float)antAt.y));
			Assert.Equal(TargetTypes.none, Player.Get().m_abilTargetingMode);
			Assert.Contains(abil, gameSystem.m_abilitiesBeingCast);
			Assert.Equal(WorkerJob.ability, tower.m_workerAssigned.m_job);
			ProtoClasses.GameStateProto night = gameSystem.m_saveGame.m_gameStates[gameSystem.m_saveGame.m_gameStates.Count - 1];
			Assert.Single(night.m_abilitiesCast);
			Assert.Equal(tower.m_tag, night.m_abilitiesCast[0].m_casterUnitTag);
			Assert.Equal((float)abil.m_targetPoint.x, night.m_abilitiesCast[0].m_targetPointX);

			// after the activation time (a quarter second) it fires: the bomb hurts the ants round the point and slows them for 2 seconds;
			// it leaves a syrup puddle there
			int castLoop = night.m_abilitiesCast[0].m_castStartGameLoop;
			RunUntil(game, () => abil.m_useCount == 1, 120);
			int fireLoop = castLoop + 4;
			Assert.Equal(fireLoop + 64 - gameSystem.m_gameLoop, abil.CooldownRemaining().ToGameLoops());
			Assert.Null(tower.m_workerAssigned);
			Assert.True(abil.IsOnCooldown());
			RunUntil(game, () => Buff.GetUnitBuffByID("BombSlow", ant) != null, 120);
			Buff slow = Buff.GetUnitBuffByID("BombSlow", ant);
			PersistentEffect puddle = (PersistentEffect)Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(PersistentEffect)));
			Assert.Equal(abil.m_targetPoint, puddle.GetPosition());
			Assert.Equal(ant.m_maxHP - 1, ant.m_currentHP);
			Assert.Contains(slow as EnemyBuff, ant.m_enemyBuffs);
			int applied = slow.m_applyGameLoop;
			RunUntil(game, () => Buff.GetUnitBuffByID("BombSlow", ant) == null, 300);
			Assert.InRange(gameSystem.m_gameLoop, applied + 32, applied + 34);
			Assert.True(ant.m_isAlive);
			RunUntil(game, () => Buff.GetUnitBuffByID("Syrup", ant) != null, 120);

			// cooling down (4 seconds from the shot): a click on the tower starts no targeting; then it can be used again
			game.Run(ClickSquare(2, 7));
			Assert.Equal(TargetTypes.none, Player.Get().m_abilTargetingMode);
			RunUntil(game, () => !abil.IsOnCooldown(), 600);
			Assert.True(gameSystem.m_gameLoop >= fireLoop + 64);
			game.Run(ClickSquare(2, 7));
			Assert.Equal(TargetTypes.point, Player.Get().m_abilTargetingMode);
			game.Run("key Cancel");
			Assert.Equal(TargetTypes.none, Player.Get().m_abilTargetingMode);
			Assert.Equal(1, abil.m_useCount);

			// each cast takes one of the 3 workers, which rests 2 seconds once the tower has fired: with Free Abils (no cooldown)
			// three casts leave none, and the tower is held back (its no-worker icon shows) until the first is back
			Assert.Equal(3, Player.Get().m_resources.workers);
			game.Run("key DebugMenu", "set DebugFreeAbilsCheckbox true", "key DebugMenu");
			for (int i = 0; i < 3; i++)
			{
				game.Run(ClickSquare(2, 7));
				game.Run(ClickPoint(10.5f, 7.5f));
				Assert.Equal(2 - i, Player.Get().m_resources.workers);
				RunUntil(game, () => abil.m_useCount == 2 + i, 60);
				fireLoop = i == 0 ? gameSystem.m_gameLoop : fireLoop;
			}
			game.Run(ClickSquare(2, 7));
			Assert.Equal(TargetTypes.none, Player.Get().m_abilTargetingMode);
			Assert.True(tower.GetComponentInChildren<StructureUI>().m_noWorkerIcon.GetVisibleInHierarchy());
			RunUntil(game, () => Player.Get().m_resources.workers == 1, 200);
			Assert.InRange(gameSystem.m_gameLoop, fireLoop + 32, fireLoop + 33);
			game.Run(ClickSquare(2, 7));
			Assert.Equal(TargetTypes.point, Player.Get().m_abilTargetingMode);

			// the puddles last until the day
			game.Run("key Cancel");
			RunUntil(game, () => gameSystem.m_isDay, 3000);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(PersistentEffect)));
			Assert.Null(PlayerLoop.LastException);
		}
	}
	// The cleaver's ability targets a structure: clicked at night, then the tower it sharpens, which attacks twice as fast a while.
	[Fact]
	public void AStructureTargetedAbilityIsCastOnTheTowerPicked()
	{
		using (GameRun game = StartLevel())
		{
			game.Run(PlaceCake(9, 3));
			game.Run(Build(1, 4, 5));
			game.Run(Build(4, 4, 5));
			game.Run(Build(1, 5, 5));
			NextNightAndDay(game);
			game.Run(Build(2, 5, 5));
			StructureUnit cleaver = StructureAt(4, 5);
			StructureUnit strawberry = StructureAt(5, 5);
			Assert.Equal("Cleaver", cleaver.m_id);
			game.Run("mouse 11.5 0.5", "click m_readyDefendButton", "frames 1");

			game.Run(ClickSquare(4, 5));
			Assert.Equal(TargetTypes.structure, Player.Get().m_abilTargetingMode);
			game.Run(ClickSquare(5, 5));
			Assert.Equal(TargetTypes.none, Player.Get().m_abilTargetingMode);
			Assert.Same(strawberry, cleaver.m_abil.m_targetStructure);
			RunUntil(game, () => cleaver.m_abil.m_useCount == 1, 60);
			Assert.NotNull(strawberry.GetStructureBuff("Sharpened"));
			Assert.Equal(strawberry.m_towerComponent.m_attacksPerSecond * 2, strawberry.m_towerComponent.m_currentAttacksPerSecond);
			Assert.Null(PlayerLoop.LastException);
		}
	}
	[Fact]
	public void NightSpeedTogglesPauseStopsTheGameSpiceIsPickedUpAndTheRewinderGoesBackADayFromDayTwo()
	{
		using (GameRun game = StartLevel())
		{
			GameSystem gameSystem = GameSystem.Get();
			UISystem ui = UISystem.Get();
			game.Run(PlaceCake(9, 3));
			game.Run(Build(1, 4, 5));
			game.Run(Build(2, 4, 5));
			Assert.False(ui.m_timeRewinderButton.IsEnabled());
			Assert.False(ui.m_speedToggleButton.GetVisibleInHierarchy());

			// at night: fast, normal, fast again
			game.Run("mouse 11.5 0.5", "click m_readyDefendButton", "frames 1");
			Assert.True(ui.m_speedToggleButton.GetVisibleInHierarchy());
			game.Run("click m_speedToggleButton", "frames 1");
			Assert.Equal(1.5f, Time.timeScale);
			game.Run("click m_speedToggleButton", "frames 1");
			Assert.Equal(1f, Time.timeScale);
			game.Run("click m_speedToggleButton", "frames 1");
			Assert.Equal(1.5f, Time.timeScale);

			// Escape opens the settings, which pause the game: no game loop runs; closed, the game goes on at the speed chosen
			game.Run("key Cancel");
			Assert.True(ui.m_settingsPanel.GetVisibleInHierarchy());
			Assert.True(gameSystem.GetPaused());
			int loop = gameSystem.m_gameLoop;
			game.Run("frames 30");
			Assert.Equal(loop, gameSystem.m_gameLoop);
			Assert.Equal(0f, Time.timeScale);
			game.Run("key Cancel");
			Assert.False(gameSystem.GetPaused());
			Assert.Equal(1.5f, Time.timeScale);
			game.Run("frames 30");
			Assert.True(gameSystem.m_gameLoop > loop);

			// the tower kills an ant, whose death drops spice: a click on it gives one upgradium and counts it
			RunUntil(game, () => UnitSystem.Get().m_activeSpiceUnits.Count > 0, 1200);
			SpiceUnit spice = UnitSystem.Get().m_activeSpiceUnits[0];
			Vector3 spiceAt = spice.transform.position;
			game.Run(ClickPoint(spiceAt.x, spiceAt.y));
			Assert.False(spice.m_isAlive);
			Assert.Equal(1, Player.Get().m_resources.upgradium);
			Assert.Equal(1, gameSystem.m_spiceCollected);

			// day 2 comes at normal speed; the rewinder, now enabled, takes the game back to day 1 as it was left
			RunUntil(game, () => gameSystem.m_currentDay == 2 && Level.Get().m_cakeRetrievalComplete, 3000);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(ui.m_timeRewinderButton.IsEnabled());
			game.Run(Build(1, 4, 1));
			Assert.NotNull(StructureAt(4, 1));
			game.Run("click m_timeRewinderButton", "frames 30");
			Assert.Equal(1, gameSystem.m_currentDay);
			Assert.True(gameSystem.m_isDay);
			Assert.Equal(14, Player.Get().m_resources.gold);
			// the tower back on its wall
			StructureUnit tower = StructureAt(4, 5);
			Assert.Equal("Strawberry", tower.m_id);
			Assert.Equal("Wall", tower.m_structureThisUnitIsAttachedTo.m_id);
			Assert.Same(tower, tower.m_structureThisUnitIsAttachedTo.m_unitMountedOnThisStructure);
			Assert.Null(StructureAt(4, 1));
			Assert.Null(PlayerLoop.LastException);
		}
	}
}
