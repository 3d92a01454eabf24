// The start: the unit prefabs (Prefabs/Units) and swarm patterns (Prefabs/SwarmPatterns) with plain values (no art),
// and the systems' references to them as the master scene sets them. One small method per unit: add more beside them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static class Units
	{
		public const string C_UNITS = "Prefabs/Units/";
		public const string C_SWARM_PATTERNS = "Prefabs/SwarmPatterns/";

		// the master scene's references to the towers (UnitSystem) by their ids
		static readonly string[] s_towerIDs = { "Strawberry", "Frosting", "Watermelon", "Cleaver", "Carrot", "RollingPin" };

		public static void Register()
		{
			PlayerLoop.RegisterPrefab(C_UNITS + "CakeStrawberry", Cake);
			PlayerLoop.RegisterPrefab(C_UNITS + "CakeChunk", CakeChunk);
			PlayerLoop.RegisterPrefab(C_UNITS + "Wall", Wall);
			PlayerLoop.RegisterPrefab(C_UNITS + "StrawberryProjectile", StrawberryProjectile);
			PlayerLoop.RegisterPrefab(C_UNITS + "Strawberry", Strawberry);
			PlayerLoop.RegisterPrefab(C_UNITS + "Ant", Ant);
			PlayerLoop.RegisterPrefab(C_UNITS + "Worker", Worker);
			PlayerLoop.RegisterPrefab(C_UNITS + "CakeRetrievalWorker", CakeRetrievalWorker);
			PlayerLoop.RegisterPrefab(C_UNITS + "Spice", Spice);
			PlayerLoop.RegisterPrefab(C_SWARM_PATTERNS + "Ant1", () => Swarm("Ant1", 0.5f, "Ant").gameObject);
			PlayerLoop.RegisterPrefab(C_SWARM_PATTERNS + "Ant2", () => Swarm("Ant2", 1f, "Ant", "Ant").gameObject);
		}

		// ---- the master scene's systems ----

		// Player, UnitSystem and Grid under the master scene's root, as the scene sets them.
		public static void WireSystems(Transform root)
		{
			UnitSystem units = root.GetComponentInChildren<UnitSystem>();
			units.m_pooledUnitsParent = new GameObject("PooledUnits").transform;
			units.m_pooledUnitsParent.SetParent(units.transform, false);
			units.m_footprintVisualPrefab = PlayerLoop.BuildAsset(FootprintVisual);
			units.m_cakeChunkPrefab = Prefab<Unit>("CakeChunk");
			units.m_spiceDropPrefab = Prefab<Unit>("Spice");
			units.m_defaultSwarmPattern = UnityEngine.Resources.Load<SwarmPattern>(C_SWARM_PATTERNS + "Ant1");
			units.m_footprintOkColor = new Color(0f, 1f, 0f, 0.25f);
			units.m_footprintBlockColor = new Color(1f, 0f, 0f, 0.25f);
			units.m_wallUnit = Prefab<StructureUnit>("Wall");
			foreach (string id in s_towerIDs)
			{
				FieldInfo field = typeof(UnitSystem).GetField("m_" + char.ToLowerInvariant(id[0]) + id.Substring(1) + "Unit");
				field.SetValue(units, Prefab<StructureUnit>(id) ?? Placeholder(id));
			}

			Player player = root.GetComponentInChildren<Player>();
			player.m_placementImagePrefab = PlayerLoop.BuildAsset(() => Sprite("PlacementImage"));
			player.m_targetingSpritePrefab = PlayerLoop.BuildAsset(() => Sprite("TargetingSprite"));
			player.m_pathingTestUnit = PlayerLoop.BuildAsset(() => Structure<StructureUnit>("PathingTestUnit", 1, 1));
			player.m_workerPrefab = Prefab<WorkerUnit>("Worker");

			Grid grid = root.GetComponentInChildren<Grid>();
			grid.m_gridLinePrefab = PlayerLoop.BuildAsset(() => Line("GridLine"));
			grid.m_footprintVizPulseDuration = 0.5f;
		}

		// A tower the scene names that has no prefab here yet: only its id, never built.
		static StructureUnit Placeholder(string id)
		{
			return PlayerLoop.BuildAsset(() => Structure<StructureUnit>(id, 1, 1));
		}

		public static T Prefab<T>(string id) where T : Component
		{
			return UnityEngine.Resources.Load<T>(C_UNITS + id);
		}

		// ---- parts ----

		// As Unity's serializer leaves a component: no null strings, lists, arrays or serializable classes (component references stay as set).
		public static T Values<T>(T component) where T : Component
		{
			for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = field.FieldType;
					if (field.IsInitOnly || field.GetValue(component) != null || field.GetCustomAttribute<NonSerializedAttribute>() != null
						|| (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || typeof(UnityEngine.Object).IsAssignableFrom(ft))
					{
						continue;
					}
					if (ft == typeof(string))
					{
						field.SetValue(component, "");
					}
					else if (ft.IsArray)
					{
						field.SetValue(component, Array.CreateInstance(ft.GetElementType(), 0));
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						field.SetValue(component, Activator.CreateInstance(ft));
					}
					else if (ft.IsClass && ft.GetCustomAttribute<SerializableAttribute>() != null && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						field.SetValue(component, Activator.CreateInstance(ft));
					}
				}
			}
			return component;
		}

		static Transform Child(Component parent, string name, float x = 0f, float y = 0f)
		{
			Transform child = new GameObject(name).transform;
			child.SetParent(parent.transform, false);
			child.localPosition = new Vector3(x, y, 0f);
			return child;
		}

		// An animator controller declaring these parameters (the game sets only the ones declared), starting in the state.
		public static RuntimeAnimatorController Controller(string defaultState, params string[] parameters)
		{
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			controller.defaultState = defaultState;
			List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
			foreach (string name in parameters)
			{
				list.Add(new AnimatorControllerParameter { name = name, type = AnimatorControllerParameterType.Bool });
			}
			controller.parameters = list.ToArray();
			return controller;
		}

		// A unit with its collider and sprite on its own object.
		static T NewUnit<T>(string id, float radius, int hp) where T : Unit
		{
			GameObject go = new GameObject(id);
			T unit = go.AddComponent<T>();
			unit.m_id = id;
			unit.m_displayName = "Units/" + id;
			unit.m_maxHP = hp;
			unit.m_circleCollider = go.AddComponent<SyncColliderCircle>();
			unit.m_circleCollider.m_radius = (FixedPoint)radius;
			unit.m_spriteRenderer = go.AddComponent<SpriteRenderer>();
			unit.m_cakeAttachPoints = new List<Transform> { Child(unit, "CakeAttachPoint") };
			unit.m_animBoolsToReset = new List<AnimParams>();
			return unit;
		}

		static T Structure<T>(string id, int width, int height) where T : StructureUnit
		{
			T unit = NewUnit<T>(id, 0.5f, 0);
			unit.m_footprint = new GridCoords(width, height);
			unit.m_placementMode = PlacementMode.grid;
			unit.m_buildCost = new Resources(0, 0);
			unit.m_artTransform = Child(unit, "Art");
			unit.m_upgradeStateObjects = new List<GameObject>();
			unit.m_upgradeStateAnimators = new List<Animator>();
			unit.m_upgradeStateLaunchPoints = new List<Transform>();
			return Values(unit);
		}

		// An HP bar of sliders (the cake's shows its slices and the untouched ones).
		static HPBar HPBar(Unit unit, int sliders, bool cake)
		{
			HPBar bar = Wiring.Create<HPBar>("HPBar", unit.transform);
			bar.m_cakeHPBar = cake;
			bar.m_segmented = false;
			bar.m_rectTransform = bar.GetComponent<RectTransform>();
			bar.m_sliders = new List<Slider>();
			for (int i = 0; i < sliders; i++)
			{
				bar.m_sliders.Add(Wiring.Create<Slider>("Slider" + i, bar.transform));
			}
			bar.m_overlaySlider = Wiring.Create<Slider>("Overlay", bar.transform);
			return bar;
		}

		static GameObject Sprite(string name)
		{
			return new GameObject(name).AddComponent<SpriteRenderer>().gameObject;
		}

		public static GameObject Line(string name)
		{
			return new GameObject(name).AddComponent<LineRenderer>().gameObject;
		}

		static GameObject FootprintVisual()
		{
			FootprintVisual visual = new GameObject("FootprintVisual").AddComponent<FootprintVisual>();
			visual.m_spriteRenderer = visual.gameObject.AddComponent<SpriteRenderer>();
			visual.m_pulseColorAlphaAdjustment = 0.25f;
			return visual.gameObject;
		}

		static SwarmPattern Swarm(string id, float spawnDelay, params string[] creeps)
		{
			SwarmPattern pattern = new GameObject(id).AddComponent<SwarmPattern>();
			pattern.m_id = id;
			pattern.m_displayName = "SwarmPatterns/" + id;
			pattern.m_spawnDelay = (FixedPoint)spawnDelay;
			pattern.m_swarmPoints = new List<Transform>();
			pattern.m_creeps = new List<EnemyUnit>();
			for (int i = 0; i < creeps.Length; i++)
			{
				pattern.m_swarmPoints.Add(Child(pattern, "Point" + i, 0f, i * 0.25f));
				pattern.m_creeps.Add(Prefab<EnemyUnit>(creeps[i]));
			}
			return pattern;
		}

		// ---- units ----

		// The cake: slices are its HP; creeps carry them off.
		static GameObject Cake()
		{
			StructureUnit cake = Structure<StructureUnit>("CakeStrawberry", 2, 2);
			cake.m_maxHP = 4;
			cake.m_blocksPathing = false;
			cake.m_hotkey = "C";
			Cake slices = cake.gameObject.AddComponent<Cake>();
			slices.m_structureUnit = cake;
			slices.m_damageStates = new Sprite[3];
			slices.m_bandaid = Child(cake, "Bandaid").gameObject;
			slices.m_cakeSliceTrigger = AnimTriggers.sliceWholeStrawberryCake0;
			cake.m_cakeComponent = slices;
			HPBar(cake, 2, true);
			return cake.gameObject;
		}

		static GameObject CakeChunk()
		{
			return NewUnit<CakeChunkUnit>("CakeChunk", 0.125f, 0).gameObject;
		}

		static GameObject Wall()
		{
			Wall wall = Structure<Wall>("Wall", 1, 1);
			wall.m_buildCost = new Resources(1, 1);
			wall.m_hotkey = "1";
			wall.m_towerMount = true;
			wall.m_towerAttachPoint = Child(wall, "TowerAttachPoint", 0f, 0.25f);
			wall.m_workerAttachPoint = Child(wall, "WorkerAttachPoint");
			return wall.gameObject;
		}

		// The strawberry tower shoots homing strawberries at the farthest advanced creep in range.
		static GameObject Strawberry()
		{
			StructureUnit unit = Structure<StructureUnit>("Strawberry", 1, 1);
			unit.m_buildCost = new Resources(1, 5);
			unit.m_hotkey = "2";
			unit.m_workerAttachPoint = Child(unit, "WorkerAttachPoint");
			Tower tower = unit.gameObject.AddComponent<Tower>();
			tower.m_structureUnit = unit;
			tower.m_range = (FixedPoint)2.5f;
			tower.m_attacksPerSecond = (FixedPoint)2f;
			tower.m_targetPriority = TowerTargetPriority.farthestAdvanced;
			tower.m_scanCollider = Child(unit, "Scan").gameObject.AddComponent<SyncColliderCircle>();
			((SyncColliderCircle)tower.m_scanCollider).m_radius = (FixedPoint)0f;
			tower.m_rotationTransform = Child(unit, "Rotation");
			tower.m_launchPointTransform = Child(tower.m_rotationTransform, "LaunchPoint");
			tower.m_rangeIndicatorPrefab = PlayerLoop.BuildAsset(() => new GameObject("RangeIndicator").AddComponent<RangeIndicator>().gameObject);
			tower.m_projectile = Prefab<ProjectileUnit>("StrawberryProjectile");
			tower.m_projectileProps = new ProjectileProps();
			tower.m_projectileProps.m_projectileType = ProjectileType.homing;
			tower.m_projectileProps.m_speed = (FixedPoint)10f;
			tower.m_projectileProps.m_damage = 1;
			tower.m_projectileProps.m_hitsFlying = false;
			tower.m_splitProjectileProps = new ProjectileProps();
			unit.m_towerComponent = tower;
			return unit.gameObject;
		}

		static GameObject StrawberryProjectile()
		{
			return NewUnit<ProjectileUnit>("StrawberryProjectile", 0.125f, 0).gameObject;
		}

		// A ground creep that carries one slice home and drops spice when it dies.
		static GameObject Ant()
		{
			EnemyUnit ant = NewUnit<EnemyUnit>("Ant", 0.25f, 2);
			ant.m_poolUnit = true;
			ant.m_deathTime = 0.5f;
			ant.m_pathingType = PathingType.ground;
			ant.m_speedTier = EnemySpeedTiers.tier3Medium;
			ant.m_spiceTransforms = new List<Transform> { Child(ant, "SpiceAttachPoint", 0f, 0.25f) };
			ant.m_animator = ant.gameObject.AddComponent<Animator>();
			ant.m_animator.runtimeAnimatorController = Controller("walk", "dead", "hasCake", "up", "down", "left", "right");
			ant.m_facingHandledInAnimation = true;
			ant.m_animBoolsToReset.Add(AnimParams.dead);
			ant.m_animBoolsToReset.Add(AnimParams.hasCake);
			ant.gameObject.AddComponent<SpawnSpiceFromAnim>();
			return Values(ant).gameObject;
		}

		static GameObject Worker()
		{
			return Values(NewUnit<WorkerUnit>("Worker", 0.25f, 0)).gameObject;
		}

		// The egg bird that brings a dropped slice back to the cake.
		static GameObject CakeRetrievalWorker()
		{
			CakeRetrievalWorkerUnit bird = NewUnit<CakeRetrievalWorkerUnit>("CakeRetrievalWorker", 0.25f, 0);
			bird.m_speed = (FixedPoint)6f;
			bird.m_soundTriggerDelay = 0.5f;
			return Values(bird).gameObject;
		}

		static GameObject Spice()
		{
			return Values(NewUnit<SpiceUnit>("Spice", 0.25f, 0)).gameObject;
		}
	}
}
