/*
 * Starts the Windows Forms application after clearing one event log registry key and checking a
 * shared license object. If the check fails, and the message is not an expiry notice, it shows the
 * Register dialog, reloads the license, and exits if that still fails. The resulting message is
 * passed to MainForm.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;

namespace HL7Receiver
{
  static class Program
  {
    public static SOLVINIX.LicenseLib.License _license = new SOLVINIX.LicenseLib.License();

    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      CheckRegistry();

      //check license
      string message = "";
      // A message containing "will expire" means the license can still be used, so registration is
      // skipped even when CheckLicense returned false.
      if (!CheckLicense(ref message) && !message.Contains("will expire"))
      {
        if (message != "")
          MessageBox.Show(message, "HL7 Receiver error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        
        Register reg = new Register(_license, message);
        reg.ShowDialog();
        
        // A new License is created so the check reflects whatever the Register dialog did.
        _license = new SOLVINIX.LicenseLib.License();
        if (!_license.Check())
        {
          MessageBox.Show("Your application hasn't been activated!", "HL7 Receiver error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        HL7MSG.EvaluationFunctions.IsLicenseExpired(_license.ExpirationDate, ref message);
      }

      if (message != "" && !message.Contains("will expire"))
        MessageBox.Show(message, "HL7 Receiver", MessageBoxButtons.OK, MessageBoxIcon.Warning);

      Application.Run(new MainForm(message));
    }

    private static void CheckRegistry()
    {
      string sEventSource = "SYSTEM\\CurrentControlSet\\Services\\EventLog\\RZHL7";
      // If the nested RZHL7 key exists, the whole parent source key is removed.
      if (Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sEventSource + "\\RZHL7") != null)
        Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(sEventSource);
    }

    private static bool CheckLicense(ref string EvalMessage)
    {
      EvalMessage = "";
      if (!_license.Check())
      {
        // A non-empty license hash that differs from the machine hash gets its own notice.
        if ((_license._LicHash != null) && (_license._LicHash.Trim() != "") && (_license._PCHash != null) && (_license._PCHash.Trim() != "") && (_license._LicHash.Trim() != _license._PCHash.Trim()))
        {
          MessageBox.Show("Your license Hardware Data is not valid for that computer", "HL7 Receiver", MessageBoxButtons.OK, MessageBoxIcon.Information);
          return false;
        }
        if ((!_license.LicenseFileExists) || _license.ActivationCode == null)
          return false;
        if (HL7MSG.EvaluationFunctions.IsLicenseExpired(_license.ExpirationDate, ref EvalMessage))
          return false;
        // Success needs an empty evaluation message, so any notice makes this false.
        return (EvalMessage == "");
      }
      if (HL7MSG.EvaluationFunctions.IsLicenseExpired(_license.ExpirationDate, ref EvalMessage))
        return false;
      return (EvalMessage == "");
    }
  }
}
