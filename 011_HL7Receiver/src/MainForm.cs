using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonControls;
using HL7MSG;

namespace HL7Receiver
{
    public partial class MainForm : Form
    {
        private System.Configuration.Configuration config = null;
        private HL7MSG.InboundThread _inThread = null;
        private FileSaveMessageProcessing fsProcess;
        private string _logFileName;

        /// <summary>
        /// Tray icon shown while the form is minimized to tray
        /// </summary>
        private NotifyIcon _notifyicon;

        /// <summary>
        /// Current state of GUI
        /// </summary>
        FormWindowState _currentState;

        /// <summary>
        /// Initial listener port for started inbound thread
        /// </summary>
        private string _initPort = "";

        /// <summary>
        /// File name for Alernate (override) response message
        /// </summary>
        private string _altRespMessFileName;

        /// <summary>
        /// Path to application EXE folder
        /// </summary>
        private string PathToVers;

        /// <summary>
        /// Alterante responce in Bytes
        /// </summary>
        private byte[] _altRespMessBuffer = null;

        private string _EvalMessage = "";

        /// <summary>
        /// Log text currently shown in the log window
        /// </summary>
        private string _CurrentLogText = "";

        #region Constructors
        /// <summary>
        /// Main constructor 
        /// </summary>
        public MainForm(string EvalMessage)
        {
            InitializeComponent();
            // Initialize NotifyIcon
            _notifyicon = new NotifyIcon();
            _notifyicon.Text = "HL7 Receiver - double click to restore";
            _notifyicon.Icon = Properties.Resources.reciver;
            // Attach an event to the notifyicon
            _notifyicon.DoubleClick +=
                new EventHandler(IconClick);
            _EvalMessage = EvalMessage;
        }
        #endregion
        #region GUI events

        /// <summary>
        /// Called when the NotifyIcon is clicked
        /// </summary>
        private void IconClick(object sender, EventArgs e)
        {
            // Check the current state and toggle to the opposite
            if (WindowState == FormWindowState.Minimized)
            {
                // Hide the Icon
                _notifyicon.Visible = false;
                // restore form state
                WindowState = _currentState;
                ShowInTaskbar = true;
                // scroll log window
                txtLog.Select(txtLog.Text.Length - 2, 1);
                txtLog.ScrollToCaret();
            }
        }

        /// <summary>
        /// Save log event to the TextLog
        /// </summary>
        private void logToTextLog(HL7MSG.Logger.LogEventArgs e)
        {
            // Logger events can be raised from the listener thread. The call is marshalled onto
            // the UI thread so that fsProcess and the form are only touched there.
            if (this.InvokeRequired)
            {
                Invoke(new Action<HL7MSG.Logger.LogEventArgs>(logToTextLog), new object[] { e });
            }
            else
            {
                // This only appends to the processor's log buffer. The text box is refreshed from
                // that buffer by timerMain_Tick.
                fsProcess.AppendToLog(e.Type.ToString() + " : " + e.Message);
            }
        }

