namespace IHL7
{
	/// <summary>
	/// Interface for HL7Flavor, which describes
	///  a version of HL7 messages to be used.
	/// </summary>
	public interface IFlavor
	{
		/// <summary>
		/// This function factory constructs a new message 
		/// for the flavor object and returns the constructed object 
		/// to the caller.
		/// </summary>
		IMessage CreateMessage();
		
	    /// <summary>
	    /// Reloads HL7 message (events and segments) structure.
	    /// </summary>
		void ReloadStructure();
		
	
	}
}
