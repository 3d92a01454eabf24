/*
 * Two-component vector built on FixedPoint, so position arithmetic stays in integer fixed-point
 * rather than float. Arithmetic operators build new vectors, while FastAdd and FastSubtract
 * overwrite this vector's FixedPoint components in place. Because the components are FixedPoint
 * objects, two vectors holding the same instances see each other's in-place changes, and Copy
 * exists to avoid that. Conversions link it to Unity's Vector2 and Vector3 and to GridCoords. The
 * static helpers for distance, lerp, move-towards and clamp are built from these operators.
 */
using System;
using UnityEngine;

[Serializable]
public class FVector2
{
	public FixedPoint x;
	public FixedPoint y;

	public FVector2()
	{
		this.x = (FixedPoint)0;
		this.y = (FixedPoint)0;
	}
	public FVector2(FixedPoint x, FixedPoint y)
	{
		this.x = x;
		this.y = y;
	}
	public FVector2(Vector2 vector)
	{
		this.x = (FixedPoint)vector.x;
		this.y = (FixedPoint)vector.y;
	}
	/// <summary>
	/// The z component is dropped; only x and y are read.
	/// </summary>
	public FVector2(Vector3 vector)
	{
		this.x = (FixedPoint)vector.x;
		this.y = (FixedPoint)vector.y;
	}
	public FVector2(GridCoords coords)
	{
		this.x = (FixedPoint)coords.x;
		this.y = (FixedPoint)coords.y;
	}

	/// <summary>
	/// These are shared instances. Operators return new vectors and leave them alone, but FastAdd
	/// or FastSubtract on one of them would change it for every user, so Copy it first.
	/// </summary>
	public static readonly FVector2 right = new FVector2((FixedPoint)(1), (FixedPoint)(0));
	public static readonly FVector2 left = new FVector2((FixedPoint)(-1), (FixedPoint)(0));
	public static readonly FVector2 up = new FVector2((FixedPoint)(0), (FixedPoint)(1));
	public static readonly FVector2 down = new FVector2((FixedPoint)(0), (FixedPoint)(-1));
	public static readonly FVector2 one = new FVector2((FixedPoint)(1), (FixedPoint)(1));
	public static readonly FVector2 negative = new FVector2((FixedPoint)(-1), (FixedPoint)(-1));
	public static readonly FVector2 zero = new FVector2((FixedPoint)(0), (FixedPoint)(0));

	public FVector2 Copy()
	{
		// Each component is copied too, so the result shares no FixedPoint with this and can be
		// changed with FastAdd without touching the source.
		return new FVector2(this.x.Copy(), this.y.Copy());
	}

	//Operator overloads
	#region Operator overloads
	//Binary Operators
	public static bool operator ==(FVector2 fv1, FVector2 fv2)
	{
		// The reference check comes first, so two nulls are equal and nothing is dereferenced. One
		// null against a non-null gives false; otherwise the components are compared by
		// FixedPoint's raw value.
		if (System.Object.ReferenceEquals(fv1, fv2)) { return true; }
		if (System.Object.ReferenceEquals(fv1, null)) { return false; }
		if (System.Object.ReferenceEquals(fv2, null)) { return false; }
		return ((fv1.x == fv2.x) && (fv1.y == fv2.y));
	}
	public static bool operator !=(FVector2 fv1, FVector2 fv2)
	{
		if (System.Object.ReferenceEquals(fv1, fv2)) { return false; }
		if (System.Object.ReferenceEquals(fv1, null)) { return true; }
		if (System.Object.ReferenceEquals(fv2, null)) { return true; }
		return ((fv1.x != fv2.x) || (fv1.y != fv2.y));
	}

