namespace HL7MAPPING
{
    /// <summary>
    /// Carries out ToHL7 rules: a DICOM file's structure XML into database rows.
    /// </summary>
    public class DICOMToDB : MessageExecutor
    {
        public DICOMToDB(string ConnectionString, HL7Rules Rules, bool FromOutbound, string SegmentSeparator)
            : base(ConnectionString, Rules, FromOutbound, SegmentSeparator)
        {
        }

        protected override NodeType WhatIsNodeName(string AliasToCheck, string SegmentToCheck, string FieldToCheck, int FldIdx, ref MsgRule rulEntry)
        {
            return _msgRules.WhatIsDICOMNodeName(AliasToCheck, FieldToCheck, ref rulEntry);
        }
    }
}
