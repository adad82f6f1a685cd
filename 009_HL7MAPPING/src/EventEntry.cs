namespace HL7MAPPING
{
    /// <summary>
    /// An event type found in the rules file under a direction, and whether its rules are enabled.
    /// </summary>
    public class EventEntry
    {
        private RulesDirection _Direction;
        public RulesDirection Direction
        {
            get { return _Direction; }
        }

        private string _EventType;
        public string EventType
        {
            get { return _EventType; }
        }

        private bool _Enabled;
        public bool Enabled
        {
            get { return _Enabled; }
        }

        public EventEntry(RulesDirection Direction, string EventType, bool Enabled)
        {
            _Direction = Direction;
            _EventType = EventType;
            _Enabled = Enabled;
        }
    }
}
