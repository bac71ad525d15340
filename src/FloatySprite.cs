/*
 * A floaty drawn as a packed sprite; it takes its height from the sprite, and colour and alpha
 * changes go to that sprite.
 */
using UnityEngine;

public class FloatySprite : Floaty
{
	public struct SpriteSettings
	{
		public FloatySprite FloatySpritePrefab;

		public Settings Settings;
	}

	public PackedSpriteEx Sprite;

	public void ConfigureSprite(SpriteSettings settings)
	{
		// Height is set before ConfigureFloaty, ready for addFloaty's overlap check.
		m_height = Sprite.height;
		ConfigureFloaty(settings.Settings);
	}

	protected override void configureColor(Color color)
	{
		Sprite.ColorableSetColor(color);
	}

	public override void FadableSetAlpha(float alpha)
	{
		base.FadableSetAlpha(alpha);
		Sprite.FadableSetAlpha(alpha);
	}
}
