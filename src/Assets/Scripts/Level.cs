using UnityEngine;
using System.Collections.Generic; //needed for List<> type to work

//levels may be half way between nodes but object positions must be:
//fixed point at x -4, y -5 or +4, + 5
//fixed point at x -5, y -4 or +5, + 4
//NOTE: spawn points, blocker objects, terrain objects...everything must be in 1/2 unit positions instead of 1 unit positions.
public class Level : MonoBehaviour
{


	//for test levels
	public bool m_testLevel;
	//for tutorial levels
	public bool m_tutorialLevel;
	//number of workers in play to restore the cake.
	public int m_workerCount = 6;

	public Tiled2Unity.TiledMap m_tiledMap;
	//If a Level needs custom behavior, attach a custom script to the Level prefab that implements ILevelScript and attach it here.
	//optionalLevelSpecificScript
	public Component m_optionalLevelSpecificScript;
	//how many days until you win.
	public int m_dayCount { get; private set; }
	//money per day
	public List<int> m_goldPerDay = new List<int>();
	//how long to pause during night transition; this is basically the "sitting duck" amount of time.
	//nightSpawnDelay
	public FixedPoint m_nightSpawnDelay = (FixedPoint)3f;
	//placeCakeHint
	public bool m_placeCakeHint = true;
	//cakeUnit
	public StructureUnit m_cakeUnit;
	//structures that are available to build, as defined by the level designer
	public List<StructureUnit> m_structuresAvailable = new List<StructureUnit>();
	//hard code the locking of the camera to only smoothly be able to go up and down, useful for platformer type levels
	//lockCameraToVerticalMovement
	public bool m_cameraLocked;
	//spawnPointPrefab
	public SpawnPoint m_spawnPointPrefab;
	//spawnPointUIPosition
	public Vector2 m_spawnPointUIPosition = new Vector2( 0f, 0.8f );
	//terrainObjectPrefabObjects
	public List<TerrainObject> m_terrainObjectPrefabs = new List<TerrainObject>();
	//mainCamera
	public MainCamera m_mainCamera;
	//borderDoodads
	public Transform m_borderDoodads;
	//blockerDoodads
	public Transform m_blockerDoodads;
	//optionalSandDoodads
	public Transform m_sandDoodads;
	//optionalSandZThickness
	public float m_sandDoodadZ = 96f;
	//dayTransitionSound
	public AudioData m_dayTransitionSound;
	//nightTransitionSound
	public AudioData m_nightTransitionSound;
	//dayAmbience
	public AudioData m_dayAmbience;
	//nightAmbience
	public AudioData m_nightAmbience;
	//spawnDataFile
	public TextAsset m_spawnDataFile;
	//endlessBlockMasterFile
	public TextAsset m_endlessBlockMasterFile;
	//endlessModeSpawnDataFile
	public TextAsset m_endlessModeSpawnDataFile;
	//endlessSeed
	public int m_endlessSeed;
	//unlockDataAsset
	public UnlockData m_unlock;
	//recruiter tower pages to unlock for this level
	public List<TowerAlmanacData> m_towerPagesUnlocked = new List<TowerAlmanacData>();

	//isWaitingForSpawnTimer.
	private bool m_waitingForSpawnTimer;
	private int m_activeSpawnPointCount;
	//whether or not the cake retrieval eggbrids are spawning
	private bool m_spawningCakeRetrievalEggbirds;
	//time to spawn next cake retrieval eggbrid
	private int m_nextEggSpawnLoop;
	//delay between spawning cake retrieval eggbrids | time between spawning new eggbirds
	static FixedPoint C_EGGBIRD_SPAWN_DELAY = (FixedPoint)0.25f;

	//where the UnitSystem will no longer keep track of the unit (like when they are dead)
	FVector2 m_offscreenPosition = new FVector2( (FixedPoint)(-100f), (FixedPoint)(-100f) );

	private static Level m_instance;

	private List<MeshRenderer> m_tiledMeshes = new List<MeshRenderer>();
	private List<SpriteRenderer> m_doodadSpriteRenders = new List<SpriteRenderer>();
	private List<Color> m_doodadInitialTintColors = new List<Color>();

	private List<SpawnPoint> m_spawnsToUnregister = new List<SpawnPoint>();

	public Bounds m_cameraBounds { get; private set; }
	public SpawnData m_spawnData { get; private set; }
	public EndlessSpawnData m_endlessSpawnData { get; private set; }
	public List<SpawnPoint> m_spawnPoints { get; private set; }

	//whether or not the cake has been retrieved
	public bool m_cakeRetrievalComplete { get; private set; }
	//cake hint stuff
	private const float C_CAKE_HINT_BUTTON_FLASH_TIMER = 7f;
	private const float C_CAKE_HINT_TUTORIAL_POPUP_TIMER = 14f;
	private const int C_CAKE_HINT_MAX_TIMES = 5;
	private bool m_cakeHintActive;
	private bool m_cakeHintButtonFlashTimerActive;
	private bool m_cakeHintTutorialPopupTimerActive;
	private float m_cakeHintButtonFlashTriggerTime;
	private float m_cakeHintTutorialPopupTriggerTime;
	//interface reference to the level-specific script attached to the level object
	public ILevelScript m_levelScript { get; private set; }


	
	private AudioInstance m_activeAmbientSound;

