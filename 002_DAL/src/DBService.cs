/*
 * Keeps one active database back end, chosen by provider name, and passes table, configuration,
 * queue, trigger and DICOM calls on to it. LoadCurrentDBService has to run first. It builds the
 * back end through GetServiceByProvider and, by default, has LoadTableList read tables, columns,
 * identities, foreign keys and triggers into the static Tables and AllTablesList caches.
 * FindTable, FindTriggersByTable and IsStartPointValid read only those caches, and CreateTrigger
 * and DropTrigger update them after running their SQL. CheckConnection, IsInitialCatalogEmpty,
 * IfQueueTableExists and RepairQueueTable build a back end of their own from the given settings
 * instead of using the current one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using System.Data.SQLite;

namespace DAL
{
    public class DBService
    {
        /// <summary>
        /// Rebuilt from scratch on each LoadTableList and null until the first load with LoadTables
        /// true, so the cache lookups need a prior load.
        /// </summary>
        static List<TableEntry> _Tables;
        public static List<TableEntry> Tables
        {
            get { return _Tables; }
        }
        /// <summary>
        /// Table names in load order; LoadTableList uses it to skip repeated rows, so each name
        /// appears once.
        /// </summary>
        static List<String> _AllTablesList;
        public static List<String> AllTablesList
        {
            get { return _AllTablesList; }
        }

        /// <summary>
        /// Set when a table named exactly MESSAGES has a column named exactly message_type; reset
        /// to false at the start of every table load.
        /// </summary>
        public static Boolean HasMESSAGES_Type = false;


        /// <summary>
        /// Set by LoadCurrentDBService; every forwarding method below calls through it and so needs
        /// it to be non-null.
        /// </summary>
        static IDBService CurrentDBService;

        /// <summary>
        /// False when no back end is loaded, because an is-test on null yields false.
        /// </summary>
        public static Boolean IsMSSQL { get { return CurrentDBService is MSSQLDBService; } }
        #region Connection routines
        /// <summary>
        /// Opens a back end just for this check and reports its database name through InitCatalog.
        /// An unknown provider leaves InitCatalog unchanged, and errors from connecting reach the
        /// caller.
        /// </summary>
        public static void CheckConnection(String ConnectionString, String ProviderName, ref string InitCatalog)
        {
            IDBService service = GetServiceByProvider(ConnectionString, ProviderName);
            if (service != null)
            {
                InitCatalog = service.DataBaseName;
                service.CloseConnection();
            }

        }

        /// <summary>
        /// Builds a back end just for this check, closes it, then compares its database name with
        /// the empty string.
        /// </summary>
        public static Boolean IsInitialCatalogEmpty(String ConnectionString, String ProviderName)
        {
            IDBService service = GetServiceByProvider(ConnectionString, ProviderName);
            service.CloseConnection();
            return service.DataBaseName == "";
        }

        /// <summary>
        /// Closes any previous back end, replaces it, optionally reloads the schema cache and
        /// closes again, leaving the back end loaded but not holding a connection. Any failure
        /// comes back as ApplicationException with the original message appended. If the failure
        /// happens while loading tables, CurrentDBService already points at the new back end.
        /// </summary>
        public static void LoadCurrentDBService(String ConnectionString, String ProviderName, Boolean LoadTables = true)
        {
            try
            {
                if (CurrentDBService != null)
                    CurrentDBService.CloseConnection();
                CurrentDBService = DBService.GetServiceByProvider(ConnectionString, ProviderName);
                if (LoadTables) LoadTableList();
                if (CurrentDBService != null)
                    CurrentDBService.CloseConnection();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to establish connection to your Data Base. " + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Returns the back end's own connection as object; pass it to the overloads that take a
        /// connection and release it with CloseGenericConnection.
        /// </summary>
        public static object CreateGenericConnection()
        {
            return CurrentDBService.GetGenericConnection();
        }

        public static void CloseGenericConnection(object Connection)
        {
            CurrentDBService.CloseGenericConnection(Connection);
        }

        /// <summary>
        /// Matches the exact, case-sensitive strings; any other provider name, including null,
        /// yields null rather than an exception.
        /// </summary>
        private static IDBService GetServiceByProvider(String ConnectionString, String ProviderName)
        {
            switch (ProviderName)
            {
                case "System.Data.SqlClient":
                    return new MSSQLDBService(ConnectionString);
                       
                case "mysql" :
                    return new MySQLDBService(ConnectionString);

                case "SQLite":
                    return new SQLiteDBService(ConnectionString);

            }
            return null;
        }
        #endregion
        #region Data Base data routines

        /// <summary>
        /// Reads the five schema tables once, then for each table row picks out that table's
        /// columns, foreign keys, identities and triggers and builds a TableEntry. Each schema
        /// table that comes back null throws ApplicationException, leaving the caches partly reset.
        /// </summary>
        private static void LoadTableList()
        {
            HasMESSAGES_Type = false;
            _AllTablesList = new List<string>();
            _Tables = new List<TableEntry>();
            // The filters below rely on column names: Name here, TABLE_NAME in columns and
            // triggers, FK_Table in foreign keys and TableName in identities.
            DataTable AllTables = CurrentDBService.GetTablesList();
            if (AllTables == null) throw new ApplicationException("AllTables is NULL");
            DataTable AllColumns = CurrentDBService.GetColumnsList();
            if (AllColumns == null) throw new ApplicationException("AllColumns is NULL");
            // The identity list is built from the table list just read.
            DataTable AllIdentities = CurrentDBService.GetIdentitiesList(AllTables);
            if (AllIdentities == null) throw new ApplicationException("AllIdentities is NULL");
            DataTable AllForeignKeys = CurrentDBService.GetAllForeignKeys();
            if (AllForeignKeys == null) throw new ApplicationException("AllForeignKeys is NULL");
            DataTable AllTriggers = CurrentDBService.GetTriggersList();
            if (AllTriggers == null) throw new ApplicationException("AllTriggers is NULL");
            TableEntry tbl = null;
            DataRow[] rrForeignKeys = null;
            DataRow[] rrColumns = null;
            DataRow[] rrIdents = null;
            DataRow[] rrTriggers = null;
            String tblName="";
            if (AllTables != null)
            {
                foreach (DataRow tables_row in AllTables.Rows)
                {
                    tblName = tables_row["Name"].ToString();
                    // A repeated name keeps only the entry built from its first row.
                    if (_AllTablesList.Contains(tblName)) continue;
                    _AllTablesList.Add(tblName);
                    // Doubling single quotes keeps the name intact inside the quoted filter
                    // literal, for example ab'c becomes 'ab''c'.
                    String tblNameFilter = tblName.Replace("'", "''");
                    if (AllColumns != null)
                    {
                        // The empty sort string keeps the rows in their original order.
                        rrColumns = AllColumns.Select("TABLE_NAME = '" + tblNameFilter + "'", "");
                    }
                    if (AllForeignKeys != null)
                    {
                        rrForeignKeys = AllForeignKeys.Select("FK_Table='" + tblNameFilter + "'", "");
                    }
                    if (AllIdentities != null)
                    {
                        rrIdents = AllIdentities.Select("TableName ='" + tblNameFilter + "'", "");
                    }
                    if (AllTriggers != null)
                    {
                        rrTriggers = AllTriggers.Select("TABLE_NAME ='" + tblNameFilter + "'", "");
                    }
                    tbl = new TableEntry(tblName, rrColumns, rrForeignKeys, rrIdents,rrTriggers);
                    _Tables.Add(tbl);
                    // Exact, case-sensitive match here, unlike the case-insensitive FindTable.
                    if (tbl.TableName == "MESSAGES")
                    {
                        foreach (TableColumn tblC in tbl.ColumnsList)
                        {
                            if (tblC.ColumnName == "message_type")
                            {
                                HasMESSAGES_Type = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear, case-insensitive search through ToUpper on both names; returns the first match
        /// or null.
        /// </summary>
        public static TableEntry FindTable(String TableName)
        {
            foreach (TableEntry tbl in _Tables)
            {
                if (tbl.TableName.ToUpper() == TableName.ToUpper())
                {
                    return tbl;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the cached entry's own list, so changes by the caller alter the cache. Null
        /// means no such table, while a table without triggers gives an empty list.
        /// </summary>
        public static List<Trigger> FindTriggersByTable(String TableName)
        {
            foreach (TableEntry tbl in _Tables)
            {
                if (tbl.TableName.ToUpper() == TableName.ToUpper())
                {
                    return tbl.Triggers;
                }
            }
            return null;
        }

        /// <summary>
        /// The table name goes into the SQL text as given.
        /// </summary>
        public static DataTable GetAllDataFromTable(String TableName)
        {
            return CurrentDBService.GetTable(TableName, "SELECT * FROM " + TableName);
        }

        /// <summary>
        /// Probes by reading every row of the table. Any exception, including a connection failure,
        /// counts as the table not existing.
        /// </summary>
        public static Boolean IfTableExists(String TableName)
        {
            try
            {
                GetAllDataFromTable(TableName);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// WhereValue is inserted as given, so text values must bring their own quotes: field F
        /// with value 'abc' gives where F='abc'. Null comes back both for no rows and for errors.
        /// Only errors write ErrMess, so callers tell the two apart through ErrMess.
        /// </summary>
        public static DataRowCollection GetDataRowsSet(String TblName, String WhereField, String WhereValue, ref String ErrMess)
        {
            String sqlq = null;
            DataTable AllRows = null;
            try
            {
                sqlq = "select * from " + TblName + " where " + WhereField + "=" + WhereValue;
                AllRows = CurrentDBService.GetTable(TblName, sqlq);
                if (AllRows != null && AllRows.Rows.Count > 0)
                {
                    return AllRows.Rows;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrMess = ex.Message;
                return null;
            }
        }

        public static DataRow GetOneDataRow(String TblName, String WhereField, String WhereValue)
        {
            return CurrentDBService.GetOneDataRow(TblName, WhereField, WhereValue);
        }

        public static void StartTransaction()
        {
            CurrentDBService.StartTransaction();
        }

        public static void CommitTransaction()
        {
            CurrentDBService.CommitTransaction();
        }


        public static void RollbackTransaction()
        {
            CurrentDBService.RollbackTransaction();
        }

        public static void ExecuteQuery(String commandText, Boolean UseTransaction)
        {
            CurrentDBService.ExecuteQuery(commandText, UseTransaction);
        }

        public static object InsertRow(String TableName, bool HasIdentity, List<TableColumn> columns, List<String> values, ref String SQLStr)
        {
            return CurrentDBService.InsertRow(TableName, HasIdentity, columns, values, ref SQLStr);
        }

        /// <summary>
        /// Passes each part as unpadded text, so day 5, hour 9 and minute 7 arrive as "5", "9" and
        /// "7"; the back end builds the literal from them.
        /// </summary>
        public static string BuildDateToSQL(DateTime dt)
        {
            return BuildDateToSQLFromValues(dt.Day.ToString(), dt.Month.ToString(), dt.Year.ToString(), dt.Hour.ToString(), dt.Minute.ToString(), dt.Second.ToString());
        }

        public static string BuildDateToSQLFromValues(string pDay, string pMonth, string pYear, string pHour, string pMinute, string pSecond)
        {
            return CurrentDBService.BuildDateToSQLFromValues(pDay, pMonth, pYear, pHour, pMinute, pSecond);
        }

        public static String GetCONFIGURATIONValue(String ConfigKey, Boolean CheckForNorExist = false)
        {
            return CurrentDBService.GetCONFIGURATIONValue(ConfigKey, CheckForNorExist);
        }

        public static void DeleteConfigurationKey(String ConfigKey)
        {
            CurrentDBService.DeleteConfigurationKey(ConfigKey);
        }

        public static DataTable GetConfigurationValues()
        {
            //CONFIGURATION table contains for each ST child an additional param - 
            //Key="(ST_Name)_last_id"
            //values with this key are not used in GUI
            //so we need to remove rows with this key from result table
            DataTable confDupl = CurrentDBService.GetTable("CONFIGURATION", "SELECT * FROM CONFIGURATION");
            // Walks backwards so the indexes of rows not yet visited stay valid if Delete removes
            // a row at once. AcceptChanges then drops rows marked deleted. The match is a
            // case-sensitive substring test anywhere in Key.
            if (confDupl != null && confDupl.Rows.Count > 0)
            {
                for (int i = confDupl.Rows.Count-1; i >= 0;i--)
                {
                    if (confDupl.Rows[i]["Key"].ToString().Contains("_last_id"))
                        confDupl.Rows[i].Delete();
                }
                confDupl.AcceptChanges();
            }
            return confDupl;
        }

        public static void UpdateCONFIGURATIONValue(String ConfigKey, String ConfigValue, String ConfigDesc)
        {
            CurrentDBService.UpdateCONFIGURATIONValue(ConfigKey, ConfigValue, ConfigDesc);            
        }
        /// <summary>
        /// Adds a new key through the back end's insert call instead of updating an existing one.
        /// </summary>
        public static void InsertFIGURATIONValue(String ConfigKey, String ConfigValue, String ConfigDesc)
        {
            CurrentDBService.InsertONFIGURATIONValue(ConfigKey, ConfigValue, ConfigDesc);
            
        }

        /// <summary>
        /// Overload that works on a caller-supplied connection from CreateGenericConnection.
        /// </summary>
        public static void UpdateCONFIGURATIONValue(object Connection, String ConfigKey, String ConfigValue)
        {
            CurrentDBService.UpdateCONFIGURATIONValue(Connection, ConfigKey, ConfigValue);

        }
        /// <summary>
        /// Checks only the cached schema, not the database; both the table and the column name
        /// match case-insensitively.
        /// </summary>
        public static Boolean IsStartPointValid(String StartTable, String StartField)
        {
            TableEntry tbl = DBService.FindTable(StartTable);
            if (tbl != null)
            {
                if (tbl.FindColumnByName(StartField) != null)
                    return true;
            }
            return false;
        }
        
        #endregion

        #region Queue table
        
        /// <summary>
        /// Builds its own back end from the settings and does not close it here. Any exception is
        /// swallowed and gives null, the same result as an unknown provider.
        /// </summary>
        public static DataTable IfQueueTableExists(String ConnectionString, String ProviderName, String QueueTableName)
        {
            try
            {
                IDBService service = GetServiceByProvider(ConnectionString, ProviderName);
                if (service != null)
                {
                    DataTable dtr = service.IfQueueTableExists(ConnectionString, QueueTableName);
                    return dtr;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                string tt = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Needs all twelve que_ columns and stops at the first one missing; extra columns are
        /// allowed. dt must not be null, and IfQueueTableExists can return null, so check before
        /// calling.
        /// </summary>
        public static Boolean IsQueueTableValid(DataTable dt)
        {
            Boolean allCorrect = true;
            if (!dt.Columns.Contains("que_id"))
            {
                allCorrect = false;
            }
            else
            {
                if (!dt.Columns.Contains("que_start_value"))
                {
                    allCorrect = false;
                }
                else
                {
                    if (!dt.Columns.Contains("que_event_type"))
                    {
                        allCorrect = false;
                    }
                    else
                    {
                        if (!dt.Columns.Contains("que_data_type"))
                        {
                            allCorrect = false;
                        }
                        else
                        {
                            if (!dt.Columns.Contains("que_last_error_message"))
                            {
                                allCorrect = false;
                            }
                            else
                            {
                                if (!dt.Columns.Contains("que_status"))
                                {
                                    allCorrect = false;
                                }
                                else
                                {
                                    if (!dt.Columns.Contains("que_last_error_code"))
                                    {
                                        allCorrect = false;
                                    }
                                    else
                                    {
                                        if (!dt.Columns.Contains("que_retry_count"))
                                        {
                                            allCorrect = false;
                                        }
                                        else
                                        {
                                            if (!dt.Columns.Contains("que_creation_date"))
                                            {
                                                allCorrect = false;
                                            }
                                            else
                                            {
                                                if (!dt.Columns.Contains("que_update_date"))
                                                {
                                                    allCorrect = false;
                                                }
                                                else
                                                {
                                                    if (!dt.Columns.Contains("que_app_name"))
                                                    {
                                                        allCorrect = false;
                                                    }
                                                    else
                                                    {
                                                        if (!dt.Columns.Contains("que_app_facility"))
                                                        {
                                                            allCorrect = false;
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            return allCorrect;
        }

        
        #endregion

        #region Messages queue
        public static DataTable GetMessagesQueue(String QueueTableName, int MaximumRetries, int RetryFrequency)
        {
            return CurrentDBService.GetMessagesQueue(QueueTableName, MaximumRetries, RetryFrequency);
        }

        public static void UpdateQueueRow(String QueueTableName, QueueRow rowToUpdate)
        {
            CurrentDBService.UpdateQueueRow(QueueTableName, rowToUpdate);
        }

        /// <summary>
        /// QueueId is numeric, so it goes into the statement without quotes, outside any
        /// transaction.
        /// </summary>
        public static void DeleteQueueRow(String QueueTableName, Int64 QueueId)
        {
            CurrentDBService.ExecuteQuery("DELETE FROM "+QueueTableName+" WHERE que_id="+QueueId, false);
        }

        public static void InsertQueueRow(String QueueTableName, QueueRow rowToInsert, String RemoteApplicationName, String RemoteApplicationFacility)
        {
            CurrentDBService.InsertQueueRow(QueueTableName, rowToInsert, RemoteApplicationName, RemoteApplicationFacility);
        
        }
        #endregion

        #region MLLP queue
        /// <summary>
        /// Static call needing no connection: picks the provider's script builder, and an unknown
        /// provider gives an empty string.
        /// </summary>
        public static String GetRepairQueueTableText(String ProviderName,String QueueTableName,Boolean AddDrop)
        {
            switch (ProviderName)
            {
                case "System.Data.SqlClient":
                    return MSSQLDBService.GetRepairQueueTableText(QueueTableName, AddDrop);
                       
                case "mysql" :
                    return MySQLDBService.GetRepairQueueTableText(QueueTableName, AddDrop);

                case "SQLite":
                    return SQLiteDBService.GetRepairQueueTableText(QueueTableName, AddDrop);

            }
            return "";
        }

        /// <summary>
        /// Uses a back end built only for this call; an unknown provider does nothing.
        /// </summary>
        public static void RepairQueueTable(String ConnectionString, String ProviderName, String QueueTableName)
        {
            IDBService service = GetServiceByProvider(ConnectionString, ProviderName);
            if (service != null)
            {
                service.RepairQueueTable(ConnectionString, QueueTableName);
                service.CloseConnection();
            }

        }

        public static DataTable GetTRANSFER_SYNTAX_GROUP()
        {
            return CurrentDBService.GetTable("TRANSFER_SYNTAX_GROUP", "SELECT * FROM TRANSFER_SYNTAX_GROUP");
        }

        public static DataTable GetDICOMApplications()
        {
            return CurrentDBService.GetTable("DICOM_APPLICATIONS", "SELECT * FROM DICOM_APPLICATIONS");
        }
        public static void InsertDICOMApplication(String alias, String ae_title, String host, String port, String TS_group)
        {
            CurrentDBService.InsertDICOMApplication(alias, ae_title, host, port, TS_group);

        }
        public static void UpdateDICOMApplication(int ApplicationId, String alias, String ae_title, String host, String port, String TS_group)
        {
            CurrentDBService.UpdateDICOMApplication(ApplicationId, alias, ae_title, host, port, TS_group);
        }
        /// <summary>
        /// Runs outside any transaction; the numeric id needs no quoting.
        /// </summary>
        public static void DeleteDICOMApplication(int ApplicationId)
        {
            CurrentDBService.ExecuteQuery("DELETE FROM DICOM_APPLICATIONS WHERE id=" + ApplicationId, false);

        }
        #endregion


        #region Trigger manipulation
        /// <summary>
        /// Drops the trigger in the database first, so a failing drop leaves the cache unchanged.
        /// The cache is updated only when TableName is non-empty and found; the name match is
        /// case-sensitive and removes the first match. The break is needed because the foreach must
        /// not continue after the list changes.
        /// </summary>
        public static void DropTrigger(String TableName,string triggerName)
        {
            CurrentDBService.DropTrigger(triggerName);
            if (TableName != "")
            {
                TableEntry tbl = DBService.FindTable(TableName);
                if (tbl != null)
                {
                    foreach (Trigger tr in tbl.Triggers)
                    {
                        if (tr.TriggerName == triggerName)
                        {
                            tbl.Triggers.Remove(tr);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the script outside a transaction and records the trigger in the cache only if that
        /// succeeds; duplicate names are not checked.
        /// </summary>
        public static void CreateTrigger(String TableName, String triggerName, String triggerText)
        {
            ExecuteQuery(triggerText, false);
            TableEntry tbl = DBService.FindTable(TableName);
            if (tbl!=null)
            {
                tbl.Triggers.Add(new Trigger(TableName, triggerName, triggerText));
            }
        }


        /// <summary>
        /// An EventType longer than five characters is reshaped from its first six characters:
        /// "ABCDEF" becomes "ABC^DEF", and "ABCDEFG" also becomes "ABC^DEF". Shorter values pass
        /// through unchanged.
        /// </summary>
        public static String GetCreateTriggerText(String TriggerName, String EventType, String TableName, String FieldName, String MessTypeField)
        {
            string eventStr = EventType;
            if (EventType.Length > 5)
            {
                eventStr = EventType.Substring(0, 3) + "^" + EventType.Substring(3,3);
            }
           
            return CurrentDBService.GetCreateTriggerText(TriggerName, eventStr, TableName, FieldName, MessTypeField);
        }

        public static String GetDropTriggerText(String TriggerName)
        {
            return CurrentDBService.GetDropTriggerText(TriggerName);           
        }

        #endregion

        #region DICOM Mapper
        public static DataTable GetDICOMFilesForMapping(object connection, String TableName, String IdField, String StateField, String RelPathField, Int32 LastID, Int32 NewState, Int32 PacketSize)
        {
            return CurrentDBService.GetDICOMFilesForMapping(connection, TableName, IdField, StateField, RelPathField, LastID, NewState, PacketSize);
        }

        public static void UpdateDICOMFileAfterMapping(object connection, String TableName, String IdField, String StateField, Int32 FileID, Int32 NewState)
        {
            CurrentDBService.UpdateDICOMFileAfterMapping(connection, TableName, IdField, StateField, FileID, NewState);
        }

        /// <summary>
        /// Reads the whole table and returns file_id of the first row in whatever order the
        /// database returns; an empty or null result gives "0".
        /// </summary>
        public static String GetFirstDICOMFileID()
        {
            DataTable tbl=CurrentDBService.GetTable("DICOM_FILES", "SELECT * FROM DICOM_FILES");
            if (tbl != null && tbl.Rows.Count > 0)
                return tbl.Rows[0]["file_id"].ToString();
            return "0";
        }

        /// <summary>
        /// An empty stored value inserts the key with "0" and returns 0. A value that
        /// Convert.ToInt32 rejects, such as "abc" or "99999999999", is reset to "0" and returns 0,
        /// while "42" returns 42.
        /// </summary>
        public static Int32 GetLastProccessedByMapperID(String confKey)
        {
            String lastID = CurrentDBService.GetCONFIGURATIONValue(confKey, false);
            if (lastID == "")
            {
                CurrentDBService.InsertONFIGURATIONValue(confKey, "0", "Last ID processed by DICOM mapper");
                return 0;
            }
            else
            {
                try
                {
                    return Convert.ToInt32(lastID);
                }
                catch (Exception)
                {
                    CurrentDBService.UpdateCONFIGURATIONValue(confKey, "0");
                    return 0;
                }

            }

        }

        #endregion





    }
}
