/*
 * Shared fixture of the MessagingTests partial class plus the MLLP-side tests. xUnit makes a new
 * instance per test, so each test gets its own temp folder and a configuration opened from the
 * test host's config file. It also gets a FileSaveMessageProcessing that saves processed messages
 * into that folder. A test that starts an InboundThread keeps it in _thread, so Dispose can stop
 * it and wait for its worker before deleting the folder. Requests and replies travel framed by
 * Prefix and Suffix over an MLPClientConnecion, and replies are checked through Msa.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using HL7Library;
using HL7Receiver;
using IHL7;
using Xunit;

namespace HL7MSG.Tests
{
    /// <summary>
    /// InboundThread as HL7Receiver creates it (with its FileSaveMessageProcessing), on 127.0.0.1,
    /// talked to with the client connection OutboundThread sends with; and the hot folders.
    /// </summary>
    public partial class MessagingTests : IDisposable
    {
        /// <summary>
        /// Segments are separated by carriage returns, and control id MSG00001 is what the tests
        /// expect echoed back in the acknowledgement.
        /// </summary>
        const string Adt = "MSH|^~\\&|HL7Sender|Sender|HL7Receiver|Receiver|20240101120000||ADT^A01|MSG00001|P|2.5.1\r" +
            "EVN|A01|20240101120000\rPID|1||12345^^^HOSP^MR||DOE^JOHN||19700101|M\rPV1|1|I\r";
        /// <summary>
        /// Bytes written before and after each message; the same pair is passed when reading the
        /// reply.
        /// </summary>
        static readonly byte[] Prefix = { 0x0B }, Suffix = { 0x1C, 0x0D };

        /// <summary>
        /// A GUID in the name keeps folders from different test instances apart.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "hl7msg_" + Guid.NewGuid().ToString("N"));
        readonly Configuration _config;
        readonly FileSaveMessageProcessing _proc = new FileSaveMessageProcessing();
        InboundThread _thread;

        public MessagingTests()
        {
            Directory.CreateDirectory(_dir);
            // The configuration is edited only in memory and never saved, so each test starts from
            // the config file as shipped.
            _config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap
                { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
            // As HL7Receiver's CreateInboundThread does: save each message as .hl7 into _dir.
            _proc.Configuration = new ProcessConfiguration(true, _dir + Path.DirectorySeparatorChar, true, false, false, "",
                false, false, false, null, false, false, "", ".251", "\r");
        }

        public void Dispose()
        {
            if (_thread != null)
            {
                _thread.Stop();
                // The stop flag is shared: let this worker end before the next test starts one.
                ((Thread)typeof(ThreadBase).GetField("_WorkerThread", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(_thread)).Join(10000);
            }
            // Deletion happens after the Join, which waits up to 10 seconds, so the worker is
            // normally no longer writing into the folder.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The appSettings indexer returns null for a missing key, so this throws
        /// NullReferenceException unless the key is already in the config file.
        /// </summary>
        void Set(string key, string value)
        {
            _config.AppSettings.Settings[key].Value = value;
        }

        /// <summary>
        /// Uses version .251 and carriage-return separators, the same values given to
        /// ProcessConfiguration.
        /// </summary>
        static IMessage Parse(string text)
        {
            IMessage msg = FlavorFactory.CreateFlavor("", ".251", "\r").CreateMessage();
            msg.Read(text);
            return msg;
        }

        /// <summary>
        /// Walks segments until ReadNextSegment returns an empty string and reads the given field
        /// of the first MSA. Field 1 is the acknowledgement code (AA, AE) and field 2 the echoed
        /// control id; it returns null when the reply has no MSA.
        /// </summary>
        static string Msa(IMessage ack, int field)
        {
            for (string seg = ack.ReadFirstSegm(); seg != ""; seg = ack.ReadNextSegment())
                if (seg == "MSA")
                    return ack.ReadFieldValue(field);
            return null;
        }

        /// <summary>Starts the listener on a free port and connects to it.</summary>
        IClientConnection StartAndConnect()
        {
            // The probe finds a free port and releases it, so InboundThread can bind it as
            // ListenerPort.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Set("ListenerPort", port.ToString());
            _thread = new InboundThread(_proc, _config);
            _thread.Start();
            // Connect attempts run for i from 0 to 50, 100 ms apart, and the exception is rethrown
            // on the last one. ReceiveTimeout makes a missing reply fail after 10 seconds instead
            // of hanging.
            for (int i = 0; ; i++)
            {
                try { return new MLPClientConnecion(new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 }); }
                catch (SocketException) { if (i == 50) throw; Thread.Sleep(100); }
            }
        }

        /// <summary>
        /// Sends raw text rather than a parsed IMessage, so malformed input reaches the listener
        /// unchanged. ackText receives the reply as received.
        /// </summary>
        IMessage Exchange(IClientConnection conn, string text, out string ackText)
        {
            conn.SendRequest(text, Prefix, Suffix, 16384);
            return conn.ReadResponse(new ConfigurationHandler(_config), Prefix, Suffix, out ackText);
        }

        static bool WaitFor(Func<bool> done)
        {
            // Up to 100 checks 100 ms apart, about 10 seconds, then one final check, so a
            // condition that becomes true during the last sleep still counts.
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
            return done();
        }

        [Fact]
        public void MllpMessageIsProcessedAndAnsweredAA()
        {
            using (IClientConnection conn = StartAndConnect())
            {
                // This overload sends a parsed message, unlike Exchange, which sends raw text.
                conn.SendRequest(Parse(Adt), Prefix, Suffix, 16384);
                string ackText;
                IMessage ack = conn.ReadResponse(new ConfigurationHandler(_config), Prefix, Suffix, out ackText);

                Assert.Equal("AA", Msa(ack, 1));
                Assert.Equal("MSG00001", Msa(ack, 2));
                // The saved file name starts with the message type and event, ADTA01, and exactly
                // one file exists.
                string[] saved = Directory.GetFiles(_dir, "ADTA01_*.hl7");
                Assert.Single(saved);
                Assert.Contains("PID|1||12345^^^HOSP^MR", File.ReadAllText(saved[0]));
            }
        }

        [Fact]
        public void ParseFailuresAnswerAE_XmlIsAnsweredInXml()
        {
            using (IClientConnection conn = StartAndConnect())
            {
                string ackText;
                // Not HL7 at all: AE, no header to echo.
                IMessage ack = Exchange(conn, "NOT A MESSAGE", out ackText);
                Assert.Equal("AE", Msa(ack, 1));
                Assert.Equal("Parsing Error", Msa(ack, 2));

                // A segment the rules don't allow: AE echoing the sender's control id.
                ack = Exchange(conn, Adt + "ZZZ|1\r", out ackText);
                Assert.Equal("AE", Msa(ack, 1));
                Assert.Equal("MSG00001", Msa(ack, 2));

                // XML V2 request: the answer is XML.
                string xml = new XMessage("", ".251", "hl7types.xml", "\r").HL7XMLV2(Parse(Adt)).OuterXml;
                ack = Exchange(conn, xml, out ackText);
                Assert.StartsWith("<ACK", ackText);
                Assert.Equal("AA", Msa(ack, 1));
                Assert.Equal("MSG00001", Msa(ack, 2));

                // XML V2 that does not parse: AE (in HL7: there is no message type to answer in
                // XML), and the connection serves the next message.
                ack = Exchange(conn, "<ADT_A01><MSH><MSH.1>", out ackText);
                Assert.Equal("AE", Msa(ack, 1));
                Assert.Equal("AA", Msa(Exchange(conn, Adt, out ackText), 1));
            }
        }

        [Fact]
        public void IncomingHotFolderFileIsProcessedAndDeleted()
        {
            string inDir = StartHotFolder();

            string tmp = Path.Combine(_dir, "msg.tmp");
            File.WriteAllText(tmp, Adt);
            File.Move(tmp, Path.Combine(inDir, "msg.hl7"));

            // First the processed message appears in _dir, then the input file is removed from the
            // hot folder.
            Assert.True(WaitFor(() => Directory.GetFiles(_dir, "ADTA01_*.hl7").Length == 1));
            Assert.True(WaitFor(() => Directory.GetFiles(inDir).Length == 0));
        }

        [Fact]
        public void OutgoingHotFolderSaveWritesFile_FailedSaveIsRetried()
        {
            string outDir = Path.Combine(_dir, "out");
            Directory.CreateDirectory(outDir);
            Set("OutgoingHotFolderPath", outDir);
            // The handler reads OutgoingHotFolderPath from this configuration.
            OutgoingHotFolderHandler handler = new OutgoingHotFolderHandler(new ConfigurationHandler(_config));

            // The false call writes plain HL7 and the true call writes XML. The .hl7 file then
            // holds the text exactly and the .xml file contains an ADT_A01 element.
            Assert.Equal(MessageStatus.Done, handler.SaveMessage(Parse(Adt), false, ""));
            Assert.Equal(MessageStatus.Done, handler.SaveMessage(Parse(Adt), true, ""));
            Assert.Equal(Adt, File.ReadAllText(Directory.GetFiles(outDir, "*.hl7")[0]));
            Assert.Contains("<ADT_A01>", File.ReadAllText(Directory.GetFiles(outDir, "*.xml")[0]));
            // Names keep their width: a millisecond below 10 is padded to three digits.
            Assert.Equal("007", typeof(OutgoingHotFolderHandler).GetMethod("AddZeroToDateValues", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(handler, new object[] { "7", 3 }));

            // The queue reads back Ready and Error rows: a failed save must come back as Error.
            Directory.Delete(outDir, true);
            // With the folder removed the write cannot succeed, and SaveMessage returns Error
            // instead of Done.
            Assert.Equal(MessageStatus.Error, handler.SaveMessage(Parse(Adt), false, ""));
        }

        [Fact]
        public void ClientConnectionSeesThatThePeerClosed()
        {
            // The client can connect before AcceptTcpClient because a pending connection waits in
            // the listen backlog.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (IClientConnection conn = new MLPClientConnecion(new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port)))
            {
                Assert.True(conn.IsConnected());
                // Accepting and at once closing the server side closes the connection from the
                // peer.
                listener.AcceptTcpClient().Close();
                listener.Stop();
                // IsConnected has to report the close within WaitFor's roughly 10 seconds.
                Assert.True(WaitFor(() => !conn.IsConnected()));
            }
        }
    }
}