        /// <summary>
        /// Initialize GUI with configuration values
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Once, as on Windows: Mono raises Load again whenever ShowInTaskbar recreates the window
            Load -= MainForm_Load;
            //load message editor
            messageEditor.SetViewMode(MessageViewType.XML);
            // logs
            try
            {
                // Subscribing here means this form receives log events raised from the HL7MSG
                // library.
                HL7MSG.Logger.LogEvent += (new HL7MSG.Logger.LogEventHandler(logToTextLog));
            }
            catch (Exception) { }
            DateTime dt = DateTime.Now;
            // Builds a per-session log file name from the start time: four-digit year, then
            // two-digit month, day, hour, minute and second. The millisecond part uses "D2", so it
            // is two or three digits long: 7 gives "07" and 123 gives "123". The name is built
            // once, so every start or restart of file logging in this session writes to the same
            // file.
            _logFileName = "HL7Receiver_Log_" + dt.Year.ToString("D4") + dt.Month.ToString("D2") + dt.Day.ToString("D2") +
                dt.Hour.ToString("D2") + dt.Minute.ToString("D2") + dt.Second.ToString("D2") + dt.Millisecond.ToString("D2") + ".txt";
            // load configuration
            PathToVers = System.Environment.GetCommandLineArgs()[0];
            // Cuts the path after the last backslash and keeps that backslash. Later code appends
            // file names straight onto PathToVers (for example "HL7Receiver.ttd" and
            // "Examples\\ADRA19.hl7"), so the trailing separator must stay.
            PathToVers = PathToVers.Remove(PathToVers.LastIndexOf("\\") + 1);
            LoadGUI();
            try
            {
                string path = Path.Combine(PathToVers, "HL7Receiver.exe");
                // Opens the configuration of HL7Receiver.exe in the executable folder, whatever
                // name was used to launch the process. Both the GUI and InboundThread use this
                // config object.
                config = ConfigurationManager.OpenExeConfiguration(path);
                // Load available HL7 message configuration version
                LoadMsgVersions();
                // Load network adapter IP addresses
                LoadNetworkAdapters();
                // load configuration values
                LoadAllConfigValues();
                // set controls related to Save messages status
                SetBySaveMess();
                // Attached only after LoadAllConfigValues has set the check boxes. Setting a saved
                // checked state during loading therefore does not initialise the message editor
                // early.
                chbSendNonACKResponse.CheckedChanged += new EventHandler(chbSendNonACKResponse_CheckedChanged);
            }
            catch (Exception ex)
            {
                // Any failure while loading versions, adapters or values is reported, and startup
                // continues. CreateInboundThread still runs afterwards.
                MessageBox.Show(ex.Message, "HL7 Receiver error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            // Check the application is registered
            if (Program._license.Check())
            {
                // If Yes, remove RegisterForm from Menu
                registerToolStripMenuItem.Visible = false;
            }
            // Update Menu according to 'New Version' Sattus
            if (_EvalMessage == "")
            {
                // If registered version, remove Registration menu form system menu
                registerToolStripMenuItem.Visible = false;
            }
            else
            {
                // If Unregistered version - update menu and restore the configuration state
                registerToolStripMenuItem.Visible = true;
            }

            // "NotRelevant" is a marker value and is never shown. Any other text, including an
            // empty string, is written to the expiration label.
            if (_EvalMessage != "NotRelevant")
            {
                lblExpirationDays.Text = _EvalMessage;
            }

            // Finally - create inboubd thread according to loaded values
            CreateInboundThread(false);
        }

        /// <summary>
        /// Create inbound thread using configuration data
        /// </summary>
        private void CreateInboundThread(bool AfterStop)
        {
            // set message processor; a restart closes the previous one's log file first, so the
            // new processor can open the same file
            if (fsProcess != null)
                fsProcess.StopLogToFile();
            fsProcess = new FileSaveMessageProcessing();
            // The Run EXE value passed on is the derived one, not the raw check box state (see
            // GetIsRunExe).
            bool RunExe = GetIsRunExe();
            // With no message configuration version selected (no "msgRules.*" file for the stored
            // one) the stored version is passed, as the listener reads it from config.
            fsProcess.Configuration = new ProcessConfiguration(chbSaveMess.Checked, txtPathToSaveFiles.Text, chbSaveHL7.Checked, chbSaveXML.Checked,
                RunExe, txtPathToExe.Text, chbHL7Param.Checked, chbXMLParam.Checked, chbSendNonACKResponse.Checked, _altRespMessBuffer, chbSaveXMLV2.Checked, chbXMLParamV2.Checked, 
                PathToVers, SelectedMsgVersion(), ConfigurationHandler.GetSegmentSeparator(txtSegmentSeparator.Text.Trim()));
            // File logging starts before the listener, so the "listener started" line is also
            // written to the file.
            if (chbSaveLogToFile.Checked)
            {
                //turn Log on                
                fsProcess.StartLogToFile(LogFilePath());
            }
            // Reset Listener port and Segment Separator because we can already overrided it in the file
            if (AfterStop)
            {
                // After a Stop, the listener port and segment separator typed in the GUI are
                // written back into config. InboundThread reads them from that object.
                ResetOneSettingValue("ListenerPort", txtListenerPort.Text);
                ResetOneSettingValue("SegmentSeparator", txtSegmentSeparator.Text);
            }
            // Start inbound thread
            StartInboundThread();
            // The port used at start is remembered, so the stop message names it even if the text
            // box has changed since.
            _initPort = txtListenerPort.Text;
            // Start monitor inbound thread
            timerMain.Start();
        }

        /// <summary>
        /// Start inbound thread
        /// </summary>
        private void StartInboundThread()
        {
            // Create inbound thread (listener) with loaded values
            _inThread = new HL7MSG.InboundThread(fsProcess, config);
            //start new thread
            _inThread.Start();
            // wait until started 
            System.Threading.Thread.CurrentThread.Join(1000);
            // IsStarted is checked after waiting one second. The config panel and ACK controls are
            // locked only when the listener actually started.
            if (_inThread.IsStarted)
            {
                this.Text = "HL7 Receiver - listener started ";
                fsProcess.AppendToLog(System.DateTime.Now.ToLongTimeString() + " - listener started on port " + txtListenerPort.Text);
                // While listening, the ACK options and the config panel are read-only. They are
                // unlocked again on Stop.
                SetACKTabAllControls(false);
                pnlConfigValues.Enabled = false;
            }
            else
            {
                this.Text = "HL7 Receiver - listener was not stated started ";
                fsProcess.AppendToLog(System.DateTime.Now.ToLongTimeString() + " - listener was not started on port " + txtListenerPort.Text + " (see system LogViewer for details)");
            }
        }

        /// <summary>
        /// Load GUI state (Size, Location)
        /// </summary>
        private void LoadGUI()
        {
            try
            {
                // The file holds one integer per line in the order Top, Left, Width, Height, which
                // is the order SaveGUI writes them. Lines after the fourth are read and ignored.
                StreamReader reader = File.OpenText(PathToVers + "HL7Receiver.ttd");
                try
                {
                    string input;
                    int n = 0;
                    do
                    {
                        input = reader.ReadLine();
                        if (input != null)
                        {
                            switch (n)
                            {
                                case 0:
                                    this.Top = Convert.ToInt32(input);
                                    break;
                                case 1:
                                    this.Left = Convert.ToInt32(input);
                                    break;
                                case 2:
                                    this.Width = Convert.ToInt32(input);
                                    break;
                                case 3:
                                    this.Height = Convert.ToInt32(input);
                                    break;
                            }
                            n++;
                        }
                    } while (input != null);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "HL7 Receiver error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception) { }//file not found- nothing to load            
        }
        /// <summary>
        /// Save configuration (seeting and GUI state)
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // unsubscribe from log event and save settings
            try
            {
                HL7MSG.Logger.LogEvent -= (new HL7MSG.Logger.LogEventHandler(logToTextLog));
            }
            catch (Exception) { }
            // Settings are persisted to disk before the listener is stopped.
            SaveAllConfigValues(true);
            SaveGUI();
            try
            {
                // Kept inside try because _inThread is null when the user has already pressed
                // Stop.
                _inThread.Stop();
            }
            catch (Exception ex)
            {
                string Err = ex.Message;
            }
        }


        /// <summary>
        /// Show About form as a dialog
        /// </summary>
        private void aboutHL7SenderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About aboutForm = new About();
            aboutForm.ShowDialog();
        }


        /// <summary>
        /// Select folder to save messages
        /// </summary>
        private void btnSelectPath_Click(object sender, EventArgs e)
        {
            folderBrowserDialog.Description = "Select folder to save received HL7 messages";
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                txtPathToSaveFiles.Text = folderBrowserDialog.SelectedPath + "\\";
                OnChanged(null, null);
            }
        }

