/*
 * Two-value enum with NoAcknowledge as 0 and Acknowledge as 1.
 */
namespace HL7MSG
{
    public enum Acknowledge
    {
        NoAcknowledge,
        Acknowledge
    }

}
