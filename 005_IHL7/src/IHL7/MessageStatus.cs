namespace IHL7
{
    /// <summary>
    /// Values start at 1, so the default 0 is not a named status.
    /// </summary>
    public enum MessageStatus
    {
		Inserted = 1,
        Ready = 2,
        Error = 3,
        Processing = 4,
        Done = 5,		
		Failed = 6
    };
}
