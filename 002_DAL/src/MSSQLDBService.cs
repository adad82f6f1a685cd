/*
 * Gives SQL Server access to the rest of the program: it reads catalog metadata, runs queries and
 * commands, builds INSERT statements and date literals, manages a key/value CONFIGURATION table,
 * and maintains DICOM and HL7 queue tables and triggers. Most calls open a fresh connection from
 * the stored connection string, run one statement and close it again. The connection opened by the
 * constructor is kept only for transactions. StartTransaction must come before any call made with
 * UseTransaction true, and CommitTransaction or RollbackTransaction ends it. Methods taking an
 * object connection expect one from GetGenericConnection.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Collections;

namespace DAL
{
    public class MSSQLDBService : IDBService
    {
        /// <summary>
        /// Connection string kept from the constructor; each fresh per-call connection is built
        /// from it.
        /// </summary>
        string _ConnectionString = "";
        /// <summary>
        /// Catalog name from the connection string, bracketed, and used as a prefix for the sys.*
        /// catalog views.
        /// </summary>
        string _DBName = "";
        public string DataBaseName { get { return _DBName; } }

        /// <summary>
        /// Opened in the constructor and used only as the base for transactions, so it stays open
        /// between calls.
        /// </summary>
        private SqlConnection _connection = null;
        /// <summary>
        /// The open transaction; null when none is running. Commit and rollback both reset it to
        /// null.
        /// </summary>
        private SqlTransaction trans = null;

        //   /* CONSTRUCTORS */
        public MSSQLDBService(string ConnectionString)
        {
            // Opening here means a bad connection string or an unreachable server makes
            // construction throw.
            _connection = new SqlConnection(ConnectionString);
            _connection.Open();
            //get DB name
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(ConnectionString);
            // For example, an Initial Catalog of Sales becomes [Sales]. A name that already
            // contains a bracket is kept as it is, and an empty name gets no brackets.
            _DBName = csb.InitialCatalog;
            if((_DBName != "") && !_DBName.Contains("["))
                _DBName = "[" + _DBName + "]";
            _ConnectionString = ConnectionString;
        }

        #region CONNECTION
        /// <summary>
        /// Returns a newly opened connection as a plain object. The caller owns it and must hand it
        /// back to CloseGenericConnection; the object-taking methods below run on it without
        /// closing it.
        /// </summary>
        public object GetGenericConnection()
        {
            SqlConnection genConn = new SqlConnection(_ConnectionString);
            genConn.Open();
            return genConn;
        }
        /// <summary>
        /// Expects an object from GetGenericConnection; the cast gives null for any other type.
        /// </summary>
        public void CloseGenericConnection(object Connection)
        {
            SqlConnection sqlCon = Connection as SqlConnection;
            sqlCon.Close();
        }
        /// <summary>
        /// Closes the shared connection and clears its pool. StartTransaction reopens it if it is
        /// needed again.
        /// </summary>
        public void CloseConnection()
        {
            if (_connection != null)
            {
                _connection.Close();
                SqlConnection.ClearPool(_connection);
            }
        }
        #endregion

        #region TABLES
        /// <summary>
        /// Lists user tables and views in name order. The Name column holds the name, and the
        /// TABLE_NAME column holds the numeric object id.
        /// </summary>
        public DataTable GetTablesList()
        {
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendLine("SELECT name AS [Name], object_id as [TABLE_NAME]");
            sqlStr.AppendLine(" FROM " + _DBName + ".sys.objects");
            sqlStr.AppendLine(" WHERE (type_desc LIKE 'USER_TABLE') OR (type_desc LIKE 'VIEW')");
            sqlStr.AppendLine(" order by [Name]");
            return GetTable("Tables", sqlStr.ToString());
        }

        /// <summary>
        /// Returns one row per trigger with its parent table and full definition text, ordered by
        /// table.
        /// </summary>
        public DataTable GetTriggersList()
        {
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendLine("SELECT "+_DBName+".sys.objects.name AS TRIGGER_NAME,"); 
            sqlStr.AppendLine(" OBJECT_NAME("+_DBName+".sys.objects.parent_object_id) AS TABLE_NAME,");
            sqlStr.AppendLine(" OBJECT_DEFINITION(" + _DBName + ".sys.objects.object_id) AS TRIGGER_DEFINITION");
            sqlStr.AppendLine(" FROM "+ _DBName + ".sys.objects WHERE [type] = 'TR'");
            sqlStr.AppendLine(" order by TABLE_NAME");
            return GetTable("Triggers", sqlStr.ToString());
        }

        /// <summary>
        /// Returns one row per column of every object in the catalog. Both joins are left joins, so
        /// a column whose type or parent object has no match still appears, with null in that
        /// field.
        /// </summary>
        public DataTable GetColumnsList()
        {
            String ColumnsTable = _DBName + ".sys.columns";
            String ObjectsTable = _DBName + ".sys.objects";
            String TypesTable = _DBName + ".sys.systypes";
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendLine("select " + ColumnsTable + ".name as [COLUMN_NAME],");
            sqlStr.AppendLine(ObjectsTable + ".name as [TABLE_NAME],");
            sqlStr.AppendLine(TypesTable + ".name as [DATA_TYPE],");
            sqlStr.AppendLine(ColumnsTable + ".is_nullable as [IS_NULLABLE],");
            sqlStr.AppendLine(ColumnsTable + ".max_length as [CHARACTER_MAXIMUM_LENGTH]");
            sqlStr.AppendLine(" from " + ColumnsTable);
            sqlStr.AppendLine("left join " + TypesTable + " on " + TypesTable + ".xusertype = " + ColumnsTable + ".user_type_id");
            sqlStr.AppendLine("left join " + ObjectsTable + " on " + ObjectsTable + ".object_id = " + ColumnsTable + ".object_id");
            sqlStr.AppendLine(" order by [TABLE_NAME]");
            return GetTable("Columns", sqlStr.ToString());
        }

        /// <summary>
        /// Expects a table with a Name column, such as the one from GetTablesList, and returns the
        /// identity column of each listed table. These catalog views are not prefixed with the
        /// database name, so they are read in the connection's current database.
        /// </summary>
        public DataTable GetIdentitiesList(DataTable AllTables)
        {
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendLine("select sys.objects.name as TableName, sys.columns.name as IdentityName from sys.objects ");
            sqlStr.AppendLine("left join sys.columns on sys.columns.object_id = sys.objects.object_id");
            sqlStr.AppendLine("where sys.columns.is_identity=1 and ");
            sqlStr.AppendLine("sys.objects.name in (");
            for (int j = 0; j < AllTables.Rows.Count;j++ )
            {
                if(j>0)
                {
                    sqlStr.Append(",");
                }
                // Each name is quoted and its apostrophes are doubled, so the names A and O'Neil
                // give 'A','O''Neil'.
                sqlStr.Append("'" + AllTables.Rows[j]["Name"].ToString().Replace("'", "''") + "'");
            }
            
            sqlStr.AppendLine(")");
            return GetTable("Identities", sqlStr.ToString());
        }

        /// <summary>
        /// Returns one row per column pair of each foreign key. A composite key gives several rows
        /// that share the same FK_id.
        /// </summary>
        public DataTable GetAllForeignKeys()
        {
            StringBuilder sqlStr = new StringBuilder();
            String ColumnsTable = _DBName + ".sys.columns";
            String ObjectsTable = _DBName + ".sys.objects";
            String foreign_key_columns = _DBName + ".sys.foreign_key_columns";

            //query for all foreign keys of an SQL server database
            sqlStr.AppendLine("select FKs.object_id as FK_id,");
            sqlStr.AppendLine("FKTbls.name as FK_Table,");
            sqlStr.AppendLine("FKClms.name as FK_Column,");
            sqlStr.AppendLine("PKTbls.name as PK_Table,");
            sqlStr.AppendLine("PKClms.name as PK_Column"); 
            sqlStr.AppendLine("from " + ObjectsTable + " as FKs"); 
            sqlStr.AppendLine("join " + ObjectsTable + " as FKTbls on FKTbls.object_id = FKs.parent_object_id"); 
            sqlStr.AppendLine("join "+foreign_key_columns+" as AllFKClms on AllFKClms.constraint_object_id = FKs.object_id"); 
            sqlStr.AppendLine("join "+ColumnsTable+" as FKClms on ((FKClms.object_id = FKTbls.object_id) and (FKClms.column_id = AllFKClms.parent_column_id))"); 
            sqlStr.AppendLine("join "+ObjectsTable+" as PKTbls on PKTbls.object_id = AllFKClms.referenced_object_id"); 
            sqlStr.AppendLine("join "+ColumnsTable+" as PKClms on ((PKClms.object_id = PKTbls.object_id) and (PKClms.column_id = AllFKClms.referenced_column_id))"); 
            sqlStr.AppendLine("where FKs.type_desc like 'FOREIGN_KEY_CONSTRAINT'"); 
            sqlStr.AppendLine("ORDER BY FK_Table"); 

            return GetTable("FKs", sqlStr.ToString());
        }
        #endregion

        #region SQL

        /// <summary>
        /// Runs the query on the caller's connection. It does not catch exceptions and leaves the
        /// connection open for the caller.
        /// </summary>
        public DataTable GetTable(SqlConnection conn,string TblName, string SQLText)
        {
                        DataTable tbl = new DataTable(TblName);
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = SQLText;
            SqlDataReader reader;
            reader = cmd.ExecuteReader();
            tbl.Load(reader);
            reader.Close();
            return tbl;
            
        }

        /// <summary>
        /// Generic method to get a datatable from a connection string and a query 
        /// </summary>
        public DataTable GetTable(string TblName,string SQLText)
        {
            // A new connection per call. Any failure, including a failure to open, is swallowed
            // and returned as null, so callers must check the result for null.
            SqlConnection genConn = new SqlConnection(_ConnectionString);
            try
            {
                genConn.Open();
                DataTable tbl = new DataTable(TblName);
                SqlCommand cmd = genConn.CreateCommand();
                cmd.CommandText = SQLText;
                SqlDataReader reader;
                reader = cmd.ExecuteReader();
                tbl.Load(reader);
                reader.Close();
                genConn.Close();
                // Clearing the pool after closing means the physical connection is really dropped
                // instead of being kept for reuse.
                SqlConnection.ClearPool(genConn);
                genConn.Dispose();
                return tbl;
            }
            catch (Exception)
            {
                return null;
            }
        }

        //builds a text parameter, null values are sent as empty text
        private static SqlParameter TextParam(string Name, string Value)
        {
            // Null becomes an empty string, so a null argument is stored as empty text and never
            // as SQL NULL.
            return new SqlParameter(Name, (object)Value ?? "");
        }

        //get a datatable from a query with parameters
        private DataTable GetParameterTable(string TblName, string SQLText, params SqlParameter[] Parameters)
        {
            // Same pattern as the string-only GetTable, but values are passed as parameters. It
            // also returns null on any failure.
            SqlConnection genConn = new SqlConnection(_ConnectionString);
            try
            {
                genConn.Open();
                DataTable tbl = new DataTable(TblName);
                SqlCommand cmd = genConn.CreateCommand();
                cmd.CommandText = SQLText;
                cmd.Parameters.AddRange(Parameters);
                SqlDataReader reader = cmd.ExecuteReader();
                tbl.Load(reader);
                reader.Close();
                genConn.Close();
                SqlConnection.ClearPool(genConn);
                genConn.Dispose();
                return tbl;
            }
            catch (Exception)
            {
                return null;
            }
        }

        //Execute Query with parameters on a certain connection
        private int ExecuteParameterQuery(SqlConnection conn, string SQLText, params SqlParameter[] Parameters)
        {
            // Returns the number of affected rows and leaves the given connection open.
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = SQLText;
            cmd.Parameters.AddRange(Parameters);
            return cmd.ExecuteNonQuery();
        }

        //Execute Query with parameters on a new connection
        private void ExecuteParameterQuery(string SQLText, params SqlParameter[] Parameters)
        {
            // Opens, runs and closes a private connection, so it never takes part in the current
            // transaction.
            SqlConnection genConn = new SqlConnection(_ConnectionString);
            genConn.Open();
            ExecuteParameterQuery(genConn, SQLText, Parameters);
            genConn.Close();
            SqlConnection.ClearPool(genConn);
            genConn.Dispose();
        }

        public DataTable GetAllDataFromTable(string TableName)
        {
            // A name with no bracket is wrapped as a whole, so Orders becomes [Orders]. The
            // bracketed name is also used as the name of the DataTable.
            if (!TableName.Contains("["))
                TableName = "[" + TableName + "]";

            return GetTable(TableName, "SELECT * FROM " + TableName);
        }
        //get DataRow form DataBase
        public DataRow GetOneDataRow(string TblName, string WhereField, string WhereValue)
        {
            try
            {
                if(!TblName.Contains("["))
                    TblName = "[" + TblName + "]";
                // The field and the value are inserted as literal SQL text, so a string value must
                // arrive already quoted. For example, field id and value 5 on table T give "select
                // * from [T] where id=5".
                string sqlStr = "select * from " + TblName + " where " + WhereField + "=" + WhereValue;
                DataTable tbl = GetTable(TblName, sqlStr);
                // GetTable gives null on failure and the table may be empty; both cases return
                // null, so null covers both no match and an error.
                if(tbl != null)
                {
                    if (tbl.Rows.Count>0)
                    {
                        return tbl.Rows[0];
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reopens the shared connection if CloseConnection closed it, then begins a transaction on
        /// it. Only one transaction is tracked at a time, in the trans field.
        /// </summary>
        public void StartTransaction()
        {
            //do if connection is closed
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }
            trans = _connection.BeginTransaction("InsertMessage");
        }

        /// <summary>
        /// Commit or gracefully rollback.
        /// </summary>
        public void CommitTransaction()
        {
            // On a failed commit it tries a rollback. If the rollback also fails, its message is
            // thrown; otherwise the commit error is rethrown with its type and message. In every
            // case the finally block leaves trans null.
            try
            {
                //Transaction.Commit
                trans.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    // Attempt to roll back the transaction.
                    RollbackTransaction();
                }
                catch (Exception exRollback)
                {
                    // // Throws an InvalidOperationException if the connection  
                    // is closed or the transaction has already been rolled  
                    // back on the server.   
                    throw new ApplicationException(exRollback.Message);
                }
                throw new ApplicationException("Commit Exception Type: " + ex.GetType() + Environment.NewLine + 
                    " Message: " + ex.Message);
            }
            finally
            {
                trans = null;
            }
        }

        /// <summary>
        /// Gracefully roll back current transaction.
        /// </summary>
        public void RollbackTransaction()
        {
            // Wraps any rollback error in an ApplicationException. The finally block clears trans
            // even on failure, so later calls run outside any transaction.
            try
            {
                //Rollback
                trans.Rollback();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Rollback Exception Type: " + ex.GetType() + Environment.NewLine + 
                    " Message: " + ex.Message );
            }
            finally
            {
                trans = null;
            }
        }

        //ExecuteScalar
        public object ExecuteScalar(string SQLText, bool UseTransaction)
        {
            SqlCommand cmd;
            SqlConnection genConn;
            if (UseTransaction && (trans != null))
            {
                genConn = trans.Connection;
            }
            else
            {
                genConn = new SqlConnection(_ConnectionString);
                genConn.Open();
            }
            cmd = genConn.CreateCommand();
            if (UseTransaction && (trans != null)) cmd.Transaction = trans;
            cmd.CommandText = SQLText;
            object id = cmd.ExecuteScalar();
            //
            if (!UseTransaction || (trans == null))
            {
                genConn.Close();
                SqlConnection.ClearPool(genConn);
                genConn.Dispose();
            }
            return id;
        }

        //Execute Query
        public int ExecuteQuery(object connection, string SQLText, bool UseTransaction)
        {
            SqlConnection sqlCon = connection as SqlConnection;
            SqlCommand cmd = sqlCon.CreateCommand();
            if (UseTransaction && (trans != null)) cmd.Transaction = trans;
            cmd.CommandText = SQLText;
            return cmd.ExecuteNonQuery();
        }

        //Execute Query
        public void ExecuteQuery(string SQLText, bool UseTransaction)
        {
            SqlConnection genConn;
            if (UseTransaction && (trans != null))
            {
                genConn = trans.Connection;
            }
            else
            {
                genConn = new SqlConnection(_ConnectionString);
                genConn.Open();
            }
            int rows = ExecuteQuery(genConn, SQLText, UseTransaction);
            //
            if (!UseTransaction || (trans == null))
            {
                genConn.Close();
                SqlConnection.ClearPool(genConn);
                genConn.Dispose();
            }
        }

        //Inserts a record into any table by specifying columns and valuses together with names of DBService object instance.
        public object InsertRow(string TableName, bool HasIdentity, List<TableColumn> columns, List<string> values, ref string SQLStr)
        {
            object id = -1;
            TableColumn aColumn = null;

            String colsParams = "";
            String valsParams = "";
            int cnt = 1;
            for (int i = 0; i < columns.Count; i++)
            {
                aColumn = columns[i];
                string value = values[i];
                // Identity columns are always left out. An empty value, "" or '', is left out
                // unless the type contains "char". For example, an int column with '' is omitted,
                // while an nvarchar column keeps it.
                if (aColumn.IsIdentity || (((value == "") || (value == "''")) && !aColumn.ColumnType.Contains("char")))
                {
                    continue;
                }
                // cnt counts the columns actually added, so separators appear only between kept
                // columns and never before the first.
                if(cnt>1)
                {
                    colsParams += ",\r\n";
                    valsParams += ",\r\n";
                }
                //add column name
                colsParams += "[" + aColumn.ColumnName + "]";

                //Only for SQL SERVER
                if(aColumn.ColumnType.Contains("binary"))
                {
                    string colType = aColumn.ColumnType;
                    // For example, varbinary with a length of 16 becomes varbinary(16), and a
                    // length of 0 or less becomes varbinary(max).
                    if(aColumn.ColumnLength > 0)
                    {
                        colType += "(" + aColumn.ColumnLength.ToString() + ")";
                    }
                    else
                    {
                        colType += "(max)";
                    }
                    //Try to convert base64 string with ParamValue to byte[] and then to string to write it as value in string query
                    try
                    {
                        // A value that decodes as base64 is converted to text with the system
                        // default encoding before it is embedded. A value that does not decode
                        // goes to the catch block and is embedded as it stands. In both cases
                        // apostrophes are doubled inside the CONVERT literal.
                        byte[] datab = Convert.FromBase64String(value);
                        value = "CONVERT(" + colType + ", '" + System.Text.Encoding.Default.GetString(datab).Replace("'", "''") + "')";
                    }
                    catch (System.Exception)
                    {
                        value = "CONVERT(" + colType + ", '" + value.Replace("'", "''") + "')";
                    }
                }

                //add column value
                valsParams += value;

                cnt++;
            } 

            // STEP 3 - form ready SQL query
            if (!TableName.Contains("["))
                TableName = "[" + TableName + "]";
            // SET DATEFORMAT dmy makes date strings in the values be read as day, month, year.
            string SQLStrtemp = "SET DATEFORMAT dmy \r\n INSERT INTO " + TableName + " (" + colsParams + ") \r\nVALUES\r\n (" + valsParams + ")";
            // The caller gets the INSERT text without the SCOPE_IDENTITY suffix.
            SQLStr = SQLStrtemp;

            if (HasIdentity)
            {
                // SCOPE_IDENTITY() returns the identity created by this INSERT in the same batch;
                // ExecuteScalar gives it back as a decimal boxed in an object.
                SQLStrtemp = SQLStrtemp + "; \r\nSELECT SCOPE_IDENTITY() ";
                id = this.ExecuteScalar(SQLStrtemp, true);
            }
            else
            {
                this.ExecuteQuery(SQLStrtemp, true);
            }

            return id;
        }

        //returns date time converted to sql string
        public string BuildDateToSQL(DateTime dt)
        {
            // Feeds the parts without zero padding into BuildDateToSQLFromValues.
            return BuildDateToSQLFromValues(
                    dt.Day.ToString(),
                    dt.Month.ToString(),
                    dt.Year.ToString(),
                    dt.Hour.ToString(),
                    dt.Minute.ToString(),
                    dt.Second.ToString());
        }

        public string BuildDateToSQLFromValues(string pDay, string pMonth, string pYear, string pHour, string pMinute, string pSecond)
        {
            // The pieces are joined as day/month/year hour:minute, so hour 14 and minute 7 become
            // 14:7. An empty second part leaves the seconds off.
            string s = pDay + "/" + pMonth + "/" + pYear + " " + pHour + ":" + pMinute;
            if (pSecond != "") {
                s = s + ":" + pSecond;
            }
            // Style 103 tells SQL Server to read the string as day/month/year, which matches the
            // order built above.
            s = "convert(DATETIME,'" + s + "',103)";
            return s;
        }
        #endregion

        #region CONFIGURATION
        //function that returs a database value for a key from CONFIGURATION table. If Key does not exists returns ""
        public string GetCONFIGURATIONValue(string ConfigKey, bool CheckForNorExist)
        {
            // Any exception is handled in the same way as a missing key: the ***NotExists***
            // marker when CheckForNorExist is true, and "" otherwise.
            try
            {
                DataTable tbl = GetParameterTable("[CONFIGURATION]", "select * from [CONFIGURATION] where [Key]=@Key", TextParam("@Key", ConfigKey));
                DataRow drow = ((tbl != null) && (tbl.Rows.Count > 0)) ? tbl.Rows[0] : null;
                // A NULL Value arrives as DBNull, which is not null, so the key counts as existing
                // and returns "" even when CheckForNorExist is true.
                if ((drow != null) && (drow["Value"] != null))
                {
                    return drow["Value"].ToString();
                }
                else
                {
                    if (CheckForNorExist)
                    {
                        return "***NotExists***";
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            catch (Exception)
            {
                if (CheckForNorExist)
                {
                    return "***NotExists***";
                }
                else
                {
                    return "";
                }
            }
        }
        //Update configuration table value for a cetrtain key param
        public void UpdateCONFIGURATIONValue(string ConfigKey, string ConfigValue)
        {
            // Matches no row, and so changes nothing, when the key is absent; no row is inserted
            // here.
            ExecuteParameterQuery("UPDATE CONFIGURATION set Value=@Value WHERE [Key]=@Key",
                TextParam("@Value", ConfigValue), TextParam("@Key", ConfigKey));
        }

        public void UpdateCONFIGURATIONValue(string ConfigKey, string ConfigValue, string ConfDesc)
        {
            ExecuteParameterQuery("UPDATE CONFIGURATION set Value=@Value, Description = @Description WHERE [Key]=@Key",
                TextParam("@Value", ConfigValue), TextParam("@Description", ConfDesc), TextParam("@Key", ConfigKey));
        }

        /// <summary>
        /// Removes the row for the key; an absent key is not an error.
        /// </summary>
        public void DeleteConfigurationKey(string ConfigKey)
        {
            ExecuteParameterQuery("DELETE FROM CONFIGURATION WHERE [Key]=@Key", TextParam("@Key", ConfigKey));
        }

        //Update configuration table value for a cetrtain key param with certain connection
        public void UpdateCONFIGURATIONValue(object Connection, string ConfigKey, string ConfigValue)
        {
            // Runs on a caller-supplied connection that stays open, without the current
            // transaction.
            SqlConnection sqlCon = Connection as SqlConnection;
            ExecuteParameterQuery(sqlCon, "UPDATE CONFIGURATION set Value=@Value WHERE [Key]=@Key",
                TextParam("@Value", ConfigValue), TextParam("@Key", ConfigKey));
        }
        //Add new configuration key to CONFIGURATION table
        public void InsertONFIGURATIONValue(string ConfigKey, string ConfigValue, string Description)
        {
            // Adds a new row and does not check for an existing key, so any duplicate handling is
            // left to the table's constraints.
            ExecuteParameterQuery("INSERT INTO CONFIGURATION ([Key],[Value],[Description]) VALUES (@Key,@Value,@Description)",
                TextParam("@Key", ConfigKey), TextParam("@Value", ConfigValue), TextParam("@Description", Description));
        }
        #endregion

        #region DICOM DataBase operations

        /// <summary>
        /// Reads rows in batches by id. For example, LastID 100, NewState 0 and PacketSize 50 give
        /// up to 50 rows with id above 100 and state 0, in ascending id order. Passing the highest
        /// id of one batch as the next LastID moves through the table.
        /// </summary>
        public DataTable GetDICOMFilesForMapping(object Connection, string TableName, string IdField, string StateField, string RelPathField, int LastID, int NewState, int PacketSize)
        {
            SqlConnection sqlCon = Connection as SqlConnection;
            return GetTable(sqlCon,TableName,
                          "SELECT TOP(" + PacketSize.ToString() + ") * " +
                          "FROM " + TableName + " " + 
                          "WHERE "+
                           "([" + IdField + "] > " + LastID.ToString() + ")" +
                           " AND " +
                          "([" + StateField + "] = " + NewState.ToString() + ")" +                         
                          " ORDER BY [" + IdField + "]");
        }

        public void UpdateDICOMFileAfterMapping(object Connection, string TableName, string IdField, string StateField, int FileID, int NewState)
        {
            SqlConnection sqlCon = Connection as SqlConnection;
            // Runs on the caller's connection with no transaction and sets the state of one row by
            // its id.
            ExecuteQuery(sqlCon, "UPDATE " + TableName + " set [" + StateField + "]=" + NewState.ToString() + " WHERE [" + IdField + "]=" + FileID, false);
        }
        
        /// <summary>
        /// TOP(0) returns no rows but does return the column layout, so the result is an empty
        /// table with the queue's columns. A missing table makes the reader throw, and that
        /// exception is passed to the caller. The connection string is the one given here, not the
        /// stored one.
        /// </summary>
        public DataTable IfQueueTableExists(string ConnectionString, string TableName)
        {
            SqlConnection genConn = new SqlConnection(ConnectionString);
            genConn.Open();
            DataTable tbl = new DataTable(TableName);
            SqlCommand cmd = genConn.CreateCommand();
            cmd.CommandText = "SELECT TOP(0) * FROM " + TableName;
            SqlDataReader reader;
            reader = cmd.ExecuteReader();
            tbl.Load(reader);
            reader.Close();
            genConn.Close();
            SqlConnection.ClearPool(genConn);
            genConn.Dispose();
            return tbl;
        }
        #region QUEUE
        //Get Messages Queue from HL7_QUEUE table
        public DataTable GetMessagesQueue(string QueueTableName, int MaximumRetries, int RetryFrequency)
        {
            StringBuilder sqlStr = new StringBuilder();
            // TOP (100) PERCENT returns every matching row.
            sqlStr.AppendLine("SELECT TOP (100) PERCENT * ");
            sqlStr.AppendLine("FROM " + QueueTableName);
            sqlStr.AppendLine("WHERE (que_status = " + ((int)(IHL7.MessageStatus.Ready)).ToString() + ") OR (que_status = "
                                + ((int)(IHL7.MessageStatus.Error)).ToString() + ") AND ");

            // RetryFrequency is in seconds and is turned into days, because GETDATE() arithmetic
            // counts in days. For example, 3600 gives 3600/60/60/24 ≈ 0.0417, so rows updated in
            // the last hour are held back.
            if (RetryFrequency > 0)
            {
                sqlStr.AppendLine("(que_retry_count < " + MaximumRetries + ") AND ");
                float RetryF = (((RetryFrequency / 60f) / 60f) / 24f);
                // The en-US number format always writes the fraction with a period, whatever the
                // machine's culture, so SQL Server can parse it.
                sqlStr.AppendLine("(que_update_date < -" + (RetryF.ToString(new System.Globalization.CultureInfo("en-US").NumberFormat)) + " + GETDATE()) ");
            }
            else
            {
                sqlStr.AppendLine("(que_retry_count < " + MaximumRetries + ") ");
            }
                sqlStr.AppendLine("ORDER BY que_id");

            return GetTable(QueueTableName, sqlStr.ToString());
        }

        //Update HL7_QUEUE row
        public void UpdateQueueRow(string QueueTableName, QueueRow rowToUpdate)
        {
            // Stamps the update date with the server time and writes the status, error and retry
            // count for one que_id. It runs on a private connection, outside any transaction.
            StringBuilder sqlStr = new StringBuilder();
            string SQLTableName = QueueTableName;
            sqlStr.AppendLine("SET DATEFORMAT dmy ");
            sqlStr.AppendLine("UPDATE " + SQLTableName + " SET ");
            sqlStr.AppendLine("que_update_date = getdate(), ");
            sqlStr.AppendLine("que_status = " + ((int)(rowToUpdate.Status)).ToString() + ", ");
            sqlStr.AppendLine("que_last_error_code = " + rowToUpdate.Last_error_code.ToString() + ", ");
            // Apostrophes are removed from the message, not doubled, so that the string literal
            // stays closed.
            sqlStr.AppendLine("que_last_error_message = '" + rowToUpdate.Last_error_message.Replace("'", "") + "', ");
            sqlStr.AppendLine("que_retry_count = " + rowToUpdate.Retry_count.ToString());
            sqlStr.AppendLine(" WHERE que_id = " + rowToUpdate.Id.ToString());
            ExecuteQuery(sqlStr.ToString(), false);
        }

        /// <summary>
        /// The numeric fields go straight into the SQL text, and the text fields are passed as
        /// parameters, with null sent as empty text. Creation and update dates both take the
        /// server's GETDATE().
        /// </summary>
        public void InsertQueueRow(string QueueTableName, QueueRow row, string RemoteApplicationName, string RemoteApplicationFacility)
        {
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendLine("INSERT INTO " + QueueTableName);
            sqlStr.AppendLine(" ([que_status]");
            sqlStr.AppendLine(",[que_creation_date]");
            sqlStr.AppendLine(",[que_event_type]");
            sqlStr.AppendLine(",[que_start_table]");
            sqlStr.AppendLine(",[que_start_field]");
            sqlStr.AppendLine(",[que_start_value]");
            sqlStr.AppendLine(",[que_update_date]");
            sqlStr.AppendLine(",[que_data_type]");
            sqlStr.AppendLine(",[que_retry_count]");
            sqlStr.AppendLine(",[que_last_error_code]");
            sqlStr.AppendLine(",[que_last_error_message]");
            sqlStr.AppendLine(",[que_app_name]");
            sqlStr.AppendLine(",[que_app_facility])");
            sqlStr.AppendLine("VALUES (");

            sqlStr.AppendLine(((int)row.Status).ToString() + ", ");
            sqlStr.AppendLine("GETDATE(), ");
            sqlStr.AppendLine("@EventType, ");
            sqlStr.AppendLine("@StartTable, ");
            sqlStr.AppendLine("@StartField, ");
            sqlStr.AppendLine(row.Start_value.ToString() + ", ");
            sqlStr.AppendLine("GETDATE(), ");
            sqlStr.AppendLine("@DataType, ");
            sqlStr.AppendLine(row.Retry_count.ToString() + ", ");
            sqlStr.AppendLine(row.Last_error_code.ToString() + ", ");
            sqlStr.AppendLine("@ErrorMessage, ");
            sqlStr.AppendLine("@AppName, ");
            sqlStr.AppendLine("@AppFacility");
            sqlStr.AppendLine(")");
            ExecuteParameterQuery(sqlStr.ToString(),
                TextParam("@EventType", Convert.ToString(row.Event_type)),
                TextParam("@StartTable", Convert.ToString(row.Start_table)),
                TextParam("@StartField", Convert.ToString(row.Start_field)),
                TextParam("@DataType", Convert.ToString(row.Data_type)),
                TextParam("@ErrorMessage", Convert.ToString(row.Last_error_message)),
                TextParam("@AppName", RemoteApplicationName),
                TextParam("@AppFacility", RemoteApplicationFacility));
        }

        /// <summary>
        /// Builds a CREATE TABLE script for a queue table with the same columns that InsertQueueRow
        /// and UpdateQueueRow use. que_id is an identity column and the clustered primary key.
        /// </summary>
        public static string GetRepairQueueTableText(string QueueTableName, bool AddDrop)
        {
            StringBuilder sqlStr = new StringBuilder();

            // With AddDrop true, the script first drops an existing dbo table of that name, which
            // loses all of its rows.
            if (AddDrop)
            {
                sqlStr.AppendLine("IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[" + QueueTableName + "]') AND type in (N'U'))");
                sqlStr.AppendLine("DROP TABLE [dbo].[" + QueueTableName + "]\r\n");
            }
            sqlStr.AppendLine("SET ANSI_NULLS ON");
            sqlStr.AppendLine("SET QUOTED_IDENTIFIER ON");

            sqlStr.AppendLine("CREATE TABLE [dbo].[" + QueueTableName + "](");
            sqlStr.AppendLine("[que_id] [int] IDENTITY(1,1) NOT NULL,");
            sqlStr.AppendLine("[que_status] [int] NOT NULL,");
            sqlStr.AppendLine("[que_creation_date] [datetime] NULL CONSTRAINT [DF_HL7_QUEUE_que_creation_date]  DEFAULT (getdate()),");
            sqlStr.AppendLine("[que_event_type] [nchar](10) NULL,");
            sqlStr.AppendLine("[que_start_table] [nvarchar](100) NULL,");
            sqlStr.AppendLine("[que_start_field] [nvarchar](100) NULL,");
            sqlStr.AppendLine("[que_start_value] [int] NULL,");
            sqlStr.AppendLine("[que_update_date] [datetime] NULL,");
            sqlStr.AppendLine("[que_data_type] [nchar](10) NULL,");
            sqlStr.AppendLine("[que_retry_count] [int] NULL CONSTRAINT [DF_HL7_QUEUE_que_retry_count]  DEFAULT ((0)),");
            sqlStr.AppendLine("[que_last_error_code] [int] NULL,");
            sqlStr.AppendLine("[que_last_error_message] [nvarchar](400) NULL,");
            sqlStr.AppendLine("[que_app_name] [nvarchar](100) NULL,");
            sqlStr.AppendLine("[que_app_facility] [nvarchar](100) NULL,");
            sqlStr.AppendLine("CONSTRAINT [PK_HL7_QUEUE] PRIMARY KEY CLUSTERED");
            sqlStr.AppendLine("(");
            sqlStr.AppendLine("[que_id] ASC");
            sqlStr.AppendLine(")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]");
            sqlStr.AppendLine(") ON [PRIMARY]");

            return sqlStr.ToString();
        }

        /// <summary>
        /// Runs the script with AddDrop true, so an existing queue is dropped and recreated empty.
        /// It uses the connection string given here.
        /// </summary>
        public void RepairQueueTable(string ConnectionString, string QueueTableName)
        {
            SqlConnection cConn = new SqlConnection(ConnectionString);
            cConn.Open();
            SqlCommand cmd = cConn.CreateCommand();
            cmd.CommandText = GetRepairQueueTableText(QueueTableName, true);
            cmd.ExecuteNonQuery();
            cConn.Close();
        }
        #endregion
        #region DICOM_APPLICATIONS
        public void InsertDICOMApplication(string alias, string ae_title, string host, string port, string TS_group)
        {
            // The value None means no profile, so the dcm_profile column is left out and keeps
            // whatever default the table gives it.
            if (TS_group != "None")
                    ExecuteParameterQuery("INSERT INTO [dbo].[DICOM_APPLICATIONS]([alias],[ae_title],[host],[port],[dcm_profile]) VALUES (@alias,@ae_title,@host,@port,@dcm_profile)",
                                TextParam("@alias", alias), TextParam("@ae_title", ae_title), TextParam("@host", host), TextParam("@port", port), TextParam("@dcm_profile", TS_group));
            else
                    ExecuteParameterQuery("INSERT INTO [dbo].[DICOM_APPLICATIONS]([alias],[ae_title],[host],[port]) VALUES (@alias,@ae_title,@host,@port)",
                                TextParam("@alias", alias), TextParam("@ae_title", ae_title), TextParam("@host", host), TextParam("@port", port));
        }

        public void UpdateDICOMApplication(int ApplicationId, string alias, string ae_title, string host, string port, string TS_group)
        {
            // The row is chosen by its numeric id. With None, the dcm_profile assignment is left
            // out of the SQL, so the stored profile stays unchanged.
            ExecuteParameterQuery("UPDATE [dbo].[DICOM_APPLICATIONS] SET [alias] = @alias,[ae_title] = @ae_title,[host] = @host,[port] = @port"
                                     + (TS_group != "None" ? ",[dcm_profile] = @dcm_profile" : "") + " WHERE id=" + ApplicationId.ToString(),
                                     TextParam("@alias", alias), TextParam("@ae_title", ae_title), TextParam("@host", host), TextParam("@port", port), TextParam("@dcm_profile", TS_group));
        }
        #endregion

        #region HL7_TRIGGERS
        public void DropTrigger(string triggerName)
        {
            // The trigger name is resolved with OBJECT_ID on the server; nothing happens if no
            // trigger matches. The DROP is built with QUOTENAME from the resolved schema and name,
            // then run through sp_executesql, because DROP TRIGGER does not accept a variable.
            ExecuteParameterQuery("DECLARE @id int; SET @id = OBJECT_ID(@TriggerName, 'TR'); " +
                "IF @id IS NOT NULL BEGIN " +
                "DECLARE @sql nvarchar(max); " +
                "SET @sql = N'DROP TRIGGER ' + QUOTENAME(OBJECT_SCHEMA_NAME(@id)) + N'.' + QUOTENAME(OBJECT_NAME(@id)); " +
                "EXEC sp_executesql @sql; END",
                TextParam("@TriggerName", triggerName));
        }

        public string GetDropTriggerText(string TriggerName)
        {
            string deleteExistingStr = "";
            return deleteExistingStr;
        }

        /// <summary>
        /// Builds an AFTER INSERT trigger that adds one row to [dbo].[HL7_QUEUE] for each inserted
        /// row. That row holds the table name, the field name and the inserted row's FieldName
        /// value, a fixed status of 2 and zeroed retry and error fields.
        /// </summary>
        public string GetCreateTriggerText(string TriggerName, string EventType, string TableName, string FieldName, string MessTypeField)
        {
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendLine("CREATE TRIGGER [dbo].["+TriggerName+"]");
            sqlStr.AppendLine("ON  [dbo].["+TableName+"]");
            sqlStr.AppendLine("AFTER INSERT");
            sqlStr.AppendLine("AS");
            sqlStr.AppendLine("BEGIN");
            sqlStr.AppendLine("SET NOCOUNT ON;");
            sqlStr.AppendLine("INSERT INTO [dbo].[HL7_QUEUE]");
            sqlStr.AppendLine("([que_status]");
            sqlStr.AppendLine(",[que_creation_date]");
            sqlStr.AppendLine(",[que_event_type]");
            sqlStr.AppendLine(",[que_start_table]");
            sqlStr.AppendLine(",[que_start_field]");
            sqlStr.AppendLine(",[que_start_value]");
            sqlStr.AppendLine(",[que_update_date]");
            sqlStr.AppendLine(",[que_data_type]");
            sqlStr.AppendLine(",[que_retry_count]");
            sqlStr.AppendLine(",[que_last_error_code]");
            sqlStr.AppendLine(",[que_last_error_message])");
            sqlStr.AppendLine("SELECT");
            sqlStr.AppendLine("2");
            sqlStr.AppendLine(",GETDATE()");
            // Caret characters are stripped from the stored event type, so ADT^A01 is queued as
            // ADTA01.
            sqlStr.AppendLine(",'" + EventType.Replace("^","") + "'");
            sqlStr.AppendLine(",'"+TableName+"'");
            sqlStr.AppendLine(",'"+FieldName+"'");
            sqlStr.AppendLine(",["+FieldName+"]");
            sqlStr.AppendLine(",GETDATE()");
            sqlStr.AppendLine(",'0'");
            sqlStr.AppendLine(",0");
            sqlStr.AppendLine(",0");
            sqlStr.AppendLine(",''");
            // An empty MessTypeField queues every inserted row. Otherwise only rows whose field
            // equals EventType are queued, and that comparison uses the original text with its
            // carets kept.
            if (MessTypeField == "")
            {
                sqlStr.AppendLine("FROM INSERTED");
            }
            else
            {
                sqlStr.AppendLine("FROM INSERTED WHERE [" + MessTypeField + "] = '" + EventType + "'");
            }
            sqlStr.AppendLine("END");

            return sqlStr.ToString();
        }
        #endregion

        #endregion
    }
}