	public static Level Get()
	{
		// Null until some Level has run Awake.
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;

		// One entry of m_goldPerDay per day, so the list length sets how many days must be
		// survived.
		m_dayCount = m_goldPerDay.Count;
		m_cakeRetrievalComplete = true;
		
		//load the game system first if it isn't there yet, otherwise initialize the level right away
		if( GameSystem.Get() == null )
		{
			// InitializeLevel is not called on this path.
			GameSystem.LoadGameSystem( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name );
		}
		else
		{
			InitializeLevel();
		}

		
	}
	public void Start()
	{
		GameSystem gameSystem = GameSystem.Get();
		
		//Set doodad depth for placing objects over doodads on the border
		float blockerDoodadZOffset = UnitSystem.Get().m_blockerDoodadZOffset;
		foreach( Transform child in m_blockerDoodads.transform )
		{
			Vector3 tempPos = child.position;
			// Depth follows height, so lower doodads draw in front of higher ones.
			tempPos.z = tempPos.y + blockerDoodadZOffset;
			child.position = tempPos;
		}
		Vector3 tempDoodadPos = m_sandDoodads.localPosition;
		tempDoodadPos.z = m_sandDoodadZ;
		m_sandDoodads.localPosition = tempDoodadPos;
		
		// Only on levels not yet won.
		if( PlayerProgress.GetVictoryLevelForLevel( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name ) == 0 )
		{
			// The unlock panel shows only when arriving from a different level, and in event demo
			// mode only if the unlock allows it. While it shows, the hint timer is not started
			// here.
			if( m_unlock && gameSystem.m_activeLevelID != gameSystem.m_previousLevelID )
			{
				if( m_unlock.m_showInDemoMode || GameSystem.Get().m_runMode != RunMode.eventDemo )
				{
					UISystem.Get().m_newThingUnlockedPanel.ShowPanel( m_unlock );
				}
				else
				{
					StartPlaceCakeHintTimer();
				}
			}
			else
			{
				StartPlaceCakeHintTimer();
			}
			
		}
		List<GameObject> doodadChildren = Util.AllChildren( m_borderDoodads.gameObject );
		doodadChildren.AddRange( Util.AllChildren( m_blockerDoodads.gameObject ) );
		doodadChildren.AddRange( Util.AllChildren( m_sandDoodads.gameObject ) );
		// m_doodadSpriteRenders and m_doodadInitialTintColors are filled together so the same
		// index refers to one sprite. TransitionUpdate relies on this.
		for( int i = 0; i < doodadChildren.Count; i++ )
		{
			SpriteRenderer spriteRender = doodadChildren[i].GetComponent<SpriteRenderer>();
			if( spriteRender )
			{
				m_doodadSpriteRenders.Add( spriteRender );
				m_doodadInitialTintColors.Add( spriteRender.color );
			}
		}
	}
	public void FrameUpdate()
	{
		UISystem uiSystem = UISystem.Get();
		if( !GameSystem.Get().GetPaused() )
		{
			for( int i = 0; i < m_spawnPoints.Count; i++ )
			{
				m_spawnPoints[i].FrameUpdate();
			}
		}
		// Any placement mode other than idle cancels the whole hint. Because of the else-if chain,
		// at most one hint step fires per frame: the flash at 7s, then the popup at 14s.
		if( m_cakeHintActive )
		{
			if( Player.Get().m_placementMode !=  PlacementMode.idle )
			{
				m_cakeHintActive = false;
				m_cakeHintButtonFlashTimerActive = false;
				m_cakeHintTutorialPopupTimerActive = false;
				uiSystem.m_buildingPanel.m_cakeButton.StopFlashing();
				uiSystem.m_tutorialPanel.SetVisible( false );
			}
			else if( m_cakeHintButtonFlashTimerActive && Time.time >= m_cakeHintButtonFlashTriggerTime )
			{
				uiSystem.m_buildingPanel.m_cakeButton.StartFlashing();
				m_cakeHintButtonFlashTimerActive = false;
				// The count rises when the button flashes, which caps the hint at
				// C_CAKE_HINT_MAX_TIMES showings across play.
				PlayerProgress.IncrementPlaceCakeHintCount();
			}
			else if( m_cakeHintTutorialPopupTimerActive && Time.time >= m_cakeHintTutorialPopupTriggerTime )
			{
				uiSystem.m_tutorialPanel.SetTutorialText( "Tutorial/CakeHint", false );
				uiSystem.m_tutorialPanel.SetMaxWidth( 355f );
				uiSystem.m_tutorialPanel.SetAnchoredPosition( new Vector2( 515f, -355f ) );
				uiSystem.m_tutorialPanel.SetVisible( true );
				m_cakeHintTutorialPopupTimerActive = false;
			}
		}

		//call the level-specific script FrameUpdate if there is one
		if( m_levelScript != null )
		{
			m_levelScript.FrameUpdate();
		}
	}

