using System.Runtime.InteropServices;

namespace HL7Service
{
    /// <summary>
    /// The Win32 SERVICE_STATUS structure that SetServiceStatus takes; a class, so that passing it
    /// by value hands the function a pointer to it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class SERVICE_STATUS
    {
        public int serviceType;
        public int currentState;
        public int controlsAccepted;
        public int win32ExitCode;
        public int serviceSpecificExitCode;
        public int checkPoint;
        public int waitHint;
    }
}
