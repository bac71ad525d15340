/*
 * Shows a player's available spell points and, while any remain, pulses the spell tree button and
 * shows the level-up text. SetSubject moves property listening from the old player to the new one,
 * and every change to SpellPointsAvailable reruns updateDetails. When OpensSpellTree is set, the
 * component hides itself unless there is a player who can upgrade spells from the avatar UI.
 * OnSpellTree closes the dual window and opens the spell tree with that window's settings.
 */
using UnityEngine;
using AssemblyCSharp;

public class SpellPointsUI : MonoBehaviour, IPropertyListener
{
    public UIButtonEx ButtonSpellTree;
    public SpriteTextEx TextSpellPoints;
	public SpriteTextEx TextLevelUp;
	public LocalizedText LocSpellPoints;
	public bool OpensSpellTree;
	public bool HideZeroSpellPointValue = true;

	Player m_subject;

	public void SetSubject(Player player)
	{
		// Returning early on the same player skips both the re-registration and the refresh.
		if(m_subject == player)
		{
			return;
		}
		
		if(m_subject != null)
			m_subject.Properties.AddOrRemoveListener(this, false);
			
		m_subject = player;
		if(m_subject != null)
			m_subject.Properties.AddOrRemoveListener(this, true);
			
		updateDetails();
	}
	
	public void OnPropertyChanged(PropertyChange change)
	{
		switch(change.PropertyDef.Enum)
		{
			case Property.SpellPointsAvailable:
				updateDetails();
				break;
		}
	}
  
	void updateDetails()
	{
		bool enableOurself = true;
		if(OpensSpellTree)
		{
			if(m_subject == null || !m_subject.CanUpgradeSpellsViaAvatarUI())
			{
				enableOurself = false;
			}
		}
		
		gameObject.SetActive(enableOurself);
		
		// With no subject the count is 0, so the points text hides when HideZeroSpellPointValue is
		// set and the level-up visuals turn off.
		int available = m_subject != null ? m_subject.Properties.GetInt(Property.SpellPointsAvailable) : 0;
		TextSpellPoints.Text = StringConstruction.Replace(StringConstruction.Token.Value, available.ToIntDisplayString(), LocSpellPoints.Translate());
		
		if(HideZeroSpellPointValue)
		{
			TextSpellPoints.gameObject.SetActive(available > 0);
		}
		showLevelUpVisuals(available > 0);
	}

	public void OnSpellTree()
	{
		SpellTreeUI spellTree = SpellTreeUI.Instance;
		if(spellTree != null && OpensSpellTree)
		{
			// The current settings are captured before Close and then handed to the spell tree.
			DualWindowUI.Settings dwSettings = DualWindowUI.Instance.CurrentSettings;
			 
			DualWindowUI.Instance.Close(DualWindowUI.CloseFlag.OpeningNewUI);
			spellTree.SpellTreeOpen(dwSettings);
		}
	}

	void showLevelUpVisuals(bool enabled)
	{
		if(ButtonSpellTree != null)
		{
			ButtonSpellTree.EnablePulse(enabled, true); 
		}
		
		if(TextLevelUp != null)
		{
			TextLevelUp.gameObject.SetActive(enabled);
		}
	}
} // SpellPointsUI
