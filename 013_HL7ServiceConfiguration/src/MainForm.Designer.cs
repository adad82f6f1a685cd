using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonControls;

namespace HL7ServiceConfiguration
{
    partial class MainForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the controls declared in MainForm.cs and places them on their tabs and panels.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            clmDelete = new DataGridViewImageColumn();
            clmIsDefault = new DataGridViewCheckBoxColumn();
            clmIsActive = new DataGridViewCheckBoxColumn();
            clmApplicationName = new DataGridViewTextBoxColumn();
            clmFacility = new DataGridViewTextBoxColumn();
            clmHost = new DataGridViewTextBoxColumn();
            clmPort = new DataGridViewTextBoxColumn();
            clmSend = new DataGridViewCheckBoxColumn();
            clmReceive = new DataGridViewCheckBoxColumn();
            clmDeleteConf = new DataGridViewImageColumn();
            clmConfKey = new DataGridViewTextBoxColumn();
            clmConfValue = new DataGridViewTextBoxColumn();
            clmConfDescription = new DataGridViewTextBoxColumn();
            clmDeleteApp = new DataGridViewImageColumn();
            clmAppID = new DataGridViewTextBoxColumn();
            clmAlias = new DataGridViewTextBoxColumn();
            clmAETitle = new DataGridViewTextBoxColumn();
            clmDAHost = new DataGridViewTextBoxColumn();
            clmDAPort = new DataGridViewTextBoxColumn();
            tcMain = new TabControl();
            lblCosmeticTop = new Label();
            lblCosmeticLeft = new Label();
            lblCosmeticRight = new Label();
            lblCosmeticBottom = new Label();
            panel3 = new Panel();
            btnShowEventLog = new HL7IconButton();
            btnRegister = new HL7IconButton();
            lblExpirationDays = new Label();
            tpMain = new TabPage();
            tpRemoteApplicationsList = new TabPage();
            tpDataBase = new TabPage();
            tpMappingSettings = new TabPage();
            tpDICOMState = new TabPage();
            tpDICOMMapping = new TabPage();
            pnlHL7 = new Panel();
            label52 = new Label();
            label18 = new Label();
            txtThisApplicationName = new TextBox();
            label4 = new Label();
            txtThisApplicationFacility = new TextBox();
            label29 = new Label();
            cmbBasicSecurity = new HL7ComboBox();
            label36 = new Label();
            label23 = new Label();
            txtListenerPort = new TextBox();
            label47 = new Label();
            txtMaxMessageLength = new TextBox();
            label11 = new Label();
            txtMLPEnvelopePrefix = new TextBox();
            label10 = new Label();
            txtMLPEnvelopeSuffix = new TextBox();
            label19 = new Label();
            txtSendConnectionTimeout = new TextBox();
            label12 = new Label();
            txtReceiveConnectionTimeout = new TextBox();
            label49 = new Label();
            txtInterconnectionPause = new TextBox();
            chbConnOpened = new CheckBox();
            label22 = new Label();
            txtOutPollSeconds = new TextBox();
            label21 = new Label();
            txtMaxRetries = new TextBox();
            label20 = new Label();
            txtRetryFreq = new TextBox();
            panel2 = new Panel();
            label37 = new Label();
            chbInboundEnabled = new CheckBox();
            chbOutboundEnabled = new CheckBox();
            cbRunDICOMMapping = new CheckBox();
            chbMultipleDestinations = new CheckBox();
            chbSendAcknowledge = new CheckBox();
            chbReceiveAcknowledge = new CheckBox();
            chbUnmapped = new CheckBox();
            chbGetSendingFromIncomingMessage = new CheckBox();
            chbLogFullText = new CheckBox();
            panel1 = new Panel();
            label53 = new Label();
            cbIsIncomingHotFolder = new CheckBox();
            txtIncomingHotFolderPath = new TextBox();
            btnBrowseIncomingHotFolderPath = new HL7IconButton();
            label48 = new Label();
            txtIncomingHotFolderFilter = new TextBox();
            cbIsOutgoingHotFolder = new CheckBox();
            txtOutgoingFolderPath = new TextBox();
            btnBrowseOutgoingFolderPath = new HL7IconButton();
            chbSaveMess = new CheckBox();
            txtPathToSaveFiles = new TextBox();
            btnSelectReceivedFolder = new HL7IconButton();
            dgwRemoteApplicationsList = new HL7Grid();
            label9 = new Label();
            lblCurrentRemAppName = new Label();
            label28 = new Label();
            txtOneRemoteApplicationName = new TextBox();
            label27 = new Label();
            txtOneRemoteApplicationFacility = new TextBox();
            label26 = new Label();
            txtOneRemoteApplicationHost = new TextBox();
            label25 = new Label();
            txtOneRemoteApplicationPort = new TextBox();
            label32 = new Label();
            chbIsApplicationActive = new CheckBox();
            chbIsApplicationDefault = new CheckBox();
            chbIsSend = new CheckBox();
            chbIsReceive = new CheckBox();
            chbOneRemoteApplicationSendAck = new CheckBox();
            chbOneRemoteApplicationReceiveAck = new CheckBox();
            chbOneRemoteApplicationXMLV2 = new CheckBox();
            panel5 = new Panel();
            label33 = new Label();
            chbEnableAppXML = new CheckBox();
            chbUseDefault = new CheckBox();
            label30 = new Label();
            txtAppMappingFile = new TextBox();
            btnBrowseAppMappingFile = new HL7IconButton();
            label31 = new Label();
            cbAppMessageConfiguratuionVersions = new HL7ComboBox();
            button2 = new HL7IconButton();
            button1 = new HL7IconButton();
            label34 = new Label();
            label14 = new Label();
            txtRemApplOutgoingFolderPath = new TextBox();
            btnRemApplBrowseOutgoingFolderPath = new HL7IconButton();
            label35 = new Label();
            btnClearData = new HL7IconButton();
            btnSaveRemoteApplication = new HL7IconButton();
            gbProviders = new GroupBox();
            rbMSSQL = new RadioButton();
            rbMySQL = new RadioButton();
            rbSQLite = new RadioButton();
            label1 = new Label();
            txtConnectionString = new TextBox();
            btnWizard = new HL7IconButton();
            btnCheckConnection = new HL7IconButton();
            btnBuiltIn = new HL7IconButton();
            label51 = new Label();
            label24 = new Label();
            txtQueueTableName = new TextBox();
            btnCheckQueueTableValidity = new HL7IconButton();
            lblQueue = new Label();
            label3 = new Label();
            txtMappingFile = new TextBox();
            btnBrowseMappingFile = new HL7IconButton();
            label13 = new Label();
            cbMessageConfiguratuionVersions = new HL7ComboBox();
            btnOpenMsgRulesInNotepad = new HL7IconButton();
            btnOpenSegDefsInNotepad = new HL7IconButton();
            chbXMLV2 = new CheckBox();
            label50 = new Label();
            txtSegmentSeparator = new TextBox();
            label40 = new Label();
            btnInstallDICOMServer = new HL7IconButton();
            lblWarningSync = new Label();
            pnlDICOMConfig = new Panel();
            label7 = new Label();
            dgvConfigurations = new HL7Grid();
            pnlConfigEdit = new Panel();
            label2 = new Label();
            txtConfKey = new TextBox();
            label5 = new Label();
            txtConfValue = new TextBox();
            label6 = new Label();
            txtConfDescription = new TextBox();
            btnNewConf = new HL7IconButton();
            btnSaveConf = new HL7IconButton();
            label41 = new Label();
            dgvDApps = new HL7Grid();
            pnlDICOMApplicationsEdit = new Panel();
            label46 = new Label();
            label45 = new Label();
            txtAppAlias = new TextBox();
            label44 = new Label();
            txtAppAETitle = new TextBox();
            label43 = new Label();
            txtAppHost = new TextBox();
            label42 = new Label();
            txtAppPort = new TextBox();
            btnEcho = new HL7IconButton();
            btnNewApp = new HL7IconButton();
            btnSaveApp = new HL7IconButton();
            label8 = new Label();
            txtDICOMMappingFile = new TextBox();
            btnGetMappingFiles = new HL7IconButton();
            msMain = new HL7MainMenu();
            toolSaveStripMenuItem = new ToolStripMenuItem();
            startHL7ToolStripMenuItem = new ToolStripMenuItem();
            startDICOMToolStripMenuItem = new ToolStripMenuItem();
            helpToolStripMenuItem = new ToolStripMenuItem();
            aboutHL7SenderToolStripMenuItem = new ToolStripMenuItem();
            registerToolStripMenuItem = new ToolStripMenuItem();
            contextMenu = new ContextMenuStrip(components);
            toolStripMenuItemOpen = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripMenuItemStart = new ToolStripMenuItem();
            toolStripMenuItemStop = new ToolStripMenuItem();
            toolStripMenuItemStartDICOM = new ToolStripMenuItem();
            toolStripMenuItemStopDICOM = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripMenuItemExit = new ToolStripMenuItem();
            tmr = new Timer(components);
            tmrMain = new Timer(components);
            toolTipMain = new ToolTip(components);
            openXMLDialog = new OpenFileDialog();
            openSQLiteDB = new OpenFileDialog();
            fbdBrowseIncomingHotFolder = new FolderBrowserDialog();
            fbdBrowseOutgoungHotFolder = new FolderBrowserDialog();
            fbdStoreMessagesFolder = new FolderBrowserDialog();
            ((ISupportInitialize)(dgwRemoteApplicationsList)).BeginInit();
            ((ISupportInitialize)(dgvConfigurations)).BeginInit();
            ((ISupportInitialize)(dgvDApps)).BeginInit();
            tcMain.SuspendLayout();
            panel3.SuspendLayout();
            tpMain.SuspendLayout();
            tpRemoteApplicationsList.SuspendLayout();
            tpDataBase.SuspendLayout();
            tpMappingSettings.SuspendLayout();
            tpDICOMState.SuspendLayout();
            tpDICOMMapping.SuspendLayout();
            pnlHL7.SuspendLayout();
            panel2.SuspendLayout();
            panel1.SuspendLayout();
            panel5.SuspendLayout();
            gbProviders.SuspendLayout();
            pnlDICOMConfig.SuspendLayout();
            pnlConfigEdit.SuspendLayout();
            pnlDICOMApplicationsEdit.SuspendLayout();
            msMain.SuspendLayout();
            contextMenu.SuspendLayout();
            SuspendLayout();
            // tcMain
            tcMain.Controls.Add(tpMain);
            tcMain.Controls.Add(tpRemoteApplicationsList);
            tcMain.Controls.Add(tpDataBase);
            tcMain.Controls.Add(tpMappingSettings);
            tcMain.Controls.Add(tpDICOMState);
            tcMain.Controls.Add(tpDICOMMapping);
            tcMain.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            tcMain.Location = new Point(4, 28);
            tcMain.Name = "tcMain";
            tcMain.SelectedIndex = 0;
            tcMain.Size = new Size(792, 528);
            tcMain.SelectedIndexChanged += tcMain_SelectedIndexChanged;
            // lblCosmeticTop
            lblCosmeticTop.BackColor = Color.FromArgb(80, 115, 142);
            lblCosmeticTop.Location = new Point(0, 26);
            lblCosmeticTop.Name = "lblCosmeticTop";
            lblCosmeticTop.Size = new Size(800, 2);
            lblCosmeticTop.Text = "";
            // lblCosmeticLeft
            lblCosmeticLeft.BackColor = Color.FromArgb(80, 115, 142);
            lblCosmeticLeft.Location = new Point(0, 26);
            lblCosmeticLeft.Name = "lblCosmeticLeft";
            lblCosmeticLeft.Size = new Size(2, 532);
            lblCosmeticLeft.Text = "";
            // lblCosmeticRight
            lblCosmeticRight.BackColor = Color.FromArgb(80, 115, 142);
            lblCosmeticRight.Location = new Point(798, 26);
            lblCosmeticRight.Name = "lblCosmeticRight";
            lblCosmeticRight.Size = new Size(2, 532);
            lblCosmeticRight.Text = "";
            // lblCosmeticBottom
            lblCosmeticBottom.BackColor = Color.FromArgb(80, 115, 142);
            lblCosmeticBottom.Location = new Point(0, 556);
            lblCosmeticBottom.Name = "lblCosmeticBottom";
            lblCosmeticBottom.Size = new Size(800, 2);
            lblCosmeticBottom.Text = "";
            // panel3
            panel3.Controls.Add(btnShowEventLog);
            panel3.Controls.Add(btnRegister);
            panel3.Controls.Add(lblExpirationDays);
            panel3.Dock = DockStyle.Bottom;
            panel3.Location = new Point(0, 560);
            panel3.Name = "panel3";
            panel3.Size = new Size(800, 40);
            // btnShowEventLog
            btnShowEventLog.Location = new Point(8, 8);
            btnShowEventLog.Name = "btnShowEventLog";
            btnShowEventLog.Size = new Size(100, 24);
            btnShowEventLog.Text = "Event Log";
            btnShowEventLog.UseVisualStyleBackColor = true;
            btnShowEventLog.Click += ShowEventLog;
            // btnRegister
            btnRegister.Location = new Point(116, 8);
            btnRegister.Name = "btnRegister";
            btnRegister.Size = new Size(100, 24);
            btnRegister.Text = "Register";
            btnRegister.UseVisualStyleBackColor = true;
            btnRegister.Click += btnRegister_Click;
            // lblExpirationDays
            lblExpirationDays.ForeColor = Color.Red;
            lblExpirationDays.Location = new Point(230, 12);
            lblExpirationDays.Name = "lblExpirationDays";
            lblExpirationDays.Size = new Size(560, 15);
            lblExpirationDays.Text = "";
            // tpMain
            tpMain.Controls.Add(pnlHL7);
            tpMain.Location = new Point(4, 22);
            tpMain.Name = "tpMain";
            tpMain.Padding = new Padding(3);
            tpMain.Size = new Size(784, 502);
            tpMain.Text = "HL7 Service";
            tpMain.UseVisualStyleBackColor = true;
            // tpRemoteApplicationsList
            tpRemoteApplicationsList.Controls.Add(dgwRemoteApplicationsList);
            tpRemoteApplicationsList.Controls.Add(label9);
            tpRemoteApplicationsList.Controls.Add(lblCurrentRemAppName);
            tpRemoteApplicationsList.Controls.Add(label28);
            tpRemoteApplicationsList.Controls.Add(txtOneRemoteApplicationName);
            tpRemoteApplicationsList.Controls.Add(label27);
            tpRemoteApplicationsList.Controls.Add(txtOneRemoteApplicationFacility);
            tpRemoteApplicationsList.Controls.Add(label26);
            tpRemoteApplicationsList.Controls.Add(txtOneRemoteApplicationHost);
            tpRemoteApplicationsList.Controls.Add(label25);
            tpRemoteApplicationsList.Controls.Add(txtOneRemoteApplicationPort);
            tpRemoteApplicationsList.Controls.Add(label32);
            tpRemoteApplicationsList.Controls.Add(chbIsApplicationActive);
            tpRemoteApplicationsList.Controls.Add(chbIsApplicationDefault);
            tpRemoteApplicationsList.Controls.Add(chbIsSend);
            tpRemoteApplicationsList.Controls.Add(chbIsReceive);
            tpRemoteApplicationsList.Controls.Add(chbOneRemoteApplicationSendAck);
            tpRemoteApplicationsList.Controls.Add(chbOneRemoteApplicationReceiveAck);
            tpRemoteApplicationsList.Controls.Add(chbOneRemoteApplicationXMLV2);
            tpRemoteApplicationsList.Controls.Add(panel5);
            tpRemoteApplicationsList.Controls.Add(label33);
            tpRemoteApplicationsList.Controls.Add(chbEnableAppXML);
            tpRemoteApplicationsList.Controls.Add(chbUseDefault);
            tpRemoteApplicationsList.Controls.Add(label30);
            tpRemoteApplicationsList.Controls.Add(txtAppMappingFile);
            tpRemoteApplicationsList.Controls.Add(btnBrowseAppMappingFile);
            tpRemoteApplicationsList.Controls.Add(label31);
            tpRemoteApplicationsList.Controls.Add(cbAppMessageConfiguratuionVersions);
            tpRemoteApplicationsList.Controls.Add(button2);
            tpRemoteApplicationsList.Controls.Add(button1);
            tpRemoteApplicationsList.Controls.Add(label34);
            tpRemoteApplicationsList.Controls.Add(label14);
            tpRemoteApplicationsList.Controls.Add(txtRemApplOutgoingFolderPath);
            tpRemoteApplicationsList.Controls.Add(btnRemApplBrowseOutgoingFolderPath);
            tpRemoteApplicationsList.Controls.Add(label35);
            tpRemoteApplicationsList.Controls.Add(btnClearData);
            tpRemoteApplicationsList.Controls.Add(btnSaveRemoteApplication);
            tpRemoteApplicationsList.Location = new Point(4, 22);
            tpRemoteApplicationsList.Name = "tpRemoteApplicationsList";
            tpRemoteApplicationsList.Padding = new Padding(3);
            tpRemoteApplicationsList.Size = new Size(784, 502);
            tpRemoteApplicationsList.Text = "Remote Applications";
            tpRemoteApplicationsList.UseVisualStyleBackColor = true;
            // tpDataBase
            tpDataBase.Controls.Add(gbProviders);
            tpDataBase.Controls.Add(label1);
            tpDataBase.Controls.Add(txtConnectionString);
            tpDataBase.Controls.Add(btnWizard);
            tpDataBase.Controls.Add(btnCheckConnection);
            tpDataBase.Controls.Add(btnBuiltIn);
            tpDataBase.Controls.Add(label51);
            tpDataBase.Controls.Add(label24);
            tpDataBase.Controls.Add(txtQueueTableName);
            tpDataBase.Controls.Add(btnCheckQueueTableValidity);
            tpDataBase.Controls.Add(lblQueue);
            tpDataBase.Location = new Point(4, 22);
            tpDataBase.Name = "tpDataBase";
            tpDataBase.Padding = new Padding(3);
            tpDataBase.Size = new Size(784, 502);
            tpDataBase.Text = "Database";
            tpDataBase.UseVisualStyleBackColor = true;
            // tpMappingSettings
            tpMappingSettings.Controls.Add(label3);
            tpMappingSettings.Controls.Add(txtMappingFile);
            tpMappingSettings.Controls.Add(btnBrowseMappingFile);
            tpMappingSettings.Controls.Add(label13);
            tpMappingSettings.Controls.Add(cbMessageConfiguratuionVersions);
            tpMappingSettings.Controls.Add(btnOpenMsgRulesInNotepad);
            tpMappingSettings.Controls.Add(btnOpenSegDefsInNotepad);
            tpMappingSettings.Controls.Add(chbXMLV2);
            tpMappingSettings.Controls.Add(label50);
            tpMappingSettings.Controls.Add(txtSegmentSeparator);
            tpMappingSettings.Location = new Point(4, 22);
            tpMappingSettings.Name = "tpMappingSettings";
            tpMappingSettings.Padding = new Padding(3);
            tpMappingSettings.Size = new Size(784, 502);
            tpMappingSettings.Text = "Mapping Settings";
            tpMappingSettings.UseVisualStyleBackColor = true;
            // tpDICOMState
            tpDICOMState.Controls.Add(label40);
            tpDICOMState.Controls.Add(btnInstallDICOMServer);
            tpDICOMState.Controls.Add(lblWarningSync);
            tpDICOMState.Controls.Add(pnlDICOMConfig);
            tpDICOMState.Location = new Point(4, 22);
            tpDICOMState.Name = "tpDICOMState";
            tpDICOMState.Padding = new Padding(3);
            tpDICOMState.Size = new Size(784, 502);
            tpDICOMState.Text = "DICOM";
            tpDICOMState.UseVisualStyleBackColor = true;
            // tpDICOMMapping
            tpDICOMMapping.Controls.Add(label8);
            tpDICOMMapping.Controls.Add(txtDICOMMappingFile);
            tpDICOMMapping.Controls.Add(btnGetMappingFiles);
            tpDICOMMapping.Location = new Point(4, 22);
            tpDICOMMapping.Name = "tpDICOMMapping";
            tpDICOMMapping.Padding = new Padding(3);
            tpDICOMMapping.Size = new Size(784, 502);
            tpDICOMMapping.Text = "DICOM Mapping";
            tpDICOMMapping.UseVisualStyleBackColor = true;
            // pnlHL7
            pnlHL7.Controls.Add(label52);
            pnlHL7.Controls.Add(label18);
            pnlHL7.Controls.Add(txtThisApplicationName);
            pnlHL7.Controls.Add(label4);
            pnlHL7.Controls.Add(txtThisApplicationFacility);
            pnlHL7.Controls.Add(label29);
            pnlHL7.Controls.Add(cmbBasicSecurity);
            pnlHL7.Controls.Add(label36);
            pnlHL7.Controls.Add(label23);
            pnlHL7.Controls.Add(txtListenerPort);
            pnlHL7.Controls.Add(label47);
            pnlHL7.Controls.Add(txtMaxMessageLength);
            pnlHL7.Controls.Add(label11);
            pnlHL7.Controls.Add(txtMLPEnvelopePrefix);
            pnlHL7.Controls.Add(label10);
            pnlHL7.Controls.Add(txtMLPEnvelopeSuffix);
            pnlHL7.Controls.Add(label19);
            pnlHL7.Controls.Add(txtSendConnectionTimeout);
            pnlHL7.Controls.Add(label12);
            pnlHL7.Controls.Add(txtReceiveConnectionTimeout);
            pnlHL7.Controls.Add(label49);
            pnlHL7.Controls.Add(txtInterconnectionPause);
            pnlHL7.Controls.Add(chbConnOpened);
            pnlHL7.Controls.Add(label22);
            pnlHL7.Controls.Add(txtOutPollSeconds);
            pnlHL7.Controls.Add(label21);
            pnlHL7.Controls.Add(txtMaxRetries);
            pnlHL7.Controls.Add(label20);
            pnlHL7.Controls.Add(txtRetryFreq);
            pnlHL7.Controls.Add(panel2);
            pnlHL7.Controls.Add(label37);
            pnlHL7.Controls.Add(chbInboundEnabled);
            pnlHL7.Controls.Add(chbOutboundEnabled);
            pnlHL7.Controls.Add(cbRunDICOMMapping);
            pnlHL7.Controls.Add(chbMultipleDestinations);
            pnlHL7.Controls.Add(chbSendAcknowledge);
            pnlHL7.Controls.Add(chbReceiveAcknowledge);
            pnlHL7.Controls.Add(chbUnmapped);
            pnlHL7.Controls.Add(chbGetSendingFromIncomingMessage);
            pnlHL7.Controls.Add(chbLogFullText);
            pnlHL7.Controls.Add(panel1);
            pnlHL7.Controls.Add(label53);
            pnlHL7.Controls.Add(cbIsIncomingHotFolder);
            pnlHL7.Controls.Add(txtIncomingHotFolderPath);
            pnlHL7.Controls.Add(btnBrowseIncomingHotFolderPath);
            pnlHL7.Controls.Add(label48);
            pnlHL7.Controls.Add(txtIncomingHotFolderFilter);
            pnlHL7.Controls.Add(cbIsOutgoingHotFolder);
            pnlHL7.Controls.Add(txtOutgoingFolderPath);
            pnlHL7.Controls.Add(btnBrowseOutgoingFolderPath);
            pnlHL7.Controls.Add(chbSaveMess);
            pnlHL7.Controls.Add(txtPathToSaveFiles);
            pnlHL7.Controls.Add(btnSelectReceivedFolder);
            pnlHL7.AutoScroll = true;
            pnlHL7.Dock = DockStyle.Fill;
            pnlHL7.Location = new Point(3, 3);
            pnlHL7.Name = "pnlHL7";
            pnlHL7.Size = new Size(778, 496);
            // label52
            label52.AutoSize = true;
            label52.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label52.Location = new Point(8, 6);
            label52.Name = "label52";
            label52.Text = "Service";
            // label18
            label18.AutoSize = true;
            label18.Location = new Point(8, 26);
            label18.Name = "label18";
            label18.Text = "Application name";
            // txtThisApplicationName
            txtThisApplicationName.Location = new Point(8, 42);
            txtThisApplicationName.Name = "txtThisApplicationName";
            txtThisApplicationName.Size = new Size(170, 20);
            // label4
            label4.AutoSize = true;
            label4.Location = new Point(198, 26);
            label4.Name = "label4";
            label4.Text = "Facility";
            // txtThisApplicationFacility
            txtThisApplicationFacility.Location = new Point(198, 42);
            txtThisApplicationFacility.Name = "txtThisApplicationFacility";
            txtThisApplicationFacility.Size = new Size(170, 20);
            // label29
            label29.AutoSize = true;
            label29.Location = new Point(388, 26);
            label29.Name = "label29";
            label29.Text = "Basic security";
            // cmbBasicSecurity
            cmbBasicSecurity.Items.AddRange(new object[] {
            "None",
            "Validate sending application",
            "Validate receiving application",
            "Validate both"});
            cmbBasicSecurity.Location = new Point(388, 42);
            cmbBasicSecurity.Name = "cmbBasicSecurity";
            cmbBasicSecurity.Size = new Size(170, 21);
            // label36
            label36.AutoSize = true;
            label36.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label36.Location = new Point(8, 72);
            label36.Name = "label36";
            label36.Text = "Connection";
            // label23
            label23.AutoSize = true;
            label23.Location = new Point(8, 92);
            label23.Name = "label23";
            label23.Text = "Listener port";
            // txtListenerPort
            txtListenerPort.Location = new Point(8, 108);
            txtListenerPort.Name = "txtListenerPort";
            txtListenerPort.Size = new Size(170, 20);
            // label47
            label47.AutoSize = true;
            label47.Location = new Point(198, 92);
            label47.Name = "label47";
            label47.Text = "Max. message length";
            // txtMaxMessageLength
            txtMaxMessageLength.Location = new Point(198, 108);
            txtMaxMessageLength.Name = "txtMaxMessageLength";
            txtMaxMessageLength.Size = new Size(170, 20);
            // label11
            label11.AutoSize = true;
            label11.Location = new Point(388, 92);
            label11.Name = "label11";
            label11.Text = "MLP envelope prefix";
            // txtMLPEnvelopePrefix
            txtMLPEnvelopePrefix.Location = new Point(388, 108);
            txtMLPEnvelopePrefix.Name = "txtMLPEnvelopePrefix";
            txtMLPEnvelopePrefix.Size = new Size(170, 20);
            // label10
            label10.AutoSize = true;
            label10.Location = new Point(578, 92);
            label10.Name = "label10";
            label10.Text = "MLP envelope suffix";
            // txtMLPEnvelopeSuffix
            txtMLPEnvelopeSuffix.Location = new Point(578, 108);
            txtMLPEnvelopeSuffix.Name = "txtMLPEnvelopeSuffix";
            txtMLPEnvelopeSuffix.Size = new Size(170, 20);
            // label19
            label19.AutoSize = true;
            label19.Location = new Point(8, 134);
            label19.Name = "label19";
            label19.Text = "Send timeout (ms)";
            // txtSendConnectionTimeout
            txtSendConnectionTimeout.Location = new Point(8, 150);
            txtSendConnectionTimeout.Name = "txtSendConnectionTimeout";
            txtSendConnectionTimeout.Size = new Size(170, 20);
            // label12
            label12.AutoSize = true;
            label12.Location = new Point(198, 134);
            label12.Name = "label12";
            label12.Text = "Receive timeout (ms)";
            // txtReceiveConnectionTimeout
            txtReceiveConnectionTimeout.Location = new Point(198, 150);
            txtReceiveConnectionTimeout.Name = "txtReceiveConnectionTimeout";
            txtReceiveConnectionTimeout.Size = new Size(170, 20);
            // label49
            label49.AutoSize = true;
            label49.Location = new Point(388, 134);
            label49.Name = "label49";
            label49.Text = "Interconnection pause";
            // txtInterconnectionPause
            txtInterconnectionPause.Location = new Point(388, 150);
            txtInterconnectionPause.Name = "txtInterconnectionPause";
            txtInterconnectionPause.Size = new Size(170, 20);
            // chbConnOpened
            chbConnOpened.Location = new Point(578, 150);
            chbConnOpened.Name = "chbConnOpened";
            chbConnOpened.Size = new Size(167, 20);
            chbConnOpened.Text = "Keep connection opened";
            chbConnOpened.UseVisualStyleBackColor = true;
            // label22
            label22.AutoSize = true;
            label22.Location = new Point(8, 176);
            label22.Name = "label22";
            label22.Text = "Outbound poll (seconds)";
            // txtOutPollSeconds
            txtOutPollSeconds.Location = new Point(8, 192);
            txtOutPollSeconds.Name = "txtOutPollSeconds";
            txtOutPollSeconds.Size = new Size(170, 20);
            // label21
            label21.AutoSize = true;
            label21.Location = new Point(198, 176);
            label21.Name = "label21";
            label21.Text = "Max. retries";
            // txtMaxRetries
            txtMaxRetries.Location = new Point(198, 192);
            txtMaxRetries.Name = "txtMaxRetries";
            txtMaxRetries.Size = new Size(170, 20);
            // label20
            label20.AutoSize = true;
            label20.Location = new Point(388, 176);
            label20.Name = "label20";
            label20.Text = "Retry frequency";
            // txtRetryFreq
            txtRetryFreq.Location = new Point(388, 192);
            txtRetryFreq.Name = "txtRetryFreq";
            txtRetryFreq.Size = new Size(170, 20);
            // panel2
            panel2.BackColor = Color.Gray;
            panel2.Location = new Point(8, 222);
            panel2.Name = "panel2";
            panel2.Size = new Size(740, 1);
            // label37
            label37.AutoSize = true;
            label37.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label37.Location = new Point(8, 228);
            label37.Name = "label37";
            label37.Text = "Threads and acknowledge";
            // chbInboundEnabled
            chbInboundEnabled.Location = new Point(8, 246);
            chbInboundEnabled.Name = "chbInboundEnabled";
            chbInboundEnabled.Size = new Size(180, 20);
            chbInboundEnabled.Text = "Inbound enabled";
            chbInboundEnabled.UseVisualStyleBackColor = true;
            // chbOutboundEnabled
            chbOutboundEnabled.Location = new Point(198, 246);
            chbOutboundEnabled.Name = "chbOutboundEnabled";
            chbOutboundEnabled.Size = new Size(180, 20);
            chbOutboundEnabled.Text = "Outbound enabled";
            chbOutboundEnabled.UseVisualStyleBackColor = true;
            // cbRunDICOMMapping
            cbRunDICOMMapping.Location = new Point(388, 246);
            cbRunDICOMMapping.Name = "cbRunDICOMMapping";
            cbRunDICOMMapping.Size = new Size(180, 20);
            cbRunDICOMMapping.Text = "Run DICOM mapping";
            cbRunDICOMMapping.UseVisualStyleBackColor = true;
            // chbMultipleDestinations
            chbMultipleDestinations.Location = new Point(578, 246);
            chbMultipleDestinations.Name = "chbMultipleDestinations";
            chbMultipleDestinations.Size = new Size(180, 20);
            chbMultipleDestinations.Text = "Multiple destinations";
            chbMultipleDestinations.UseVisualStyleBackColor = true;
            // chbSendAcknowledge
            chbSendAcknowledge.Location = new Point(8, 270);
            chbSendAcknowledge.Name = "chbSendAcknowledge";
            chbSendAcknowledge.Size = new Size(180, 20);
            chbSendAcknowledge.Text = "Send acknowledge";
            chbSendAcknowledge.UseVisualStyleBackColor = true;
            // chbReceiveAcknowledge
            chbReceiveAcknowledge.Location = new Point(198, 270);
            chbReceiveAcknowledge.Name = "chbReceiveAcknowledge";
            chbReceiveAcknowledge.Size = new Size(180, 20);
            chbReceiveAcknowledge.Text = "Receive acknowledge";
            chbReceiveAcknowledge.UseVisualStyleBackColor = true;
            // chbUnmapped
            chbUnmapped.Location = new Point(388, 270);
            chbUnmapped.Name = "chbUnmapped";
            chbUnmapped.Size = new Size(180, 20);
            chbUnmapped.Text = "ACK for unmapped messages";
            chbUnmapped.UseVisualStyleBackColor = true;
            // chbGetSendingFromIncomingMessage
            chbGetSendingFromIncomingMessage.Location = new Point(578, 270);
            chbGetSendingFromIncomingMessage.Name = "chbGetSendingFromIncomingMessage";
            chbGetSendingFromIncomingMessage.Size = new Size(190, 20);
            chbGetSendingFromIncomingMessage.Text = "Sending from incoming message";
            chbGetSendingFromIncomingMessage.UseVisualStyleBackColor = true;
            // chbLogFullText
            chbLogFullText.Location = new Point(8, 294);
            chbLogFullText.Name = "chbLogFullText";
            chbLogFullText.Size = new Size(180, 20);
            chbLogFullText.Text = "Log full message text";
            chbLogFullText.UseVisualStyleBackColor = true;
            // panel1
            panel1.BackColor = Color.Gray;
            panel1.Location = new Point(8, 322);
            panel1.Name = "panel1";
            panel1.Size = new Size(740, 1);
            // label53
            label53.AutoSize = true;
            label53.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label53.Location = new Point(8, 328);
            label53.Name = "label53";
            label53.Text = "Hot folders and saved messages";
            // cbIsIncomingHotFolder
            cbIsIncomingHotFolder.Location = new Point(8, 348);
            cbIsIncomingHotFolder.Name = "cbIsIncomingHotFolder";
            cbIsIncomingHotFolder.Size = new Size(180, 20);
            cbIsIncomingHotFolder.Text = "Incoming hot folder";
            cbIsIncomingHotFolder.UseVisualStyleBackColor = true;
            // txtIncomingHotFolderPath
            txtIncomingHotFolderPath.Location = new Point(198, 348);
            txtIncomingHotFolderPath.Name = "txtIncomingHotFolderPath";
            txtIncomingHotFolderPath.Size = new Size(330, 20);
            // btnBrowseIncomingHotFolderPath
            btnBrowseIncomingHotFolderPath.Location = new Point(532, 346);
            btnBrowseIncomingHotFolderPath.Name = "btnBrowseIncomingHotFolderPath";
            btnBrowseIncomingHotFolderPath.Size = new Size(28, 24);
            btnBrowseIncomingHotFolderPath.Text = "...";
            btnBrowseIncomingHotFolderPath.UseVisualStyleBackColor = true;
            btnBrowseIncomingHotFolderPath.Click += btnIncomingBrowseHotFolderPath_Click;
            // label48
            label48.AutoSize = true;
            label48.Location = new Point(572, 351);
            label48.Name = "label48";
            label48.Text = "Filter";
            // txtIncomingHotFolderFilter
            txtIncomingHotFolderFilter.Location = new Point(610, 348);
            txtIncomingHotFolderFilter.Name = "txtIncomingHotFolderFilter";
            txtIncomingHotFolderFilter.Size = new Size(138, 20);
            // cbIsOutgoingHotFolder
            cbIsOutgoingHotFolder.Location = new Point(8, 376);
            cbIsOutgoingHotFolder.Name = "cbIsOutgoingHotFolder";
            cbIsOutgoingHotFolder.Size = new Size(180, 20);
            cbIsOutgoingHotFolder.Text = "Outgoing hot folder";
            cbIsOutgoingHotFolder.UseVisualStyleBackColor = true;
            // txtOutgoingFolderPath
            txtOutgoingFolderPath.Location = new Point(198, 376);
            txtOutgoingFolderPath.Name = "txtOutgoingFolderPath";
            txtOutgoingFolderPath.Size = new Size(330, 20);
            // btnBrowseOutgoingFolderPath
            btnBrowseOutgoingFolderPath.Location = new Point(532, 374);
            btnBrowseOutgoingFolderPath.Name = "btnBrowseOutgoingFolderPath";
            btnBrowseOutgoingFolderPath.Size = new Size(28, 24);
            btnBrowseOutgoingFolderPath.Text = "...";
            btnBrowseOutgoingFolderPath.UseVisualStyleBackColor = true;
            btnBrowseOutgoingFolderPath.Click += btnBrowseOutgoingFolderPath_Click;
            // chbSaveMess
            chbSaveMess.Location = new Point(8, 404);
            chbSaveMess.Name = "chbSaveMess";
            chbSaveMess.Size = new Size(180, 20);
            chbSaveMess.Text = "Save messages";
            chbSaveMess.UseVisualStyleBackColor = true;
            // txtPathToSaveFiles
            txtPathToSaveFiles.Location = new Point(198, 404);
            txtPathToSaveFiles.Name = "txtPathToSaveFiles";
            txtPathToSaveFiles.Size = new Size(330, 20);
            // btnSelectReceivedFolder
            btnSelectReceivedFolder.Location = new Point(532, 402);
            btnSelectReceivedFolder.Name = "btnSelectReceivedFolder";
            btnSelectReceivedFolder.Size = new Size(28, 24);
            btnSelectReceivedFolder.Text = "...";
            btnSelectReceivedFolder.UseVisualStyleBackColor = true;
            btnSelectReceivedFolder.Click += btnSelectReceivedFolder_Click;
            // dgwRemoteApplicationsList
            dgwRemoteApplicationsList.Columns.AddRange(new DataGridViewColumn[] {
            clmDelete,
            clmIsDefault,
            clmIsActive,
            clmApplicationName,
            clmFacility,
            clmHost,
            clmPort,
            clmSend,
            clmReceive});
            dgwRemoteApplicationsList.Location = new Point(8, 8);
            dgwRemoteApplicationsList.Name = "dgwRemoteApplicationsList";
            dgwRemoteApplicationsList.ReadOnly = true;
            dgwRemoteApplicationsList.Size = new Size(764, 170);
            dgwRemoteApplicationsList.SelectionChanged += dgwRemoteApplicationsList_SelectionChanged;
            dgwRemoteApplicationsList.CellContentClick += dgwRemoteApplicationsList_CellContentClick;
            // label9
            label9.AutoSize = true;
            label9.Location = new Point(8, 186);
            label9.Name = "label9";
            label9.Text = "Remote application:";
            // lblCurrentRemAppName
            lblCurrentRemAppName.AutoSize = true;
            lblCurrentRemAppName.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            lblCurrentRemAppName.Location = new Point(130, 186);
            lblCurrentRemAppName.Name = "lblCurrentRemAppName";
            lblCurrentRemAppName.Text = "";
            // label28
            label28.AutoSize = true;
            label28.Location = new Point(8, 206);
            label28.Name = "label28";
            label28.Text = "Application name";
            // txtOneRemoteApplicationName
            txtOneRemoteApplicationName.Location = new Point(8, 222);
            txtOneRemoteApplicationName.Name = "txtOneRemoteApplicationName";
            txtOneRemoteApplicationName.Size = new Size(180, 20);
            // label27
            label27.AutoSize = true;
            label27.Location = new Point(198, 206);
            label27.Name = "label27";
            label27.Text = "Facility";
            // txtOneRemoteApplicationFacility
            txtOneRemoteApplicationFacility.Location = new Point(198, 222);
            txtOneRemoteApplicationFacility.Name = "txtOneRemoteApplicationFacility";
            txtOneRemoteApplicationFacility.Size = new Size(180, 20);
            // label26
            label26.AutoSize = true;
            label26.Location = new Point(388, 206);
            label26.Name = "label26";
            label26.Text = "Host";
            // txtOneRemoteApplicationHost
            txtOneRemoteApplicationHost.Location = new Point(388, 222);
            txtOneRemoteApplicationHost.Name = "txtOneRemoteApplicationHost";
            txtOneRemoteApplicationHost.Size = new Size(180, 20);
            // label25
            label25.AutoSize = true;
            label25.Location = new Point(578, 206);
            label25.Name = "label25";
            label25.Text = "Port";
            // txtOneRemoteApplicationPort
            txtOneRemoteApplicationPort.Location = new Point(578, 222);
            txtOneRemoteApplicationPort.Name = "txtOneRemoteApplicationPort";
            txtOneRemoteApplicationPort.Size = new Size(90, 20);
            // label32
            label32.AutoSize = true;
            label32.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label32.Location = new Point(8, 250);
            label32.Name = "label32";
            label32.Text = "Options";
            // chbIsApplicationActive
            chbIsApplicationActive.Location = new Point(8, 268);
            chbIsApplicationActive.Name = "chbIsApplicationActive";
            chbIsApplicationActive.Size = new Size(90, 20);
            chbIsApplicationActive.Text = "Active";
            chbIsApplicationActive.UseVisualStyleBackColor = true;
            // chbIsApplicationDefault
            chbIsApplicationDefault.Location = new Point(100, 268);
            chbIsApplicationDefault.Name = "chbIsApplicationDefault";
            chbIsApplicationDefault.Size = new Size(90, 20);
            chbIsApplicationDefault.Text = "Default";
            chbIsApplicationDefault.UseVisualStyleBackColor = true;
            // chbIsSend
            chbIsSend.Location = new Point(192, 268);
            chbIsSend.Name = "chbIsSend";
            chbIsSend.Size = new Size(80, 20);
            chbIsSend.Text = "Send";
            chbIsSend.UseVisualStyleBackColor = true;
            // chbIsReceive
            chbIsReceive.Location = new Point(274, 268);
            chbIsReceive.Name = "chbIsReceive";
            chbIsReceive.Size = new Size(90, 20);
            chbIsReceive.Text = "Receive";
            chbIsReceive.UseVisualStyleBackColor = true;
            // chbOneRemoteApplicationSendAck
            chbOneRemoteApplicationSendAck.Location = new Point(366, 268);
            chbOneRemoteApplicationSendAck.Name = "chbOneRemoteApplicationSendAck";
            chbOneRemoteApplicationSendAck.Size = new Size(140, 20);
            chbOneRemoteApplicationSendAck.Text = "Send acknowledge";
            chbOneRemoteApplicationSendAck.UseVisualStyleBackColor = true;
            // chbOneRemoteApplicationReceiveAck
            chbOneRemoteApplicationReceiveAck.Location = new Point(508, 268);
            chbOneRemoteApplicationReceiveAck.Name = "chbOneRemoteApplicationReceiveAck";
            chbOneRemoteApplicationReceiveAck.Size = new Size(150, 20);
            chbOneRemoteApplicationReceiveAck.Text = "Receive acknowledge";
            chbOneRemoteApplicationReceiveAck.UseVisualStyleBackColor = true;
            // chbOneRemoteApplicationXMLV2
            chbOneRemoteApplicationXMLV2.Location = new Point(660, 268);
            chbOneRemoteApplicationXMLV2.Name = "chbOneRemoteApplicationXMLV2";
            chbOneRemoteApplicationXMLV2.Size = new Size(90, 20);
            chbOneRemoteApplicationXMLV2.Text = "XML V2";
            chbOneRemoteApplicationXMLV2.UseVisualStyleBackColor = true;
            // panel5
            panel5.BackColor = Color.Gray;
            panel5.Location = new Point(8, 296);
            panel5.Name = "panel5";
            panel5.Size = new Size(764, 1);
            // label33
            label33.AutoSize = true;
            label33.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label33.Location = new Point(8, 302);
            label33.Name = "label33";
            label33.Text = "Specific mapping";
            // chbEnableAppXML
            chbEnableAppXML.Location = new Point(8, 320);
            chbEnableAppXML.Name = "chbEnableAppXML";
            chbEnableAppXML.Size = new Size(180, 20);
            chbEnableAppXML.Text = "Enable specific XML";
            chbEnableAppXML.UseVisualStyleBackColor = true;
            chbEnableAppXML.CheckedChanged += chbEnableAppXML_CheckedChanged;
            // chbUseDefault
            chbUseDefault.Location = new Point(198, 320);
            chbUseDefault.Name = "chbUseDefault";
            chbUseDefault.Size = new Size(260, 20);
            chbUseDefault.Text = "Use default when rule not found";
            chbUseDefault.UseVisualStyleBackColor = true;
            // label30
            label30.AutoSize = true;
            label30.Location = new Point(8, 346);
            label30.Name = "label30";
            label30.Text = "Application mapping file";
            // txtAppMappingFile
            txtAppMappingFile.Location = new Point(8, 362);
            txtAppMappingFile.Name = "txtAppMappingFile";
            txtAppMappingFile.Size = new Size(330, 20);
            // btnBrowseAppMappingFile
            btnBrowseAppMappingFile.Location = new Point(342, 360);
            btnBrowseAppMappingFile.Name = "btnBrowseAppMappingFile";
            btnBrowseAppMappingFile.Size = new Size(28, 24);
            btnBrowseAppMappingFile.Text = "...";
            btnBrowseAppMappingFile.UseVisualStyleBackColor = true;
            btnBrowseAppMappingFile.Click += btnBrowseAppMappingFile_Click;
            // label31
            label31.AutoSize = true;
            label31.Location = new Point(388, 346);
            label31.Name = "label31";
            label31.Text = "Message configuration version";
            // cbAppMessageConfiguratuionVersions
            cbAppMessageConfiguratuionVersions.Location = new Point(388, 362);
            cbAppMessageConfiguratuionVersions.Name = "cbAppMessageConfiguratuionVersions";
            cbAppMessageConfiguratuionVersions.Size = new Size(120, 21);
            // button2
            button2.Location = new Point(516, 360);
            button2.Name = "button2";
            button2.Size = new Size(80, 24);
            button2.Text = "msgRules";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // button1
            button1.Location = new Point(600, 360);
            button1.Name = "button1";
            button1.Size = new Size(80, 24);
            button1.Text = "segDefs";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // label34
            label34.AutoSize = true;
            label34.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label34.Location = new Point(8, 392);
            label34.Name = "label34";
            label34.Text = "Outgoing hot folder";
            // label14
            label14.AutoSize = true;
            label14.Location = new Point(8, 410);
            label14.Name = "label14";
            label14.Text = "Output folder";
            // txtRemApplOutgoingFolderPath
            txtRemApplOutgoingFolderPath.Location = new Point(8, 426);
            txtRemApplOutgoingFolderPath.Name = "txtRemApplOutgoingFolderPath";
            txtRemApplOutgoingFolderPath.Size = new Size(330, 20);
            // btnRemApplBrowseOutgoingFolderPath
            btnRemApplBrowseOutgoingFolderPath.Location = new Point(342, 424);
            btnRemApplBrowseOutgoingFolderPath.Name = "btnRemApplBrowseOutgoingFolderPath";
            btnRemApplBrowseOutgoingFolderPath.Size = new Size(28, 24);
            btnRemApplBrowseOutgoingFolderPath.Text = "...";
            btnRemApplBrowseOutgoingFolderPath.UseVisualStyleBackColor = true;
            btnRemApplBrowseOutgoingFolderPath.Click += btnRemApplBrowseOutgoingFolderPath_Click;
            // label35
            label35.AutoSize = true;
            label35.Location = new Point(388, 410);
            label35.Name = "label35";
            label35.Text = "Required: application name, facility, host and port";
            // btnClearData
            btnClearData.Location = new Point(462, 460);
            btnClearData.Name = "btnClearData";
            btnClearData.Size = new Size(150, 24);
            btnClearData.Text = "New application";
            btnClearData.UseVisualStyleBackColor = true;
            btnClearData.Click += btnClearData_Click;
            // btnSaveRemoteApplication
            btnSaveRemoteApplication.Location = new Point(620, 460);
            btnSaveRemoteApplication.Name = "btnSaveRemoteApplication";
            btnSaveRemoteApplication.Size = new Size(150, 24);
            btnSaveRemoteApplication.Text = "Insert application";
            btnSaveRemoteApplication.UseVisualStyleBackColor = true;
            btnSaveRemoteApplication.Click += btnSaveRemoteApplication_Click;
            // gbProviders
            gbProviders.Controls.Add(rbMSSQL);
            gbProviders.Controls.Add(rbMySQL);
            gbProviders.Controls.Add(rbSQLite);
            gbProviders.Location = new Point(8, 8);
            gbProviders.Name = "gbProviders";
            gbProviders.Size = new Size(380, 50);
            gbProviders.Text = "Provider";
            // rbMSSQL
            rbMSSQL.Location = new Point(12, 20);
            rbMSSQL.Name = "rbMSSQL";
            rbMSSQL.Size = new Size(100, 20);
            rbMSSQL.Tag = "System.Data.SqlClient";
            rbMSSQL.Text = "MSSQL";
            rbMSSQL.UseVisualStyleBackColor = true;
            rbMSSQL.Click += rbMSSQL_Click;
            // rbMySQL
            rbMySQL.Location = new Point(132, 20);
            rbMySQL.Name = "rbMySQL";
            rbMySQL.Size = new Size(100, 20);
            rbMySQL.Tag = "mysql";
            rbMySQL.Text = "MySQL";
            rbMySQL.UseVisualStyleBackColor = true;
            rbMySQL.Click += rbMySQL_Click;
            // rbSQLite
            rbSQLite.Location = new Point(252, 20);
            rbSQLite.Name = "rbSQLite";
            rbSQLite.Size = new Size(100, 20);
            rbSQLite.Tag = "SQLite";
            rbSQLite.Text = "SQLite";
            rbSQLite.UseVisualStyleBackColor = true;
            rbSQLite.Click += rbSQLite_Click;
            // label1
            label1.AutoSize = true;
            label1.Location = new Point(8, 68);
            label1.Name = "label1";
            label1.Text = "Connection string";
            // txtConnectionString
            txtConnectionString.Location = new Point(8, 84);
            txtConnectionString.Multiline = true;
            txtConnectionString.Name = "txtConnectionString";
            txtConnectionString.Size = new Size(764, 60);
            // btnWizard
            btnWizard.Location = new Point(8, 152);
            btnWizard.Name = "btnWizard";
            btnWizard.Size = new Size(150, 24);
            btnWizard.Text = "Connection Wizard";
            btnWizard.UseVisualStyleBackColor = true;
            btnWizard.Click += btnWizard_Click;
            // btnCheckConnection
            btnCheckConnection.Location = new Point(166, 152);
            btnCheckConnection.Name = "btnCheckConnection";
            btnCheckConnection.Size = new Size(150, 24);
            btnCheckConnection.Text = "Check connection";
            btnCheckConnection.UseVisualStyleBackColor = true;
            btnCheckConnection.Click += btnCheckConnection_Click;
            // btnBuiltIn
            btnBuiltIn.Location = new Point(324, 152);
            btnBuiltIn.Name = "btnBuiltIn";
            btnBuiltIn.Size = new Size(150, 24);
            btnBuiltIn.Text = "Built-in database";
            btnBuiltIn.UseVisualStyleBackColor = true;
            btnBuiltIn.Click += btnBuiltIn_Click;
            // label51
            label51.AutoSize = true;
            label51.Location = new Point(8, 184);
            label51.Name = "label51";
            label51.Text = "The connection string is saved into the configs of all programs and DicomServer.ini";
            // label24
            label24.AutoSize = true;
            label24.Location = new Point(8, 212);
            label24.Name = "label24";
            label24.Text = "Queue table name";
            // txtQueueTableName
            txtQueueTableName.Location = new Point(8, 228);
            txtQueueTableName.Name = "txtQueueTableName";
            txtQueueTableName.Size = new Size(200, 20);
            // btnCheckQueueTableValidity
            btnCheckQueueTableValidity.Location = new Point(216, 226);
            btnCheckQueueTableValidity.Name = "btnCheckQueueTableValidity";
            btnCheckQueueTableValidity.Size = new Size(150, 24);
            btnCheckQueueTableValidity.Text = "Check queue table";
            btnCheckQueueTableValidity.UseVisualStyleBackColor = true;
            btnCheckQueueTableValidity.Click += btnCheckQueueTableValidity_Click;
            // lblQueue
            lblQueue.Cursor = Cursors.Hand;
            lblQueue.ForeColor = Color.White;
            lblQueue.Location = new Point(8, 260);
            lblQueue.Name = "lblQueue";
            lblQueue.Size = new Size(500, 20);
            lblQueue.Text = "";
            lblQueue.TextAlign = ContentAlignment.MiddleLeft;
            lblQueue.Visible = false;
            lblQueue.Click += lblQueue_Click;
            // label3
            label3.AutoSize = true;
            label3.Location = new Point(8, 10);
            label3.Name = "label3";
            label3.Text = "Mapping file";
            // txtMappingFile
            txtMappingFile.Location = new Point(8, 26);
            txtMappingFile.Name = "txtMappingFile";
            txtMappingFile.Size = new Size(400, 20);
            // btnBrowseMappingFile
            btnBrowseMappingFile.Location = new Point(412, 24);
            btnBrowseMappingFile.Name = "btnBrowseMappingFile";
            btnBrowseMappingFile.Size = new Size(28, 24);
            btnBrowseMappingFile.Text = "...";
            btnBrowseMappingFile.UseVisualStyleBackColor = true;
            btnBrowseMappingFile.Click += btnBrowseMappingFile_Click;
            // label13
            label13.AutoSize = true;
            label13.Location = new Point(8, 58);
            label13.Name = "label13";
            label13.Text = "Message configuration version";
            // cbMessageConfiguratuionVersions
            cbMessageConfiguratuionVersions.Location = new Point(8, 74);
            cbMessageConfiguratuionVersions.Name = "cbMessageConfiguratuionVersions";
            cbMessageConfiguratuionVersions.Size = new Size(120, 21);
            // btnOpenMsgRulesInNotepad
            btnOpenMsgRulesInNotepad.Location = new Point(136, 72);
            btnOpenMsgRulesInNotepad.Name = "btnOpenMsgRulesInNotepad";
            btnOpenMsgRulesInNotepad.Size = new Size(80, 24);
            btnOpenMsgRulesInNotepad.Text = "msgRules";
            btnOpenMsgRulesInNotepad.UseVisualStyleBackColor = true;
            btnOpenMsgRulesInNotepad.Click += btnOpenInNotepad_Click;
            // btnOpenSegDefsInNotepad
            btnOpenSegDefsInNotepad.Location = new Point(220, 72);
            btnOpenSegDefsInNotepad.Name = "btnOpenSegDefsInNotepad";
            btnOpenSegDefsInNotepad.Size = new Size(80, 24);
            btnOpenSegDefsInNotepad.Text = "segDefs";
            btnOpenSegDefsInNotepad.UseVisualStyleBackColor = true;
            btnOpenSegDefsInNotepad.Click += btnOpenSegDefsInNotepad_Click;
            // chbXMLV2
            chbXMLV2.Location = new Point(8, 106);
            chbXMLV2.Name = "chbXMLV2";
            chbXMLV2.Size = new Size(120, 20);
            chbXMLV2.Text = "XML V2";
            chbXMLV2.UseVisualStyleBackColor = true;
            // label50
            label50.AutoSize = true;
            label50.Location = new Point(8, 136);
            label50.Name = "label50";
            label50.Text = "Segment separator";
            // txtSegmentSeparator
            txtSegmentSeparator.Location = new Point(8, 152);
            txtSegmentSeparator.Name = "txtSegmentSeparator";
            txtSegmentSeparator.Size = new Size(150, 20);
            // label40
            label40.AutoSize = true;
            label40.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label40.Location = new Point(8, 12);
            label40.Name = "label40";
            label40.Text = "DICOM server";
            // btnInstallDICOMServer
            btnInstallDICOMServer.Location = new Point(100, 8);
            btnInstallDICOMServer.Name = "btnInstallDICOMServer";
            btnInstallDICOMServer.Size = new Size(170, 24);
            btnInstallDICOMServer.Text = "Install DICOM server";
            btnInstallDICOMServer.UseVisualStyleBackColor = true;
            btnInstallDICOMServer.Visible = false;
            btnInstallDICOMServer.Click += btnInstallDICOMServer_Click;
            // lblWarningSync
            lblWarningSync.AutoSize = true;
            lblWarningSync.ForeColor = Color.Red;
            lblWarningSync.Location = new Point(280, 12);
            lblWarningSync.Name = "lblWarningSync";
            lblWarningSync.Text = "Dicom server DB is not synchronized with HL7 applications!";
            lblWarningSync.Visible = false;
            // pnlDICOMConfig
            pnlDICOMConfig.Controls.Add(label7);
            pnlDICOMConfig.Controls.Add(dgvConfigurations);
            pnlDICOMConfig.Controls.Add(pnlConfigEdit);
            pnlDICOMConfig.Controls.Add(label41);
            pnlDICOMConfig.Controls.Add(dgvDApps);
            pnlDICOMConfig.Controls.Add(pnlDICOMApplicationsEdit);
            pnlDICOMConfig.Location = new Point(8, 36);
            pnlDICOMConfig.Name = "pnlDICOMConfig";
            pnlDICOMConfig.Size = new Size(768, 460);
            // label7
            label7.AutoSize = true;
            label7.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label7.Location = new Point(0, 0);
            label7.Name = "label7";
            label7.Text = "Configuration";
            // dgvConfigurations
            dgvConfigurations.Columns.AddRange(new DataGridViewColumn[] {
            clmDeleteConf,
            clmConfKey,
            clmConfValue,
            clmConfDescription});
            dgvConfigurations.Location = new Point(0, 18);
            dgvConfigurations.Name = "dgvConfigurations";
            dgvConfigurations.ReadOnly = true;
            dgvConfigurations.Size = new Size(378, 260);
            dgvConfigurations.CellClick += dgvConfigurations_CellClick;
            dgvConfigurations.CellContentClick += dgvConfigurations_CellContentClick;
            // pnlConfigEdit
            pnlConfigEdit.Controls.Add(label2);
            pnlConfigEdit.Controls.Add(txtConfKey);
            pnlConfigEdit.Controls.Add(label5);
            pnlConfigEdit.Controls.Add(txtConfValue);
            pnlConfigEdit.Controls.Add(label6);
            pnlConfigEdit.Controls.Add(txtConfDescription);
            pnlConfigEdit.Controls.Add(btnNewConf);
            pnlConfigEdit.Controls.Add(btnSaveConf);
            pnlConfigEdit.Location = new Point(0, 284);
            pnlConfigEdit.Name = "pnlConfigEdit";
            pnlConfigEdit.Size = new Size(378, 170);
            // label2
            label2.AutoSize = true;
            label2.Location = new Point(0, 4);
            label2.Name = "label2";
            label2.Text = "Key";
            // txtConfKey
            txtConfKey.Location = new Point(90, 0);
            txtConfKey.Name = "txtConfKey";
            txtConfKey.Size = new Size(280, 20);
            // label5
            label5.AutoSize = true;
            label5.Location = new Point(0, 32);
            label5.Name = "label5";
            label5.Text = "Value";
            // txtConfValue
            txtConfValue.Location = new Point(90, 28);
            txtConfValue.Name = "txtConfValue";
            txtConfValue.Size = new Size(280, 20);
            // label6
            label6.AutoSize = true;
            label6.Location = new Point(0, 60);
            label6.Name = "label6";
            label6.Text = "Description";
            // txtConfDescription
            txtConfDescription.Location = new Point(90, 56);
            txtConfDescription.Name = "txtConfDescription";
            txtConfDescription.Size = new Size(280, 20);
            // btnNewConf
            btnNewConf.Location = new Point(200, 86);
            btnNewConf.Name = "btnNewConf";
            btnNewConf.Size = new Size(80, 24);
            btnNewConf.Text = "New";
            btnNewConf.UseVisualStyleBackColor = true;
            btnNewConf.Click += btnNewConf_Click;
            // btnSaveConf
            btnSaveConf.Location = new Point(290, 86);
            btnSaveConf.Name = "btnSaveConf";
            btnSaveConf.Size = new Size(80, 24);
            btnSaveConf.Text = "Add";
            btnSaveConf.UseVisualStyleBackColor = true;
            btnSaveConf.Click += btnSaveConf_Click;
            // label41
            label41.AutoSize = true;
            label41.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label41.Location = new Point(390, 0);
            label41.Name = "label41";
            label41.Text = "DICOM applications";
            // dgvDApps
            dgvDApps.Columns.AddRange(new DataGridViewColumn[] {
            clmDeleteApp,
            clmAppID,
            clmAlias,
            clmAETitle,
            clmDAHost,
            clmDAPort});
            dgvDApps.Location = new Point(390, 18);
            dgvDApps.Name = "dgvDApps";
            dgvDApps.ReadOnly = true;
            dgvDApps.Size = new Size(378, 260);
            dgvDApps.CellClick += dgvDApps_CellClick;
            dgvDApps.CellContentClick += dgvDApps_CellContentClick;
            // pnlDICOMApplicationsEdit
            pnlDICOMApplicationsEdit.Controls.Add(label46);
            pnlDICOMApplicationsEdit.Controls.Add(label45);
            pnlDICOMApplicationsEdit.Controls.Add(txtAppAlias);
            pnlDICOMApplicationsEdit.Controls.Add(label44);
            pnlDICOMApplicationsEdit.Controls.Add(txtAppAETitle);
            pnlDICOMApplicationsEdit.Controls.Add(label43);
            pnlDICOMApplicationsEdit.Controls.Add(txtAppHost);
            pnlDICOMApplicationsEdit.Controls.Add(label42);
            pnlDICOMApplicationsEdit.Controls.Add(txtAppPort);
            pnlDICOMApplicationsEdit.Controls.Add(btnEcho);
            pnlDICOMApplicationsEdit.Controls.Add(btnNewApp);
            pnlDICOMApplicationsEdit.Controls.Add(btnSaveApp);
            pnlDICOMApplicationsEdit.Location = new Point(390, 284);
            pnlDICOMApplicationsEdit.Name = "pnlDICOMApplicationsEdit";
            pnlDICOMApplicationsEdit.Size = new Size(378, 170);
            // label46
            label46.AutoSize = true;
            label46.Font = new Font("Arial", 8.25F, FontStyle.Bold);
            label46.Location = new Point(0, 4);
            label46.Name = "label46";
            label46.Text = "Application";
            // label45
            label45.AutoSize = true;
            label45.Location = new Point(0, 28);
            label45.Name = "label45";
            label45.Text = "Alias";
            // txtAppAlias
            txtAppAlias.Location = new Point(90, 24);
            txtAppAlias.Name = "txtAppAlias";
            txtAppAlias.Size = new Size(280, 20);
            txtAppAlias.TextChanged += txtDICOMAppTextChanged;
            // label44
            label44.AutoSize = true;
            label44.Location = new Point(0, 56);
            label44.Name = "label44";
            label44.Text = "AE title";
            // txtAppAETitle
            txtAppAETitle.Location = new Point(90, 52);
            txtAppAETitle.Name = "txtAppAETitle";
            txtAppAETitle.Size = new Size(280, 20);
            txtAppAETitle.TextChanged += txtDICOMAppTextChanged;
            // label43
            label43.AutoSize = true;
            label43.Location = new Point(0, 84);
            label43.Name = "label43";
            label43.Text = "Host";
            // txtAppHost
            txtAppHost.Location = new Point(90, 80);
            txtAppHost.Name = "txtAppHost";
            txtAppHost.Size = new Size(280, 20);
            txtAppHost.TextChanged += txtDICOMAppTextChanged;
            // label42
            label42.AutoSize = true;
            label42.Location = new Point(0, 112);
            label42.Name = "label42";
            label42.Text = "Port";
            // txtAppPort
            txtAppPort.Location = new Point(90, 108);
            txtAppPort.Name = "txtAppPort";
            txtAppPort.Size = new Size(280, 20);
            txtAppPort.TextChanged += txtDICOMAppTextChanged;
            // btnEcho
            btnEcho.Location = new Point(110, 140);
            btnEcho.Name = "btnEcho";
            btnEcho.Size = new Size(80, 24);
            btnEcho.Text = "Echo";
            btnEcho.UseVisualStyleBackColor = true;
            btnEcho.Click += btnEcho_Click;
            // btnNewApp
            btnNewApp.Location = new Point(200, 140);
            btnNewApp.Name = "btnNewApp";
            btnNewApp.Size = new Size(80, 24);
            btnNewApp.Text = "New";
            btnNewApp.UseVisualStyleBackColor = true;
            btnNewApp.Click += btnNewApp_Click;
            // btnSaveApp
            btnSaveApp.Location = new Point(290, 140);
            btnSaveApp.Name = "btnSaveApp";
            btnSaveApp.Size = new Size(80, 24);
            btnSaveApp.Text = "Add";
            btnSaveApp.UseVisualStyleBackColor = true;
            btnSaveApp.Click += btnSaveApp_Click;
            // label8
            label8.AutoSize = true;
            label8.Location = new Point(8, 10);
            label8.Name = "label8";
            label8.Text = "DICOM mapping file";
            // txtDICOMMappingFile
            txtDICOMMappingFile.Location = new Point(8, 26);
            txtDICOMMappingFile.Name = "txtDICOMMappingFile";
            txtDICOMMappingFile.Size = new Size(400, 20);
            // btnGetMappingFiles
            btnGetMappingFiles.Location = new Point(412, 24);
            btnGetMappingFiles.Name = "btnGetMappingFiles";
            btnGetMappingFiles.Size = new Size(28, 24);
            btnGetMappingFiles.Text = "...";
            btnGetMappingFiles.UseVisualStyleBackColor = true;
            btnGetMappingFiles.Click += btnGetMappingFiles_Click;
            // clmDelete
            clmDelete.HeaderText = "";
            clmDelete.Name = "clmDelete";
            clmDelete.Width = 24;
            // clmIsDefault
            clmIsDefault.DataPropertyName = "IsDefault";
            clmIsDefault.HeaderText = "Default";
            clmIsDefault.Name = "clmIsDefault";
            clmIsDefault.Width = 50;
            // clmIsActive
            clmIsActive.DataPropertyName = "IsActive";
            clmIsActive.HeaderText = "Active";
            clmIsActive.Name = "clmIsActive";
            clmIsActive.Width = 50;
            // clmApplicationName
            clmApplicationName.DataPropertyName = "RemoteApplicationName";
            clmApplicationName.HeaderText = "Application";
            clmApplicationName.Name = "clmApplicationName";
            clmApplicationName.Width = 150;
            // clmFacility
            clmFacility.DataPropertyName = "RemoteApplicationFacility";
            clmFacility.HeaderText = "Facility";
            clmFacility.Name = "clmFacility";
            clmFacility.Width = 120;
            // clmHost
            clmHost.DataPropertyName = "RemoteApplicationHostName";
            clmHost.HeaderText = "Host";
            clmHost.Name = "clmHost";
            clmHost.Width = 150;
            // clmPort
            clmPort.DataPropertyName = "RemoteApplicationPort";
            clmPort.HeaderText = "Port";
            clmPort.Name = "clmPort";
            clmPort.Width = 70;
            // clmSend
            clmSend.DataPropertyName = "Send";
            clmSend.HeaderText = "Send";
            clmSend.Name = "clmSend";
            clmSend.Width = 50;
            // clmReceive
            clmReceive.DataPropertyName = "Receive";
            clmReceive.HeaderText = "Receive";
            clmReceive.Name = "clmReceive";
            clmReceive.Width = 55;
            // clmDeleteConf
            clmDeleteConf.HeaderText = "";
            clmDeleteConf.Name = "clmDeleteConf";
            clmDeleteConf.Width = 24;
            // clmConfKey
            clmConfKey.DataPropertyName = "Key";
            clmConfKey.HeaderText = "Key";
            clmConfKey.Name = "clmConfKey";
            clmConfKey.Width = 110;
            // clmConfValue
            clmConfValue.DataPropertyName = "Value";
            clmConfValue.HeaderText = "Value";
            clmConfValue.Name = "clmConfValue";
            clmConfValue.Width = 110;
            // clmConfDescription
            clmConfDescription.DataPropertyName = "Description";
            clmConfDescription.HeaderText = "Description";
            clmConfDescription.Name = "clmConfDescription";
            clmConfDescription.Width = 130;
            // clmDeleteApp
            clmDeleteApp.HeaderText = "";
            clmDeleteApp.Name = "clmDeleteApp";
            clmDeleteApp.Width = 24;
            // clmAppID
            clmAppID.DataPropertyName = "id";
            clmAppID.HeaderText = "ID";
            clmAppID.Name = "clmAppID";
            clmAppID.Width = 40;
            // clmAlias
            clmAlias.DataPropertyName = "alias";
            clmAlias.HeaderText = "Alias";
            clmAlias.Name = "clmAlias";
            clmAlias.Width = 80;
            // clmAETitle
            clmAETitle.DataPropertyName = "ae_title";
            clmAETitle.HeaderText = "AE title";
            clmAETitle.Name = "clmAETitle";
            clmAETitle.Width = 90;
            // clmDAHost
            clmDAHost.DataPropertyName = "host";
            clmDAHost.HeaderText = "Host";
            clmDAHost.Name = "clmDAHost";
            clmDAHost.Width = 90;
            // clmDAPort
            clmDAPort.DataPropertyName = "port";
            clmDAPort.HeaderText = "Port";
            clmDAPort.Name = "clmDAPort";
            clmDAPort.Width = 50;
            // msMain
            msMain.BackColor = Color.FromArgb(9, 40, 68);
            msMain.Items.AddRange(new ToolStripItem[] {
            toolSaveStripMenuItem,
            startHL7ToolStripMenuItem,
            startDICOMToolStripMenuItem,
            helpToolStripMenuItem});
            msMain.Location = new Point(0, 0);
            msMain.Name = "msMain";
            msMain.Size = new Size(800, 24);
            msMain.Text = "msMain";
            // toolSaveStripMenuItem
            toolSaveStripMenuItem.ForeColor = Color.White;
            toolSaveStripMenuItem.Name = "toolSaveStripMenuItem";
            toolSaveStripMenuItem.Text = "Save";
            toolSaveStripMenuItem.Click += toolSaveStripMenuItem_Click;
            // startHL7ToolStripMenuItem
            startHL7ToolStripMenuItem.ForeColor = Color.White;
            startHL7ToolStripMenuItem.Name = "startHL7ToolStripMenuItem";
            startHL7ToolStripMenuItem.Text = "Start HL7 Service";
            startHL7ToolStripMenuItem.Click += startHL7ToolStripMenuItem_Click;
            // startDICOMToolStripMenuItem
            startDICOMToolStripMenuItem.ForeColor = Color.White;
            startDICOMToolStripMenuItem.Name = "startDICOMToolStripMenuItem";
            startDICOMToolStripMenuItem.Text = "Start DICOM Service";
            startDICOMToolStripMenuItem.Click += startDICOMToolStripMenuItem_Click;
            // helpToolStripMenuItem
            helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            aboutHL7SenderToolStripMenuItem,
            registerToolStripMenuItem});
            helpToolStripMenuItem.ForeColor = Color.White;
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.Text = "Help";
            // aboutHL7SenderToolStripMenuItem
            aboutHL7SenderToolStripMenuItem.Name = "aboutHL7SenderToolStripMenuItem";
            aboutHL7SenderToolStripMenuItem.Text = "About";
            aboutHL7SenderToolStripMenuItem.Click += aboutHL7SenderToolStripMenuItem_Click;
            // registerToolStripMenuItem
            registerToolStripMenuItem.Name = "registerToolStripMenuItem";
            registerToolStripMenuItem.Text = "Register";
            registerToolStripMenuItem.Click += registerToolStripMenuItem_Click;
            // contextMenu
            contextMenu.Items.AddRange(new ToolStripItem[] {
            toolStripMenuItemOpen,
            toolStripSeparator1,
            toolStripMenuItemStart,
            toolStripMenuItemStop,
            toolStripMenuItemStartDICOM,
            toolStripMenuItemStopDICOM,
            toolStripSeparator2,
            toolStripMenuItemExit});
            contextMenu.Name = "contextMenu";
            contextMenu.Size = new Size(180, 148);
            contextMenu.ItemClicked += contextMenu_ItemClicked;
            // toolStripMenuItemOpen
            toolStripMenuItemOpen.Name = "toolStripMenuItemOpen";
            toolStripMenuItemOpen.Text = "Open";
            // toolStripSeparator1
            toolStripSeparator1.Name = "toolStripSeparator1";
            // toolStripMenuItemStart
            toolStripMenuItemStart.Name = "toolStripMenuItemStart";
            toolStripMenuItemStart.Text = "Start HL7 Service";
            // toolStripMenuItemStop
            toolStripMenuItemStop.Name = "toolStripMenuItemStop";
            toolStripMenuItemStop.Text = "Stop HL7 Service";
            // toolStripMenuItemStartDICOM
            toolStripMenuItemStartDICOM.Name = "toolStripMenuItemStartDICOM";
            toolStripMenuItemStartDICOM.Text = "Start DICOM Service";
            // toolStripMenuItemStopDICOM
            toolStripMenuItemStopDICOM.Name = "toolStripMenuItemStopDICOM";
            toolStripMenuItemStopDICOM.Text = "Stop DICOM Service";
            // toolStripSeparator2
            toolStripSeparator2.Name = "toolStripSeparator2";
            // toolStripMenuItemExit
            toolStripMenuItemExit.Name = "toolStripMenuItemExit";
            toolStripMenuItemExit.Text = "Exit";
            // tmr
            tmr.Interval = 1000;
            tmr.Tick += tmr_Tick;
            // tmrMain
            tmrMain.Interval = 2000;
            tmrMain.Tick += tmrMain_Tick;
            // openXMLDialog
            openXMLDialog.Filter = "Mapping files (*.hl7kit;*.xml)|*.hl7kit;*.xml|All files (*.*)|*.*";
            // openSQLiteDB
            openSQLiteDB.Filter = "SQLite database (*.db)|*.db|All files (*.*)|*.*";
            // MainForm
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 600);
            Controls.Add(tcMain);
            Controls.Add(lblCosmeticTop);
            Controls.Add(lblCosmeticLeft);
            Controls.Add(lblCosmeticRight);
            Controls.Add(lblCosmeticBottom);
            Controls.Add(panel3);
            Controls.Add(msMain);
            Icon = Properties.Resources.settings;
            MainMenuStrip = msMain;
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "HL7 Service Configuration";
            FormClosing += MainForm_FormClosing;
            FormClosed += MainForm_FormClosed;
            Load += MainForm_Load;
            Resize += MainForm_Resize;
            MouseDown += MouseDownPrc;
            MouseMove += MouseMovePrc;
            MouseUp += MouseUpPrc;
            ((ISupportInitialize)(dgwRemoteApplicationsList)).EndInit();
            ((ISupportInitialize)(dgvConfigurations)).EndInit();
            ((ISupportInitialize)(dgvDApps)).EndInit();
            pnlDICOMApplicationsEdit.ResumeLayout(false);
            pnlConfigEdit.ResumeLayout(false);
            pnlDICOMConfig.ResumeLayout(false);
            gbProviders.ResumeLayout(false);
            panel5.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            pnlHL7.ResumeLayout(false);
            tpDICOMMapping.ResumeLayout(false);
            tpDICOMState.ResumeLayout(false);
            tpMappingSettings.ResumeLayout(false);
            tpDataBase.ResumeLayout(false);
            tpRemoteApplicationsList.ResumeLayout(false);
            tpMain.ResumeLayout(false);
            panel3.ResumeLayout(false);
            tcMain.ResumeLayout(false);
            msMain.ResumeLayout(false);
            contextMenu.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
