namespace IHL7
{
	/// <summary>
	/// Interface for an HL7 message.
	/// </summary>
	public interface IMessage
	{
		/// <summary>
		/// Writes an HL7 message to the given byte buffer.
		/// </summary>
		unsafe int WriteHL7Message(byte* data, int length);
		
		/// <summary>
		/// Write an xml document to the given byte buffer.
		/// </summary>
		unsafe int WriteXML(byte * data, int length);
		
		
		/// <summary>
		/// Write an xml document. Returns
		/// xml document as string.
		/// </summary>
		string WriteXML();

		/// <summary>
		/// Takes an event type string and returns the message structure for that event as XML text.
		/// </summary>
		string WriteMessageStructureToXML(string EvType);


		/// <summary>
		/// Debug is a read-write flag that every implementation must expose.
		/// </summary>
		bool Debug{ get; set; }


		/// <summary>
		/// Returns the HL7 message as a string.
		/// </summary>
		string ToString();
		
		/// <summary>
		/// Read a string with HL7message to buffer for parsing
		/// </summary>
		void Read(string messageText);
		
		/// <summary>
		/// Read byte buffer data,  with HL7 message to buffer for parsing
		/// </summary>
		unsafe void Read(byte * data, int length);

		/// <summary>
		/// Returns event type of a message (ADT, MDM, ORU, e.g.)
		/// </summary>
		string MyEventType
		{
			// Read-only; callers cannot set the event type through this interface.
			get;
		}

		/// <summary>
		/// Returns message structure object of a message.
		/// </summary>
		IFlavor MessageStructure
		{
			// Read-only; returns the flavor that describes the structure of this message.
			get;
		}
		
		/// <summary>
		/// ReadFirstSegm starts segment reading, and ReadNextSegment continues from the segment it
		/// reached.
		/// </summary>
		string ReadFirstSegm();
	
		string ReadNextSegment();

		/// <summary>
		/// The field index is read from the segment last returned by ReadFirstSegm or
		/// ReadNextSegment.
		/// </summary>
		string ReadFieldValue( int i );
		
		/// <param name="FieldNum">	field number</param>
		/// <param name="RepNum">	repetition number</param>
		/// <param name="CompNum">	component number</param>
		/// <param name="StructOnly">structure flag</param>
		/// <returns>Data of a component</returns>
		string ReadComponentValue(int FieldNum, int RepNum, int CompNum, int StructOnly);
		
		///<summary>
		/// Get a message type from message MSH segment
		///</summary>
		string GetMessageType();

		
		/// <summary>
		/// Inserts a segment into the message.
		/// </summary>
		void InsertSegment( string newSegment );
		
		
		/// <summary>
		///  Puts field to message. Given field information must
		///  contain repetition and component data, if those are present.
		/// </summary>
		void PutField( string newField, int fieldNumber, int StructOnly);
		
		
		/// <summary>
		/// Puts a component to a message. Component information must
		/// contain also field and repetition information
		/// </summary>
		void PutComponent( string newComponent, int fieldNumber, int StructOnly  );
		
		/// <summary>
		/// Puts a component to a message. Component information must
		/// contain also field and repetition information
		/// </summary>
		void PutComponentN( string newComponent, int fieldNumber, int repNumber );
	}
}
