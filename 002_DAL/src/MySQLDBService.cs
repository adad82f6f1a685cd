/*
 * Gives a MySQL database access to the rest of the program: it reads schema details from
 * INFORMATION_SCHEMA, runs SQL text, manages one local transaction, and builds SQL for a
 * configuration table, a DICOM file state table, an HL7 queue table and the triggers that fill
 * that queue. Reads go through GetTable, which opens a new connection for each call, fills a
 * DataTable, then closes the connection and clears its pool. Writes go through ExecuteQuery and
 * ExecuteScalar. These join the active transaction when StartTransaction has been called and
 * UseTransaction is true; otherwise they open and tear down their own connection. The constructor
 * opens a long-lived connection that is used only to host transactions, and it records the
 * database name that filters every schema query.
 */
using System;
using System.Data;
using System.Text;

using System.Collections.Generic;
using System.Globalization;

using MySql.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;

/// This module has been constructed as copy of the MSSQL data access module
/// This contains all the functions that is expected to work for the SQL specific
/// to MYSQL.

namespace DAL
{
    /// <summary>
    /// Implements IDBService for MySQL. It holds three pieces of state that its methods share: the
    /// connection string used to create short-lived connections, the long-lived transaction
    /// connection, and the current transaction.
    /// </summary>
    public class MySQLDBService : IDBService
    {
        /// <summary>
        /// Set once in the constructor. GetTable, GetGenericConnection, ExecuteQuery and
        /// ExecuteScalar each build a fresh connection from it.
        /// </summary>
        string _ConnectionString = "";

        /// <summary>
        /// Opened in the constructor and used only by StartTransaction and CloseConnection, so any
        /// transaction runs on this connection rather than on the per-call ones.
        /// </summary>
        MySql.Data.MySqlClient.MySqlConnection _connection;
        public string DataBaseName
        {
            get { return _DBName; }
        }
        string _DBName = "";

        /// <summary>
        /// Opens the connection before the string is parsed, so a server that cannot be reached
        /// throws here and no object is created.
        /// </summary>
        public MySQLDBService(string ConnectionString)
        {
            _connection = new MySqlConnection(ConnectionString);
            _connection.Open();

            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(ConnectionString);
            // The Database key of the connection string; the schema queries place it as a quoted
            // literal to restrict INFORMATION_SCHEMA rows to this database.
            _DBName = builder.Database;
            _ConnectionString = ConnectionString;
        }

        /// <summary>
        /// A null value passes through as null, and C# string concatenation turns it into nothing,
        /// so "'" + EscapeValue(null) + "'" produces the SQL literal ''. Other values get quotes
        /// and backslashes escaped so they can sit inside a single-quoted literal.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        #region database connection
        /// <summary>
        /// The caller owns the opened connection and must hand it back to CloseGenericConnection;
        /// the overloads that take an object Connection expect a connection obtained here.
        /// </summary>
        public object GetGenericConnection()
        {
            MySqlConnection conn = new MySqlConnection(_ConnectionString);
            conn.Open();
            return conn;
        }
        public void CloseGenericConnection(object Connection)
        {
            // The as cast yields null for anything that is not a MySqlConnection, and the Close
            // call then throws NullReferenceException.
            MySqlConnection conn = Connection as MySqlConnection;
            conn.Close();
        }
        public void CloseConnection()
        {
            if (_connection != null)
            {
                _connection.Close();
                // Clears the pool after closing, so the physical connections pooled for this
                // connection string are released and not just returned to the pool.
                MySqlConnection.ClearPool(_connection);
            }
        }
        #endregion

