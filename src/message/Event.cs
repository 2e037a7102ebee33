/*
 * Integer constants for event message IDs and event types, shared across classes.
 */
namespace message
{
    public class Event
    {
        // イベントメッセージID (SubForm.MakeEvent)
        public const int CUSTOM = 18;
        public const int NEW_CHIP = 33;
        public const int NEW_CAR = 34;
        // イベントID (AppData.ExecEvent)
        public const int TYPE_OPEN_CHARACTER_LEVEL_UNLOCK_DIALOG = 24;
    }
}
