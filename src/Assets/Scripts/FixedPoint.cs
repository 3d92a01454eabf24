/*
 * Signed 16.16 fixed-point number: an int holding the value times 65536, so comparison, addition
 * and hashing work directly on that raw int. Multiply and divide widen to long and shift by 16 to
 * keep the scale. The Direct helpers wrap an already-scaled raw value without shifting again.
 * Operators return new instances, while FastAdd, FastSubtract and FastMultiply overwrite this
 * instance's value. Rounding, square root, interpolation and approximate sine, cosine and atan2
 * are built on this representation.
 */
using System;
using UnityEngine;

[Serializable]
public class FixedPoint
{
	//Conversion
	private static readonly int SHIFT_AMOUNT = 16;                      //16.16
	/// <summary>
	/// Shifting a raw value right by this gives game loops: 1.0 (65536 raw) is 16 loops, and
	/// GameLoopsToTime shifts back.
	/// </summary>
	private static readonly int GAME_LOOP_CONVERT_SHIFT_AMOUNT = 12;    //60 FPS
	private static readonly int one = 1 << SHIFT_AMOUNT;
	/// <summary>
	/// Half of one in raw units (32768), used by RoundToInt.
	/// </summary>
	private static readonly int half = one / 2;                        //for rounding or int

	/// <summary>
	/// The integer part of int.MaxValue in 16.16 (32767), stored through the int conversion as
	/// 32767 &lt;&lt; 16.
	/// </summary>
	public static readonly FixedPoint maxValue = int.MaxValue >> SHIFT_AMOUNT;

	/// <summary>
	/// Returns a new instance on every call, unlike the readonly statics, so callers may change it
	/// in place.
	/// </summary>
	public static FixedPoint zero { get { return new FixedPoint(); } }
	/// <summary>
	/// Built from the fraction 355/113 by the two-int constructor: (355 &lt;&lt; 16) / 113 = 205887
	/// raw.
	/// </summary>
	public static readonly FixedPoint pi = new FixedPoint(355, 113);
	public static readonly FixedPoint pi2 = pi * 2;
	/// <summary>
	/// Rad2Deg and Deg2Rad come from 360/(2pi) and its inverse, so they carry pi's rounding.
	/// </summary>
	public static readonly FixedPoint Rad2Deg = (FixedPoint)360 / pi2;
	public static readonly FixedPoint Deg2Rad = pi2 / (FixedPoint)360;

	/// <summary>
	/// Only the raw int is serialized, so saved values come back exactly.
	/// </summary>
	[SerializeField]
	private int m_value;

	public FixedPoint()
	{
	}
	public FixedPoint(int value)
	{
		// Integers outside -32768..32767 lose their high bits in the shift.
		m_value = value << SHIFT_AMOUNT;
	}
	public FixedPoint(float value)
	{
		// Truncates toward zero after scaling, e.g. 0.1f becomes 6553 raw rather than 6554.
		m_value = (int)(value * one);
	}
	public FixedPoint(double value)
	{
		// Passes through float first, so a double keeps only float precision.
		m_value = (int)(((float)value) * one);
	}
	//division formula: (numberator<<16) / denomentator
	public FixedPoint(int numerator, int denominator)
	{
		// The scaled numerator is divided with truncation. A zero denominator throws
		// DivideByZeroException.
		m_value = (numerator << SHIFT_AMOUNT) / denominator;
	}
	public FixedPoint(FixedPoint value)
	{
		m_value = value.m_value;
	}

	public static int ConversionConstant()
	{
		return one;
	}

	public FixedPoint Copy()
	{
		return new FixedPoint(this);
	}

	#region Operator overloads