	public void Think()
	{
		GameSystem gameSystem = GameSystem.Get();
		UnitSystem unitSystem = UnitSystem.Get();

		//do any level logic the level needs
		if( m_levelScript != null )
		{
			m_levelScript.Think();
		}

		if( m_waitingForSpawnTimer && gameSystem.m_gameLoop >= m_nightSpawnDelay.ToGameLoops() )
		{
			m_waitingForSpawnTimer = false;
			UISystem.Get().m_resourcesPanel.StopScared();

			//start endless mode scorekeeping
			if( gameSystem.m_endlessMode )
			{
				ScoreSystem.Get().StartTracking();
				UISystem.Get().m_scorePanel.SetVisible( true );
			}

			// Only the first m_activeSpawnPointCount entries start. That count was taken from
			// m_spawnPoints.Count when the night began.
			for( int i = 0; i < m_activeSpawnPointCount; i++ )
			{
				m_spawnPoints[i].StartSpawn();
			}

		}
		// The night ends only when every counted spawn point has called SpawningComplete and no
		// enemy remains.
		if( !gameSystem.m_isDay && !m_waitingForSpawnTimer )
		{
			//advance to next day if no spawning and monsters are gone
			//need second check with unitsystem since "dictator" monsters can spawn more that don't count in the active spawn points
			if( m_activeSpawnPointCount <= 0 && unitSystem.m_activeEnemyUnits.Count == 0 )
			{
				gameSystem.AdvanceToNextDayOrNight();
			}
			else
			{
				for( int i = 0; i < m_spawnPoints.Count; i++ )
				{
					m_spawnPoints[i].Think();
				}
			}
			// Removal is deferred to this point so m_spawnPoints is not changed while the Think
			// loop above walks it. It happens only at night, once the spawn timer has ended.
			for( int i = 0; i < m_spawnsToUnregister.Count; i++ )
			{
				m_spawnPoints.Remove( m_spawnsToUnregister[i] );
			}
			m_spawnsToUnregister.Clear();
		}

		if( m_spawningCakeRetrievalEggbirds )
		{
			// At most one egg bird per C_EGGBIRD_SPAWN_DELAY, and each one costs a worker. With no
			// workers left, this waits rather than stopping.
			if( gameSystem.m_gameLoop >= m_nextEggSpawnLoop && Player.Get().m_resources.workers > 0 )
			{
				//count number of unclaimed pieces of cake
				int unclaimedCakeChunks = 0;
				for( int i = 0; i < unitSystem.m_activeCakeChunks.Count; i++ )
				{
					if ( unitSystem.m_activeCakeChunks[i].m_isAlive && !unitSystem.m_activeCakeChunks[i].m_claimedByWorker )
					{
						unclaimedCakeChunks++;
					}
				}

				if( unclaimedCakeChunks > 0 )
				{
					//the spawn that has the most cake pieces on its path
					SpawnPoint spawn = SpawnPointWithMostUnclaimedCakeSlicesOnItsPath();

					if( spawn != null )
					{
						List<GridCoords> path = spawn.GetPath( PathingType.ground ).m_path;
						//iterate through the path in reverse order to find cake pieces furthest from the spawn
						for( int i = path.Count - 1; i >= 0; i-- )
						{
							List<CakeChunkUnit> cakeChunksAtPosition = unitSystem.UnclaimedCakeChunksInSameSquareAsPosition( path[i] );
							//found a spot where cake lies in a square the path passes through. spawn an egg there.
							if( cakeChunksAtPosition.Count > 0 )
							{
								// Egg birds start at the cake's position.
								CakeRetrievalWorkerUnit eggBird = unitSystem.SpawnUnit( unitSystem.UnitFromId( "CakeRetrievalWorker" ), unitSystem.m_cakeUnit.GetPosition(), true ) as CakeRetrievalWorkerUnit;
								eggBird.SetTargetCakeChunk( cakeChunksAtPosition[0] );
								Player.Get().ModifyWorkers( -1 );
								m_nextEggSpawnLoop = gameSystem.m_gameLoop + C_EGGBIRD_SPAWN_DELAY.ToGameLoops();
								// Only one egg bird is spawned per Think.
								break;
							}
						}
					}
					else
					{
						//no unclaimed piece lies on a spawn's path, where the egg birds walk: they are left
						m_spawningCakeRetrievalEggbirds = false;
					}
				}
				else
				{
					m_spawningCakeRetrievalEggbirds = false;
				}
			}
		}
		//update cake retrieval status once all workers are back
		else if( !m_cakeRetrievalComplete && gameSystem.m_isDay && Player.Get().m_resources.workers == m_workerCount )
		{
			CakeRetrievalComplete();
		}
	}

