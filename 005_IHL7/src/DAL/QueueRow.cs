/*
 * Holds one queued row as mutable fields, each exposed through a get/set property that does no
 * checking, so every value is whatever the caller last stored. Rows sort by application name
 * alone, through CompareTo.
 */
namespace DAL
{
	using System;
	
	public class QueueRow : IComparable <QueueRow> 
	{
		// que_id is the row identifier
		private long que_id;
		/// <summary>
		/// The status enum has aliases (Sent equals Done, SentError equals Error), so a stored Done
		/// cannot be told apart from Sent.
		/// </summary>
		private IHL7.MessageStatus que_status;
		private System.DateTime que_creation_date;
		private string que_event_type;		
		
		// start_table is the table from which row was read
		private string que_start_table;
		
		// start_field is the field that triggered the row
		private string que_start_field;
		// start_value is the value that triggered the row
		private long que_start_value;
		
		// update_date is the datetime the row was updated last
		private DateTime que_update_date;	
		// data_type is the datatype of the queued row
		private string que_data_type;
		
		/// <summary>
		/// Retry and last-error values are plain storage; nothing in this class changes them.
		/// </summary>
		private int que_retry_count;
		private long que_last_error_code;
		private string que_last_error_message;
		private string que_app_name;
		private string que_app_facility;
	
		
		public QueueRow()
		{
		}
		
		public long Id {
			get {return que_id;}
			set {que_id = value;}
		}
		
		public IHL7.MessageStatus Status {
			get {return que_status;}
			set {que_status = value;}
		}
		
		public System.DateTime Creation_date {
			get {return que_creation_date;}
			set {que_creation_date = value;}
		}
		
		public string Event_type {
			get {return que_event_type;}
			set {que_event_type = value;}
		}
		
		public string Start_table {
			get {return que_start_table;}
			set {que_start_table = value;}
		}
		
		public string Start_field {
			get {return que_start_field;}
			set {que_start_field = value;}
		}
		
		public long Start_value {
			get {return que_start_value;}
			set {que_start_value = value;}
		}
		
		public System.DateTime Update_date {
			get {return que_update_date;}
			set {que_update_date = value;}
		}
		
		public string Data_type {
			get {return que_data_type;}
			set {que_data_type = value;}
		}
		
		public int Retry_count {
			get {return que_retry_count;}
			set {que_retry_count = value;}
		}
		
		public long Last_error_code {
			get {return que_last_error_code;}
			set {que_last_error_code = value;}
		}
		
		public string Last_error_message {
			get {return que_last_error_message;}
			set {que_last_error_message = value;}
		}
		
		public string Application_name {
			get {return que_app_name;}
			set {que_app_name = value;}
		}

		public string Application_facility {
			get {return que_app_facility;}
			set {que_app_facility = value;}
		}
		
		/// <summary>
		/// Orders rows only by Application_name, so two rows from one application compare equal
		/// whatever their ids or dates. A null other returns 1, placing this row after it.
		/// String.Compare is culture-sensitive and ranks a null name below any string, so null
		/// against "LAB" gives a negative result.
		/// </summary>
		public int CompareTo( QueueRow other ) 
		{
			if( other == null )
				return 1;
			
			if (other.Application_name == Application_name)
				return 0;
			else
				return String.Compare(Application_name, other.Application_name);
		}


	}
}
