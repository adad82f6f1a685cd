/*
 * Runs a Windows Forms configuration tool, handling a relaunch argument, a single-instance check,
 * a Windows service start or install, and a license gate before the main window opens. Main calls
 * these steps in order, and any of them can end the process early. The shared _license object is
 * read by CheckLicense and replaced after the registration dialog. Arguments "-f" and "-m" change
 * how the service is handled and how MainForm starts.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Diagnostics;
using HL7Receiver;

namespace HL7ServiceConfiguration
{
	static class Program
	{
		/// <summary>
		/// Main replaces this after the registration dialog, so the next Check runs on a fresh
		/// instance.
		/// </summary>
		public static SOLVINIX.LicenseLib.License _license = new SOLVINIX.LicenseLib.License();

		/// <summary>
		/// True means another instance was found and brought forward, and Main then exits.
		/// </summary>
		static bool PassIfActive()
		{
			if (AppCatcher.FindApp())
			{
				AppCatcher.BringToFront();


				return true;
			}

			return false;
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] opt)
		{

			// "Install" only relaunches this executable with "-f", which starts or installs the
			// service in the new process, then exits without any UI.
			if (opt.Length >0 &&  opt[0] == "Install")
			{
				Process.Start(System.IO.Path.Combine(Application.StartupPath, "HL7ServiceConfiguration.exe"), "-f");
				return;
			}

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			bool isEval = false;

			if (PassIfActive())
				return;
			
			HandleDICOMServer(opt);

			string EvalMessage = "";

			// A message containing "will expire" counts as a warning, so it skips registration
			// even though CheckLicense returns false.
			if (!CheckLicense(ref EvalMessage) && !EvalMessage.Contains("will expire"))
			{
				if (EvalMessage != "")
				{
					MessageBox.Show(EvalMessage, "HL7 Service Configuration error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				Register r = new Register(_license, EvalMessage);
				r.ShowDialog();
				_license = new SOLVINIX.LicenseLib.License();
				// If the license still fails after the dialog, the service is stopped and the
				// application exits.
				if (!_license.Check())
				{
					MessageBox.Show("Your application hasn't been activated!", "HL7 Service Configuration error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					StopDICOMServer();
					return;
				}
				isEval = r.WasEvaluated;

				HL7MSG.EvaluationFunctions.IsLicenseExpired(_license.ExpirationDate, ref EvalMessage);
			}

			if (EvalMessage != "" && !EvalMessage.Contains("will expire"))
			{
				MessageBox.Show(EvalMessage, "HL7 Service Configuration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}


			// The first flag is true with "-f" or when the dialog chose evaluation.
			MainForm mainForm = new MainForm(opt.Length>0 && opt[0] == "-f" || isEval, EvalMessage);

			if (opt.Length > 0 && opt[0] == "-m")
				mainForm.Minim = true;

			Application.Run(mainForm);
		}

		private static void StopDICOMServer()
		{
			ServiceController myService=null;

			try
			{
				// Reading Status throws when no such service exists, and the catch then returns
				// silently.
				myService = new ServiceController("Storage DICOM Service");
				ServiceControllerStatus sts = myService.Status;
				if (sts == ServiceControllerStatus.Running)
				{
					myService.Stop();
				}
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				if (myService != null)
				{
					myService.Dispose();
				}
			}
		}


		private static void HandleDICOMServer(string[] opt)
		{
			if (opt.Length == 0 || opt[0] != "-f")
				return;

			ServiceController myService=null;
			bool installed = false;

			try
			{
				myService = new ServiceController("Storage DICOM Service");
				ServiceControllerStatus sts = myService.Status;
				installed = true;

				// When the request file exists, the service is left as it is; otherwise a running
				// service is stopped, given a fixed 5 second wait, and started.
				if (!System.IO.File.Exists(Application.StartupPath + "\\dsrsvc_license_request.txt"))
				{
					if (sts == ServiceControllerStatus.Running)
					{
						myService.Stop();
						System.Threading.Thread.Sleep(5000);
					}

					myService.Start();
				}
			}
			catch (Exception)
			{
				// Once Status was read the service is there: only its start is tried again.
				if (!installed)
					InstallDICOMServer();

				try
				{
					myService = new ServiceController("Storage DICOM Service");
					myService.Start();
				}
				catch
				{
				}
				return;
			}
			finally
			{
				if (myService != null)
				{
					myService.Dispose();
				}
			}
		}

		public static void InstallDICOMServer()
		{
			{
				string bFile = Application.StartupPath + "\\installService.bat";
				string s = System.IO.File.ReadAllText(bFile);
				if (!s.Contains(Application.StartupPath))
				{
					s = s.Replace("DicomServer.exe", Application.StartupPath + "\\DicomServer.exe");
				}

				try
				{
					System.IO.File.WriteAllText(bFile, s);
					// With /k the cmd window stays open, so WaitForExit blocks until the user
					// closes it.
					string args = string.Format("/k \"{0}\"", bFile);
					Process p = Process.Start("cmd", args);
					p.WaitForExit();
					p.Close();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
		}

		private static bool CheckLicense(ref string EvalMessage)
		{
			EvalMessage = "";
			if (!_license.Check())
			{
				// Fails only when both hashes are non-blank and differ after trimming.
				if (_license._LicHash != null && _license._LicHash.Trim() != "" && _license._PCHash != null && _license._PCHash.Trim() != "" && _license._LicHash.Trim() != _license._PCHash.Trim())
				{
					MessageBox.Show("Your license Hardware Data is not valid for that computer", "HL7 Service Configuration error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				// Returns false with an empty message, so Main opens registration without an error
				// box.
				if (!_license.LicenseFileExists || _license.ActivationCode == null)
				{
					return false;
				}

				if (HL7MSG.EvaluationFunctions.IsLicenseExpired(_license.ExpirationDate, ref EvalMessage))
				{
					return false;
				}
				else return (EvalMessage == "");
			}
			else
			{
				if (HL7MSG.EvaluationFunctions.IsLicenseExpired(_license.ExpirationDate, ref EvalMessage))
				{
					return false;
				}
				return (EvalMessage == "");
			}
		}
	}
}