	public static bool operator ==(FixedPoint fp1, FixedPoint fp2)
	{
		// The reference check comes first, so two nulls are equal and a single null is unequal;
		// otherwise the raw values are compared.
		if (System.Object.ReferenceEquals(fp1, fp2)) { return true; }
		if (System.Object.ReferenceEquals(fp1, null)) { return false; }
		if (System.Object.ReferenceEquals(fp2, null)) { return false; }
		return (fp1.m_value == fp2.m_value);
	}
	public static bool operator !=(FixedPoint fp1, FixedPoint fp2)
	{
		if (System.Object.ReferenceEquals(fp1, fp2)) { return false; }
		if (System.Object.ReferenceEquals(fp1, null)) { return true; }
		if (System.Object.ReferenceEquals(fp2, null)) { return true; }
		return (fp1.m_value != fp2.m_value);
	}
	public static bool operator >(FixedPoint fp1, FixedPoint fp2)
	{
		// Comparing raw values preserves numeric order because every instance uses the same 2^16
		// scale.
		return (fp1.m_value > fp2.m_value);
	}
	public static bool operator >=(FixedPoint fp1, FixedPoint fp2)
	{
		return (fp1.m_value >= fp2.m_value);
	}
	public static bool operator <(FixedPoint fp1, FixedPoint fp2)
	{
		return (fp1.m_value < fp2.m_value);
	}
	public static bool operator <=(FixedPoint fp1, FixedPoint fp2)
	{
		return (fp1.m_value <= fp2.m_value);
	}

	public static FixedPoint operator +(FixedPoint fp1, FixedPoint fp2)
	{
		return FixedPoint.DirectIntToFixed(fp1.m_value + fp2.m_value);
	}
	public static FixedPoint operator -(FixedPoint fp1, FixedPoint fp2)
	{
		return FixedPoint.DirectIntToFixed(fp1.m_value - fp2.m_value);
	}
	public static FixedPoint operator *(FixedPoint fp1, FixedPoint fp2)
	{
		// The product of two raw values carries a 2^32 scale, so it is taken in long and shifted
		// back by 16 before the int cast. E.g. 1.5 * 2.0 is 98304 * 131072 >> 16 = 196608, which
		// is 3.0.
		return FixedPoint.DirectLongToFixed(((long)fp1.m_value * (long)fp2.m_value) >> SHIFT_AMOUNT);
	}
	public static FixedPoint operator /(FixedPoint fp1, FixedPoint fp2)
	{
		// The dividend is pre-shifted by 16 in long so the quotient keeps the 2^16 scale. E.g. 3.0
		// / 2.0 is (196608 << 16) / 131072 = 98304, which is 1.5. A zero divisor throws
		// DivideByZeroException.
		return FixedPoint.DirectLongToFixed(((long)fp1.m_value << SHIFT_AMOUNT) / fp2.m_value);
	}
	public static FixedPoint operator %(FixedPoint fp1, FixedPoint fp2)
	{
		// The remainder takes the sign of the dividend, as C# int % does, which is why Sin adds
		// 2pi afterwards for negative angles.
		return FixedPoint.DirectIntToFixed(fp1.m_value % fp2.m_value);
	}
	public static FixedPoint operator ^(FixedPoint fp1, int exp)
	{
		// A zero base is returned as the same instance before the loop runs.
		if (fp1 == (FixedPoint)0)
		{
			return fp1;
		}

		FixedPoint result = (FixedPoint)1;
		// Multiplies |exp| times with truncation at each step, and exp 0 leaves 1. A negative
		// exponent then takes the reciprocal unless the product reached 0, e.g. 2 ^ -2 is 1/4 =
		// 0.25.
		for (int i = 1; i <= Math.Abs(exp); i++)
		{
			result *= fp1;
		}

		if (exp < 0)
		{
			if (result != (FixedPoint)0)
			{
				result = ((FixedPoint)1) / result;
			}
		}

		return result;
	}

	//Unary Operators
	public static FixedPoint operator -(FixedPoint fp1)
	{
		return FixedPoint.DirectIntToFixed(fp1.m_value * -1);
	}
	public static FixedPoint operator ++(FixedPoint fp1)
	{
		// ++ and -- step by one whole unit (65536 raw) and return a new instance.
		return FixedPoint.DirectIntToFixed(fp1.m_value + FixedPoint.one);
	}
	public static FixedPoint operator --(FixedPoint fp1)
	{
		return FixedPoint.DirectIntToFixed(fp1.m_value - FixedPoint.one);
	}

