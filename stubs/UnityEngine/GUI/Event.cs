// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // The GUI event being processed. No input comes in and nothing is drawn, so the current
    // event is always a layout pass, never a repaint.
    public class Event
    {
        static readonly Event s_Current = new Event();

        public static Event current { get { return s_Current; } }

        public EventType type { get; set; } = EventType.Layout;
    }
}
