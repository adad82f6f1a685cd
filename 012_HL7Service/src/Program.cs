/*
 * Entry point. Checks the license, removes an event-log registry subtree when a nested key exists,
 * then builds the RZHL7Service worker, switches it to console mode on a -run argument, and runs
 * it. A license failure ends the process before anything starts, unless its message only says the
 * license will expire.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using HL7MSG;
using System.Xml.Serialization;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;


namespace HL7Service
{
    static class Program
    {
        /// <summary>
        /// Created statically before Main runs and read only by CheckLicense.
        /// </summary>
        public static SOLVINIX.LicenseLib.License _license = new SOLVINIX.LicenseLib.License();


        static void Main(string[] args)
        {

            string evMess = "";
            // Only failures whose message contains "will expire" are let through; any other
            // failure is logged with code 1 and Main returns.
            if (!CheckLicense(ref evMess))
                if (!evMess.Contains("will expire"))
                {
                    Logger.Error(evMess, null, 1);
                    return;
                }


            // Registry cleanup and the start log are best-effort: any exception is caught and
            // discarded, and startup goes on.
            try
            {
                CheckRegistry();
                Logger.Information(DateTime.Now.ToLongTimeString() + " - Service main method starting...", (int)RZLogCodes.CC_ServiceMainMethodStarted);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }

            RZHL7Service hl7Svc = new RZHL7Service();

            // Only arguments starting with - are examined, and -run is the only one acted on. The
            // full args array is still passed to run.
            foreach (string a in args)
            {
                if (a.StartsWith("-"))
                {
                    switch (a.Substring(1))
                    {
                        case "run": hl7Svc.StartAsService = false; break;
                        default: break;
                    }
                }
            }

            try
            {
                hl7Svc.run(args);

            }

            catch (Exception ex)
            {
                // Errors from run are logged rather than rethrown, so Main still reaches the exit
                // log.
                Logger.Error("Application ended following this exception: ", ex, (int)RZLogCodes.CC_HL7ServiceThreadStartingError);
            }
            Logger.Information(DateTime.Now.ToLongTimeString() + " - Service main method exiting...", (int)RZLogCodes.CC_ServiceMainMethodExited);

        }


        static void CheckRegistry()
        {
            // The whole RZHL7 source key under EventLog is deleted, but only when it holds a
            // nested RZHL7 key.
            string key_au = "SYSTEM\\CurrentControlSet\\Services\\EventLog\\RZHL7";

            RegistryKey rg = Registry.LocalMachine.OpenSubKey(key_au + "\\RZHL7");
            if (rg != null) Registry.LocalMachine.DeleteSubKeyTree(key_au);

   

        }
        /// <summary>
        /// Returns true only when EvalMessage ends empty. After a passing Check, the result still
        /// depends on IsLicenseExpired and the message it leaves. Otherwise a hash mismatch, a
        /// missing license file or a null activation code fails with its own message before the
        /// expiry check. If IsLicenseExpired returns false but leaves a message, the result is
        /// false with that text, which Main checks for "will expire".
        /// </summary>
        static bool CheckLicense(ref string EvalMessage)
        {
            EvalMessage = "";
            if (_license.Check())
            {
                if (HL7MSG.EvaluationFunctions.IsLicenseExpired(_license.ExpirationDate, ref EvalMessage))
                    return false;

                return EvalMessage == "";
            }


            // The hashes are compared only when both are non-blank after trimming.
            if (_license._LicHash != null && _license._LicHash.Trim() != ""
                && _license._PCHash != null && _license._PCHash.Trim() != ""
                && _license._LicHash.Trim() != _license._PCHash.Trim())
            {
                EvalMessage = "Your license Hardware Data is not valid for that computer";
                return false;
            }

            if ((!_license.LicenseFileExists) || (_license.ActivationCode == null))
            {
                EvalMessage = "License doesn't exists or not valid";
                return false;
            }

            if (HL7MSG.EvaluationFunctions.IsLicenseExpired(_license.ExpirationDate, ref EvalMessage))
                return false;

            return EvalMessage == "";

        }

    }


}
