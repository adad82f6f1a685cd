/*
 * Prepares for an uninstall by stopping named Windows services and killing named processes, then
 * copying configuration and data files from the program's own folder into a backup folder under
 * the common application data folder. Main builds the backup path, creating each level if absent,
 * and stores both folders in static fields that CopyFileToBackup reads, so retargeting those
 * fields redirects later copies. Services and processes are stopped first so the copied files are
 * not held open by running code. Every helper swallows its exceptions, so a missing service,
 * process or file never halts the run.
 */
using System;
using System.ServiceProcess;
using System.Timers;
using System.IO;
using System.Diagnostics;

namespace UninstallActions
{
    class Program
    {
        /// <summary>
        /// Source folder read by CopyFileToBackup; Main later points it at the templates subfolder.
        /// </summary>
        private static string _CurrentFolder;
        private static string _BackupFolder;     

        static void Main(string[] args)
        {
            _CurrentFolder = AppDomain.CurrentDomain.BaseDirectory;
            _BackupFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            _BackupFolder=Path.Combine(_BackupFolder, "DALVONEX");

              if (Directory.Exists(_BackupFolder) == false)
                {                    
                    Directory.CreateDirectory(_BackupFolder );
                }
             _BackupFolder = Path.Combine(_BackupFolder, "HL7Backup");

            if (Directory.Exists(_BackupFolder) == false)
            {              
                Directory.CreateDirectory(_BackupFolder );
            }

            StopService("HL7Service");
            StopService("Storage DICOM Service");
            StopProcesses("HL7ServiceConfiguration");
            StopProcesses("HL7Mapper");
            StopProcesses("HL7Receiver");
            StopProcesses("HL7Sender");
            StopProcesses("WorklistManager");
            if (Directory.Exists(_BackupFolder))
            {
                // Each name is looked up in the source folder, and names absent there are skipped
                // silently.
                CopyFileToBackup("HL7Mapper.exe.config");
                CopyFileToBackup("HL7Receiver.exe.config"); 
                CopyFileToBackup("HL7Sender.exe.config");
                CopyFileToBackup("HL7Service.exe.config");
                CopyFileToBackup("WorklistManager.exe.config"); 
                CopyFileToBackup("DICOMMapper.exe.config");
                CopyFileToBackup("DicomServer.ini");  
                CopyFileToBackup("hl7types.xml");
                CopyFileToBackup("ModalityCodes.txt");
                CopyFileToBackup("ProcedureDescription.txt");
                CopyFileToBackup("built_in_mapping.HL7KIT");
                CopyFileToBackup("DicomServer.db");
                CopyFileToBackup("DICOMDefinitions.xml");

                // GetFiles returns full paths, so only the bare file name is passed on, to be
                // recombined with the source folder; every file whose name starts with "msgRules."
                // matches.
                foreach(string FileName in Directory.GetFiles(_CurrentFolder,"msgRules.*"))
                {
                FileInfo _FileInfo=new FileInfo(FileName);
                CopyFileToBackup(_FileInfo.Name);

                }

                foreach (string FileName in Directory.GetFiles(_CurrentFolder, "segDefs.*"))
                {
                    FileInfo _FileInfo = new FileInfo(FileName);
                    CopyFileToBackup(_FileInfo.Name);

                }
                // Both shared fields are retargeted here so the following CopyFileToBackup calls
                // read from and write to the template subfolders; this must come after all
                // root-level copies.
                _CurrentFolder=Path.Combine(_CurrentFolder, "DICOMTemplates");
                if(Directory.Exists(_CurrentFolder))
                {
                _BackupFolder=Path.Combine(_BackupFolder,"DICOMTemplates");
                    if(Directory.Exists(_BackupFolder)==false)
                        {                           
                          Directory.CreateDirectory (_BackupFolder);
                        }
                foreach (string FileName in Directory.GetFiles(_CurrentFolder, "*.*"))
                {
                    FileInfo _FileInfo = new FileInfo(FileName);
                    CopyFileToBackup(_FileInfo.Name);
                }                                         
            }

            }
            

        }

        static private void CopyFileToBackup(string FileName)
        {
             try
            {
            string FilePath = Path.Combine(_CurrentFolder, FileName);
            if (File.Exists(FilePath))
            {
                // Overwrite is true, so running again replaces an earlier backup copy of the same
                // name.
                File.Copy(FilePath, Path.Combine(_BackupFolder, FileName), true);
            }
             }
            catch { }
        }

        /// <summary>
        /// Stop Service
        /// </summary>
        static private void StopService(string ServiceName)
        {
            try
            {
                ServiceController Service = null;
                // Construction does not check that the service exists; reading Status for an
                // unknown name throws and lands in the outer catch.
                Service = new ServiceController(ServiceName);
                if (Service != null )
                   
                    if (Service.Status != ServiceControllerStatus.Stopped)
                      {
                        try
                        {
                          // The copies start only once the service has stopped, or after 30 seconds.
                          Service.Stop();
                          // If the wait times out it throws, and the inner catch lets the program
                          // carry on with the next step.
                          Service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                         }
                        catch{}
                    }
            }
            catch { }

        }

        static private void StopProcesses(string ProcessName)
        {
            try
            {
                Process[] ProcessList = Process.GetProcessesByName(ProcessName);
                if (ProcessList.Length > 0)
                {
                    // A Kill failure reaches the catch outside the loop, so one failure leaves the
                    // remaining processes of that name running.
                    for (int i = ProcessList.Length - 1; i >= 0; i--)
                    {
                        ProcessList[i].Kill();
                    }
                }
            }
            catch { }
        }


    }
}
