// The start: the unit prefabs (Prefabs/Units) and swarm patterns (Prefabs/SwarmPatterns) with plain values (no art),
// and the systems' references to them as the master scene sets them. One small method per unit: add more beside them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static partial class Units
	{
		public const string C_UNITS = "Prefabs/Units/";
		public const string C_SWARM_PATTERNS = "Prefabs/SwarmPatterns/";

		// the master scene's references to the towers (UnitSystem) by their ids
		static readonly string[] s_towerIDs = { "Strawberry", "Frosting", "Watermelon", "Cleaver", "Carrot", "RollingPin" };

		// A prefab is built as it is registered: what it refers to is registered before it.
		public static void Register()
		{
			PlayerLoop.RegisterPrefab(C_UNITS + "CakeStrawberry", Cake);
			PlayerLoop.RegisterPrefab(C_UNITS + "CakeChunk", CakeChunk);
			PlayerLoop.RegisterPrefab(C_UNITS + "Wall", Wall);
			PlayerLoop.RegisterPrefab(C_UNITS + "StrawberryProjectile", StrawberryProjectile);
			PlayerLoop.RegisterPrefab(C_UNITS + "SyrupPuddle", SyrupPuddle);
			PlayerLoop.RegisterPrefab(C_UNITS + "Strawberry", Strawberry);
			PlayerLoop.RegisterPrefab(C_UNITS + "Ant", Ant);
			PlayerLoop.RegisterPrefab(C_UNITS + "Worker", Worker);
			PlayerLoop.RegisterPrefab(C_UNITS + "CakeRetrievalWorker", CakeRetrievalWorker);
			PlayerLoop.RegisterPrefab(C_UNITS + "Spice", Spice);
			PlayerLoop.RegisterPrefab(C_SWARM_PATTERNS + "Ant1", () => Swarm("Ant1", 0.5f, "Ant").gameObject);
			PlayerLoop.RegisterPrefab(C_SWARM_PATTERNS + "Ant2", () => Swarm("Ant2", 1f, "Ant", "Ant").gameObject);
			RegisterAllTypes();
			RegisterEndless();
			RegisterActions();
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
				field.SetValue(units, Prefab<StructureUnit>(id));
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

		// A creep's animator as its controller is set up: walks, and on `dead` plays its death clip, which drops the spice
		// (SpawnSpiceFromAnim) and rings it (TriggerSoundFromAnim) partway. A name is one parameter, as in Unity: a creep's
		// trigger (the worm's `up`) is not also a facing bool.
		static Animator CreepAnimator(EnemyUnit creep, params string[] triggers)
		{
			creep.m_animator = creep.gameObject.AddComponent<Animator>();
			List<string> bools = new List<string> { "dead", "hasCake", "up", "down", "left", "right", "direction" };
			bools.RemoveAll(b => Array.IndexOf(triggers, b) >= 0);
			RuntimeAnimatorController controller = Controller("walk", bools.ToArray()).Triggers(triggers);
			controller.Clip("dead", 0.5f, Event("SpawnSpice", 0.125f), Event("TriggerSpiceSound", 0.25f));
			controller.Transition("", "dead", "dead");
			creep.m_animator.runtimeAnimatorController = controller;
			creep.m_facingHandledInAnimation = true;
			creep.m_animBoolsToReset.Add(AnimParams.dead);
			creep.m_animBoolsToReset.Add(AnimParams.hasCake);
			creep.gameObject.AddComponent<SpawnSpiceFromAnim>();
			TriggerSoundFromAnim sound = creep.gameObject.AddComponent<TriggerSoundFromAnim>();
			sound.m_sounds = new List<AudioData> { null };
			return creep.m_animator;
		}

		public static AnimationEvent Event(string function, float time, int intParameter = 0)
		{
			return new AnimationEvent { functionName = function, time = time, intParameter = intParameter };
		}

		// More bool parameters of the controller.
		public static RuntimeAnimatorController Bools(this RuntimeAnimatorController controller, params string[] bools)
		{
			List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>(controller.parameters);
			list.AddRange(Controller("", bools).parameters);
			controller.parameters = list.ToArray();
			return controller;
		}

		// The controller's triggers (AnimationSystem fires only declared ones).
		public static RuntimeAnimatorController Triggers(this RuntimeAnimatorController controller, params string[] triggers)
		{
			List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>(controller.parameters);
			foreach (string name in triggers)
			{
				list.Add(new AnimatorControllerParameter { name = name, type = AnimatorControllerParameterType.Trigger });
			}
			controller.parameters = list.ToArray();
			return controller;
		}

		// A state's clip: its length and events.
		public static RuntimeAnimatorController Clip(this RuntimeAnimatorController controller, string state, float length, params AnimationEvent[] events)
		{
			List<AnimationClip> clips = new List<AnimationClip>(controller.animationClips);
			AnimationClip clip = new AnimationClip();
			clip.name = state;
			// Unity's AnimationClip has no setter for its length, which it works out from the
			// clip's curves. Here the length is set directly on a clip that has no curves.
			clip.length = length;
			clip.events = events;
			clips.Add(clip);
			// Unity's RuntimeAnimatorController.animationClips has only a getter, but here the
			// array is replaced with one that holds the new clip.
			controller.animationClips = clips.ToArray();
			return controller;
		}

		// A transition from the state ("" any state) when the parameter holds (null: once the state's clip has played).
		public static RuntimeAnimatorController Transition(this RuntimeAnimatorController controller, string from, string to, string parameter, bool value = true)
		{
			List<AnimatorControllerTransition> list = new List<AnimatorControllerTransition>(controller.transitions);
			list.Add(new AnimatorControllerTransition { from = from, to = to, parameter = parameter, value = value });
			controller.transitions = list.ToArray();
			return controller;
		}

		// An animator controller declaring these parameters (the game sets only the ones declared), starting in the state.
		public static RuntimeAnimatorController Controller(string defaultState, params string[] parameters)
		{
			// At run time, Unity's RuntimeAnimatorController shows only its clips, and only for
			// reading. The default state, parameters and transitions set here belong to the
			// editor's animator controller.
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

		// Missing art: a blank sprite named for what it stands for, so that the one the game picks can be seen.
		public static Sprite Blank(string name)
		{
			Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1, TextureFormat.ARGB32, false), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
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
			cake.m_animator = cake.gameObject.AddComponent<Animator>();
			Cake slices = cake.gameObject.AddComponent<Cake>();
			slices.m_structureUnit = cake;
			slices.m_normalSprite = Blank("CakeNormal");
			slices.m_nervousSprite = Blank("CakeNervous");
			slices.m_damageStates = new[] { Blank("CakeDamaged1"), Blank("CakeDamaged2"), Blank("CakeDamaged3") };
			slices.m_crumbsState = Blank("CakeCrumbs");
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
			Wall wall = Clickable(Structure<Wall>("Wall", 1, 1));
			wall.gameObject.layer = C_WALL_LAYER;
			wall.m_buildCost = new Resources(1, 1);
			wall.m_hotkey = "1";
			wall.m_animator = wall.gameObject.AddComponent<Animator>();
			wall.m_towerMount = true;
			wall.m_towerAttachPoint = Child(wall, "TowerAttachPoint", 0f, 0.25f);
			wall.m_workerAttachPoint = Child(wall, "WorkerAttachPoint");
			return wall.gameObject;
		}

		// The strawberry tower shoots homing strawberries at the farthest advanced creep in range. Its ability powers a strawberry
		// up into a bomb lobbed at a point in range (the point shown by its targeting sprite): it hurts and slows the creeps round
		// the point and leaves a syrup puddle there. Upgrades: bigger berries (more damage), then a stickier, wider bomb.
		static GameObject Strawberry()
		{
			StructureUnit unit = NewTower("Strawberry", 2.5f, 2f, "StrawberryProjectile", StrawberryProps()).m_structureUnit;
			unit.m_hotkey = "2";
			AbilCommand bomb = Abil(unit, TargetTypes.point, 4f, 4f);
			bomb.m_targetingSprite = Blank("StrawberryBombTarget");
			bomb.m_projectile = Prefab<ProjectileUnit>("StrawberryProjectile");
			bomb.m_projectileProps = Props(ProjectileType.parabolic, 12f, 1, Slow("BombSlow", 2f, 0.5f));
			bomb.m_projectileProps.m_damageRadius = (FixedPoint)1f;
			bomb.m_projectileProps.m_hitsFlying = false;
			bomb.m_persistentEffect = Prefab<PersistentEffect>("SyrupPuddle");
			StructureBuff berries = UpgradeBuff("StrawberryBiggerBerries");
			berries.m_damageMultiplier = (FixedPoint)2f;
			StructureBuff sticky = UpgradeBuff("StrawberryStickyBomb");
			sticky.m_abilityBuffOverride = Slow("StickySlow", 4f, 0.25f);
			sticky.m_abilitySplashRadiusBonus = (FixedPoint)0.5f;
			Upgrades(unit, berries, sticky);
			return unit.gameObject;
		}

		static GameObject StrawberryProjectile()
		{
			return NewUnit<ProjectileUnit>("StrawberryProjectile", 0.125f, 0).gameObject;
		}

		// A ground creep that carries one slice home and drops spice when it dies.
		static GameObject Ant()
		{
			return Values(Creep<EnemyUnit>("Ant", 0.25f, 2, EnemySpeedTiers.tier3Medium, PathingType.ground)).gameObject;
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
			SpiceUnit spice = NewUnit<SpiceUnit>("Spice", 0.25f, 0);
			// the player clicks it: a collider on the layer of the other things clicked (Layers.playerClickable)
			spice.gameObject.layer = 10;
			spice.gameObject.AddComponent<CircleCollider2D>().radius = 0.25f;
			return Values(spice).gameObject;
		}

		// ---- every other unit type of the game ----

		static void RegisterAllTypes()
		{
			PlayerLoop.RegisterPrefab(C_UNITS + "FrostingProjectile", () => Projectile<ProjectileUnit>("FrostingProjectile").gameObject);
			PlayerLoop.RegisterPrefab(C_UNITS + "Frosting", Frosting);
			PlayerLoop.RegisterPrefab(C_UNITS + "CarrotProjectile", () => Projectile<ProjectileUnit>("CarrotProjectile").gameObject);
			PlayerLoop.RegisterPrefab(C_UNITS + "Carrot", Carrot);
			PlayerLoop.RegisterPrefab(C_UNITS + "WatermelonProjectile", () => Projectile<ProjectileUnit>("WatermelonProjectile").gameObject);
			PlayerLoop.RegisterPrefab(C_UNITS + "Watermelon", Watermelon);
			PlayerLoop.RegisterPrefab(C_UNITS + "CleaverProjectile", () => Projectile<ProjectileUnit>("CleaverProjectile").gameObject);
			PlayerLoop.RegisterPrefab(C_UNITS + "Cleaver", Cleaver);
			PlayerLoop.RegisterPrefab(C_UNITS + "Doughball", Doughball);
			PlayerLoop.RegisterPrefab(C_UNITS + "BroAntThrowable", BroAntThrowable);
			PlayerLoop.RegisterPrefab(C_UNITS + "BroAntRock", () => Projectile<ProjectileUnit>("BroAntRock").gameObject);
			PlayerLoop.RegisterPrefab(C_UNITS + "WebProjectile", () => Projectile<ProjectileUnit>("WebProjectile").gameObject);
			PlayerLoop.RegisterPrefab(C_UNITS + "Spider", Spider);
			PlayerLoop.RegisterPrefab(C_UNITS + "Grasshopper", Grasshopper);
			PlayerLoop.RegisterPrefab(C_UNITS + "Worm", Worm);
			PlayerLoop.RegisterPrefab(C_UNITS + "CrabApple", CrabApple);
			PlayerLoop.RegisterPrefab(C_UNITS + "RocketSnail", RocketSnail);
			PlayerLoop.RegisterPrefab(C_UNITS + "CaterpillarButterfly", CaterpillarButterfly);
			PlayerLoop.RegisterPrefab(C_UNITS + "TrojanHorse", TrojanHorse);
			PlayerLoop.RegisterPrefab(C_UNITS + "CentipedeSegment", CentipedeSegment);
			PlayerLoop.RegisterPrefab(C_UNITS + "Centipede", Centipede);
			PlayerLoop.RegisterPrefab(C_UNITS + "QueenAnt", QueenAnt);
			PlayerLoop.RegisterPrefab(C_UNITS + "BroAnt", BroAnt);
			PlayerLoop.RegisterPrefab(C_UNITS + "DoughballUpgraded", DoughballUpgraded);
			PlayerLoop.RegisterPrefab(C_UNITS + "RollingPin", RollingPin);
			foreach (string id in new[] { "Spider", "Grasshopper", "Worm", "CrabApple", "RocketSnail", "CaterpillarButterfly", "TrojanHorse", "Centipede", "QueenAnt", "BroAnt" })
			{
				string creep = id;
				PlayerLoop.RegisterPrefab(C_SWARM_PATTERNS + creep, () => Swarm(creep, 1f, creep).gameObject);
			}
		}

		static T NewBuff<T>(string id, float duration, bool stunned = false, bool invulnerable = false) where T : Buff
		{
			T buff = new GameObject(id).AddComponent<T>();
			buff.m_id = id;
			buff.m_duration = (FixedPoint)duration;
			buff.m_stunned = stunned;
			buff.m_invulnerable = invulnerable;
			return buff;
		}

		static EnemyBuff Slow(string id, float duration, float speedFactor)
		{
			EnemyBuff buff = NewBuff<EnemyBuff>(id, duration);
			buff.m_speedFactor = (FixedPoint)speedFactor;
			return buff;
		}

		static ProjectileProps Props(ProjectileType type, float speed, int damage, Buff impactBuff = null)
		{
			ProjectileProps props = new ProjectileProps();
			props.m_projectileType = type;
			props.m_speed = (FixedPoint)speed;
			props.m_damage = damage;
			props.m_impactBuff = impactBuff;
			return props;
		}

		static T Projectile<T>(string id) where T : ProjectileUnit
		{
			return Values(NewUnit<T>(id, 0.125f, 0));
		}

		// Homing strawberries that hit ground creeps.
		static ProjectileProps StrawberryProps()
		{
			ProjectileProps props = Props(ProjectileType.homing, 10f, 1);
			props.m_hitsFlying = false;
			return props;
		}

		// A tower on its own square shooting the projectile as the props say.
		static Tower NewTower(string id, float range, float attacksPerSecond, string projectile, ProjectileProps props)
		{
			StructureUnit unit = Clickable(Structure<StructureUnit>(id, 1, 1));
			unit.m_buildCost = new Resources(1, 5);
			unit.m_workerAttachPoint = Child(unit, "WorkerAttachPoint");
			return AddTower(unit, range, attacksPerSecond, projectile, props);
		}

		// The tower part of a structure, placed on a tower mount (a wall, a chopped rock): it scans its range and shoots the
		// projectile as the props say. Its StructureUI shows its ability's cooldown and why a cast is held back; it has an art
		// object, animator and launch point for each of its two upgrades.
		static Tower AddTower(StructureUnit unit, float range, float attacksPerSecond, string projectile, ProjectileProps props)
		{
			unit.m_placementMode = PlacementMode.onTowerMount;
			unit.m_structureUIPrefab = PlayerLoop.BuildAsset(() => Wiring.Fill(Wiring.Create<StructureUI>("StructureUI", null)).gameObject);
			for (int level = 0; level <= 2; level++)
			{
				Transform art = Child(unit.m_artTransform, "Level" + level);
				art.gameObject.SetActive(level == 0);
				unit.m_upgradeStateObjects.Add(art.gameObject);
				unit.m_upgradeStateAnimators.Add(art.gameObject.AddComponent<Animator>());
				unit.m_upgradeStateLaunchPoints.Add(Child(art, "LaunchPoint", 0f, 0.25f));
			}
			unit.m_animator = unit.m_upgradeStateAnimators[0];
			Tower tower = unit.gameObject.AddComponent<Tower>();
			tower.m_structureUnit = unit;
			tower.m_range = (FixedPoint)range;
			tower.m_attacksPerSecond = (FixedPoint)attacksPerSecond;
			tower.m_targetPriority = TowerTargetPriority.farthestAdvanced;
			tower.m_scanCollider = Child(unit, "Scan").gameObject.AddComponent<SyncColliderCircle>();
			tower.m_rotationTransform = Child(unit, "Rotation");
			tower.m_launchPointTransform = unit.m_upgradeStateLaunchPoints[0];
			tower.m_rangeIndicatorPrefab = PlayerLoop.BuildAsset(() => new GameObject("RangeIndicator").AddComponent<RangeIndicator>().gameObject);
			tower.m_projectile = Prefab<ProjectileUnit>(projectile);
			tower.m_projectileProps = props;
			tower.m_splitProjectileProps = new ProjectileProps();
			unit.m_towerComponent = tower;
			return tower;
		}

		// Lobs melons that splash where the creep will be. Its ability, a melon barrage, lands a row of melons from the tower towards
		// the point picked. Upgrades: split melons (two more to either side of each shot), then a barrage that hurts more.
		static GameObject Watermelon()
		{
			ProjectileProps props = Props(ProjectileType.parabolic, 6f, 3);
			props.m_damageRadius = (FixedPoint)1f;
			Tower tower = NewTower("Watermelon", 3f, 1f, "WatermelonProjectile", props);
			tower.m_splitProjectile = tower.m_projectile;
			tower.m_splitProjectileProps = Props(ProjectileType.parabolic, 6f, 1);
			tower.m_splitProjectileProps.m_damageRadius = (FixedPoint)0.5f;
			AbilCommand barrage = Abil(tower.m_structureUnit, TargetTypes.seriesOfExplosions, 10f, 0f);
			barrage.m_targetingSprite = Blank("MelonBarrageTarget");
			barrage.m_projectile = tower.m_projectile;
			barrage.m_projectileProps = Props(ProjectileType.parabolic, 8f, 2);
			barrage.m_projectileProps.m_damageRadius = (FixedPoint)0.75f;
			barrage.m_seriesOfExplosionsCount = 4;
			barrage.m_delayBetweenMissiles = (FixedPoint)0.1f;
			StructureBuff split = UpgradeBuff("WatermelonSplitMelons");
			split.m_enableSplitShot = true;
			split.m_splitShotFrequency = 1;
			StructureBuff heavy = UpgradeBuff("WatermelonHeavyBarrage");
			heavy.m_abilityDamageBonus = 2;
			Upgrades(tower.m_structureUnit, split, heavy);
			return tower.gameObject;
		}

		// Splashes frosting that slows every creep it hits, aimed where most creeps are not slowed yet. Its ability, a frost blast,
		// freezes the creeps nearby a while. Upgrades: thick frosting (slows longer, with its own splat), then a wider splash.
		static GameObject Frosting()
		{
			ProjectileProps props = Props(ProjectileType.parabolic, 6f, 1, Slow("Frosted", 2f, 0.5f));
			props.m_damageRadius = (FixedPoint)1f;
			Tower tower = NewTower("Frosting", 2.5f, 1f, "FrostingProjectile", props);
			tower.m_targetPriority = TowerTargetPriority.maximizeBuffs;
			tower.m_structureUnit.m_hotkey = "4";
			AbilCommand blast = Abil(tower.m_structureUnit, TargetTypes.radialArea, 10f, 2.5f);
			blast.m_projectile = Prefab<ProjectileUnit>("FrostingProjectile");
			blast.m_projectileProps = Props(ProjectileType.homing, 10f, 1, NewBuff<EnemyBuff>("Frozen", 2f, true));
			blast.m_numberOfMissiles = 4;
			StructureBuff thick = UpgradeBuff("FrostingThickFrosting");
			thick.m_impactBuffReplacement = Slow("ThickFrosted", 4f, 0.5f);
			thick.m_impactFXReplacement = PlayerLoop.BuildAsset(() => Values(new GameObject("ThickFrostingSplat").AddComponent<VisualFX>()));
			StructureBuff wide = UpgradeBuff("FrostingWideSplash");
			wide.m_splashRadiusBonus = (FixedPoint)0.5f;
			Upgrades(tower.m_structureUnit, thick, wide);
			return tower.gameObject;
		}

		// Shoots carrots at creeps on the ground and in the air. Its ability sends a volley of carrot missiles that spread out
		// round the tower, then home in on the creeps in range. Upgrades: carrots that bounce on to a second creep, then a bigger
		// volley whose missiles take a quarter of a creep's HP.
		static GameObject Carrot()
		{
			ProjectileProps props = Props(ProjectileType.homing, 10f, 2);
			props.m_bounceRange = (FixedPoint)2f;
			Tower tower = NewTower("Carrot", 3f, 1f, "CarrotProjectile", props);
			tower.m_structureUnit.m_hotkey = "5";
			AbilCommand volley = Abil(tower.m_structureUnit, TargetTypes.radialArea, 10f, 4f);
			volley.m_projectile = Prefab<ProjectileUnit>("CarrotProjectile");
			volley.m_projectileProps = Props(ProjectileType.macrossHoming, 8f, 2);
			volley.m_projectileProps.m_macrossFlightTimeBeforeRedirect = (FixedPoint)0.25f;
			volley.m_numberOfMissiles = 6;
			volley.m_delayBetweenMissiles = (FixedPoint)0.1f;
			StructureBuff bounce = UpgradeBuff("CarrotBouncingCarrots");
			bounce.m_bounceCountBonus = 1;
			StructureBuff bigVolley = UpgradeBuff("CarrotBigVolley");
			bigVolley.m_abilityMissileCountBonus = 4;
			bigVolley.m_abilityProjectilePercentCurrentHPDamage = 25;
			Upgrades(tower.m_structureUnit, bounce, bigVolley);
			return tower.gameObject;
		}

		// Chops the toughest creep beside it. Its ability sharpens another tower picked in range, which attacks twice as fast a
		// while. Upgrades: two blades (two chops an attack), then chops that count as the ability's damage.
		static GameObject Cleaver()
		{
			Tower tower = NewTower("Cleaver", 1.5f, 2f, "CleaverProjectile", Props(ProjectileType.melee, 1f, 4));
			tower.m_targetPriority = TowerTargetPriority.highestHP;
			AbilCommand sharpen = Abil(tower.m_structureUnit, TargetTypes.structure, 10f, 4f);
			StructureBuff sharpened = NewBuff<StructureBuff>("Sharpened", 5f);
			sharpened.m_attacksPerSecondMultiplier = (FixedPoint)2f;
			sharpen.m_buff = sharpened;
			StructureBuff blades = UpgradeBuff("CleaverTwinBlades");
			blades.m_numberProjectilesLaunchedBonus = 1;
			StructureBuff edge = UpgradeBuff("CleaverKeenEdge");
			edge.m_abilDamageOverride = true;
			Upgrades(tower.m_structureUnit, blades, edge);
			return tower.gameObject;
		}

		// Rolls a doughball down the line it faces, flattening every creep on the way; placed by its facing, its range a box. Its
		// ability rolls a doughball down a line picked from the tower. Upgrades: heavy dough (both roll the upgraded doughball,
		// which picks creeps up), then a wider roll whose doughball takes a quarter of a creep's maximum HP.
		static GameObject RollingPin()
		{
			ProjectileProps props = Props(ProjectileType.straightLine, 6f, 2);
			props.m_dealDamageOnCollision = true;
			props.m_alwaysFaceTarget = false;
			Tower tower = NewTower("RollingPin", 0f, 0.5f, "Doughball", props);
			tower.m_rangeAffectedByPathing = true;
			tower.m_scanCollider = Child(tower, "ScanLine").gameObject.AddComponent<SyncColliderBox>();
			tower.m_rangeIndicatorPrefab.GetComponent<RangeIndicator>().m_type = RangeIndicatorType.box;
			tower.m_structureUnit.m_placementMode = PlacementMode.rollingPin;
			tower.m_structureUnit.m_blocksPathing = false;
			tower.m_structureUnit.m_hotkey = "3";
			AbilCommand roll = Abil(tower.m_structureUnit, TargetTypes.line, 10f, 6f);
			roll.m_targetingSprite = Blank("RollTarget");
			roll.m_projectile = tower.m_projectile;
			roll.m_projectileProps = props.Copy();
			StructureBuff heavy = UpgradeBuff("RollingPinHeavyDough");
			heavy.m_projectileOverride = Prefab<ProjectileUnit>("DoughballUpgraded");
			heavy.m_abilityProjectileOverride = heavy.m_projectileOverride;
			StructureBuff wide = UpgradeBuff("RollingPinWideRoll");
			wide.m_abilityLineTargetingWidthBonus = (FixedPoint)1f;
			wide.m_abilityProjectilePercentMaxHPDamage = 25;
			Upgrades(tower.m_structureUnit, heavy, wide);
			return tower.gameObject;
		}

		static GameObject Doughball()
		{
			RollingPinDoughball ball = Projectile<RollingPinDoughball>("Doughball");
			ball.m_damageIncreasePerSquareTraveled = 1;
			ball.m_spriteScalingPerDistanceTraveled = 0.1f;
			ball.m_distanceCapForScaling = (FixedPoint)4f;
			ball.m_rotationalVelocity = (FixedPoint)720f;
			ball.m_minimumRotationalVelocity = (FixedPoint)180f;
			ball.m_rotationalDecelerationPerLoop = (FixedPoint)4f;
			return ball.gameObject;
		}

		// The upgraded doughball picks up the creeps it meets head-on and drops them where it stops; bosses are only knocked back.
		static GameObject DoughballUpgraded()
		{
			RollingPinDoughballUpgraded ball = Projectile<RollingPinDoughballUpgraded>("DoughballUpgraded");
			ball.m_rotationalVelocity = (FixedPoint)720f;
			ball.m_distanceCapForScaling = (FixedPoint)4f;
			ball.m_creepAttachPoints = new List<Transform> { Child(ball, "Attach0", 0.25f, 0f), Child(ball, "Attach1", -0.25f, 0f) };
			ball.m_creepPickupBuff = NewBuff<EnemyBuff>("DoughballPickup", 0f, true);
			ball.m_creepSpecialCaseBuff = Slow("DoughballKnockback", 0.5f, 0.5f);
			ball.m_specialCaseUnits = new List<EnemyUnit> { Prefab<EnemyUnit>("Centipede"), Prefab<EnemyUnit>("CentipedeSegment"), Prefab<EnemyUnit>("QueenAnt"), Prefab<EnemyUnit>("BroAnt") };
			return ball.gameObject;
		}

		// A puddle left by an ability: slows the creeps in it until the day.
		static GameObject SyrupPuddle()
		{
			PersistentEffect puddle = new GameObject("SyrupPuddle").AddComponent<PersistentEffect>();
			puddle.m_duration = (FixedPoint)300f;
			puddle.m_buffApplied = Slow("Syrup", 1f, 0.5f);
			return puddle.gameObject;
		}

		// A rock of the map that BroAnt picks up and throws at a tower; its break clip destroys it.
		static GameObject BroAntThrowable()
		{
			BroAntThrowable rock = Structure<BroAntThrowable>("BroAntThrowable", 1, 1);
			rock.m_blocksPathing = false;
			rock.m_ignoreInFreeDemo = true;
			rock.m_deathTime = 1f;
			rock.m_animator = rock.gameObject.AddComponent<Animator>();
			rock.m_animator.runtimeAnimatorController = Controller("idle", "dead").Clip("dead", 0.25f, Event("DestroyUnit", 0.2f)).Transition("", "dead", "dead");
			rock.gameObject.AddComponent<DestroyOnAnimCallback>();
			return rock.gameObject;
		}

		static T Creep<T>(string id, float radius, int hp, EnemySpeedTiers tier, PathingType pathing, params string[] triggers) where T : EnemyUnit
		{
			T creep = NewUnit<T>(id, radius, hp);
			creep.m_poolUnit = true;
			creep.m_deathTime = 0.5f;
			creep.m_pathingType = pathing;
			creep.m_speedTier = tier;
			creep.m_spiceTransforms = new List<Transform> { Child(creep, "SpiceAttachPoint", 0f, 0.25f) };
			CreepAnimator(creep, triggers);
			// its HP bar shows once it is hit; its overlay shows a second HP on top (the rocket snail's rocket)
			HPBar(creep, 1, false).m_hideUntilDamaged = true;
			return creep;
		}

		// Stops to web the nearest tower in range, which is stunned a while.
		static GameObject Spider()
		{
			Spider spider = Creep<Spider>("Spider", 0.25f, 4, EnemySpeedTiers.tier3Medium, PathingType.ground, "web", "webDone");
			spider.m_initialWebCooldown = (FixedPoint)0.5f;
			spider.m_webCooldown = (FixedPoint)3f;
			spider.m_webRange = (FixedPoint)4f;
			spider.m_webStartTime = (FixedPoint)0.25f;
			spider.m_webFinishTime = (FixedPoint)0.25f;
			spider.m_webProjectile = Prefab<ProjectileUnit>("WebProjectile");
			spider.m_webProjectileProps = Props(ProjectileType.homing, 8f, 0, NewBuff<Buff>("Webbed", 2f, true));
			spider.m_webLaunchPoint = Child(spider, "WebLaunchPoint", 0f, 0.25f);
			spider.m_webProjectileMarker = NewBuff<Buff>("WebMarker", 1f);
			spider.m_webProjectileMarker.m_isProjectileMarker = true;
			return Values(spider).gameObject;
		}

		// Jumps over what blocks the ground.
		static GameObject Grasshopper()
		{
			return Values(Creep<Grasshopper>("Grasshopper", 0.25f, 4, EnemySpeedTiers.tier3Medium, PathingType.grasshopper, "jumpStart", "jumpExecute", "jumpEnd")).gameObject;
		}

		// Moves burrowed (out of reach), comes up for a while, dives again; gets away with its spice at the path's end.
		static GameObject Worm()
		{
			Worm worm = Creep<Worm>("Worm", 0.25f, 4, EnemySpeedTiers.tier3Medium, PathingType.ground, "up", "move");
			worm.m_facingHandledInAnimation = false;
			// rated as strong as the spider, so that endless mode's one-worm swarm makes a wave of its own
			worm.m_STRFactor = (FixedPoint)1.5f;
			worm.m_moveBurrowedTime = (FixedPoint)1f;
			worm.m_emergeTime = (FixedPoint)0.5f;
			worm.m_burrowDownTime = (FixedPoint)0.5f;
			worm.m_wiggleTime = (FixedPoint)0.5f;
			worm.m_burrowBuff = NewBuff<Buff>("Burrowed", 0f, false, true);
			worm.m_enterPoint = Child(worm, "EnterPoint", -0.5f, 0f);
			worm.m_exitPoint = Child(worm, "ExitPoint", 0.5f, 0f);
			worm.m_spiceTransforms.Add(Child(worm, "SpiceAttachPoint2", 0f, 0.5f));
			worm.m_animator.runtimeAnimatorController.Clip("rise", 0.5f).Clip("dive", 0.5f).Transition("", "rise", "up").Transition("rise", "dive", null).Transition("", "burrowed", "move");
			worm.m_animator.runtimeAnimatorController.defaultState = "burrowed";
			return Values(worm).gameObject;
		}

		// Loses speed with each bite taken out of it; carries its slice hidden and drops it when it goes.
		static GameObject CrabApple()
		{
			CrabApple crab = Creep<CrabApple>("CrabApple", 0.25f, 6, EnemySpeedTiers.tier4Fast, PathingType.ground);
			crab.m_initialSpeedTier = EnemySpeedTiers.tier4Fast;
			crab.m_cakeSpeedTier = EnemySpeedTiers.tier2Slow;
			crab.m_transformHPThresholds = new List<int> { 4, 2 };
			crab.m_transformSpeedTiers = new List<EnemySpeedTiers> { EnemySpeedTiers.tier3Medium, EnemySpeedTiers.tier1Slowest };
			crab.m_animator.runtimeAnimatorController.Bools("bites", "cakeSliceType");
			return Values(crab).gameObject;
		}

		// Fast on its rocket until the rocket's HP is shot off, then slow (stunned a moment).
		static GameObject RocketSnail()
		{
			RocketSnail snail = Creep<RocketSnail>("RocketSnail", 0.25f, 6, EnemySpeedTiers.tier5Fastest, PathingType.ground, "loseRocket");
			snail.m_overlayHP = 2;
			snail.m_initialSpeedTier = EnemySpeedTiers.tier5Fastest;
			snail.m_transformSpeedTier = EnemySpeedTiers.tier1Slowest;
			snail.m_loseRocketStunBuff = NewBuff<EnemyBuff>("RocketLost", 0.5f, true);
			return Values(snail).gameObject;
		}

		// Killed the first time it spins a cocoon; the butterfly that comes out flies straight to the cake.
		static GameObject CaterpillarButterfly()
		{
			CaterpillarButterfly c = Creep<CaterpillarButterfly>("CaterpillarButterfly", 0.25f, 3, EnemySpeedTiers.tier2Slow, PathingType.ground, "cocoonStart", "cocoonEnd");
			c.m_caterpillarSpeedTier = EnemySpeedTiers.tier2Slow;
			c.m_butterflySpeedTier = EnemySpeedTiers.tier4Fast;
			c.m_cocoonTime = (FixedPoint)2f;
			c.m_cocoonTransformTime = (FixedPoint)0.5f;
			c.m_butterflyEmergeSoundDelay = (FixedPoint)1.75f;
			c.m_cocoonStartingHP = 1;
			c.m_cocoonMaxHP = 3;
			c.m_cocoonBuff = NewBuff<EnemyBuff>("Cocoon", 2f, true);
			c.m_cocoonBuff.m_damagePerSecond = -1;
			c.m_lineRenderer = Child(c, "FlightLine").gameObject.AddComponent<LineRenderer>();
			return Values(c).gameObject;
		}

		// Rolls up to the cake and breaks open there (or where it dies): the ants inside come out.
		static GameObject TrojanHorse()
		{
			TrojanHorse horse = Creep<TrojanHorse>("TrojanHorse", 0.4f, 8, EnemySpeedTiers.tier2Slow, PathingType.ground);
			horse.m_picksUpCake = false;
			horse.m_transformHP = 4;
			horse.m_transformBuff = Slow("TrojanDamaged", 0f, 1.5f);
			horse.m_swarmToSpawnOnDeath = Swarm("TrojanAnts", 0f, "Ant", "Ant", "Ant");
			horse.m_animator.runtimeAnimatorController.Bools("damaged", "reachedCake");
			return Values(horse).gameObject;
		}

		static GameObject CentipedeSegment()
		{
			CentipedeSegment segment = Creep<CentipedeSegment>("CentipedeSegment", 0.25f, 1, EnemySpeedTiers.tier2Slow, PathingType.ground);
			segment.m_ignoreInFreeDemo = true;
			segment.m_spiceTransforms.Clear();
			return Values(segment).gameObject;
		}

		// A boss: its body segments follow it out of the spawn point and die off as its HP falls; its death waits a stun.
		static GameObject Centipede()
		{
			Centipede head = Creep<Centipede>("Centipede", 0.3f, 50, EnemySpeedTiers.tier2Slow, PathingType.ground);
			head.m_ignoreInFreeDemo = true;
			head.m_customHPPerBar = 50;
			head.m_hpBarSegmentAmount = 10;
			head.m_hpBarTicksPerLargeSegment = 5;
			head.m_maxSegmentCount = 4;
			head.m_distancePerSegment = (FixedPoint)0.5f;
			head.m_segmentPrefab = Prefab<CentipedeSegment>("CentipedeSegment");
			head.m_buffsToShare = new List<Buff> { Slow("Syrup", 1f, 0.5f) };
			head.m_upgradedDoughballKnockbackDistance = (FixedPoint)1f;
			head.m_deathDelayLoops = 30;
			head.m_deathStunBuff = NewBuff<EnemyBuff>("BossDeath", 0f, true, true);
			return Values(head).gameObject;
		}

		// A boss that flies in and lays eggs on open ground, where new spawn points open; takes the whole cake and walks off with it.
		static GameObject QueenAnt()
		{
			QueenAnt queen = Creep<QueenAnt>("QueenAnt", 0.4f, 20, EnemySpeedTiers.antQueen, PathingType.flyer, "layEggs", "grabCake", "grabSlice");
			queen.m_ignoreInFreeDemo = true;
			queen.m_cakeAttachPoints.Add(Child(queen, "CakeAttachPoint2"));
			queen.m_cakeAttachPoints.Add(Child(queen, "CakeAttachPoint3"));
			queen.m_cakeAttachPoints.Add(Child(queen, "CakeAttachPoint4"));
			queen.m_customHPPerBar = 20;
			queen.m_hpBarSegmentAmount = 5;
			queen.m_hpBarTicksPerLargeSegment = 2;
			queen.m_spawnPointPrefab = PlayerLoop.BuildAsset(QueenSpawnPoint);
			queen.m_spawnDataFile = UnityEngine.Resources.Load<TextAsset>(GameConstants.C_SPAWN_DATA_DIR_RESOURCES + "QueenAntEggs");
			queen.m_eggDropBuff = Slow("LayingEggs", 0.5f, 0f);
			queen.m_eggDropSpawnDelay = (FixedPoint)0.25f;
			queen.m_grabCakeTimeTilPoof = (FixedPoint)0.25f;
			queen.m_cakePoofLoops = 5;
			queen.m_grabCakeTime = (FixedPoint)0.5f;
			queen.m_cakePoof = PlayerLoop.BuildAsset(() => Values(new GameObject("CakePoof").AddComponent<VisualFX>()));
			queen.m_deathDelayLoops = 30;
			queen.m_deathStunBuff = NewBuff<EnemyBuff>("BossDeath", 0f, true, true);
			return Values(queen).gameObject;
		}

		// The spawn point the queen's eggs open: its eggs hatch one by one as its creeps come out.
		static SpawnPoint QueenSpawnPoint()
		{
			SpawnPoint spawn = Wiring.Fill(Wiring.Create<SpawnPoint>("QueenSpawnPoint", null));
			spawn.m_pathLengthLabel.m_visible = false;
			foreach (PathingLine line in new[] { spawn.m_pathingLine, spawn.m_flyerPathingLine, spawn.m_grasshopperPathingLine })
			{
				line.m_grasshopperLinePrefab = PlayerLoop.BuildAsset(() => Line("GrasshopperLine"));
			}
			spawn.m_queenEggs.m_eggAnimators = new List<Animator>();
			for (int i = 0; i < 2; i++)
			{
				Animator egg = Child(spawn.m_queenEggs, "Egg" + i).gameObject.AddComponent<Animator>();
				egg.runtimeAnimatorController = Controller("egg").Triggers("eggHatch").Clip("hatched", 0.25f).Transition("", "hatched", "eggHatch");
				spawn.m_queenEggs.m_eggAnimators.Add(egg);
			}
			return spawn;
		}

		// A boss that drinks to heal, throws the map's rocks at towers and takes the whole cake at once.
		static GameObject BroAnt()
		{
			BroAnt bro = Creep<BroAnt>("BroAnt", 0.4f, 30, EnemySpeedTiers.tier2Slow, PathingType.ground, "throwRock");
			bro.m_ignoreInFreeDemo = true;
			bro.m_customHPPerBar = 30;
			bro.m_hpBarSegmentAmount = 5;
			bro.m_hpBarTicksPerLargeSegment = 2;
			bro.m_launchPointTransform = Child(bro, "LaunchPoint", 0f, 0.5f);
			bro.m_rockPickUpTime = (FixedPoint)0.25f;
			bro.m_rockThrowTime = (FixedPoint)0.25f;
			bro.m_throwableScanRadius = (FixedPoint)1f;
			bro.m_throwProjectile = Prefab<ProjectileUnit>("BroAntRock");
			bro.m_throwProjectileProps = Props(ProjectileType.homing, 8f, 0, NewBuff<Buff>("RockStun", 2f, true));
			bro.m_throwSelfStun = NewBuff<EnemyBuff>("Throwing", 0f, true);
			bro.m_drinkTimeInterval = (FixedPoint)3f;
			bro.m_drinkBuff = NewBuff<EnemyBuff>("Drink", 1f);
			bro.m_drinkBuff.m_damagePerSecond = -2;
			bro.m_drinkBuff.m_speedFactor = (FixedPoint)0f;
			bro.m_animator.runtimeAnimatorController.Bools("walk", "drink");
			return Values(bro).gameObject;
		}
	}
}
