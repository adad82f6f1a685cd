using DAL;

namespace HL7MAPPING
{
    /// <summary>
    /// This class carry out rules in a direction from the database to XML with the further building 
    /// HL7 message
    /// </summary>
    public class OutMessageExecutor : MessageExecutor
    {
        /// <summary>
        /// Initializes the class.
        /// </summary>
        /// <param name="ConnectionString">The connection string to database.</param>
        /// <param name="Rules">The rules to use for message loading.</param>
        public OutMessageExecutor(string ConnectionString,  HL7Rules Rules,string SegmentSeparator)        
            : base(ConnectionString, Rules, false, SegmentSeparator)
        {
        }
    }
}
