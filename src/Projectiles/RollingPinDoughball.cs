/*
 * Doughball projectile that gains damage and size with distance from its launch point and spins
 * while it flies. Each Think, before the base movement, it sets bonus damage and sprite scale from
 * the capped distance traveled, slows its spin toward a minimum, and turns in a direction chosen
 * by the caster's facing.
 */
using UnityEngine;

public class RollingPinDoughball : ProjectileUnit
{
	public int m_damageIncreasePerSquareTraveled;
	public float m_spriteScalingPerDistanceTraveled;
	public FixedPoint m_distanceCapForScaling = (FixedPoint)0;
	public FixedPoint m_rotationalVelocity = (FixedPoint)0;
	public FixedPoint m_minimumRotationalVelocity = (FixedPoint)0;
	public FixedPoint m_rotationalDecelerationPerLoop = (FixedPoint)0;

	Vector3 m_initialScale = new Vector3();

	FixedPoint m_currentRotationalVelocity = (FixedPoint)0;

	protected override void Awake()
	{
		base.Awake();

		m_initialScale = m_spriteRenderer.transform.localScale;
	}

	protected override void InitializeProperties()
	{
		base.InitializeProperties();

		m_currentRotationalVelocity = m_rotationalVelocity;
	}

	public override void Think()
	{
		FVector2 position = GetPosition();
		// Distance is capped at m_distanceCapForScaling, which defaults to zero and gives no
		// growth unless it is set.
		FixedPoint distanceTraveled = FixedPoint.Min(FVector2.Distance(m_originPoint, position), m_distanceCapForScaling);
		// Damage grows per whole unit traveled; e.g. 3.7 traveled at 2 per square adds 6.
		m_bonusDamage = (FixedPoint.FloorToInt(distanceTraveled)) * m_damageIncreasePerSquareTraveled;
		float scaleBonus = (float)distanceTraveled * m_spriteScalingPerDistanceTraveled;
		m_spriteRenderer.transform.localScale = new Vector3(m_initialScale.x + scaleBonus, m_initialScale.y + scaleBonus, 1);

		FVector2 casterFacing = m_caster.m_facing;
		FixedPoint newRotation = GetRotation();

		// Spin drops by the deceleration each loop but never below the minimum.
		m_currentRotationalVelocity = FixedPoint.Max(m_minimumRotationalVelocity, m_currentRotationalVelocity - m_rotationalDecelerationPerLoop);
		
		// rotate:
		if (casterFacing == FVector2.up || casterFacing == FVector2.right)
		{
			// Up or right facing turns the rotation toward smaller angles, and other facings turn
			// it toward larger ones.
			newRotation -= (m_currentRotationalVelocity * GameConstants.C_FIXED_TIME_STEP);
		}
		else
		{
			newRotation += (m_currentRotationalVelocity * GameConstants.C_FIXED_TIME_STEP);
		}

		SetRotation(newRotation);

		base.Think();
	}

	public override void Reset()
	{
		base.Reset();

		// Restores the scale captured in Awake so a reused ball starts at its original size.
		m_spriteRenderer.transform.localScale = m_initialScale;
	}
}
