namespace HL7Receiver
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                _notifyicon.Dispose();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.txtReceiveConnectionTimeout = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtSendConnectionTimeout = new System.Windows.Forms.TextBox();
            this.txtMLPEnvelopeSuffix = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtMLPEnvelopePrefix = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtListenerPort = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtListenerApplicationFacility = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtListenerApplicationName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.txtPathToSaveFiles = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.cbNetworkAdapters = new System.Windows.Forms.ComboBox();
            this.timerMain = new System.Windows.Forms.Timer(this.components);
            this.txtPathToExe = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.chbSaveHL7 = new System.Windows.Forms.CheckBox();
            this.chbSaveXML = new System.Windows.Forms.CheckBox();
            this.ofd = new System.Windows.Forms.OpenFileDialog();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.chbSaveLogToFile = new System.Windows.Forms.CheckBox();
            this.txtLogFilePath = new System.Windows.Forms.TextBox();
            this.chbXMLParam = new System.Windows.Forms.CheckBox();
            this.chbHL7Param = new System.Windows.Forms.CheckBox();
            this.chbSaveXMLV2 = new System.Windows.Forms.CheckBox();
            this.chbXMLParamV2 = new System.Windows.Forms.CheckBox();
            this.txtSegmentSeparator = new System.Windows.Forms.TextBox();
            this.cbMessageConfiguratuionVersions = new CommonControls.HL7ComboBox();
            this.btnPathToExe = new CommonControls.HL7IconButton();
            this.btnSelectPath = new CommonControls.HL7IconButton();
            this.btnSelectLogFile = new CommonControls.HL7IconButton();
            this.chbGetSendingFromIncomingMessage = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.chbSendACK = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtAltACKFile = new System.Windows.Forms.TextBox();
            this.chbSendNonACKResponse = new System.Windows.Forms.CheckBox();
            this.label20 = new System.Windows.Forms.Label();
            this.pblSave = new System.Windows.Forms.Panel();
            this.chbSaveMess = new System.Windows.Forms.CheckBox();
            this.pnlExe = new System.Windows.Forms.Panel();
            this.chbRunExe = new System.Windows.Forms.CheckBox();
            this.tcMain = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.pnlConfigValues = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtMaxMessageLength = new System.Windows.Forms.TextBox();
            this.label47 = new System.Windows.Forms.Label();
            this.tpOverrideACK = new System.Windows.Forms.TabPage();
            this.btnLoadMess = new CommonControls.HL7IconButton();
            this.messageEditor = new CommonControls.MessageView();
            this.btnSaveMessAs = new CommonControls.HL7IconButton();
            this.btnSave = new CommonControls.HL7IconButton();
            this.sfd = new System.Windows.Forms.SaveFileDialog();
            this.ofd2 = new System.Windows.Forms.OpenFileDialog();
            this.msMain = new CommonControls.HL7MainMenu();
            this.startToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.minimizeToTrayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutHL7SenderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lblExpirationDays = new System.Windows.Forms.Label();
            this.pblSave.SuspendLayout();
            this.pnlExe.SuspendLayout();
            this.tcMain.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.pnlConfigValues.SuspendLayout();
            this.tpOverrideACK.SuspendLayout();
            this.msMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtReceiveConnectionTimeout
            // 
            this.txtReceiveConnectionTimeout.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtReceiveConnectionTimeout.Location = new System.Drawing.Point(428, 268);
            this.txtReceiveConnectionTimeout.Margin = new System.Windows.Forms.Padding(2);
            this.txtReceiveConnectionTimeout.Name = "txtReceiveConnectionTimeout";
            this.txtReceiveConnectionTimeout.Size = new System.Drawing.Size(60, 20);
            this.txtReceiveConnectionTimeout.TabIndex = 12;
            this.txtReceiveConnectionTimeout.Text = "15000";
            this.toolTips.SetToolTip(this.txtReceiveConnectionTimeout, "Receiving connection timeot in milliseconds");
            // 
            // label13
            // 
            this.label13.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label13.Location = new System.Drawing.Point(541, 28);
            this.label13.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(186, 14);
            this.label13.TabIndex = 55;
            this.label13.Text = "Message configuratuion version";
            // 
            // txtSendConnectionTimeout
            // 
            this.txtSendConnectionTimeout.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtSendConnectionTimeout.Location = new System.Drawing.Point(347, 268);
            this.txtSendConnectionTimeout.Margin = new System.Windows.Forms.Padding(2);
            this.txtSendConnectionTimeout.Name = "txtSendConnectionTimeout";
            this.txtSendConnectionTimeout.Size = new System.Drawing.Size(60, 20);
            this.txtSendConnectionTimeout.TabIndex = 11;
            this.txtSendConnectionTimeout.Text = "120";
            this.toolTips.SetToolTip(this.txtSendConnectionTimeout, "Sending connection timeot in milliseconds");
            // 
            // txtMLPEnvelopeSuffix
            // 
            this.txtMLPEnvelopeSuffix.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtMLPEnvelopeSuffix.Location = new System.Drawing.Point(541, 265);
            this.txtMLPEnvelopeSuffix.Margin = new System.Windows.Forms.Padding(2);
            this.txtMLPEnvelopeSuffix.Name = "txtMLPEnvelopeSuffix";
            this.txtMLPEnvelopeSuffix.Size = new System.Drawing.Size(143, 20);
            this.txtMLPEnvelopeSuffix.TabIndex = 17;
            this.txtMLPEnvelopeSuffix.Text = "0x1C 0xD";
            this.toolTips.SetToolTip(this.txtMLPEnvelopeSuffix, "The suffix characters that are added after the message ");
            // 
            // label10
            // 
            this.label10.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label10.Location = new System.Drawing.Point(541, 248);
            this.label10.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(118, 14);
            this.label10.TabIndex = 49;
            this.label10.Text = "MLP Envelope suffix";
            // 
            // txtMLPEnvelopePrefix
            // 
            this.txtMLPEnvelopePrefix.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtMLPEnvelopePrefix.Location = new System.Drawing.Point(541, 210);
            this.txtMLPEnvelopePrefix.Margin = new System.Windows.Forms.Padding(2);
            this.txtMLPEnvelopePrefix.Name = "txtMLPEnvelopePrefix";
            this.txtMLPEnvelopePrefix.Size = new System.Drawing.Size(142, 20);
            this.txtMLPEnvelopePrefix.TabIndex = 16;
            this.txtMLPEnvelopePrefix.Text = "0xB";
            this.toolTips.SetToolTip(this.txtMLPEnvelopePrefix, "The prefix characters that preceding the message ");
            // 
            // label11
            // 
            this.label11.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label11.Location = new System.Drawing.Point(541, 193);
            this.label11.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(119, 14);
            this.label11.TabIndex = 47;
            this.label11.Text = "MLP Envelope prefix";
            // 
            // txtListenerPort
            // 
            this.txtListenerPort.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtListenerPort.Location = new System.Drawing.Point(347, 210);
            this.txtListenerPort.Margin = new System.Windows.Forms.Padding(2);
            this.txtListenerPort.Name = "txtListenerPort";
            this.txtListenerPort.Size = new System.Drawing.Size(144, 20);
            this.txtListenerPort.TabIndex = 10;
            this.txtListenerPort.Text = "8080";
            this.toolTips.SetToolTip(this.txtListenerPort, "Network port number to receive the message");
            // 
            // label12
            // 
            this.label12.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label12.Location = new System.Drawing.Point(347, 193);
            this.label12.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(80, 14);
            this.label12.TabIndex = 45;
            this.label12.Text = "Listener port";
            // 
            // label7
            // 
            this.label7.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label7.Location = new System.Drawing.Point(347, 138);
            this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(66, 14);
            this.label7.TabIndex = 43;
            this.label7.Text = "Host name";
            // 
            // txtListenerApplicationFacility
            // 
            this.txtListenerApplicationFacility.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtListenerApplicationFacility.Location = new System.Drawing.Point(347, 100);
            this.txtListenerApplicationFacility.Margin = new System.Windows.Forms.Padding(2);
            this.txtListenerApplicationFacility.Name = "txtListenerApplicationFacility";
            this.txtListenerApplicationFacility.Size = new System.Drawing.Size(144, 20);
            this.txtListenerApplicationFacility.TabIndex = 8;
            this.txtListenerApplicationFacility.Text = "Test";
            this.toolTips.SetToolTip(this.txtListenerApplicationFacility, "Listener application facility that will be placed in the ACK message");
            // 
            // label6
            // 
            this.label6.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label6.Location = new System.Drawing.Point(347, 83);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(106, 14);
            this.label6.TabIndex = 41;
            this.label6.Text = "Application facility";
            // 
            // txtListenerApplicationName
            // 
            this.txtListenerApplicationName.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtListenerApplicationName.Location = new System.Drawing.Point(347, 45);
            this.txtListenerApplicationName.Margin = new System.Windows.Forms.Padding(2);
            this.txtListenerApplicationName.Name = "txtListenerApplicationName";
            this.txtListenerApplicationName.Size = new System.Drawing.Size(144, 20);
            this.txtListenerApplicationName.TabIndex = 7;
            this.txtListenerApplicationName.Text = "Listener application";
            this.toolTips.SetToolTip(this.txtListenerApplicationName, "Listener application name that will be placed in the ACK message");
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label5.Location = new System.Drawing.Point(347, 28);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(102, 14);
            this.label5.TabIndex = 39;
            this.label5.Text = "Application name";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(6, 8);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 16);
            this.label1.TabIndex = 33;
            this.label1.Text = "Monitor";
            // 
            // txtLog
            // 
            this.txtLog.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtLog.BackColor = System.Drawing.Color.White;
            this.txtLog.Location = new System.Drawing.Point(6, 31);
            this.txtLog.Margin = new System.Windows.Forms.Padding(2);
            this.txtLog.MaxLength = 0;
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(723, 198);
            this.txtLog.TabIndex = 4;
            this.toolTips.SetToolTip(this.txtLog, "Information about all received HL7 messages. Can be saved to file.");
            this.txtLog.WordWrap = false;
            // 
            // txtPathToSaveFiles
            // 
            this.txtPathToSaveFiles.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtPathToSaveFiles.BackColor = System.Drawing.Color.White;
            this.txtPathToSaveFiles.Location = new System.Drawing.Point(7, 45);
            this.txtPathToSaveFiles.Margin = new System.Windows.Forms.Padding(2);
            this.txtPathToSaveFiles.MaxLength = 500;
            this.txtPathToSaveFiles.Name = "txtPathToSaveFiles";
            this.txtPathToSaveFiles.Size = new System.Drawing.Size(247, 20);
            this.txtPathToSaveFiles.TabIndex = 2;
            this.toolTips.SetToolTip(this.txtPathToSaveFiles, "Folder to save received messages");
            // 
            // label18
            // 
            this.label18.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label18.Location = new System.Drawing.Point(21, 26);
            this.label18.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(135, 16);
            this.label18.TabIndex = 2;
            this.label18.Text = "Save message in";
            this.toolTips.SetToolTip(this.label18, "Check it if you want to save received message on hard disk");
            // 
            // folderBrowserDialog
            // 
            this.folderBrowserDialog.Description = "Select folder to save received HL7 messages";
            // 
            // cbNetworkAdapters
            // 
            this.cbNetworkAdapters.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cbNetworkAdapters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNetworkAdapters.Enabled = false;
            this.cbNetworkAdapters.FormattingEnabled = true;
            this.cbNetworkAdapters.Items.AddRange(new object[] {
            "localhost"});
            this.cbNetworkAdapters.Location = new System.Drawing.Point(347, 154);
            this.cbNetworkAdapters.Margin = new System.Windows.Forms.Padding(2);
            this.cbNetworkAdapters.Name = "cbNetworkAdapters";
            this.cbNetworkAdapters.Size = new System.Drawing.Size(144, 22);
            this.cbNetworkAdapters.TabIndex = 9;
            this.toolTips.SetToolTip(this.cbNetworkAdapters, "IP address or host name to receive the message");
            // 
            // timerMain
            // 
            this.timerMain.Interval = 1000;
            this.timerMain.Tick += new System.EventHandler(this.timerMain_Tick);
            // 
            // txtPathToExe
            // 
            this.txtPathToExe.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtPathToExe.BackColor = System.Drawing.Color.White;
            this.txtPathToExe.Location = new System.Drawing.Point(7, 23);
            this.txtPathToExe.Margin = new System.Windows.Forms.Padding(2);
            this.txtPathToExe.MaxLength = 500;
            this.txtPathToExe.Name = "txtPathToExe";
            this.txtPathToExe.Size = new System.Drawing.Size(247, 20);
            this.txtPathToExe.TabIndex = 2;
            this.toolTips.SetToolTip(this.txtPathToExe, "Full path to EXE or script to run");
            // 
            // label19
            // 
            this.label19.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label19.Location = new System.Drawing.Point(20, 4);
            this.label19.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(186, 23);
            this.label19.TabIndex = 68;
            this.label19.Text = "Run EXE on message receiving";
            this.toolTips.SetToolTip(this.label19, "Check it if you want to run EXE or script after message will be received");
            // 
            // chbSaveHL7
            // 
            this.chbSaveHL7.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbSaveHL7.AutoSize = true;
            this.chbSaveHL7.Location = new System.Drawing.Point(7, 70);
            this.chbSaveHL7.Margin = new System.Windows.Forms.Padding(2);
            this.chbSaveHL7.Name = "chbSaveHL7";
            this.chbSaveHL7.Size = new System.Drawing.Size(73, 18);
            this.chbSaveHL7.TabIndex = 4;
            this.chbSaveHL7.Text = "Save HL7";
            this.toolTips.SetToolTip(this.chbSaveHL7, "Check it if you want to save message as HL7 file");
            this.chbSaveHL7.UseVisualStyleBackColor = true;
            // 
            // chbSaveXML
            // 
            this.chbSaveXML.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbSaveXML.AutoSize = true;
            this.chbSaveXML.Location = new System.Drawing.Point(129, 71);
            this.chbSaveXML.Margin = new System.Windows.Forms.Padding(2);
            this.chbSaveXML.Name = "chbSaveXML";
            this.chbSaveXML.Size = new System.Drawing.Size(75, 18);
            this.chbSaveXML.TabIndex = 5;
            this.chbSaveXML.Text = "Save XML";
            this.toolTips.SetToolTip(this.chbSaveXML, "Check it if you want to save message as XML file");
            this.chbSaveXML.UseVisualStyleBackColor = true;
            // 
            // toolTips
            // 
            this.toolTips.AutomaticDelay = 250;
            this.toolTips.AutoPopDelay = 5000;
            this.toolTips.InitialDelay = 250;
            this.toolTips.ReshowDelay = 50;
            // 
            // chbSaveLogToFile
            // 
            this.chbSaveLogToFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.chbSaveLogToFile.AutoSize = true;
            this.chbSaveLogToFile.Location = new System.Drawing.Point(407, 6);
            this.chbSaveLogToFile.Margin = new System.Windows.Forms.Padding(2);
            this.chbSaveLogToFile.Name = "chbSaveLogToFile";
            this.chbSaveLogToFile.Size = new System.Drawing.Size(137, 18);
            this.chbSaveLogToFile.TabIndex = 1;
            this.chbSaveLogToFile.Text = "Save logs in the folder:";
            this.toolTips.SetToolTip(this.chbSaveLogToFile, "Check it if you want to save all log entries in a file");
            this.chbSaveLogToFile.UseVisualStyleBackColor = true;
            // 
            // txtLogFilePath
            // 
            this.txtLogFilePath.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.txtLogFilePath.BackColor = System.Drawing.Color.White;
            this.txtLogFilePath.Location = new System.Drawing.Point(540, 5);
            this.txtLogFilePath.Margin = new System.Windows.Forms.Padding(2);
            this.txtLogFilePath.MaxLength = 500;
            this.txtLogFilePath.Name = "txtLogFilePath";
            this.txtLogFilePath.Size = new System.Drawing.Size(162, 20);
            this.txtLogFilePath.TabIndex = 2;
            this.toolTips.SetToolTip(this.txtLogFilePath, "Folder in which log files will be saved.  Name of log files are built automatically");
            // 
            // chbXMLParam
            // 
            this.chbXMLParam.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbXMLParam.AutoSize = true;
            this.chbXMLParam.Location = new System.Drawing.Point(129, 49);
            this.chbXMLParam.Margin = new System.Windows.Forms.Padding(2);
            this.chbXMLParam.Name = "chbXMLParam";
            this.chbXMLParam.Size = new System.Drawing.Size(99, 18);
            this.chbXMLParam.TabIndex = 5;
            this.chbXMLParam.Text = "XML parameter";
            this.toolTips.SetToolTip(this.chbXMLParam, "Check it if you want to use formerly saved XML file as EXE command line parameter");
            this.chbXMLParam.UseVisualStyleBackColor = true;
            // 
            // chbHL7Param
            // 
            this.chbHL7Param.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbHL7Param.AutoSize = true;
            this.chbHL7Param.Location = new System.Drawing.Point(7, 48);
            this.chbHL7Param.Margin = new System.Windows.Forms.Padding(2);
            this.chbHL7Param.Name = "chbHL7Param";
            this.chbHL7Param.Size = new System.Drawing.Size(97, 18);
            this.chbHL7Param.TabIndex = 4;
            this.chbHL7Param.Text = "HL7 parameter";
            this.toolTips.SetToolTip(this.chbHL7Param, "Check it if you want to use formerly saved HL7 file as EXE command line parameter");
            this.chbHL7Param.UseVisualStyleBackColor = true;
            // 
            // chbSaveXMLV2
            // 
            this.chbSaveXMLV2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbSaveXMLV2.AutoSize = true;
            this.chbSaveXMLV2.Location = new System.Drawing.Point(7, 90);
            this.chbSaveXMLV2.Margin = new System.Windows.Forms.Padding(2);
            this.chbSaveXMLV2.Name = "chbSaveXMLV2";
            this.chbSaveXMLV2.Size = new System.Drawing.Size(92, 18);
            this.chbSaveXMLV2.TabIndex = 6;
            this.chbSaveXMLV2.Text = "Save XML V2";
            this.toolTips.SetToolTip(this.chbSaveXMLV2, "Check it if you want to save message as XML file");
            this.chbSaveXMLV2.UseVisualStyleBackColor = true;
            // 
            // chbXMLParamV2
            // 
            this.chbXMLParamV2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbXMLParamV2.AutoSize = true;
            this.chbXMLParamV2.Location = new System.Drawing.Point(7, 68);
            this.chbXMLParamV2.Margin = new System.Windows.Forms.Padding(2);
            this.chbXMLParamV2.Name = "chbXMLParamV2";
            this.chbXMLParamV2.Size = new System.Drawing.Size(116, 18);
            this.chbXMLParamV2.TabIndex = 6;
            this.chbXMLParamV2.Text = "XML V2 parameter";
            this.toolTips.SetToolTip(this.chbXMLParamV2, "Check it if you want to use formerly saved XML file as EXE command line parameter");
            this.chbXMLParamV2.UseVisualStyleBackColor = true;
            // 
            // txtSegmentSeparator
            // 
            this.txtSegmentSeparator.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtSegmentSeparator.Location = new System.Drawing.Point(541, 100);
            this.txtSegmentSeparator.Margin = new System.Windows.Forms.Padding(2);
            this.txtSegmentSeparator.Name = "txtSegmentSeparator";
            this.txtSegmentSeparator.Size = new System.Drawing.Size(142, 20);
            this.txtSegmentSeparator.TabIndex = 14;
            this.txtSegmentSeparator.Text = "0xD";
            this.toolTips.SetToolTip(this.txtSegmentSeparator, "The prefix characters that preceding the message \r\nwhen sent through the network. Use hex notation - 0xNN.");
            // 
            // cbMessageConfiguratuionVersions
            // 
            this.cbMessageConfiguratuionVersions.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cbMessageConfiguratuionVersions.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbMessageConfiguratuionVersions.DropDownHeight = 200;
            this.cbMessageConfiguratuionVersions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMessageConfiguratuionVersions.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbMessageConfiguratuionVersions.ForeColor = System.Drawing.Color.White;
            this.cbMessageConfiguratuionVersions.FormattingEnabled = true;
            this.cbMessageConfiguratuionVersions.GetItemValuesHandler = null;
            this.cbMessageConfiguratuionVersions.IntegralHeight = false;
            this.cbMessageConfiguratuionVersions.Location = new System.Drawing.Point(541, 44);
            this.cbMessageConfiguratuionVersions.Margin = new System.Windows.Forms.Padding(2);
            this.cbMessageConfiguratuionVersions.Name = "cbMessageConfiguratuionVersions";
            this.cbMessageConfiguratuionVersions.Size = new System.Drawing.Size(142, 21);
            this.cbMessageConfiguratuionVersions.TabIndex = 13;
            this.toolTips.SetToolTip(this.cbMessageConfiguratuionVersions, resources.GetString("cbMessageConfiguratuionVersions.ToolTip"));
            // 
            // btnPathToExe
            // 
            this.btnPathToExe.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnPathToExe.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.btnPathToExe.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnPathToExe.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnPathToExe.FlatAppearance.BorderSize = 0;
            this.btnPathToExe.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(196)))), ((int)(((byte)(196)))));
            this.btnPathToExe.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.btnPathToExe.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPathToExe.Font = new System.Drawing.Font("Arial", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnPathToExe.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.btnPathToExe.Image = ((System.Drawing.Image)(resources.GetObject("btnPathToExe.Image")));
            this.btnPathToExe.Location = new System.Drawing.Point(256, 21);
            this.btnPathToExe.Margin = new System.Windows.Forms.Padding(0);
            this.btnPathToExe.Name = "btnPathToExe";
            this.btnPathToExe.Size = new System.Drawing.Size(22, 22);
            this.btnPathToExe.TabIndex = 3;
            this.btnPathToExe.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.btnPathToExe.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTips.SetToolTip(this.btnPathToExe, "Browse for EXE/Script file to run after receiving HL7 message");
            this.btnPathToExe.UseVisualStyleBackColor = false;
            this.btnPathToExe.Click += new System.EventHandler(this.btnPathToExe_Click);
            // 
            // btnSelectPath
            // 
            this.btnSelectPath.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnSelectPath.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.btnSelectPath.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnSelectPath.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSelectPath.FlatAppearance.BorderSize = 0;
            this.btnSelectPath.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(196)))), ((int)(((byte)(196)))));
            this.btnSelectPath.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.btnSelectPath.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectPath.Font = new System.Drawing.Font("Arial", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnSelectPath.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.btnSelectPath.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectPath.Image")));
            this.btnSelectPath.Location = new System.Drawing.Point(256, 43);
            this.btnSelectPath.Margin = new System.Windows.Forms.Padding(0);
            this.btnSelectPath.Name = "btnSelectPath";
            this.btnSelectPath.Size = new System.Drawing.Size(22, 22);
            this.btnSelectPath.TabIndex = 3;
            this.btnSelectPath.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.btnSelectPath.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTips.SetToolTip(this.btnSelectPath, "Browse for folder to save HL7 message files");
            this.btnSelectPath.UseVisualStyleBackColor = false;
            this.btnSelectPath.Click += new System.EventHandler(this.btnSelectPath_Click);
            // 
            // btnSelectLogFile
            // 
            this.btnSelectLogFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSelectLogFile.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.btnSelectLogFile.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnSelectLogFile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSelectLogFile.FlatAppearance.BorderSize = 0;
            this.btnSelectLogFile.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(196)))), ((int)(((byte)(196)))));
            this.btnSelectLogFile.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.btnSelectLogFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectLogFile.Font = new System.Drawing.Font("Arial", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.btnSelectLogFile.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.btnSelectLogFile.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectLogFile.Image")));
            this.btnSelectLogFile.Location = new System.Drawing.Point(704, 3);
            this.btnSelectLogFile.Margin = new System.Windows.Forms.Padding(0);
            this.btnSelectLogFile.Name = "btnSelectLogFile";
            this.btnSelectLogFile.Size = new System.Drawing.Size(22, 22);
            this.btnSelectLogFile.TabIndex = 3;
            this.btnSelectLogFile.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.btnSelectLogFile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTips.SetToolTip(this.btnSelectLogFile, "Browse for folder to save application log");
            this.btnSelectLogFile.UseVisualStyleBackColor = false;
            this.btnSelectLogFile.Click += new System.EventHandler(this.btnSelectLogFile_Click);
            // 
            // chbGetSendingFromIncomingMessage
            // 
            this.chbGetSendingFromIncomingMessage.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbGetSendingFromIncomingMessage.AutoSize = true;
            this.chbGetSendingFromIncomingMessage.Location = new System.Drawing.Point(13, 446);
            this.chbGetSendingFromIncomingMessage.Margin = new System.Windows.Forms.Padding(2);
            this.chbGetSendingFromIncomingMessage.Name = "chbGetSendingFromIncomingMessage";
            this.chbGetSendingFromIncomingMessage.Size = new System.Drawing.Size(15, 14);
            this.chbGetSendingFromIncomingMessage.TabIndex = 163;
            this.toolTips.SetToolTip(this.chbGetSendingFromIncomingMessage, "Check if you want to set ReceivingFacility from incoming message as SendingFacility in the ACK");
            this.chbGetSendingFromIncomingMessage.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label3.Location = new System.Drawing.Point(30, 446);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(303, 15);
            this.label3.TabIndex = 168;
            this.label3.Text = "Set Sending Facility in ACK by Receiving Facility from input";
            this.toolTips.SetToolTip(this.label3, "ReceivingFacility from incoming message as SendingFacility in the ACK");
            // 
            // chbSendACK
            // 
            this.chbSendACK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbSendACK.AutoSize = true;
            this.chbSendACK.Location = new System.Drawing.Point(13, 423);
            this.chbSendACK.Margin = new System.Windows.Forms.Padding(2);
            this.chbSendACK.Name = "chbSendACK";
            this.chbSendACK.Size = new System.Drawing.Size(15, 14);
            this.chbSendACK.TabIndex = 162;
            this.toolTips.SetToolTip(this.chbSendACK, "Uncheck if the application does not send ACK responses");
            this.chbSendACK.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(29, 422);
            this.label9.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(56, 14);
            this.label9.TabIndex = 161;
            this.label9.Text = "Send ACK";
            this.toolTips.SetToolTip(this.label9, "Check it if you want to send ACK message");
            // 
            // txtAltACKFile
            // 
            this.txtAltACKFile.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtAltACKFile.BackColor = System.Drawing.Color.White;
            this.txtAltACKFile.Location = new System.Drawing.Point(358, 439);
            this.txtAltACKFile.Margin = new System.Windows.Forms.Padding(2);
            this.txtAltACKFile.Name = "txtAltACKFile";
            this.txtAltACKFile.ReadOnly = true;
            this.txtAltACKFile.Size = new System.Drawing.Size(342, 20);
            this.txtAltACKFile.TabIndex = 165;
            this.toolTips.SetToolTip(this.txtAltACKFile, "Listener application facility that will be placed in the ACK message");
            // 
            // chbSendNonACKResponse
            // 
            this.chbSendNonACKResponse.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.chbSendNonACKResponse.AutoSize = true;
            this.chbSendNonACKResponse.Location = new System.Drawing.Point(358, 420);
            this.chbSendNonACKResponse.Margin = new System.Windows.Forms.Padding(2);
            this.chbSendNonACKResponse.Name = "chbSendNonACKResponse";
            this.chbSendNonACKResponse.Size = new System.Drawing.Size(15, 14);
            this.chbSendNonACKResponse.TabIndex = 164;
            this.toolTips.SetToolTip(this.chbSendNonACKResponse, "Uncheck if the application does not send ACK responses");
            this.chbSendNonACKResponse.UseVisualStyleBackColor = true;
            // 
            // label20
            // 
            this.label20.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(375, 420);
            this.label20.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(73, 14);
            this.label20.TabIndex = 167;
            this.label20.Text = "Override ACK";
            this.toolTips.SetToolTip(this.label20, "Check it if you want to send ACK message");
            // 
            // pblSave
            // 
            this.pblSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.pblSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.pblSave.Controls.Add(this.chbSaveXMLV2);
            this.pblSave.Controls.Add(this.chbSaveMess);
            this.pblSave.Controls.Add(this.txtPathToSaveFiles);
            this.pblSave.Controls.Add(this.chbSaveXML);
            this.pblSave.Controls.Add(this.label18);
            this.pblSave.Controls.Add(this.btnSelectPath);
            this.pblSave.Controls.Add(this.chbSaveHL7);
            this.pblSave.Location = new System.Drawing.Point(13, 55);
            this.pblSave.Margin = new System.Windows.Forms.Padding(2);
            this.pblSave.Name = "pblSave";
            this.pblSave.Size = new System.Drawing.Size(282, 120);
            this.pblSave.TabIndex = 5;
            // 
            // chbSaveMess
            // 
            this.chbSaveMess.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbSaveMess.AutoSize = true;
            this.chbSaveMess.Location = new System.Drawing.Point(7, 26);
            this.chbSaveMess.Margin = new System.Windows.Forms.Padding(2);
            this.chbSaveMess.Name = "chbSaveMess";
            this.chbSaveMess.Size = new System.Drawing.Size(15, 14);
            this.chbSaveMess.TabIndex = 1;
            this.chbSaveMess.UseVisualStyleBackColor = true;
            this.chbSaveMess.CheckedChanged += new System.EventHandler(this.chbSaveMess_CheckedChanged);
            // 
            // pnlExe
            // 
            this.pnlExe.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.pnlExe.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.pnlExe.Controls.Add(this.chbXMLParamV2);
            this.pnlExe.Controls.Add(this.chbRunExe);
            this.pnlExe.Controls.Add(this.btnPathToExe);
            this.pnlExe.Controls.Add(this.txtPathToExe);
            this.pnlExe.Controls.Add(this.chbXMLParam);
            this.pnlExe.Controls.Add(this.chbHL7Param);
            this.pnlExe.Controls.Add(this.label19);
            this.pnlExe.Location = new System.Drawing.Point(13, 188);
            this.pnlExe.Margin = new System.Windows.Forms.Padding(2);
            this.pnlExe.Name = "pnlExe";
            this.pnlExe.Size = new System.Drawing.Size(282, 100);
            this.pnlExe.TabIndex = 6;
            // 
            // chbRunExe
            // 
            this.chbRunExe.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chbRunExe.AutoSize = true;
            this.chbRunExe.Location = new System.Drawing.Point(7, 4);
            this.chbRunExe.Margin = new System.Windows.Forms.Padding(2);
            this.chbRunExe.Name = "chbRunExe";
            this.chbRunExe.Size = new System.Drawing.Size(15, 14);
            this.chbRunExe.TabIndex = 1;
            this.chbRunExe.UseVisualStyleBackColor = true;
            // 
            // tcMain
            // 
            this.tcMain.Controls.Add(this.tabPage1);
            this.tcMain.Controls.Add(this.tpOverrideACK);
            this.tcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcMain.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tcMain.Location = new System.Drawing.Point(0, 36);
            this.tcMain.Name = "tcMain";
            this.tcMain.Padding = new System.Drawing.Point(6, 6);
            this.tcMain.SelectedIndex = 0;
            this.tcMain.Size = new System.Drawing.Size(744, 569);
            this.tcMain.TabIndex = 81;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.tabPage1.Controls.Add(this.pnlConfigValues);
            this.tabPage1.Controls.Add(this.txtLogFilePath);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.btnSelectLogFile);
            this.tabPage1.Controls.Add(this.chbSaveLogToFile);
            this.tabPage1.Controls.Add(this.txtLog);
            this.tabPage1.ForeColor = System.Drawing.Color.Black;
            this.tabPage1.Location = new System.Drawing.Point(4, 29);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(736, 536);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Main settings";
            // 
            // pnlConfigValues
            // 
            this.pnlConfigValues.Controls.Add(this.txtReceiveConnectionTimeout);
            this.pnlConfigValues.Controls.Add(this.txtSendConnectionTimeout);
            this.pnlConfigValues.Controls.Add(this.label2);
            this.pnlConfigValues.Controls.Add(this.label21);
            this.pnlConfigValues.Controls.Add(this.label22);
            this.pnlConfigValues.Controls.Add(this.label23);
            this.pnlConfigValues.Controls.Add(this.txtSegmentSeparator);
            this.pnlConfigValues.Controls.Add(this.label4);
            this.pnlConfigValues.Controls.Add(this.cbMessageConfiguratuionVersions);
            this.pnlConfigValues.Controls.Add(this.txtMaxMessageLength);
            this.pnlConfigValues.Controls.Add(this.label47);
            this.pnlConfigValues.Controls.Add(this.txtMLPEnvelopeSuffix);
            this.pnlConfigValues.Controls.Add(this.label10);
            this.pnlConfigValues.Controls.Add(this.txtMLPEnvelopePrefix);
            this.pnlConfigValues.Controls.Add(this.label13);
            this.pnlConfigValues.Controls.Add(this.label11);
            this.pnlConfigValues.Controls.Add(this.pnlExe);
            this.pnlConfigValues.Controls.Add(this.txtListenerPort);
            this.pnlConfigValues.Controls.Add(this.pblSave);
            this.pnlConfigValues.Controls.Add(this.txtListenerApplicationFacility);
            this.pnlConfigValues.Controls.Add(this.label12);
            this.pnlConfigValues.Controls.Add(this.cbNetworkAdapters);
            this.pnlConfigValues.Controls.Add(this.label7);
            this.pnlConfigValues.Controls.Add(this.label5);
            this.pnlConfigValues.Controls.Add(this.label6);
            this.pnlConfigValues.Controls.Add(this.txtListenerApplicationName);
            this.pnlConfigValues.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlConfigValues.Enabled = false;
            this.pnlConfigValues.Location = new System.Drawing.Point(3, 234);
            this.pnlConfigValues.Name = "pnlConfigValues";
            this.pnlConfigValues.Size = new System.Drawing.Size(730, 299);
            this.pnlConfigValues.TabIndex = 83;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(17, 23);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 15);
            this.label2.TabIndex = 171;
            this.label2.Text = "Configuration";
            // 
            // label21
            // 
            this.label21.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label21.AutoSize = true;
            this.label21.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label21.Location = new System.Drawing.Point(426, 254);
            this.label21.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(50, 14);
            this.label21.TabIndex = 170;
            this.label21.Text = "Receive";
            // 
            // label22
            // 
            this.label22.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label22.AutoSize = true;
            this.label22.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label22.ForeColor = System.Drawing.Color.Black;
            this.label22.Location = new System.Drawing.Point(347, 239);
            this.label22.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(161, 14);
            this.label22.TabIndex = 169;
            this.label22.Text = "Connection timeout (msec.)";
            // 
            // label23
            // 
            this.label23.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label23.AutoSize = true;
            this.label23.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label23.Location = new System.Drawing.Point(347, 254);
            this.label23.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(35, 14);
            this.label23.TabIndex = 168;
            this.label23.Text = "Send";
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label4.Location = new System.Drawing.Point(541, 83);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(114, 14);
            this.label4.TabIndex = 163;
            this.label4.Text = "Segment separator";
            // 
            // txtMaxMessageLength
            // 
            this.txtMaxMessageLength.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtMaxMessageLength.Location = new System.Drawing.Point(541, 155);
            this.txtMaxMessageLength.Margin = new System.Windows.Forms.Padding(2);
            this.txtMaxMessageLength.Name = "txtMaxMessageLength";
            this.txtMaxMessageLength.Size = new System.Drawing.Size(143, 20);
            this.txtMaxMessageLength.TabIndex = 15;
            this.txtMaxMessageLength.Text = "16384";
            // 
            // label47
            // 
            this.label47.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label47.AutoSize = true;
            this.label47.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label47.Location = new System.Drawing.Point(541, 138);
            this.label47.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(125, 14);
            this.label47.TabIndex = 158;
            this.label47.Text = "Max. message length";
            // 
            // tpOverrideACK
            // 
            this.tpOverrideACK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.tpOverrideACK.Controls.Add(this.chbGetSendingFromIncomingMessage);
            this.tpOverrideACK.Controls.Add(this.label3);
            this.tpOverrideACK.Controls.Add(this.chbSendACK);
            this.tpOverrideACK.Controls.Add(this.btnLoadMess);
            this.tpOverrideACK.Controls.Add(this.label9);
            this.tpOverrideACK.Controls.Add(this.txtAltACKFile);
            this.tpOverrideACK.Controls.Add(this.chbSendNonACKResponse);
            this.tpOverrideACK.Controls.Add(this.label20);
            this.tpOverrideACK.Controls.Add(this.messageEditor);
            this.tpOverrideACK.Controls.Add(this.btnSaveMessAs);
            this.tpOverrideACK.Controls.Add(this.btnSave);
            this.tpOverrideACK.ForeColor = System.Drawing.Color.Black;
            this.tpOverrideACK.Location = new System.Drawing.Point(4, 29);
            this.tpOverrideACK.Name = "tpOverrideACK";
            this.tpOverrideACK.Padding = new System.Windows.Forms.Padding(3);
            this.tpOverrideACK.Size = new System.Drawing.Size(736, 536);
            this.tpOverrideACK.TabIndex = 1;
            this.tpOverrideACK.Text = "ACK settings";
            // 
            // btnLoadMess
            // 
            this.btnLoadMess.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnLoadMess.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.btnLoadMess.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnLoadMess.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLoadMess.FlatAppearance.BorderSize = 0;
            this.btnLoadMess.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(196)))), ((int)(((byte)(196)))));
            this.btnLoadMess.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.btnLoadMess.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLoadMess.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnLoadMess.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.btnLoadMess.Image = ((System.Drawing.Image)(resources.GetObject("btnLoadMess.Image")));
            this.btnLoadMess.Location = new System.Drawing.Point(705, 437);
            this.btnLoadMess.Name = "btnLoadMess";
            this.btnLoadMess.Size = new System.Drawing.Size(22, 22);
            this.btnLoadMess.TabIndex = 166;
            this.btnLoadMess.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnLoadMess.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnLoadMess.UseVisualStyleBackColor = false;
            this.btnLoadMess.Click += new System.EventHandler(this.btnLoadMess_Click);
            // 
            // messageEditor
            // 
            this.messageEditor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.messageEditor.BackColor = System.Drawing.Color.White;
            this.messageEditor.ClearRulesParent = null;
            this.messageEditor.Edited = false;
            this.messageEditor.LoadRulesForEventTypeParent = null;
            this.messageEditor.Location = new System.Drawing.Point(3, 3);
            this.messageEditor.Margin = new System.Windows.Forms.Padding(0);
            this.messageEditor.Name = "messageEditor";
            this.messageEditor.Size = new System.Drawing.Size(730, 408);
            this.messageEditor.TabIndex = 62;
            // 
            // btnSaveMessAs
            // 
            this.btnSaveMessAs.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnSaveMessAs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.btnSaveMessAs.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSaveMessAs.FlatAppearance.BorderSize = 0;
            this.btnSaveMessAs.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(196)))), ((int)(((byte)(196)))));
            this.btnSaveMessAs.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.btnSaveMessAs.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSaveMessAs.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnSaveMessAs.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.btnSaveMessAs.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSaveMessAs.Location = new System.Drawing.Point(658, 472);
            this.btnSaveMessAs.Name = "btnSaveMessAs";
            this.btnSaveMessAs.Size = new System.Drawing.Size(70, 26);
            this.btnSaveMessAs.TabIndex = 61;
            this.btnSaveMessAs.Text = "Save As";
            this.btnSaveMessAs.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSaveMessAs.UseVisualStyleBackColor = true;
            this.btnSaveMessAs.Click += new System.EventHandler(this.button3_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.btnSave.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSave.FlatAppearance.BorderSize = 0;
            this.btnSave.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(196)))), ((int)(((byte)(196)))));
            this.btnSave.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnSave.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.Location = new System.Drawing.Point(584, 472);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(70, 26);
            this.btnSave.TabIndex = 58;
            this.btnSave.Text = "Save";
            this.btnSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // sfd
            // 
            this.sfd.Filter = "HL7 files (*.hl7)|*.hl7";
            // 
            // ofd2
            // 
            this.ofd2.Filter = "HL7 files (*.hl7)|*.hl7|Text files (*.txt)|*.txt|All files (*.*)|*.*";
            // 
            // msMain
            // 
            this.msMain.AutoSize = false;
            this.msMain.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(40)))), ((int)(((byte)(68)))));
            this.msMain.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startToolStripMenuItem,
            this.minimizeToTrayToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.msMain.Location = new System.Drawing.Point(0, 0);
            this.msMain.Name = "msMain";
            this.msMain.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            this.msMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.msMain.Size = new System.Drawing.Size(744, 36);
            this.msMain.TabIndex = 65;
            this.msMain.Text = "menuStrip1";
            // 
            // startToolStripMenuItem
            // 
            this.startToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.startToolStripMenuItem.Image = global::HL7Receiver.Properties.Resources.StopService;
            this.startToolStripMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.startToolStripMenuItem.Name = "startToolStripMenuItem";
            this.startToolStripMenuItem.Size = new System.Drawing.Size(66, 32);
            this.startToolStripMenuItem.Text = "Stop";
            this.startToolStripMenuItem.ToolTipText = "Send the message to the remote application";
            this.startToolStripMenuItem.Click += new System.EventHandler(this.startToolStripMenuItem_Click);
            // 
            // minimizeToTrayToolStripMenuItem
            // 
            this.minimizeToTrayToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.minimizeToTrayToolStripMenuItem.Name = "minimizeToTrayToolStripMenuItem";
            this.minimizeToTrayToolStripMenuItem.Size = new System.Drawing.Size(121, 32);
            this.minimizeToTrayToolStripMenuItem.Text = "Minimize to tray";
            this.minimizeToTrayToolStripMenuItem.Click += new System.EventHandler(this.minimizeToTrayToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutHL7SenderToolStripMenuItem,
            this.registerToolStripMenuItem});
            this.helpToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(49, 32);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutHL7SenderToolStripMenuItem
            // 
            this.aboutHL7SenderToolStripMenuItem.AutoSize = false;
            this.aboutHL7SenderToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.aboutHL7SenderToolStripMenuItem.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.aboutHL7SenderToolStripMenuItem.Name = "aboutHL7SenderToolStripMenuItem";
            this.aboutHL7SenderToolStripMenuItem.Size = new System.Drawing.Size(201, 26);
            this.aboutHL7SenderToolStripMenuItem.Text = "About HL7Receiver";
            this.aboutHL7SenderToolStripMenuItem.Click += new System.EventHandler(this.aboutHL7SenderToolStripMenuItem_Click);
            // 
            // registerToolStripMenuItem
            // 
            this.registerToolStripMenuItem.AutoSize = false;
            this.registerToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.registerToolStripMenuItem.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.registerToolStripMenuItem.Name = "registerToolStripMenuItem";
            this.registerToolStripMenuItem.Size = new System.Drawing.Size(201, 26);
            this.registerToolStripMenuItem.Text = "Register";
            this.registerToolStripMenuItem.Click += new System.EventHandler(this.registerToolStripMenuItem_Click);
            // 
            // lblExpirationDays
            // 
            this.lblExpirationDays.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(9)))), ((int)(((byte)(40)))), ((int)(((byte)(68)))));
            this.lblExpirationDays.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExpirationDays.ForeColor = System.Drawing.Color.Red;
            this.lblExpirationDays.Location = new System.Drawing.Point(251, 7);
            this.lblExpirationDays.Name = "lblExpirationDays";
            this.lblExpirationDays.Size = new System.Drawing.Size(374, 22);
            this.lblExpirationDays.TabIndex = 82;
            this.lblExpirationDays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.ClientSize = new System.Drawing.Size(744, 605);
            this.Controls.Add(this.lblExpirationDays);
            this.Controls.Add(this.tcMain);
            this.Controls.Add(this.msMain);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimumSize = new System.Drawing.Size(760, 643);
            this.Name = "MainForm";
            this.Text = "HL7 Receiver - listening started";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.pblSave.ResumeLayout(false);
            this.pblSave.PerformLayout();
            this.pnlExe.ResumeLayout(false);
            this.pnlExe.PerformLayout();
            this.tcMain.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.pnlConfigValues.ResumeLayout(false);
            this.pnlConfigValues.PerformLayout();
            this.tpOverrideACK.ResumeLayout(false);
            this.tpOverrideACK.PerformLayout();
            this.msMain.ResumeLayout(false);
            this.msMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox txtReceiveConnectionTimeout;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtSendConnectionTimeout;
        private System.Windows.Forms.TextBox txtMLPEnvelopeSuffix;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtMLPEnvelopePrefix;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtListenerPort;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtListenerApplicationFacility;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtListenerApplicationName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.TextBox txtPathToSaveFiles;
        private System.Windows.Forms.Label label18;
        private CommonControls.HL7IconButton btnSelectPath;
        private CommonControls.HL7MainMenu msMain;
        private System.Windows.Forms.ToolStripMenuItem startToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutHL7SenderToolStripMenuItem;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private CommonControls.HL7ComboBox cbMessageConfiguratuionVersions;
        private System.Windows.Forms.ComboBox cbNetworkAdapters;
        private System.Windows.Forms.Timer timerMain;
        private CommonControls.HL7IconButton btnPathToExe;
        private System.Windows.Forms.TextBox txtPathToExe;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.CheckBox chbSaveHL7;
        private System.Windows.Forms.CheckBox chbSaveXML;
        private System.Windows.Forms.OpenFileDialog ofd;
        private System.Windows.Forms.ToolTip toolTips;
        private System.Windows.Forms.CheckBox chbSaveLogToFile;
        private CommonControls.HL7IconButton btnSelectLogFile;
        private System.Windows.Forms.TextBox txtLogFilePath;
        private System.Windows.Forms.Panel pblSave;
        private System.Windows.Forms.Panel pnlExe;
        private System.Windows.Forms.CheckBox chbXMLParam;
        private System.Windows.Forms.CheckBox chbHL7Param;
        private System.Windows.Forms.ToolStripMenuItem minimizeToTrayToolStripMenuItem;
        private System.Windows.Forms.CheckBox chbSaveMess;
        private System.Windows.Forms.CheckBox chbRunExe;
        private System.Windows.Forms.ToolStripMenuItem registerToolStripMenuItem;
        private System.Windows.Forms.TabControl tcMain;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tpOverrideACK;
        private CommonControls.HL7IconButton btnSave;
        private CommonControls.HL7IconButton btnSaveMessAs;
        private System.Windows.Forms.SaveFileDialog sfd;
        private System.Windows.Forms.OpenFileDialog ofd2;
        private System.Windows.Forms.Panel pnlConfigValues;
        private System.Windows.Forms.TextBox txtMaxMessageLength;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.CheckBox chbSaveXMLV2;
        private System.Windows.Forms.CheckBox chbXMLParamV2;
        private System.Windows.Forms.TextBox txtSegmentSeparator;
        private System.Windows.Forms.Label label4;
        private CommonControls.MessageView messageEditor;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.CheckBox chbGetSendingFromIncomingMessage;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chbSendACK;
        private CommonControls.HL7IconButton btnLoadMess;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtAltACKFile;
        private System.Windows.Forms.CheckBox chbSendNonACKResponse;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblExpirationDays;
    }
}
