/*
 * Implements a grid-placed building that adds structure behaviour on top of Unit: placement on the
 * grid and on tower mounts, a small state machine, day and night hooks, click handling, an
 * overhead UI created on demand, per-structure statistics, and ability stats summed from attached
 * buffs. Awake fills in defaults and checks the footprint. Initialize, called once the world
 * exists, places the unit and enters the active state. Ticks and events are passed on to the
 * optional Tower, Cake and ability components when they are present. Upgrades move m_upgradeLevel
 * through three parallel lists of art objects, animators and launch points, and record each
 * applied UpgradeData in m_upgrades.
 */
using System.Collections.Generic;
using UnityEngine;

public class StructureUnit : Unit
{
    public bool m_blocksPathing = true;

    public GameObject m_structureUIPrefab;

    /// <summary>
    /// Width and height in grid cells. Awake throws if either is below 1, so every structure covers
    /// at least one cell.
    /// </summary>
    public GridCoords m_footprint = new GridCoords(1, 1);

    public bool m_abilityEnabled = true;

    public string m_hotkey;

    public bool m_towerMount;

    public Transform m_towerAttachPoint;

    public Resources m_buildCost;

    public StructureStates m_state = StructureStates.active;

    public Transform m_workerAttachPoint;

    public Transform m_artTransform;

    public Vector2 m_radialMenuOffset;

    public AbilCommand m_abil;

    public Command m_interactCommand;

    public AudioData m_placementSound;

    public AudioData m_placementUndoSound;

    public List<GameObject> m_upgradeStateObjects;

    public List<Animator> m_upgradeStateAnimators;

    public List<Transform> m_upgradeStateLaunchPoints;

    /// <summary>
    /// Ordered upgrade path. NextUpgrade returns the first entry not yet in m_upgrades.
    /// </summary>
    public List<UpgradeData> m_possibleUpgrades = new List<UpgradeData>();

    public TowerAlmanacData m_almanacPage;

    public Tower m_towerComponent;

    public Cake m_cakeComponent;

    public Harvestable m_harvestableComponent;

    /// <summary>
    /// Origin cell of the footprint, which is its minimum corner. The footprint spans from here to
    /// m_gridPosition + m_footprint - (1,1).
    /// </summary>
    public GridCoords m_gridPosition;

    /// <summary>
    /// OnClick passes this structure's clicks on to the unit stored here. Breakable may set it to
    /// this structure itself, and OnClick does not treat that as a redirect.
    /// </summary>
    public StructureUnit m_unitMountedOnThisStructure;

    public StructureUnit m_structureThisUnitIsAttachedTo;

    public List<StructureUnit> m_rollingPinsAttachedToThisStructure = new List<StructureUnit>();

    public List<StructureBuff> m_structureBuffs = new List<StructureBuff>();

    private StructureUI m_structureUI;

    /// <summary>
    /// Index into m_upgradeStateObjects, m_upgradeStateAnimators and m_upgradeStateLaunchPoints.
    /// Index 0 is the unupgraded art, so each list needs one more entry than the number of upgrades
    /// that can be applied.
    /// </summary>
    private int m_upgradeLevel;

    public WorkerUnit m_workerAssigned { get; private set; }

    /// <summary>
    /// Starts at the build cost's gold in Awake. Each applied upgrade adds its gold cost, and
    /// RemoveCurrentUpgrade subtracts it again.
    /// </summary>
    public int m_totalGoldInvestment { get; private set; }

    // ability calcs

    public bool m_castingAbility { get; private set; }

    // debug data

    public int m_damageDealt { get; private set; }

    public int m_abilDamageDealt { get; private set; }

    public int m_damageDealtThisNight { get; private set; }

    public int m_nightsActive { get; private set; }

    public int m_totalTargetsHit { get; private set; }

    public int m_abilTargetsHit { get; private set; }

    public int m_timesFired { get; private set; }

    public FixedPoint m_coverage { get; private set; }

    // upgrades

    public UpgradeData m_currentUpgrade { get; private set; }

    public List<UpgradeData> m_upgrades { get; private set; }

