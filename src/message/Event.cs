namespace message
{
    public class Event
    {
        // イベントメッセージID (SubForm.MakeEvent)
        public const int CUSTOM = 18;
        // イベントID (AppData.ExecEvent)
        public const int TYPE_OPEN_CHARACTER_LEVEL_UNLOCK_DIALOG = 22;
    }
}