        #region get schema data
        /// <summary>
        /// Gets a description of tables available in the system. 
        /// </summary>
        /// <returns></returns>
        public DataTable GetTablesList()
        {
            StringBuilder sb = new StringBuilder();
            // The Name alias is wrapped in backticks and is the column callers read; the rows are
            // sorted by it.
            sb.AppendLine("SELECT TABLE_NAME AS `Name` FROM INFORMATION_SCHEMA.TABLES");
            sb.AppendLine(" WHERE TABLE_SCHEMA = '" + _DBName + "'");
            sb.AppendLine(" order by `Name`");

            return GetTable("Tables", sb.ToString());

        }
        /// <summary>
        /// Reshapes each INFORMATION_SCHEMA.TRIGGERS row into a name, a table and a rebuilt CREATE
        /// TRIGGER statement. For example, trigger T with timing AFTER and event INSERT on table x
        /// gives "CREATE TRIGGER T", "AFTER INSERT", "ON x", "FOR EACH ROW", then the stored body,
        /// one per line.
        /// </summary>
        public DataTable GetTriggersList()
        {
            //This to make trigger statement the same as in SQLServer
            /*
            * TRIGGER_CATALOG 	TRIGGER_SCHEMA 	TRIGGER_NAME 	EVENT_MANIPULATION 	EVENT_OBJECT_CATALOG 	
            *   EVENT_OBJECT_SCHEMA 	EVENT_OBJECT_TABLE 	ACTION_ORDER 	ACTION_CONDITION 	ACTION_STATEMENT 	
            *   ACTION_ORIENTATION 	ACTION_TIMING 	ACTION_REFERENCE_OLD_TABLE 	ACTION_REFERENCE_NEW_TABLE 	ACTION_REFERENCE_OLD_ROW 	
            *   ACTION_REFERENCE_NEW_ROW 	CREATED 	SQL_MODE 	DEFINER 	CHARACTER_SET_CLIENT 	COLLATION_CONNECTION 	DATABASE_COLLATION
            */
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT * FROM INFORMATION_SCHEMA.TRIGGERS");
            sb.AppendLine(" WHERE TRIGGER_SCHEMA = '" + _DBName + "'");
            sb.AppendLine(" order by EVENT_OBJECT_TABLE");
            DataTable allTriggers = GetTable("AllTriggers", sb.ToString());

            // The result always has these three columns, even when the database has no triggers
            // and the loop adds no rows.
            DataTable table = new DataTable("Triggers");
            table.Columns.Add(new DataColumn("TRIGGER_NAME"));
            table.Columns.Add(new DataColumn("TABLE_NAME"));
            table.Columns.Add(new DataColumn("TRIGGER_DEFINITION"));

            if (allTriggers != null && allTriggers.Rows.Count > 0)
            {
                foreach (DataRow trgr in allTriggers.Rows)
                {
                    DataRow newRow = table.NewRow();
                    newRow["TRIGGER_NAME"] = trgr["TRIGGER_NAME"].ToString();
                    newRow["TABLE_NAME"] = trgr["EVENT_OBJECT_TABLE"].ToString();

                    StringBuilder sbTrigger = new StringBuilder();
                    sbTrigger.AppendLine("CREATE TRIGGER " + trgr["TRIGGER_NAME"].ToString());
                    sbTrigger.AppendLine(trgr["ACTION_TIMING"].ToString() + " " + trgr["EVENT_MANIPULATION"].ToString());
                    sbTrigger.AppendLine("ON " + trgr["EVENT_OBJECT_TABLE"].ToString());
                    sbTrigger.AppendLine("FOR EACH ROW ");
                    sbTrigger.AppendLine(trgr["ACTION_STATEMENT"].ToString());
                    newRow["TRIGGER_DEFINITION"] = sbTrigger.ToString();

                    table.Rows.Add(newRow);
                }
            }

            // Marks the added rows as Unchanged, so the returned table looks like freshly loaded
            // data rather than pending inserts.
            table.AcceptChanges();
            return table;
        }
        /// <summary>
        /// Gets a description of all table columns available in the database.
        /// </summary>
        /// <returns></returns>
        public DataTable GetColumnsList()
        {
            StringBuilder sb = new StringBuilder();
            // CHARACTER_MAXIMUM_LENGTH is NULL for non-character types, so callers see DBNull in
            // that column for numeric and date columns.
            sb.AppendLine("select COLUMN_NAME,TABLE_NAME,DATA_TYPE,IS_NULLABLE,CHARACTER_MAXIMUM_LENGTH");
            sb.AppendLine(" from INFORMATION_SCHEMA.COLUMNS");
            sb.AppendLine(" WHERE TABLE_SCHEMA = '" + _DBName + "'");
            sb.AppendLine(" order by TABLE_NAME");

            return GetTable("Columns", sb.ToString());

        }
        /// <summary>
        /// Returns a description of all the columns that are auto-increment
        /// with their respective table names.
        /// </summary>
        public DataTable GetIdentitiesList(DataTable AllTables)
        {
            // Reads auto-increment columns for the whole database. The passed table is not
            // consulted; the rows come from INFORMATION_SCHEMA.COLUMNS alone.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("SELECT TABLE_NAME as TableName, COLUMN_NAME as IdentityName");
            sb.AppendLine(" FROM INFORMATION_SCHEMA.COLUMNS");
            sb.AppendLine(" WHERE TABLE_SCHEMA = '" + _DBName + "'");
            // The wildcards let the match succeed even when EXTRA holds other flags next to
            // auto_increment.
            sb.AppendLine("AND EXTRA like '%auto_increment%'");
            return GetTable("Identities", sb.ToString());

        }
        public DataTable GetAllForeignKeys()
        {
            StringBuilder sb = new StringBuilder();

            // key_column_usage has one row per column of a key, so a composite foreign key
            // produces several rows with the same FK_Table and PK_Table.
            sb.AppendLine("select table_name as FK_Table, column_name as FK_Column,");
            sb.AppendLine("referenced_table_name as PK_Table, referenced_column_name as PK_Column");
            sb.AppendLine("from     information_schema.key_column_usage");
            sb.AppendLine(" where referenced_table_name is not null");
            sb.AppendLine(" AND TABLE_SCHEMA = '" + _DBName + "'");
            sb.AppendLine("ORDER BY FK_Table");

            return GetTable("FKs", sb.ToString());
        }
        #endregion get schema data