	public override bool Equals(object obj)
	{
		if (System.Object.ReferenceEquals(this, obj)) { return true; }
		if (System.Object.ReferenceEquals(this, null)) { return false; }
		if (System.Object.ReferenceEquals(obj, null)) { return false; }
		FixedPoint objAsFixedPoint = obj as FixedPoint;
		if (System.Object.ReferenceEquals(objAsFixedPoint, null)) { return false; }

		return (objAsFixedPoint.m_value == this.m_value);
	}

	public override int GetHashCode()
	{
		return m_value.GetHashCode();
	}

	//To convert exactly as is without shifting
	private static FixedPoint DirectIntToFixed(int value)
	{
		// The object initializer stores the argument as the raw value, so callers pass an
		// already-scaled number.
		return new FixedPoint{ m_value = value };
	}
	private static FixedPoint DirectLongToFixed(long value)
	{
		// The long is cast to int after the caller's shift, dropping any high bits.
		return new FixedPoint{ m_value = (int)value };
	}
	#endregion

	public static implicit operator FixedPoint(int value)
	{
		return new FixedPoint(value);
	}
	public static implicit operator FixedPoint(float value)
	{
		return new FixedPoint(value);
	}
	public static implicit operator FixedPoint(double value)
	{
		return new FixedPoint(value);
	}
	/// <summary>
	/// Parses with float.Parse and the invariant culture, then converts through the float path, so
	/// it truncates like the float constructor.
	/// </summary>
	public static FixedPoint Parse(string floatString)
	{
		// We use parse since it is deterministic while toString is not
		return float.Parse(floatString, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static explicit operator float(FixedPoint value)
	{
		return value.ToFloat();
	}

	public static explicit operator double(FixedPoint value)
	{
		return value.ToDouble();
	}

	public static implicit operator string(FixedPoint value)
	{
		return value.ToString();
	}

	//Conversion functions
	public int FloorToInt()
	{
		// An arithmetic right shift floors toward negative infinity, e.g. -1.5 (-98304) gives -2.
		return m_value >> SHIFT_AMOUNT; //best to shift first to save a bit of extra accuracy and avoids a division since shifting is a floor
	}
	public static int FloorToInt( FixedPoint n )
	{
		return n.FloorToInt();
	}

	public int RoundToInt()
	{
		// E.g. 1.75 (114688) + 32767 = 147455, which shifts to 2; -0.25 (-16384) + 32767 shifts to
		// 0.
		return (m_value + half-1) >> SHIFT_AMOUNT; //Shifting is a floor, so add a little to shift farther
	}
	public static int RoundToInt( FixedPoint n )
	{
		return n.RoundToInt();
	}

	public int CeilToInt()
	{
		// Adding one raw unit short of a whole lifts any fraction to the next integer. E.g. 1.25
		// (81920) + 65535 = 147455, which gives 2, while 2.0 stays 2.
		return (m_value + one-1) >> SHIFT_AMOUNT; //Shifting is floor, so one is just enough to always shift 1 extra
	}
	public static int CeilToInt( FixedPoint n )
	{
		return n.CeilToInt();
	}

	public float ToFloat()
	{
		return m_value == 0 ? 0 : ((float)m_value / one);
	}
	public double ToDouble()
	{
		return m_value == 0 ? 0 : ((double)m_value / one);
	}
	public int ToGameLoops()
	{
		// Flooring drops fractions of a loop, e.g. 1.0 gives 16 loops and GameLoopsToTime(16)
		// gives back 1.0.
		return m_value >> GAME_LOOP_CONVERT_SHIFT_AMOUNT;
	}
	public static int ToGameLoops(FixedPoint n)
	{
		return n.ToGameLoops();
	}
	public static FixedPoint GameLoopsToTime(int loops)
	{
		return FixedPoint.DirectIntToFixed(loops << GAME_LOOP_CONVERT_SHIFT_AMOUNT);
	}

	// Overriding default ToString and I'll do it by rounding to X decimal places for the string conversion
	private static readonly int STRING_DECIMAL_PLACES = 6;
	public override string ToString()
	{
		// Goes through float and rounds to six decimals, so the text shows float precision rather
		// than every raw bit. The overloads below round the same way and then apply the caller's
		// format.
		return Math.Round(m_value == 0 ? 0 : ((float)m_value / one), STRING_DECIMAL_PLACES, MidpointRounding.AwayFromZero).ToString();
	}
	public string ToString(IFormatProvider provider)
	{
		return Math.Round(m_value == 0 ? 0 : ((float)m_value / one), STRING_DECIMAL_PLACES, MidpointRounding.AwayFromZero).ToString(provider);
	}
	public string ToString(string format, IFormatProvider provider)
	{
		return Math.Round(m_value == 0 ? 0 : ((float)m_value / one), STRING_DECIMAL_PLACES, MidpointRounding.AwayFromZero).ToString(format, provider);
	}

	//Calculation Helpers
	public void FastAdd(FixedPoint fp)
	{
		// These helpers change this object's raw value and allocate nothing, so every holder of
		// this instance sees the change.
		this.m_value += fp.m_value;
	}

	public void FastSubtract(FixedPoint fp)
	{
		this.m_value -= fp.m_value;
	}

	public void FastMultiply(FixedPoint fp)
	{
		long thisLong = this.m_value;
		long fpLong = fp.m_value;
		// Uses the same long multiply and 16-bit shift as operator *, written back into this
		// instance.
		this.m_value = (int)((thisLong * fpLong) >> SHIFT_AMOUNT);
	}

	public FixedPoint Sqrt()
	{
		if (m_value == 0) { return (FixedPoint)0; }
		if (m_value < 0) { Debug.Log("ERROR Sqrt of negative number will produce undesired results"); }

		// Newton iteration on the raw integer: it starts from m_value/2 + 1, averages the guess
		// with m_value/guess, and stops once the guess no longer decreases, leaving
		// floor(sqrt(m_value)).
		int nextNumber = (this.m_value >> 1) + 1; //shift by 1 means divide by 2, plus 1
		int result = (nextNumber + this.m_value / nextNumber) >> 1; // shift by 1 means divide by 2
	
		while (result < nextNumber)
		{
			nextNumber = result;
			result = (nextNumber + this.m_value / nextNumber) >> 1; // shift by 1 means divide by 2
		}

		// sqrt(v * 2^16) is sqrt(v) * 2^8, so the integer root is shifted by 8 to restore the
		// scale. E.g. 4.0 (262144) has root 512, and 512 << 8 = 131072, which is 2.0. The low 8
		// fraction bits are always zero.
		return FixedPoint.DirectIntToFixed(nextNumber << (SHIFT_AMOUNT / 2));
	}
	public static FixedPoint Sqrt(FixedPoint n)
	{
		return n.Sqrt();
	}

	public FixedPoint Abs()
	{
		// Always returns a new instance, unlike FastAbs, which returns n itself when n is not
		// negative.
		return (m_value < 0) ? FixedPoint.DirectIntToFixed(-m_value) : FixedPoint.DirectIntToFixed(m_value);
	}
	public static FixedPoint Abs(FixedPoint n)
	{
		return n.Abs();
	}
	public static FixedPoint FastAbs(FixedPoint n)
	{
		if (n.m_value >= 0)
		{
			return n;
		}
		return FixedPoint.DirectIntToFixed(-n.m_value);
	}

	public static FixedPoint Lerp(FixedPoint start, FixedPoint end, FixedPoint percent)
	{
		if (percent.m_value >= one)
		{
			return end;
		}

		if (percent.m_value <= 0)
		{
			return start;
		}

		return start + percent * (end - start);
	}

	public static FixedPoint Min(FixedPoint fp1, FixedPoint fp2)
	{
		// On ties, Min and Max both return the first argument.
		return (fp1 <= fp2) ? fp1 : fp2;
	}

	public static FixedPoint Max(FixedPoint fp1, FixedPoint fp2)
	{
		return (fp1 >= fp2) ? fp1 : fp2;
	}

	public static FixedPoint Clamp(FixedPoint value, FixedPoint min, FixedPoint max)
	{
		// If min is above max, the result is max.
		return Min(Max(value, min), max);
	}

	/// <summary>
	/// Sin constants: 4/pi and -4/pi^2 for the parabola, and 0.218 as the weight of the refinement
	/// step.
	/// </summary>
	static readonly FixedPoint piSq = pi ^ 2;
	static readonly FixedPoint sinConstB = (FixedPoint)4 / pi;
	static readonly FixedPoint sinConstC = (FixedPoint)(-4) / piSq;
	static readonly FixedPoint sinConstP = (FixedPoint)0.218f;

	//Sin rolls over at step=2PI which is slightly below 7 (7/PI or 22/7)
	static public FixedPoint Sin(FixedPoint theta)
	{
		// A negative remainder lies in (-2pi, 0), and adding one 2pi moves it into [0, 2pi).
		theta %= pi2;
		if (theta < (FixedPoint)0) { theta += pi2; }

		//Logic to know if we're in front or back half of sine wave
		bool backHalf = false;
		if (theta > pi)
		{
			backHalf = true;
			// Sine on (pi, 2pi) is the negative of sine on (0, pi), so only the first half is
			// approximated and the sign is flipped at the end.
			theta -= pi;
		}

		//this is an optimized parabola equation (Bhaskara) and apparently smoother than Taylor series
		//x = 4/PI * theta - 4/(PI*PI) * theta * |theta|
		FixedPoint x = ((sinConstB * theta + sinConstC * theta * theta.Abs()));

		//this algo from: http://devmaster.net/posts/9648/fast-and-accurate-sine-cosine
		//x = 0.225f * x * (|x|-1) + x;
		x = ((sinConstP * ((x * x.Abs()) - x)) + x);

		// E.g. theta = pi/2: the parabola gives 2 - 1 = 1, and the refinement 0.218*(1*1 - 1) + 1
		// keeps 1.
		return backHalf ? -x : x;
	}

	static public FixedPoint Cos(FixedPoint theta)
	{
		// Uses cos(t) = sin(t + pi/2).
		return Sin(theta + pi / (FixedPoint)2);
	}

	static readonly FixedPoint ConstA = pi / (FixedPoint)4;
	static readonly FixedPoint ConstC = new FixedPoint(0.1963f);
	static readonly FixedPoint ConstD = new FixedPoint(0.9817f);
	static public FixedPoint Atan2(FixedPoint y, FixedPoint x)
	{
		// 3pi/4 is the base angle for the x < 0 half-plane; ConstA (pi/4) serves x >= 0.
		FixedPoint ConstB = ConstA * 3;

		//Algorithm from link: http://dspguru.com/dsp/tricks/fixed-point-atan2-with-self-normalization

		FixedPoint absy = y.Abs();
		FixedPoint r = new FixedPoint();

		FixedPoint denominator = x + absy;
		if (x >= (FixedPoint)0)
		{
			// With x >= 0, x + |y| is zero only when both are zero.
			if (denominator == (FixedPoint)0) { return (FixedPoint)0; }	//I'm guess 0 at infinity like in tan stuff

			// temp lies in [-1, 1], and the cubic maps it to an angle. E.g. x=1, y=0 gives temp 1
			// and 0.1963 - 0.9817 + 0.7854, about 0.
			FixedPoint temp = (x - absy) / denominator;
			r = (ConstC * temp * temp * temp) - (ConstD * temp) + ConstA;
		}
		else
		{
			// For x < 0, |y| - x is positive, so this cannot divide by zero, and the quotient
			// again stays in [-1, 1].
			FixedPoint temp = denominator / (absy - x);
			r = (ConstC * temp * temp * temp) - (ConstD * temp) + ConstB;
		}

		// The approximation works on |y|, so the sign of y is put back, giving results within
		// about [-pi, pi].
		return (y < (FixedPoint)0) ? -r : r;
	}

	public static FixedPoint Atan2(FVector2 v)
	{
		// Takes y before x, matching the two-argument form.
		return FixedPoint.Atan2(v.y, v.x);
	}
}
