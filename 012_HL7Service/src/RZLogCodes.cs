using HL7MSG;

namespace HL7Service
{
    /// <summary>
    /// Event ids the service logs under; each takes the number that HL7MSG.EventIDs gives the same
    /// event in the other parts.
    /// </summary>
    public enum RZLogCodes
    {
        CC_ServiceMainMethodStarted = (int)EventIDs.ServiceStarting,
        CC_ServiceMainMethodExited = (int)EventIDs.ServiceStopping,
        CC_HL7ServiceThreadStartingError = (int)EventIDs.ServiceNotStarted,
        CC_ServiceStartMethodStarted = (int)EventIDs.ServiceStarting,
        CC_ServiceFailedToStart = (int)EventIDs.ServiceNotStarted,
        CC_ServiceStarted = (int)EventIDs.ServiceStarted,
        CC_ServiceStopped = (int)EventIDs.ServiceStopped,
        CC_ServicePaused = (int)EventIDs.ServicePaused,
        CC_ServiceResume = (int)EventIDs.ServiceResumed,
        CC_ServiceCustomCommandReceived = (int)EventIDs.ServiceCustomCommandReceived,
        CC_DICOMMapThreadStarted = (int)EventIDs.ThreadStarted,
        CC_DICOMMapThreadAborting = (int)EventIDs.ThreadAborting,
        CC_ErrorInDICOMMapThread = (int)EventIDs.ServiceWorkerMethodError
    }
}