	public static FVector2 operator +(FVector2 fv1, FVector2 fv2)
	{
		return new FVector2(fv1.x + fv2.x, fv1.y + fv2.y);
	}
	public static FVector2 operator -(FVector2 fv1, FVector2 fv2)
	{
		return new FVector2(fv1.x - fv2.x, fv1.y - fv2.y);
	}
	public static FVector2 operator *(FVector2 fv1, FixedPoint scalar)
	{
		return new FVector2(fv1.x * scalar, fv1.y * scalar);
	}
	public static FVector2 operator *(FixedPoint scalar, FVector2 fv1)
	{
		return new FVector2(fv1.x * scalar, fv1.y * scalar);
	}
	public static FVector2 operator /(FVector2 fv1, FixedPoint scalar)
	{
		return new FVector2(fv1.x / scalar, fv1.y / scalar);
	}
	#endregion

	public override bool Equals(object obj)
	{
		// Uses the same null and reference handling as ==, and any object that is not an FVector2
		// compares unequal.
		if (System.Object.ReferenceEquals(this, obj)) { return true; }
		if (System.Object.ReferenceEquals(this, null)) { return false; }
		if (System.Object.ReferenceEquals(obj, null)) { return false; }
		FVector2 objAsFVector2 = obj as FVector2;
		if (System.Object.ReferenceEquals(objAsFVector2, null)) { return false; }

		return (objAsFVector2.x == this.x && objAsFVector2.y == this.y);
	}
	//Looks awkward, but I want a hash only based on tile position
	public override int GetHashCode()
	{
		// Mixes both component hashes as (13*7 + hx)*7 + hy, so vectors that Equals treats as
		// equal also hash alike.
		int hash = 13;
		hash = (hash * 7) + this.x.GetHashCode();
		hash = (hash * 7) + this.y.GetHashCode();
		return hash;
	}

	//Conversion Operators
	public static implicit operator FVector2(Vector2 vector)
	{
		return new FVector2(vector);
	}
	public static implicit operator FVector2(Vector3 vector)
	{
		return new FVector2(vector);
	}
	public static implicit operator FVector2(GridCoords coords)
	{
		return new FVector2(coords);
	}
	public static implicit operator Vector2(FVector2 vector)
	{
		return new Vector2((float)vector.x, (float)vector.y);
	}
	public static implicit operator Vector3(FVector2 vector)
	{
		return new Vector3((float)vector.x, (float)vector.y, 0);
	}
	public static explicit operator GridCoords(FVector2 vector)
	{
		// Each axis is rounded through FixedPoint.RoundToInt, e.g. (1.75, -0.25) becomes (2, 0).
		return new GridCoords(vector.x.RoundToInt(), vector.y.RoundToInt());
	}

	//Let's be able to auto print vectors in Debug.Log
	public static implicit operator string(FVector2 vector)
	{
		return vector.ToString();
	}
	public override string ToString()
	{
		return "(" + this.x.ToString() + ", " + this.y.ToString() + ")";
	}

	//Calculation Helpers
	public void FastAdd(FVector2 v)
	{
		this.x.FastAdd(v.x);
		this.y.FastAdd(v.y);
	}

	public void FastSubtract(FVector2 v)
	{
		this.x.FastSubtract(v.x);
		this.y.FastSubtract(v.y);
	}

	public FVector2 Abs()
	{
		return new FVector2(this.x.Abs(), this.y.Abs());
	}
	public static FVector2 Abs(FVector2 v)
	{
		return v.Abs();
	}

	public FixedPoint SqrMagnitude()
	{
		// Uses no square root, so it is cheaper than Magnitude for comparing lengths; e.g. (3,4)
		// gives 25.
		return (this.x * this.x + this.y * this.y);
	}
	public static FixedPoint SqrMagnitude(FVector2 v)
	{
		return v.SqrMagnitude();
	}

	public FixedPoint Magnitude()
	{
		return this.SqrMagnitude().Sqrt();
	}
	public static FixedPoint Magnitude(FVector2 v)
	{
		return v.Magnitude();
	}

