/*
 * Treats a list of packed sprites as one fadable icon. Color and alpha go to every non-null image,
 * alpha is read back from the first non-null image, and bounds come only from the separate bounds
 * image.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

public class DialogNextIcon : MonoBehaviour, IFadable
{
	public List<PackedSpriteEx> Images;
	public PackedSpriteEx BoundsImage;
	public Vector3 PositionOffset;

	public void SetColor(Color color)
	{
		for(int i = 0; i < Images.Count; i++)
		{
			PackedSpriteEx image = Images[i];
			if(image != null)
			{
				image.ColorSetColorNoAlpha(color);
			}
		}
	}

	public Bounds LocalBounds()
	{
		Bounds bounds = new Bounds();
		if(BoundsImage != null)
		{
			bounds = bounds.EncapsulateNonZero(BoundsImage.LocalBounds());
		}

		return bounds;
	}

	#region IFadable

	public void FadableSetAlpha(float alpha)
	{
		for(int i = 0; i < Images.Count; i++)
		{
			PackedSpriteEx image = Images[i];
			if(image != null)
			{
				image.FadableSetAlpha(alpha);
			}
		}
	}

	/// <summary>
	/// Returns the alpha of the first non-null image, or 0 when the list is empty or holds only
	/// nulls.
	/// </summary>
	public float FadableGetAlpha()
	{
		for(int i = 0; i < Images.Count; i++)
		{
			PackedSpriteEx image = Images[i];
			if(image != null)
			{
				return image.FadableGetAlpha();
			}
		}

		return 0.0f;
	}

	#endregion
}
