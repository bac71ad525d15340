using System;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Turns a transform from StartRotation to EndRotation along the shortest arc, in world or
	/// local space. Value runs from 0 to 1 (eased).
	/// </summary>
	public class RotationTween : Tween
	{
		public enum Space
		{
			Global,
			Local
		}

		public struct RotationSettings
		{
			public Transform Transform;
			public Quaternion StartRotation;
			public Quaternion EndRotation;
			public Space Space;

			/// <summary>
			/// Duration, delay, ease and callbacks; ValueStart and ValueEnd are ignored.
			/// </summary>
			public Tween.Settings TweenSettings;
		}

		private RotationSettings m_rotationSettings;

		internal RotationTween(RotationSettings settings)
		{
			m_rotationSettings = settings;
		}

		/// <summary>
		/// A destroyed transform is left alone; the tween still runs its time and callbacks.
		/// </summary>
		protected override void applyValue()
		{
			Transform transform = m_rotationSettings.Transform;
			if (transform == null)
				return;

			Quaternion rotation = slerp(m_rotationSettings.StartRotation, m_rotationSettings.EndRotation, Value);
			if (m_rotationSettings.Space == Space.Global)
				transform.rotation = rotation;
			else
				transform.localRotation = rotation;
		}

		/// <summary>
		/// Spherical interpolation along the shorter arc; t outside [0, 1] carries on past the ends.
		/// </summary>
		private static Quaternion slerp(Quaternion a, Quaternion b, float t)
		{
			double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			double sign = 1.0;
			if (dot < 0.0)
			{
				dot = -dot;
				sign = -1.0;
			}

			double weightA;
			double weightB;
			if (dot > 0.9995)
			{
				// Nearly the same rotation: a straight blend, normalized below, is exact enough.
				weightA = 1.0 - t;
				weightB = t;
			}
			else
			{
				double angle = Math.Acos(dot);
				double sinAngle = Math.Sin(angle);
				weightA = Math.Sin((1.0 - t) * angle) / sinAngle;
				weightB = Math.Sin(t * angle) / sinAngle;
			}
			weightB *= sign;

			double x = weightA * a.x + weightB * b.x;
			double y = weightA * a.y + weightB * b.y;
			double z = weightA * a.z + weightB * b.z;
			double w = weightA * a.w + weightB * b.w;
			double length = Math.Sqrt(x * x + y * y + z * z + w * w);
			return new Quaternion((float)(x / length), (float)(y / length), (float)(z / length), (float)(w / length));
		}
	}
}
