/*
 * Triangle value type that tests whether a 2D point lies inside by checking that the point sits on
 * the same side of all three edges.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	public struct Triangle2D
	{
		private Vector2 m_a;
		private Vector2 m_b;
		private Vector2 m_c;

		[Flags]
		private enum Status : int
		{
			None			= 0x0,
			Invalid			= 0x1
		}
		/// <summary>
		/// Only the validating constructor can set Invalid, and an invalid triangle contains no
		/// point.
		/// </summary>
		private Status m_status;

		public Triangle2D (Vector2 a, Vector2 b, Vector2 c)
		{
			m_a = a;
			m_b = b;
			m_c = c;

			m_status = Status.None;
		}

		public Triangle2D (Vector2 a, Vector2 b, Vector2 c, bool validate) : this (a, b, c)
		{
			if (validate)
			{
				// Unity's Vector2 equality is approximate, so nearly coincident vertices also
				// count as invalid.
				if (m_a == m_b || m_a == m_c || m_b == m_c)
				{
					m_status |= Status.Invalid;
				}
			}
		}

		private static float cross2D (Vector2 u, Vector2 v)
		{
			return u.y * v.x - u.x * v.y;
		}

		public bool Contains (Vector2 p)
		{
			if ((m_status & Status.Invalid) != 0)
			{
				return false;
			}

			float c1 = cross2D (p - m_a, m_b - m_a);
			float c2 = cross2D (p - m_b, m_c - m_b);
			// Matching signs work for either winding. A point on an edge line gives sign 0 and
			// fails unless all three are 0.
			if (Math.Sign (c1) != Math.Sign (c2))
			{
				return false;
			}
			float c3 = cross2D (p - m_c, m_a - m_c);
			if (Math.Sign (c1) != Math.Sign (c3))
			{
				return false;
			}

			return true;
		}
	}
}
