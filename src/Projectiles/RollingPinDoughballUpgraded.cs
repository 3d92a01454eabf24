/*
 * Upgraded doughball that picks up enemies it runs into and carries them on attach points that
 * turn with the ball. Awake records each attach point's radius and angle from the center, and
 * Think places each carried enemy at its point's angle plus the current rotation. Enemies facing
 * against the caster are picked up until every attach point is filled, while listed special-case
 * enemies get a buff instead. On Impact, the carried enemies are released, damaged and repathed
 * from where the ball stopped, and then the ball dies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RollingPinDoughballUpgraded : RollingPinDoughball
{
	public List<UnityEngine.Transform> m_creepAttachPoints;
	public Buff m_creepPickupBuff;

	public List<EnemyUnit> m_specialCaseUnits;
	public Buff m_creepSpecialCaseBuff;

	List<FixedPoint> m_attachPointRadii = new List<FixedPoint>();
	List<FixedPoint> m_attachPointInitialAngles = new List<FixedPoint>();

	List<EnemyUnit> m_creepsPickedUp = new List<EnemyUnit>();


	protected override void Awake()
	{
		base.Awake();

		for (int i = 0; i < m_creepAttachPoints.Count; i++)
		{
			// Each attach point becomes a polar radius and starting angle around the ball's
			// center, so it can follow the spin.
			m_attachPointRadii.Add((FixedPoint)Vector2.Distance(m_creepAttachPoints[i].localPosition, new Vector2(0, 0)));
			m_attachPointInitialAngles.Add(Util.AngleBetweenPoints(new FVector2((FixedPoint)0, (FixedPoint)0), m_creepAttachPoints[i].localPosition));
		}
	}

	public override void Think()
	{
		base.Think();

		// Base Think may have impacted and killed the ball, so carried units are not moved after
		// that.
		if (!m_isAlive)
		{
			return;
		}

		FVector2 centeredPosition = GetPosition();
		for (int i = 0; i < m_creepsPickedUp.Count; i++)
		{
			// The i-th carried enemy uses the i-th attach point, in pickup order.
			FixedPoint angle = m_attachPointInitialAngles[i] + GetRotation();
			FVector2 position = Util.PointOnCircle(centeredPosition, angle, m_attachPointRadii[i]);
			m_creepsPickedUp[i].SetPosition(position);
			m_creepsPickedUp[i].UpdateCakePosition();
		}
	}

	public override void Reset()
	{
		base.Reset();

		m_creepsPickedUp.Clear();
	}

	protected override void UpdateCollisionsList()
	{
		base.UpdateCollisionsList();

		if (m_collisionsThisUpdate.Count == 0)
		{
			return;
		}

		for (int i = 0; i < m_collisionsThisUpdate.Count; i++)
		{
			// Pickup stops once every attach point holds an enemy.
			if (m_creepsPickedUp.Count == m_creepAttachPoints.Count)
			{
				break;
			}

			if (!(m_collisionsThisUpdate[i] is EnemyUnit))
			{
				continue;
			}

			EnemyUnit eUnit = m_collisionsThisUpdate[i] as EnemyUnit;
			// Only enemies facing opposite to the caster, that is walking into the ball, are
			// affected.
			if (eUnit.m_facing != m_caster.m_facing * -1)
			{
				continue;
			}
			if (eUnit is CaterpillarButterfly)
			{
				CaterpillarButterfly c = eUnit as CaterpillarButterfly;
				// Cocooned caterpillars are passed over.
				if (c.m_caterpillarState == CaterpillarButterflyState.cocoon)
				{
					continue;
				}
			}
			if (!EnemyUnitIsSpecialCaseUnit(eUnit))
			{
				// Picked-up enemies drop their cake slices and snap to the next free attach point.
				eUnit.DropCakeSlices();
				m_creepsPickedUp.Add(eUnit);
				Buff.CreateBuff(m_creepPickupBuff, eUnit, m_caster);
				eUnit.SetPosition(m_creepAttachPoints[m_creepsPickedUp.Count - 1].position);
			}
			else
			{
				// Special-case units receive their own buff and stay in place, and centipedes and
				// their segments also get their own doughball reaction.
				Buff.CreateBuff(m_creepSpecialCaseBuff, eUnit, m_caster);
				if (eUnit is Centipede)
				{
					Centipede c = eUnit as Centipede;
					c.UpgradedDoughballImpact();
				}
				else if (eUnit is CentipedeSegment)
				{
					CentipedeSegment c = eUnit as CentipedeSegment;
					c.UpgradedDoughballImpact();
				}
			}
		}
	}

	public override void Impact()
	{
		// Base Impact is not called, so there is no area damage, bounce or spawn.
		for (int i = 0; i < m_creepsPickedUp.Count; i++)
		{
			Buff.RemoveBuff(m_creepPickupBuff, m_creepsPickedUp[i]);
			DealDamage(m_creepsPickedUp[i], m_projectileProps.m_damage + m_bonusDamage);

			if (m_creepsPickedUp[i].m_isAlive)
			{
				// Surviving enemies get their pathing updated from the grid cell where the ball
				// stopped.
				m_creepsPickedUp[i].UpdatePathingAfterForcedMove(Grid.Get().GetGridCoordsFromWorldPosition(GetPosition()));
			}
		}

		m_creepsPickedUp.Clear();

		Die();
	}

	private bool EnemyUnitIsSpecialCaseUnit(EnemyUnit eUnit)
	{
		for (int i = 0; i < m_specialCaseUnits.Count; i++)
		{
			// Special-case units are matched by m_id, not by reference.
			if (eUnit.m_id == m_specialCaseUnits[i].m_id)
			{
				return true;
			}
		}
		return false;
	}
}
