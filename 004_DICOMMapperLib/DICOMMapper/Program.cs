using System;
using DICOMMapperLib;
using HL7MSG;

namespace DICOMMapper
{
    /// <summary>
    /// The DICOM mapper program: behind the licence check, one mapping run over the tables of
    /// DICOMMapper.exe.config (DICOMMapping.RunMapper).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            SOLVINIX.LicenseLib.License license = new SOLVINIX.LicenseLib.License();
            string evMess = "";
            if (!license.Check() || EvaluationFunctions.IsLicenseExpired(license.ExpirationDate, ref evMess))
            {
                Logger.Error("Invalid license. " + evMess, null, (int)EventIDs.InvalidLicense);
                return;
            }
            new DICOMMapping().RunMapper(Environment.GetCommandLineArgs()[0]);
        }
    }
}
