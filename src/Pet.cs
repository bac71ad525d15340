/*
 * Marks a follower as a pet, draws its names from the pet name set, and reads roster fields stored
 * by older save versions.
 */
using System;
using AssemblyCSharp;

public class Pet : Follower
{
	public AppSettings.BackerFlag BackerFlagOnly;
	public override bool IsPet
	{
		get
		{
			return true;
		}
	}
	public override bool Transfer(Archive archive)
	{
		if (!base.Transfer(archive))
		{
			return false;
		}
		// Older saves kept these fields here, while newer ones transfer them in Follower.Transfer,
		// so they are never read twice.
		if (archive.Version < SaveGameVersion.FollowerRecruits)
		{
			archive.TransferDateTime(ref m_addedToRosterTime);
			bool isDead = TestStatus(Actor.Status.Dead);
			archive.TransferBool(ref isDead);
			SetStatus(Actor.Status.Dead, isDead);
			archive.TransferBool(ref m_restartRecoveryOnTownLoad);
		}
		return true;
	}
	protected override AutoSavedLocalizedTextSet getNames()
	{
		return QuestManager.Instance.AllFollowerPetNames;
	}
}
