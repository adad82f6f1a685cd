/*
 * Holds the data passed into message execution. ExecuteConfiguration is a read-only bundle of
 * twelve header strings set once by its constructor and handed to MessageExecutor.BuildMessage
 * through HL7Rules.BuildMessage. ProceedTableColumn pairs a TableColumn with a value string and a
 * Handled flag, and turns incoming values into quoted or bare literal text according to the
 * column's ColumnType.
 */
using System;
using DAL;

namespace HL7MAPPING
{
    /// <summary>
    /// Every property is read-only, so a new instance is needed for different header values.
    /// </summary>
    public class ExecuteConfiguration
    {
        private string _EncodingCharacters;
        public string EncodingCharacters
        {
            get { return _EncodingCharacters; }
        }

        private string _SendingApplication;
        public string SendingApplication
        {
            get { return _SendingApplication; }
        }

        private string _SendingFacility;
        public string SendingFacility
        {
            get { return _SendingFacility; }
        }

        private string _ReceivingApplication;
        public string ReceivingApplication
        {
            get { return _ReceivingApplication; }
        }

        private string _ReceivingFacility;
        public string ReceivingFacility
        {
            get { return _ReceivingFacility; }
        }

        private string _Security;
        public string Security
        {
            get { return _Security; }
        }

        private string _EventType;
        public string EventType
        {
            get { return _EventType; }
        }

        private string _MessageControlID;
        public string MessageControlID
        {
            get { return _MessageControlID; }
        }


        private string _ProcessingID;
        public string ProcessingID
        {
            get { return _ProcessingID; }
        }

        private string _VersionID;
        public string VersionID
        {
            get { return _VersionID; }
        }

        private string _SequenceNumber;
        public string SequenceNumber
        {
            get { return _SequenceNumber; }
        }

        private string _ContinuationPointer;
        public string ContinuationPointer
        {
            get { return _ContinuationPointer; }
        }

        public ExecuteConfiguration(string encodingCharacters,
                                    string sendingApplication,
                                    string sendingFacility,
                                    string receivingApplication,
                                    string receivingFacility,
                                    string security,
                                    string eventType,
                                    string messageControlID,
                                    string processingID,
                                    string versionID,
                                    string sequenceNumber,
                                    string continuationPointer)
         {
             _EncodingCharacters = encodingCharacters;
             _SendingApplication = sendingApplication;
             _SendingFacility = sendingFacility;
             _ReceivingApplication = receivingApplication;
             _ReceivingFacility = receivingFacility;
             _Security = security;
             _EventType = eventType;
             _MessageControlID = messageControlID;
             _ProcessingID = processingID;
             _VersionID = versionID;
             _SequenceNumber = sequenceNumber;
             _ContinuationPointer = continuationPointer;
         }
    }

    /// <summary>
    /// Used for accessing SET and DROP object method
    /// </summary>
    public class ProceedTableColumn
    {
        /// <summary>
        /// Fixed by the constructor; ColumnValueForInboundMessage reads its ColumnType on every get
        /// and set.
        /// </summary>
        private TableColumn _clm;        

        /// <summary>
        /// Starts false; the class itself never changes it.
        /// </summary>
        private bool _Handled;
        public bool Handled
        {
            get { return _Handled; }
            set  { _Handled = value;}
        }

        /// <summary>
        /// Holds the raw value set through ColumnValue, or the formatted one set through
        /// ColumnValueForInboundMessage.
        /// </summary>
        private string _ClmnValue;
        public string ColumnValue
        {
            get { return _ClmnValue; }
            set { _ClmnValue = value; }
        }

        public string ColumnValueForInboundMessage
        {
            get
            {
                // Type names are matched exactly, so they must be in lower case to hit a case.
                switch (ColumnInfo.ColumnType)
                {
                    case "char":
                    case "nchar":
                    case "varchar":
                    case "nvarchar":
                    case "ntext":
                    case "text":
                    case "xml":
                        // empty text values are quoted
                        if (_ClmnValue == "")
                        {
                            // The value is empty here, so the result is simply two single quotes,
                            // an empty quoted string.
                            return "'" + _ClmnValue.Replace("'", "\"") + "'";
                        }
                        // Non-empty text values are returned as stored, assumed already quoted by
                        // the setter.
                        return _ClmnValue;

                    default:
                        return _ClmnValue;
                }
            }
            set
            {                
                switch (ColumnInfo.ColumnType)
                {
                    case "char":
                    case "nchar":
                    case "varchar":
                    case "nvarchar":
                    case "ntext":
                    case "text":
                    case "xml":
                        // Text types are wrapped in single quotes with each inner single quote
                        // doubled: O'Brien becomes 'O''Brien'.
                        _ClmnValue = "'" + value.Replace("'", "''") + "'";         // double doll!!!
                        break;
                    case "datetime":
                    case "smalldatetime":
                    case "date":
                        // Date types are stored exactly as given, without quotes.
                        _ClmnValue = value;                    
                        break;
                    // number
                    case "int":                    
                    case "integer":
                    case "bigint":
                    case "binary":
                    case "bit":                    
                    case "decimal":
                    case "float":
                    case "image":
                    case "money":
                    case "numeric":
                    case "real":                    
                    case "smallint":
                    case "smallmoney":
                    case "timestamp":
                    case "tinyint":
                    case "sql_variant":
                    case "varbinary":
                    case "uniqueidentifier":
                        // Numeric, binary and identifier types are stored unquoted and unchanged.
                        _ClmnValue = value;
                        break;
                    default:
                        // Unknown types are quoted too, but an inner single quote becomes a
                        // double-quote character instead of being doubled.
                        _ClmnValue = "'" + value.Replace("'", "\"") + "'";
                        break;
                }
            }

        }

        public TableColumn ColumnInfo
        {
            get { return _clm; }
        }

        public ProceedTableColumn(TableColumn Clmn)
        {
            // The value starts as "" and Handled as false, so an unset text column reads back as
            // two single quotes through ColumnValueForInboundMessage.
            _clm = Clmn;
            _ClmnValue = "";
            _Handled = false;
        }
    }
}