        #region get and run sql queries and return data
        /// <summary>
        /// Runs on a connection that the caller owns and leaves it in the state it was given. The
        /// data adapter opens a closed connection for the fill and closes it again afterwards.
        /// </summary>
        public DataTable GetTable(MySqlConnection conn, string TblName, string SQLText)
        {
            DataTable table = new DataTable();

            MySqlDataAdapter adapter = new MySqlDataAdapter(SQLText, conn);

            adapter.Fill(table);

            // The name is set after Fill, so it overrides whatever name the adapter would have
            // given the table.
            table.TableName = TblName;
            return table;

        }
        /// <summary>
        /// Opens its own connection for each call, so it never sees uncommitted changes made inside
        /// the active transaction.
        /// </summary>
        public DataTable GetTable(string TblName, string SQLText)
        {
            MySqlConnection conn = new MySqlConnection(_ConnectionString);
            conn.Open();
            DataTable table = new DataTable();
            MySqlDataAdapter adapter = new MySqlDataAdapter(SQLText, conn);
            adapter.Fill(table);
            table.TableName = TblName;

            conn.Close();

            /// Clearing the pool seems to be crucial needs to called each time the connection is no longer required
            MySql.Data.MySqlClient.MySqlConnection.ClearPool(conn);
            conn.Dispose();
            return table;

        }
        public DataTable GetAllDataFromTable(string TableName)
        {
            // TableName is used both as the SQL identifier and as the DataTable name, exactly as
            // given.
            return GetTable(TableName, "SELECT * FROM " + TableName);
        }

