namespace CommonControls
{
    partial class MessageView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageView));
            this.spUpper = new System.Windows.Forms.SplitContainer();
            this.spMain = new System.Windows.Forms.SplitContainer();
            this.splStructure = new System.Windows.Forms.SplitContainer();
            this.lblMessageStructure = new System.Windows.Forms.Label();
            this.lblEventStructrure = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.pbMessageResult = new System.Windows.Forms.PictureBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pnlCaption = new System.Windows.Forms.Panel();
            this.pnlBottomLine = new System.Windows.Forms.Panel();
            this.btnTest = new System.Windows.Forms.Button();
            this.pnlResp = new System.Windows.Forms.Panel();
            this.btnGoto = new System.Windows.Forms.Button();
            this.lblResp = new System.Windows.Forms.Label();
            this.btnOpenMessage = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.pbInbound = new System.Windows.Forms.PictureBox();
            this.lblInbound = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblCurrentType = new System.Windows.Forms.Label();
            this.lblMsgStruct = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ofd = new System.Windows.Forms.OpenFileDialog();
            this.messageStructureView = new CommonControls.MessageStructureView();
            this.eventTypeStructureView = new CommonControls.EventTypeStructureView();
            this.messageTextView = new CommonControls.MessageTextView();
            this.cmbEventTypes = new CommonControls.HL7ComboBox();
            this.cmbLoadedFiles = new CommonControls.HL7ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.spUpper)).BeginInit();
            this.spUpper.Panel1.SuspendLayout();
            this.spUpper.Panel2.SuspendLayout();
            this.spUpper.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spMain)).BeginInit();
            this.spMain.Panel1.SuspendLayout();
            this.spMain.Panel2.SuspendLayout();
            this.spMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splStructure)).BeginInit();
            this.splStructure.Panel1.SuspendLayout();
            this.splStructure.Panel2.SuspendLayout();
            this.splStructure.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMessageResult)).BeginInit();
            this.pnlCaption.SuspendLayout();
            this.pnlResp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbInbound)).BeginInit();
            this.SuspendLayout();
            // 
            // spUpper
            // 
            this.spUpper.BackColor = System.Drawing.Color.White;
            this.spUpper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spUpper.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.spUpper.IsSplitterFixed = true;
            this.spUpper.Location = new System.Drawing.Point(0, 82);
            this.spUpper.Margin = new System.Windows.Forms.Padding(0);
            this.spUpper.Name = "spUpper";
            this.spUpper.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.spUpper.Panel1.Controls.Add(this.spMain);
            this.spUpper.Panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(155)))), ((int)(((byte)(49)))));
            this.spUpper.Panel2.Controls.Add(this.pbMessageResult);
            this.spUpper.Panel2.Controls.Add(this.lblStatus);
            this.spUpper.Panel2MinSize = 22;
            this.spUpper.Size = new System.Drawing.Size(634, 302);
            this.spUpper.SplitterDistance = 276;
            this.spUpper.SplitterWidth = 1;
            this.spUpper.TabIndex = 1;
            // 
            // spMain
            // 
            this.spMain.BackColor = System.Drawing.Color.White;
            this.spMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spMain.Location = new System.Drawing.Point(0, 0);
            this.spMain.Margin = new System.Windows.Forms.Padding(0);
            this.spMain.Name = "spMain";
            this.spMain.Panel1.Controls.Add(this.splStructure);
            this.spMain.Panel1.Controls.Add(this.label1);
            this.spMain.Panel1MinSize = 10;
            this.spMain.Panel2.BackColor = System.Drawing.Color.White;
            this.spMain.Panel2.Controls.Add(this.messageTextView);
            this.spMain.Panel2.Controls.Add(this.pnlLeft);
            this.spMain.Panel2MinSize = 10;
            this.spMain.Size = new System.Drawing.Size(634, 276);
            this.spMain.SplitterDistance = 211;
            this.spMain.SplitterWidth = 3;
            this.spMain.TabIndex = 1;
            // 
            // splStructure
            // 
            this.splStructure.BackColor = System.Drawing.Color.White;
            this.splStructure.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splStructure.Location = new System.Drawing.Point(0, 0);
            this.splStructure.Margin = new System.Windows.Forms.Padding(0);
            this.splStructure.Name = "splStructure";
            this.splStructure.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splStructure.Panel1.BackColor = System.Drawing.Color.White;
            this.splStructure.Panel1.Controls.Add(this.messageStructureView);
            this.splStructure.Panel1.Controls.Add(this.lblMessageStructure);
            this.splStructure.Panel2.BackColor = System.Drawing.Color.White;
            this.splStructure.Panel2.Controls.Add(this.eventTypeStructureView);
            this.splStructure.Panel2.Controls.Add(this.lblEventStructrure);
            this.splStructure.Size = new System.Drawing.Size(211, 276);
            this.splStructure.SplitterDistance = 74;
            this.splStructure.SplitterWidth = 3;
            this.splStructure.TabIndex = 2;
            // 
            // lblMessageStructure
            // 
            this.lblMessageStructure.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(115)))), ((int)(((byte)(142)))));
            this.lblMessageStructure.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMessageStructure.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblMessageStructure.ForeColor = System.Drawing.Color.White;
            this.lblMessageStructure.Location = new System.Drawing.Point(0, 0);
            this.lblMessageStructure.Name = "lblMessageStructure";
            this.lblMessageStructure.Padding = new System.Windows.Forms.Padding(10, 0, 0, 2);
            this.lblMessageStructure.Size = new System.Drawing.Size(211, 30);
            this.lblMessageStructure.TabIndex = 2;
            this.lblMessageStructure.Text = "Current messages structure";
            this.lblMessageStructure.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblEventStructrure
            // 
            this.lblEventStructrure.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(115)))), ((int)(((byte)(142)))));
            this.lblEventStructrure.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblEventStructrure.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblEventStructrure.ForeColor = System.Drawing.Color.White;
            this.lblEventStructrure.Location = new System.Drawing.Point(0, 0);
            this.lblEventStructrure.Name = "lblEventStructrure";
            this.lblEventStructrure.Padding = new System.Windows.Forms.Padding(10, 0, 0, 2);
            this.lblEventStructrure.Size = new System.Drawing.Size(211, 30);
            this.lblEventStructrure.TabIndex = 3;
            this.lblEventStructrure.Text = "Event types structure";
            this.lblEventStructrure.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.LightGray;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(211, 276);
            this.label1.TabIndex = 3;
            this.label1.Text = "Message structure";
            // 
            // pnlLeft
            // 
            this.pnlLeft.BackColor = System.Drawing.Color.Black;
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.Location = new System.Drawing.Point(0, 0);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Size = new System.Drawing.Size(1, 276);
            this.pnlLeft.TabIndex = 6;
            // 
            // pbMessageResult
            // 
            this.pbMessageResult.Location = new System.Drawing.Point(21, 6);
            this.pbMessageResult.Margin = new System.Windows.Forms.Padding(0);
            this.pbMessageResult.Name = "pbMessageResult";
            this.pbMessageResult.Size = new System.Drawing.Size(12, 12);
            this.pbMessageResult.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbMessageResult.TabIndex = 6;
            this.pbMessageResult.TabStop = false;
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(155)))), ((int)(((byte)(49)))));
            this.lblStatus.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStatus.ForeColor = System.Drawing.Color.White;
            this.lblStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblStatus.Location = new System.Drawing.Point(42, 2);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(589, 18);
            this.lblStatus.TabIndex = 5;
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlCaption
            // 
            this.pnlCaption.BackColor = System.Drawing.Color.White;
            this.pnlCaption.Controls.Add(this.pnlBottomLine);
            this.pnlCaption.Controls.Add(this.btnTest);
            this.pnlCaption.Controls.Add(this.cmbEventTypes);
            this.pnlCaption.Controls.Add(this.pnlResp);
            this.pnlCaption.Controls.Add(this.cmbLoadedFiles);
            this.pnlCaption.Controls.Add(this.btnOpenMessage);
            this.pnlCaption.Controls.Add(this.label4);
            this.pnlCaption.Controls.Add(this.pbInbound);
            this.pnlCaption.Controls.Add(this.lblInbound);
            this.pnlCaption.Controls.Add(this.lblDescription);
            this.pnlCaption.Controls.Add(this.lblCurrentType);
            this.pnlCaption.Controls.Add(this.lblMsgStruct);
            this.pnlCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCaption.Location = new System.Drawing.Point(0, 0);
            this.pnlCaption.Margin = new System.Windows.Forms.Padding(0);
            this.pnlCaption.Name = "pnlCaption";
            this.pnlCaption.Size = new System.Drawing.Size(634, 82);
            this.pnlCaption.TabIndex = 24;
            // 
            // pnlBottomLine
            // 
            this.pnlBottomLine.BackColor = System.Drawing.Color.Black;
            this.pnlBottomLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomLine.Location = new System.Drawing.Point(0, 81);
            this.pnlBottomLine.Name = "pnlBottomLine";
            this.pnlBottomLine.Size = new System.Drawing.Size(634, 1);
            this.pnlBottomLine.TabIndex = 35;
            // 
            // btnTest
            // 
            this.btnTest.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.btnTest.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnTest.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnTest.FlatAppearance.BorderSize = 0;
            this.btnTest.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(196)))), ((int)(((byte)(196)))));
            this.btnTest.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.btnTest.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTest.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnTest.Image = ((System.Drawing.Image)(resources.GetObject("btnTest.Image")));
            this.btnTest.Location = new System.Drawing.Point(429, 45);
            this.btnTest.Name = "btnTest";
            this.btnTest.Padding = new System.Windows.Forms.Padding(5);
            this.btnTest.Size = new System.Drawing.Size(22, 22);
            this.btnTest.TabIndex = 34;
            this.btnTest.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnTest.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolTip1.SetToolTip(this.btnTest, "Test inbound mapping from current message");
            this.btnTest.UseVisualStyleBackColor = false;
            this.btnTest.Visible = false;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // pnlResp
            // 
            this.pnlResp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlResp.Controls.Add(this.btnGoto);
            this.pnlResp.Controls.Add(this.lblResp);
            this.pnlResp.Location = new System.Drawing.Point(430, 6);
            this.pnlResp.Name = "pnlResp";
            this.pnlResp.Size = new System.Drawing.Size(204, 29);
            this.pnlResp.TabIndex = 32;
            this.pnlResp.Visible = false;
            // 
            // btnGoto
            // 
            this.btnGoto.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.btnGoto.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnGoto.FlatAppearance.BorderSize = 0;
            this.btnGoto.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(196)))), ((int)(((byte)(196)))));
            this.btnGoto.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.btnGoto.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnGoto.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnGoto.Location = new System.Drawing.Point(117, 1);
            this.btnGoto.Name = "btnGoto";
            this.btnGoto.Size = new System.Drawing.Size(85, 27);
            this.btnGoto.TabIndex = 1;
            this.btnGoto.Text = "Go to source";
            this.btnGoto.UseVisualStyleBackColor = false;
            this.btnGoto.Click += new System.EventHandler(this.btnGoto_Click);
            // 
            // lblResp
            // 
            this.lblResp.AutoSize = true;
            this.lblResp.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblResp.Location = new System.Drawing.Point(4, 7);
            this.lblResp.Name = "lblResp";
            this.lblResp.Size = new System.Drawing.Size(130, 15);
            this.lblResp.TabIndex = 0;
            this.lblResp.Text = "Response for QRYA01";
            // 
            // btnOpenMessage
            // 
            this.btnOpenMessage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.btnOpenMessage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnOpenMessage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOpenMessage.FlatAppearance.BorderSize = 0;
            this.btnOpenMessage.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(196)))), ((int)(((byte)(196)))));
            this.btnOpenMessage.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.btnOpenMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOpenMessage.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnOpenMessage.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenMessage.Image")));
            this.btnOpenMessage.Location = new System.Drawing.Point(386, 45);
            this.btnOpenMessage.Name = "btnOpenMessage";
            this.btnOpenMessage.Size = new System.Drawing.Size(22, 22);
            this.btnOpenMessage.TabIndex = 31;
            this.btnOpenMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOpenMessage.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolTip1.SetToolTip(this.btnOpenMessage, "Browse to HL7 file to create a mapping rule from");
            this.btnOpenMessage.UseVisualStyleBackColor = false;
            this.btnOpenMessage.Click += new System.EventHandler(this.btnOpenMessage_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label4.Location = new System.Drawing.Point(9, 51);
            this.label4.Margin = new System.Windows.Forms.Padding(0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(75, 15);
            this.label4.TabIndex = 28;
            this.label4.Text = "Loaded files";
            // 
            // pbInbound
            // 
            this.pbInbound.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbInbound.Image = ((System.Drawing.Image)(resources.GetObject("pbInbound.Image")));
            this.pbInbound.Location = new System.Drawing.Point(600, 0);
            this.pbInbound.Margin = new System.Windows.Forms.Padding(0);
            this.pbInbound.Name = "pbInbound";
            this.pbInbound.Size = new System.Drawing.Size(34, 20);
            this.pbInbound.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbInbound.TabIndex = 23;
            this.pbInbound.TabStop = false;
            this.pbInbound.Visible = false;
            // 
            // lblInbound
            // 
            this.lblInbound.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInbound.BackColor = System.Drawing.Color.Transparent;
            this.lblInbound.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblInbound.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblInbound.Location = new System.Drawing.Point(544, -1);
            this.lblInbound.Margin = new System.Windows.Forms.Padding(0);
            this.lblInbound.Name = "lblInbound";
            this.lblInbound.Size = new System.Drawing.Size(59, 19);
            this.lblInbound.TabIndex = 27;
            this.lblInbound.Text = "Inbound";
            this.lblInbound.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblInbound.Visible = false;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblDescription.Location = new System.Drawing.Point(381, 14);
            this.lblDescription.Margin = new System.Windows.Forms.Padding(0);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(62, 15);
            this.lblDescription.TabIndex = 21;
            this.lblDescription.Text = "Event type";
            this.lblDescription.Visible = false;
            // 
            // lblCurrentType
            // 
            this.lblCurrentType.ForeColor = System.Drawing.Color.Red;
            this.lblCurrentType.Location = new System.Drawing.Point(0, 47);
            this.lblCurrentType.Margin = new System.Windows.Forms.Padding(0);
            this.lblCurrentType.Name = "lblCurrentType";
            this.lblCurrentType.Size = new System.Drawing.Size(16, 23);
            this.lblCurrentType.TabIndex = 22;
            // 
            // lblMsgStruct
            // 
            this.lblMsgStruct.BackColor = System.Drawing.Color.White;
            this.lblMsgStruct.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMsgStruct.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblMsgStruct.ForeColor = System.Drawing.Color.Black;
            this.lblMsgStruct.Location = new System.Drawing.Point(0, 0);
            this.lblMsgStruct.Margin = new System.Windows.Forms.Padding(0);
            this.lblMsgStruct.Name = "lblMsgStruct";
            this.lblMsgStruct.Size = new System.Drawing.Size(634, 42);
            this.lblMsgStruct.TabIndex = 0;
            this.lblMsgStruct.Text = "  Messages structure of event type";
            this.lblMsgStruct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ofd
            // 
            this.ofd.Filter = "HL7 files (*.hl7)|*.hl7|Text files (*.txt)|*.txt|HL7 V2.XML files (*.xml)|*.xml|All files (*.*)|*.*";
            // 
            // messageStructureView
            // 
            this.messageStructureView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageStructureView.Location = new System.Drawing.Point(0, 30);
            this.messageStructureView.Name = "messageStructureView";
            this.messageStructureView.Size = new System.Drawing.Size(211, 44);
            this.messageStructureView.TabIndex = 3;
            // 
            // eventTypeStructureView
            // 
            this.eventTypeStructureView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.eventTypeStructureView.Location = new System.Drawing.Point(0, 30);
            this.eventTypeStructureView.Name = "eventTypeStructureView";
            this.eventTypeStructureView.Size = new System.Drawing.Size(211, 169);
            this.eventTypeStructureView.TabIndex = 4;
            // 
            // messageTextView
            // 
            this.messageTextView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageTextView.Location = new System.Drawing.Point(1, 0);
            this.messageTextView.Name = "messageTextView";
            this.messageTextView.Size = new System.Drawing.Size(419, 276);
            this.messageTextView.TabIndex = 5;
            // 
            // cmbEventTypes
            // 
            this.cmbEventTypes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cmbEventTypes.DropDownHeight = 300;
            this.cmbEventTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEventTypes.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmbEventTypes.ForeColor = System.Drawing.Color.White;
            this.cmbEventTypes.FormattingEnabled = true;
            this.cmbEventTypes.GetItemValuesHandler = null;
            this.cmbEventTypes.IntegralHeight = false;
            this.cmbEventTypes.Location = new System.Drawing.Point(256, 11);
            this.cmbEventTypes.Name = "cmbEventTypes";
            this.cmbEventTypes.Size = new System.Drawing.Size(100, 22);
            this.cmbEventTypes.TabIndex = 33;
            this.toolTip1.SetToolTip(this.cmbEventTypes, "Select the event type to create a mapping rule for");
            // 
            // cmbLoadedFiles
            // 
            this.cmbLoadedFiles.BackColor = System.Drawing.Color.White;
            this.cmbLoadedFiles.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cmbLoadedFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLoadedFiles.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmbLoadedFiles.ForeColor = System.Drawing.Color.Black;
            this.cmbLoadedFiles.FormattingEnabled = true;
            this.cmbLoadedFiles.GetItemValuesHandler = null;
            this.cmbLoadedFiles.Location = new System.Drawing.Point(85, 47);
            this.cmbLoadedFiles.Margin = new System.Windows.Forms.Padding(0);
            this.cmbLoadedFiles.MaxDropDownItems = 25;
            this.cmbLoadedFiles.Name = "cmbLoadedFiles";
            this.cmbLoadedFiles.Size = new System.Drawing.Size(271, 22);
            this.cmbLoadedFiles.TabIndex = 30;
            this.toolTip1.SetToolTip(this.cmbLoadedFiles, "Select one of the previosly loaded Hl7 files");
            // 
            // MessageView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.spUpper);
            this.Controls.Add(this.pnlCaption);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MessageView";
            this.Size = new System.Drawing.Size(634, 384);
            this.spUpper.Panel1.ResumeLayout(false);
            this.spUpper.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spUpper)).EndInit();
            this.spUpper.ResumeLayout(false);
            this.spMain.Panel1.ResumeLayout(false);
            this.spMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spMain)).EndInit();
            this.spMain.ResumeLayout(false);
            this.splStructure.Panel1.ResumeLayout(false);
            this.splStructure.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splStructure)).EndInit();
            this.splStructure.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbMessageResult)).EndInit();
            this.pnlCaption.ResumeLayout(false);
            this.pnlCaption.PerformLayout();
            this.pnlResp.ResumeLayout(false);
            this.pnlResp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbInbound)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer spUpper;
        private System.Windows.Forms.SplitContainer spMain;
        private System.Windows.Forms.SplitContainer splStructure;
        private System.Windows.Forms.Label lblMessageStructure;
        private System.Windows.Forms.Label lblEventStructrure;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblStatus;
        private MessageStructureView messageStructureView;
        private EventTypeStructureView eventTypeStructureView;
        private System.Windows.Forms.Panel pnlCaption;
        private System.Windows.Forms.PictureBox pbInbound;
        private System.Windows.Forms.Label lblInbound;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label lblCurrentType;
        private System.Windows.Forms.Label lblMsgStruct;
        private System.Windows.Forms.Label label4;
        private HL7ComboBox cmbLoadedFiles;
        private System.Windows.Forms.Button btnOpenMessage;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.OpenFileDialog ofd;
        private System.Windows.Forms.Panel pnlResp;
        private System.Windows.Forms.Button btnGoto;
        private System.Windows.Forms.Label lblResp;
        private HL7ComboBox cmbEventTypes;
        private System.Windows.Forms.Button btnTest;
        private MessageTextView messageTextView;
        private System.Windows.Forms.Panel pnlBottomLine;
        private System.Windows.Forms.PictureBox pbMessageResult;
        private System.Windows.Forms.Panel pnlLeft;
    }
}
