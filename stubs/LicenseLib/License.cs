// STAND-IN for the outside licence library SOLVINIX.LicenseLib, which cannot be had here.
// It holds only the members the programs call. It stands for a licence server and always
// refuses: Check() is false, there is no licence file, no activation code and no hashes.
// No key, setting, date or file makes it pass.
using System;

namespace SOLVINIX.LicenseLib
{
    public class License
    {
        public string _LicHash;
        public string _PCHash;

        public License()
        {
        }

        public bool Check()
        {
            return false;
        }

        public bool LicenseFileExists
        {
            get { return false; }
        }

        public string ActivationCode
        {
            get { return null; }
        }

        public DateTime ExpirationDate
        {
            get { return DateTime.MinValue; }
        }
    }
}
