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
		Failed = 6,
        // Outbound results, stored in the queue table: a sent row is done, a failed one is
        // retried as Error.
        Sent = Done,
        SentError = Error,
        MessageIsSaved = Sent,
        MessageNotSaved = SentError
    };
}
