/// <summary>
/// A quest action that completes its quest.
/// </summary>
public class CompleteQuestAction : QuestAction
{
    protected override Result doTryAction(Quest quest, Quest.Event questEvent)
    {
        quest.IsComplete = true;
        return Result.Complete;
    }
}
