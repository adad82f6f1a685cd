using HL7MSG;

namespace DICOMMapperLib
{
    /// <summary>
    /// Event ids the DICOM mapper logs under; the numbers are HL7MSG.EventIDs'.
    /// </summary>
    public static class EventLogEvents
    {
        public const int Information_DICOMMapperStart = (int)EventIDs.DICOMMapperStarted;
        public const int Information_DICOMMapperStop = (int)EventIDs.DICOMMapperFinished;
        public const int Error_DicomMapper = (int)EventIDs.DICOMMapperError;
    }
}
