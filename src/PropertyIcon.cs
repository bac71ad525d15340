/*
 * Unity component implementing IFadable by passing alpha reads and writes to its Icon sprite.
 */
using UnityEngine;
using AssemblyCSharp;

public class PropertyIcon : MonoBehaviour, IFadable {
	public PackedSpriteEx Icon;
	public UIButtonEx HudIcon;

	public virtual void Start () {
	}

	public void FadableSetAlpha(float alpha)
	{
		// HudIcon's alpha is left unchanged here.
		Icon.FadableSetAlpha(alpha);
	}
	
	public float FadableGetAlpha()
	{
		return Icon.FadableGetAlpha();
	}
}
