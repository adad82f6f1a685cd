using rzdcxLib;
using System.Runtime.InteropServices;

namespace DICOMHandler
{
    /// <summary>
    /// Implements DICOM-Echo
    /// </summary>
    public static class Echo
    {
        /// <summary>
        /// Sends DICOM-Echo to specified host and port
        /// </summary>
        /// <param name="LogName">Fullpath to log file</param>
        /// <param name="LocalAE">AE(Application Entity) of sender</param>
        /// <param name="TargetAE">AE (Application Entity) of receiver</param>
        /// <param name="Host">Ip Address of receiver</param>
        /// <param name="Port">Port of receiver listener</param>
        /// <param name="TimeOut">Timeout of connection</param>
        /// <returns>If everything is OK, returns string.Empty otherwise returns error message</returns>
        public static string SendEcho(string LogName, string LocalAE,string TargetAE,string Host,ushort Port,int TimeOut)
        {
            string retMsg = string.Empty;
            // Logging starts before the request so the whole exchange is traced to LogName.
            DCXAPP dcxApp = new DCXAPPClass();
            dcxApp.LogLevel = LOG_LEVEL.LOG_LEVEL_TRACE;
            dcxApp.StartLogging(LogName);
            // The timeout is set on the application object before the request is created and sent.
            dcxApp.ConnectionTimeout = TimeOut;
            DCXREQ dcxReq = new DCXREQClass();
            try
            {
                dcxReq.Echo(LocalAE, TargetAE, Host,Port);
            }
            catch (COMException ex)
            {
                retMsg = "Echo failed: " + ex.Message;
            }
            finally
            {
                // This runs on both success and failure so the trace file is complete and closed.
                dcxApp.FlushLog();
                dcxApp.StopLogging();
            }

            return retMsg;
        }
    }
}
