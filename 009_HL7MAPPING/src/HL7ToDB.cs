namespace HL7MAPPING
{
    /// <summary>
    /// Carries out inbound rules: an HL7 message XML into database rows.
    /// </summary>
    public class HL7ToDB : MessageExecutor
    {
        public HL7ToDB(string ConnectionString, HL7Rules Rules, bool FromOutbound, string SegmentSeparator)
            : base(ConnectionString, Rules, FromOutbound, SegmentSeparator)
        {
        }

        protected override NodeType WhatIsNodeName(string AliasToCheck, string SegmentToCheck, string FieldToCheck, int FldIdx, ref MsgRule rulEntry)
        {
            return _msgRules.WhatIsHL7NodeName(AliasToCheck, SegmentToCheck, FieldToCheck, FldIdx, ref rulEntry);
        }
    }
}
