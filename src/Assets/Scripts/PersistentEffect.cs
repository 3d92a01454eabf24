using System.Collections.Generic;
using UnityEngine;

public class PersistentEffect : SyncPosition {
    public FixedPoint m_duration = 1.0f;
    public DamageType m_damageType;
    public int m_damage;
    public Buff m_buffApplied;

    public FixedPoint m_scansPerSecond = 2.0f;
    public FixedPoint m_scanRadius = 0.5f;

    public bool m_hitsGround = true;
    public bool m_hitsFlyers = true;

    private int m_expireGameLoop;
    private FixedPoint m_scanPeriod = FixedPoint.maxValue;
    private int m_lastScanLoop = 0;

    private Unit m_caster;

    /// <summary>
    /// Spawns a copy of the prefab. The passed effect is only a template and is never registered or
    /// scanned.
    /// </summary>
    public static void CreatePersistent(PersistentEffect effect, FVector2 position, Unit caster, float zPos = 0.0f)
    {
        GameObject newPersObj = GameObject.Instantiate(effect.gameObject);
        PersistentEffect newPers = newPersObj.GetComponent<PersistentEffect>();
        
        // set values
        newPers.SetPosition(position);
        newPers.UpdateLastPosition();
        newPers.transform.position = new Vector3((float)position.x, (float)position.y, zPos);

        newPers.m_caster = caster;

        newPers.Initialize();
    }

    void Initialize()
    {
        // Lifetime in game loops from spawn. Think expires on the first loop at or past this one.
        m_expireGameLoop = GameSystem.Get().m_gameLoop + m_duration.ToGameLoops();

        // At zero or fewer scans per second the period stays at maxValue, so only the spawn scan
        // runs. For example, 2 per second gives 0.5 s.
        if (m_scansPerSecond > 0.0f) {
            m_scanPeriod = 1.0f / m_scansPerSecond;
        }

        // hook to the update loop
        GameSystem.Get().RegisterPersistentEffect(this);

        // run a scan immediately
        Scan();
    }

    public void Think()
    {
        // either scan or expire
        if (GameSystem.Get().m_gameLoop >= m_expireGameLoop) {
            Expire();
        } else if (GameSystem.Get().m_gameLoop >= m_lastScanLoop + m_scanPeriod.ToGameLoops()) {
            Scan();
        }
    }

    void Scan()
    {
        m_lastScanLoop = GameSystem.Get().m_gameLoop;

        // query the unit system for all units in range
        UnitSystem uSys = UnitSystem.Get();
        List<EnemyUnit> nearbyUnits = uSys.EnemyUnitsInRangeOfPoint(GetPosition(), m_scanRadius, m_hitsGround, m_hitsFlyers);

        for (int i = 0; i < nearbyUnits.Count; i++) {
            // if this unit is flying but this persistent effect cant hit flyers then you are avoiding it
            if (nearbyUnits[i].m_isFlying && !m_hitsFlyers) {
                continue;
            }

            // do damage and apply buff if specified
            if (m_damage > 0) {
                nearbyUnits[i].TakeDamage(m_damage, m_caster, m_damageType, false);
            }

            if (m_buffApplied) {
                Buff.CreateBuff(m_buffApplied, nearbyUnits[i], m_caster);
            }
        }
    }

    void Expire()
    {
        // null this out from the update loop
        GameSystem.Get().UnRegisterPersistentEffect(this);
    }
}
