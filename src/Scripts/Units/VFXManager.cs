using System.Collections.Generic;
using UnityEngine;

//Makes visual effects from their prefabs, at a point or attached to a unit, and ends them when their time is up.
public class VFXManager : MonoBehaviour
{
	private static VFXManager m_instance;

	private List<VisualFX> m_activeVFX = new List<VisualFX>();

	public static VFXManager Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
	}

	public void CreateAtPoint(VisualFX vfxPrefab, Vector3 position)
	{
		VisualFX vfx = Create(vfxPrefab);
		vfx.transform.position = position;
	}

	public void CreateAtPoint(VisualFX vfxPrefab, FVector2 position)
	{
		CreateAtPoint(vfxPrefab, (Vector3)position);
	}

	public void AttachToUnit(VisualFX vfxPrefab, Unit unit)
	{
		VisualFX vfx = Create(vfxPrefab);
		unit.AttachVFXToUnit(vfx);
	}

	//the unit is going away: the effect stays where it is and lives out its time
	public void DetachVFXFromUnit(VisualFX vfx)
	{
		vfx.transform.SetParent(transform, true);
	}

	//called once per game loop
	public void Think()
	{
		for (int i = m_activeVFX.Count - 1; i >= 0; i--)
		{
			VisualFX vfx = m_activeVFX[i];
			if (!vfx) //destroyed along with the unit it was attached to
			{
				m_activeVFX.RemoveAt(i);
			}
			else if (vfx.IsFinished())
			{
				m_activeVFX.RemoveAt(i);
				EndVFX(vfx);
			}
		}
	}

	public void DeactivateAllVFX()
	{
		for (int i = 0; i < m_activeVFX.Count; i++)
		{
			if (m_activeVFX[i])
			{
				EndVFX(m_activeVFX[i]);
			}
		}
		m_activeVFX.Clear();
	}

	private VisualFX Create(VisualFX vfxPrefab)
	{
		GameObject newVFXObj = GameObject.Instantiate(vfxPrefab.gameObject);
		newVFXObj.transform.SetParent(transform, false);
		VisualFX vfx = newVFXObj.GetComponent<VisualFX>();
		vfx.Begin();
		m_activeVFX.Add(vfx);
		return vfx;
	}

	private void EndVFX(VisualFX vfx)
	{
		vfx.gameObject.SetActive(false);
		GameObject.Destroy(vfx.gameObject);
	}
}