	public FVector2 Normalize()
	{
		FixedPoint magnitude = this.Magnitude();
		// A zero or already-unit vector returns this same instance rather than a copy, so in-place
		// changes to the result reach the original; a zero vector stays zero.
		if (magnitude == (FixedPoint)0 || magnitude == (FixedPoint)1) { return this; }
		return new FVector2(this.x / magnitude, this.y / magnitude);
	}
	public static FVector2 Normalize(FVector2 v)
	{
		return v.Normalize();
	}

	public static FVector2 Lerp(FVector2 start, FVector2 end, FixedPoint percent)
	{
		// percent is clamped: 1 or more returns end, and 0 or less returns start, each as the very
		// instance passed in. E.g. start (0,0), end (4,2) and percent 0.25 give (1,0.5).
		if (percent >= (FixedPoint)1)
		{
			return end;
		}

		if (percent <= (FixedPoint)0)
		{
			return start;
		}

		return start + (end - start) * percent;
	}

	public static FixedPoint DotProduct(FVector2 fv1, FVector2 fv2)
	{
		return (fv1.x * fv2.x + fv1.y * fv2.y);
	}

	public static FixedPoint SqrDistance(FVector2 fv1, FVector2 fv2)
	{
		return ((fv2.x - fv1.x) * (fv2.x - fv1.x) + (fv2.y - fv1.y) * (fv2.y - fv1.y));
	}

	// Faster version of SqrDistance that doesn't return a new vector
	public static FixedPoint SqrDistanceFast(FVector2 fv1, FVector2 fv2)
	{
		fv2.x.FastSubtract(fv1.x);
		fv2.x.FastMultiply(fv2.x);
		fv2.y.FastSubtract(fv1.y);
		fv2.y.FastMultiply(fv2.y);
		fv2.x.FastAdd(fv2.y);

		return fv2.x;
	}

	public static FixedPoint Distance(FVector2 fv1, FVector2 fv2)
	{
		return SqrDistance(fv1, fv2).Sqrt();
	}

	public static FixedPoint FastManhattanDistance(FVector2 fv1, FVector2 fv2)
	{
		// fv1.x - fv2.x yields a new FixedPoint, so FastAbs may hand it back and FastAdd can
		// accumulate into it without touching either input. E.g. (1,2) and (4,-2) give 3 + 4 = 7.
		FixedPoint result = FixedPoint.FastAbs(fv1.x - fv2.x);
		result.FastAdd(FixedPoint.FastAbs(fv1.y - fv2.y));
		return result;
	}

	public static FVector2 MoveTowards(FVector2 start, FVector2 end, FixedPoint distance)
	{
		// Moves exactly distance with no clamp: a longer distance overshoots and a negative one
		// moves away. If start equals end, Normalize gives the zero vector and the result equals
		// start.
		FVector2 direction = (end-start).Normalize();

		return start+(direction*distance);
	}

	public static FVector2 MoveTowardsClamped(FVector2 start, FVector2 end, FixedPoint distance)
	{
		FixedPoint originalDistance = Distance(start, end);
		if (distance.Abs() >= originalDistance)
		{
			// Limits overshoot in both directions. A positive step at least as long as the gap
			// returns end itself, and a negative one is cut to -originalDistance. E.g. start
			// (0,0), end (3,4): distance 10 returns end, while distance -10 becomes -5 and gives
			// about (-3,-4).
			if (distance < (FixedPoint)0)
			{
				distance = -originalDistance;
			}
			else
			{
				return end;
			}
		}

		FVector2 direction = (end-start).Normalize();

		return start+(direction*distance);
	}

	public FVector2 Clamp(FVector2 min, FVector2 max)
	{
		// Each axis is clamped on its own, so min and max act as opposite corners of a box.
		return new FVector2( FixedPoint.Clamp(this.x, min.x, max.x), FixedPoint.Clamp(this.y, min.y, max.y) );
	}
	public static FVector2 Clamp(FVector2 v, FVector2 min, FVector2 max)
	{
		return v.Clamp(min, max);
	}
}