	public void InitializeLevel()
	{
		UISystem uiSystem = UISystem.Get();

		m_spawnPoints = new List<SpawnPoint>();

		//find the map bounds object to get the number of squares.
		GameObject mapBoundsObject = null;
		List<GameObject> allChildren = Util.AllChildren( gameObject );
		for( int i = 0; i < allChildren.Count; i++ )
		{
			if( allChildren[i].CompareTag( "MapBounds" ) )
			{
				mapBoundsObject = allChildren[i];
				break;
			}
		}
		if( !mapBoundsObject )
		{
			print("ERROR! Could not find map bounds object.");
			return;
		}

		Transform tr = mapBoundsObject.transform;
		// The map bounds object marks the size. A position of (9.5, 7.2) gives FloorToInt(10.5),
		// FloorToInt(8.2) = a 10x8 grid.
		GridCoords dimensions = new GridCoords( Mathf.FloorToInt( tr.position.x + 1f ), Mathf.FloorToInt( tr.position.y + 1f ) );
		// Only logged; the grid is still generated at this size.
		if( dimensions.x > 100 || dimensions.y > 100 )
		{
			print( "ERROR! Max map size is 100x100. Larger maps will cause FixedPoint precision errors!" );
		}
		Grid.Get().GenerateGrid( dimensions );
		
		// Gold for day one. m_goldPerDay must have at least one entry or this index throws.
		Player.Get().SetResources( new Resources( 0, m_goldPerDay[0] ) );
		
		//the camera bounds match the Tiled map
		if( m_tiledMap )
		{
			// The Tiled map grows right and down from its transform. A 20x10 map at (0, 0) gives
			// centre (10, -5) and extents (10, 5).
			Vector3 halfSizes = new Vector3();
			halfSizes.x = m_tiledMap.NumTilesWide / 2f;
			halfSizes.y = m_tiledMap.NumTilesHigh / 2f;

			Vector3 tileMapCenter = m_tiledMap.transform.position;
			tileMapCenter.x += halfSizes.x;
			tileMapCenter.y -= halfSizes.y;

			Bounds cameraBounds = new Bounds();
			cameraBounds.center = tileMapCenter;
			cameraBounds.extents = halfSizes;
			m_cameraBounds = cameraBounds;
		}
		else
		{
			// m_cameraBounds is left at its default value on this path.
			print("ERROR! Level does not have a Tiled map hooked up.");
		}

		uiSystem.m_buildingPanel.SetBooksVisible( false );
		uiSystem.m_readyDefendButton.ReadyButtonSetEnabled( false );
		uiSystem.m_buildingPanel.SetCakeButtonVisible( true );
		
		//parse the csv file containing the creep spawn points in each night
		m_spawnData = new SpawnData( m_spawnDataFile );
		//parse the levelBlocks file and endless mode spawning compatible csv file containing for spawn points in the procedurally generated area
		m_endlessSpawnData = new EndlessSpawnData( m_endlessModeSpawnDataFile, m_endlessBlockMasterFile );

		//create terrain objects that were placed in Tiled editor
		CreateObjectsFromTiledMap();

		//create terrain mesh from the Tiled editor world map
		InitializeTiledMeshes();

		m_mainCamera.Initialize();
		
		//spawn points
		InitializeSpawnPoints();

		//calculate the starting path lines
		RecalculatePaths();

		uiSystem.m_buildingPanel.SetAvailableStructures( m_structuresAvailable );
		uiSystem.m_buildingPanel.SetCakeUnit( m_cakeUnit );

		//remember to set the m_optionalLevelSpecificScript variable in the Level prefab!!
		if( m_optionalLevelSpecificScript is ILevelScript )
		{
			m_levelScript = (ILevelScript)m_optionalLevelSpecificScript;
		}

		//initialize the level-specific script if there is one
		if( m_levelScript != null )
		{
			m_levelScript.Initialize();
		}

		//resources panel needs to have its titles set once at level start to the proper local language
		uiSystem.m_resourcesPanel.InitializeResourcesUI();

		//unlock the tower pages of this level
		for( int i = 0; i < m_towerPagesUnlocked.Count; i++ )
		{
			PlayerProgress.UnlockTowerPage( m_towerPagesUnlocked[i].name );
		}

		// Reported last, after every other initialization step.
		GameSystem.Get().LevelAwakeComplete();
	}

