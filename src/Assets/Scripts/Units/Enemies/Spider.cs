/*
 * An enemy that stops to throw webs at towers. In moving, a web starts once the cooldown has
 * passed, the spider carries no cake and a tower is in range. At the end of webStart the closest
 * eligible tower is marked and fired at, and webFinsh waits out the recovery. Timers count down by
 * the current speed factor, so slows stretch them. UpdatePosition moves the spider only while it
 * is moving.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spider : EnemyUnit
{
	public FixedPoint m_initialWebCooldown;

	public FixedPoint m_webCooldown;

	public FixedPoint m_webRange;

	public FixedPoint m_webStartTime;

	public FixedPoint m_webFinishTime;

	public ProjectileUnit m_webProjectile;

	public ProjectileProps m_webProjectileProps;

	public Transform m_webLaunchPoint;

	public Buff m_webProjectileMarker;

	private SpiderState m_spiderState;

	private int m_lastWebGameLoop;

	private FixedPoint m_webLoopsRemaining;

	protected override void InitializeProperties()
	{
		base.InitializeProperties();
		m_spiderState = SpiderState.moving;
		// Backdates the last web so the first one is ready m_initialWebCooldown after spawning.
		// With cooldowns of 300 and 60 loops at loop 1000, this gives 760, ready at 1060.
		m_lastWebGameLoop = GameSystem.Get().m_gameLoop - m_webCooldown.ToGameLoops() + m_initialWebCooldown.ToGameLoops();
	}

	public override void Think()
	{
		// Dead or stunned spiders skip the web logic, so state and timers hold.
		if (!m_isAlive || m_stunned)
		{
			base.Think();
			return;
		}
		switch (m_spiderState)
		{
		case SpiderState.moving:
			if (m_cakeChunks.Count == 0 && GameSystem.Get().m_gameLoop >= m_lastWebGameLoop + m_webCooldown.ToGameLoops())
			{
				// Candidates are active structures without the marker buff, filtered by
				// TargetMaximizeBuffs on the impact buff id, then the closest within m_webRange.
				if (TargetFilters.ClosestTowerToPoint(TargetFilters.TargetMaximizeBuffs(TargetFilters.NoMarker(UnitSystem.Get().m_activeStructureUnits, m_webProjectileMarker), m_webProjectileProps.m_impactBuff.m_id), GetPosition(), m_webRange) != null)
				{
					m_spiderState = SpiderState.webStart;
					AnimationSystem.TriggerAnim(m_animator, AnimTriggers.web);
					// Seconds times loops per second; Think subtracts the speed factor each loop,
					// so at half speed the wind-up takes twice as many loops.
					m_webLoopsRemaining = m_webStartTime * (FixedPoint)GameConstants.C_GAME_LOOPS_PER_SECOND;
				}
			}
			break;
		case SpiderState.webStart:
			m_webLoopsRemaining -= m_currentSpeedFactor;
			if (m_webLoopsRemaining <= (FixedPoint)0)
			{
				// The target is chosen again; if none qualifies now, the web is cancelled without
				// starting the cooldown.
				StructureUnit structureUnit = TargetFilters.ClosestTowerToPoint(TargetFilters.TargetMaximizeBuffs(TargetFilters.NoMarker(UnitSystem.Get().m_activeStructureUnits, m_webProjectileMarker), m_webProjectileProps.m_impactBuff.m_id), GetPosition(), m_webRange);
				if (structureUnit != null)
				{
					m_spiderState = SpiderState.webFinsh;
					m_webLoopsRemaining = m_webFinishTime * (FixedPoint)GameConstants.C_GAME_LOOPS_PER_SECOND;
					// Marking comes before firing, so this tower drops out of later picks while
					// the marker lasts.
					Buff.CreateBuff(m_webProjectileMarker, structureUnit, this);
					StartCoroutine(ProjectileUnit.FireAtUnit(this, m_webProjectile, m_webLaunchPoint, structureUnit, m_webProjectileProps, (FixedPoint)0f));
					// The cooldown counts from the release, not from the start of the wind-up.
					m_lastWebGameLoop = GameSystem.Get().m_gameLoop;
				}
				else
				{
					m_spiderState = SpiderState.moving;
					AnimationSystem.TriggerAnim(m_animator, AnimTriggers.webDone);
				}
			}
			break;
		case SpiderState.webFinsh:
			m_webLoopsRemaining -= m_currentSpeedFactor;
			if (m_webLoopsRemaining <= (FixedPoint)0)
			{
				m_spiderState = SpiderState.moving;
				AnimationSystem.TriggerAnim(m_animator, AnimTriggers.webDone);
			}
			break;
		}
		base.Think();
	}

	protected override void UpdatePosition()
	{
		if (m_spiderState == SpiderState.moving)
		{
			base.UpdatePosition();
		}
	}
}
