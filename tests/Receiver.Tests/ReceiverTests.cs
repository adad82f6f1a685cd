/*
 * Tests drive the receiver window end to end, each in a private copy of the programs' folder.
 * Folder copies the files there and writes the test's appSettings into the config. Receiver then
 * starts the window in a child mono process through the command runner and exchanges one stdin
 * line for one answer line. Send puts MLLP frames on the listener's free loopback port, and the
 * tests check the answers' fields, the saved files, the log and the config the window writes back.
 * Receiver's constructor returns only after the window has loaded, so a test can send right away.
 * One test instead runs the program's entry point in this process to reach the licence refusal.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Receiver.Tests
{
    public class ReceiverTests
    {
        /// <summary>
        /// The folder the test assembly runs from. It is the source of every copied file, and it is
        /// the child process's MONO_PATH, so the runner finds the receiver's assemblies.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Segments end with \r. The sending application and facility are HL7Sender at Sender, and
        /// the control id MSH-10 is MSG00001, which an acknowledgement echoes in MSA-2. Tests
        /// change the sender or the id with Replace on this text.
        /// </summary>
        const string Adt =
            "MSH|^~\\&|HL7Sender|Sender|HL7Receiver|Receiver|20240101120000||ADT^A01|MSG00001|P|2.5.1\r" +
            "EVN|A01|20240101120000\r" +
            "PID|1||12345^^^HOSP^MR||DOE^JOHN^A||19700101|M\r" +
            "PV1|1|I|WARD^101^1\r";

        /// <summary>
        /// Returns a fresh, uniquely named folder's full path with no trailing separator, so
        /// callers append "/" where a setting needs one.
        /// </summary>
        static string Temp()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "r-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>A programs' folder of its own: the receiver, its config with the given
        /// settings and the definition files.</summary>
        static string Folder(params string[] settings)
        {
            string folder = Temp();
            // The runner and the receiver go side by side, because the runner creates
            // HL7Receiver.MainForm and is started from this folder as the working directory.
            foreach (string f in new[] { "Receiver.Tests.exe", "HL7Receiver.exe", "HL7Receiver.exe.config", "hl7types.xml", "msgRules.251", "segDefs.251" })
                File.Copy(Path.Combine(Bin, f), Path.Combine(folder, f));
            // Settings come in key/value pairs: an even index holds the key and the next index
            // holds its value.
            XmlDocument cfg = new XmlDocument();
            cfg.Load(Path.Combine(folder, "HL7Receiver.exe.config"));
            // A null value leaves the key out, as in an older config.
            for (int i = 0; i < settings.Length; i += 2)
            {
                // The key must already be in the copied config. Otherwise the node is null and the
                // next line throws.
                XmlElement add = (XmlElement)cfg.SelectSingleNode("//appSettings/add[@key='" + settings[i] + "']");
                if (settings[i + 1] == null) add.ParentNode.RemoveChild(add);
                else add.SetAttribute("value", settings[i + 1]);
            }
            // Saved before any Receiver starts, so the window reads the edited values at load.
            cfg.Save(Path.Combine(folder, "HL7Receiver.exe.config"));
            return folder;
        }

        /// <summary>
        /// Reads a value back from the config on disk, such as the port the window saved at Start
        /// or the name it saved on close. A missing key throws.
        /// </summary>
        static string Setting(string folder, string key)
        {
            XmlDocument cfg = new XmlDocument();
            cfg.Load(Path.Combine(folder, "HL7Receiver.exe.config"));
            return ((XmlElement)cfg.SelectSingleNode("//appSettings/add[@key='" + key + "']")).GetAttribute("value");
        }

        /// <summary>
        /// Binding port 0 lets the system choose a free loopback port, which is then released. It
        /// is free only at that moment, and a test that opens no listener on it gets refused
        /// connections.
        /// </summary>
        static int FreePort()
        {
            TcpListener l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Sends one MLLP frame to the listener and returns the framed answer, or null
        /// when none comes within the wait.</summary>
        static string Send(int port, string text, int waitMs = 15000)
        {
            // A new connection for each message, closed when the answer has been read.
            using (TcpClient c = new TcpClient("127.0.0.1", port))
            {
                NetworkStream s = c.GetStream();
                byte[] body = Encoding.UTF8.GetBytes(text);
                // MLLP frame: a 0x0B start byte, the body, then 0x1C and 0x0D to end it.
                s.Write(new byte[] { 0x0B }, 0, 1);
                s.Write(body, 0, body.Length);
                s.Write(new byte[] { 0x1C, 0x0D }, 0, 2);
                // A read that times out raises IOException. It is caught below, so whatever
                // arrived before the wait ran out is still returned.
                s.ReadTimeout = waitMs;
                MemoryStream answer = new MemoryStream();
                try
                {
                    int b;
                    // Reads up to the 0x1C end byte or the close of the connection and drops 0x0B,
                    // so the answer is bare HL7 or XML text. The final 0x0D is never read.
                    while ((b = s.ReadByte()) != -1 && b != 0x1C)
                        if (b != 0x0B) answer.WriteByte((byte)b);
                }
                catch (IOException) { }
                // No bytes at all gives null, which AckSettingsAreFollowed takes to mean that no
                // acknowledgement was sent.
                return answer.Length == 0 ? null : Encoding.UTF8.GetString(answer.ToArray());
            }
        }

        /// <summary>
        /// Index 0 is the segment name. In MSH the field separator itself is not counted, so index
        /// 2 is MSH-3 (sending application), 3 is MSH-4 and 4 is MSH-5. In MSA, index 1 is the
        /// acknowledgement code and index 2 the echoed control id.
        /// </summary>
        static string Field(string msg, int seg, int field)
        {
            return msg.Split('\r')[seg].Split('|')[field];
        }

        /// <summary>The main window in its own process (ReceiverRunner), started from its folder
        /// as the README starts the program.</summary>
        sealed class Receiver : IDisposable
        {
            readonly Process p;
            /// <summary>
            /// Filled by the asynchronous stdout reader and emptied by Do, one line at a time.
            /// </summary>
            readonly BlockingCollection<string> lines = new BlockingCollection<string>();

            public Receiver(string folder, string message = "")
            {
                // The runner's path is quoted for Mono's command line, and the message becomes
                // args[0], which the runner passes to MainForm as the licence check's message.
                ProcessStartInfo si = new ProcessStartInfo("mono", "'.\\Receiver.Tests.exe' \"" + message + "\"")
                {
                    WorkingDirectory = folder, UseShellExecute = false,
                    RedirectStandardInput = true, RedirectStandardOutput = true
                };
                // MONO_IOMAP=all lets Mono resolve the Windows-style path with a backslash that is
                // given as the program to run.
                si.EnvironmentVariables["MONO_IOMAP"] = "all";
                si.EnvironmentVariables["MONO_PATH"] = Bin;
                p = Process.Start(si);
                // The handler is attached before reading begins. A null Data marks the end of the
                // stream and is not queued.
                p.OutputDataReceived += (o, e) => { if (e.Data != null) lines.Add(e.Data); };
                p.BeginOutputReadLine();
                // The first answer comes once the window has loaded and started the listener.
                Title = Do("get form");
            }

            /// <summary>
            /// The main window's text at the first answer. Tests look in it for "listener started".
            /// </summary>
            public readonly string Title;

            /// <summary>
            /// Each line may take up to 60 s. Lines that start with neither "ok" nor "err" are
            /// other output and are skipped. An "err" line fails the test with the command and the
            /// message; for example, "ok Start" returns "Start".
            /// </summary>
            public string Do(string command)
            {
                p.StandardInput.WriteLine(command);
                string line;
                do
                    Assert.True(lines.TryTake(out line, 60000), "no answer to " + command);
                while (!line.StartsWith("ok") && !line.StartsWith("err"));
                Assert.True(line.StartsWith("ok"), command + ": " + line);
                return line.Substring(2).Trim();
            }

            /// <summary>Stop from the menu, then a user's pause: the stopped listener's thread
            /// ends in its own time, and a Start before that loses the new listener too.</summary>
            public void Stop()
            {
                // One menu item both starts and stops the listener; its text reads "Start" while
                // it is stopped.
                Do("click startToolStripMenuItem");
                Thread.Sleep(1000);
            }

            public void Dispose()
            {
                // "close" closes the main window, which saves the settings, and the runner's loop
                // then ends. A process still running after 30 s is killed.
                if (!p.HasExited)
                {
                    p.StandardInput.WriteLine("close");
                    if (!p.WaitForExit(30000))
                        p.Kill();
                }
            }
        }

        /// <summary>
        /// Runs the real entry point in this process on an STA thread, as Windows Forms needs. A
        /// timer answers the dialogs the entry point opens.
        /// </summary>
        [Fact]
        public void StartIsRefusedByTheLicenceCheckAndEnds()
        {
            // R0: Program.Main as the program starts; the Register dialog is answered as a user
            // would, then the refusal message box.
            string result = null, box = null;
            bool mainWindow = false;
            Thread t = new Thread(() =>
            {
                // A Windows Forms timer ticks on the thread that creates it, and only while that
                // thread pumps messages, which the program's own dialog loops do.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 500 };
                timer.Tick += delegate
                {
                    // The forms are copied to an array first, because closing a form changes
                    // OpenForms during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // Records whether the main window ever appeared. After a refusal it must
                        // not.
                        mainWindow |= f is HL7Receiver.MainForm;
                        // result stays null until the first answer, so the Register dialog is
                        // filled in and activated only once.
                        if (f is HL7Receiver.Register && result == null)
                        {
                            f.Controls.Find("txtRegistrationCode", true)[0].Text = "ABCD-1234-EFGH";
                            ((Button)f.Controls.Find("btnActivate", true)[0]).PerformClick();
                            result = f.Controls.Find("lblResult", true)[0].Text;
                            f.Close();
                        }
                        else if (!(f is HL7Receiver.Register) && f.Visible)
                        {
                            box = f.Text;
                            f.Close();
                        }
                    }
                };
                timer.Start();
                // The thread ends when the program's Main returns, which the 60 s join below waits
                // for.
                typeof(HL7Receiver.MainForm).Assembly.EntryPoint.Invoke(null, null);
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Assert.True(t.Join(60000), "the program did not end");
            Assert.Contains("refused", result);
            Assert.Equal("HL7 Receiver error", box);
            Assert.False(mainWindow);
        }

        [Fact]
        public void MessagesAreAnsweredSavedAndHandedToTheExe()
        {
            // R1, R2, R3: BasicSecurity 1 lets only the config's remote application send.
            int port = FreePort();
            // The save folder is given with a trailing "/". The script appends each argument it
            // gets as its own line to ran.txt, so the test can read which files the receiver
            // passed and in what order.
            string work = Temp(), save = Path.Combine(work, "save") + "/", script = Path.Combine(work, "run.sh"), ran = Path.Combine(work, "ran.txt");
            Directory.CreateDirectory(save);
            File.WriteAllText(script, "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\" >> '" + ran + "'; done\n");
            // The script must be executable before the receiver can run it as its EXE.
            Process.Start("chmod", "+x " + script).WaitForExit();
            string f = Folder("ListenerPort", port.ToString(), "BasicSecurity", "1", "SaveFiles", "true", "PathToSaveFiles", save,
                "SaveXML", "true", "SaveXMLV2", "true", "RunEXE", "true", "PathToEXE", script, "XMLParam", "true", "XMLParamV2", "true");
            using (Receiver r = new Receiver(f))
            {
                Assert.Contains("listener started", r.Title);
                string ack = Send(port, Adt);
                Assert.Equal("AA", Field(ack, 1, 1));
                Assert.Equal("MSG00001", Field(ack, 1, 2));

                // Exactly one saved file is expected, named from the message type and trigger with
                // an ADTA01_ prefix.
                string hl7 = Directory.GetFiles(save, "ADTA01_*.hl7").Single();
                Assert.Equal(Adt, File.ReadAllText(hl7));
                Assert.True(File.Exists(hl7.Replace(".hl7", ".xml")));
                Assert.True(File.Exists(hl7.Replace(".hl7", "_V2.xml")));
                // Polls up to 50 × 200 ms = 10 s for the script's output, then waits 500 ms more
                // so that all three argument lines have been written.
                for (int i = 0; i < 50 && !File.Exists(ran); i++) Thread.Sleep(200);
                Thread.Sleep(500);
                Assert.Equal(new[] { hl7, hl7.Replace(".hl7", ".xml"), hl7.Replace(".hl7", "_V2.xml") }, File.ReadAllLines(ran));

                // Text that does not parse as HL7 gets AE.
                Assert.Equal("AE", Field(Send(port, "this is no HL7 message"), 1, 1));
                // Replacing the sender and facility with ones not in the config gets AR under
                // BasicSecurity 1.
                Assert.Equal("AR", Field(Send(port, Adt.Replace("HL7Sender|Sender", "OTHER|OFAC")), 1, 1));

                XmlDocument v2 = new XmlDocument();
                v2.Load(hl7.Replace(".hl7", "_V2.xml"));
                // The saved V2 XML is sent back as a message, and the answer comes as XML.
                string xmlAck = Send(port, v2.OuterXml);
                Assert.StartsWith("<", xmlAck);
                Assert.Contains("AA", xmlAck);
            }
        }

        [Fact]
        public void LogGoesToWindowAndFileAcrossStopStartAndSettingsAreKept()
        {
            // R4, R7: Stop, a new port, Start from the menu; the settings come back at the next start.
            int port = FreePort(), port2 = FreePort();
            // The log folder is given with its trailing "/". TheLogGoesToTheTypedFolder covers a
            // folder typed without one.
            string log = Temp() + "/";
            string f = Folder("ListenerPort", port.ToString(), "LogFile", log, "SaveLogToFile", "true");
            using (Receiver r = new Receiver(f))
            {
                Assert.Equal("AA", Field(Send(port, Adt), 1, 1));
                // The port is changed only while the listener is stopped. Start then saves it to
                // the config, as the assertion on ListenerPort shows.
                r.Stop();
                Assert.Equal("Start", r.Do("get startToolStripMenuItem"));
                r.Do("set txtListenerPort " + port2);
                r.Do("click startToolStripMenuItem");
                Assert.Contains("listener started", r.Do("get form"));
                Assert.Equal(port2.ToString(), Setting(f, "ListenerPort"));
                Assert.Equal("AA", Field(Send(port2, Adt.Replace("MSG00001", "MSG00002")), 1, 1));
                // Gives the window's log time to show the second message.
                Thread.Sleep(1500);
                Assert.Contains("MSG00002", r.Do("get txtLog"));
                // A single log file must hold entries from before and after the restart.
                string text = File.ReadAllText(Directory.GetFiles(log, "HL7Receiver_Log_*.txt").Single());
                Assert.Contains("MSG00001", text);
                Assert.Contains("listener stopped on port " + port, text);
                Assert.Contains("listener started on port " + port2, text);
                Assert.Contains("MSG00002", text);
                // The name is only typed here; closing the window on Dispose saves it as
                // ApplicationName.
                r.Do("set txtListenerApplicationName Renamed");
            }
            Assert.Equal("Renamed", Setting(f, "ApplicationName"));
            // The window's place and size (Top, Left, Width, Height) are kept beside the config.
            string[] gui = File.ReadAllLines(Path.Combine(f, "HL7Receiver.ttd"));
            // Index 2 is the Width, following the Top, Left, Width, Height order.
            gui[2] = "900";
            File.WriteAllLines(Path.Combine(f, "HL7Receiver.ttd"), gui);
            using (Receiver r = new Receiver(f))
            {
                Assert.Equal("900", r.Do("get Width"));
                Assert.Equal("Renamed", r.Do("get txtListenerApplicationName"));
                // The acknowledgement's MSH-3 carries the renamed application name.
                Assert.Equal("Renamed", Field(Send(port2, Adt), 0, 2));
            }
        }

        [Fact]
        public void AckSettingsAreFollowed()
        {
            // R5: the window's Send ACK setting decides, for the config's remote application
            // (the service's sender) as for any other sender.
            int port = FreePort();
            // From OTHER at OFAC to HL7Receiver at RFAC, so MSH-5 is HL7Receiver and MSH-6 is
            // RFAC.
            string msg = Adt.Replace("HL7Sender|Sender|HL7Receiver|Receiver", "OTHER|OFAC|HL7Receiver|RFAC");
            string alt = Path.Combine(Temp(), "alt.hl7");
            File.WriteAllText(alt, "MSH|^~\\&|ALT|AFAC|X|Y|20240101||ACK^A01|A1|P|2.5.1\rMSA|AA|MSG00001\r");
            using (Receiver r = new Receiver(Folder("ListenerPort", port.ToString())))
            {
                // Each setting is changed while the listener is stopped, and the next Start uses
                // it.
                r.Stop();
                r.Do("check chbSendACK false");
                r.Do("click startToolStripMenuItem");
                // With Send ACK off, neither sender gets an answer within 3 s, so both results are
                // null.
                Assert.Null(Send(port, Adt, 3000));
                Assert.Null(Send(port, msg, 3000));
                r.Stop();
                r.Do("check chbSendACK true");
                // Taking the sending names from the message swaps them: the acknowledgement's
                // MSH-4 is RFAC (the message's MSH-6) and its MSH-5 is OTHER (the message's
                // MSH-3).
                r.Do("check chbGetSendingFromIncomingMessage true");
                r.Do("click startToolStripMenuItem");
                string ack = Send(port, msg);
                Assert.Equal("RFAC", Field(ack, 0, 3));
                Assert.Equal("OTHER", Field(ack, 0, 4));
                r.Stop();
                r.Do("check chbSendNonACKResponse true");
                r.Do("call LoadAltRespMess " + alt);
                r.Do("click startToolStripMenuItem");
                // With the override on, the loaded file's text is sent back exactly as it is,
                // whoever the sender is.
                Assert.Equal(File.ReadAllText(alt), Send(port, msg));
            }
        }

        [Fact]
        public void EditorLoadsShowsValidityEditsAndSaves()
        {
            // R6: the override message in the ACK settings' editor.
            string file = Path.Combine(Temp(), "resp.hl7");
            File.WriteAllText(file, Adt);
            using (Receiver r = new Receiver(Folder("ListenerPort", FreePort().ToString())))
            {
                r.Do("click startToolStripMenuItem");
                // Selects tab index 1 of tcMain, the page that holds the ACK settings and their
                // editor.
                r.Do("set tcMain 1");
                r.Do("check chbSendNonACKResponse true");
                r.Do("call LoadAltRespMess " + file);
                Assert.Equal("Message is valid", r.Do("get messageEditor.lblStatus"));
                // Each \r becomes the escape pair \r\n, which the runner turns back into CR LF
                // inside the text box.
                string text = "set messageEditor.messageTextView.txtMessage " + Adt.Replace("\r", "\\r\\n");
                // An OBX segment appended to the ADT message makes the editor report it as not
                // valid.
                r.Do(text + "OBX|1|NM|X||1\\r\\n");
                Assert.NotEqual("Message is valid", r.Do("get messageEditor.lblStatus"));
                // Changing only the patient name keeps the message valid.
                r.Do(text.Replace("DOE^JOHN", "ROE^ANN"));
                Assert.Equal("Message is valid", r.Do("get messageEditor.lblStatus"));
                r.Do("click btnSave");
            }
            // The file that was loaded is the one saved. Removing \n from the saved text leaves
            // the \r-ended segments of the edited message.
            Assert.Equal(Adt.Replace("DOE^JOHN", "ROE^ANN"), File.ReadAllText(file).Replace("\n", ""));
        }

        [Fact]
        public void TrayAboutAndRegisterAreReachable()
        {
            // R8, with the message of a licence that is about to expire, which keeps Register in
            // the Help menu. A window manager (openbox) reports the minimised state back, as
            // Windows does.
            Process wm = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false });
            try
            {
                using (Receiver r = new Receiver(Folder("ListenerPort", FreePort().ToString()), "Your license will expire in 5 days"))
                {
                    // Waits up to 10 s for the log to show that the listener has started, before
                    // the window is minimised.
                    for (int i = 0; i < 50 && !r.Do("get txtLog").Contains("listener started"); i++)
                        Thread.Sleep(200);
                    r.Do("click minimizeToTrayToolStripMenuItem");
                    // The window manager's answer.
                    Thread.Sleep(1000);
                    // After minimising to the tray, the window is hidden from the taskbar, the
                    // tray icon is visible and the window is minimised.
                    Assert.Equal("False True Minimized", r.Do("get ShowInTaskbar") + " " + r.Do("get _notifyicon.Visible") + " " + r.Do("get WindowState"));
                    // The tray icon's double-click.
                    r.Do("call IconClick");
                    // Restoring undoes all three.
                    Assert.Equal("True False Normal", r.Do("get ShowInTaskbar") + " " + r.Do("get _notifyicon.Visible") + " " + r.Do("get WindowState"));
                    // The listener was started once, as on Windows.
                    Thread.Sleep(1500);
                    // Restoring the window must not start the listener a second time.
                    Assert.Single(Regex.Matches(r.Do("get txtLog"), "Inbound thread started"));
                    r.Do("click aboutHL7SenderToolStripMenuItem");
                    Assert.Contains("About", r.Do("forms"));
                    r.Do("close About");
                    r.Do("click registerToolStripMenuItem");
                    Assert.Contains("Register", r.Do("forms"));
                    r.Do("close Register");
                    // With a message that the licence is about to expire, Register stays available
                    // in the menu.
                    Assert.Equal("True", r.Do("get registerToolStripMenuItem.Available"));
                }
            }
            finally
            {
                // The window manager is stopped even when an assertion fails.
                wm.Kill();
            }
        }

        [Fact]
        public void AConfigWithoutTheHostNameLoadsAndKeepsTheOtherSettings()
        {
            // R7: an older config with neither host name key.
            int port = FreePort();
            // A null value removes the key from the copied config.
            string f = Folder("ListenerPort", port.ToString(), "RemoteApplicationHostName", null);
            using (Receiver r = new Receiver(f))
                Assert.Equal(port.ToString(), r.Do("get txtListenerPort"));
            // The window's close saved the settings again, and the port is still there.
            Assert.Equal(port.ToString(), Setting(f, "ListenerPort"));
        }

        [Fact]
        public void AStoredMessageVersionWithoutItsFilesStillListens()
        {
            // R1, R5: no msgRules file for the stored version, so none is selected; the listener
            // and the override editor still start.
            int port = FreePort();
            // ".999" names a version with no definition files in the folder.
            using (Receiver r = new Receiver(Folder("ListenerPort", port.ToString(), "MsgConfigVersion", ".999")))
            {
                Assert.Contains("listener started", r.Title);
                r.Stop();
                // Do asserts an "ok" answer, so turning the override on with no version selected
                // must not raise an error.
                r.Do("check chbSendNonACKResponse true");
            }
        }

        [Fact]
        public void TheEditedAndSavedOverrideIsSent()
        {
            // R5: the loaded override edited in the editor and saved, then Start.
            int port = FreePort();
            string alt = Path.Combine(Temp(), "alt.hl7");
            File.WriteAllText(alt, "MSH|^~\\&|ALT|AFAC|X|Y|20240101||ACK^A01|A1|P|2.5.1\rMSA|AA|MSG00001\r");
            using (Receiver r = new Receiver(Folder("ListenerPort", port.ToString())))
            {
                r.Stop();
                r.Do("set tcMain 1");
                r.Do("check chbSendNonACKResponse true");
                r.Do("call LoadAltRespMess " + alt);
                // Replaces the loaded text with a copy whose sending application and facility read
                // EDITED at EFAC.
                r.Do("set messageEditor.messageTextView.txtMessage " + File.ReadAllText(alt).Replace("ALT|AFAC", "EDITED|EFAC").Replace("\r", "\\r\\n"));
                // Save writes the edited text into the loaded file; the next Start then sends that
                // file's text.
                r.Do("click btnSave");
                r.Do("click startToolStripMenuItem");
                Assert.Equal(File.ReadAllText(alt), Send(port, Adt));
                Assert.Equal("EDITED", Field(File.ReadAllText(alt), 0, 2));
            }
        }

        [Fact]
        public void TheLogGoesToTheTypedFolder()
        {
            // R4: a folder typed without its trailing separator; another chosen while the log
            // file is paused.
            int port = FreePort();
            string typed = Temp(), paused = Temp();
            // The starting log folder has its trailing "/".
            using (Receiver r = new Receiver(Folder("ListenerPort", port.ToString(), "LogFile", Temp() + "/", "SaveLogToFile", "true")))
            {
                // Typed with no trailing separator, while the log file is on. The first message's
                // entry must land inside this folder.
                r.Do("set txtLogFilePath " + typed);
                Send(port, Adt);
                Thread.Sleep(1000);
                // While logging to a file is off, another folder is chosen; turning it back on
                // must use that folder.
                r.Do("check chbSaveLogToFile false");
                r.Do("set txtLogFilePath " + paused);
                r.Do("check chbSaveLogToFile true");
                Send(port, Adt.Replace("MSG00001", "MSG00002"));
                Thread.Sleep(1000);
            }
            // Each folder holds a single log file with its own message.
            Assert.Contains("MSG00001", File.ReadAllText(Directory.GetFiles(typed, "HL7Receiver_Log_*.txt").Single()));
            Assert.Contains("MSG00002", File.ReadAllText(Directory.GetFiles(paused, "HL7Receiver_Log_*.txt").Single()));
        }
    }
}
