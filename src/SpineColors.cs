using Spine;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tint colors for tagged character body parts.
/// </summary>
public class SpineColors : MonoBehaviour
{
	// Tag describing the color entry
	public enum ColorTag : int
	{
		/// <summary>
		/// Unity stores enum fields by number, so existing values must never change or be reused.
		/// Otherwise saved colors move to other parts. Zero is the default for an unset field.
		/// </summary>
		Invalid = 0,
		ColorHelmA = 100,
		ColorHelmB = 200,
		ColorScarfA = 300,
		ColorScarfB = 400,
		ColorChestA = 500,
		ColorChestB = 600,
		ColorBibA = 700,
		ColorBibB = 800,
		ColorBeltA = 900,
		ColorBeltB = 1000,
		ColorSkirtA = 1100,
		ColorSkirtB = 1200,
		ColorLegA = 1300,
		ColorLegB = 1400,
		ColorFootA = 1500,
		ColorFootB = 1600,
		ColorArmA = 1700,
		ColorArmB = 1800,
		ColorShoulderA = 1900,
		ColorShoulderB = 2000,
		ColorEyeA = 2100,
		ColorEyeB = 2200,
		ColorMouthA = 2300,
		ColorMouthB = 2400,
		ColorHandA = 2500,
		ColorHandB = 2600,
		ColorBodyA = 2700,
		ColorBodyB = 2800
		// Add new tags here, whenever required
	}

	// Colors to apply
	[System.Serializable]
	public class ColorEntry
	{
		// Tags that will receive this color
		public List<ColorTag> Tags;
		// Color tint that will be applied to the attachment
		public Color Color;
	}
	/// <summary>
	/// One tag may appear in several entries.
	/// </summary>
	public List<ColorEntry> Colors;

	// Whether this skin bundle ties to txt files to restrict the allowable colors for this skin.
	// If so, this will be enforced at runtime
	public bool SkinRestricted;
}
