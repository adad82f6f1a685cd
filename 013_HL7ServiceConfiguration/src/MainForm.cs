/*
 * A Windows Forms control panel for configuring and watching an HL7 Windows service and a DICOM
 * storage service. The constructor builds a tray icon and chooses whether registration controls
 * appear. The Load handler runs LoadForm once, which probes both services, loads configuration,
 * applies first-run database defaults and checks the database connection and queue table. The
 * status checks map each service state to menu text, images and which settings panels can be
 * edited. The connection wizard opens a .udl file, and a timer polls until that process exits
 * before reading the connection string back into the form.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using HL7ServiceConfiguration.Properties;
using System.Media;

using CommonControls;
using HL7MSG;
using System.Linq;
using System.Web;
using DAL;
using System.Management;
using System.Web.Services.Protocols;
using System.Security.Cryptography.X509Certificates;


namespace HL7ServiceConfiguration
{
    public partial class MainForm : System.Windows.Forms.Form
    {

        /// <summary>
        /// EvalMessage drives two separate choices: an empty string hides both registration
        /// controls and any other value shows them, while every value except "NotRelevant" is
        /// copied into the expiration label. For example, "NotRelevant" shows the register button
        /// but leaves the label text as the designer set it.
        /// </summary>
        public MainForm(bool FirstRun, string EvalMessage)
        {
            InitializeComponent();

            // The DICOM mapping page is taken out of the tab control right after designer
            // initialisation, so it is never shown even though the page and its controls still
            // exist as fields.
            tcMain.TabPages.Remove(tpDICOMMapping);

            if (EvalMessage == "")
            {
                btnRegister.Visible = false;
                registerToolStripMenuItem.Visible = false;
            }
            else
            {
                btnRegister.Visible = true;
                registerToolStripMenuItem.Visible = true;
            }


            if (EvalMessage != "NotRelevant")
            {
                lblExpirationDays.Text = EvalMessage;
            }

            // The tray icon gets its text, icon, double-click handler and context menu here but is
            // not made visible in this constructor.
            _notifyicon = new NotifyIcon();
            _notifyicon.Text = "HL7 Runtime Configuration Panel";
            _notifyicon.Icon = Resources.settings;
            _notifyicon.DoubleClick += new EventHandler(IconClick);
            _notifyicon.ContextMenuStrip = contextMenu;
            this.Text = "HL7 Service Configuration";

            // The main timer starts as soon as the form is built, before the Load event has run.
            tmrMain.Start();

            // Kept for LoadForm and CheckConnection, which treat an empty initial catalog
            // differently on the first run; LoadForm resets it to false at its end.
            _FirstRun = FirstRun;

        }

        /// <summary>
        /// Read only inside LoadForm, so it must be set before the form loads to take effect.
        /// </summary>
        public bool Minim = false; // if true then minimize to tray
        private bool FromCBClicked = false;
        private bool ChangeHandlersSet = false;


        private int InitLeft = 0;
        private int InitTop = 0;


        private int _SelectedDICOMApplication = -1;


        private int MouseCount;

        private string _SelectedConfiguration = "";

        private Configuration config;
        #region Eval Callback

        /// <summary>
        /// Process opened on the .udl file by StartWizard; null when no wizard is running.
        /// UpdateConnectionFromUDL clears it once the process has exited.
        /// </summary>
        Process Pr;
        /// <summary>
        /// Full path of Service.udl in the startup folder; set by StartWizard and read back by
        /// UpdateConnectionFromUDL after the wizard process exits.
        /// </summary>
        string AppDataUDLPath;

        #endregion

        private NotifyIcon _notifyicon;
        /// <summary>
        /// Cached controller for the HL7 service. It is created in LoadForm and lazily again in
        /// CheckServiceStatus if it is still null.
        /// </summary>
        private ServiceController controller;
        private ServiceController DICOMController;

        /// <summary>
        /// Tray status texts filled in by CheckServiceStatus and CheckDICOMServiceStatus
        /// respectively.
        /// </summary>
        private string HL7NotifyText = "";
        private string DICOMNotifyText = "";

        private RemoteApplicationsConfigurationHandler RemoteApplicationsConfigurationSection;

        private int CurrentSelectedRemoteApplicationIdx = -1;

        /// <summary>
        /// Both start true. When the DICOM service is stopped they decide whether the DICOM
        /// configuration panel and the applications edit panel are enabled.
        /// </summary>
        private bool ConfigurationTableExists = true;
        private bool ApplicationTableExists = true;

        private bool DCMProfileColumnExists = true;

        private bool _FirstRun;
        /// <summary>
        /// Filled by DBService.CheckConnection through a ref argument. CheckConnection resets it to
        /// empty before each call, and LoadForm reads it afterwards to decide whether to offer the
        /// built-in database.
        /// </summary>
        private string _InitCatalog;

        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private System.Windows.Forms.Timer tmr;
        private Panel panel2;
        private OpenFileDialog openXMLDialog;
        private ToolTip toolTipMain;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem toolStripMenuItemStart;
        private ToolStripMenuItem toolStripMenuItemStop;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem toolStripMenuItemOpen;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem toolStripMenuItemExit;
        private System.Windows.Forms.Timer tmrMain;
        private HL7IconButton btnRegister;
        private FolderBrowserDialog fbdBrowseIncomingHotFolder;
        private FolderBrowserDialog fbdBrowseOutgoungHotFolder;
        private TabControl tcMain;
        private TabPage tpMain;
        private TabPage tpRemoteApplicationsList;
        private TextBox txtRetryFreq;
        private Label label20;
        private TextBox txtMaxRetries;
        private Label label21;
        private TextBox txtOutPollSeconds;
        private Label label22;
        private Label label23;
        private TextBox txtListenerPort;
        private Label label19;
        private TextBox txtReceiveConnectionTimeout;
        private TextBox txtSendConnectionTimeout;
        private TextBox txtMLPEnvelopeSuffix;
        private Label label10;
        private TextBox txtMLPEnvelopePrefix;
        private Label label11;
        private TextBox txtThisApplicationFacility;
        private Label label4;
        private TextBox txtThisApplicationName;
        private Label label18;
        private TextBox txtOutgoingFolderPath;
        private TextBox txtIncomingHotFolderPath;
        private TextBox txtOneRemoteApplicationPort;
        private Label label25;
        private TextBox txtOneRemoteApplicationHost;
        private Label label26;
        private TextBox txtOneRemoteApplicationFacility;
        private Label label27;
        private TextBox txtOneRemoteApplicationName;
        private Label label28;
        private CheckBox chbIsApplicationActive;
        private CheckBox chbIsSend;
        private CheckBox chbIsReceive;
        private CheckBox chbOneRemoteApplicationSendAck;
        private CheckBox chbOneRemoteApplicationReceiveAck;
        private HL7Grid dgwRemoteApplicationsList;
        private HL7IconButton btnSaveRemoteApplication;
        private HL7IconButton btnClearData;
        private Label lblCurrentRemAppName;
        private Label label9;
        private Label label29;
        private HL7IconButton btnShowEventLog;
        private HL7ComboBox cmbBasicSecurity;
        private CheckBox chbEnableAppXML;
        private TextBox txtAppMappingFile;
        private HL7ComboBox cbAppMessageConfiguratuionVersions;
        private Label label30;
        private CheckBox chbUseDefault;
        private Label label31;
        private Label label35;
        private Label label34;
        private Label label33;
        private Label label32;
        private Label label37;
        private Label label36;
        private TabPage tpDICOMState;
        private HL7IconButton btnInstallDICOMServer;
        private Label label40;
        private Panel pnlDICOMConfig;
        private HL7Grid dgvDApps;
        private Label label41;
        private Label label46;
        private TextBox txtAppPort;
        private Label label42;
        private TextBox txtAppHost;
        private Label label43;
        private TextBox txtAppAETitle;
        private Label label44;
        private TextBox txtAppAlias;
        private Label label45;
        private HL7IconButton btnSaveApp;
        private HL7IconButton btnNewApp;
        private CheckBox cbIsOutgoingHotFolder;
        private CheckBox cbIsIncomingHotFolder;
        private TextBox txtIncomingHotFolderFilter;
        private Label label48;
        private CheckBox chbOneRemoteApplicationXMLV2;
        private CheckBox chbConnOpened;
        private TextBox txtInterconnectionPause;
        private Label label49;
        private OpenFileDialog openSQLiteDB;
        private Label lblWarningSync;
        private HL7IconButton btnEcho;
        private FolderBrowserDialog fbdStoreMessagesFolder;
        private CheckBox chbInboundEnabled;
        private TabPage tpDataBase;
        private HL7IconButton btnWizard;
        private HL7IconButton btnCheckConnection;
        private GroupBox gbProviders;
        private RadioButton rbSQLite;
        private RadioButton rbMySQL;
        private RadioButton rbMSSQL;
        private HL7IconButton btnBuiltIn;
        private HL7IconButton btnCheckQueueTableValidity;
        private Label lblQueue;
        private TextBox txtQueueTableName;
        private Label label24;
        private Label label1;
        private TextBox txtConnectionString;
        private Label label51;
        private Label lblCosmeticLeft;
        private Label lblCosmeticRight;
        private Label lblCosmeticBottom;
        private Label lblCosmeticTop;
        private TabPage tpMappingSettings;
        private TextBox txtSegmentSeparator;
        private Label label50;
        private CheckBox chbXMLV2;
        private HL7ComboBox cbMessageConfiguratuionVersions;
        private Label label13;
        private Label label3;
        private TextBox txtMappingFile;
        private TextBox txtPathToSaveFiles;
        private CheckBox chbSaveMess;
        private CheckBox chbGetSendingFromIncomingMessage;
        private TextBox txtMaxMessageLength;
        private Label label47;
        private CheckBox chbUnmapped;
        private CheckBox chbLogFullText;
        private Label label14;
        private TextBox txtRemApplOutgoingFolderPath;
        private CheckBox chbIsApplicationDefault;
        private CheckBox chbSendAcknowledge;
        private CheckBox chbReceiveAcknowledge;
        private Panel pnlHL7;
        private CheckBox chbMultipleDestinations;
        private ToolStripMenuItem toolStripMenuItemStartDICOM;
        private ToolStripMenuItem toolStripMenuItemStopDICOM;
        private HL7IconButton btnOpenMsgRulesInNotepad;
        private HL7IconButton btnOpenSegDefsInNotepad;
        private HL7IconButton button1;
        private HL7IconButton button2;
        private Panel panel5;
        private HL7IconButton btnSelectReceivedFolder;
        private HL7IconButton btnBrowseMappingFile;
        private HL7IconButton btnRemApplBrowseOutgoingFolderPath;
        private HL7IconButton btnBrowseAppMappingFile;
        private HL7IconButton btnBrowseOutgoingFolderPath;
        private HL7IconButton btnBrowseIncomingHotFolderPath;
        private DataGridViewImageColumn clmDelete;
        private DataGridViewCheckBoxColumn clmIsDefault;
        private DataGridViewCheckBoxColumn clmIsActive;
        private DataGridViewTextBoxColumn clmApplicationName;
        private DataGridViewTextBoxColumn clmFacility;
        private DataGridViewTextBoxColumn clmHost;
        private DataGridViewTextBoxColumn clmPort;
        private DataGridViewCheckBoxColumn clmSend;
        private DataGridViewCheckBoxColumn clmReceive;
        private DataGridViewImageColumn clmDeleteApp;
        private DataGridViewTextBoxColumn clmAppID;
        private DataGridViewTextBoxColumn clmAlias;
        private DataGridViewTextBoxColumn clmAETitle;
        private DataGridViewTextBoxColumn clmDAHost;
        private DataGridViewTextBoxColumn clmDAPort;
        private Label label12;
        private Label label52;
        private Label label53;
        private HL7MainMenu msMain;
        private ToolStripMenuItem startHL7ToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutHL7SenderToolStripMenuItem;
        private ToolStripMenuItem registerToolStripMenuItem;
        private ToolStripMenuItem startDICOMToolStripMenuItem;
        private ToolStripMenuItem toolSaveStripMenuItem;
        private HL7Grid dgvConfigurations;
        private Panel pnlDICOMApplicationsEdit;
        private Panel pnlConfigEdit;
        private HL7IconButton btnSaveConf;
        private Label label2;
        private TextBox txtConfKey;
        private Label label5;
        private TextBox txtConfValue;
        private Label label6;
        private TextBox txtConfDescription;
        private HL7IconButton btnNewConf;
        private Label label7;
        private DataGridViewImageColumn clmDeleteConf;
        private DataGridViewTextBoxColumn clmConfKey;
        private DataGridViewTextBoxColumn clmConfValue;
        private DataGridViewTextBoxColumn clmConfDescription;
        private Panel panel3;
        private Label lblExpirationDays;
        private TabPage tpDICOMMapping;
        private HL7IconButton btnGetMappingFiles;
        private Label label8;
        private TextBox txtDICOMMappingFile;
        private CheckBox cbRunDICOMMapping;
        private CheckBox chbOutboundEnabled;


        #region EvalLoadingMessages


        #endregion

        #region LoadForm

        /// <summary>
        /// Single switch for the HL7 panel on the main tab and the three HL7 settings tabs;
        /// controls on the main tab outside pnlHL7 are not touched.
        /// </summary>
        private void SetEnableStatusOfHL7Tabs(bool IsEnabled)
        {
            pnlHL7.Enabled = IsEnabled;
            tpRemoteApplicationsList.Enabled = IsEnabled;
            tpDataBase.Enabled = IsEnabled;
            tpMappingSettings.Enabled = IsEnabled;
        }
        /// <summary>
        /// Returns true only when the HL7 service reports Stopped. Pending, paused and running
        /// states return false, and any exception is swallowed, leaving the menus as they were and
        /// returning false.
        /// </summary>
        private bool CheckServiceStatus()
        {
            bool Is_Stopped = false;
            try
            {
                if (controller == null)
                    controller = new ServiceController("HL7Service");

                if (controller != null)
                {
                    // ServiceController caches Status, so Refresh is needed for the switch to see
                    // the service's current state instead of the value read earlier.
                    controller.Refresh();

                    bool UseOutgoingHotFolder = cbIsOutgoingHotFolder.Checked;
                    bool IsMultipleDestinations = chbMultipleDestinations.Checked;

                    switch (controller.Status)
                    {
                        // All transitional states and Paused share one UI: saving and both tray
                        // start/stop items are disabled and the menu item shows the state with no
                        // image, yet the HL7 tabs stay enabled.
                        case ServiceControllerStatus.StartPending:
                        case ServiceControllerStatus.StopPending:
                        case ServiceControllerStatus.ContinuePending:
                        case ServiceControllerStatus.PausePending:
                        case ServiceControllerStatus.Paused:
                            toolSaveStripMenuItem.Enabled = false;
                            if (controller.Status == ServiceControllerStatus.Paused)
                            {
                                HL7NotifyText = "HL7 Service is paused";
                                startHL7ToolStripMenuItem.Text = "HL7 Service is paused";
                            }
                            else
                            {
                                HL7NotifyText = "HL7 Service is pending";
                                startHL7ToolStripMenuItem.Text = "HL7 Service is pending";
                            }
                            toolStripMenuItemStart.Enabled = false;
                            toolStripMenuItemStop.Enabled = false;

                            startHL7ToolStripMenuItem.Enabled = false;
                            startHL7ToolStripMenuItem.Image = null;
                            SetEnableStatusOfHL7Tabs(true);
                            break;
                        // While the service runs, saving is disabled and the HL7 tabs are locked;
                        // the menu item becomes a stop command and only the tray stop item is
                        // enabled.
                        case ServiceControllerStatus.Running:
                            toolSaveStripMenuItem.Enabled = false;
                            HL7NotifyText = "HL7 Service is running";
                            startHL7ToolStripMenuItem.Text = "Stop HL7 Service";
                            startHL7ToolStripMenuItem.Image = Resources.StopService;
                            toolStripMenuItemStart.Enabled = false;
                            toolStripMenuItemStop.Enabled = true;
                            startHL7ToolStripMenuItem.Enabled = true;
                            SetEnableStatusOfHL7Tabs(false);
                            break;
                        // The only state that enables saving and makes the method return true; the
                        // menu item becomes a start command.
                        case ServiceControllerStatus.Stopped:
                            {
                                toolSaveStripMenuItem.Enabled = true;
                                HL7NotifyText = "HL7 Service is stopped";
                                startHL7ToolStripMenuItem.Text = "Start HL7 Service";
                                toolStripMenuItemStart.Enabled = true;
                                toolStripMenuItemStop.Enabled = false;
                                startHL7ToolStripMenuItem.Enabled = true;
                                startHL7ToolStripMenuItem.Image = Resources.StartService;
                                SetEnableStatusOfHL7Tabs(true);
                                Is_Stopped = true;
                                break;
                            }
                    }



                }

            }
            catch (Exception)
            {

            }
            return Is_Stopped;

        }
        /// <summary>
        /// DICOM counterpart of CheckServiceStatus. It differs in three ways: the configuration
        /// panel is disabled when pending or running, the two DICOM panels follow the table flags
        /// when the service is stopped, and the install button's visibility records whether the
        /// service could be queried.
        /// </summary>
        private bool CheckDICOMServiceStatus()
        {
            bool Is_Stopped = false;
            try
            {
                if (DICOMController == null)
                    DICOMController = new ServiceController("Storage DICOM Service");
                if (DICOMController != null)
                {
                    DICOMController.Refresh();
                    switch (DICOMController.Status)
                    {
                        case ServiceControllerStatus.StartPending:
                        case ServiceControllerStatus.StopPending:
                        case ServiceControllerStatus.ContinuePending:
                        case ServiceControllerStatus.PausePending:
                        case ServiceControllerStatus.Paused:
                            if (DICOMController.Status == ServiceControllerStatus.Paused)
                            {
                                DICOMNotifyText = "DICOM Service is paused";
                                startDICOMToolStripMenuItem.Text = "DICOM Service is paused";
                            }
                            else
                            {
                                DICOMNotifyText = "DICOM Service is pending";
                                startDICOMToolStripMenuItem.Text = "DICOM Service is pending";
                            }

                            startDICOMToolStripMenuItem.Enabled = false;
                            startDICOMToolStripMenuItem.Image = null;
                            toolStripMenuItemStartDICOM.Enabled = false;
                            toolStripMenuItemStopDICOM.Enabled = false;
                            pnlDICOMConfig.Enabled = false;

                            break;
                        case ServiceControllerStatus.Running:
                            DICOMNotifyText = "DICOM Service is running";
                            startDICOMToolStripMenuItem.Text = "Stop DICOM Service";
                            startDICOMToolStripMenuItem.Enabled = true;
                            toolStripMenuItemStartDICOM.Enabled = false;
                            toolStripMenuItemStopDICOM.Enabled = true;
                            startDICOMToolStripMenuItem.Image = Resources.StopService;
                            pnlDICOMConfig.Enabled = false;


                            break;
                        case ServiceControllerStatus.Stopped:
                            {
                                DICOMNotifyText = "DICOM Service is stopped";
                                startDICOMToolStripMenuItem.Text = "Start DICOM Service";
                                startDICOMToolStripMenuItem.Enabled = true;
                                toolStripMenuItemStartDICOM.Enabled = true;
                                toolStripMenuItemStopDICOM.Enabled = false;
                                startDICOMToolStripMenuItem.Image = Resources.StartService;
                                pnlDICOMConfig.Enabled = ConfigurationTableExists;
                                pnlDICOMApplicationsEdit.Enabled = ApplicationTableExists;
                                Is_Stopped = true;
                                break;
                            }
                    }
                    // Reaching this line means Refresh and Status did not throw, so the service
                    // exists and the install button is hidden.
                    btnInstallDICOMServer.Visible = false;
                }
            }
            catch (Exception)
            {
                // ServiceController throws when reading the state of a service that is not
                // installed. Any exception here shows the install button and leaves the menu state
                // unchanged.
                btnInstallDICOMServer.Visible = true;

            }
            return Is_Stopped;
        }
        #endregion

        #region DB Setting

        #region Check Connections
        /// <summary>
        /// Runs the connection check and the queue table check in separate try blocks, so a failure
        /// in the first does not skip the second and each one reports under its own message prefix.
        /// </summary>
        void btnCheckConnection_Click(object sender, EventArgs e)
        {
            {
                try
                {
                    CheckConnection(true, true);
                }
                catch (Exception ex)
                {

                    MessageBox.Show("Check Connection failed: " + ex.Message);
                }
            }

            {
                try
                {
                    CheckQueueTable(false);
                }
                catch (Exception ex)
                {

                    MessageBox.Show("Check Queue Table failed: " + ex.Message);
                }


            }
        }

        /// <summary>
        /// Returns the Tag of the first checked radio button, tested in the order MSSQL, MySQL,
        /// SQLite. If none is checked it falls back to the MSSQL tag.
        /// </summary>
        string GetProviderName()
        {
            if (this.rbMSSQL.Checked)
                return rbMSSQL.Tag.ToString();


            if (this.rbMySQL.Checked)
                return rbMySQL.Tag.ToString();

            if (this.rbSQLite.Checked)
                return rbSQLite.Tag.ToString();

            return rbMSSQL.Tag.ToString();
        }

        /// <summary>
        /// Returns true when DBService.CheckConnection does not throw and the catalog is
        /// acceptable. An empty catalog is rejected only after the first run: on the first run,
        /// catalog "" returns true, and on later runs it shows "Initial catalog is empty" if
        /// ShowInvalid is set and returns false. A null catalog passes and leaves btnBuiltIn
        /// enabled.
        /// </summary>
        bool CheckConnection(bool ShowValid, bool ShowInvalid)
        {
            try
            {
                // Both values are reset before the call, so a failed or null-returning check
                // cannot leave a catalog or button state from an earlier check.
                _InitCatalog = string.Empty;
                this.btnBuiltIn.Enabled = true;
                DBService.CheckConnection(txtConnectionString.Text, GetProviderName(), ref _InitCatalog);
                if ((_InitCatalog != null) && (_InitCatalog == "") && !_FirstRun)
                {
                    if (ShowInvalid)
                        MessageBox.Show("Initial catalog is empty", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return false;
                }
                if (_InitCatalog != null)
                {
                    // Example: with MSSQL chosen, a catalog containing "RZ_DICOM_HL7" disables the
                    // built-in button and any other catalog enables it; with another provider it
                    // is always disabled here.
                    this.btnBuiltIn.Enabled = rbMSSQL.Checked && !_InitCatalog.Contains("RZ_DICOM_HL7");
                }
                if (ShowValid)
                    MessageBox.Show("Connection string is valid!", "Check connection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception ex)
            {
                if (ShowInvalid)
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        #endregion

        #region Wizard
        /// <summary>
        /// MSSQL opens the UDL wizard and SQLite opens a file picker; with MySQL selected, the
        /// button does nothing.
        /// </summary>
        void btnWizard_Click(object sender, EventArgs e)
        {
            if (rbMSSQL.Checked)
                StartWizard();
            if (rbSQLite.Checked && openSQLiteDB.ShowDialog() == DialogResult.OK)
            {
                // Choosing hl7.db, for example, yields "Data Source=hl7.db; Version=3;" with the
                // dialog's full path in place of the bare name.
                txtConnectionString.Text = "Data Source=" + openSQLiteDB.FileName + "; Version=3;";
            }
        }

        /// <summary>
        /// Polls the wizard process. The timer is started only by StartWizard and stopped by
        /// UpdateConnectionFromUDL once the process has exited.
        /// </summary>
        private void tmr_Tick(object sender, EventArgs e)
        {
            UpdateConnectionFromUDL();
        }
        /// <summary>
        /// Process.Start on a .udl file name opens it with the program associated with that file
        /// type. A wizard that is still open is killed first, with the timer stopped, so only one
        /// process is ever polled.
        /// </summary>
        private void StartWizard()
        {
            try
            {
                AppDataUDLPath = System.Windows.Forms.Application.StartupPath + "\\Service.udl";
                if (Pr != null)
                {
                    tmr.Stop();
                    Pr.Kill();
                    Pr = null;
                }
                Pr = new Process();
                Pr.StartInfo.FileName = AppDataUDLPath;
                Pr.Start();
                tmr.Start();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Called on every tick and does nothing until the wizard process has exited. It then keeps
        /// the text after the first ';' that follows the first "provider" (case-insensitive). For
        /// example, "Provider=X;Data Source=srv;Initial Catalog=db" becomes "Data
        /// Source=srv;Initial Catalog=db". If no ';' follows, Substring(0) keeps the whole text
        /// from "provider" on. If "provider" is absent, the text box is left unchanged.
        /// </summary>
        private void UpdateConnectionFromUDL()
        {

            if (Pr.HasExited)
            {
                // The timer is stopped and Pr cleared before the file is read, so a read failure
                // ends polling instead of retrying on every tick.
                tmr.Stop();
                Pr = null;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(AppDataUDLPath);
                    string cs = sr.ReadToEnd();
                    int Index = cs.ToLower().IndexOf("provider");
                    if (Index >= 0)
                    {
                        cs = cs.Substring(Index);
                        Index = cs.ToLower().IndexOf(";");
                        cs = cs.Substring(Index + 1);
                        txtConnectionString.Text = cs.Trim();
                        // Text taken from the UDL wizard is treated as an MSSQL connection string,
                        // so the provider selection follows it.
                        rbMSSQL.Checked = true;

                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs even when reading or parsing failed: it closes the reader and brings
                    // the form back in front of the wizard.
                    if (sr != null)
                        sr.Close();

                    Activate();
                }
            }


        }
        #endregion



        #endregion
        void MainForm_Load(object sender, EventArgs e)
        {
            // Once, as on Windows: Mono raises Load again whenever ShowInTaskbar recreates the window.
            Load -= MainForm_Load;
            LoadForm();
        }
        /// <summary>
        /// Startup order: tray minimising, HL7 service probe, DICOM service probe, configuration
        /// load, first-run database defaults, connection check with the built-in database offer,
        /// queue table check, and finally clearing the first-run flag.
        /// </summary>
        private void LoadForm()
        {
            ActiveControl = btnRegister;
            // With AutoGenerateColumns off, the remote applications grid shows only its designer
            // columns when a data source is bound, rather than one column per source property.
            this.dgwRemoteApplicationsList.AutoGenerateColumns = false;
            if (Minim)
            {
                // Under Mono a window not yet shown does not minimise: there, once it is shown.
                if (Type.GetType("Mono.Runtime") != null)
                    BeginInvoke(new MethodInvoker(MinimizeToTray));
                else
                    MinimizeToTray();
            }

            try
            {
                // Reading Status forces a query that throws when the service is not installed,
                // which routes control into the catch. The value itself is not used.
                controller = new ServiceController("HL7Service");
                ServiceControllerStatus st = controller.Status;
            }
            catch (Exception)
            {
                _notifyicon.Text = "HL7 Service is not installed";
                _notifyicon.Icon = Resources.settings;
                startHL7ToolStripMenuItem.Text = "HL7 Service is not installed";
                startHL7ToolStripMenuItem.Image = null;
                toolStripMenuItemStart.Enabled = false;
                toolStripMenuItemStop.Enabled = false;
                startHL7ToolStripMenuItem.Enabled = false;
            }

            try
            {
                // On the first run a DICOM service that is already running is stopped through
                // StopDICOMService.
                DICOMController = new ServiceController("Storage DICOM Service");
                ServiceControllerStatus st = DICOMController.Status;
                if (_FirstRun && st == ServiceControllerStatus.Running)
                    StopDICOMService();
            }
            catch (Exception)
            {
                // When the DICOM service is missing, its tray items are hidden, whereas the HL7
                // branch above only disables its items.
                startDICOMToolStripMenuItem.Text = "DICOM Server is not installed";
                startDICOMToolStripMenuItem.Enabled = false;
                startDICOMToolStripMenuItem.Image = null;
                btnInstallDICOMServer.Visible = true;
                toolStripMenuItemStartDICOM.Visible = false;
                toolStripMenuItemStopDICOM.Visible = false;
            }


            // Set to false on the first run so that an empty catalog connects to the built-in
            // database without the Yes/No prompt.
            bool CheckDBConnection = true;
            LoadConfiguration();
            // The first run forces SQLite: the connection string for its Tag is loaded into the
            // view, saved for all consumers and loaded into DBService before any connection check.
            if (_FirstRun)
            {
                this.rbSQLite.Checked = true;
                LoadConnectionStringToView(rbSQLite.Tag.ToString());
                this.toolSaveStripMenuItem.ForeColor = System.Drawing.Color.White;
                txtConnectionString.BackColor = System.Drawing.Color.White;
                SaveConnStringForAll(true);
                DBService.LoadCurrentDBService(txtConnectionString.Text, GetProviderName(), true);
                CheckDBConnection = false;

            }

            // Reports only failures. Traced for the first run: the catalog "" passes
            // CheckConnection because _FirstRun is still true, CheckDBConnection is false, and
            // ConnectToBuiltInDB(true) runs.
            if (CheckConnection(false, true))
            {
                if (_InitCatalog == String.Empty)
                {
                    if (!CheckDBConnection || MessageBox.Show("HL7Kit2017 Database is not defined. Do you want to connect to built-in Database?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        ConnectToBuiltInDB(true);
                    }
                }
            }

            // Runs whether or not the connection check succeeded.
            CheckQueueTable(false);
            Refresh();
            // Cleared last, so every earlier call in this method still sees first-run behaviour
            // and later CheckConnection calls reject an empty catalog.
            _FirstRun = false;
        }


    }
}
