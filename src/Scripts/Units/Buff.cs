using UnityEngine;

// A timed effect on a unit. The designer sets one up as a prefab; CreateBuff puts a copy of it on the target unit
// (as a child of the unit) and the copy removes itself when its duration runs out. Durations count game loops.
public class Buff : MonoBehaviour
{
	public string m_id;
	public FixedPoint m_duration = (FixedPoint)0; // seconds; 0 lasts until removed (upgrades, burrowing, etc.)
	public bool m_invulnerable;
	public bool m_stunned;
	public bool m_isProjectileMarker; // marks units already hit by a caster's projectiles, so the same volley does not hit them again
	public int m_damagePerSecond; // negative values heal
	public DamageType m_damageType;
	public bool m_flashUnit;
	public bool m_useTintColor;
	public Color m_tintColor = Color.white;

	public Unit m_caster { get; private set; }
	public Unit m_target { get; private set; }
	public int m_applyGameLoop { get; private set; } // the duration counts from this game loop

	private int m_nextDamageLoop;
	private bool m_removed;

	// Put a copy of the buff on the target, or refresh the one it already has
	public static Buff CreateBuff(Buff buff, Unit target, Unit caster)
	{
		if (!buff || !target || !target.m_isAlive)
		{
			return null;
		}

		Buff existingBuff = GetUnitBuffByID(buff.m_id, target);
		if (existingBuff)
		{
			existingBuff.m_caster = caster;
			existingBuff.Refresh();
			target.RefreshBuff(existingBuff);
			return existingBuff;
		}

		Buff newBuff = Instantiate(buff, target.transform);
		newBuff.name = buff.name;
		newBuff.Apply(target, caster);
		return newBuff;
	}

	public static void RemoveBuff(Buff buff, Unit target)
	{
		if (!buff || !target)
		{
			return;
		}

		Buff existingBuff = GetUnitBuffByID(buff.m_id, target);
		if (existingBuff)
		{
			existingBuff.Remove();
		}
	}

	public static bool HasBuff(Buff buff, Unit target)
	{
		if (!buff || !target)
		{
			return false;
		}
		return GetUnitBuffByID(buff.m_id, target) != null;
	}

	public static Buff GetUnitBuffByID(string id, Unit unit)
	{
		if (!unit)
		{
			return null;
		}
		return unit.GetBuff(id);
	}

	public static bool HasProjectileMarker(Unit unit, Buff buff)
	{
		return HasBuff(buff, unit);
	}

	public static bool HasProjectileMarkerFromSameCaster(Unit unit, Unit caster, Buff buff)
	{
		if (!buff || !buff.m_isProjectileMarker)
		{
			return false;
		}

		Buff existingBuff = GetUnitBuffByID(buff.m_id, unit);
		return existingBuff && existingBuff.m_caster == caster;
	}

	private void Apply(Unit target, Unit caster)
	{
		m_target = target;
		m_caster = caster;
		m_removed = false;

		int gameLoop = GameSystem.Get().m_gameLoop;
		m_applyGameLoop = gameLoop;
		m_nextDamageLoop = gameLoop + GameConstants.C_GAME_LOOPS_PER_SECOND;

		target.m_buffs.Add(this);
		AddToUnit();
		UpdateEffects();

		if (m_flashUnit)
		{
			target.StartFlashing();
		}
		if (m_useTintColor)
		{
			target.SetTintColor(m_tintColor, m_id);
		}

		target.ApplyBuff(this);
	}

	public virtual void Think()
	{
		if (m_removed)
		{
			return;
		}

		int gameLoop = GameSystem.Get().m_gameLoop;

		if (m_damagePerSecond != 0 && gameLoop >= m_nextDamageLoop)
		{
			m_nextDamageLoop += GameConstants.C_GAME_LOOPS_PER_SECOND;
			m_target.TakeDamage(m_damagePerSecond, m_caster, m_damageType);
			if (m_removed)
			{
				return; // the damage killed the unit, which removed its buffs
			}
		}

		if (m_duration > (FixedPoint)0 && gameLoop >= EndLoop())
		{
			Remove();
		}
	}

	// start the duration again
	public void Refresh()
	{
		m_applyGameLoop = GameSystem.Get().m_gameLoop;
	}

	// count the duration from an earlier game loop (a centipede segment born with the head's buffs ends them with the head)
	public void SetApplyLoop(int gameLoop)
	{
		m_applyGameLoop = gameLoop;
	}

	private int EndLoop()
	{
		return m_applyGameLoop + m_duration.ToGameLoops();
	}

	// game loops left until the buff runs out
	public int DurationRemaining()
	{
		if (m_duration <= (FixedPoint)0)
		{
			return int.MaxValue;
		}
		return Mathf.Max(0, EndLoop() - GameSystem.Get().m_gameLoop);
	}

	public void Remove()
	{
		if (m_removed)
		{
			return;
		}
		m_removed = true;

		m_target.m_buffs.Remove(this);
		RemoveFromUnit();
		UpdateEffects();

		if (m_flashUnit && !TargetHasFlashingBuff())
		{
			m_target.StopFlashing();
		}
		if (m_useTintColor)
		{
			m_target.ClearTintColor(m_id);
		}

		m_target.RemoveBuff(this);
		Destroy(gameObject);
	}

	private bool TargetHasFlashingBuff()
	{
		for (int i = 0; i < m_target.m_buffs.Count; i++)
		{
			if (m_target.m_buffs[i].m_flashUnit)
			{
				return true;
			}
		}
		return false;
	}

	// the lists of the unit's own kind of buffs (enemy buffs, structure buffs)
	protected virtual void AddToUnit()
	{
	}

	protected virtual void RemoveFromUnit()
	{
	}

	// let the unit recalculate what the buffs change, after this buff was added or removed
	protected virtual void UpdateEffects()
	{
		m_target.UpdateInvulnerability();
		m_target.UpdateStunned();
	}
}
