using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// What the town asks of the player: spells, levelling up, the dialogs read and the next recruit,
/// who joins the party as the player leaves for a dungeon.
/// </summary>
public partial class Player
{
    private HashSet<DialogPrototype> m_readDialogs = new HashSet<DialogPrototype>();
    private IID m_nextRecruitId;

    /// <summary>
    /// The follower of the roster chosen to join next; Invalid for none.
    /// </summary>
    public IID NextRecruitId { get { return m_nextRecruitId; } }

    /// <summary>
    /// Null clears the choice.
    /// </summary>
    public void SetNextRecruit(Follower follower)
    {
        m_nextRecruitId = (follower != null) ? follower.Id : IID.Invalid;
    }

    /// <summary>
    /// The next recruit leaves the roster for the party, unless it is still recovering there.
    /// </summary>
    public void JoinNextRecruit()
    {
        Inventory roster = GetInventoryById(Inventory.Id.FollowerRoster);
        Inventory party = PlayerInventories.Followers;
        if (roster == null || party == null)
        {
            return;
        }
        foreach (Actor actor in roster.EnumerateActors())
        {
            Follower follower = actor as Follower;
            if (follower == null || follower.Id != m_nextRecruitId)
            {
                continue;
            }
            if (follower.RecoveryTimeRemaining > System.TimeSpan.Zero)
            {
                Debug.LogFormat("{0} is still recovering: {1:mm\\:ss} left", follower.TranslateDisplayName(), follower.RecoveryTimeRemaining);
            }
            else if (follower.ChangeInventoryLocation(new InventoryLocation(party, -1)))
            {
                Debug.Log(follower.TranslateDisplayName() + " joins " + TranslateDisplayName());
            }
        }
    }

    public bool HasReadDialog(DialogPrototype dialog)
    {
        return m_readDialogs.Contains(dialog);
    }

    /// <summary>
    /// Told when the player has been through every line of the dialog.
    /// </summary>
    public void MarkDialogRead(DialogPrototype dialog)
    {
        m_readDialogs.Add(dialog);
    }

    /// <summary>
    /// Saves or loads the dialogs the player has read.
    /// </summary>
    private bool transferReadDialogs(Archive archive)
    {
        return archive.TransferPrefabReferences(m_readDialogs);
    }

    /// <summary>
    /// The player's spell made from the prefab, in any of the player's inventories, or null.
    /// </summary>
    public Spell GetSpell(Spell spellPrefab)
    {
        if (Inventories == null)
        {
            return null;
        }
        foreach (Actor actor in Inventories.EnumerateActors(InventoryCollection.EnumerateOption.None))
        {
            Spell spell = actor as Spell;
            if (spell != null && spell.ParentPrefab == spellPrefab)
            {
                return spell;
            }
        }
        return null;
    }

    /// <summary>
    /// Makes the spell at rank 1 and puts it where the player's inventories take it. Unless the
    /// options say otherwise, its rank must not be above the player's and a spell point is spent.
    /// Null, with nothing spent, when it can't be had.
    /// </summary>
    public Spell AcquireSpell(Spell spellPrefab, AcquireSpellOption options)
    {
        bool spendPoint = (options & AcquireSpellOption.IgnoreSpellpoints) == 0;
        int points = Properties.GetInt(Property.SpellPointsAvailable);
        if (spendPoint && points < 1)
        {
            Debug.Log(TranslateDisplayName() + " has no spell point to learn " + spellPrefab.TranslateDisplayName());
            return null;
        }
        ActorSpec spec = new ActorSpec(spellPrefab);
        spec.Rank = 1;
        Spell spell = Create(spec, null) as Spell;
        if (spell == null)
        {
            return null;
        }
        spell.OnReady(false);
        if ((options & AcquireSpellOption.IgnoreRequirements) == 0 && spell.GetRankBase() > GetRank())
        {
            spell.Destroy();
            return null;
        }
        InventoryLocation location = (Inventories != null) ? Inventories.FindPickupLocation(spell, Inventory.FindLocationOption.None, InventoryLocation.Invalid) : InventoryLocation.Invalid;
        if (!location.IsValid() || !spell.ChangeInventoryLocation(location))
        {
            Debug.LogError("No room in " + this + " for spell " + spell);
            spell.Destroy();
            return null;
        }
        if (spendPoint)
        {
            Properties.SetInt(Property.SpellPointsAvailable, points - 1);
        }
        Debug.Log(TranslateDisplayName() + " learned " + spell.TranslateDisplayName());
        return spell;
    }

    /// <summary>
    /// Raises the spell's base rank by one for a spell point, as a level-up raises the player's;
    /// the spell's rank may not pass the player's, as when it is learned. False, with nothing
    /// spent, without a point or at that rank.
    /// </summary>
    public bool UpgradeSpell(Spell spell)
    {
        int points = Properties.GetInt(Property.SpellPointsAvailable);
        if (points < 1 || spell.GetRankBase() >= GetRank())
        {
            Debug.LogFormat("{0} can't upgrade {1}: {2} spell points, rank {3}", TranslateDisplayName(), spell.TranslateDisplayName(), points, spell.GetRankBase());
            return false;
        }
        spell.Properties.SetInt(Property.RankBase, spell.GetRankBase() + 1);
        Properties.SetInt(Property.SpellPointsAvailable, points - 1);
        Debug.Log(TranslateDisplayName() + " upgraded " + spell.TranslateDisplayName() + " to rank " + spell.GetRankBase());
        return true;
    }

    /// <summary>
    /// Raises the base rank by one and gives a spell point.
    /// </summary>
    public void LevelUp()
    {
        Properties.SetInt(Property.RankBase, GetRankBase() + 1);
        Properties.SetInt(Property.SpellPointsAvailable, Properties.GetInt(Property.SpellPointsAvailable) + 1);
        Debug.Log(TranslateDisplayName() + " reached rank " + GetRankBase());
    }
}
