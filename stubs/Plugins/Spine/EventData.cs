// Stand-in for the Spine runtime's EventData: the event as the skeleton defines it, by name.
namespace Spine
{
    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