        /// <summary>
        /// Start/Stop inbound thread
        /// </summary>
        private void startToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //start/stop inbound thread 
            try
            {
                // The menu text is the only record of whether the listener is running: "Start"
                // means it is stopped.
                if (startToolStripMenuItem.Text == "Start")
                {
                    // Current GUI values are saved first, so the new InboundThread reads
                    // up-to-date configuration.
                    SaveAllConfigValues(true);
                    CreateInboundThread(true);
                    startToolStripMenuItem.Text = "Stop";
                    startToolStripMenuItem.Image = Properties.Resources.StopService;
                }
                else
                {
                    _inThread.Stop();
                    // Dropping the reference makes the next Start create a fresh thread and
                    // processor.
                    _inThread = null;
                    this.Text = "HL7 Receiver - listener stopped";
                    fsProcess.AppendToLog(System.DateTime.Now.ToLongTimeString() + " - listener stopped on port " + _initPort);
                    startToolStripMenuItem.Text = "Start";
                    startToolStripMenuItem.Image = Properties.Resources.StartService;
                    pnlConfigValues.Enabled = true;
                    SetACKTabAllControls(true);
                }
            }
            catch (Exception ex)
            {
                txtLog.Text += System.Environment.NewLine + ex.Message;
            }

        }

        /// <summary>
        /// schedaled refresh of log
        /// </summary>
        private void timerMain_Tick(object sender, EventArgs e)
        {
            // The text box is replaced only when the buffer has changed. Rewriting it on every
            // tick would reset the scroll position once per second.
            string currentLog = fsProcess.GetLog();
            if (_CurrentLogText != currentLog)
            {
                _CurrentLogText = currentLog;
                txtLog.Text = currentLog;
                // Select uses Length - 2, so texts shorter than two characters are skipped.
                if (txtLog.Text.Length > 1)
                {
                    txtLog.Select(txtLog.Text.Length - 2, 1);
                    txtLog.ScrollToCaret();
                }
            }
        }
        /// <summary>
        /// Select EXE/Batch file to run after saving message
        /// </summary>
        private void btnPathToExe_Click(object sender, EventArgs e)
        {
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                txtPathToExe.Text = ofd.FileName;
                OnChanged(null, null);
            }
        }

        /// <summary>
        /// Select folder to save log
        /// </summary>
        private void btnSelectLogFile_Click(object sender, EventArgs e)
        {
            folderBrowserDialog.Description = "Select folder to save application log";
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                txtLogFilePath.Text = folderBrowserDialog.SelectedPath + "\\";
                SetLogFile(null, null);
            }
        }

        /// <summary>
        /// Change log destination
        /// </summary>
        private void SetLogFile(object sender, EventArgs e)
        {
            // Nothing happens until the typed path names an existing folder. Each keystroke fires
            // this, so partial paths are ignored.
            if (Directory.Exists(txtLogFilePath.Text))
            {
                // Stops the current file, also a paused one, so that logging resumes in the new
                // folder. The file name stays the same.
                fsProcess.StopLogToFile();
                if (chbSaveLogToFile.Checked)
                {
                    fsProcess.StartLogToFile(LogFilePath());
                }
                // Only the in-memory config is updated here. The file is written by
                // SaveAllConfigValues.
                ResetOneSettingValue("LogFile", txtLogFilePath.Text);
            }
        }

        /// <summary>
        /// The log file in the chosen folder; a typed folder may lack its trailing backslash.
        /// </summary>
        private string LogFilePath()
        {
            return txtLogFilePath.Text + (txtLogFilePath.Text == "" || txtLogFilePath.Text.EndsWith("\\") ? "" : "\\") + _logFileName;
        }

        /// <summary>
        /// The selected message configuration version, or the stored one when none is selected
        /// (no "msgRules.*" file for it), as the listener reads it from config.
        /// </summary>
        private string SelectedMsgVersion()
        {
            return Convert.ToString(cbMessageConfiguratuionVersions.SelectedItem ?? config.AppSettings.Settings["MsgConfigVersion"]?.Value);
        }

        /// <summary>
        /// Calculate and return resulting state of 'Run EXE' 
        /// </summary>
        private bool GetIsRunExe()
        {
            // Run EXE stays on only if every checked parameter has its file actually saved. For
            // example, HL7 parameter checked with Save HL7 off turns Run EXE off, even though
            // chbRunExe is checked.
            bool RunExe = chbRunExe.Checked;
            if (chbHL7Param.Checked)
            {
                if ((!chbSaveMess.Checked) || (!chbSaveHL7.Checked))
                {
                    RunExe = false;
                }
            }
            if (chbXMLParam.Checked)
            {
                if ((!chbSaveMess.Checked) || (!chbSaveXML.Checked))
                {
                    RunExe = false;
                }
            }
            if (chbXMLParamV2.Checked)
            {
                if ((!chbSaveMess.Checked) || (!chbSaveXMLV2.Checked))
                {
                    RunExe = false;
                }
            }
            return RunExe;
        }

        /// <summary>
        /// Registered on most config controls by LoadAllConfigValues. It currently does nothing.
        /// </summary>
        private void OnChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Minimize application to tray
        /// </summary>
        private void minimizeToTrayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Show the NotifyIcon
            _notifyicon.Visible = true;
            // Remember the current form state
            _currentState = WindowState;
            // Together with the visible tray icon, this removes the window from the taskbar until
            // IconClick restores it. It comes first: under Mono it recreates the window, which
            // would no longer read Minimized.
            ShowInTaskbar = false;
            // hide form
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Clear Path to save textbox
        /// </summary>
        private void btnClearSave_Click(object sender, EventArgs e)
        {
            txtPathToSaveFiles.Text = "";
            // Clearing the path is also written into config at once.
            ResetOneSettingValue("PathToSaveFiles", "");
        }
        /// <summary>
        /// Clear Path to exe textbox
        /// </summary>
        private void btnClearEXE_Click(object sender, EventArgs e)
        {
            txtPathToExe.Text = "";
            ResetOneSettingValue("PathToEXE", "");
        }

        /// <summary>
        /// ask for path if chbSaveMess is checked and path is empty
        /// </summary>
        private void chbSaveMess_CheckedChanged(object sender, EventArgs e)
        {
            // Checking Save with no folder set asks for one. If the dialog is cancelled the box
            // stays checked, but the related controls are not refreshed.
            if ((chbSaveMess.Checked) && (txtPathToSaveFiles.Text == ""))
            {
                // ask for path
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    txtPathToSaveFiles.Text = folderBrowserDialog.SelectedPath + "\\";
                    SetBySaveMess();
                }
            }
            else
            {
                SetBySaveMess();
            }
        }

        /// <summary>
        /// set controls related to Save messages status
        /// </summary>
        private void SetBySaveMess()
        {
            // Only the browse button and Save HL7 follow this box. The XML check boxes stay
            // enabled.
            btnSelectPath.Enabled = chbSaveMess.Checked;
            chbSaveHL7.Enabled = chbSaveMess.Checked;
        }

        /// <summary>
        /// Load Network adapters into adapters list
        /// </summary>
        private void LoadNetworkAdapters()
        {
            // Load Ethernet NICs
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only Ethernet adapters are added. The list already holds "localhost" from the
                // designer.
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    cbNetworkAdapters.Items.Add(adapter.Name);
                }
            }
        }

        /// <summary>
        /// Load Message configuration versions from current directory
        /// </summary>
        private void LoadMsgVersions()
        {
            System.IO.FileInfo fleInfo;
            //Files
            foreach (string sFilesFound in System.IO.Directory.GetFiles(PathToVers, "msgRules.*"))
            {
                fleInfo = new System.IO.FileInfo(sFilesFound);
                // FileInfo.Extension includes the leading dot, so each version entry is the
                // dot-prefixed suffix of a "msgRules.*" file.
                cbMessageConfiguratuionVersions.Items.Add(fleInfo.Extension);
            }
        }

        /// <summary>
        /// Load all configuration values into GUI controls
        /// </summary>
        private void LoadAllConfigValues()
        {

            if (config != null)
            {
                try
                {
                    // A key missing from an older config leaves its control as it is; the rest
                    // still load.
                    //application name
                    this.txtListenerApplicationName.Text = config.AppSettings.Settings["ApplicationName"]?.Value ?? txtListenerApplicationName.Text;
                    //facility
                    this.txtListenerApplicationFacility.Text = config.AppSettings.Settings["Facility"]?.Value ?? txtListenerApplicationFacility.Text;
                    //host name
                    if (cbNetworkAdapters.Items.Count > 0)
                    {
                        string adapter;
                        // Falls back to the older "HostName" key when the newer key is absent.
                        // SaveAllConfigValues migrates it. With neither key nothing is selected.
                        if (config.AppSettings.Settings["RemoteApplicationHostName"] == null)
                        {
                            adapter = config.AppSettings.Settings["HostName"]?.Value;
                        }
                        else
                        {
                            adapter = config.AppSettings.Settings["RemoteApplicationHostName"].Value;
                        }
                        // If the saved name is not in the list, the combo box selection does not
                        // change.
                        cbNetworkAdapters.SelectedItem = adapter;
                    }
                    //max message length
                    if (config.AppSettings.Settings["MaxMessageLength"] != null)
                    {
                        txtMaxMessageLength.Text = config.AppSettings.Settings["MaxMessageLength"].Value;
                    }
                    else
                    {
                        // Default used when the key is missing from older config files.
                        txtMaxMessageLength.Text = "16384";
                    }
                    if (config.AppSettings.Settings["SegmentSeparator"] != null)
                    {
                        txtSegmentSeparator.Text = config.AppSettings.Settings["SegmentSeparator"].Value;
                    }
                    else
                    {
                        txtSegmentSeparator.Text = "0xD";
                    }
                    //Sending and receiving connection timeout
                    txtListenerPort.Text = config.AppSettings.Settings["ListenerPort"]?.Value ?? txtListenerPort.Text;
                    txtMLPEnvelopePrefix.Text = config.AppSettings.Settings["MLPEnvelopePrefix"]?.Value ?? txtMLPEnvelopePrefix.Text;
                    txtMLPEnvelopeSuffix.Text = config.AppSettings.Settings["MLPEnvelopeSuffix"]?.Value ?? txtMLPEnvelopeSuffix.Text;
                    txtSendConnectionTimeout.Text = config.AppSettings.Settings["SendConnectionTimeout"]?.Value ?? txtSendConnectionTimeout.Text;
                    txtReceiveConnectionTimeout.Text = config.AppSettings.Settings["ReceiveConnectionTimeout"]?.Value ?? txtReceiveConnectionTimeout.Text;
                    //message configuration version
                    if (cbMessageConfiguratuionVersions.Items.Count > 0)
                    {
                        // Only attempted when at least one version file was found.
                        cbMessageConfiguratuionVersions.SelectedItem = config.AppSettings.Settings["MsgConfigVersion"]?.Value;
                    }
                    //Path to save files
                    this.txtPathToSaveFiles.Text = config.AppSettings.Settings["PathToSaveFiles"]?.Value ?? txtPathToSaveFiles.Text;
                    //Save files
                    this.chbSaveMess.Checked = config.AppSettings.Settings["SaveFiles"]?.Value == "true";
                    //Save HL7
                    this.chbSaveHL7.Checked = config.AppSettings.Settings["SaveHL7"]?.Value == "true";
                    //Save XML
                    this.chbSaveXML.Checked = config.AppSettings.Settings["SaveXML"]?.Value == "true";
                    //Save XML  V2
                    if (config.AppSettings.Settings["SaveXMLV2"] != null)
                    {
                        this.chbSaveXMLV2.Checked = config.AppSettings.Settings["SaveXMLV2"].Value == "true";
                    }
                    else
                    {
                        chbSaveXMLV2.Checked = false;
                    }
                    //Path to EXE
                    this.txtPathToExe.Text = config.AppSettings.Settings["PathToEXE"]?.Value ?? txtPathToExe.Text;
                    //Run EXE
                    this.chbRunExe.Checked = config.AppSettings.Settings["RunEXE"]?.Value == "true";
                    //HL7 Parameter
                    this.chbHL7Param.Checked = config.AppSettings.Settings["HL7Param"]?.Value == "true";
                    //XML Parameter
                    this.chbXMLParam.Checked = config.AppSettings.Settings["XMLParam"]?.Value == "true";
                    //XML parameter V2
                    if (config.AppSettings.Settings["XMLParamV2"] != null)
                    {
                        this.chbXMLParamV2.Checked = config.AppSettings.Settings["XMLParamV2"].Value == "true";
                    }
                    else
                    {
                        chbXMLParamV2.Checked = false;
                    }
                    //Send ACK
                    this.chbSendACK.Checked = config.AppSettings.Settings["SendAcknowledge"]?.Value == "true";
                    //Log file
                    this.txtLogFilePath.Text = config.AppSettings.Settings["LogFile"]?.Value ?? txtLogFilePath.Text;
                    //Save log to file
                    this.chbSaveLogToFile.Checked = config.AppSettings.Settings["SaveLogToFile"]?.Value == "true";
                    //Setting for Sending facility in ACK
                    if (config.AppSettings.Settings["GetSendingFromIncomingMessage"] != null)
                    {
                        chbGetSendingFromIncomingMessage.Checked = config.AppSettings.Settings["GetSendingFromIncomingMessage"].Value == "true";
                    }
                    else
                    {
                        chbGetSendingFromIncomingMessage.Checked = false;
                    }
                    // Editor controls start disabled. They are enabled through
                    // chbSendNonACKResponse or SetACKTabAllControls.
                    SetACKTabControls(false);
                }
                catch (Exception) { } // will appear in future when we add new values         
                //attach events to monitor config changes                
                chbSaveLogToFile.CheckedChanged += new EventHandler(SaveLogToFileChanged);
                cbNetworkAdapters.SelectedValueChanged += new EventHandler(OnChanged);
                cbMessageConfiguratuionVersions.SelectedValueChanged += new EventHandler(OnChanged);
                txtListenerApplicationName.TextChanged += new EventHandler(OnChanged);
                txtListenerApplicationFacility.TextChanged += new EventHandler(OnChanged);
                txtListenerPort.TextChanged += new EventHandler(OnChanged);
                txtSegmentSeparator.TextChanged += new EventHandler(OnChanged);
                txtMaxMessageLength.TextChanged += new EventHandler(OnChanged);
                txtMLPEnvelopePrefix.TextChanged += new EventHandler(OnChanged);
                txtMLPEnvelopeSuffix.TextChanged += new EventHandler(OnChanged);
                txtReceiveConnectionTimeout.TextChanged += new EventHandler(OnChanged);
                txtSendConnectionTimeout.TextChanged += new EventHandler(OnChanged);
                txtPathToSaveFiles.TextChanged += new EventHandler(OnChanged);
                txtPathToExe.TextChanged += new EventHandler(OnChanged);
                chbSaveMess.CheckedChanged += new EventHandler(OnChanged);
                chbSaveHL7.CheckedChanged += new EventHandler(OnChanged);
                chbSaveXML.CheckedChanged += new EventHandler(OnChanged);
                chbSaveXMLV2.CheckedChanged += new EventHandler(OnChanged);
                chbSendACK.CheckedChanged += new EventHandler(OnChanged);
                chbGetSendingFromIncomingMessage.CheckedChanged += new EventHandler(OnChanged);
                chbSendNonACKResponse.CheckedChanged += new EventHandler(OnChanged); ;
                chbRunExe.CheckedChanged += new EventHandler(OnChanged);
                chbXMLParam.CheckedChanged += new EventHandler(OnChanged);
                chbHL7Param.CheckedChanged += new EventHandler(OnChanged);
                chbXMLParamV2.CheckedChanged += new EventHandler(OnChanged);
                // Editing the log path switches the log file live (see SetLogFile).
                txtLogFilePath.TextChanged += new EventHandler(SetLogFile);
            }
        }

        /// <summary>
        /// Set controls on 'Override ACK tab' to Enable/Disable
        /// </summary>
        private void SetACKTabControls(bool IsEnabled)
        {
            messageEditor.Enabled = IsEnabled;
            btnLoadMess.Enabled = IsEnabled;
            txtAltACKFile.Enabled = IsEnabled;
            btnSave.Enabled = IsEnabled;
            btnSaveMessAs.Enabled = IsEnabled;
        }

        /// <summary>
        /// Set All Controls on 'Override ACK' tab to match current check boxes status
        /// </summary>
        private void SetACKTabAllControls(bool IsEnabled)
        {
            // Set controls availability
            if (!IsEnabled)
            {
                SetACKTabControls(false);
            }
            else
            {
                // Re-enabling the tab enables the editor controls only when the override response
                // is checked.
                SetACKTabControls(chbSendNonACKResponse.Checked);
            }
            // Set Check boxes availability
            chbSendACK.Enabled = IsEnabled;
            chbGetSendingFromIncomingMessage.Enabled = IsEnabled;
            chbSendNonACKResponse.Enabled = IsEnabled;
        }

        /// <summary>
        /// Save current state to configuration file
        /// </summary>
        private void SaveAllConfigValues(bool SaveToFile)
        {

            if (config != null)
            {
                try
                {
                    //search and reset all settings
                    //application name
                    ResetOneSettingValue("ApplicationName", this.txtListenerApplicationName.Text);
                    //facility
                    ResetOneSettingValue("Facility", this.txtListenerApplicationFacility.Text);
                    //host name
                    if (cbNetworkAdapters.SelectedItem != null)
                    {
                        if (config.AppSettings.Settings["RemoteApplicationHostName"] == null)
                        {
                            // Writes the adapter under the newer key and removes the older
                            // "HostName" key. The config therefore holds only one of the two.
                            config.AppSettings.Settings.Add("RemoteApplicationHostName", cbNetworkAdapters.SelectedItem.ToString());
                            if (config.AppSettings.Settings["HostName"] != null)
                            {
                                config.AppSettings.Settings.Remove("HostName");
                            }
                        }
                        else
                        {
                            ResetOneSettingValue("RemoteApplicationHostName", cbNetworkAdapters.SelectedItem.ToString());
                        }
                    }
                    //receiver port
                    ResetOneSettingValue("ListenerPort", this.txtListenerPort.Text);
                    //max message length
                    ResetOneSettingValue("MaxMessageLength", txtMaxMessageLength.Text);
                    //MLP Envelope prefix
                    ResetOneSettingValue("MLPEnvelopePrefix", txtMLPEnvelopePrefix.Text);
                    //MLP Envelope suffix
                    ResetOneSettingValue("MLPEnvelopeSuffix", txtMLPEnvelopeSuffix.Text);
                    //Sending and receiving connection timeout
                    ResetOneSettingValue("SendConnectionTimeout", txtSendConnectionTimeout.Text);
                    ResetOneSettingValue("ReceiveConnectionTimeout", txtReceiveConnectionTimeout.Text);
                    //Segment Separator
                    ResetOneSettingValue("SegmentSeparator", txtSegmentSeparator.Text);
                    //message configuration version
                    if (cbMessageConfiguratuionVersions.SelectedItem != null)
                    {
                        // Skipped when no version is selected, so the earlier stored value is
                        // kept.
                        ResetOneSettingValue("MsgConfigVersion", cbMessageConfiguratuionVersions.SelectedItem.ToString());
                    }
                    //Path to save files
                    ResetOneSettingValue("PathToSaveFiles", this.txtPathToSaveFiles.Text);
                    //Save files
                    ResetOneSettingValue("SaveFiles", this.chbSaveMess.Checked ? "true" : "false");
                    //Save HL7
                    ResetOneSettingValue("SaveHL7", this.chbSaveHL7.Checked ? "true" : "false");
                    //Save XML
                    ResetOneSettingValue("SaveXML", this.chbSaveXML.Checked ? "true" : "false");
                    //Save XML V2
                    ResetOneSettingValue("SaveXMLV2", this.chbSaveXMLV2.Checked ? "true" : "false");
                    //Path to EXE
                    ResetOneSettingValue("PathToEXE", this.txtPathToExe.Text);
                    //Run EXE
                    ResetOneSettingValue("RunEXE", this.chbRunExe.Checked ? "true" : "false");
                    //HL7 Parameter
                    ResetOneSettingValue("HL7Param", this.chbHL7Param.Checked ? "true" : "false");
                    //XML Parameter
                    ResetOneSettingValue("XMLParam", this.chbXMLParam.Checked ? "true" : "false");
                    //XML parameter V2
                    ResetOneSettingValue("XMLParamV2", this.chbXMLParamV2.Checked ? "true" : "false");
                    //Send ACK
                    ResetOneSettingValue("SendAcknowledge", this.chbSendACK.Checked ? "true" : "false");
                    // The listener asks a remote application's own SendAck first, so the box sets
                    // theirs too
                    RemoteApplicationsConfigurationHandler remoteApplications = config.Sections["RemoteApplications"] as RemoteApplicationsConfigurationHandler;
                    for (int i = 0; remoteApplications != null && i < remoteApplications.RemoteApplications.Count; i++)
                    {
                        remoteApplications.RemoteApplications[i].SendAcknowledge = this.chbSendACK.Checked;
                    }
                    //Getting Sending Facility from input message
                    ResetOneSettingValue("GetSendingFromIncomingMessage", this.chbGetSendingFromIncomingMessage.Checked ? "true" : "false");
                    //Log file
                    ResetOneSettingValue("LogFile", this.txtLogFilePath.Text);
                    //Save log to file
                    ResetOneSettingValue("SaveLogToFile", ((this.chbSaveLogToFile.Checked) ? "true" : "false"));
                    // With false, only the in-memory configuration is changed.
                    if (SaveToFile)
                    {
                        // Full writes every setting, not just the changed ones.
                        config.Save(ConfigurationSaveMode.Full);
                    }
                }
                catch (Exception ex) // when we add new values and use old version of config file
                {
                    MessageBox.Show(ex.Message, "HL7 Receiver error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Reset some key value of config file
        /// </summary>
        private void ResetOneSettingValue(string keyName, string newValue)
        {
            try
            {
                // The indexer returns null for a missing key, so .Value throws and the catch adds
                // the key. Existing keys are replaced by Remove plus Add, and only when the value
                // differs.
                if (config.AppSettings.Settings[keyName].Value != newValue)
                {
                    config.AppSettings.Settings.Remove(keyName);
                    config.AppSettings.Settings.Add(keyName, newValue);
                }
            }

            catch (Exception)
            {
                //if setting is not found - add it
                config.AppSettings.Settings.Add(keyName, newValue);
            }

        }

        ///<summary>
        /// Start/Stop file log
        /// </summary>
        private void SaveLogToFileChanged(object sender, EventArgs e)
        {
            if ((chbSaveLogToFile.Checked) && (txtLogFilePath.Text == ""))
            {
                //path is not defined - ask for it
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    txtLogFilePath.Text = folderBrowserDialog.SelectedPath + "\\";
                }
                else
                {
                    //cancel heas been pressed - exit
                    return;
                }
            }
            // The first time, a file is opened. After that, only the LogStarted flag is toggled,
            // so the same stream resumes or pauses.
            if ((fsProcess.LogStream == null) && (chbSaveLogToFile.Checked))
            {
                //not started, starting first time
                fsProcess.StartLogToFile(LogFilePath());
            }
            else
            {
                //change start mode
                fsProcess.LogStarted = chbSaveLogToFile.Checked;
            }
            //save setting
            ResetOneSettingValue("SaveLogToFile", ((this.chbSaveLogToFile.Checked) ? "true" : "false"));
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Save GUI state
        /// </summary>
        private void SaveGUI()
        {
            try
            {
                StreamWriter writer = File.CreateText(PathToVers + "HL7Receiver.ttd");
                try
                {
                    writer.WriteLine(this.Top);
                    writer.WriteLine(this.Left);
                    writer.WriteLine(this.Width);
                    writer.WriteLine(this.Height);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "HL7 Receiver error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                finally
                {
                    writer.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "HL7 Receiver error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

            }
        }
        

        /// <summary>
        /// Show Register form as a dialog
        /// </summary>
        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passes "NotRelevant" when the label is empty, the same marker MainForm_Load uses for
            // "nothing to show".
            string days = lblExpirationDays.Text != "" ? lblExpirationDays.Text : "NotRelevant";
            Register registerForm = new Register(Program._license, days);
            registerForm.ShowDialog();
            if (registerForm.WasActivated)
            {
                // A new License object is created so that Check() re-reads the state after
                // activation.
                Program._license = new SOLVINIX.LicenseLib.License();
                if (Program._license.Check())
                {
                    // If Yes, remove RegisterForm from Menu
                    registerToolStripMenuItem.Visible = false;
                    lblExpirationDays.Text = "";
                }
                else
                {
                    // In case license is expired, just make sure that the menu is visible
                    registerToolStripMenuItem.Visible = true;
                }
            }
        }

        /// <summary>
        /// Initialize Message editor after checkbox was set
        /// </summary>
        private void chbSendNonACKResponse_CheckedChanged(object sender, EventArgs e)
        {
            if (chbSendNonACKResponse.Checked)
            {
                SetACKTabControls(true);
                // The editor is initialised with the currently selected version (the stored one
                // when none is selected) and segment separator.
                messageEditor.MessageViewInit(PathToVers, SelectedMsgVersion(), ConfigurationHandler.GetSegmentSeparator(txtSegmentSeparator.Text.Trim()));
            }
            else
            {
                SetACKTabControls(false);
            }
        }

        private void btnLoadMess_Click(object sender, EventArgs e)
        {
            if (ofd2.ShowDialog() == DialogResult.OK)
            {
                LoadAltRespMess(ofd2.FileName);
                _altRespMessFileName = ofd2.FileName;
            }
        }

        /// <summary>
        /// load alternative response message from file
        /// </summary>
        private void LoadAltRespMess(string FName)
        {
            StreamReader messFileReader = null;

            try
            {
                // The name is stored before reading, so it stays set even if the read below fails.
                _altRespMessFileName = FName;
                BinaryReader br = new BinaryReader(new FileStream(FName, FileMode.Open, FileAccess.Read));
                FileInfo fInfoFile = new FileInfo(FName);
                long numBytes = fInfoFile.Length;
                _altRespMessBuffer = new byte[numBytes];
                // ReadBytes with the file length reads the whole file. The length is cast to int.
                _altRespMessBuffer = br.ReadBytes((int)numBytes);
                br.Close();
                // Cleared before loading, so the freshly loaded message counts as unedited.
                messageEditor.Edited = false;
                // The bytes are decoded as UTF-8 for display. _altRespMessBuffer keeps the raw
                // bytes, and these bytes are what CreateInboundThread passes as the response.
                messageEditor.LoadMessage(ASCIIEncoding.UTF8.GetString(_altRespMessBuffer), PathToVers, SelectedMsgVersion(), ConfigurationHandler.GetSegmentSeparator(txtSegmentSeparator.Text.Trim()), true, false );
                txtAltACKFile.Text = FName;
                toolTips.SetToolTip(txtAltACKFile, FName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "HL7 Receiver error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                if (messFileReader != null)
                {
                    messFileReader.Close();
                }
            }
        }

        private void btnLoadExmaple_Click(object sender, EventArgs e)
        {
            // This path is relative to the current working directory, not to PathToVers.
            if (File.Exists("Examples\\ADRA19.hl7"))
            {
                LoadAltRespMess("Examples\\ADRA19.hl7");
                _altRespMessFileName = "Examples\\ADRA19.hl7";
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveAltRespMessagetoFile(false);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            SaveAltRespMessagetoFile(true);
        }

        /// <summary>
        /// Save messages to HL7 file
        /// </summary>
        private void SaveAltRespMessagetoFile(bool SaveAs)
        {
            if (messageEditor.Empty)
            {
                MessageBox.Show("Message is empty!!!", "HL7 Receiver error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            // Save with no known file name behaves like Save As. Cancelling the dialog aborts
            // without writing.
            if (SaveAs || (!SaveAs && string.IsNullOrEmpty(_altRespMessFileName)))
            {
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    _altRespMessFileName = sfd.FileName;
                }
                else
                {
                    return;
                }
            }
            if (!SaveAs)
            {
                // The example's relative name is turned into a path under the executable folder
                // before writing.
                if (_altRespMessFileName == "Examples\\ADRA19.hl7")
                {
                    _altRespMessFileName = PathToVers + "Examples\\ADRA19.hl7";
                }
            }
            StreamWriter messFileWriter = null;
            try
            {
                // Overwrites the file if it exists.
                messFileWriter = new StreamWriter(_altRespMessFileName);
                // Only the first message from the editor is written.
                messFileWriter.Write(messageEditor.GetAllMessagesText()[0]);
                // The saved message is also the override response sent from the next Start.
                _altRespMessBuffer = Encoding.UTF8.GetBytes(messageEditor.GetAllMessagesText()[0]);
                messageEditor.Edited = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "HL7 Receiver error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                if (messFileWriter != null)
                {
                    messFileWriter.Close();
                }
            }
            // Runs whether or not the write succeeded.
            messageEditor.ResetSelection();
        }
        #endregion
    }
}