        /// <summary>
        /// Gets the data from database pertaining to single table with the passed SQLText
        /// </summary>
        public DataRow GetOneDataRow(string TblName, string WhereField, string WhereValue)
        {
            // Every failure, such as bad SQL or a lost connection, returns null just like "no
            // match". WhereValue goes into the SQL as is, so string values must arrive already
            // quoted. For example, ("CONFIGURATION", "`Key`", "'X'") runs select * from
            // CONFIGURATION where `Key`='X'.
            try
            {
                string SQLText = "select * from " + TblName + " where " + WhereField + "=" + WhereValue;
                DataTable dtable = GetTable(TblName, SQLText);
                if (dtable != null && dtable.Rows.Count > 0)
                {
                    // Only the first row is returned; any further matches are ignored.
                    return dtable.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Transactions
        /// Start a local transaction
        /// </summary>
        private MySqlTransaction trans = null;
        /// <summary>
        /// Only one transaction is tracked at a time; calling this again overwrites the reference
        /// to any earlier transaction.
        /// </summary>
        public void StartTransaction()
        {
            // Reopens the shared connection if it was closed, for example by CloseConnection,
            // before a transaction is started on it.
            if (_connection.State != ConnectionState.Open) _connection.Open();
            trans = _connection.BeginTransaction();
        }

        /// <summary>
        /// Commit the transaction
        /// </summary>
        public void CommitTransaction()
        {
            // When the commit fails, a rollback is attempted. If the rollback also fails, its
            // message is thrown instead and the commit error is lost; otherwise the commit error's
            // type and message are wrapped in an ApplicationException.
            try
            {
                trans.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    RollbackTransaction();
                }
                catch (Exception ex2)
                {
                    throw new System.ApplicationException(ex2.Message);
                }

                throw new System.ApplicationException("Commit Exception Type: " + ex.GetType() + 
                                                      Environment.NewLine + " Message: " + ex.Message);
            }
            finally
            {
                // Runs whether or not the commit succeeded, so later calls with UseTransaction
                // true fall back to their own connections.
                trans = null;
            }
        }

        /// <summary>
        /// Rollback the transaction
        /// </summary>
        public void RollbackTransaction()
        {
            // If no transaction is active, the NullReferenceException from trans is caught and
            // rethrown as an ApplicationException, like any rollback error.
            try
            {
                trans.Rollback();
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Rollback Exception Type: " + ex.GetType() + 
                                                      Environment.NewLine + " Message: " + ex.Message);
            }
            finally
            {
                trans = null;
            }

        }
        /// <summary>
        /// Returns the number of rows affected. The transaction is attached only when the flag is
        /// set and a transaction is active; otherwise the command runs in autocommit mode on the
        /// given connection.
        /// </summary>
        public int ExecuteQuery(object connection, string SQLText, bool UseTransaction)
        {
            MySqlConnection conn = connection as MySqlConnection;
            MySqlCommand command = conn.CreateCommand();
            if (UseTransaction && trans != null)
                command.Transaction = trans;

            command.CommandText = SQLText;
            return command.ExecuteNonQuery();
        }
        /// <summary>
        /// Chooses the transaction's connection or a new one. The affected-row count from the inner
        /// overload is discarded.
        /// </summary>
        public void ExecuteQuery(string SQLText, bool UseTransaction)
        {
            MySqlConnection conn;
            if (UseTransaction && trans != null)
            {
                conn = trans.Connection;
            }
            else
            {
                conn = new MySqlConnection(_ConnectionString);
                conn.Open();
            }

            int executeQuery = ExecuteQuery(conn, SQLText, UseTransaction);
            // Mirrors the choice made above: a connection opened here is closed and its pool
            // cleared, while the transaction's connection stays open until commit or rollback.
            if (!UseTransaction || (trans == null))
            {
                conn.Close();
                MySql.Data.MySqlClient.MySqlConnection.ClearPool(conn);
                conn.Dispose();
            }
        }
        /// <summary>
        /// Returns the first column of the first row of the result, using the same connection
        /// selection and cleanup rules as ExecuteQuery.
        /// </summary>
        public object ExecuteScalar(string SQLText, bool UseTransaction)
        {
            MySqlConnection conn;
            if (UseTransaction && trans != null)
            {
                conn = trans.Connection;
            }
            else
            {
                conn = new MySqlConnection(_ConnectionString);
                conn.Open();
            }

            MySqlCommand command = conn.CreateCommand();
            if (UseTransaction && trans != null)
                command.Transaction = trans;

            command.CommandText = SQLText;

            object result = command.ExecuteScalar();
            if (!UseTransaction || (trans == null))
            {
                conn.Close();
                MySql.Data.MySqlClient.MySqlConnection.ClearPool(conn);
                conn.Dispose();
            }
            return result;
        }
        /// <summary>
        /// Builds and runs one INSERT from columns and values that are paired by index. Values must
        /// already be SQL literals, because only binary columns are rewritten. For example, id
        /// (identity), name varchar "'Bob'" and age int "" give INSERT INTO T (`name`) VALUES
        /// ('Bob'); SQLStr receives that text without the identity query.
        /// </summary>
        public object InsertRow(string TableName, bool HasIdentity, List<TableColumn> columns,
                                     List<string> values, ref string SQLStr)
        {
            // Stays a boxed -1 when the table has no identity, so callers can tell that no id was
            // fetched.
            object rowIdentity = -1;

            TableColumn column = null;
            StringBuilder sb = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();
            // Counts the columns actually written, so commas go only between included columns,
            // whatever columns were skipped before them.
            int cntr = 1;
            string value;
            string SQLText;
            for (int pos = 0; pos < columns.Count; pos++)
            {
                column = columns[pos];
                // Identity columns are skipped. Empty values ("" or "''") are also skipped for
                // types whose name lacks "char", so those columns take their default, while
                // char-type columns keep an explicit empty literal.
                value = values[pos];

                /// Incase of AutoIncrement Fields we should skip ...  i.e. FIELDS - "[CaseID], [Patient_ID], [Speciality_ID]"
                if ((column.IsIdentity) || ((value == "" || value == "''") && (!column.ColumnType.Contains("char"))))
                {
                }
                else
                {
                    if (cntr > 1)
                    {
                        sb.AppendLine(",");
                        sbValues.AppendLine(",");
                    }

                    sb.Append("`" + column.ColumnName + "`");
                    /// "binary" "varbinary" "image". are assumed to a 8digit ASCII
                    if (column.ColumnType.Contains("binary"))
                    {
                        // The value is treated as base64: the decoded bytes become text through
                        // Encoding.Default and are wrapped in CONVERT(..., BINARY). For example,
                        // "QUJD" decodes to ABC and gives CONVERT('ABC', BINARY). If decoding
                        // throws, the raw value is escaped and wrapped instead.
                        try
                        {
                            //convert the base64 string into a byte array
                            byte[] tmpByte = System.Convert.FromBase64String(value);
                            value = "CONVERT('" + EscapeValue(System.Text.Encoding.Default.GetString(tmpByte)) + "', BINARY)";
                        }
                        catch (Exception ex)
                        {
                            value = "CONVERT('" + EscapeValue(value) + "', BINARY)";
                        }
                    }
                    sbValues.Append(value);
                    cntr++;
                }
            }
            // The column list and the values list use the same separators, so their positions line
            // up.
            SQLText = "INSERT INTO " + TableName + " (" + sb.ToString() + ") \r\nVALUES\r\n (" + sbValues.ToString() + ");";
            SQLStr = SQLText;

            if (HasIdentity)
            {
                // LAST_INSERT_ID is tracked per connection, so it is appended to the same command
                // text to run on the connection that did the insert; ExecuteScalar then returns
                // the new id.
                SQLText += "\r\nSELECT LAST_INSERT_ID(); ";
                // Passes true, so the insert joins the active transaction when there is one and
                // uses its own connection otherwise.
                rowIdentity = ExecuteScalar(SQLText, true);
            }
            else
            {
                ExecuteQuery(SQLText, true);
            }
            return rowIdentity;
        }
        public string BuildDateToSQL(DateTime dt)
        {
            string dtVal;
            // Keeps only the date part and drops the time of day. The result is unquoted, so
            // callers must add quotes themselves.
            dtVal = dt.ToString("yyyy-MM-dd");
            return dtVal;
        }
        public string BuildDateToSQLFromValues(string pDay, string pMonth, string pYear, string pHour, string pMinute, string pSecond)
        {
            string dtVal;
            // The parts are joined day-first, not padded and not escaped. The seconds segment is
            // added only when pSecond is non-empty, while the STR_TO_DATE format below always
            // includes %s.
            dtVal = pDay + "/" + pMonth + "/" + pYear + " " + pHour + ":" + pMinute;
            if (pSecond != "") dtVal = dtVal + ":" + pSecond;

            return "STR_TO_DATE('" + dtVal + "', '%d/%m/%Y %H:%i:%s')";
        }
        #endregion
        #region UpdateData

        /// <summary>
        /// Get CONFIGURATION value
        /// </summary>
        /// <param name="ConfigKey"></param>
        /// <param name="CheckForNorExist"></param>
        /// <returns></returns>
        public string GetCONFIGURATIONValue(string ConfigKey, bool CheckForNorExist)
        {
            // For a missing row or any exception, CheckForNorExist chooses between the sentinel
            // "***NotExists***" and "", so callers can tell an absent key from an empty value. A
            // NULL Value column is DBNull, not null, so it returns "" through ToString.
            try
            {
                // Key is a reserved word in MySQL, so the column name needs backticks; the key is
                // escaped and quoted because GetOneDataRow inserts the value raw.
                DataRow dtRow = GetOneDataRow("CONFIGURATION", "`Key`", "'" + EscapeValue(ConfigKey) + "'");
                if (dtRow != null && dtRow["Value"] != null)
                {
                    return dtRow["Value"].ToString();
                }
                else
                {
                    if (CheckForNorExist)
                        return "***NotExists***";
                    else
                        return "";
                }
            }
            catch (Exception ex)
            {
                if (CheckForNorExist)
                    return "***NotExists***";
                else
                    return "";
            }
        }
        public void UpdateCONFIGURATIONValue(string ConfigKey, string ConfigValue)
        {
            // Runs outside any transaction on its own connection. When no row has the key, nothing
            // changes and no error is raised, because the affected count is discarded.
            ExecuteQuery("UPDATE CONFIGURATION set `Value`='" + EscapeValue(ConfigValue) + "' WHERE `Key`='" + EscapeValue(ConfigKey) + "'", false);
        }
        public void UpdateCONFIGURATIONValue(string ConfigKey, string ConfigValue, string ConfDesc)
        {
            ExecuteQuery("UPDATE CONFIGURATION set `Value`='" + EscapeValue(ConfigValue) +
                "', `Description` = '" + EscapeValue(ConfDesc) +
                "' WHERE `Key`='" + EscapeValue(ConfigKey) + "'", false);
        }
        public void DeleteConfigurationKey(string ConfigKey)
        {
            ExecuteQuery("DELETE FROM CONFIGURATION WHERE `Key`='" + EscapeValue(ConfigKey) + "'", false);
        }
        /// <summary>
        /// Runs on a connection the caller opened, usually from GetGenericConnection, and never
        /// attaches the shared transaction.
        /// </summary>
        public void UpdateCONFIGURATIONValue(object Connection, string ConfigKey, string ConfigValue)
        {
            MySqlConnection conn = Connection as MySqlConnection;
            ExecuteQuery(conn, "UPDATE CONFIGURATION set `Value`='" + EscapeValue(ConfigValue) + "' WHERE `Key`='" + EscapeValue(ConfigKey) + "'", false);
        }
        public void InsertONFIGURATIONValue(string ConfigKey, string ConfigValue, string Description)
        {
            // Null arguments become empty SQL literals through EscapeValue and string
            // concatenation.
            ExecuteQuery("INSERT INTO CONFIGURATION (`Key`,`Value`,`Description`) VALUES ('" + EscapeValue(ConfigKey) + "','" + EscapeValue(ConfigValue) + "','" + EscapeValue(Description) + "')", false);
        }
        #endregion UpdateData


        #region DICOM File Mapping
        /// <summary>
        /// Gets a set of records to be mapped with the PAT/PIDs
        /// TableName = name of table to select from
        /// IdField = Name of field containing ID
        /// StateField = Field containing state of packet
        /// </summary>
        public DataTable GetDICOMFilesForMapping(object Connection, string TableName, string IdField, 
                                        string StateField, string RelPathField, int LastID, int NewState, int PacketSize)
        {
            // Fetches rows page by page, keyed on the id: rows whose id is greater than LastID and
            // whose state equals NewState, in id order, at most PacketSize rows. With LastID 100
            // and PacketSize 50, the next call passes the largest id returned to continue after
            // it.
            MySqlConnection conn = Connection as MySqlConnection;
            return GetTable(conn, TableName, "SELECT * FROM " + TableName + " WHERE (`" + IdField + "`> " +
                                                LastID.ToString() + ") AND (`" + StateField + "` = " + NewState.ToString() + ") ORDER BY `" + 
                                                IdField + "` LIMIT " + PacketSize.ToString());
        }
        public void UpdateDICOMFileAfterMapping(object Connection, string TableName, string IdField, string StateField,
                                                int FileID, int NewState)
        {
            // Sets the state of a single row, matched by id, on the caller's connection with no
            // transaction.
            MySqlConnection conn = Connection as MySqlConnection;
            /// Update the state field to new field
            ExecuteQuery(conn, "UPDATE " + TableName + " set `" + StateField + "`=" + NewState.ToString() + 
                " WHERE `" + IdField + "`=" + FileID, false);
        }
        #endregion DICOM File Mapping

        #region HL7 Service
        /// <summary>
        /// Reads the structure of the queue table
        /// to check that it exists
        /// </summary>
        public DataTable IfQueueTableExists(string ConnectionString, string TableName)
        {
            // LIMIT 0 returns the column structure without data rows. A missing table makes Fill
            // throw rather than return an empty table, so existence shows up as an exception.
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            conn.Open();
            DataTable table = new DataTable();
            MySqlDataAdapter adapter = new MySqlDataAdapter("SELECT * FROM " + TableName + " LIMIT 0", conn);
            adapter.Fill(table);
            table.TableName = TableName;

            conn.Close();

            /// Clearing the pool seems to be crucial needs to called each time the connection is no longer required
            MySql.Data.MySqlClient.MySqlConnection.ClearPool(conn);
            conn.Dispose();
            return table;

        }

        /// <summary>
        /// Gets packets  which are not finished yet
        /// </summary>
        public DataTable GetMessagesQueue(string QueueTableName, int MaximumRetries, int RetryFrequency)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT * FROM " + QueueTableName);
            sb.AppendLine("WHERE (que_status = " + (((int)IHL7.MessageStatus.Ready).ToString()) + ") OR (que_status = " + 
                                                    (((int)IHL7.MessageStatus.Error).ToString()) + ") AND ");
            sb.AppendLine("(que_retry_count < " + MaximumRetries + ") AND ");

            // RetryFrequency is in seconds. It is turned into days here and multiplied back by
            // 86400 in SQL: 3600 gives about 0.0416667 days, which makes about 3600 seconds. The
            // en-US format keeps a decimal point regardless of the current culture.
            float retryFrq = RetryFrequency / 60f / 60f / 24f;
            sb.AppendLine("(que_update_date < NOW() - INTERVAL " + retryFrq.ToString(new CultureInfo("en-US").NumberFormat) + " * 86400 SECOND) ");

            sb.AppendLine("ORDER BY que_id");

            return GetTable(QueueTableName, sb.ToString());

        }
        /// <summary>
        /// Stamps que_update_date with NOW() and writes status, error code, message and retry count
        /// for the row matched by Id.
        /// </summary>
        public void UpdateQueueRow(string QueueTableName, QueueRow rowToUpdate)
        {
            StringBuilder sb = new StringBuilder();
            string tblName = QueueTableName;
            sb.AppendLine("UPDATE " + tblName + " SET ");
            sb.AppendLine("que_update_date = NOW(), ");
            sb.AppendLine("que_status = " + (((int)rowToUpdate.Status).ToString()) + ", ");
            sb.AppendLine("que_last_error_code = " + rowToUpdate.Last_error_code.ToString() + ", ");
            // Apostrophes are removed before escaping; a null Last_error_message makes Replace
            // throw NullReferenceException.
            sb.AppendLine("que_last_error_message = '" + EscapeValue(rowToUpdate.Last_error_message.Replace("'", "")) + "', ");
            sb.AppendLine("que_retry_count = " + rowToUpdate.Retry_count.ToString());

            sb.AppendLine(" WHERE que_id = " + rowToUpdate.Id.ToString());
            ExecuteQuery(sb.ToString(), false);

        }
        /// <summary>
        /// Both the creation and update dates are set to NOW(). Start_value, retry count and error
        /// code go in unquoted as numbers, while the text fields are escaped and quoted.
        /// </summary>
        public void InsertQueueRow(string QueueTableName, QueueRow row, string RemoteApplicationName, string RemoteApplicationFacility)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("INSERT INTO " + QueueTableName);
            sb.AppendLine(" (que_status");
            sb.AppendLine(",que_creation_date");
            sb.AppendLine(",que_event_type");
            sb.AppendLine(",que_start_table");
            sb.AppendLine(",que_start_field");
            sb.AppendLine(",que_start_value");
            sb.AppendLine(",que_update_date");
            sb.AppendLine(",que_data_type");
            sb.AppendLine(",que_retry_count");
            sb.AppendLine(",que_last_error_code");
            sb.AppendLine(",que_last_error_message");
            sb.AppendLine(",que_app_name");
            sb.AppendLine(",que_app_facility)");
            sb.AppendLine("VALUES (");
            sb.AppendLine(((int)row.Status).ToString() + ", ");
            sb.AppendLine("NOW(), ");
            sb.AppendLine("'" + EscapeValue(row.Event_type) + "', ");
            sb.AppendLine("'" + EscapeValue(row.Start_table) + "', ");
            sb.AppendLine("'" + EscapeValue(row.Start_field) + "', ");
            sb.AppendLine(row.Start_value.ToString() + ", ");
            sb.AppendLine("NOW(), ");
            sb.AppendLine("'" + EscapeValue(row.Data_type) + "', ");
            sb.AppendLine(row.Retry_count.ToString() + ", ");
            sb.AppendLine(row.Last_error_code.ToString() + ", ");
            sb.AppendLine("'" + EscapeValue(row.Last_error_message) + "', ");
            sb.AppendLine("'" + EscapeValue(RemoteApplicationName) + "', ");
            sb.AppendLine("'" + EscapeValue(RemoteApplicationFacility) + "'");
            sb.AppendLine(")");
            ExecuteQuery(sb.ToString(), false);

        }
        /// <summary>
        /// Produces the same column set that InsertQueueRow and GetCreateTriggerText write to. With
        /// AddDrop set, the CREATE is preceded by a drop, so existing queue rows are discarded.
        /// </summary>
        public static string GetRepairQueueTableText(string QueueTableName, bool AddDrop)
        {
            StringBuilder sb = new StringBuilder();
            if (AddDrop)
            {
                sb.AppendLine("DROP TABLE IF EXISTS " + QueueTableName + ";");
            }
            sb.AppendLine("CREATE TABLE " + QueueTableName + "(");
            sb.AppendLine("que_id   int    NOT NULL AUTO_INCREMENT,");
            sb.AppendLine("que_status   int  NOT NULL,");
            sb.AppendLine("que_creation_date datetime  NULL DEFAULT NOW(),");
            sb.AppendLine("que_event_type char(10) NULL,");
            sb.AppendLine("que_start_table varchar(100) NULL,");
            sb.AppendLine("que_start_field varchar(100) NULL,");
            sb.AppendLine("que_start_value int(11) NULL,");
            sb.AppendLine("que_update_date datetime NULL,");
            sb.AppendLine("que_data_type char(10) NULL,");
            sb.AppendLine("que_retry_count int DEFAULT  0,");
            sb.AppendLine("que_last_error_code  int DEFAULT NULL,");
            sb.AppendLine("que_last_error_message varchar(400) DEFAULT NULL,");
            sb.AppendLine("que_app_name varchar(100) DEFAULT NULL,");
            sb.AppendLine("que_app_facility varchar(100) DEFAULT NULL,");
            sb.AppendLine("PRIMARY KEY (que_id));");
            return sb.ToString();
        }
        public void RepairQueueTable(string ConnectionString, string QueueTableName)
        {
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            conn.Open();
            MySqlCommand command = conn.CreateCommand();
            // The drop and create statements run together as a single command text on a connection
            // built from the passed string, not from the instance's connection string.
            command.CommandText = GetRepairQueueTableText(QueueTableName, true);
            command.ExecuteNonQuery();
        }

