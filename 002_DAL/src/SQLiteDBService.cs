/*
 * Implements the data-access contract over a SQLite database file by building SQL text from
 * strings and running it through System.Data.SQLite. A long-lived connection opened in the
 * constructor serves the schema queries, the GetTable reads and the transactions. Most writes go
 * through ExecuteQuery, which opens a short-lived connection for each call, unless a transaction
 * begun by StartTransaction is active; then they run on that transaction's connection until
 * CommitTransaction or RollbackTransaction clears it. Callers that need one connection across many
 * statements take one from GetGenericConnection, pass it to the object-typed overloads, and close
 * it with CloseGenericConnection. The rest builds SQL for a configuration key/value table, a
 * message queue table and the triggers that feed it, DICOM application rows, and paged state
 * changes of DICOM file rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;

namespace DAL
{
    /// <summary>
    /// Data service that works with SQLite Database
    /// </summary>
    public class SQLiteDBService : IDBService 
    {
        /// <summary>
        /// Full connection string as given to the constructor; every short-lived connection
        /// (ExecuteQuery, ExecuteScalar, GetGenericConnection) is built from it.
        /// </summary>
        private string _ConnectionString = "";
        public string DataBaseName
        {
            get { return _DBName; }
        }
        /// <summary>
        /// Holds the second token of the split connection string, which the constructor takes as
        /// the database file path.
        /// </summary>
        private string _DBName = "";
        /// <summary>
        /// Long-lived connection shared by the schema methods, GetTable and StartTransaction; it
        /// stays null when the constructor finds no file at the data source path, so those methods
        /// need the file to exist when the service is built.
        /// </summary>
        private SQLiteConnection _connection;

        /// <summary>
        /// Used in transactions
        /// </summary>
        SQLiteTransaction trans = null;

        /// <summary>
        /// Creates new SQLite Database Service object
        /// </summary>
        public SQLiteDBService(string ConnectionString)
        {
            // Splitting on both '=' and ';' puts the first value at index 1, so the data source
            // key must come first. For example, "Data Source=C:\db\app.db;Version=3" yields the
            // tokens "Data Source", "C:\db\app.db", "Version" and "3", and the path is taken from
            // index 1.
            _ConnectionString = "";
            _DBName = "";

            char[] delimiterChars = { '=', ';' };
            string[] tokens = ConnectionString.Split(delimiterChars);
            string DataSource = tokens[1];

            // The shared connection is opened only for an existing file, so building the service
            // never creates a new database file through this connection.
            if (System.IO.File.Exists(DataSource))
            {
                _connection = new SQLiteConnection(ConnectionString);
                _connection.Open();
            }

            // These fields are set even when no file exists, so short-lived connections can still
            // be built from the string later.
            _DBName = DataSource;
            _ConnectionString = ConnectionString;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            // Doubles each single quote so the text can sit between quotes in a SQL literal, e.g.
            // O'Brien becomes O''Brien. Null passes through as null, and string concatenation then
            // puts nothing between the quotes, giving ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns a separately opened connection that is not tracked by the service; the caller
        /// owns it and must hand it back to CloseGenericConnection.
        /// </summary>
        public object GetGenericConnection()
        {
            SQLiteConnection connection = new SQLiteConnection(_ConnectionString);
            connection.Open();
            return connection;
        }

        public void CloseGenericConnection(object Connection)
        {
            // Expects the object returned by GetGenericConnection; any other type makes the cast
            // yield null and Close then throws.
            SQLiteConnection connection = Connection as SQLiteConnection;
            connection.Close();
        }

        #region "database schema reflection functions"

        /// <summary>
        /// Get a list of all database triggers
        /// </summary>
        /// <returns>Database triggers as DataTable</returns>
        public DataTable GetTriggersList()
        {
            // Reads from the shared connection, so the database file must have existed when the
            // service was built.
            return _connection.GetSchema("Triggers");
        }
        
        /// <summary>
        /// Get a list of all database tables
        /// </summary>
        /// <returns>Database tables as DataTable</returns>
        public DataTable GetTablesList()
        {
            // Merges tables and views into one single-column list named "Name": table rows come
            // first, with SYSTEM_TABLE entries left out, then every view.
            DataTable AllTables = _connection.GetSchema("Tables");
            DataTable AllViews  = _connection.GetSchema("Views");
            DataTable tblTableList = new DataTable("Tables");
            tblTableList.Columns.Add(new DataColumn("Name"));

            //insert all non-system tables
            if (AllTables != null && AllTables.Rows.Count > 0)
            {
                foreach (DataRow drTypeTable in AllTables.Rows)
                {
                    if (drTypeTable["TABLE_TYPE"].ToString() != "SYSTEM_TABLE")
                    {
                        DataRow drNew = tblTableList.NewRow();
                        drNew["Name"] = drTypeTable["TABLE_NAME"].ToString();
                        tblTableList.Rows.Add(drNew);
                    }
                }
            }

            //insert all views
            if (AllViews != null && AllViews.Rows.Count > 0)
            {
                foreach (DataRow drNextView in AllViews.Rows)
                {
                    {
                        DataRow drNew = tblTableList.NewRow();
                        drNew["Name"] = drNextView["TABLE_NAME"].ToString();
                        tblTableList.Rows.Add(drNew);
                    }
                }
            }

            // Marks the built rows Unchanged, so a caller that checks GetChanges sees nothing
            // pending.
            tblTableList.AcceptChanges();
            return tblTableList;
        }

        /// <summary>
        /// Get a list of all columns
        /// </summary>
        /// <returns>Database table columns as DataTable</returns>
        public DataTable GetColumnsList()
        {
            // Copies five schema fields into a fixed-shape table; IS_NULLABLE is typed bool and
            // CHARACTER_MAXIMUM_LENGTH Int32, so the provider values must convert to those types
            // when assigned.
            DataTable AllColumns = _connection.GetSchema("Columns");
            DataTable tblColumnList = new DataTable("Columns");
            tblColumnList.Columns.Add(new DataColumn("COLUMN_NAME"));
            tblColumnList.Columns.Add(new DataColumn("TABLE_NAME"));
            tblColumnList.Columns.Add(new DataColumn("DATA_TYPE"));
            tblColumnList.Columns.Add(new DataColumn("IS_NULLABLE", typeof(bool)));
            tblColumnList.Columns.Add(new DataColumn("CHARACTER_MAXIMUM_LENGTH", typeof(Int32)));

            if (AllColumns != null && AllColumns.Rows.Count > 0)
            {
                foreach (DataRow drColumn in AllColumns.Rows)
                {
                    DataRow drNew = tblColumnList.NewRow();
                    drNew["COLUMN_NAME"] = drColumn["COLUMN_NAME"].ToString();
                    drNew["TABLE_NAME"] = drColumn["TABLE_NAME"].ToString();
                    drNew["DATA_TYPE"] = drColumn["DATA_TYPE"].ToString();
                    drNew["IS_NULLABLE"] = drColumn["IS_NULLABLE"];
                    drNew["CHARACTER_MAXIMUM_LENGTH"] = drColumn["CHARACTER_MAXIMUM_LENGTH"];
                    tblColumnList.Rows.Add(drNew);
                }
            }

            tblColumnList.AcceptChanges();
            return tblColumnList;
        }

        /// <summary>
        /// Get a list of all identity columns
        /// </summary>
        /// <param name="AllTables">All tables</param>
        /// <returns>Database table identities as DataTable</returns>
        public DataTable GetIdentitiesList(DataTable AllTables)
        {
            // Picks the columns the provider's schema marks as AUTOINCREMENT, such as que_id in
            // the queue table built by GetRepairQueueTableText, and pairs each with its table
            // name.
            DataTable AllColumns = _connection.GetSchema("Columns");
            DataTable tblIdentityList = new DataTable("Identities");
            tblIdentityList.Columns.Add(new DataColumn("TableName"));
            tblIdentityList.Columns.Add(new DataColumn("IdentityName"));

            if (AllColumns != null && AllColumns.Rows.Count > 0)
            {
                foreach (DataRow drColumn in AllColumns.Rows)
                {
                    if (Convert.ToBoolean(drColumn["AUTOINCREMENT"]))
                    {
                        DataRow drNew = tblIdentityList.NewRow();
                        drNew["IdentityName"] = drColumn["COLUMN_NAME"].ToString();
                        drNew["TableName"] = drColumn["TABLE_NAME"].ToString();
                        tblIdentityList.Rows.Add(drNew);
                    }
                }
            }

            tblIdentityList.AcceptChanges();
            return tblIdentityList;
        }

        /// <summary>
        /// Get a list of all foreign keys
        /// </summary>
        /// <returns>Database table foreign keys as DataTable</returns>
        public DataTable GetAllForeignKeys()
        {
            // Renames the provider's foreign key schema fields into the FK_/PK_ column names that
            // the rest of the program reads.
            DataTable dtAllFK = _connection.GetSchema("ForeignKeys");

            DataTable dtForeignKeys = new DataTable("FKs");

            dtForeignKeys.Columns.Add(new DataColumn("FK_id"));
            dtForeignKeys.Columns.Add(new DataColumn("FK_Table"));
            dtForeignKeys.Columns.Add(new DataColumn("FK_Column"));
            dtForeignKeys.Columns.Add(new DataColumn("PK_Table"));
            dtForeignKeys.Columns.Add(new DataColumn("PK_Column"));

            if (dtAllFK != null && dtAllFK.Rows.Count > 0)
            {
                foreach (DataRow drThisFK in dtAllFK.Rows)
                {
                    DataRow drNew = dtForeignKeys.NewRow();
                    drNew["FK_id"] = drThisFK["FKEY_ID"];
                    drNew["FK_Table"] = drThisFK["TABLE_NAME"].ToString();
                    drNew["FK_Column"] = drThisFK["FKEY_FROM_COLUMN"].ToString();
                    drNew["PK_Table"] = drThisFK["FKEY_TO_TABLE"].ToString();
                    drNew["PK_Column"] = drThisFK["FKEY_TO_COLUMN"].ToString();

                    dtForeignKeys.Rows.Add(drNew);
                }
            }

            dtForeignKeys.AcceptChanges();
            return dtForeignKeys;
        }

        #endregion

        /// <summary>
        /// Closes the database connection
        /// </summary>
        public void CloseConnection()
        {
            // Closes the shared connection and drops its pooled handles so the file is released;
            // the field keeps the object, so StartTransaction can reopen it later.
            if (_connection != null)
            {
                _connection.Close();
                SQLiteConnection.ClearPool(_connection);
            }
        }

        #region "SQLite specific operations (with using transactions)"

        /// <summary>
        /// Starts a DB transaction
        /// </summary>
        public void StartTransaction()
        {
            // Reopens the shared connection when CloseConnection closed it earlier; the
            // transaction always lives on this connection.
            if (_connection.State != ConnectionState.Open) 
                _connection.Open();

            // Only one transaction is held at a time; while this field is set, ExecuteQuery and
            // ExecuteScalar with UseTransaction true run on trans.Connection.
            trans = _connection.BeginTransaction();
        }

        /// <summary>
        /// Rollbacks a DB transaction
        /// </summary>
        public void RollbackTransaction()
        {
            try
            {
                // When no transaction was started, trans is null; the resulting exception is
                // caught below and rethrown as ApplicationException like any rollback failure.
                trans.Rollback();
            }
            catch (Exception e)
            {
                throw new ApplicationException("Rollback Exception Type: " + e.GetType() + Environment.NewLine + " Message: " + e.Message);
            }
            finally
            {
                // Clearing the field in finally makes later transactional calls fall back to fresh
                // connections even when the rollback failed.
                trans = null;
            }

        }

        /// <summary>
        /// Commits a DB transaction
        /// </summary>
        public void CommitTransaction()
        {
            try
            {
                // On a commit failure the catch first tries a rollback; if that also fails, the
                // rollback's message is what the caller sees, otherwise the commit's type and
                // message are reported.
                trans.Commit();
            }
            catch (Exception e)
            {
                try
                {
                    RollbackTransaction();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message);
                }

                throw new ApplicationException("Commit Exception Type: " + e.GetType() + Environment.NewLine + " Message: " + e.Message);
            }
            finally
            {
                // Runs after any nested RollbackTransaction has already cleared the field, so the
                // field ends null on every path.
                trans = null;
            }
        }
        #endregion

        /// <summary>
        /// Executes a non-query statement: (Delete, Insert, Create, Update, etc)
        /// </summary>
        /// <param name="SQLText">Any non-query SQL text statement</param>
        /// <param name="UseTransaction">Use a transaction or not</param>
        public void ExecuteQuery(string SQLText, bool UseTransaction)
        {
            //create command/connection
            SQLiteConnection connection;
            // Joins the active transaction only when the caller asks for it and one exists;
            // otherwise a new connection is opened for this single statement.
            if (UseTransaction && trans != null)
            {
                connection = trans.Connection;
            }
            else
            {
                connection = new SQLiteConnection(_ConnectionString);
                connection.Open();
            }

            // Delegates to the object overload, which binds the command to trans under the same
            // condition used here to pick the connection.
            int result = ExecuteQuery(connection, SQLText, UseTransaction);

            //close connection
            if (!UseTransaction || trans == null)
            {
                // Only a connection opened in this call is closed, its pool cleared and disposed;
                // the transaction's connection stays open for the rest of the transaction.
                connection.Close();
                SQLiteConnection.ClearPool(connection);
                connection.Dispose();
            }
        }

        /// <summary>
        /// Executes a query that returns a single value
        /// </summary>
        public object ExecuteScalar(string SQLText, bool UseTransaction)
        {
            // Follows the same connection choice and cleanup rules as ExecuteQuery, but returns
            // the first column of the first row that the statement produces.
            SQLiteCommand command;
            SQLiteConnection connection;
            if (UseTransaction && trans != null)
            {
                connection = trans.Connection;
            }
            else
            {
                connection = new SQLiteConnection(_ConnectionString);
                connection.Open();
            }

            command = connection.CreateCommand();
            // The command has to carry the transaction explicitly; a command on the transaction's
            // connection without it would not be part of the transaction.
            if (UseTransaction && trans != null) command.Transaction = trans;
            command.CommandText = SQLText;
            object result = command.ExecuteScalar();

            //close connection
            if (!UseTransaction || trans == null)
            {
                connection.Close();
                SQLiteConnection.ClearPool(connection);
                connection.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Executes non-query statement (using a persistent connection)
        /// </summary>
        public int ExecuteQuery(object connection, string SQLText, bool UseTransaction)
        {
            // The connection must already be open, such as one from GetGenericConnection; the
            // transaction is attached only when UseTransaction is true and one is active.
            SQLiteConnection conn = connection as SQLiteConnection;

            SQLiteCommand command = conn.CreateCommand();
            if (UseTransaction && trans != null) command.Transaction = trans;
            command.CommandText = SQLText;
            // Returns the affected row count, e.g. 0 when an UPDATE matches no row.
            var rslt = command.ExecuteNonQuery();
            return rslt;
        }

        /// <summary>
        /// Executes a query that returns a DataTable object
        /// </summary>
        public DataTable GetTable(string TblName, string SQLText)
        {
            // Always reads through the shared connection, whatever connection or transaction the
            // caller is using elsewhere.
            SQLiteCommand command = new SQLiteCommand(SQLText, _connection);
            SQLiteDataAdapter da = new SQLiteDataAdapter(command);
            DataTable dt = new DataTable();
            // Rows are filled as Added and then accepted one by one below, so the table comes back
            // with every row Unchanged.
            da.AcceptChangesDuringFill = false;
            da.Fill(dt);
            dt.TableName = TblName;

            foreach (DataRow dr in dt.Rows) dr.AcceptChanges();

            return dt;
        }

        /// <summary>
        /// Executes a query that returns a DataTable object (using a persistent connection)
        /// </summary>
        public DataTable GetTable(SQLiteConnection conn, string TblName, string SQLText)
        {
            DataTable dt = new DataTable();
            // Reads through the caller's connection instead of the shared one; with the adapter's
            // default settings the rows come back Unchanged.
            SQLiteDataAdapter da = new SQLiteDataAdapter(SQLText, conn);
            da.Fill(dt);
            dt.TableName = TblName;
            return dt;
        }

        /// <summary>
        /// Get all data to a new DataTable object from SQLite DB using SQL SELECT statement
        /// </summary>
        /// <param name="TableName">Table Name</param>
        /// <returns>Filled data table</returns>
        public DataTable GetAllDataFromTable(string TableName)
        {
            // The table name goes into the SQL as is, so names that need quoting must arrive
            // already quoted.
            return GetTable(TableName, "SELECT * FROM " + TableName);
        }

        /// <summary>
        /// Get one row by where criteria
        /// </summary>
        /// <param name="TblName">Table name</param>
        /// <param name="WhereField">Where field name</param>
        /// <param name="WhereValue">Where field value</param>
        /// <returns>One data row</returns>
        public DataRow GetOneDataRow(string TblName, string WhereField, string WhereValue)
        {
            try
            {
                // WhereValue is inserted verbatim, so text values must arrive already quoted, as
                // GetCONFIGURATIONValue does; only the first matching row is returned.
                string SqlSelect = "select * from " + TblName + " where " + WhereField + "=" + WhereValue;
                DataTable dt = GetTable(TblName, SqlSelect);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                return null;
            }
            catch (Exception)
            {
                // Any failure, such as a missing table, returns null, so null means either no row
                // or an error.
                return null;
            }
        }

        /// <summary>
        /// Insert a row to sb with or without transaction
        /// </summary>
        /// <param name="TableName">table name to insert into</param>
        /// <param name="HasIdentity">is has an identity (returns the identity)</param>
        /// <param name="columns">colummns to insert</param>
        /// <param name="values">values to be inserted</param>
        /// <param name="SQLStr">SQL text that was used</param>
        public object InsertRow(string TableName, bool HasIdentity, List<TableColumn> columns, List<string> values, ref string SQLStr)
        {
            // Stays -1 when HasIdentity is false; otherwise it receives the value that
            // ExecuteScalar reads for last_insert_rowid().
            object _Identity = -1;
            TableColumn col = null;

            StringBuilder sbSqlColumns = new StringBuilder();
            StringBuilder sbSqlValues = new StringBuilder();

            int icounter = 1;
            // columns and values are parallel lists, and values must be SQL literals already, e.g.
            // "'Ann'" for text; values needs at least as many entries as columns.
            for (int i = 0; i < columns.Count; i++)
            {
                col = columns[i];
                string strVal = values[i];
                // Skips identity columns and empty values ("" or "''") of columns whose type text
                // does not contain "TEXT" or "char" (case-sensitive), so those columns keep their
                // defaults. For example, id (identity), name TEXT "'Ann'" and age INTEGER "" yield
                // INSERT INTO T (name) VALUES ('Ann').
                if (col.IsIdentity || ((strVal == "" || strVal == "''") &&
                    (!col.ColumnType.Contains("TEXT") && !col.ColumnType.Contains("char"))))
                {
                    //identity columns and empty values of non-"text" columns are not inserted
                    //the point is that in the case of a VARCHAR typed column (internally the text type) 
                    //the '' value means NULL (unlike the int typed column for default insert)
                }
                else
                {
                    // icounter counts the columns written so far plus one, so a comma is written
                    // only before the second and later columns, never after a skipped one.
                    if (icounter > 1)
                    {
                        sbSqlColumns.AppendLine(",");
                        sbSqlValues.AppendLine(",");
                    }

                    sbSqlColumns.Append(col.ColumnName);
                    sbSqlValues.Append(strVal);
                    icounter++;
                }
            }

            // SQLStr receives this text before the identity query is appended, so callers can log
            // the INSERT by itself.
            string SQL = "INSERT INTO " + TableName + " (" + sbSqlColumns.ToString() + ") \r\nVALUES\r\n (" + sbSqlValues.ToString() + ")";
            SQLStr = SQL;

            if (HasIdentity)
            {
                // Both statements run in one command on one connection, which is needed because
                // last_insert_rowid() reports the last insert on the connection it is called on.
                SQL += "; \r\nSELECT last_insert_rowid(); ";
                // UseTransaction is true, so the insert joins the active transaction if there is
                // one and otherwise runs on a fresh connection.
                _Identity = ExecuteScalar(SQL, true);
            }
            else
            {
                ExecuteQuery(SQL, true);
            }

            return _Identity;
        }

        /// <summary>
        /// Builds SQL Statement for DateTime field assignment
        /// </summary>
        /// <param name="dt">date time</param>
        /// <returns>SQL  string</returns>
        public string BuildDateToSQL(DateTime dt)
        {
            // Returns the text without quotes, unlike BuildDateToSQLFromValues, so callers must
            // quote it themselves before putting it into SQL.
            string strVal = dt.ToString("yyyy-MM-dd HH:mm:ss");
            return strVal;
        }

        /// <summary>
        /// Builds a quoted SQL date time value from its parts
        /// </summary>
        /// <returns>SQL string</returns>
        public string BuildDateToSQLFromValues(string pDay, string pMonth, string pYear, string pHour, string pMinute, string pSecond)
        {
            // Only the seconds part may be empty, and then it counts as 0; non-numeric parts throw
            // FormatException and out-of-range ones, such as month 13, throw
            // ArgumentOutOfRangeException from the DateTime constructor.
            DateTime dtTemp = new DateTime(Convert.ToInt32(pYear), Convert.ToInt32(pMonth), Convert.ToInt32(pDay), Convert.ToInt32(pHour), Convert.ToInt32(pMinute), (pSecond != "") ? Convert.ToInt32(pSecond) : 0);
            // Rebuilding the value through DateTime pads each part to a fixed width, e.g. month
            // "3" and minute "5" come out as "03" and "05".
            string retVal = "'" + dtTemp.ToString("yyyy-MM-dd HH:mm:ss") + "'"; 

            return retVal;
        }

        #region CONFIGURATION TABLE SPECIAL FUNCTIONS
        /// <summary>
        /// Returns a value of configuration key
        /// </summary>
        /// <param name="ConfigKey">config key</param>
        /// <param name="CheckForNorExist">return ***NotExists*** text special value if not exists</param>
        /// <returns>value</returns>
        public string GetCONFIGURATIONValue(string ConfigKey, bool CheckForNorExist)
        {
            try
            {
                // The key is escaped and quoted here because GetOneDataRow inserts the WHERE value
                // without quoting.
                DataRow dr = GetOneDataRow("CONFIGURATION", "Key", "'" + EscapeSqlString(ConfigKey) + "'");
                // A SQL NULL in Value is DBNull rather than null, so it takes this branch and
                // returns "" through ToString, even when CheckForNorExist is true.
                if (dr != null && dr["Value"] != null)
                {
                    return dr["Value"].ToString();
                }
                else
                {
                    //if user want to know if not exists
                    if (CheckForNorExist)
                    {
                        // This marker lets callers tell a missing key apart from a key stored with
                        // an empty value.
                        return "***NotExists***";
                    }
                    else return "";
                }

            }
            catch (Exception)
            {
                //if user want to know if not exists
                if (CheckForNorExist)
                {
                    return "***NotExists***";
                }
                else return "";
            }
        }

        /// <summary>
        /// Updates a value of configuration key
        /// </summary>
        /// <param name="ConfigKey">config key</param>
        /// <param name="ConfigValue">new value to set</param>
        public void UpdateCONFIGURATIONValue(string ConfigKey, string ConfigValue)
        {
            // Runs outside any transaction on a fresh connection; an unknown key updates no row
            // and raises no error, so new keys need InsertONFIGURATIONValue.
            ExecuteQuery("UPDATE CONFIGURATION set Value='" + EscapeSqlString(ConfigValue) + "' WHERE Key='" + EscapeSqlString(ConfigKey) + "'", false);
        }
        public void UpdateCONFIGURATIONValue(string ConfigKey, string ConfigValue, string ConfDesc)
        {
            ExecuteQuery("UPDATE CONFIGURATION set Value='" + EscapeSqlString(ConfigValue) + "', Description = '" + EscapeSqlString(ConfDesc) + "' WHERE Key='" + EscapeSqlString(ConfigKey) + "'", false);
        }
        public void DeleteConfigurationKey(string ConfigKey)
        {
           ExecuteQuery("DELETE FROM CONFIGURATION WHERE Key='" + EscapeSqlString(ConfigKey) + "'", false);
        }
        /// <summary>
        /// Runs on the caller's open connection with UseTransaction false, so the update is never
        /// bound to the service's transaction.
        /// </summary>
        public void UpdateCONFIGURATIONValue(object Connection, string ConfigKey, string ConfigValue)
        {
            SQLiteConnection conn = Connection as SQLiteConnection;
            ExecuteQuery(conn,"UPDATE CONFIGURATION set Value='" + EscapeSqlString(ConfigValue) + "' WHERE Key='" + EscapeSqlString(ConfigKey) + "'", false);
        }
        /// <summary>
        /// Inserts a key and value to configuration table
        /// </summary>
        /// <param name="ConfigKey">key</param>
        /// <param name="ConfigValue">value</param>
        /// <param name="Description">description</param>
        public void InsertONFIGURATIONValue(string ConfigKey, string ConfigValue, string Description)
        {
            // Inserts a row without checking for an existing key; whether a duplicate key fails
            // depends on the table's constraints.
            ExecuteQuery("INSERT INTO CONFIGURATION (Key,Value,Description) VALUES ('" + EscapeSqlString(ConfigKey) + "','" + EscapeSqlString(ConfigValue) + "','" + EscapeSqlString(Description) + "')", false);
        }

        #endregion

        #region QUEUE TABLE SPECIAL FUNCTIONS

        /// <summary>
        /// Checks if queue table exists on a DB or not (if exists it returns is structure)
        /// </summary>
        /// <param name="ConnectionString">Connection string</param>
        /// <param name="TableName">Queue table name</param>
        /// <returns>Queue table structure (if exists)</returns>
        public DataTable IfQueueTableExists(string ConnectionString, string TableName)
        {
            // Uses the connection string passed in, not the service's own, so another database
            // file can be checked.
            SQLiteConnection conn = new SQLiteConnection(ConnectionString);
            conn.Open();
            DataTable dt = new DataTable();
            // LIMIT 0 returns no rows but still fills the column layout, which is the structure
            // returned; a missing table makes Fill throw a SQLiteException instead of returning an
            // empty result.
            SQLiteDataAdapter da = new SQLiteDataAdapter("SELECT * FROM " + TableName + " LIMIT 0", conn);
            da.Fill(dt);
            dt.TableName = TableName;

            conn.Close();
            SQLiteConnection.ClearPool(conn);
            conn.Dispose();

            return dt;
        }

        /// <summary>
        /// Drops and re-creates the queue table with query
        /// </summary>
        /// <param name="ConnectionString">Connection string</param>
        /// <param name="QueueTableName">Queue table name</param>
        public void RepairQueueTable(string ConnectionString, string QueueTableName)
        {
            // Runs the whole script from GetRepairQueueTableText (DROP, then CREATE) as one
            // command; the finally block releases the file even when the script fails.
            SQLiteConnection pConn = new SQLiteConnection(ConnectionString);
            pConn.Open();
            SQLiteCommand command = pConn.CreateCommand();
            command.CommandText = GetRepairQueueTableText(QueueTableName, true);

            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                pConn.Close();
                SQLiteConnection.ClearPool(pConn);
                pConn.Dispose();
            }
        }

        /// <summary>
        /// Indicates if database file is within app directory (to keep it as hidden and not permitting the app to change db file location)
        /// </summary>
        /// <param name="ConnStr">DB name in connection string</param>
        /// <param name="AppPath">Application path on disk</param>
        /// <returns>True/False</returns>
        public static bool IfBuiltInDataBase(string ConnStr, string AppPath)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder(ConnStr);

            // Plain string equality: the data source must match exactly the application path
            // joined with "DicomServer.db" or the bare file name, including case and path
            // separators.
            if (builder.DataSource == Path.Combine(AppPath, "DicomServer.db") || builder.DataSource == "DicomServer.db")
                return true;
            else return false;
        }

        /// <summary>
        /// Obtains the create table text for queue table
        /// </summary>
        public static string GetRepairQueueTableText(string QueueTableName, bool AddDrop)
        {
            StringBuilder sb = new StringBuilder();
            // With AddDrop the script first removes any existing table, so rerunning it recreates
            // an empty table and discards its rows.
            if (AddDrop)
            {
                sb.AppendLine("DROP TABLE IF EXISTS " + QueueTableName + ";");
            }
            sb.AppendLine("CREATE TABLE " + QueueTableName + "(");
            // que_id is AUTOINCREMENT, which GetMessagesQueue uses for ordering and UpdateQueueRow
            // uses to address a row.
            sb.AppendLine("que_id INTEGER PRIMARY KEY AUTOINCREMENT,");
            sb.AppendLine("que_status INTEGER NOT NULL,");
            // Defaults to local time, matching the datetime('now','localtime') values the insert
            // and update code writes.
            sb.AppendLine("que_creation_date datetime  NULL  default (datetime('now','localtime')),");
            sb.AppendLine("que_event_type char(10) NULL,");
            sb.AppendLine("que_start_table varchar(100) NULL,");
            sb.AppendLine("que_start_field varchar(100) NULL,");
            sb.AppendLine("que_start_value int(11) NULL,");
            sb.AppendLine("que_update_date datetime NULL,");
            sb.AppendLine("que_data_type char(10) NULL,");
            sb.AppendLine("que_retry_count INTEGER DEFAULT  0,");
            sb.AppendLine("que_last_error_code  int DEFAULT NULL,");
            sb.AppendLine("que_last_error_message varchar(400) DEFAULT NULL,");
            sb.AppendLine("que_app_name varchar(100) DEFAULT NULL,");
            sb.AppendLine("que_app_facility varchar(100) DEFAULT NULL);");
            return sb.ToString();
        }

        /// <summary>
        /// Gets all messages that wait in queue for sending
        /// </summary>
        /// <param name="QueueTableName">Queue table name</param>
        /// <param name="MaximumRetries">Maximum retries allowed</param>
        /// <param name="RetryFrequency">Concrete retry freugency</param>
        /// <returns>All rows by criteria as DataTable</returns>
        public DataTable GetMessagesQueue(string QueueTableName, int MaximumRetries, int RetryFrequency)
        {
            // Selects rows in Ready or Error status whose retry count is still below
            // MaximumRetries and whose last update is at least RetryFrequency seconds old, oldest
            // que_id first.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT * FROM " + QueueTableName);
            // The status numbers come from the IHL7.MessageStatus enum values cast to int.
            sb.AppendLine(@"WHERE ((que_status = " + ((int)IHL7.MessageStatus.Ready).ToString() + ") OR (que_status = " + ((int)IHL7.MessageStatus.Error).ToString() + ")) AND ");
            sb.AppendLine(@"(que_retry_count < " + MaximumRetries + ") AND ");

            //Transform seconds to days
            float RetryDays = (((float)RetryFrequency / (float)60) / (float)60) / (float)24;
            // The seconds are turned into days above and back into seconds here, e.g. 300 gives
            // about 0.003472222 days, times 86400 is about 300 seconds; en-US formatting keeps a
            // '.' decimal point. A NULL que_update_date makes the comparison NULL, so such rows
            // are never selected.
            sb.AppendLine(@"(CAST(strftime('%s', que_update_date) AS INT) < -" + RetryDays.ToString(new System.Globalization.CultureInfo("en-US").NumberFormat) + @" * 86400 + CAST(strftime('%s', datetime('now','localtime')) AS INT)) ");           
            sb.AppendLine("ORDER BY que_id");

            // Runs on the shared connection through GetTable, so the database file must have
            // existed when the service was built.
            DataTable dt = GetTable(QueueTableName, sb.ToString());
            return dt;
        }

        /// <summary>
        /// Updates a specified queue row
        /// </summary>
        public void UpdateQueueRow(string QueueTableName, QueueRow rowToUpdate)
        {
            StringBuilder sb = new StringBuilder();
            string QueueTable = QueueTableName;
            sb.AppendLine("UPDATE " + QueueTable + " SET ");
            // Refreshing que_update_date restarts the RetryFrequency wait that GetMessagesQueue
            // checks before a row is picked again.
            sb.AppendLine("que_update_date = datetime('now','localtime'), ");
            sb.AppendLine("que_status = " + ((int)rowToUpdate.Status).ToString() + ", ");
            sb.AppendLine("que_last_error_code = " + rowToUpdate.Last_error_code.ToString() + ", ");
            // Single quotes are stripped from the error text rather than doubled, so the stored
            // message loses its quotes.
            sb.AppendLine("que_last_error_message = '" + rowToUpdate.Last_error_message.Replace("'", "") + "', ");
            sb.AppendLine("que_retry_count = " + rowToUpdate.Retry_count.ToString());
            sb.AppendLine(" WHERE que_id = " + rowToUpdate.Id.ToString());
            ExecuteQuery(sb.ToString(), false);
        }

        /// <summary>
        /// Inserts one new queue row by QueueRow object
        /// </summary>
        /// <param name="QueueTableName">Queue table name</param>
        /// <param name="row">Queue row</param>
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
            // The creation and update dates are both set to now, so a new row waits RetryFrequency
            // seconds before GetMessagesQueue returns it.
            sb.AppendLine("datetime('now','localtime'), ");
            sb.AppendLine("'" + EscapeSqlString(row.Event_type) + "', ");
            sb.AppendLine("'" + EscapeSqlString(row.Start_table) + "', ");
            sb.AppendLine("'" + EscapeSqlString(row.Start_field) + "', ");
            // Start_value, Retry_count and Last_error_code are written unquoted and must format as
            // SQL numbers.
            sb.AppendLine(row.Start_value.ToString() + ", ");
            sb.AppendLine("datetime('now','localtime'), ");
            sb.AppendLine("'" + EscapeSqlString(row.Data_type) + "', ");
            sb.AppendLine(row.Retry_count.ToString() + ", ");
            sb.AppendLine(row.Last_error_code.ToString() + ", ");
            sb.AppendLine("'" + EscapeSqlString(row.Last_error_message) + "', ");
            sb.AppendLine("'" + EscapeSqlString(RemoteApplicationName) + "', ");
            sb.AppendLine("'" + EscapeSqlString(RemoteApplicationFacility) + "'");
            sb.AppendLine(")");
            ExecuteQuery(sb.ToString(), false);
        }

        public void InsertDICOMApplication(string alias, string ae_title, string host, string port, string TS_group)
        {
            // A TS_group of "None" leaves dcm_profile out of the INSERT, so the column gets its
            // default; port is inserted unquoted and must be a numeric literal.
            if (TS_group != "None")
                ExecuteQuery("INSERT INTO DICOM_APPLICATIONS(alias,ae_title,host,port,dcm_profile) VALUES ('" + EscapeSqlString(alias) + "','" + EscapeSqlString(ae_title) + "','" + EscapeSqlString(host) + "'," + port + ",'" + EscapeSqlString(TS_group) +"')", false);
            else
                ExecuteQuery("INSERT INTO DICOM_APPLICATIONS(alias,ae_title,host,port) VALUES ('" + EscapeSqlString(alias) + "','" + EscapeSqlString(ae_title) + "','" + EscapeSqlString(host) + "'," + port + ")", false);
        }

        public void UpdateDICOMApplication(int ApplicationId, string alias, string ae_title, string host, string port, string TS_group)
        {
            // With TS_group "None", the SET list leaves dcm_profile out, so its current value
            // stays; the row is chosen by id.
            ExecuteQuery("UPDATE DICOM_APPLICATIONS SET alias = '" + EscapeSqlString(alias) + "',ae_title = '" + EscapeSqlString(ae_title) + "',host = '" + EscapeSqlString(host) + "',port = " + port + (TS_group != "None" ? ",dcm_profile = '" + EscapeSqlString(TS_group) + "'" : "") + " WHERE id=" + ApplicationId.ToString(), false);
        }
     
        #endregion

        #region Triggers

        /// <summary>
        /// Drops database trigger
        /// </summary>
        public void DropTrigger(string triggerName)
        {
            // IF EXISTS keeps this from failing when the trigger is absent.
            ExecuteQuery("DROP TRIGGER IF EXISTS " + triggerName, false);
        }

        /// <summary>
        /// Gets a string value that drops a trigger
        /// </summary>
        /// <param name="TriggerName">Trigger name</param>
        /// <returns>Drop trigger text</returns>
        public string GetDropTriggerText(string TriggerName)
        {
            // Ends with a semicolon and line break so it can be put in front of
            // GetCreateTriggerText's output to form one drop-and-create script.
            return "DROP TRIGGER IF EXISTS " + TriggerName + ";\r\n";
        }

        /// <summary>
        /// Gets a string value that re-creates trigger
        /// </summary>
        /// <returns>Get trigger text</returns>
        public string GetCreateTriggerText(string TriggerName, string EventType, string TableName, string FieldName, string MessTypeField)
        {
            // Builds an AFTER INSERT trigger on TableName that adds one HL7_QUEUE row for each
            // matching inserted row; the queue table name is fixed in the text, not taken from a
            // parameter.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("CREATE TRIGGER " + TriggerName);
            sb.AppendLine("AFTER INSERT ");
            sb.AppendLine("ON " + TableName);
            // With an empty MessTypeField the trigger fires for every insert; otherwise only for
            // rows whose field equals EventType exactly.
            if (MessTypeField != "")
            {
                sb.AppendLine("WHEN NEW." + MessTypeField + " = '" + EscapeSqlString(EventType) + "' ");
            }
            sb.AppendLine("BEGIN ");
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
            // The trigger fills every queue column with a constant except the event type, the
            // start table and field, the key of the new row and the two dates.
            sb.AppendLine("(2");
            sb.AppendLine(",datetime('now','localtime')");
            // Carets are removed only from the stored event type, e.g. "ORU^R01" is stored as
            // "ORUR01", while the WHEN filter above compares against the unchanged "ORU^R01".
            sb.AppendLine(",'" + EscapeSqlString(EventType.Replace("^", "")) + "'");
            sb.AppendLine(",'" + EscapeSqlString(TableName) + "'");
            sb.AppendLine(",'" + EscapeSqlString(FieldName) + "'");
            // NEW refers to the row just inserted, so que_start_value records that row's FieldName
            // value, which the queue consumer can use to find the source row.
            sb.AppendLine(",NEW." + FieldName);
            sb.AppendLine(",datetime('now','localtime')");
            sb.AppendLine(",'0'");
            sb.AppendLine(",0");
            sb.AppendLine(",0");
            sb.AppendLine(",''");
            sb.AppendLine(",''");
            sb.AppendLine(",'');");
            sb.AppendLine("END;");
            return sb.ToString();
        }

        #endregion SQLite Triggers

        #region DICOM Files Mapping

        public DataTable GetDICOMFilesForMapping(object connection, string TableName, string IdField, string StateField, string RelPathField, int LastID, int NewState, int PacketSize)
        {
            SQLiteConnection conn = connection as SQLiteConnection;
            // Reads one page of rows in NewState with ids above LastID, in id order, at most
            // PacketSize rows; passing the last id of each page as the next LastID walks the
            // table, e.g. LastID 0 and PacketSize 100 return the first 100 matching ids.
            string cmdText = "SELECT " + IdField + "," + StateField + "," + RelPathField + 
                             " FROM " + TableName + 
                             " WHERE (" + IdField + "> " + LastID.ToString() +") AND (" + StateField + " = " + NewState.ToString() + ") ORDER BY " + IdField + " LIMIT " + PacketSize.ToString();

            return GetTable(conn, TableName, cmdText);
        }

        public void UpdateDICOMFileAfterMapping(object connection, string TableName, string IdField, string StateField, int FileID, int NewState)
        {
            SQLiteConnection conn = connection as SQLiteConnection;
            // Runs on the caller's connection outside the transaction; setting a state other than
            // the one used for selection removes the file from later GetDICOMFilesForMapping
            // pages.
            ExecuteQuery(conn, "UPDATE " + TableName + " set " + StateField + "=" + NewState.ToString() + " WHERE " + IdField + "=" + FileID, false);
        }

        #endregion
    }
}
