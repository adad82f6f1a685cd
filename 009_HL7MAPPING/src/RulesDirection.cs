using DAL;

namespace HL7MAPPING
{
    /// <summary>
    /// Whether a rule set applies to incoming or outgoing messages.
    /// </summary>
    public enum RulesDirection { Inbound, Outbound };
}
