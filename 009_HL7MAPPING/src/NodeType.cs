/*
 * Declares the four node kinds: Alias, Segment, Field and None.
 */
namespace HL7MAPPING
{
    public enum NodeType { Alias, Segment, Field, None };
};