        public void InsertDICOMApplication(string alias, string ae_title, string host, string port, string TS_group)
        {
            // When TS_group is "None", dcm_profile is left out so the column takes its default.
            if (TS_group != "None")
                ExecuteQuery("INSERT INTO DICOM_APPLICATIONS(alias,ae_title,host,port,dcm_profile) VALUES ('" +
                EscapeValue(alias) + "','" + EscapeValue(ae_title) + "','" + EscapeValue(host) + "'," + FormatPort(port) + ",'" + EscapeValue(TS_group) + "')", false);
            else
                ExecuteQuery("INSERT INTO DICOM_APPLICATIONS(alias,ae_title,host,port) VALUES ('" +
                EscapeValue(alias) + "','" + EscapeValue(ae_title) + "','" + EscapeValue(host) + "'," + FormatPort(port) + ")", false);
        }
        public void UpdateDICOMApplication(int ApplicationId, string alias, string ae_title, string host, string port, string TS_group)
        {
            // When TS_group is "None", dcm_profile is left unchanged. FormatPort runs first, so an
            // invalid port throws before any SQL is sent.
            ExecuteQuery("UPDATE DICOM_APPLICATIONS SET alias = '" +
            EscapeValue(alias) + "',ae_title = '" + EscapeValue(ae_title) + "',host = '" + EscapeValue(host) + "',port = " + FormatPort(port) + (TS_group != "None" ? ",dcm_profile = '" + EscapeValue(TS_group) + "'" : "") + " WHERE id=" + ApplicationId.ToString(),false );
            
        }
        private static string FormatPort(string port)
        {
            // Keeps the port numeric in the SQL: " 104 " parses and is written as 104, while a
            // non-numeric string throws FormatException.
            return int.Parse(port, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        /// Fix triggers
        public void DropTrigger(string triggerName)
        {
            // The trigger name goes in unquoted and unescaped; IF EXISTS makes dropping a missing
            // trigger a no-op.
            ExecuteQuery("DROP TRIGGER IF EXISTS " + triggerName, false);
        }
        public string GetDropTriggerText(string TriggerName)
        {
            // Same statement as DropTrigger, returned as text ending with a semicolon and a line
            // break so several can be joined into a script.
            return "DROP TRIGGER IF EXISTS " + TriggerName + ";\r\n";
        }
        /// <summary>
        /// "CREATE TRIGGER Triger_Insert_Coded_Files AFTER INSERT  ON coded_files FOR EACH ROW BEGIN  
        /// IF NEW.file_state = 50 THEN  
        /// BEGIN 
        ///  
        /// INSERT INTO HL7_QUEUE(que_status,que_creation_date,que_event_type,que_start_table,que_start_field,que_start_value,que_update_date,que_data_type,que_retry_count,que_last_error_code,que_last_error_message,que_app_name,que_app_facility) 
        /// VALUES (2,NOW(),'A31','coded_files','cod_id',NEW.cod_id,NOW(),'0',0,0,'',NULL,NULL);
        /// 
        /// END;
        /// END IF; END;"
        /// </summary>
        public string GetCreateTriggerText(string TriggerName, string EventType, string TableName, string FieldName, string MessTypeField)
        {
            // Builds an AFTER INSERT trigger that enqueues one Ready row in HL7_QUEUE, pointing at
            // the inserted row through TableName, FieldName and its new value. A non-empty
            // MessTypeField wraps the insert in an IF that compares that column with EventType.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("CREATE TRIGGER " + TriggerName);
            sb.AppendLine("AFTER INSERT ");
            sb.AppendLine("ON " + TableName );
            sb.AppendLine("FOR EACH ROW ");
            sb.AppendLine("BEGIN ");
            if (MessTypeField != "")
            {
                // The comparison uses EventType exactly as passed, while que_event_type below has
                // '^' removed: "ADT^A31" is tested as 'ADT^A31' but queued as 'ADTA31'.
                sb.AppendLine("IF NEW." + MessTypeField + " = '" + EscapeValue(EventType) + "' THEN");
            }

            sb.AppendLine("INSERT INTO HL7_QUEUE");
            sb.AppendLine("(que_status");
            sb.AppendLine(",que_creation_date");
            sb.AppendLine(",que_event_type");
            sb.AppendLine(",que_start_table");
            sb.AppendLine(",que_start_field");
            sb.AppendLine(",que_start_value");
            sb.AppendLine(",que_update_date");
            sb.AppendLine(",que_data_type");
            sb.AppendLine(",que_retry_count");
            sb.AppendLine(",que_last_error_code");
            sb.AppendLine(",que_last_error_message");
            sb.AppendLine(",que_app_name");
            sb.AppendLine(",que_app_facility)");
            sb.AppendLine("VALUES");
            sb.AppendLine("(" + ((int)IHL7.MessageStatus.Ready).ToString());
            sb.AppendLine(",NOW()");
            sb.AppendLine(",'" + EscapeValue(EventType.Replace("^","")) + "'");
            sb.AppendLine(",'" + EscapeValue(TableName) + "'");
            sb.AppendLine(",'" + EscapeValue(FieldName) + "'");
            // Unquoted, so the new row's key value is copied into que_start_value as a number.
            sb.AppendLine("," + "NEW." + FieldName);
            sb.AppendLine(",NOW()");
            // Fixed starting values for the queued row: data type '0', retry count 0, error code
            // 0, and empty error message, application name and facility.
            sb.AppendLine(",'0'");
            sb.AppendLine(",0");
            sb.AppendLine(",0");
            sb.AppendLine(",''");
            sb.AppendLine(",''");
            sb.AppendLine(",'');");
            if (MessTypeField != "")
            {
                // Closes the IF opened above; it is emitted only under the same non-empty
                // MessTypeField condition, so the IF and END IF always match.
                sb.AppendLine("END IF; ");
            }

            sb.AppendLine("END; ");

            return sb.ToString();
        }

        #endregion 
    }
}
