/*
 * Contract with one Check method taking an int and returning bool.
 */
namespace HL7MSG
{
    public interface ILicenseManager
    {
        bool Check(int inc);
    }
}
