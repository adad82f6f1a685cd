/*
 * Tests run the HL7 service's console mode in this process, the way the "-run" start runs it.
 * MakeFolder copies the service's files and database into a temporary folder, makes it the current
 * folder and rewrites that copy's config. StartConsole then calls RZHL7Service.run on a thread of
 * its own. The tests send MLLP frames to the inbound listener, read the database through
 * DBService, and play the remote application with their own TcpListeners. Dispose sets
 * ThreadBase's static isStopped so that run returns, joins that thread and deletes the folder.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using DAL;
using HL7MSG;
using IHL7;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// The service behind the licence check, started as "-run" starts it (RZHL7Service with
    /// StartAsService = false -> HL7Service.StartAsConsole), in a copy of the programs' folder with
    /// its own settings and database. Its threads share one static stop flag, so the tests of this
    /// class run one after another.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Set by MakeFolder and deleted in Dispose, so every test calls MakeFolder before anything
        /// else.
        /// </summary>
        string _folder;
        /// <summary>
        /// Stays null in a test that drives the service without StartConsole.
        /// </summary>
        Thread _console;
        /// <summary>
        /// {0} is filled with the patient id in PID-3. Each test builds its id from
        /// Environment.TickCount so that rows from other runs in the same database do not match.
        /// The sender HL7Receiver at Receiver matches the config's remote application, which
        /// BasicSecurity 1 checks.
        /// </summary>
        static readonly string Adt = "MSH|^~\\&|HL7Receiver|Receiver|HL7Sender|Sender|20261213120000||ADT^A01|MSG1|P|2.5.1\r" +
            "EVN|A01|20261213120000\rPID|1||{0}^^^HOSP||Doe^John||19800101|M\rPV1|1|I|WARD1^101^A\r";

        public void Dispose()
        {
            // What Enter does in StartAsConsole: its loop ends and OnStop stops the threads.
            typeof(ThreadBase).GetField("isStopped", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            if (_console != null)
                Assert.True(_console.Join(30000));
            // The folder to be deleted is the current folder, so the current folder is moved out
            // of it first.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Walks up from the test's base folder until one holds out/HL7Service.exe.config, and
        /// returns that out folder.
        /// </summary>
        static string ProgramsFolder()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "out", "HL7Service.exe.config")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(dir, "out");
        }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Checks up to 120 times, 250 ms apart (30 s in all), then once more, so the result
        /// reflects the last state.
        /// </summary>
        static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 120 && !done(); i++)
                Thread.Sleep(250);
            return done();
        }

        /// <summary>
        /// The service's files copied from the programs' folder into a folder of the test, which
        /// becomes the current folder (args[0] holds no '\', so the code finds its files there).
        /// Settings come as key/value pairs; the remote application listens on remotePort.
        /// </summary>
        void MakeFolder(int remotePort, string[] settings, string mysqlConnection = null)
        {
            string outDir = ProgramsFolder();
            _folder = Path.Combine(Path.GetTempPath(), "svc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            foreach (string n in new string[] { "HL7Service.exe", "HL7Service.exe.config", "DicomServer.db", "hl7types.xml", "segDefs.251", "msgRules.251", "built_in_mapping.HL7KIT" })
                File.Copy(Path.Combine(outDir, n), Path.Combine(_folder, n));
            // The service finds its files in the current folder, so this must happen before the
            // service starts.
            Directory.SetCurrentDirectory(_folder);
            // Opens the config of the copied exe, so only this test's copy is edited.
            Configuration config = ConfigurationManager.OpenExeConfiguration(Path.Combine(_folder, "HL7Service.exe"));
            // A null value removes the key, to stand for an older config.
            for (int i = 0; i < settings.Length; i += 2)
                if (settings[i + 1] == null)
                    config.AppSettings.Settings.Remove(settings[i]);
                else
                    config.AppSettings.Settings[settings[i]].Value = settings[i + 1];
            ((RemoteApplicationsConfigurationHandler)config.Sections["RemoteApplications"]).RemoteApplications[0].RemoteApplicationPort = remotePort.ToString();
            if (mysqlConnection != null)
            {
                config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString = mysqlConnection;
                config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName = "mysql";
            }
            // Saved before StartConsole, which reads this config.
            config.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>As Program.Main does with "-run" after a passed licence check.</summary>
        void StartConsole()
        {
            // The type is not public, so it is loaded by name and created through its non-public
            // constructor.
            Type t = typeof(HL7Service.HL7Service).Assembly.GetType("HL7Service.RZHL7Service");
            object worker = Activator.CreateInstance(t, true);
            // False chooses the console start rather than a service start.
            t.GetProperty("StartAsService").SetValue(worker, false);
            // run returns only once the stop flag is set, so it runs on its own thread, which
            // Dispose joins.
            _console = new Thread(() => t.GetMethod("run").Invoke(worker, new object[] { new string[] { "-run" } }));
            _console.Start();
        }

        /// <summary>
        /// Counts the port as listening when a connection succeeds. The connection is closed
        /// without sending anything.
        /// </summary>
        static bool Listening(int port)
        {
            try { using (TcpClient c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return true; } }
            catch (SocketException) { return false; }
        }

        /// <summary>
        /// Loads the whole table and filters it with DataTable.Select expression syntax, for
        /// example "patient_id = 'S1…'".
        /// </summary>
        static DataRow[] Rows(string table, string filter)
        {
            return DBService.GetAllDataFromTable(table).Select(filter);
        }

        [Fact]
        public void ConsoleStartUpgradesConfigAndInboundMllpMapsAndAcknowledges()
        {
            int port = FreePort();
            // A 1.3 config: the 1.4 keys are missing and the start adds them.
            MakeFolder(FreePort(), new string[] { "ListenerPort", port.ToString(), "BasicSecurity", "1", "MaxMessageLength", null, "MultipleDestinations", null });
            // ... and a remote application entry older than 2.3, which the start upgrades too.
            Configuration old = ConfigurationManager.OpenExeConfiguration(Path.Combine(_folder, "HL7Service.exe"));
            ((RemoteApplicationsConfigurationHandler)old.Sections["RemoteApplications"]).RemoteApplications[0].Version = "0.0";
            // Full writes every property of the section, including the changed Version.
            old.Save(ConfigurationSaveMode.Full);

            StartConsole();
            Assert.True(WaitFor(() => Listening(port)));
            Configuration config = ConfigurationManager.OpenExeConfiguration(Path.Combine(_folder, "HL7Service.exe"));
            Assert.Equal("16384", config.AppSettings.Settings["MaxMessageLength"].Value);
            Assert.Equal(port.ToString(), config.AppSettings.Settings["ListenerPort"].Value);
            Assert.Equal("2.3", ((RemoteApplicationsConfigurationHandler)config.Sections["RemoteApplications"]).RemoteApplications[0].Version);

            string id = "S1" + Environment.TickCount;
            // An accepted message's acknowledgement echoes the control id MSG1 in MSA-2.
            Assert.Contains("MSA|AA|MSG1", Send(port, string.Format(Adt, id)));
            // The message is mapped into exactly one patient row.
            Assert.Single(Rows("ADT_PATIENT", "patient_id = '" + id + "'"));
            Assert.Contains("MSA|AE|", Send(port, "this is not an HL7 message\r"));
            // BasicSecurity 1: only a remote application of the config may send.
            Assert.Contains("MSA|AR|MSG1", Send(port, string.Format(Adt, id + "X").Replace("HL7Receiver|Receiver", "Unknown|Nowhere")));
            // A refused message leaves no row.
            Assert.Empty(Rows("ADT_PATIENT", "patient_id = '" + id + "X'"));
        }

        [Fact]
        public void HotFoldersTakeMessageFileAndWriteBuiltMessage()
        {
            // in and out are relative names, found in the current folder. RetryFreq 0 adds no
            // delay between retries.
            MakeFolder(FreePort(), new string[] { "IsIncomingHotFolder", "true", "IncomingHotFolderPath", "in", "IsOutgoingHotFolder", "true", "OutgoingHotFolderPath", "out", "OutPollSeconds", "1", "RetryFreq", "0" });
            Directory.CreateDirectory(Path.Combine(_folder, "in"));
            Directory.CreateDirectory(Path.Combine(_folder, "out"));
            StartConsole();
            // No port shows when the hot folder threads are ready, so the test waits a fixed 3 s.
            Thread.Sleep(3000);

            string id = "S2" + Environment.TickCount;
            string file = Path.Combine(_folder, "in", "adt.hl7");
            File.WriteAllText(file, string.Format(Adt, id));
            // The incoming file is removed once it has been taken, and the outbound message built
            // from the new patient row appears in out.
            Assert.True(WaitFor(() => !File.Exists(file)));
            Assert.True(WaitFor(() => Directory.GetFiles(Path.Combine(_folder, "out"), "*.hl7").Length == 1));
            Assert.Single(Rows("ADT_PATIENT", "patient_id = '" + id + "'"));
            // PID-1 and PID-2 are empty in the built message, and PID-3 holds the id.
            Assert.Contains("PID|||" + id + "||Doe^John", File.ReadAllText(Directory.GetFiles(Path.Combine(_folder, "out"))[0]));

            // An XML V2 file alike, its own text stored as the row's message_text.
            file = Path.Combine(_folder, "in", "adt.xml");
            // The same ADT with another id, converted to V2 XML by the message library's
            // converter.
            string xml = Encoding.UTF8.GetString(new XMessage("", ".251", "hl7types.xml", "\r").ConvertMessageBufferToXML(Encoding.UTF8.GetBytes(string.Format(Adt, id + "X"))));
            File.WriteAllText(file, xml);
            Assert.True(WaitFor(() => !File.Exists(file)));
            // The row's message_text is the XML file's text itself, not a converted form.
            Assert.Equal(xml, Rows("ADT_PATIENT", "patient_id = '" + id + "X'")[0]["message_text"]);
        }

        /// <summary>
        /// A message received over MLLP makes a patient row, whose trigger queues the outbound
        /// ADT^A01 for the remote application; it is sent there and its ACK read.
        /// </summary>
        void OutboundQueueSendsOrRetries(string mysqlConnection, string queueTable)
        {
            int port = FreePort(), remotePort = FreePort();
            // MaxRetries 2 bounds the failed row's attempts; OutPollSeconds 1 polls the queue
            // every second.
            MakeFolder(remotePort, new string[] { "ListenerPort", port.ToString(), "QueueTableName", queueTable, "OutPollSeconds", "1", "RetryFreq", "0", "MaxRetries", "2" }, mysqlConnection);
            StartConsole();
            Assert.True(WaitFor(() => Listening(port)));

            // No listener: the row is marked error and retried up to MaxRetries.
            string id = "S3" + Environment.TickCount;
            // Nothing listens on remotePort yet, so sending the queued row fails.
            Assert.Contains("MSA|AA|", Send(port, string.Format(Adt, id)));
            string uid = Rows("ADT_PATIENT", "patient_id = '" + id + "'")[0]["patient_uid"].ToString();
            Assert.True(WaitFor(() => Rows(queueTable, "que_start_value = " + uid + " AND que_retry_count = 2").Length == 1));
            // Waits 3 s more, to show the count stays at 2 and is not retried again.
            Thread.Sleep(3000);
            DataRow failed = Rows(queueTable, "que_start_value = " + uid)[0];
            Assert.Equal((int)MessageStatus.Error, Convert.ToInt32(failed["que_status"]));
            Assert.Equal(2, Convert.ToInt32(failed["que_retry_count"]));

            // Only now does the remote application listen, so the second patient's row can be
            // delivered.
            TcpListener remote = new TcpListener(IPAddress.Loopback, remotePort);
            remote.Start();
            Assert.Contains("MSA|AA|", Send(port, string.Format(Adt, id + "B")));
            StringBuilder received = new StringBuilder();
            // Blocks until the service connects to send the queued row.
            using (TcpClient c = remote.AcceptTcpClient())
            {
                c.ReceiveTimeout = 20000;
                int ch;
                // Reads up to the 0x1C end byte. The 0x0B start byte is kept in received, which
                // the Contains checks allow.
                while ((ch = c.GetStream().ReadByte()) != -1 && ch != 0x1c)
                    received.Append((char)ch);
                // An MLLP-framed AA acknowledgement, held open for 500 ms so the service can read
                // it before the connection closes.
                byte[] ack = Encoding.ASCII.GetBytes("\x0bMSH|^~\\&|HL7Receiver|Receiver|HL7Sender|Sender|20261213120000||ACK^A01|A1|P|2.5.1\rMSA|AA|1\r\x1c\r");
                c.GetStream().Write(ack, 0, ack.Length);
                Thread.Sleep(500);
            }
            remote.Stop();
            Assert.Contains("ADT^A01", received.ToString());
            Assert.Contains("PID|||" + id + "B||Doe^John", received.ToString());
            string uidB = Rows("ADT_PATIENT", "patient_id = '" + id + "B'")[0]["patient_uid"].ToString();
            // The delivered and acknowledged row ends with status Sent.
            Assert.True(WaitFor(() => Rows(queueTable, "que_start_value = " + uidB + " AND que_status = " + (int)MessageStatus.Sent).Length == 1));
        }

        [Fact]
        public void OutboundQueueSendsToRemoteApplicationOrRetries()
        {
            OutboundQueueSendsOrRetries(null, "HL7_QUEUE");
        }

        [Fact]
        public void OutboundQueueAndInboundOnMariaDB()
        {
            // The mapping tables and the queue of this test in the shared test database.
            string cs = "Server=127.0.0.1;Database=hl7test;Uid=hl7test;Pwd=hl7test;";
            // Runs mysql.sql against the test database to set up the mapping tables and the queue
            // before the service starts on it.
            using (MySql.Data.MySqlClient.MySqlConnection c = new MySql.Data.MySqlClient.MySqlConnection(cs))
            {
                c.Open();
                new MySql.Data.MySqlClient.MySqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mysql.sql")), c).ExecuteNonQuery();
            }
            // The same scenario as on the default database, with its own queue table name.
            OutboundQueueSendsOrRetries(cs, "SVC_QUEUE");
        }

        [Fact]
        public void ServiceControlCommandsStartPauseContinueAndStop()
        {
            int port = FreePort();
            // No StartConsole here, so _console stays null and Dispose does not join a thread.
            MakeFolder(FreePort(), new string[] { "ListenerPort", port.ToString() });
            Type t = typeof(HL7Service.HL7Service).Assembly.GetType("HL7Service.RZHL7Service");
            object worker = Activator.CreateInstance(t, true);
            // StartAsService stays false: OnStop would ask a service control manager for more time.
            t.GetProperty("StartAsService").SetValue(worker, false);
            // The service class wraps the worker, as a service start would.
            HL7Service.HL7Service svc = new HL7Service.HL7Service((IServiceWorker)worker);
            // Calls the non-public service handler named, on this service object.
            Action<string, object[]> call = (name, args) => typeof(HL7Service.HL7Service).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(svc, args);
            // What a service control manager calls: custom command 129 starts, 128 stops.
            call("OnCustomCommand", new object[] { 129 });
            Assert.True(WaitFor(() => Listening(port)));
            // Pause then Continue must leave the inbound listener up.
            call("OnPause", null);
            call("OnContinue", null);
            Assert.True(Listening(port));
            call("OnCustomCommand", new object[] { 128 });
            // After command 128 the port no longer accepts connections.
            Assert.True(WaitFor(() => !Listening(port)));
        }

        /// <summary>One message over MLLP; returns the answer without its envelope.</summary>
        static string Send(int port, string msg)
        {
            using (TcpClient c = new TcpClient())
            {
                c.Connect(IPAddress.Loopback, port);
                c.ReceiveTimeout = 20000;
                NetworkStream s = c.GetStream();
                // ASCII framing: 0x0B, the message, 0x1C, CR. The test messages hold only ASCII
                // characters.
                byte[] b = Encoding.ASCII.GetBytes("\x0b" + msg + "\x1c\r");
                s.Write(b, 0, b.Length);
                StringBuilder sb = new StringBuilder();
                int ch;
                while ((ch = s.ReadByte()) != -1 && ch != 0x1c)
                    sb.Append((char)ch);
                // Reads up to 0x1C, and TrimStart strips the 0x0B start byte. A timeout after 20 s
                // throws, since nothing here catches it.
                return sb.ToString().TrimStart('\x0b');
            }
        }

        [Fact]
        public void DisabledPartnerMappingStoresNothingAndAcknowledges()
        {
            int port = FreePort();
            // UnmappedACK true: a message left unmapped is still acknowledged.
            MakeFolder(FreePort(), new string[] { "ListenerPort", port.ToString(), "UnmappedACK", "true" });
            // The partner's mapping file is a copy of the built-in one with the ADTA01 mapping
            // turned off.
            File.WriteAllText(Path.Combine(_folder, "partner.HL7KIT"), File.ReadAllText(Path.Combine(_folder, "built_in_mapping.HL7KIT")).Replace("<ADTA01 Enabled=\"true\" Response", "<ADTA01 Enabled=\"false\" Response"));
            Configuration config = ConfigurationManager.OpenExeConfiguration(Path.Combine(_folder, "HL7Service.exe"));
            RemoteApplicationElement app = ((RemoteApplicationsConfigurationHandler)config.Sections["RemoteApplications"]).RemoteApplications[0];
            // UseSpecificXML makes the remote application use its own mapping file in place of the
            // built-in one.
            app.UseSpecificXML = true;
            app.AppMappingFile = "partner.HL7KIT";
            config.Save(ConfigurationSaveMode.Modified);

            StartConsole();
            Assert.True(WaitFor(() => Listening(port)));
            string id = "S1D" + Environment.TickCount;
            Assert.Contains("MSA|AA|MSG1", Send(port, string.Format(Adt, id)));
            // The message is acknowledged with AA, yet no patient row is stored.
            Assert.Empty(Rows("ADT_PATIENT", "patient_id = '" + id + "'"));
        }

        /// <summary>One message from the next connection to l, or "" when none comes.</summary>
        static string Receive(TcpListener l)
        {
            // Waits up to 30 s for a connection to come in.
            if (!WaitFor(l.Pending))
                return "";
            using (TcpClient c = l.AcceptTcpClient())
            {
                c.ReceiveTimeout = 20000;
                StringBuilder sb = new StringBuilder();
                int ch;
                while ((ch = c.GetStream().ReadByte()) != -1 && ch != 0x1c)
                    sb.Append((char)ch);
                // The 0x0B start byte stays in the returned text.
                return sb.ToString();
            }
        }

        /// <summary>
        /// One application name at two facilities (the queue reads names back trimmed), each on
        /// its own port and sending no ACK: each queue row goes to its own facility, with or
        /// without a kept connection, and is sent.
        /// </summary>
        [Theory]
        [InlineData("false")]
        [InlineData("true")]
        public void OutboundQueueFollowsEachRemoteApplication(string connOpened)
        {
            int port = FreePort(), portB = FreePort();
            // a gets a fresh port of its own, read back below; b takes portB.
            TcpListener a = new TcpListener(IPAddress.Loopback, FreePort()), b = new TcpListener(IPAddress.Loopback, portB);
            a.Start();
            b.Start();
            // The first remote application is pointed at a's port.
            MakeFolder(((IPEndPoint)a.LocalEndpoint).Port, new string[] { "ListenerPort", port.ToString(), "ConnOpened", connOpened, "OutPollSeconds", "1", "RetryFreq", "0" });
            Configuration config = ConfigurationManager.OpenExeConfiguration(Path.Combine(_folder, "HL7Service.exe"));
            RemoteApplicationsList apps = ((RemoteApplicationsConfigurationHandler)config.Sections["RemoteApplications"]).RemoteApplications;
            // With acknowledgements off for both applications, a row counts as sent without an
            // answer.
            apps[0].ReceiveAcknowledge = false;
            // The same name with a trailing space is trimmed to the first application's name when
            // read back, so only the facility Other and the port tell the two apps apart.
            apps.Add(new RemoteApplicationElement { IsActive = true, Send = true, ReceiveAcknowledge = false, RemoteApplicationName = apps[0].RemoteApplicationName + " ",
                RemoteApplicationFacility = "Other", RemoteApplicationHostName = "127.0.0.1", RemoteApplicationPort = portB.ToString(), AppConfigurationVersion = ".251", Version = "2.3" });
            config.Save(ConfigurationSaveMode.Modified);
            StartConsole();
            Assert.True(WaitFor(() => Listening(port)));

            string id = "S3" + Environment.TickCount;
            // One message queues a row for each remote application, and each listener receives its
            // own.
            Assert.Contains("MSA|AA|", Send(port, string.Format(Adt, id)));
            Assert.Contains("PID|||" + id, Receive(a));
            Assert.Contains("PID|||" + id, Receive(b));
            string uid = Rows("ADT_PATIENT", "patient_id = '" + id + "'")[0]["patient_uid"].ToString();
            // Exactly two rows are Sent, each after a single try.
            Assert.True(WaitFor(() => Rows("HL7_QUEUE", "que_start_value = " + uid + " AND que_status = " + (int)MessageStatus.Sent + " AND que_retry_count = 1").Length == 2));
            a.Stop();
            b.Stop();
        }

        [Fact]
        public void OutboundRowWhoseStatusIsNotWrittenIsMarkedError()
        {
            int port = FreePort();
            MakeFolder(FreePort(), new string[] { "ListenerPort", port.ToString(), "IsOutgoingHotFolder", "true", "OutgoingHotFolderPath", "out", "OutPollSeconds", "1", "RetryFreq", "0" });
            Directory.CreateDirectory(Path.Combine(_folder, "out"));
            StartConsole();
            Assert.True(WaitFor(() => Listening(port)));
            // The database refuses to store the saved status.
            DBService.ExecuteQuery("CREATE TRIGGER NOT_DONE BEFORE UPDATE ON HL7_QUEUE WHEN NEW.que_status = " + (int)MessageStatus.Done +
                " BEGIN SELECT RAISE(ABORT, 'refused'); END", false);

            string id = "S4" + Environment.TickCount;
            Assert.Contains("MSA|AA|", Send(port, string.Format(Adt, id)));
            string uid = Rows("ADT_PATIENT", "patient_id = '" + id + "'")[0]["patient_uid"].ToString();
            // The row whose Done status could not be written is marked Error.
            Assert.True(WaitFor(() => Rows("HL7_QUEUE", "que_start_value = " + uid + " AND que_status = " + (int)MessageStatus.Error).Length == 1));
        }
    }
}
