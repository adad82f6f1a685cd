using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace DAL
{
    /// <summary>
    /// The common interface for data base services
    /// </summary>
    public interface IDBService
    {
        /// <summary>
        /// Gets the database name
        /// </summary>
        string DataBaseName { get; }

        /// <summary>
        /// Builds a generic connection object (persistent connection that user has to close manually)
        /// </summary>
        /// <returns>Persistent connection object</returns>
        object GetGenericConnection();

        /// <summary>
        /// Closes a generic connection object (persistent connection)
        /// </summary>
        void CloseGenericConnection(object Connection);

        /// <summary>
        /// Gets a list of all tables and views
        /// </summary>
        /// <returns>Database tables as DataTable</returns>
        DataTable GetTablesList();

        /// <summary>
        /// Gets a list of all database triggers
        /// </summary>
        /// <returns>Database triggers as DataTable</returns>
        DataTable GetTriggersList();

        /// <summary>
        /// Gets a list of all table columns
        /// </summary>
        /// <returns>Database table columns as DataTable</returns>
        DataTable GetColumnsList();

        /// <summary>
        /// Gets a list of all identity columns
        /// </summary>
        /// <returns>Database table identities as DataTable</returns>
        DataTable GetIdentitiesList(DataTable AllTables);

        /// <summary>
        /// Gets a list of all foreign keys
        /// </summary>
        /// <returns>Database table foreign keys as DataTable</returns>
        DataTable GetAllForeignKeys();
  
        /// <summary>
        /// Closes a database connection
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// Starts a DB transaction
        /// </summary>
        void StartTransaction();

        /// <summary>
        /// Rollbacks a DB transaction
        /// </summary>
        void RollbackTransaction();

        /// <summary>
        /// Commits a DB transaction
        /// </summary>
        void CommitTransaction();

        /// <summary>
        /// Executes a query that does not return anything
        /// </summary>
        /// <param name="SQLText">SQL text</param>
        /// <param name="UseTransaction">Is found in a tranaction or not</param>
        void ExecuteQuery(string SQLText, bool UseTransaction);

        /// <summary>
        /// Executes a non-query statement (using a persistent connection)
        /// </summary>
        int ExecuteQuery(object connection, string SQLText, bool UseTransaction);

        /// <summary>
        /// Executes a query that returns a DataTable
        /// </summary>
        /// <param name="TblName">Table Name</param>
        /// <param name="SQLText">SQL text</param>
        /// <returns>Data table with a result of the query</returns>
        DataTable GetTable(string TblName, string SQLText);

        /// <summary>
        /// Get all data to a new DataTable object from SQLite DB using SQL SELECT statement
        /// </summary>
        /// <param name="TableName">Table Name</param>
        /// <returns>Filled data table</returns>
        DataTable GetAllDataFromTable(string TableName);

        /// <summary>
        /// Get one row by where criteria
        /// </summary>
        /// <param name="TblName">Table name</param>
        /// <param name="WhereField">Where field name</param>
        /// <param name="WhereValue">Where field value</param>
        /// <returns>One data row</returns>
        DataRow GetOneDataRow(string TblName, string WhereField, string WhereValue);

        /// <summary>
        /// Insert a row to db with or without transaction
        /// </summary>
        /// <param name="TableName">table name to insert into</param>
        /// <param name="HasIdentity">is has an identity (returns the identity)</param>
        /// <param name="columns">colummns to insert</param>
        /// <param name="values">values to be inserted</param>
        /// <param name="SQLStr">SQL text that was used</param>
        object InsertRow(string TableName, bool HasIdentity, List<TableColumn> columns, List<string> values, ref string SQLStr);
 
        #region "cross-database methods"
        /// <summary>
        /// Builds SQL Statement for DateTime field assignment
        /// </summary>
        /// <param name="dt">date time</param>
        /// <returns>SQL  string</returns>
        string BuildDateToSQL(DateTime dt);
              
        /// <summary>
        /// Builds a quoted SQL date time value from its parts
        /// </summary>
        /// <returns>SQL string</returns>
        string BuildDateToSQLFromValues(string pDay, string pMonth, string pYear, string pHour, string pMinute, string pSecond);
      
        #endregion

        #region CONFIGURATION SPECIAL FUNCTIONS
        /// <summary>
        /// Returns a value of configuration key
        /// </summary>
        /// <param name="ConfigKey">config key</param>
        string GetCONFIGURATIONValue(string ConfigKey, bool CheckForNorExist);

        /// <summary>
        /// Updates a value of configuration key
        /// </summary>
        /// <param name="ConfigKey">config key</param>
        /// <param name="ConfigValue">new value to set</param>
        void UpdateCONFIGURATIONValue(string ConfigKey, string ConfigValue);
        /// <summary>
        /// Sets both Value and Description of an existing key. In the SQLite implementation a key
        /// that is not present is not created, and no error is raised; InsertONFIGURATIONValue adds
        /// new keys.
        /// </summary>
        void UpdateCONFIGURATIONValue(string ConfigKey, string ConfigValue, string ConfigDesc);
        /// <summary>
        /// Removes the configuration row with this key. In the SQLite implementation a missing key
        /// deletes nothing and raises no error.
        /// </summary>
        void DeleteConfigurationKey(string ConfigKey);
        /// <summary>
        /// Runs on a caller-owned connection obtained from GetGenericConnection. The caller keeps
        /// it open and closes it with CloseGenericConnection. In the SQLite implementation the
        /// statement does not join the service transaction.
        /// </summary>
        void UpdateCONFIGURATIONValue(object Connection,string ConfigKey, string ConfigValue);
        /// <summary>
        /// Inserts a key and value to configuration table
        /// </summary>
        /// <param name="ConfigKey">key</param>
        /// <param name="ConfigValue">value</param>
        /// <param name="Description">description</param>
        void InsertONFIGURATIONValue(string ConfigKey, string ConfigValue, string Description);
        #endregion 

        #region QUEUE SPECIAL FUNCTIONS

        /// <summary>
        /// Checks if queue table exists on a DB or not (if exists it returns is structure)
        /// </summary>
        /// <param name="ConnectionString">Connection string</param>
        /// <param name="TableName">Queue table name</param>
        /// <returns>Queue table structure (if exists)</returns>
        DataTable IfQueueTableExists(string ConnectionString, string TableName);

        /// <summary>
        /// Drops and re-creates the queue table with query
        /// </summary>
        /// <param name="ConnectionString">Connection string</param>
        /// <param name="QueueTableName">Queue table name</param>
        void RepairQueueTable(string ConnectionString, string QueueTableName);

        /// <summary>
        /// Gets all messages that wait in queue for sending
        /// </summary>
        /// <param name="QueueTableName">Queue table name</param>
        /// <param name="MaximumRetries">Maximum retries allowed</param>
        /// <param name="RetryFrequency">Concrete retry freugency</param>
        /// <returns>All rows by criteria as DataTable</returns>
        DataTable GetMessagesQueue(string QueueTableName, int MaximumRetries, int RetryFrequency);

        /// <summary>
        /// Updates a specified queue row
        /// </summary>
        /// <param name="QueueTableName">Queue table name</param>
        /// <param name="rowToUpdate">Queue row</param>
        void UpdateQueueRow(string QueueTableName, QueueRow rowToUpdate);

        /// <summary>
        /// Inserts one new queue row by QueueRow object
        /// </summary>
        /// <param name="QueueTableName">Queue table name</param>
        /// <param name="rowToInsert">Queue row</param>
        void InsertQueueRow(string QueueTableName, QueueRow rowToInsert, string RemoteApplicationName, string RemoteApplicationFacility);
        #endregion    
    
        #region DICOM APPLICATIONS (INPUT DATA, MAPPING RULES)

        /// <summary>
        /// The port is written into the SQL without quotes, so it must already be numeric text. A
        /// TS_group of "None" leaves dcm_profile out of the insert, so that column takes its table
        /// default.
        /// </summary>
        void InsertDICOMApplication(string alias, string ae_title, string host, string port,string TS_group);
        /// <summary>
        /// Matches the row by ApplicationId. A TS_group of "None" leaves the stored dcm_profile
        /// unchanged rather than clearing it; the port is written unquoted, as in
        /// InsertDICOMApplication.
        /// </summary>
        void UpdateDICOMApplication(int ApplicationId, string alias, string ae_title, string host, string port, string TS_group);
   
        #endregion

        #region Triggers

        /// <summary>
        /// Drops database trigger
        /// </summary>
        void DropTrigger(string triggerName);

        /// <summary>
        /// Gets a create trigger text for re-creation
        /// </summary>
        /// <param name="TriggerName">Trigger name</param>
        /// <param name="EventType">Event type, i.e. "ORU_R01"</param>
        /// <param name="TableName">Table name</param>
        /// <param name="FieldName">Field name</param>
        /// <param name="MessTypeField">Message typy field i.e. "msh_10_message_type"</param>
        /// <returns>Create trigger text</returns>
        string GetCreateTriggerText(string TriggerName, string EventType, string TableName, string FieldName, string MessTypeField);
       
        /// <summary>
        /// Gets a string that drops the trigger
        /// </summary>
        /// <param name="TriggerName">Trigger name</param>
        /// <returns>Drop trigger text</returns>
        string GetDropTriggerText(string TriggerName);
        
        #endregion

        #region DICOM Files Mapping

        /// <summary>
        /// Reads files in packets. It returns at most PacketSize rows whose IdField is greater than
        /// LastID and whose StateField equals NewState, in ascending id order. To get the next
        /// packet, pass the largest id of the current one as LastID. An empty table means no more
        /// files. For example, with PacketSize 100 and LastID 0 you get the first 100 matching ids;
        /// if the last of them is 250, the next call uses LastID 250.
        /// </summary>
        DataTable GetDICOMFilesForMapping(object connection, string TableName, string IdField, string StateField, string RelPathField, int LastID, int NewState, int PacketSize);
        /// <summary>
        /// Sets StateField to NewState for the single row whose IdField equals FileID, on the
        /// caller's connection and outside the service transaction.
        /// </summary>
        void UpdateDICOMFileAfterMapping(object connection, string TableName, string IdField, string StateField, int FileID, int NewState);
   
        #endregion
    }
}