	//for objects like trees that are placed in Tiled editor
	private void CreateObjectsFromTiledMap()
	{
		UnitSystem unitSystem = UnitSystem.Get();

		//TerrainObject parent
		GameObject terrainObjectParent = new GameObject();
		terrainObjectParent.transform.SetParent( transform );
		terrainObjectParent.transform.localPosition = new Vector3( 0, 0, 0 );
		terrainObjectParent.name = "TerrainObjects";

		GameObject spawnPointParent = new GameObject();
		spawnPointParent.transform.SetParent( transform );
		spawnPointParent.transform.localPosition = new Vector3( 0, 0, 0 );
		spawnPointParent.name = "SpawnPoints";

		List<GameObject> allChildren = Util.AllChildren( m_tiledMap.gameObject );
		//must create Terrain Objects first so we know where spawn points will appear as we iterate
		for( int i = 0; i < allChildren.Count; i++ )
		{
			switch( allChildren[i].tag )
			{
				case "TerrainObjects":
				TerrainObject terrainObjectToSpawn = null;
				for( int j = 0; j < m_terrainObjectPrefabs.Count; j++ )
				{
					if( m_terrainObjectPrefabs[j].name == allChildren[i].name )
					{
						terrainObjectToSpawn = m_terrainObjectPrefabs[j];
						break;
					}
				}

				if( !terrainObjectToSpawn )
				{
					print( "ERROR Could not create terrain object " + allChildren[i].name );
					continue;
				}

				Vector3 pos = allChildren[i].transform.position;
				// Shifted down by the footprint height, the same as preplaced structures below.
				pos.y -= terrainObjectToSpawn.m_footprint.y;
				GameObject spawnedObject = Instantiate( terrainObjectToSpawn.gameObject );
				spawnedObject.transform.position = pos;
				spawnedObject.transform.SetParent( terrainObjectParent.transform, true );
				spawnedObject.name = terrainObjectToSpawn.name;
				TerrainObject terrainObject = spawnedObject.GetComponent<TerrainObject>();
				terrainObject.Initialize();
				break;
			}
		}
		for( int i = 0; i < allChildren.Count; i++ )
		{
			switch( allChildren[i].tag )
			{
				case "Units":
				Unit unit = unitSystem.UnitFromId( allChildren[i].name );
				if( !unit )
				{
					print( "ERROR Could not create preplaced unit " + allChildren[i].name );
					continue;
				}
				
				//get the position from the GUI, then subtract the height of the unit's footprint.
				FVector2 spawnPos = (FVector2)allChildren[i].transform.position;
				StructureUnit structureUnit = unit.GetComponent<StructureUnit>();
				if( structureUnit )
				{
					spawnPos.y -= (FixedPoint)structureUnit.m_footprint.y;
                    //also adjust all tilemap unit spawns to actually register at in-node positions
                    spawnPos.x += (FixedPoint)(structureUnit.m_footprint.x / 2f);
                    spawnPos.y += (FixedPoint)(structureUnit.m_footprint.y / 2f);
					// A tower on a mount with no terrain object allowing construction gets a wall
					// spawned under it first.
					if( structureUnit.m_placementMode == PlacementMode.onTowerMount )
					{
						TerrainObject terrainObjectAtPosition = Grid.Get().GetGridTerrainObject( (GridCoords)spawnPos );
						if( !terrainObjectAtPosition || !terrainObjectAtPosition.m_towerConstructionAllowed )
						{
							Unit towerWall = unitSystem.SpawnUnit( unitSystem.m_wallUnit.m_id, spawnPos, false );
							AnimationSystem.SetState( towerWall.m_animator, AnimStates.idle );
						}
					}
				}
				Unit spawnedUnit = unitSystem.SpawnUnit( allChildren[i].name, spawnPos, false );
				if( spawnedUnit.m_id == unitSystem.m_wallUnit.m_id )
				{
					AnimationSystem.SetState( spawnedUnit.m_animator, AnimStates.idle );
				}
				break;

				case "SpawnPoints":
				//offset spawn points by half unit so it is in the middle of the tile
				Vector3 spawnTransformSpawnPos = allChildren[i].transform.position;
				spawnTransformSpawnPos.x += 0.5f;
				spawnTransformSpawnPos.y += 0.5f;
				GameObject spawnGo = Instantiate( m_spawnPointPrefab.gameObject );
				spawnGo.transform.position = spawnTransformSpawnPos;
				spawnGo.transform.SetParent( spawnPointParent.transform, true );
				
				SpawnPoint spawnPoint = spawnGo.GetComponent<SpawnPoint>();
				// The object name must be the integer index that InitializeSpawnPoints uses to
				// place this spawn point in m_spawnPoints.
				spawnPoint.m_index = Util.IntParseFast( allChildren[i].name );
				spawnPoint.PopulateSpawnData( m_spawnData );
				spawnPoint.PopulateEndlessSpawnData( m_endlessSpawnData );
				break;
			}
		}
	}

	private void InitializeTiledMeshes()
	{
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>( false );
		for( int i = 0; i < meshRenderers.Length; i++ )
		{
			m_tiledMeshes.Add( meshRenderers[i] );
		}
	}

	//for the level editor so spawn points in the Tiled editor map are properly represented when loading.
	private void InitializeSpawnPoints()
	{
		// get spawn points placed on the actual level and store them for later use
		SpawnPoint[] spawnPointArray = GetComponentsInChildren<SpawnPoint>( false );
		// Indices read from object names must be exactly 0..n-1 with no duplicates. A larger index
		// is out of range, and a duplicate leaves a null slot.
		for( int i = 0; i < spawnPointArray.Length; i++ )
		{
			//initialize spawn points with null so we can directly index them
			m_spawnPoints.Add( null );
		}
		for( int i = 0; i < spawnPointArray.Length; i++ )
		{
			//directly index the spawn points from their m_index value
			m_spawnPoints[spawnPointArray[i].m_index] = spawnPointArray[i];
			spawnPointArray[i].Initialize();
		}
	}

	public void InitializeDynamicSpawnPoint( SpawnPoint spawn, SpawnPoint parentSpawn )
	{
		// Grows the list with null slots up to this index. Other loops here dereference every
		// entry, so any gap must be filled by another spawn point before they run.
		for( int i = m_spawnPoints.Count; i <= spawn.m_index; i++ )
		{
			m_spawnPoints.Add( null );
		}

		// Counts toward the current night, so the night cannot end until this spawn point also
		// reports SpawningComplete.
		m_activeSpawnPointCount++;
		m_spawnPoints[spawn.m_index] = spawn;
		spawn.InitializeDynamic( parentSpawn );
	}

