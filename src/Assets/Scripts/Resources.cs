/*
 * Holds a bundle of three integer amounts (workers, gold and upgradium) with component-wise
 * arithmetic and comparisons. + and - return new objects and leave both operands unchanged. The
 * ordering operators need every component to satisfy the relation and return false when either
 * side is null, so two bundles can be neither less than nor greater than each other.
 */
using UnityEngine;

[System.Serializable]
public class Resources
{
	public int workers;
	public int gold;
	public int upgradium;//upgradium is a virtual resource needed to use the upgrade system

	public Resources()
	{
	}

	/// <summary>
	/// Leaves upgradium at 0.
	/// </summary>
	public Resources(int workers, int gold)
	{
		this.workers = workers;
		this.gold = gold;
		this.upgradium = 0;
	}

	public Resources(int workers, int gold, int upgradium)
	{
		this.workers = workers;
		this.gold = gold;
		this.upgradium = upgradium;
	}

	public static Resources operator + (Resources r1, Resources r2)
	{
		return new Resources
		{
			workers = r1.workers + r2.workers,
			gold = r1.gold + r2.gold,
			upgradium = r1.upgradium + r2.upgradium,
		}; 
	}

	public static Resources operator - (Resources r1, Resources r2)
	{
		return new Resources
		{
			workers = r1.workers - r2.workers,
			gold = r1.gold - r2.gold,
			upgradium = r1.upgradium - r2.upgradium,
		}; 
	}

	/// <summary>
	/// Compares all three fields by value; null is equal only to null.
	/// </summary>
	public static bool operator == (Resources r1, Resources r2)
	{
		// If both are null, or both are same instance, return true.
		if (System.Object.ReferenceEquals(r1, r2))
		{
			return true;
		}
		
		// If one is null, but not both, return false.
		if (((object)r1 == null) || ((object)r2 == null))
		{
			return false;
		}
		
		return (r1.workers == r2.workers && r1.gold == r2.gold && r1.upgradium == r2.upgradium);
	}

	public static bool operator != (Resources r1, Resources r2)
	{
		// If both are null, or both are same instance, return false.
		if (System.Object.ReferenceEquals(r1, r2))
		{
			return false;
		}
		
		// If one is null, but not both, return true.
		if (((object)r1 == null) || ((object)r2 == null))
		{
			return true;
		}
		
		return (r1.workers != r2.workers || r1.gold != r2.gold || r1.upgradium != r2.upgradium);
	}

	/// <summary>
	/// Strict on every field: (5,10,1) &gt; (3,9,0) is true, but (5,10,1) &gt; (3,10,0) is false
	/// because gold ties.
	/// </summary>
	public static bool operator > (Resources r1, Resources r2)
	{
		if (object.ReferenceEquals(r1, null))
		{
			return false;
		}
		
		if (object.ReferenceEquals(r2, null))
		{
			return false;
		}

		return (r1.workers > r2.workers && r1.gold > r2.gold && r1.upgradium > r2.upgradium);
	}
	
	public static bool operator < (Resources r1, Resources r2)
	{
		if (object.ReferenceEquals(r1, null))
		{
			return false;
		}
		
		if (object.ReferenceEquals(r2, null))
		{
			return false;
		}
		
		return (r1.workers < r2.workers && r1.gold < r2.gold && r1.upgradium < r2.upgradium);
	}
	
	/// <summary>
	/// Example: (5,10,0) &gt;= (3,10,0) is true, and any one smaller field makes it false. With a
	/// null side it returns false, so null &gt;= null is false even though null == null is true.
	/// </summary>
	public static bool operator >= (Resources r1, Resources r2)
	{
		if (object.ReferenceEquals(r1, null))
		{
			return false;
		}
		
		if (object.ReferenceEquals(r2, null))
		{
			return false;
		}
		
		return (r1.workers >= r2.workers && r1.gold >= r2.gold && r1.upgradium >= r2.upgradium);
	}
	
	public static bool operator <= (Resources r1, Resources r2)
	{
		if (object.ReferenceEquals(r1, null))
		{
			return false;
		}
		
		if (object.ReferenceEquals(r2, null))
		{
			return false;
		}
		
		return (r1.workers <= r2.workers && r1.gold <= r2.gold && r1.upgradium <= r2.upgradium);
	}

	public override string ToString()
	{
		return "(w: " + workers + ", g: " + gold + ", u: " + upgradium + ")";
	}
	
	/// <summary>
	/// Returns a separate object; this is a reference type, and plain assignment would share one
	/// instance.
	/// </summary>
	public Resources Copy()
	{
		return new Resources(workers, gold, upgradium);
	}
}
