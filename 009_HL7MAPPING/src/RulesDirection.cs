using DAL;

namespace HL7MAPPING
{
    /// <summary>
    /// Whether a rule set applies to incoming or outgoing messages, or to DICOM files (the rules
    /// file's ToHL7 section).
    /// </summary>
    public enum RulesDirection { Inbound, Outbound, ToHL7 };
}
