using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial of the game in play: the tips it holds and which of them the player has been
/// through.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public enum Id
    {
        DungeonFollowerDeath,
        DungeonHeal,
        Inventory,
        InventoryShortcut,
        SpellbookTab,
        Spellbook,
        Avatar,
        AvatarStats,
        Attributes,
        SpellPoints,
        SpellTree,
        TravelGate,
    }

    /// <summary>
    /// Shown the first time a follower falls in a dungeon.
    /// </summary>
    public DialogPrototype DialogDungeonFollowerDeath;

    /// <summary>
    /// Points at a full-heal item when the player's health runs low.
    /// </summary>
    public LocalizedText MessageDungeonHeal;

    /// <summary>
    /// Said by the town's travel gate once it leads somewhere.
    /// </summary>
    public LocalizedText MessageTravelGate;

    /// <summary>
    /// The tips of the player's panels: the backpack, the shortcut bar, the spellbook's tab and
    /// the spellbook, the character panel, its stats and attributes, and spell points in each
    /// mode.
    /// </summary>
    public LocalizedText MessageInventory;
    public LocalizedText MessageInventoryShortcut;
    public LocalizedText MessageSpellbookTab;
    public LocalizedText MessageSpellbook;
    public LocalizedText MessageAvatar;
    public LocalizedText MessageAvatarStats;
    public LocalizedText MessageAttributes;
    public LocalizedText MessageSpellPointsStoryMode;
    public LocalizedText MessageSpellPointsGauntletMode;

    private List<TutorialTask> m_tasks = new List<TutorialTask>();

    private HashSet<Id> m_completed = new HashSet<Id>();

    /// <summary>
    /// Null when the game was made without a tutorial.
    /// </summary>
    public static Tutorial Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.Tutorial : null;
        }
    }

    /// <summary>
    /// Saves or loads which tips the player has been through.
    /// </summary>
    public bool Transfer(AssemblyCSharp.Archive archive)
    {
        List<Id> completed = new List<Id>(m_completed);
        int count = completed.Count;
        archive.TransferInt(ref count);
        if (archive.IsRead())
        {
            m_completed.Clear();
        }
        for (int i = 0; i < count; i++)
        {
            int id = archive.IsWrite() ? (int)completed[i] : 0;
            archive.TransferInt(ref id);
            if (archive.IsRead())
            {
                m_completed.Add((Id)id);
            }
        }
        return true;
    }

    public bool HasCompleted(Id id)
    {
        return m_completed.Contains(id);
    }

    /// <summary>
    /// Marks the tip done, or, with completed false, to be done again. A done tip leaves the
    /// queue, and the next one shows.
    /// </summary>
    public void Complete(Id id, bool completed = true)
    {
        if (completed)
        {
            m_completed.Add(id);
            int index = findTask(id);
            if (index >= 0)
            {
                m_tasks.RemoveAt(index);
                if (index == 0)
                {
                    showCurrent();
                }
            }
        }
        else
        {
            m_completed.Remove(id);
        }
    }

    public bool IsTaskCurrentOrQueued(Id id)
    {
        return findTask(id) >= 0;
    }

    /// <summary>
    /// Queues a tip that is not done yet and not queued already; tips show one at a time, in
    /// order. A tip is done when the player dismisses it, or, with ManualComplete, when the game
    /// completes it.
    /// </summary>
    public void QueueMessage(Id id, TutorialMessage.MessageSettings settings, TutorialTask.Flag flags)
    {
        if (HasCompleted(id) || IsTaskCurrentOrQueued(id))
        {
            return;
        }
        m_tasks.Add(new TutorialTask { Id = id, Settings = settings, Flags = flags });
        if (m_tasks.Count == 1)
        {
            showCurrent();
        }
    }

    /// <summary>
    /// The index of the tip's task in the queue, or -1.
    /// </summary>
    private int findTask(Id id)
    {
        for (int i = 0; i < m_tasks.Count; i++)
        {
            if (m_tasks[i].Id == id)
            {
                return i;
            }
        }
        return -1;
    }

    private void showCurrent()
    {
        if (m_tasks.Count == 0)
        {
            return;
        }
        TutorialTask task = m_tasks[0];
        Debug.Log("Tutorial: " + ((task.Settings.Text != null) ? task.Settings.Text.Translate() : task.Id.ToString()));
        if ((task.Flags & TutorialTask.Flag.ManualComplete) == 0)
        {
            InputManager.Instance.WaitForAnyInput(onDismissed, task, InputManager.WaitTrigger.Release);
        }
    }

    /// <summary>
    /// Drops the queued tips, the one showing too, as play ends; none of them is done, so each
    /// shows again when its panel next opens.
    /// </summary>
    public void ClearQueue()
    {
        m_tasks.Clear();
        InputManager.Instance.WaitForAnyInputCancel(onDismissed);
    }

    private void onDismissed(InputEvent inputEvent, object param)
    {
        Complete(((TutorialTask)param).Id, true);
    }
}
