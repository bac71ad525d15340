/*
 * A floaty drawn as sprite text, with its height measured from the rendered text.
 */
using AssemblyCSharp;
using UnityEngine;

public class FloatyText : Floaty
{
	public struct TextSettings
	{
		public string Text;

		public float TextSize;

		public SpriteTextEx.TextAlignment Alignment;

		public SpriteTextEx.TextAnchor Anchor;

		public Settings Settings;
	}

	public SpriteTextEx SpriteText;

	public override void OnReturningToPool()
	{
		// The text is cleared so a pooled instance shows no old string when it is reused.
		SpriteText.Text = string.Empty;
		base.OnReturningToPool();
	}

	public void ConfigureText(TextSettings settings)
	{
		SpriteText.SetTextAlignment(settings.Alignment);
		SpriteText.SetTextAnchor(settings.Anchor);
		SpriteText.Text = settings.Text;
		SpriteText.SetCharacterSize(settings.TextSize);
		// This measurement follows the alignment, anchor, text and size settings so the height
		// matches what will be drawn.
		m_height = SpriteText.DrawableLocalBounds().Height();
		ConfigureFloaty(settings.Settings);
	}

	protected override void configureColor(Color color)
	{
		SpriteText.ColorableSetColor(color);
	}

	public override void FadableSetAlpha(float alpha)
	{
		base.FadableSetAlpha(alpha);
		SpriteText.FadableSetAlpha(alpha);
	}
}
