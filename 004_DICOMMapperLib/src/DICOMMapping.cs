/*
 * Maps DICOM files listed in configured database tables into HL7 messages, using rules loaded from
 * an XML file. RunMapper opens the DICOMMapper.exe configuration found in the executable's folder,
 * and LoadConfiguration then builds the shared state: one database connection, the rules, the
 * DICOM definitions, the batch size, the root folder and the table list. ProccessPortions must
 * only run after that. For each table, ProccessFiles fetches a batch of rows using the table's
 * stored last ID, maps each file and writes its MappingState back to the row. It also persists the
 * advanced last ID, and the loop repeats until a fetch returns nothing.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using HL7MAPPING;
using HL7MSG;
using DICOMHandler;
using System.Xml;
using DAL;
using System.Collections.Generic;

namespace DICOMMapperLib
{
    /// <summary>
    /// These numbers are written as they are into the scanned table's status column through
    /// (int)state, so renumbering them changes the meaning of rows already stored.
    /// </summary>
    public enum MappingState
    {
        New = 0,
        Success = 1,
        Failed = 2,
        RuleNotExists = 3,
        FileNotExist = 4,
    }

    public class DICOMMapping
    {
        private HL7Rules CurrentRules;
        private DICOMDefinitionsHandler dICOMDefinitionsHandler;
        private int PacketSize;
        private TablesToScanHandler tablesToScanHandler;
        private object CurrentConnection;
        private string RootDir;

        /// <summary>
        /// With this constructor every field stays null until RunMapper calls LoadConfiguration, so
        /// ProccessPortions cannot be called first.
        /// </summary>
        public DICOMMapping()
        {
        }

        public DICOMMapping(Configuration conf, string exeLocation)
        {
            LoadConfiguration(conf, exeLocation);
        }

        /// <summary>
        /// If no file exists at the given path (resolved against the current directory), only its
        /// file name is kept and placed in the running executable's folder; otherwise the absolute
        /// path is returned. Example: "rules\map.xml" is missing and the executable is
        /// "C:\svc\run.exe", giving "C:\svc\map.xml". The fallback path is not checked for
        /// existence.
        /// </summary>
        private string BuildXMLPath(string XMLPath)
        {
            FileInfo TmpXMLFile = new FileInfo(XMLPath);
            if (!TmpXMLFile.Exists)
            {
                string tmp = Environment.GetCommandLineArgs()[0];
                // The folder is found by cutting after the last backslash, so only backslash
                // separators are recognised.
                XMLPath = tmp.Remove(tmp.LastIndexOf("\\") + 1) + TmpXMLFile.Name;
            }
            else
            {
                XMLPath = TmpXMLFile.FullName;
            }
            return XMLPath;
        }

        private void LoadConfiguration(Configuration conf, string exeLocation)
        {
            // The ConnectionStrings indexer returns null for an unknown name, so a missing
            // "HL7ConnectionString" entry throws here.
            DBService.LoadCurrentDBService(conf.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString,
                conf.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName, true);
            CurrentConnection = DBService.CreateGenericConnection();

            string XMLPath = conf.AppSettings.Settings["MappingXMLName"].Value;
            XMLPath = BuildXMLPath(XMLPath);
            CurrentRules = new HL7Rules(conf.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString);
            string err = "";
            // Loading problems come back as text in err rather than as an exception; any non-empty
            // text stops configuration.
            CurrentRules.ReloadRulesFromXML(XMLPath, ref err);
            if (err != "")
            {
                throw new ApplicationException(err);
            }

            dICOMDefinitionsHandler = new DICOMDefinitionsHandler();
            dICOMDefinitionsHandler.LoadData(exeLocation);

            // The default of 100 applies when MaxDICOMFilesToMap is blank.
            PacketSize = 100;
            string pSize = DBService.GetCONFIGURATIONValue("MaxDICOMFilesToMap", false);
            if (pSize != "")
            {
                if (!int.TryParse(pSize, out PacketSize))
                {
                    // TryParse sets PacketSize to 0 when it fails, so the default has to be
                    // restored, or every batch would request zero rows.
                    PacketSize = 100;
                }
            }

            RootDir = DBService.GetCONFIGURATIONValue("root_dir", false);
            // The two special root values get the drive of the system folder in front. Example:
            // "C:\Windows\system32" gives "C:", which makes "C:\DSRSVC". Any other value is used
            // as stored.
            if (RootDir == "\\DSRSVC" || RootDir == "/DSRSVC")
            {
                RootDir = Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 2) + RootDir;
            }

            tablesToScanHandler = new TablesToScanHandler(conf);
        }

        /// <summary>
        /// Any exception while closing is swallowed.
        /// </summary>
        public void OnMapperStop()
        {
            try
            {
                DBService.CloseGenericConnection(CurrentConnection);
            }
            catch { }
        }

        /// <summary>
        /// ProccessFiles returns true after every non-empty batch, so each table is drained before
        /// the next one starts. Per-file failures are recorded as states and do not break the loop,
        /// but an exception outside the per-file handling propagates to the caller.
        /// </summary>
        public void ProccessPortions()
        {
            //mapping algorythm
            foreach (TableToScan tbl in tablesToScanHandler.Tables)
            {
                bool ERROR = false;
                do
                {
                    ERROR = ProccessFiles(tbl, RootDir);
                }
                while (ERROR);
            }
        }

        /// <summary>
        /// PathToExe is cut back to its folder (up to and including the last backslash). Any
        /// exception is logged here and not rethrown.
        /// </summary>
        public void RunMapper(string PathToExe)
        {
            try
            {
                HL7MSG.Logger.Information("DICOM Worker Started", EventLogEvents.Information_DICOMMapperStart);

                //configuration reading
                string exeFolder = PathToExe;
                exeFolder = exeFolder.Remove(exeFolder.LastIndexOf("\\") + 1);
                Configuration conf = ConfigurationManager.OpenExeConfiguration(exeFolder + "DICOMMapper.exe");
                LoadConfiguration(conf, exeFolder);

                ProccessPortions();

                HL7MSG.Logger.Information("DICOM Worker Finished", EventLogEvents.Information_DICOMMapperStop);

                DBService.CloseGenericConnection(CurrentConnection);
            }
            catch (Exception ex)
            {
                HL7MSG.Logger.Error("DICOM Mapper error", ex, EventLogEvents.Error_DicomMapper);
            }
        }

        /// <summary>
        /// Each row's file is loaded as an XML structure and matched to a definition by identifying
        /// fields; that definition's ToHL7 rules are then loaded and applied. No definition or no
        /// rules gives RuleNotExists, a false result from ProceedMessage gives Failed, and an
        /// exception gives Failed or FileNotExist. The method returns false for a null or empty
        /// batch and true otherwise.
        /// </summary>
        private bool ProccessFiles(TableToScan tbl, string RootDir)
        {
            int LastID = tbl.LastID;
            DataTable FilesToMap = DBService.GetDICOMFilesForMapping(CurrentConnection, tbl.TableName, tbl.IDField, tbl.StatusField, tbl.RelPathField, LastID, 0, PacketSize);

            if (FilesToMap == null || FilesToMap.Rows.Count == 0)
                return false; //No more items to map

            if (FilesToMap != null && FilesToMap.Rows.Count > 0)
            {
                string FilePath;
                XmlDocument DicomStructure;
                DICOMDefinition def;
                MappingState state;

                foreach (DataRow r in FilesToMap.Rows)
                {
                    // The ID is taken before mapping, so the stored position moves past this row
                    // whatever the outcome.
                    LastID = Convert.ToInt32(r[tbl.IDField]);
                    // Path.Combine returns the second part unchanged if it is already absolute.
                    FilePath = Path.Combine(RootDir, r[tbl.RelPathField].ToString());

                    try
                    {
                        DicomStructure = DICOMStructure.LoadStructure(FilePath, false, false, r[tbl.IDField].ToString());
                        def = dICOMDefinitionsHandler.FindDefinitionByIdentifyingFields(DicomStructure);
                        if (def == null)
                        {
                            state = MappingState.RuleNotExists;
                        }
                        else
                        {
                            // The rules are reloaded for each file because each file can match a
                            // different definition ID.
                            CurrentRules.ReadRulesFromLoadedXML(RulesDirection.ToHL7, def.ID);
                            if (!CurrentRules.IsRulesDefined())
                            {
                                state = MappingState.RuleNotExists;
                            }
                            else
                            {
                                string ErrMessage = "";
                                // On failure ErrMessage holds the reason, which is logged wrapped
                                // in an exception.
                                if (!CurrentRules.ProceedMessage(DicomStructure.OuterXml, false, "", def.ID, "\r", true, ref ErrMessage))
                                {
                                    HL7MSG.Logger.Error("DICOM Mapping of '" + FilePath + "' failed", new Exception(ErrMessage), EventLogEvents.Error_DicomMapper);
                                    state = MappingState.Failed;
                                }
                                else
                                {
                                    state = MappingState.Success;
                                }
                            }
                        }
                    }
                    catch (Exception fileEx)
                    {
                        HL7MSG.Logger.Error("DICOM Mapping of '" + FilePath + "' failed", new Exception(fileEx.Message), EventLogEvents.Error_DicomMapper);
                        // The existence check after the exception separates missing files from
                        // files that failed to load or map.
                        state = File.Exists(FilePath) ? MappingState.Failed : MappingState.FileNotExist;
                    }

                    // The status and the last ID are saved for each row, not once per batch, so an
                    // interruption keeps the progress of every finished row.
                    DBService.UpdateDICOMFileAfterMapping(CurrentConnection, tbl.TableName, tbl.IDField, tbl.StatusField, LastID, (int)state);

                    tbl.LastID = LastID;
                    tbl.StoreLastIDToDB(CurrentConnection);
                }
            }
            // The count is the size of the fetched batch, including failed files.
            Console.Write(FilesToMap.Rows.Count.ToString() + " files processed\r\n");
            return true;
        }
    }
}