	//kill any stray effects and looping audio when loading/reloading a level
	public void Cleanup()
	{
		UISystem uiSystem = UISystem.Get();
		uiSystem.m_buildingPanel.m_cakeButton.StopFlashing();
		uiSystem.m_tutorialPanel.SetVisible( false );

		AudioEngine.KillInstance( m_activeAmbientSound );

		if( m_levelScript != null )
		{
			m_levelScript.Cleanup();
		}
	}
	//allow level scripts to send arbitrary messages.
	public void LevelScriptSpecialMessage( string msg )
	{
		LevelScriptSpecialMessage( msg, null );
	}
	//arbitrary data can be passed along with the message.
	public void LevelScriptSpecialMessage( string msg, System.Object obj )
	{
		if( m_levelScript != null )
		{
			m_levelScript.SpecialMessage( msg, obj );
		}
	}

	//method for smooth transition coloring.
	public void TransitionUpdate(float timeRemaining)
	{
		Color newTint;
		// 0 when the transition starts and 1 when timeRemaining reaches 0. Half the time remaining
		// gives 0.5.
		float progress = (GameConstants.C_TRANSITION_TIME - timeRemaining) / GameConstants.C_TRANSITION_TIME;

		// m_isDay already holds the phase being entered, so the lerp runs toward it.
		if( GameSystem.Get().m_isDay )
		{
			newTint = Color.Lerp( GameConstants.C_NIGHT_TINT_BACKGROUND, GameConstants.C_DAY_TINT, progress );
		}
		else
		{
			newTint = Color.Lerp( GameConstants.C_DAY_TINT, GameConstants.C_NIGHT_TINT_BACKGROUND, progress );
		}

		//adjust tiled level
		for( int i = 0; i < m_tiledMeshes.Count; i++ )
		{
			m_tiledMeshes[i].material.color = newTint;
		}

		for( int i = 0; i < m_doodadSpriteRenders.Count; i++ )
		{
			// Applies the tint as an offset from white. With a white tint, each doodad keeps its
			// own colour.
			m_doodadSpriteRenders[i].color = m_doodadInitialTintColors[i] + newTint - Color.white;
		}

		//adjust spawn points
		for( int i = 0; i < m_spawnPoints.Count; i++ )
		{
			m_spawnPoints[i].m_spriteRenderer.color = newTint;
		}
	}

	public void TransitionToDay()
	{
		AudioEngine.KillInstance( m_activeAmbientSound );
		m_activeAmbientSound = AudioEngine.Play( m_dayAmbience );

		if( m_levelScript != null )
		{
			m_levelScript.TransitionToDay();
		}

		if( UnitSystem.Get().m_activeCakeChunks.Count > 0 )
		{
			StartCakeRetrieval();
		}
		else
		{
			CakeRetrievalComplete();
		}
	}

	public void TransitionToNight()
	{
		AudioEngine.KillInstance( m_activeAmbientSound );
		m_activeAmbientSound = AudioEngine.Play( m_nightAmbience );
		UISystem.Get().m_resourcesPanel.StartScared();
		StartSpawningTimer();
	}

	private void StartSpawningTimer()
	{
		// A snapshot of the current count. Dynamic spawn points added during the night raise it
		// themselves.
		m_activeSpawnPointCount = m_spawnPoints.Count;
		m_waitingForSpawnTimer = true;
	}

	public void SpawningComplete()
	{
		// Called once by each spawn point when it finishes spawning for the night.
		m_activeSpawnPointCount--;
	}

	public void UpdateWavePreviews()
	{
		UISystem uiSystem = UISystem.Get();
		// Day 0 has no night to preview.
		int nightIndex = GameSystem.Get().m_currentDay - 1;
		if( nightIndex < 0 )
		{
			return;
		}

		uiSystem.m_spawnPreviewPanel.ClearWaveData();
		for( int i = 0; i < m_spawnPoints.Count; i++ )
		{
			SpawnPoint spawnPoint = m_spawnPoints[i];
			// Spawn points with no data for this night add no wave preview.
			if( nightIndex < spawnPoint.m_spawnNights.Count )
			{
				uiSystem.m_spawnPreviewPanel.AddWaveData( spawnPoint.m_spawnNights[nightIndex] );
			}
			spawnPoint.m_flyerPathingLine.SetVisible( spawnPoint.HasPathingType( PathingType.flyer ) );
			spawnPoint.m_grasshopperPathingLine.SetVisible( spawnPoint.HasPathingType( PathingType.grasshopper ) );
		}
	}

