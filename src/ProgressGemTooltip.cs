/*
 * Shows a centered quest-completed line for a progress gem, then a status line. The status reads
 * complete when the glyph is active in the hierarchy, ready at 100 percent, and otherwise gives
 * the percentage.
 */
using AssemblyCSharp;

public class ProgressGemTooltip : TooltipHandler
{
	public StoryProgress StoryProgress;

	protected override void loadTooltip( Tooltip tooltip)
	{
		base.loadTooltip( tooltip );
        
        if ( StoryProgress != null && StoryProgress.LocQuestCompleted != null )
		{
			tooltip.SetTextAlignment( SpriteTextEx.TextAlignment.Center );

			TooltipLine line = tooltip.AddTextLine( StoryProgress.LocQuestCompleted.Translate ( LocalizedText.TranslateFlag.None ) );
            line.SetLineAlignment(Tooltip.Alignment.Center);
			
			if ( StoryProgress.Glyph.gameObject.activeInHierarchy == true )
			{
				line = tooltip.AddTextLine( LocalizationManager.Instance.Complete.Translate ( LocalizedText.TranslateFlag.None ), TownManager.Instance.ColorProgressGemComplete );
            }
            else
			{
				float valueNormalized = StoryProgress.CalculateProgressValue();
				
				// The cast truncates, so 0.995 shows 99 and Ready appears only at 1.0 or more.
				// Values above 1 clamp to 100, and negative ones clamp to 0.
				int value = UnityEngine.Mathf.Clamp( (int)( valueNormalized * 100.0f), 0, 100);

				if ( value == 100 )
				{
					line = tooltip.AddTextLine( LocalizationManager.Instance.Ready.Translate ( LocalizedText.TranslateFlag.None ), TownManager.Instance.ColorProgressGemReady);
				}
				else
				{
					line = tooltip.AddTextLine( value.ToIntDisplayString( NumberExtensions.DisplayOption.Percentage), TownManager.Instance.ColorProgressGemNotReady);
				}
			}
            // Since line was reassigned, this centers the status line and not the first one.
            line.SetLineAlignment(Tooltip.Alignment.Center);
		}
	}
}
