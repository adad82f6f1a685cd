/*
 * Takes a folder path from the first command-line argument, rebuilds a set of SQLite views in the
 * DicomServer.db found there, then copies a fixed list of configuration and definition files, plus
 * every msgRules.* and segDefs.* file, into a CleanDefinitions subfolder. Main sets both static
 * folder paths first, and both helpers read them, so neither helper may run before Main assigns
 * them. The views are rebuilt before any copying, so the copied database carries the new view
 * definitions. Missing files are skipped, and errors inside the view update and inside each single
 * copy are swallowed.
 */
using System;
using DAL;
using System.IO;

namespace CopyFromBackup
{
    class Program
    {
        /// <summary>
        /// Always the CleanDefinitions child of _CurrentFolder, and created by Main before any copy
        /// targets it.
        /// </summary>
        private static string _CleanCopyFolder;
        private static string _CurrentFolder;

        static void Main(string[] args)
        {
            // With no argument, or with a path that is not an existing directory, nothing is done
            // and the program exits.
            if (args.Length != 0)
            {
                _CurrentFolder = args[0];
                if (Directory.Exists(_CurrentFolder))
                {
                    _CleanCopyFolder = Path.Combine(_CurrentFolder, "CleanDefinitions");
                    if (!Directory.Exists(_CleanCopyFolder))
                    {
                        Directory.CreateDirectory(_CleanCopyFolder);
                    }

                    // Must run before the copies so that the DicomServer.db copied below already
                    // holds the recreated views.
                    UpdateViews();

                    CopyFileToCleanDefinitions("HL7Mapper.exe.config");
                    CopyFileToCleanDefinitions("HL7Receiver.exe.config");
                    CopyFileToCleanDefinitions("HL7Sender.exe.config");
                    CopyFileToCleanDefinitions("HL7Service.exe.config");
                    CopyFileToCleanDefinitions("WorklistManager.exe.config");
                    CopyFileToCleanDefinitions("DICOMMapper.exe.config");
                    CopyFileToCleanDefinitions("DicomServer.ini");
                    CopyFileToCleanDefinitions("hl7types.xml");
                    CopyFileToCleanDefinitions("ModalityCodes.txt");
                    CopyFileToCleanDefinitions("ProcedureDescription.txt");
                    CopyFileToCleanDefinitions("built_in_mapping.HL7KIT");
                    CopyFileToCleanDefinitions("DicomServer.db");
                    CopyFileToCleanDefinitions("DICOMDefinitions.xml");

                    // Only the top level of the folder is searched; FileInfo.Name drops the
                    // directory part, e.g. C:\x\msgRules.2 becomes msgRules.2, which the helper
                    // rejoins with both the source folder and the target folder.
                    foreach (string ruleFile in Directory.GetFiles(_CurrentFolder, "msgRules.*"))
                    {
                        CopyFileToCleanDefinitions(new FileInfo(ruleFile).Name);
                    }
                    foreach (string segmentFile in Directory.GetFiles(_CurrentFolder, "segDefs.*"))
                    {
                        CopyFileToCleanDefinitions(new FileInfo(segmentFile).Name);
                    }
                }
            }
        }