	public void UpdatePathVisualsWithNewPath( GridCoords destOriginPoint, GridCoords destFootprint, bool placingCake )
	{
		for( int i = 0; i < m_spawnPoints.Count; i++ )
		{
			SpawnPoint spawnPoint = m_spawnPoints[i];
			Pathing groundPath = new Pathing( spawnPoint.m_gridPosition, destOriginPoint, destFootprint, PathingType.ground );
			spawnPoint.UpdatePathVisual( groundPath, PathingType.ground );
			LevelScriptSpecialMessage( "Level06StartFlashingRocks", groundPath );

			//flyers only go to the cake, so their path only changes when the cake moves
			if( placingCake && spawnPoint.HasPathingType( PathingType.flyer ) )
			{
				spawnPoint.UpdatePathVisual( new Pathing( spawnPoint.m_gridPosition, destOriginPoint, destFootprint, PathingType.flyer ), PathingType.flyer );
				spawnPoint.m_flyerPathingLine.SetVisible( true );
			}
			if( spawnPoint.HasPathingType( PathingType.grasshopper ) )
			{
				spawnPoint.UpdatePathVisual( new Pathing( spawnPoint.m_gridPosition, destOriginPoint, destFootprint, PathingType.grasshopper ), PathingType.grasshopper );
				spawnPoint.m_grasshopperPathingLine.SetVisible( true );
			}
		}
	}

	public void ResetPathVisuals()
	{
		for( int i = 0; i < m_spawnPoints.Count; i++ )
		{
			m_spawnPoints[i].ResetPathVisual( PathingType.ground );
			m_spawnPoints[i].ResetPathVisual( PathingType.flyer );
			m_spawnPoints[i].ResetPathVisual( PathingType.grasshopper );
		}
		StopSpawnPointPathErrorFlashing();
		LevelScriptSpecialMessage( "Level06StopFlashingRocks" );
	}

	public void StartSpawnPointPathErrorFlashing()
	{
		for( int i = 0; i < m_spawnPoints.Count; i++ )
		{
			m_spawnPoints[i].m_pathingLine.StartErrorFlashing();
		}
	}

	public void StopSpawnPointPathErrorFlashing()
	{
		for( int i = 0; i < m_spawnPoints.Count; i++ )
		{
			m_spawnPoints[i].m_pathingLine.StopErrorFlashing();
		}
	}

	public void RecalculatePaths()
	{
		for( int i = 0; i < m_spawnPoints.Count; i++ )
		{
			m_spawnPoints[i].RecalculatePath();
		}
		UnitSystem.Get().UpdateTowerRangesAndCoverage();
	}

	//every spawn point must be able to reach the cake on the ground
	public bool ValidatePlacementForCakePosition( GridCoords cakePosition, GridCoords cakeFootprint )
	{
		for( int i = 0; i < m_spawnPoints.Count; i++ )
		{
			// Stops at the first spawn point with no ground path. With no spawn points, placement
			// is always valid.
			Pathing path = new Pathing( m_spawnPoints[i].m_gridPosition, cakePosition, cakeFootprint, PathingType.ground );
			if( !path.m_pathFound )
			{
				return false;
			}
		}
		return true;
	}

	public bool ArePathsValid()
	{
		StructureUnit cake = UnitSystem.Get().m_cakeUnit;
		// Before the cake is placed, paths count as valid.
		if( !cake )
		{
			return true;
		}
		return ValidatePlacementForCakePosition( cake.m_gridPosition, cake.m_footprint );
	}

	public void UpdateSpawnPointData( int index, List<SpawnNight> spawnNights )
	{
		// A new list is built so later changes to the caller's list do not reach the spawn point.
		List<SpawnNight> spawnNightsCopy = new List<SpawnNight>();
		for( int i = 0; i < spawnNights.Count; i++ )
		{
			spawnNightsCopy.Add( spawnNights[i].Copy() );
		}
		m_spawnPoints[index].m_spawnNights = spawnNightsCopy;
		UpdateWavePreviews();
	}

	//spawn points are removed at the end of the next Think
	public void UnregisterSpawnPoint( SpawnPoint spawn )
	{
		m_spawnsToUnregister.Add( spawn );
	}

	private void StartCakeRetrieval()
	{
		UnitSystem unitSystem = UnitSystem.Get();
		// Slices inside the cake footprint are absorbed first. Egg birds are needed only if more
		// chunks remain than were absorbed.
		int absorbedSlices = unitSystem.m_cakeUnit.m_cakeComponent.AbsorbCakeSlicesWithinFootprint();
		if( unitSystem.m_activeCakeChunks.Count > absorbedSlices )
		{
			m_spawningCakeRetrievalEggbirds = true;
			m_cakeRetrievalComplete = false;
			// An absolute loop number: the first egg bird can spawn once m_gameLoop reaches 5.
			m_nextEggSpawnLoop = 5;
			UISystem.Get().m_readyDefendButton.ReadyButtonSetEnabled( false );
		}
		else
		{
			CakeRetrievalComplete();
		}
	}

	private SpawnPoint SpawnPointWithMostUnclaimedCakeSlicesOnItsPath()
	{
		// Needs at least one spawn point. Ties go to the lowest index, and null is returned when
		// even the best path has no unclaimed slices.
		SpawnPoint bestSpawn = m_spawnPoints[0];
		int mostSlices = m_spawnPoints[0].UnclaimedCakeSlicesOnPath();
		for( int i = 1; i < m_spawnPoints.Count; i++ )
		{
			int slices = m_spawnPoints[i].UnclaimedCakeSlicesOnPath();
			if( slices > mostSlices )
			{
				bestSpawn = m_spawnPoints[i];
				mostSlices = slices;
			}
		}
		if( mostSlices > 0 )
		{
			return bestSpawn;
		}
		return null;
	}