    /// <summary>
    /// Resets the worker, upgrade history and statistics. It throws for a footprint smaller than
    /// 1x1 before base.Awake is reached.
    /// </summary>
    protected override void Awake()
    {
        m_workerAssigned = null;

        m_totalGoldInvestment = m_buildCost.gold;

        m_castingAbility = false;

        m_currentUpgrade = null;

        m_upgrades = new List<UpgradeData>();

        ResetDebugData();

        if (m_footprint.x < 1 || m_footprint.y < 1)
        {
            throw new System.InvalidOperationException("Structures must have at least 1x1 footprint");
        }

        base.Awake();
    }

    /*
     * Once world is initialized (GameSystem), these should be called
     */

    public override void Initialize(bool recalculatePaths = true)
    {
        base.Initialize(recalculatePaths);

        Grid grid = Grid.Get();
        UnitSystem unitSystem = UnitSystem.Get();

        if (m_cakeComponent)
        {
            unitSystem.CakeSpawned(this);
        }

        // The origin cell is derived from the world position and the footprint size, so multi-cell
        // structures are registered by their minimum corner.
        m_gridPosition = Grid.Get().CalculateOriginGridCoords(GetPosition(), m_footprint);
        // tower mount
        if (m_placementMode == PlacementMode.onTowerMount)
        {
            // This lookup runs before the unit is added to the grid below, so the topmost occupant
            // at the origin is the structure being mounted on, not this one.
            StructureUnit mountedStructure = grid.GetTopmostOccupyingUnit(m_gridPosition);
            if (mountedStructure)
            {
                mountedStructure.m_unitMountedOnThisStructure = this;
                m_structureThisUnitIsAttachedTo = mountedStructure;
                if (mountedStructure.m_towerAttachPoint)
                {
                    // offset based on where the attach point is on the mounted structure
                    SetAttachOffset(mountedStructure.m_towerAttachPoint.localPosition);
                }
            }
            else
            {
                // With no structure underneath, the terrain object at the origin can supply the
                // attach point instead.
                TerrainObject terrain = grid.GetGridTerrainObject(m_gridPosition);
                if (terrain && terrain.m_towerAttachPoint)
                {
                    // offset based on where the attach point is on the terrain
                    SetAttachOffset(terrain.m_towerAttachPoint.localPosition);
                }
            }
        }

        // Paths are recalculated only when the caller asks for it and the structure either blocks
        // pathing or is the cake. Other structures are still registered as occupants.
        grid.AddGridOccupyingUnit(this, recalculatePaths && (m_blocksPathing || m_cakeComponent));

        TransitionToState(StructureStates.active);
    }

    public override void Think()
    {
        // Buffs tick on every call, whatever the state. The base unit and the tower tick only
        // while active, while the ability ticks in every state.
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            m_structureBuffs[i].Think();
        }

        switch (m_state)
        {
            case StructureStates.active:
                {
                    base.Think();
                    if (m_towerComponent)
                    {
                        m_towerComponent.Think();
                    }
                }
                break;
        }