        private static void UpdateViews()
        {
            string databasePath = Path.Combine(_CurrentFolder, "DicomServer.db");
            // Without the database file no views are touched, and the copy of DicomServer.db later
            // is skipped as well.
            if (File.Exists(databasePath))
            {
                // The first failing statement skips all the remaining ones, and any views already
                // recreated stay in place.
                try
                {
                    DBService.LoadCurrentDBService("Data Source=" + databasePath + "; Version=3;", "SQLite", false);
                    // Each view is dropped before it is created, so a repeated run replaces the
                    // existing definition instead of failing on CREATE VIEW.
                    DBService.ExecuteQuery("DROP View IF EXISTS CFIND_ScheduledProcedureStepSequence_VIEW;", false);
                    // strftime('%H%M%S') turns a time of 14:05:09 into 140509, and date() keeps
                    // only the date part; several columns are filled with NULL.
                    DBService.ExecuteQuery("CREATE VIEW CFIND_ScheduledProcedureStepSequence_VIEW AS SELECT id, modality, scheduled_station_ae_title AS ScheduledStationAETitle, date(start_date_time) AS ScheduledProcedureStepStartDate, perf_phys_name AS ScheduledPerformingPhysicianName, req_proc_id AS ScheduledProcedureStepSequence, strftime('%H%M%S',start_date_time) AS ScheduledProcedureStepStartTime, sched_proc_step_desc AS ScheduledProcedureStepDescription, sched_proc_step_id AS ScheduledProcedureStepID, NULL AS ScheduledPerformingPhysiciansName, NULL AS ScheduledStationName, NULL AS ScheduledProcedureStepLocation, NULL AS PreMedication, id as ScheduledProtocolCodeSequence, start_date_time AS ScheduledProcedureStepStartDateTime, date(end_date_time) AS ScheduledProcedureStepEndDate, strftime('%H%M%S',end_date_time) AS ScheduledProcedureStepEndTime, end_date_time AS DateTime FROM SCHED_PROC_STEP;", false);
                    DBService.ExecuteQuery("DROP View IF EXISTS CMOVE_STUDY_VIEW;", false);
                    // The CROSS JOIN pairs each file row with every CONFIGURATION row whose Key is
                    // root_dir, and file_path becomes that value, a backslash and rel_path, e.g.
                    // D:\img and a\b.dcm give D:\img\a\b.dcm; with no root_dir row the view is
                    // empty.
                    DBService.ExecuteQuery("CREATE VIEW CMOVE_STUDY_VIEW AS SELECT DISTINCT patient_name AS PatientsName, patient_id AS PatientID, study_id AS StudyID, strftime('%Y%m%d', DICOM_FILES.study_date_time) AS StudyDate, accession_number AS AccessionNumber, study_instance_uid AS StudyInstanceUID, (CONFIGURATION.Value || '\\' || DICOM_FILES.rel_path) AS file_path, sop_class_uid AS SOPClassUID, transfer_syntax_uid AS TransferSyntaxUID, sop_instance_uid AS SOPInstanceUID FROM DICOM_FILES CROSS JOIN CONFIGURATION WHERE (CONFIGURATION.[Key] = 'root_dir');", false);
                    DBService.ExecuteQuery("DROP View IF EXISTS CMOVE_SERIES_VIEW;", false);
                    DBService.ExecuteQuery("CREATE VIEW CMOVE_SERIES_VIEW AS SELECT DISTINCT patient_name AS PatientsName, patient_id AS PatientID, study_id AS StudyID, strftime('%Y%m%d', study_date_time) AS StudyDate, accession_number AS AccessionNumber, study_instance_uid AS StudyInstanceUID, modality AS Modality, series_number AS SeriesNumber, series_instance_uid AS SeriesInstanceUID, (CONFIGURATION.Value || '\\' || DICOM_FILES.rel_path) AS file_path, sop_class_uid as SOPClassUID, transfer_syntax_uid as TransferSyntaxUID, sop_instance_uid as SOPInstanceUID FROM DICOM_FILES CROSS JOIN CONFIGURATION WHERE (CONFIGURATION.Key = 'root_dir');", false);
                    DBService.ExecuteQuery("DROP View IF EXISTS CMOVE_PATIENT_VIEW;", false);
                    // Because the per-file UID and path columns are selected, DISTINCT still
                    // yields one row per distinct file, not one row per patient.
                    DBService.ExecuteQuery("CREATE VIEW CMOVE_PATIENT_VIEW AS SELECT DISTINCT DICOM_FILES.patient_name AS PatientsName, DICOM_FILES.patient_id AS PatientID, (CONFIGURATION.Value || '\\' || DICOM_FILES.rel_path) AS file_path, sop_class_uid as SOPClassUID, transfer_syntax_uid as TransferSyntaxUID, sop_instance_uid as SOPInstanceUID FROM DICOM_FILES CROSS JOIN CONFIGURATION WHERE (CONFIGURATION.Key = 'root_dir');", false);
                    DBService.ExecuteQuery("DROP View IF EXISTS CMOVE_IMAGE_VIEW;", false);
                    DBService.ExecuteQuery("CREATE VIEW CMOVE_IMAGE_VIEW AS SELECT DISTINCT patient_name AS PatientsName, patient_id AS PatientID, study_id AS StudyID, strftime('%Y%m%d', study_date_time) AS StudyDate, accession_number AS AccessionNumber, study_instance_uid AS StudyInstanceUID, modality AS Modality, series_number AS SeriesNumber, series_instance_uid AS SeriesInstanceUID, instance_number AS InstanceNumber, sop_class_uid AS SOPClassUID, sop_instance_uid AS SOPInstanceUID, (CONFIGURATION.Value || '\\' || DICOM_FILES.rel_path) AS file_path, transfer_syntax_uid as TransferSyntaxUID FROM DICOM_FILES CROSS JOIN CONFIGURATION WHERE (CONFIGURATION.Key = 'root_dir');", false);
                }
                catch { }
            }
        }

        private static void CopyFileToCleanDefinitions(string FileName)
        {
            try
            {
                string sourcePath = Path.Combine(_CurrentFolder, FileName);
                if (File.Exists(sourcePath))
                {
                    // An existing target is overwritten, and a failure on one file, such as a
                    // locked file, is swallowed so the rest are still copied.
                    File.Copy(sourcePath, Path.Combine(_CleanCopyFolder, FileName), true);
                }
            }
            catch { }
        }
    }
}
