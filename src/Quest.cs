/// <summary>
/// A task the player has taken on.
/// </summary>
public class Quest
{
    /// <summary>
    /// Identifies one quest for the whole game. Invalid (0) stands for none.
    /// </summary>
    public enum IID
    {
        Invalid = 0,
    }

    public IID Id;

    /// <summary>
    /// The name the quest gives the actor it is about; null when it names none.
    /// </summary>
    public LocalizedText TargetName;

    public string GetTargetName()
    {
        return (TargetName != null) ? TargetName.Translate() : null;
    }

    /// <summary>
    /// Something that happened that quests may count: sent to a player's quests.
    /// </summary>
    public class Event
    {
        public enum Id
        {
            PlayerSkillCompleted,
        }

        public Event(Id id, Player player)
        {
            EventId = id;
            Player = player;
        }

        public Id EventId { get; private set; }
        public Player Player { get; private set; }
        public AssemblyCSharp.Skill Skill { get; set; }
    }
}
