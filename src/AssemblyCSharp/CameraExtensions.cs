using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Reference counting for cameras that are on only while something needs them: the first
	/// AddRef switches the camera on, and the last ReleaseRef puts it back as it was before.
	/// </summary>
	public static class CameraExtensions
	{
		private class Refs
		{
			public int Count;
			public bool WasEnabled;
		}

		private static Dictionary<Camera, Refs> s_refs = new Dictionary<Camera, Refs>();

		public static void AddRef(this Camera camera)
		{
			Refs refs;
			if (!s_refs.TryGetValue(camera, out refs))
			{
				refs = new Refs();
				refs.WasEnabled = camera.enabled;
				s_refs.Add(camera, refs);
			}
			refs.Count++;
			camera.enabled = true;
		}

		/// <summary>
		/// A release with no reference held is logged and ignored.
		/// </summary>
		public static void ReleaseRef(this Camera camera)
		{
			Refs refs;
			if (!s_refs.TryGetValue(camera, out refs))
			{
				Debug.LogError("Releasing a camera that holds no reference " + camera);
				return;
			}
			refs.Count--;
			if (refs.Count == 0)
			{
				camera.enabled = refs.WasEnabled;
				s_refs.Remove(camera);
			}
		}
	}
}
