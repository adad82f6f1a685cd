namespace HL7MAPPING
{
    /// <summary>
    /// A sample message file kept with the rules of an event type; one of them is the active one.
    /// </summary>
    public class OpenedMessageFile
    {
        private string _PathToFile;
        public string PathToFile
        {
            get { return _PathToFile; }
        }

        private bool _IsActive;
        public bool IsActive
        {
            get { return _IsActive; }
            set { _IsActive = value; }
        }

        public OpenedMessageFile(string PathToFile, bool IsActive)
        {
            _PathToFile = PathToFile;
            _IsActive = IsActive;
        }
    }
}
