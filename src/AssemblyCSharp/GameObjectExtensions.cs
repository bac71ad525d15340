using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Layer and clipping changes over a game object's hierarchy.
	/// </summary>
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Moves the object, and with recursive everything below it, to the layer. Returns the
		/// object's own layer from before, so a caller can switch it back.
		/// </summary>
		public static int SwitchToLayer(this GameObject gameObject, int layer, bool recursive = false)
		{
			int previous = gameObject.layer;
			gameObject.layer = layer;
			if (recursive)
			{
				Transform transform = gameObject.transform;
				for (int i = 0; i < transform.childCount; i++)
					transform.GetChild(i).gameObject.SwitchToLayer(layer, true);
			}
			return previous;
		}

		public static int SwitchToLayer(this GameObject gameObject, Render.Layer layer, bool recursive = false)
		{
			return gameObject.SwitchToLayer((int)layer, recursive);
		}

		/// <summary>
		/// Cuts every sprite and text in the hierarchy, inactive ones included, to the world
		/// rectangle. With clip false they show whole again and the rectangle is not used.
		/// </summary>
		public static void ClipHierarchy(this GameObject gameObject, bool clip, Rect3D worldRect = default(Rect3D))
		{
			foreach (SpriteRoot sprite in gameObject.GetComponentsInChildren<SpriteRoot>(true))
			{
				if (clip)
					sprite.ClippingRect = worldRect;
				sprite.Clipped = clip;
			}
			foreach (SpriteText text in gameObject.GetComponentsInChildren<SpriteText>(true))
			{
				if (clip)
					text.ClippingRect = worldRect;
				text.Clipped = clip;
			}
		}
	}
}
