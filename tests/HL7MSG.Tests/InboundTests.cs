/*
 * Inbound-side cases for the MessagingTests fixture: hot-folder delivery through InboundThread,
 * XML V2 round trips through XMessage, and list and upgrade behavior of the RemoteApplications
 * section. StartHotFolder switches the shared _config to hot-folder mode and blocks until the
 * thread logs that it started. The hot-folder tests write each file elsewhere in _dir and move it
 * into the folder, so the watcher sees it only once complete. They then poll Saved for the files
 * _proc writes into _dir.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace HL7MSG.Tests
{
    /// <summary>
    /// The inbound side's own cases: hot-folder files, XML V2 bodies and the remote applications
    /// of the configuration.
    /// </summary>
    public partial class MessagingTests
    {
        /// <summary>
        /// GetFiles searches only the top level of _dir, so files still in the _dir/in hot folder
        /// are never counted.
        /// </summary>
        string[] Saved()
        {
            return Directory.GetFiles(_dir, "ADTA01_*.hl7");
        }

        /// <summary>Starts the inbound thread on a hot folder under _dir and returns the folder.</summary>
        string StartHotFolder()
        {
            string inDir = Path.Combine(_dir, "in");
            Directory.CreateDirectory(inDir);
            // Set assigns through the indexer, so both keys must already exist in the test
            // configuration file.
            Set("IsIncomingHotFolder", "true");
            Set("IncomingHotFolderPath", inDir);
            // The flag is set from the thread that raises the log event. Waiting on it keeps files
            // from being dropped before the watcher runs, and the handler is removed afterwards so
            // it does not outlive this test.
            bool listening = false;
            Logger.LogEventHandler onLog = e => listening |= e.Message.StartsWith("Inbound thread started");
            Logger.LogEvent += onLog;
            _thread = new InboundThread(_proc, _config);
            _thread.Start();
            Assert.True(WaitFor(() => listening));
            Logger.LogEvent -= onLog;
            return inDir;
        }

        /// <summary>
        /// Every field except the name is fixed, so entries differ only by the name the list tests
        /// look up.
        /// </summary>
        static RemoteApplicationElement App(string name)
        {
            return new RemoteApplicationElement { RemoteApplicationName = name, RemoteApplicationFacility = "F",
                RemoteApplicationHostName = "h", RemoteApplicationPort = "1", AppConfigurationVersion = ".251", Version = "2.3" };
        }

        [Fact]
        public void RemoteApplicationsListSetKeepsLengthAndRemoveRemoves()
        {
            RemoteApplicationsList list = new RemoteApplicationsList();
            list.Add(App("A"));
            list.Add(App("B"));
            // Assigning to index 1 replaces B in place instead of appending, so the list still
            // holds two entries.
            list[1] = App("C");
            Assert.Equal(new[] { "A", "C" }, list.Cast<RemoteApplicationElement>().Select(a => a.RemoteApplicationName));
            // The name indexer returns the element itself, and removing it reports true.
            Assert.True(list.Remove(list["C"]));
            Assert.Equal(1, list.Count);
        }

        [Fact]
        public void UpgradeMakesOnlyTheEntryMatchingMainSettingsDefault()
        {
            // apps is the live section object inside _config, so changes made by the upgrade show
            // up through it.
            RemoteApplicationsList apps = ((RemoteApplicationsConfigurationHandler)_config.Sections["RemoteApplications"]).RemoteApplications;
            // With the first entry's flag cleared, any true value after the upgrade comes from the
            // upgrade itself.
            apps[0].IsDefault = false;
            apps.Add(App("B"));
            // The main settings describe the same name, host, facility and port as App("B"), so
            // only the second entry matches them.
            _config.AppSettings.Settings.Add("RemoteApplicationName", "B");
            _config.AppSettings.Settings.Add("RemoteApplicationHostName", "h");
            _config.AppSettings.Settings.Add("RemoteApplicationFacility", "F");
            _config.AppSettings.Settings.Add("RemoteApplicationPort", "1");
            Configuration config = _config;
            ConfigurationHandler.UpgradeConfigFileToVersion2_3(ref config, false);
            Assert.Equal(new[] { false, true }, apps.Cast<RemoteApplicationElement>().Select(a => a.IsDefault));
        }

        [Fact]
        public void XmlV2ValuesKeepSeparatorsAndEntityText()
        {
            // After conversion to XML V2, the family name gets all four characters HL7 uses as
            // separators. PV1-2 gets an escaped entity whose decoded text is &lt;.
            string xml = new XMessage("", ".251", "hl7types.xml", "\r").HL7XMLV2(Parse(Adt)).OuterXml
                .Replace("<FN.1>DOE</FN.1>", "<FN.1>A|B&amp;C^D</FN.1>").Replace("<PV1.2>I</PV1.2>", "<PV1.2>&amp;lt;</PV1.2>");
            string hl7 = new XMessage("", ".251", "hl7types.xml", "\r").XMLV2HL7(xml, false).ToString();
            // On the way back each separator is escaped: | becomes \F\, & becomes \T\ and ^
            // becomes \S\. The entity text stays literally &lt; instead of becoming <.
            Assert.Contains("|A\\F\\B\\T\\C\\S\\D^JOHN|", hl7);
            Assert.Contains("PV1|1|&lt;", hl7);
        }

        [Fact]
        public void HotFolderMessageThatDoesNotParseIsNotProcessed()
        {
            string inDir = StartHotFolder();
            // One file with two messages: the first is followed by a ZZZ segment, and the second
            // carries control id MSG00002.
            File.WriteAllText(Path.Combine(_dir, "msg.tmp"), Adt + "ZZZ|1\r" + Adt.Replace("MSG00001", "MSG00002"));
            File.Move(Path.Combine(_dir, "msg.tmp"), Path.Combine(inDir, "msg.hl7"));

            // Waiting for MSG00002 shows the whole file was read; Single then shows the first
            // message was not saved.
            Assert.True(WaitFor(() => Saved().Any(f => File.ReadAllText(f).Contains("MSG00002"))));
            Assert.Single(Saved());
        }

        [Fact]
        public void HotFolderShortFileIsSavedAsItIs()
        {
            string saveDir = Path.Combine(_dir, "saved");
            Directory.CreateDirectory(saveDir);
            // These keys are added rather than Set because they are absent from the test
            // configuration; Add on an existing key would throw.
            _config.AppSettings.Settings.Add("SaveMessages", "true");
            _config.AppSettings.Settings.Add("PathToSaveFiles", saveDir);
            string inDir = StartHotFolder();
            // The body is only the three letters MSH, and the saved copy must hold exactly that.
            File.WriteAllText(Path.Combine(_dir, "msg.tmp"), "MSH");
            File.Move(Path.Combine(_dir, "msg.tmp"), Path.Combine(inDir, "msg.hl7"));

            Assert.True(WaitFor(() => Directory.GetFiles(saveDir).Length > 0));
            Assert.Equal("MSH", File.ReadAllText(Directory.GetFiles(saveDir)[0]));
        }

        [Fact]
        public void HotFolderFileStillBeingWrittenIsProcessedWhenClosed()
        {
            string inDir = StartHotFolder();
            // FileShare.None keeps the file locked while the watcher sees it; the lock is released
            // only when the using block closes the stream.
            using (FileStream fs = new FileStream(Path.Combine(inDir, "msg.hl7"), FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                // The watcher sees the file while the writer still has it open.
                Thread.Sleep(1500);
                byte[] text = Encoding.ASCII.GetBytes(Adt);
                fs.Write(text, 0, text.Length);
            }
            // Exactly one saved file: the message is processed once, after the writer has closed
            // the file.
            Assert.True(WaitFor(() => Saved().Length == 1));
        }
    }
}
