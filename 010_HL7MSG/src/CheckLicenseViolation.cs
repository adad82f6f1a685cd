/*
 * Delegate type for callbacks taking one int, inc, returning nothing.
 */
namespace HL7MSG
{
    public delegate void CheckLicenseViolation(int inc);
}