	private void CakeRetrievalComplete()
	{
		GameSystem gameSystem = GameSystem.Get();
		UISystem uiSystem = UISystem.Get();
		m_cakeRetrievalComplete = true;
		// Passing the last day wins the level. Otherwise building resumes.
		if( gameSystem.m_currentDay > m_dayCount )
		{
			gameSystem.LevelOver( true );
		}
		else
		{
			uiSystem.m_buildingPanel.SetBuildingButtonsVisible( true );
			//tutorials enable the ready button themselves
			if( !m_tutorialLevel )
			{
				uiSystem.m_readyDefendButton.ReadyButtonSetEnabled( true );
			}
		}
	}

	public FVector2 GetOffscreenPosition()
	{
		return m_offscreenPosition;
	}

	public void StartPlaceCakeHintTimer()
	{
		// Not shown in replay mode, or once the hint has already been shown the maximum number of
		// times.
		if( m_placeCakeHint && PlayerProgress.PlaceCakeHintCount() < C_CAKE_HINT_MAX_TIMES && !GameSystem.Get().m_replayMode )
		{
			m_cakeHintActive = true;
			m_cakeHintButtonFlashTimerActive = true;
			m_cakeHintTutorialPopupTimerActive = true;
			m_cakeHintButtonFlashTriggerTime = Time.time + C_CAKE_HINT_BUTTON_FLASH_TIMER;
			m_cakeHintTutorialPopupTriggerTime = Time.time + C_CAKE_HINT_TUTORIAL_POPUP_TIMER;
		}
	}

	private static SpawnData LoadSpawnDataForLevel( string levelID )
	{
		TextAsset spawnFile = UnityEngine.Resources.Load( GameConstants.C_SPAWN_DATA_DIR_RESOURCES + levelID ) as TextAsset;
		return new SpawnData( spawnFile );
	}

	//creep ids spawned in a level, in almanac page order followed by any that have no page
	public static List<string> CreepTypesForLevel( string levelID )
	{
		List<string> creepTypes = new List<string>();
		SpawnData spawnData = LoadSpawnDataForLevel( levelID );
		for( int i = 0; i < spawnData.spawnPoints.Count; i++ )
		{
			SpawnPointData spawnPointData = spawnData.spawnPoints[i];
			for( int night = 0; night < spawnPointData.spawnNights.Count; night++ )
			{
				for( int wave = 0; wave < spawnPointData.spawnNights[night].m_waves.Count; wave++ )
				{
					SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId( spawnPointData.spawnNights[night].m_waves[wave].m_swarmPattern );
					for( int c = 0; c < swarmPattern.m_creeps.Count; c++ )
					{
						if( !creepTypes.Contains( swarmPattern.m_creeps[c].m_id ) )
						{
							creepTypes.Add( swarmPattern.m_creeps[c].m_id );
						}
					}
				}
			}
		}

		List<string> sortedCreepTypes = new List<string>();
		List<CreepAlmanacData> creepPageOrder = UISystem.Get().m_almanacPanel.m_creepPageOrder;
		for( int i = 0; i < creepPageOrder.Count; i++ )
		{
			if( creepTypes.Contains( creepPageOrder[i].m_creep.m_id ) )
			{
				sortedCreepTypes.Add( creepPageOrder[i].m_creep.m_id );
			}
		}
		// Creeps with no almanac page are added after the ordered ones, keeping their first-seen
		// order.
		for( int i = 0; i < creepTypes.Count; i++ )
		{
			if( !sortedCreepTypes.Contains( creepTypes[i] ) )
			{
				sortedCreepTypes.Add( creepTypes[i] );
			}
		}
		return sortedCreepTypes;
	}

	public static int TotalSpiceInLevel( string levelID )
	{
		int totalSpice = 0;
		SpawnData spawnData = LoadSpawnDataForLevel( levelID );
		for( int i = 0; i < spawnData.spawnPoints.Count; i++ )
		{
			SpawnPointData spawnPointData = spawnData.spawnPoints[i];
			for( int night = 0; night < spawnPointData.spawnNights.Count; night++ )
			{
				for( int wave = 0; wave < spawnPointData.spawnNights[night].m_waves.Count; wave++ )
				{
					SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId( spawnPointData.spawnNights[night].m_waves[wave].m_swarmPattern );
					for( int c = 0; c < swarmPattern.m_creeps.Count; c++ )
					{
						// Spice counts each spice transform once per creep in the wave. For
						// example, 2 transforms in a wave of count 3 add 6.
						totalSpice += swarmPattern.m_creeps[c].m_spiceTransforms.Count * spawnPointData.spawnNights[night].m_waves[wave].m_count;
					}
				}
			}
		}
		return totalSpice;
	}

	public static int NumberOfDaysForLevel( string levelID )
	{
		int dayCount = 0;
		SpawnData spawnData = LoadSpawnDataForLevel( levelID );
		for( int i = 0; i < spawnData.spawnPoints.Count; i++ )
		{
			// The level length is the longest night list among its spawn points.
			dayCount = Mathf.Max( dayCount, spawnData.spawnPoints[i].spawnNights.Count );
		}
		return dayCount;
	}
}
