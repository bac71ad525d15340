/*
 * Runs a quest action when its mode flags and conditions allow, and chains follow-up actions.
 * TryAction checks the story and gauntlet flags and each condition, calls the subclass's
 * doTryAction and records one-shot actions with the quest. On completion it calls OnComplete,
 * which tries NextActionPrefab with the same quest and event.
 */
using System.Collections.Generic;
using AssemblyCSharp;

public abstract class QuestAction : ArchivePrefabComponent
{
    public enum Result
    {
        Ignored,
        Complete,
        Running,
    }
    
    public bool OneShot;
    public bool AllowStoryMode = true;
    public bool AllowGauntletMode = true;
    public List<QuestCondition> Conditions;
    public QuestAction NextActionPrefab;

    /// <summary>
    /// A null Conditions list means no conditions; the first failing condition returns Ignored
    /// without testing the rest or calling doTryAction.
    /// </summary>
    public Result TryAction(Quest quest, Quest.Event questEvent)
    {
        if (!AllowStoryMode && GameSettings.Instance.IsStory)
        {
            return Result.Ignored;
        }

        if (!AllowGauntletMode && GameSettings.Instance.IsGauntlet)
        {
            return Result.Ignored;
        }

        if (Conditions != null)
        {
            for (int i = 0; i < Conditions.Count; i++)
            {
                var questCondition = Conditions[i];
                if (!questCondition.TestCondition(quest, questEvent))
                {
                    return Result.Ignored;
                }
            }
        }
        var actionResult = doTryAction(quest, questEvent);
        if (actionResult == Result.Complete || actionResult == Result.Running)
        {
            // A one-shot action is recorded on Running as well as on Complete; an Ignored result
            // records nothing.
            if (OneShot)
            {
                quest.RecordExecutedAction(this);
            }
            if (actionResult == Result.Complete)
            {
                OnComplete(quest, questEvent);
            }
        }
        return actionResult;
    }

    protected abstract Result doTryAction(Quest quest, Quest.Event questEvent);
    
    public virtual void OnComplete(Quest quest, Quest.Event questEvent)
    {
        if (NextActionPrefab != null)
        {
            // The next action passes through its own TryAction checks, and its result is dropped.
            NextActionPrefab.TryAction(quest, questEvent);
        }
    }
}
