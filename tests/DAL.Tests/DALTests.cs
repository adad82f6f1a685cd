/*
 * Integration tests of DBService on SQLite (a fresh copy of the built-in DicomServer.db each time)
 * and on a local MySQL server. They cover table loading, configuration values, transactional
 * inserts, DICOM application rows, the outbound queue's selection rules, the CopyFromBackup
 * program and TableEntry comparison. Connect prepares a provider: for SQLite it only returns a
 * connection string; for MySQL it also loads the service, rebuilds the tables and the queue table,
 * then returns the string for the test to load again. Tests that touch a database load the service
 * before any other DBService call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using DAL;
using IHL7;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DAL.Tests
{
    // DBService holds one current service for the whole process, so the tests run one at a time.
    public class DALTests
    {
        /// <summary>
        /// The mysql cases need this local server and account.
        /// </summary>
        const string MySqlConn = "Server=127.0.0.1;Database=hl7test;Uid=hl7test;Pwd=hl7test;";

        static string CopyBuiltInDb()
        {
            // A new folder per call, so no two tests share a database file.
            string dir = Path.Combine(Path.GetTempPath(), "dal" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string db = Path.Combine(dir, "DicomServer.db");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DicomServer.db"), db);
            return db;
        }

        static string Connect(string provider)
        {
            if (provider == "SQLite")
                return "Data Source=" + CopyBuiltInDb() + "; Version=3;";
            DBService.LoadCurrentDBService(MySqlConn, provider, false);
            foreach (string t in new[] { "DICOM_APPLICATIONS", "CONFIGURATION" })
                DBService.ExecuteQuery("DROP TABLE IF EXISTS " + t, false);
            DBService.ExecuteQuery("CREATE TABLE CONFIGURATION (`Key` varchar(100) PRIMARY KEY, `Value` varchar(400), Description varchar(400))", false);
            DBService.ExecuteQuery("INSERT INTO CONFIGURATION VALUES ('root_dir', '', '')", false);
            DBService.ExecuteQuery("CREATE TABLE DICOM_APPLICATIONS (id int AUTO_INCREMENT PRIMARY KEY, alias varchar(100), ae_title varchar(16), host varchar(100), port int, dcm_profile varchar(100))", false);
            // This gives MySQL the HL7_QUEUE table that the queue test inserts into.
            DBService.RepairQueueTable(MySqlConn, provider, "HL7_QUEUE");
            return MySqlConn;
        }

        // Load the tables, read after loading, insert inside a transaction and commit (S1, C5).
        [Theory]
        [InlineData("SQLite")]
        [InlineData("mysql")]
        public void ServiceLoadsReadsAndInsertsInTransaction(string provider)
        {
            // On MySQL this loads again, now with the tables Connect built.
            DBService.LoadCurrentDBService(Connect(provider), provider);
            TableEntry apps = DBService.FindTable("DICOM_APPLICATIONS");
            Assert.NotNull(apps);
            Assert.Equal("", DBService.GetCONFIGURATIONValue("root_dir", true));

            DBService.StartTransaction();
            string sql = "";
            // Values are SQL literals keyed by column name, and id is left empty for the database
            // to assign.
            var byName = new Dictionary<string, string> { { "id", "" }, { "alias", "'PACS'" }, { "ae_title", "'PACSAE'" }, { "host", "'127.0.0.1'" }, { "port", "104" }, { "dcm_profile", "''" } };
            // ConvertAll puts the values in ColumnsList order, so the table's column order does
            // not matter.
            object id = DBService.InsertRow("DICOM_APPLICATIONS", true, apps.ColumnsList,
                apps.ColumnsList.ConvertAll(c => byName[c.ColumnName]), ref sql);
            DBService.CommitTransaction();
            // The table starts empty, so the first assigned id is 1.
            Assert.Equal("1", id.ToString());

            DBService.InsertDICOMApplication("CT", "CTAE", "127.0.0.1", "11112", " ");
            DataTable rows = DBService.GetDICOMApplications();
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal("PACSAE", rows.Rows[0]["ae_title"]);
            // Rows come back in insertion order.
            Assert.Equal("CTAE", rows.Rows[1]["ae_title"]);

            // C5: an update also stores the transfer syntax group.
            DBService.UpdateDICOMApplication(Convert.ToInt32(rows.Rows[1]["id"]), "CT", "CTAE", "127.0.0.1", "11112", "JPEG");
            // The new value lands in the dcm_profile column.
            Assert.Equal("JPEG", DBService.GetDICOMApplications().Rows[1]["dcm_profile"]);
        }

        static QueueRow Row(MessageStatus status, int retries)
        {
            // Only status and retry count vary; the other fields are fixed filler.
            return new QueueRow { Status = status, Retry_count = retries, Event_type = "ORMO01", Start_table = "T", Start_field = "id", Start_value = 1, Data_type = "0", Last_error_message = "" };
        }

        // The outbound queue (S3): ready rows and error rows under the retry count are picked up.
        [Theory]
        [InlineData("SQLite")]
        [InlineData("mysql")]
        public void QueuePicksReadyAndRetriableErrorRows(string provider)
        {
            DBService.LoadCurrentDBService(Connect(provider), provider);
            DBService.InsertQueueRow("HL7_QUEUE", Row(MessageStatus.Ready, 0), "APP", "FAC");
            DBService.InsertQueueRow("HL7_QUEUE", Row(MessageStatus.Error, 1), "APP", "FAC");
            DBService.InsertQueueRow("HL7_QUEUE", Row(MessageStatus.Error, 3), "APP", "FAC");
            DBService.InsertQueueRow("HL7_QUEUE", Row(MessageStatus.Done, 0), "APP", "FAC");
            // Update times are compared against now, so the test waits past one second.
            Thread.Sleep(1100); // rows are picked once their update time is in the past

            DataTable queue = DBService.GetMessagesQueue("HL7_QUEUE", 3, 0);
            Assert.Equal(2, queue.Rows.Count);
            // The ready row comes before the error row.
            Assert.Equal((int)MessageStatus.Ready, Convert.ToInt32(queue.Rows[0]["que_status"]));
            Assert.Equal("APP", queue.Rows[0]["que_app_name"]);
            Assert.Equal((int)MessageStatus.Error, Convert.ToInt32(queue.Rows[1]["que_status"]));

            QueueRow sent = Row(MessageStatus.Done, 0);
            sent.Id = Convert.ToInt64(queue.Rows[0]["que_id"]);
            // Marking the ready row Done by its id removes it from the next pick.
            DBService.UpdateQueueRow("HL7_QUEUE", sent);
            queue = DBService.GetMessagesQueue("HL7_QUEUE", 3, 0);
            Assert.Equal(1, queue.Rows.Count);
            Assert.Equal((int)MessageStatus.Error, Convert.ToInt32(queue.Rows[0]["que_status"]));
            // An error row is retried only once RetryFrequency seconds have passed since its update.
            Assert.Equal(0, DBService.GetMessagesQueue("HL7_QUEUE", 3, 60).Rows.Count);
        }

        // B1: CopyFromBackup <folder> recreates the views and copies the files into CleanDefinitions.
        [Fact]
        public void CopyFromBackupCopiesFilesWithViews()
        {
            string db = CopyBuiltInDb();
            string dir = Path.GetDirectoryName(db);
            // The files hold placeholder text; only their presence in CleanDefinitions is checked.
            File.WriteAllText(Path.Combine(dir, "HL7Service.exe.config"), "<configuration/>");
            File.WriteAllText(Path.Combine(dir, "msgRules.251"), "rules");
            File.WriteAllText(Path.Combine(dir, "segDefs.251"), "segs");

            // The program's entry point runs in this process with the folder as its only argument.
            System.Reflection.Assembly.Load("CopyFromBackup").EntryPoint.Invoke(null, new object[] { new[] { dir } });

            string clean = Path.Combine(dir, "CleanDefinitions");
            foreach (string f in new[] { "HL7Service.exe.config", "msgRules.251", "segDefs.251", "DicomServer.db" })
                Assert.True(File.Exists(Path.Combine(clean, f)), f);
            // The copied database is loaded to check that the views were created in it.
            DBService.LoadCurrentDBService("Data Source=" + Path.Combine(clean, "DicomServer.db") + "; Version=3;", "SQLite");
            Assert.Contains("CMOVE_IMAGE_VIEW", DBService.AllTablesList);
            Assert.Contains("CFIND_ScheduledProcedureStepSequence_VIEW", DBService.AllTablesList);
        }

        // S1 on MySQL: a binary column is inserted from its Base64 value.
        [Fact]
        public void MySqlInsertsBinaryColumn()
        {
            // Called only so the service is loaded on MySQL; the returned string is not needed.
            Connect("mysql");
            DBService.ExecuteQuery("DROP TABLE IF EXISTS BIN_DATA", false);
            DBService.ExecuteQuery("CREATE TABLE BIN_DATA (id int AUTO_INCREMENT PRIMARY KEY, data varbinary(16))", false);
            // Loading again after CREATE TABLE lets FindTable see BIN_DATA.
            DBService.LoadCurrentDBService(MySqlConn, "mysql");
            string sql = "";
            TableEntry t = DBService.FindTable("BIN_DATA");
            // The data column gets Base64 text, and the other columns are left empty.
            DBService.InsertRow("BIN_DATA", true, t.ColumnsList, t.ColumnsList.ConvertAll(c => c.ColumnName == "data" ? "SDc=" : ""), ref sql);
            // The value must be stored as the two bytes asserted, not as text.
            Assert.Equal(new byte[] { 72, 55 }, DBService.GetAllDataFromTable("BIN_DATA").Rows[0]["data"]);
        }

        // A column whose type changed makes two versions of a table differ.
        [Fact]
        public void TableEntryComparesColumnTypes()
        {
            // A table shaped like the column schema rows that TableEntry is built from.
            DataTable cols = new DataTable();
            foreach (string c in new[] { "COLUMN_NAME", "DATA_TYPE", "IS_NULLABLE", "CHARACTER_MAXIMUM_LENGTH" })
                cols.Columns.Add(c);
            cols.Rows.Add("port", "int", "YES", null);
            // The same column name with a changed type and length.
            cols.Rows.Add("port", "varchar", "YES", "10");
            TableEntry t = new TableEntry("T", new[] { cols.Rows[0] }, null, null, null);
            // A copy made with the copy constructor must compare equal.
            Assert.True(t.IsEqual(new TableEntry(t)));
            Assert.False(t.IsEqual(new TableEntry("T", new[] { cols.Rows[1] }, null, null, null)));
        }
    }
}