        if (m_abil)
        {
            m_abil.Think();
        }
    }

    public override void FrameUpdate()
    {
        base.FrameUpdate();

        if (m_structureUI)
        {
            m_structureUI.FrameUpdate();
        }

        if (m_towerComponent)
        {
            m_towerComponent.FrameUpdate();
        }
    }

    /// <summary>
    /// Returning early for the cake means the cake unit never goes through base death, even at zero
    /// HP.
    /// </summary>
    public override void Die()
    {
        if (m_cakeComponent)
        {
            return; // cake can't die!
        }

        base.Die();
    }

    public override void TakeDamage(int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false)
    {
        // With the debug setting on, the cake skips damage entirely, including the sprite refresh
        // below.
        if (m_cakeComponent && GameSystem.Get().m_debugSettings.m_cakeInvulnerable)
        {
            return; // cake can't take damage when invulnerable debug is on!
        }

        base.TakeDamage(amount, caster, dmgType, ignoreInvulnerable);

        // Only positive damage reports the attacker to GameSystem and lets the cake lower its
        // untouched-slice count. Any non-zero amount, including a negative one, refreshes the cake
        // sprite.
        if (m_cakeComponent && amount != 0)
        {
            if (amount > 0)
            {
                GameSystem.Get().CakeTouched(caster);
                m_cakeComponent.CakeTouched();
            }
            m_cakeComponent.UpdateSprite();
        }
    }

    /// <summary>
    /// Clicks on a dead unit are ignored. If another unit is mounted here, that unit handles the
    /// click and this structure's base handling is skipped. Every other path ends in base.OnClick.
    /// </summary>
    public override void OnClick()
    {
        if (!m_isAlive)
        {
            return;
        }

        GameSystem gameSystem = GameSystem.Get();

        if (m_unitMountedOnThisStructure != null && m_unitMountedOnThisStructure != this)
        {
            m_unitMountedOnThisStructure.OnClick();
            return;
        }

        // At night, with abilities enabled and usable, desktop starts targeting on the first
        // click. On mobile, line and point abilities select and start targeting on the first tap.
        // A radial-area ability selects on the first tap, and a second tap on the already selected
        // structure starts targeting and clears the selection.
        if (m_selectable && !gameSystem.m_isDay && gameSystem.m_abilitiesEnabled && m_abilityEnabled && m_abil && m_abil.IsEnabled())
        {
            if (GameSystem.GetPlatformType() == PlatformType.desktop)
            {
                m_abil.TargetingStart();
                UISystem.Get().AbilTargetingStarted();
            }
            else if (GameSystem.GetPlatformType() == PlatformType.mobile)
            {
                if (m_selected)
                {
                    if (m_abil.m_targetType == TargetTypes.radialArea)
                    {
                        m_abil.TargetingStart();
                        UISystem.Get().AbilTargetingStarted();
                    }

                    UnitSelection.Get().SelectUnit(null);
                }
                else
                {
                    UnitSelection.Get().SelectUnit(this);

                    if (m_abil.m_targetType == TargetTypes.line || m_abil.m_targetType == TargetTypes.point)
                    {
                        m_abil.TargetingStart();
                        UISystem.Get().AbilTargetingStarted();
                    }
                }
            }
        }
        else if (!m_selectable && GameSystem.GetPlatformType() == PlatformType.mobile)
        {
            // On mobile, tapping a structure that can't be selected clears the current selection.
            UnitSelection.Get().SelectUnit(null);
        }
        else if (!gameSystem.m_isDay && m_interactCommand && GameSystem.GetPlatformType() == PlatformType.mobile)
        {
            // At night on mobile, a structure whose ability branch did not apply but that has an
            // interact command only clears the selection.
            UnitSelection.Get().SelectUnit(null);
        }
        else if (gameSystem.m_isDay)
        {
            // By day, a click that reached this point selects the structure on any platform.
            UnitSelection.Get().SelectUnit(this);
        }

        base.OnClick();
    }

    /// <summary>
    /// Ensures the UI exists, then multiplies the UI's local scale by the structure's own scale.
    /// For a structure with x scale -1, the button's local x becomes -1. Because the button is a
    /// child, its world x scale is then +1, so it does not appear mirrored.
    /// </summary>
    public override void SetFacingFromAngle(FixedPoint angle)
    {
        base.SetFacingFromAngle(angle);

        if (!m_structureUI)
        {
            CreateStructureUI();
        }

        if (m_structureUI)
        {
            Vector3 btnScale = m_structureUI.m_rectTransform.localScale;
            btnScale.x *= transform.localScale.x;
            btnScale.y *= transform.localScale.y;
            m_structureUI.m_rectTransform.localScale = btnScale;
        }
    }

    /*
     * State transitions
     */

    public void TransitionToState(StructureStates newState)
    {
        // handle exit state logic
        switch (m_state)
        {
            case StructureStates.underConstruction:
                break;

            case StructureStates.underDeconstruction:
                break;

            // Leaving upgrading clears m_currentUpgrade, so any code that needs the current
            // upgrade must read it before moving to another state.
            case StructureStates.upgrading:
                m_currentUpgrade = null;
                break;
        }

        // handle enter state logic
        switch (newState)
        {
            case StructureStates.underConstruction:
                break;

            // Entering active, from Initialize or after an upgrade is undone, plays the build
            // animation.
            case StructureStates.active:
                AnimationSystem.TriggerAnim(m_animator, AnimTriggers.build);
                break;

            case StructureStates.underDeconstruction:
                break;

            case StructureStates.upgrading:
                break;
        }

        // actually transition
        m_state = newState;

        // handle any UI logic
        RadialMenu radialMenu = RadialMenu.Get();
        // The desktop radial menu is refreshed only after m_state changes, and only when it is
        // showing this structure, so its commands reflect the new state.
        if (radialMenu && radialMenu.m_structure == this && GameSystem.GetPlatformType() == PlatformType.desktop)
        {
            radialMenu.SetCommands();
        }
    }

    public void SetAssignedWorker(WorkerUnit worker)
    {
        m_workerAssigned = worker;
    }

    /// <summary>
    /// Half the average side length in cells. A 2x2 footprint gives (2+2)/4 = 1, a 1x1 gives 0.5,
    /// and a 3x1 gives 1.
    /// </summary>
    public FixedPoint InnerRadius()
    {
        return new FixedPoint(m_footprint.x + m_footprint.y) / (FixedPoint)4;
    }

    // used for towers mounted on things (husk rings)
    public void SetAttachOffset(Vector2 offset)
    {
        // Moves only the art transform. The unit's own position and grid cell stay unchanged.
        m_artTransform.localPosition = new Vector3(offset.x, offset.y, 0);
    }

    /// <summary>
    /// Bounds are inclusive. An origin of (3,4) with a (2,2) footprint covers x 3..4 and y 4..5, so
    /// (4,5) is on the footprint and (5,5) is not.
    /// </summary>
    public bool GridCoordIsOnFootprint(GridCoords coords)
    {
        GridCoords min = m_gridPosition;
        GridCoords max = m_gridPosition + m_footprint - new GridCoords(1, 1);
        if (coords.x >= min.x && coords.x <= max.x && coords.y >= min.y && coords.y <= max.y)
        {
            return true;
        }
        return false;
    }

    public void SetCastingAbility(bool castingAbility)
    {
        m_castingAbility = castingAbility;
    }

    public override void TransitionToDay()
    {
        base.TransitionToDay();
        m_workerAssigned = null;

        // remove all buffs that still have a duration left
        for (int i = m_structureBuffs.Count - 1; i >= 0; i--)
        {
            // Buffs whose m_duration is zero or less are kept. The loop walks backwards so that,
            // if Remove takes the buff out of m_structureBuffs, no entry is skipped.
            if (m_structureBuffs[i].m_duration > (FixedPoint)0)
            {
                m_structureBuffs[i].Remove();
            }
        }

        if (m_cakeComponent)
        {
            m_cakeComponent.TransitionToDay();
        }
        // The UI is refreshed after the worker is cleared and buffs are removed, so it shows the
        // daytime state.
        UpdateStructureUI();

        // On mobile, a structure still selected at dawn is force-deselected.
        if (GameSystem.GetPlatformType() == PlatformType.mobile && m_selected)
        {
            UnitSelection.Get().ForceDeselect();
        }

        if (m_abil)
        {
            m_abil.TransitionToDay();
        }
    }

    public override void TransitionToNight()
    {
        base.TransitionToNight();

        if (m_cakeComponent)
        {
            m_cakeComponent.TransitionToNight();
        }

        if (m_abil)
        {
            m_abil.TransitionToNight();
        }

        if (m_towerComponent)
        {
            m_towerComponent.TransitionToNight();
        }

        // Per-night damage starts at zero each night. m_nightsActive counts nights begun,
        // including the current one.
        m_damageDealtThisNight = 0;
        m_nightsActive++;
        UpdateStructureUI();
    }

    public override void SetSelected(bool selected)
    {
        base.SetSelected(selected);
        // The tower's range indicator follows the selection state.
        if (m_towerComponent)
        {
            m_towerComponent.ShowHideRangeIndicator(selected);
        }
    }

    /// <summary>
    /// Without a prefab this returns and m_structureUI stays null, which is why every caller checks
    /// again after calling it. Parenting with worldPositionStays false keeps the prefab's local
    /// layout relative to the structure.
    /// </summary>
    private void CreateStructureUI()
    {
        if (!m_structureUIPrefab)
        {
            return;
        }

        GameObject UIObject = Instantiate(m_structureUIPrefab);
        UIObject.transform.SetParent(transform, false);

        m_structureUI = UIObject.GetComponent<StructureUI>();
        m_structureUI.SetStructureUnit(this);
    }

    /// <summary>
    /// Like the ability-ready and flash helpers below, this creates the UI on first use and does
    /// nothing more when there is no prefab.
    /// </summary>
    public void UpdateStructureUI()
    {
        if (!m_structureUI)
        {
            CreateStructureUI();
        }

        if (m_structureUI)
        {
            m_structureUI.UpdateUI();
        }
    }

    public void UpdateStructureUIAbilityReadyState()
    {
        if (!m_structureUI)
        {
            CreateStructureUI();
        }

        if (m_structureUI)
        {
            m_structureUI.UpdateAbilityReadyState();

        }
    }

    public void FlashNoWorkerIcon()
    {
        if (!m_structureUI)
        {
            CreateStructureUI();
        }

        if (m_structureUI)
        {
            m_structureUI.FlashNoWorkerIcon();
        }
    }

    public void FlashCooldownIcon()
    {
        if (!m_structureUI)
        {
            CreateStructureUI();
        }

        if (m_structureUI)
        {
            m_structureUI.FlashCooldownIcon();
        }
    }

    public void FlashNoTargetIcon()
    {
        if (!m_structureUI)
        {
            CreateStructureUI();
        }

        if (m_structureUI)
        {
            m_structureUI.FlashNoTargetIcon();
        }
    }

    /// <summary>
    /// Each call counts as one target hit. For example, calls with 5 normal and 8 ability damage
    /// give m_damageDealt 13, m_abilDamageDealt 8, m_totalTargetsHit 2 and m_abilTargetsHit 1.
    /// </summary>
    public void AddDamageDealt(int amount, DamageType dmgType)
    {
        m_damageDealt += amount;
        m_damageDealtThisNight += amount;
        m_totalTargetsHit++;
        if (dmgType == DamageType.ability)
        {
            m_abilDamageDealt += amount;
            m_abilTargetsHit++;
        }
        UpdateStructureUI();
    }

    /// <summary>
    /// Only increments the counter. Unlike damage, it does not refresh the UI.
    /// </summary>
    public void LogStructureFired()
    {
        m_timesFired++;
    }

    public void UpdateCoverageValue(FixedPoint value)
    {
        m_coverage = value;
        UpdateStructureUI();
    }

    /// <summary>
    /// Called from Awake. It also zeroes the coverage value.
    /// </summary>
    public void ResetDebugData()
    {
        m_damageDealt = 0;
        m_abilDamageDealt = 0;
        m_damageDealtThisNight = 0;
        m_nightsActive = 0;
        m_totalTargetsHit = 0;
        m_abilTargetsHit = 0;
        m_timesFired = 0;
        m_coverage = (FixedPoint)0;
    }

    /// <summary>
    /// Linear search that returns the first buff with a matching id, or null when there is none.
    /// </summary>
    public StructureBuff GetStructureBuff(string id)
    {
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            if (m_structureBuffs[i].m_id == id)
            {
                return m_structureBuffs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Sums every buff's reduction and clamps the total to 0..1. Buffs of 0.3 and 0.9 give 1.2,
    /// which is clamped to 1. With no buffs the result is 0.
    /// </summary>
    public void UpdateAbilCDR()
    {
        if (!m_abil)
        {
            return;
        }
        FixedPoint cdr = (FixedPoint)0;
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            cdr += m_structureBuffs[i].m_abilityCooldownReduction;
        }
        m_abil.UpdateCDR(FixedPoint.Clamp(cdr, (FixedPoint)0, (FixedPoint)1));
    }

    /// <summary>
    /// The first buff in list order that has an override wins. When none has one, null is passed.
    /// </summary>
    public void UpdateAbilProjectile()
    {
        if (!m_abil)
        {
            return;
        }
        bool foundOverride = false;
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            if (m_structureBuffs[i].m_abilityProjectileOverride)
            {
                m_abil.UpdateProjectile(m_structureBuffs[i].m_abilityProjectileOverride);
                foundOverride = true;
                break;
            }
        }
        if (!foundOverride)
        {
            m_abil.UpdateProjectile(null);
        }
    }

    /// <summary>
    /// Like the splash, HP-percentage, missile-count and line-width updaters below, this sums each
    /// buff's bonus without clamping and passes the full total, which is 0 with no buffs.
    /// </summary>
    public void UpdateAbilProjectileDamage()
    {
        if (!m_abil)
        {
            return;
        }

        int dmg = 0;
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            dmg += m_structureBuffs[i].m_abilityDamageBonus;
        }
        m_abil.UpdateProjectileDamage(dmg);
    }

    public void UpdateAbilProjectileSplashRadius()
    {
        if (!m_abil)
        {
            return;
        }

        FixedPoint splashRadius = (FixedPoint)0;
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            splashRadius += m_structureBuffs[i].m_abilitySplashRadiusBonus;
        }
        m_abil.UpdateProjectileSplashRadius(splashRadius);
    }

    /// <summary>
    /// Same rule as projectiles: the first buff with a buff override wins, and null is passed
    /// otherwise.
    /// </summary>
    public void UpdateAbilBuff()
    {
        if (!m_abil)
        {
            return;
        }
        bool foundOverride = false;
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            if (m_structureBuffs[i].m_abilityBuffOverride)
            {
                m_abil.UpdateBuff(m_structureBuffs[i].m_abilityBuffOverride);
                foundOverride = true;
                break;
            }
        }
        if (!foundOverride)
        {
            m_abil.UpdateBuff(null);
        }
    }

    public void UpdateAbilPercentCurrentHPDamage()
    {
        if (!m_abil)
        {
            return;
        }

        int percent = 0;
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            percent += m_structureBuffs[i].m_abilityProjectilePercentCurrentHPDamage;
        }
        m_abil.UpdatePercentCurrentHPDamage(percent);
    }

    public void UpdateAbilPercentMaxHPDamage()
    {
        if (!m_abil)
        {
            return;
        }

        int percent = 0;
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            percent += m_structureBuffs[i].m_abilityProjectilePercentMaxHPDamage;
        }
        m_abil.UpdatePercentMaxHPDamage(percent);
    }

    /// <summary>
    /// Range receives no buff total here. The call is only forwarded to the ability.
    /// </summary>
    public void UpdateAbilRange()
    {
        if (!m_abil)
        {
            return;
        }

        m_abil.UpdateRange();
    }

    public void UpdateAbilMissileCount()
    {
        if (!m_abil)
        {
            return;
        }

        int missileCount = 0;
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            missileCount += m_structureBuffs[i].m_abilityMissileCountBonus;
        }
        m_abil.UpdateNumberOfMissiles(missileCount);
    }

    public void UpdateAbilLineTargetingWidth()
    {
        if (!m_abil)
        {
            return;
        }

        FixedPoint lineTargetingWidth = (FixedPoint)0;
        for (int i = 0; i < m_structureBuffs.Count; i++)
        {
            lineTargetingWidth += m_structureBuffs[i].m_abilityLineTargetingWidthBonus;
        }
        m_abil.UpdateLineTargetingWidth(lineTargetingWidth);
    }

    /// <summary>
    /// Records the upgrade and its gold, applies its buff to this structure, and advances the
    /// level. It then swaps the art from the previous level to the new one, switches the animator
    /// and the tower launch point, enters upgrading and spawns a worker. A first upgrade moves the
    /// level from 0 to 1, shows object 1 and hides object 0. A tower component and long enough
    /// lists are required.
    /// </summary>
    public void ApplyUpgrade(UpgradeData upgrade)
    {
        // Set before the transition. The transition clears it only when leaving upgrading, so it
        // stays set while the upgrade is in progress.
        m_currentUpgrade      = upgrade;
        m_upgrades.Add(upgrade);
        m_totalGoldInvestment += upgrade.m_cost.gold;

        Buff.CreateBuff(upgrade.m_buff, this, this);

        m_upgradeLevel++;
        m_upgradeStateObjects[m_upgradeLevel].SetActive(true);
        m_upgradeStateObjects[m_upgradeLevel - 1].SetActive(false);

        m_animator = m_upgradeStateAnimators[m_upgradeLevel];

        m_towerComponent.m_launchPointTransform = m_upgradeStateLaunchPoints[m_upgradeLevel];

        TransitionToState(StructureStates.upgrading);
        Player.Get().SpawnWorkerOnStructure(this, WorkerJob.upgrade);
    }

    /// <summary>
    /// Undoes the latest ApplyUpgrade and needs m_currentUpgrade to be set. The level steps back,
    /// for example 1 to 0, showing object 0 and hiding object 1. The move to active then clears
    /// m_currentUpgrade through the exit logic.
    /// </summary>
    public void RemoveCurrentUpgrade()
    {
        m_upgrades.Remove(m_currentUpgrade);
        m_totalGoldInvestment -= m_currentUpgrade.m_cost.gold;

        Buff.RemoveBuff(m_currentUpgrade.m_buff, this);

        m_upgradeLevel--;
        m_upgradeStateObjects[m_upgradeLevel].SetActive(true);
        m_upgradeStateObjects[m_upgradeLevel + 1].SetActive(false);

        m_animator = m_upgradeStateAnimators[m_upgradeLevel];

        m_towerComponent.m_launchPointTransform = m_upgradeStateLaunchPoints[m_upgradeLevel];

        TransitionToState(StructureStates.active);
    }

    /// <summary>
    /// Matches by m_id, so different UpgradeData objects that share an id count as the same
    /// upgrade.
    /// </summary>
    public bool HasUpgrade(UpgradeData upgrade)
    {
        for (int i = 0; i < m_upgrades.Count; i++)
        {
            if (m_upgrades[i].m_id == upgrade.m_id)
            {
                return true;
            }
        }

        return false;
    }

    // Return null if all upgrades already performed
    public UpgradeData NextUpgrade()
    {
        // Upgrades are checked in list order. With possible upgrades [A, B, C] and only A applied,
        // B is returned.
        for (int i = 0; i < m_possibleUpgrades.Count; i++)
        {
            if (!HasUpgrade(m_possibleUpgrades[i]))
            {
                return m_possibleUpgrades[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Restores one saved upgrade without changing state, spawning a worker or setting
    /// m_currentUpgrade. A null id returns at once, and an id with no match does nothing. The loop
    /// has no break, so if ids repeat the last match is used.
    /// </summary>
    public void ApplyUpgradeDuringLoadState(string upgradeID)
    {
        if(upgradeID == null)
        {
            return;
        }

        UpgradeData newUpgrade = null;
        for(int i = 0; i < m_possibleUpgrades.Count; i++)
        {
            if(m_possibleUpgrades[i].m_id == upgradeID)
            {
                newUpgrade = m_possibleUpgrades[i];
            }
        }

        if(newUpgrade != null)
        {
            m_upgrades.Add(newUpgrade);
            m_totalGoldInvestment += newUpgrade.m_cost.gold;

            Buff.CreateBuff(newUpgrade.m_buff, this, this);

            m_upgradeLevel++;
            m_upgradeStateObjects[m_upgradeLevel].SetActive(true);
            m_upgradeStateObjects[m_upgradeLevel - 1].SetActive(false);

            m_animator = m_upgradeStateAnimators[m_upgradeLevel];

            m_towerComponent.m_launchPointTransform = m_upgradeStateLaunchPoints[m_upgradeLevel];
        }
    }

    /// <summary>
    /// Marks the most recently restored upgrade as in progress and enters upgrading without
    /// spawning a worker. It needs at least one entry in m_upgrades.
    /// </summary>
    public void AssignUpgradeWorkerDuringLoadState()
    {
        m_currentUpgrade = m_upgrades[m_upgrades.Count - 1];
        TransitionToState(StructureStates.upgrading);
    }
}
