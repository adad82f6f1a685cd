/*
 * Event identifiers that code casts to int and passes as the event id of logger calls. They cover
 * license, hot-folder, parsing, envelope, acknowledgement, thread, service, storage and DICOM
 * mapping events.
 */
namespace HL7MSG
{
    public enum EventIDs
    {
        /// <summary>
        /// Numbering starts at 1 and each member without a value takes the next number. The
        /// explicit values at EmptyEnvelope, ACKNotReceived, ThreadStopped, ServiceNotStarted and
        /// FolderCreationFailed equal what counting gives, so ACKSent ends at 43.
        /// </summary>
        InvalidLicense = 1,
        FailedToStartIncomingHotFolderMonitor,
        IncomingHotFolderError,
        FailedToDeleteFile,
        FullLogEntry,
        MessageReceived,
        BasicSecurityTestFailed,
        MessageWasNotSaved,
        FailedToCreateXMLV2Parser,
        FailedToParseXMLV2,
        FailedToFindEnvelopeStart,
        EnvelopStartIsNotZero,
        FailedToFindEnvelopeEnd,
        EmptyEnvelope = 14,
        ACKNotReceived = 15,
        InvalidResponseType,
        MSASegmentNotFoundInACK,
        AlternativeResponseFailedToProcess,
        ThreadStopped = 19,
        ThreadPaused,
        ThreadResumed,
        ThreadAborting,
        ThreadStarted,
        ServiceNotStarted = 24,
        ServiceStarting,
        ServiceStopping,
        ServiceStarted,
        ServiceStopped,
        ServicePaused,
        ServiceResumed,
        ServiceCustomCommandReceived,
        ServiceCustomCommandExecuted,
        ServiceWorkerMethodError,
        ServiceRequestError,
        FolderCreationFailed = 35,
        InvalidInputStoreFailed,
        InvalidInputStored,
        DICOMMapperStarted,
        DICOMMapperFinished,
        DICOMMapperError,
        DICOMMappingFailed,
        DICOMMappingNotExists,
        ACKSent

    }

}
