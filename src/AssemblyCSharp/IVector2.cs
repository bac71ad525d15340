/*
 * An integer grid point with component-wise addition and value equality, so it can serve as a hash
 * key; Zero is the origin.
 */
using System;

namespace AssemblyCSharp
{
	/// <summary>
	/// An integer grid coordinate.
	/// </summary>
	public struct IVector2 : IEquatable<IVector2>
	{
		public static IVector2 Zero = new IVector2(0, 0);

		public int X { get; private set; }
		public int Y { get; private set; }

		public IVector2(int x, int y) : this()
		{
			X = x;
			Y = y;
		}

		public static IVector2 operator +(IVector2 a, IVector2 b)
		{
			return new IVector2(a.X + b.X, a.Y + b.Y);
		}

		public bool Equals(IVector2 other)
		{
			return X == other.X && Y == other.Y;
		}

		public override bool Equals(object obj)
		{
			return obj is IVector2 && Equals((IVector2)obj);
		}

		public override int GetHashCode()
		{
			// Scaling X by 397 before the XOR keeps swapped points apart: (1, 2) hashes to 397 ^ 2
			// = 399 and (2, 1) to 794 ^ 1 = 795.
			return X * 397 ^ Y;
		}

		public override string ToString()
		{
			return "(" + X + ", " + Y + ")";
		}
	}
}
