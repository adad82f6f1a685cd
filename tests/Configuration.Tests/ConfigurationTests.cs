/*
 * Each fact starts "mono Configuration.Tests.exe <job>" in a new temp folder holding copies of
 * out/, its MSSQLScripts folder and the test binaries. It passes when the child exits with code 0
 * within two minutes; otherwise the child's standard output is the failure message. The static
 * methods C0 to C8 are the jobs run inside that child: they open MainForm with the Host helpers
 * imported by using static, change controls or call its handlers by name through Call, then read
 * back what was written. Setting and Connection read values from the config files, RemoteApps
 * reads the remote application list and Row finds a grid row.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonControls;
using DAL;
using HL7ServiceConfiguration;
using Xunit;
using static Configuration.Tests.Host;

namespace Configuration.Tests
{
    /// <summary>
    /// One test a job of HL7ServiceConfiguration (C0-C8). Each runs its job in a child process
    /// (Host) in a temp copy of the programs' folder: the configs and the built-in database there
    /// are copies, out/ itself is never written.
    /// </summary>
    public class ConfigurationTests
    {
        static void Run(string job)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string folder = Path.Combine(Path.GetTempPath(), "cfg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Four levels above the test binaries: for a base directory
            // R/tests/Configuration.Tests/bin/Debug/ this resolves to R/out.
            string outDir = Path.Combine(bin, "..", "..", "..", "..", "out");
            Directory.CreateDirectory(Path.Combine(folder, "MSSQLScripts"));
            // Directory.GetFiles returns names that begin with outDir as given, so cutting
            // outDir.Length + 1 characters leaves the name relative to out/, for instance
            // MSSQLScripts plus a script name; that is why MSSQLScripts is created first.
            foreach (string f in Directory.GetFiles(outDir).Concat(Directory.GetFiles(Path.Combine(outDir, "MSSQLScripts"))))
                File.Copy(f, Path.Combine(folder, f.Substring(outDir.Length + 1)));
            // A test binary is copied only where out/ has no file of that name, so the builds in
            // out/ are the ones that run.
            foreach (string f in Directory.GetFiles(bin, "*.dll").Concat(Directory.GetFiles(bin, "*.exe")))
                if (!File.Exists(Path.Combine(folder, Path.GetFileName(f))))
                    File.Copy(f, Path.Combine(folder, Path.GetFileName(f)));
            ProcessStartInfo psi = new ProcessStartInfo("mono", "Configuration.Tests.exe " + job)
            {
                WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            // MONO_IOMAP=all lets Mono resolve Windows-style paths, with backslashes and any
            // letter case, such as StartupPath + "\\DicomServer.exe".
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Sends the child's event log to files under its temp folder, where C7 reads it back.
            psi.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(folder, "eventlog");
            Process p = Process.Start(psi);
            // Both pipes are drained asynchronously, so a child writing much output does not block
            // on a full pipe; standard error is read and dropped.
            var output = p.StandardOutput.ReadToEndAsync();
            p.StandardError.ReadToEndAsync();
            // A child still running after 120000 ms, two minutes, is killed and does not pass the
            // check below.
            if (!p.WaitForExit(120000))
                p.Kill();
            Assert.True(p.HasExited && p.ExitCode == 0, output.Result);
            // Reached only after the assertion passes, so a failing job leaves its folder behind.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// nameof(C0) passes "C0", the job name the child runs.
        /// </summary>
        [Fact] public void C0_FirstRunSelectsBuiltInDatabase() { Run(nameof(C0)); }
        [Fact] public void C1_MainSettingsValidatedSavedAndReadBack() { Run(nameof(C1)); }
        [Fact] public void C2_RemoteApplicationsAddUpdateDelete() { Run(nameof(C2)); }
        [Fact] public void C3_DatabaseConnectionQueueTableAndOtherConfigs() { Run(nameof(C3)); }
        [Fact] public void C4_MappingSettings() { Run(nameof(C4)); }
        [Fact] public void C5_DicomConfigurationApplicationsAndEcho() { Run(nameof(C5)); }
        [Fact] public void C6_ServicesNotInstalled() { Run(nameof(C6)); }
        [Fact] public void C7_EventLogViewer() { Run(nameof(C7)); }
        [Fact] public void C8_TrayAboutRegister() { Run(nameof(C8)); }

        static string Setting(string key)
        {
            // A key that is not in HL7Service.exe.config gives null rather than an exception.
            var s = Config("HL7Service.exe.config").AppSettings.Settings[key];
            return s == null ? null : s.Value;
        }

        static string Connection(string file)
        {
            // Joins provider and string with "|", as "SQLite|Data Source=" plus the folder's
            // DicomServer.db path and "; Version=3;"; null when there is no HL7ConnectionString
            // entry.
            var c = Config(file).ConnectionStrings.ConnectionStrings["HL7ConnectionString"];
            return c == null ? null : c.ProviderName + "|" + c.ConnectionString;
        }

        // -f: the DICOM server's install batch file (the shipped stand-in) is run, the built-in
        // SQLite database is selected and saved for every program, DicomServer.ini is written.
        static void C0()
        {
            // Install: the program starts itself again from its folder with -f, whose first step
            // runs that batch file; the child is ended here, at its licence check.
            string bat = Folder("installService.bat"), server = Application.StartupPath + "\\DicomServer.exe";
            // The entry point of MainForm's assembly is called with the one argument "Install";
            // the batch file is then polled up to 100 times 200 ms apart, 20 seconds in all, until
            // it contains the server path.
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "Install" } });
            for (int i = 0; i < 100 && !File.ReadAllText(bat).Contains(server); i++)
                System.Threading.Thread.Sleep(200);
            // pkill -f matches the whole command line, so any process started from this folder's
            // HL7ServiceConfiguration.exe is ended.
            Process.Start("pkill", "-f \"" + Folder("HL7ServiceConfiguration.exe") + "\"").WaitForExit();
            Assert.Contains(server, File.ReadAllText(bat));

            MainForm f = Open(true);
            Assert.True(Get<RadioButton>(f, "rbSQLite").Checked);
            string cs = "SQLite|Data Source=" + Folder("DicomServer.db") + "; Version=3;";
            Assert.Equal(cs, Connection("HL7Service.exe.config"));
            Assert.Equal(cs, Connection("DICOMMapper.exe.config"));
            Assert.Equal(new[] { "[DB]", "" }, File.ReadAllLines(Folder("DicomServer.ini")));
        }

        static void C1()
        {
            string port = Setting("ListenerPort"), cs = Connection("HL7Service.exe.config");
            MainForm f = Open(false);
            TextBox txtPort = Get<TextBox>(f, "txtListenerPort"), txtPrefix = Get<TextBox>(f, "txtMLPEnvelopePrefix");
            Assert.Equal(port, txtPort.Text);
            txtPort.Text = "9191";
            // Editing a field gives both the field and the Save menu item their changed colours.
            Assert.Equal(HL7UIDefinitions.ChangedBackground, txtPort.BackColor);
            Assert.Equal(HL7UIDefinitions.ChangedMenuColor, Get<ToolStripMenuItem>(f, "toolSaveStripMenuItem").ForeColor);
            // With the prefix 0xZZ, saving shows the message and writes nothing: the config keeps
            // the old port.
            txtPrefix.Text = "0xZZ";
            Call(f, "SaveConfigClick");
            Assert.Equal("Prefix value is not correct!!!", Boxes.Last());
            Assert.Equal(port, Setting("ListenerPort"));
            // With 0xB the save goes through: the field turns white, the port is written, the
            // connection string is untouched, and a newly opened form shows 9191.
            txtPrefix.Text = "0xB";
            Call(f, "SaveConfigClick");
            Assert.Equal(System.Drawing.Color.White, txtPort.BackColor);
            Assert.Equal("9191", Setting("ListenerPort"));
            Assert.Equal(cs, Connection("HL7Service.exe.config"));
            Assert.Equal("9191", Get<TextBox>(Open(false), "txtListenerPort").Text);
        }

        static void C2()
        {
            MainForm f = Open(false);
            Get<CheckBox>(f, "chbMultipleDestinations").Checked = true;
            DataGridView grid = Get<DataGridView>(f, "dgwRemoteApplicationsList");
            int count = grid.Rows.Count, def = RemoteApps().FindIndex(a => a.IsDefault);
            // A new application typed into the editor.
            void TypeNew(string name)
            {
                Call(f, "ClearRemoteApplicationData");
                Get<TextBox>(f, "txtOneRemoteApplicationName").Text = name;
                Get<TextBox>(f, "txtOneRemoteApplicationFacility").Text = "RAD";
                Get<TextBox>(f, "txtOneRemoteApplicationHost").Text = "127.0.0.1";
                Get<TextBox>(f, "txtOneRemoteApplicationPort").Text = "2575";
            }
            TypeNew("PACS");
            Get<CheckBox>(f, "chbOneRemoteApplicationSendAck").Checked = false;
            Call(f, "btnSaveRemoteApplication_Click", null, EventArgs.Empty);
            Assert.Equal(count + 1, grid.Rows.Count);
            Assert.Equal("2575", RemoteApps().Single(a => a.RemoteApplicationName == "PACS").RemoteApplicationPort);
            // Its own flags are kept at the next start, which upgrades older entries.
            Open(false);
            Assert.False(RemoteApps().Single(a => a.RemoteApplicationName == "PACS").SendAcknowledge);
            // The new application is the row appended at index count; Single below proves that
            // saving port 2576 updated it rather than adding a second PACS.
            grid.Rows[count].Selected = true;
            Get<TextBox>(f, "txtOneRemoteApplicationPort").Text = "2576";
            Call(f, "btnSaveRemoteApplication_Click", null, EventArgs.Empty);
            Assert.Equal("2576", RemoteApps().Single(a => a.RemoteApplicationName == "PACS").RemoteApplicationPort);
            Assert.NotNull(Setting("ListenerPort"));
            Call(f, "DeleteRemoteApplication", def);
            Assert.Equal("Default remote application can not be removed", Boxes.Last());
            // A content click in column 0 of the PACS row deletes it, so the list returns to its
            // size from before the test added PACS.
            Call(f, "dgwRemoteApplicationsList_CellContentClick", null, new DataGridViewCellEventArgs(0, count));
            Assert.Equal(count, RemoteApps().Count);
            Assert.NotNull(Setting("ListenerPort"));

            // Single destination: the grid lists the default application alone, and the editor
            // loads and updates that one.
            TypeNew("PACS1");
            // PACS1 becomes the default, so turning multiple destinations off loads it into the
            // editor and the next save updates it.
            Get<CheckBox>(f, "chbIsApplicationDefault").Checked = true;
            Call(f, "btnSaveRemoteApplication_Click", null, EventArgs.Empty);
            Get<CheckBox>(f, "chbMultipleDestinations").Checked = false;
            Assert.Equal("PACS1", Get<TextBox>(f, "txtOneRemoteApplicationName").Text);
            Get<TextBox>(f, "txtOneRemoteApplicationPort").Text = "2577";
            Call(f, "btnSaveRemoteApplication_Click", null, EventArgs.Empty);
            Assert.Equal("2577", RemoteApps().Single(a => a.RemoteApplicationName == "PACS1").RemoteApplicationPort);
        }

        static System.Collections.Generic.List<HL7MSG.RemoteApplicationElement> RemoteApps()
        {
            HL7MSG.RemoteApplicationsConfigurationHandler section;
            int def;
            return HL7MSG.ConfigurationHandler.Load_Remote_Applications_List(Config("HL7Service.exe.config"), out section, out def);
        }

        // SQLite (built-in) and MySQL checked; a missing queue table is created through the label's
        // dialog; a new connection string is saved into the other programs' configs and DicomServer.ini.
        static void C3()
        {
            MainForm f = Open(false);
            Assert.True((bool)Call(f, "CheckConnection", false, true));
            // Dropping the queue table drives the check down its missing-table path; the label
            // click creates the table again, and IsQueueTableValid checks the result.
            DBService.ExecuteQuery("DROP TABLE HL7_QUEUE", false);
            Call(f, "CheckQueueTable", false);
            Label lblQueue = Get<Label>(f, "lblQueue");
            Assert.Equal("HL7_QUEUE table doesn't exist! Click here to create", lblQueue.Text);
            Call(f, "lblQueue_Click", null, EventArgs.Empty);
            Assert.Equal("", lblQueue.Text);
            Assert.True(DBService.IsQueueTableValid(DBService.IfQueueTableExists(Get<TextBox>(f, "txtConnectionString").Text, "SQLite", "HL7_QUEUE")));

            RadioButton rbMySQL = Get<RadioButton>(f, "rbMySQL");
            rbMySQL.Checked = true;
            // Setting Checked raises CheckedChanged but not Click, so the Click handler that fills
            // in the MySQL template is called by hand; the same holds for rbSQLite below.
            Call(f, "rbMySQL_Click", null, EventArgs.Empty);
            Assert.Equal("Server=localhost;Database=;Uid=root;Pwd=;", Get<TextBox>(f, "txtConnectionString").Text);
            string cs = "Server=127.0.0.1;Database=hl7test;Uid=hl7test;Pwd=hl7test;";
            Get<TextBox>(f, "txtConnectionString").Text = cs;
            Get<TextBox>(f, "txtQueueTableName").Text = "HL7_QUEUE_C3";
            Call(f, "btnCheckConnection_Click", null, EventArgs.Empty);
            Assert.Equal("Connection string is valid!", Boxes.Last());
            // Its own config cannot be written: shown as an error, the other configs left alone.
            string own = Folder("HL7Service.exe.config");
            File.Move(own, own + ".bak");
            Directory.CreateDirectory(own);
            Call(f, "SaveConfigClick");
            Directory.Delete(own);
            File.Move(own + ".bak", own);
            Assert.Contains("HL7Service.exe.config", Boxes.Last());
            Assert.StartsWith("SQLite|", Connection("DICOMMapper.exe.config"));
            Call(f, "SaveConfigClick");
            Assert.Equal("mysql|" + cs, Connection("HL7Service.exe.config"));
            Assert.Equal("mysql|" + cs, Connection("DICOMMapper.exe.config"));
            Assert.Contains("ConnectionString=\"Provider=MSDASQL;Database=hl7test;Server=127.0.0.1;UID=hl7test;PWD=hl7test\"", File.ReadAllText(Folder("DicomServer.ini")));
            Assert.NotNull(Setting("ListenerPort"));

            // Back to SQLite: its template is the folder's built-in database.
            Get<RadioButton>(f, "rbSQLite").Checked = true;
            Call(f, "rbSQLite_Click", null, EventArgs.Empty);
            // The DICOM server installed before the choice is saved: its INI follows the choice.
            Call(f, "btnInstallDICOMServer_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "[DB]", "" }, File.ReadAllLines(Folder("DicomServer.ini")));
            Call(f, "SaveConfigClick");
            Assert.Equal("SQLite|Data Source=" + Folder("DicomServer.db") + "; Version=3;", Connection("HL7Service.exe.config"));
            Assert.Equal(new[] { "[DB]", "" }, File.ReadAllLines(Folder("DicomServer.ini")));

            // MSSQL without the built-in catalog: the shipped install scripts get the server's
            // name and are run (no SQL Server here, nor cmd, which runs them).
            Get<RadioButton>(f, "rbMSSQL").Checked = true;
            // Connect Timeout=1 limits each failed connection attempt to one second.
            Get<TextBox>(f, "txtConnectionString").Text = "Data Source=127.0.0.1,1;User ID=sa;Password=x;Connect Timeout=1";
            Call(f, "btnBuiltIn_Click", null, EventArgs.Empty);
            string install = Folder(Path.Combine("MSSQLScripts", "installDB_run.bat"));
            Assert.Contains("sqlcmd -S 127.0.0.1,1 -E -i \"" + Application.StartupPath + "\\MSSQLScripts\\RZ_DICOM_HL7_CreateDB_Script.sql\"", File.ReadAllText(install));
            // Then for another server.
            Get<TextBox>(f, "txtConnectionString").Text = "Data Source=127.0.0.1,2;User ID=sa;Password=x;Connect Timeout=1";
            Call(f, "btnBuiltIn_Click", null, EventArgs.Empty);
            Assert.Contains("sqlcmd -S 127.0.0.1,2 -E", File.ReadAllText(install));
        }

        static void C4()
        {
            MainForm f = Open(false);
            ComboBox versions = Get<ComboBox>(f, "cbMessageConfiguratuionVersions");
            // The version list must hold exactly the extensions of the msgRules.* files in the
            // program folder, in any order; msgRules.251 gives ".251".
            Assert.Equal(Directory.GetFiles(Application.StartupPath, "msgRules.*").Select(Path.GetExtension).OrderBy(v => v), versions.Items.Cast<string>().OrderBy(v => v));
            Assert.Equal(Setting("MsgConfigVersion"), versions.SelectedItem);
            Get<TextBox>(f, "txtMappingFile").Text = "other_mapping.HL7KIT";
            Get<CheckBox>(f, "chbXMLV2").Checked = true;
            // One save writes the mapping name and XMLV2 "true" into HL7Service.exe.config, and
            // the same name into DICOMMapper.exe.config, whose connection string stays.
            Call(f, "SaveConfigClick");
            Assert.Equal("other_mapping.HL7KIT", Setting("MappingXMLName"));
            Assert.Equal("true", Setting("XMLV2"));
            Assert.Equal("other_mapping.HL7KIT", Config("DICOMMapper.exe.config").AppSettings.Settings["MappingXMLName"].Value);
            Assert.NotNull(Connection("DICOMMapper.exe.config"));

            // One chosen in a subfolder keeps its path.
            PickFile = Folder(Path.Combine("maps", "map.HL7KIT"));
            // The chosen file is created under maps/ before the browse click; the text box must
            // then hold its full path.
            Directory.CreateDirectory(Folder("maps"));
            File.Copy(Folder("built_in_mapping.HL7KIT"), PickFile);
            Call(f, "btnBrowseMappingFile_Click", null, EventArgs.Empty);
            Assert.Equal(PickFile, Get<TextBox>(f, "txtMappingFile").Text);
        }

        // CONFIGURATION keys and DICOM applications in the built-in database; C-ECHO to storescp.
        static void C5()
        {
            MainForm f = Open(false);
            TabControl tabs = Get<TabControl>(f, "tcMain");
            tabs.SelectedTab = Get<TabPage>(f, "tpDICOMState");
            DataGridView conf = Get<DataGridView>(f, "dgvConfigurations"), apps = Get<DataGridView>(f, "dgvDApps");
            Get<TextBox>(f, "txtConfKey").Text = "C5_KEY";
            Get<TextBox>(f, "txtConfValue").Text = "1";
            // Saving a new key adds a row; clicking column 1 of that row loads it into the editor,
            // so the next save changes the value to 2.
            Call(f, "btnSaveConf_Click", null, EventArgs.Empty);
            int row = Row(conf, "clmConfKey", "C5_KEY");
            Call(f, "dgvConfigurations_CellClick", null, new DataGridViewCellEventArgs(1, row));
            Get<TextBox>(f, "txtConfValue").Text = "2";
            Call(f, "btnSaveConf_Click", null, EventArgs.Empty);
            Assert.Equal("2", DBService.GetCONFIGURATIONValue("C5_KEY"));
            // A content click in column 0 deletes the key; with true as its second argument,
            // GetCONFIGURATIONValue then returns the ***NotExists*** marker.
            Call(f, "dgvConfigurations_CellContentClick", null, new DataGridViewCellEventArgs(0, Row(conf, "clmConfKey", "C5_KEY")));
            Assert.Equal("***NotExists***", DBService.GetCONFIGURATIONValue("C5_KEY", true));

            // Random.Next(1000) gives 0 to 999, so the port lies between 11000 and 11999, which
            // lowers the chance of clashing with another run.
            int port = 11000 + new Random().Next(1000);
            // storescp is the echo target on that port; finally kills it even when an assertion
            // fails.
            Process scp = Process.Start(new ProcessStartInfo("storescp", port.ToString()) { UseShellExecute = false });
            try
            {
                Get<TextBox>(f, "txtAppAlias").Text = "C5";
                Get<TextBox>(f, "txtAppAETitle").Text = "STORESCP";
                Get<TextBox>(f, "txtAppHost").Text = "127.0.0.1";
                // Saved first with port 1, then selected and saved with the real port, so the
                // update path is exercised and the grid must show the new port.
                Get<TextBox>(f, "txtAppPort").Text = "1";
                Call(f, "btnSaveApp_Click", null, EventArgs.Empty);
                Call(f, "dgvDApps_CellClick", null, new DataGridViewCellEventArgs(2, Row(apps, "clmAlias", "C5")));
                Get<TextBox>(f, "txtAppPort").Text = port.ToString();
                Call(f, "btnSaveApp_Click", null, EventArgs.Empty);
                Assert.Equal(port.ToString(), apps.Rows[Row(apps, "clmAlias", "C5")].Cells["clmDAPort"].Value.ToString());
                Call(f, "dgvDApps_CellClick", null, new DataGridViewCellEventArgs(2, Row(apps, "clmAlias", "C5")));
                System.Threading.Thread.Sleep(500);
                Call(f, "btnEcho_Click", null, EventArgs.Empty);
                Assert.Equal("C-ECHO succeeded.", Boxes.Last());
            }
            finally
            {
                scp.Kill();
            }
            // A content click in column 0 deletes the application, after which Row finds nothing
            // and gives -1.
            Call(f, "dgvDApps_CellContentClick", null, new DataGridViewCellEventArgs(0, Row(apps, "clmAlias", "C5")));
            Assert.Equal(-1, Row(apps, "clmAlias", "C5"));
        }

        static int Row(DataGridView grid, string column, string value)
        {
            // Cells are compared through Convert.ToString, so numbers match their text and an
            // empty cell matches ""; the first match's index is returned, or -1.
            foreach (DataGridViewRow r in grid.Rows)
                if (Convert.ToString(r.Cells[column].Value) == value)
                    return r.Index;
            return -1;
        }

        // No service manager here: both services read as not installed, their menu items disabled.
        static void C6()
        {
            MainForm f = Open(false);
            // The timer handler is called once by hand, so the service menu items are updated
            // without waiting for the timer.
            Call(f, "tmrMain_Tick", null, EventArgs.Empty);
            ToolStripMenuItem hl7 = Get<ToolStripMenuItem>(f, "startHL7ToolStripMenuItem"), dicom = Get<ToolStripMenuItem>(f, "startDICOMToolStripMenuItem");
            Assert.Equal("HL7 Service is not installed", hl7.Text);
            Assert.False(hl7.Enabled);
            Assert.Equal("DICOM Server is not installed", dicom.Text);
            Assert.False(dicom.Enabled);
            Assert.False(Get<ToolStripMenuItem>(f, "toolStripMenuItemStart").Enabled);
        }

        static void C7()
        {
            // The entry goes to the event log, which MONO_EVENTLOG_TYPE in Run keeps in the temp
            // folder; the viewer must show it in its fourth column, index 3.
            HL7MSG.Logger.Information("C7 entry from the service's logger", 1);
            LogEventForm log = new LogEventForm();
            log.Show();
            DataGridView grid = log.Controls.OfType<DataGridView>().Single();
            Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => Convert.ToString(r.Cells[3].Value) == "C7 entry from the service's logger");
        }

        // Started in the tray (-m), opened from the tray's Open, minimised and opened again; a
        // window manager (openbox) reports the minimised state back, as Windows does. About and
        // Register open from the Help menu.
        static void C8()
        {
            // Its output its own, so that a job that hangs and is killed does not keep the test's.
            Process wm = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            try
            {
                MainForm f = new MainForm(false, "") { Minim = true };
                f.Show();
                for (int i = 0; i < 2; i++)
                {
                    // The window manager's answer.
                    for (int w = 0; w < 5 || w < 50 && f.WindowState != FormWindowState.Minimized; w++)
                        Pump();
                    // In the tray the window is minimised, off the taskbar and shown by its tray
                    // icon; after Open it is normal, on the taskbar, and the icon is hidden.
                    Assert.Equal("Minimized False True", f.WindowState + " " + f.ShowInTaskbar + " " + Get<NotifyIcon>(f, "_notifyicon").Visible);
                    Call(f, "TrayMenuClicked", new ToolStripItemClickedEventArgs(Get<ToolStripMenuItem>(f, "toolStripMenuItemOpen")));
                    Pump();
                    Assert.Equal("Normal True False", f.WindowState + " " + f.ShowInTaskbar + " " + Get<NotifyIcon>(f, "_notifyicon").Visible);
                    // The window's minimise box.
                    f.WindowState = FormWindowState.Minimized;
                }
                Get<ToolStripMenuItem>(f, "aboutHL7SenderToolStripMenuItem").PerformClick();
                Assert.StartsWith("About", Boxes.Last());
                Get<ToolStripMenuItem>(f, "registerToolStripMenuItem").PerformClick();
                Assert.StartsWith("Register", Boxes.Last());
            }
            finally
            {
                wm.Kill();
            }
        }
    }
}
