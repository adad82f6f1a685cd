/*
 * Window, menu and grid event handlers for the service configuration tool. Clicking a grid row
 * loads a CONFIGURATION key or a DICOM application into the edit boxes, and _SelectedConfiguration
 * or _SelectedDICOMApplication then decides whether Save inserts or updates. The provider radio
 * buttons load a connection string into txtConnectionString. SaveConnStringForAll saves that
 * string and provider to this tool's config first, then rewrites DicomServer.ini, and then copies
 * them into the other executables' configs. Other handlers open rule files in Notepad, send a
 * DICOM C-ECHO, pick folders and re-check the license after registration.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using CommonControls;
using System.Configuration;
using System.IO;
using System.ServiceProcess;
using SOLVINIX.LicenseLib;
using HL7MSG;
using HL7Receiver;

namespace HL7ServiceConfiguration
{
    public partial class MainForm : Form
    {
        #region Form Events

        /// <summary>
        /// Raised on every size change; only entering the minimized state hands off to OnMinimized,
        /// so restoring or resizing does nothing here.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Check if the form is minimized
            if (this.WindowState == FormWindowState.Minimized)
                this.OnMinimized();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (MessageBox.Show("Are you sure?", "Exit HL7 Service Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // CheckTotalChanged runs only after the user answers Yes; answering No sets Cancel
                // and the window stays open. Every close path, including the Exit menu's Close
                // call, passes through this prompt.
                this.CheckTotalChanged(true);
            }
            else
                e.Cancel = true;
        }

        private void btnOpenInNotepad_Click(object sender, EventArgs e)
        {
            OpenFileForEdit("msgRules", cbMessageConfiguratuionVersions.Text);
        }

        /// <summary>
        /// The version text is appended to the base name with no separator, so "msgRules" with
        /// version "2.5" opens "msgRules2.5" in the startup folder. If that file is missing,
        /// nothing happens and no message is shown. The editor is started without waiting, so it
        /// runs on its own.
        /// </summary>
        private void OpenFileForEdit(string FileName, string MsgVersion)
        {
            string filePath = Path.Combine(Application.StartupPath, FileName + MsgVersion);
            if (File.Exists(filePath))
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "Notepad";
                p.StartInfo.Arguments = filePath;
                p.Start();
            }
        }

        private void btnOpenSegDefsInNotepad_Click(object sender, EventArgs e)
        {
            OpenFileForEdit("segDefs", cbMessageConfiguratuionVersions.Text);
        }

        /// <summary>
        /// Same as the message rules button, but it takes the version from the application tab's
        /// combo box.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            OpenFileForEdit("msgRules", cbAppMessageConfiguratuionVersions.Text);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            OpenFileForEdit("segDefs", cbAppMessageConfiguratuionVersions.Text);
        }

        private void minimizeToTrayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.OnMinimized();
        }

        private void aboutHL7SenderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About about = new About();
            about.ShowDialog();
        }

        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenRegisterScreen();
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            OpenRegisterScreen();
        }

        void OpenRegisterScreen()
        {
            Register r = new Register(Program._license, lblExpirationDays.Text != "" ? lblExpirationDays.Text : "NotRelevant");
            r.ShowDialog();
            // When the dialog was not activated, the license and the buttons are left as they
            // were.
            if (r.WasActivated)
            {
                // A fresh License replaces Program._license, and its Check result decides whether
                // the register button and menu item stay visible.
                Program._license = new License();
                bool register = Program._license.Check();
                if (register)
                {
                    btnRegister.Visible = false;
                    registerToolStripMenuItem.Visible = false;
                    lblExpirationDays.Text = "";
                }
                else
                {
                    btnRegister.Visible = true;
                    registerToolStripMenuItem.Visible = true;
                }

            }
        }

        private void toolSaveStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveConfigClick();
        }

        private void toolExitStripMenuItem_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so the confirmation prompt applies here as well.
            this.Close();
        }

        private void startHL7ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ServiceHandlingClicked();
        }

        private void startDICOMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.DICOMServiceHandlingClicked();
        }

        #endregion

        #region Confifuration Tab
        private void btnNewConf_Click(object sender, EventArgs e)
        {
            ClearConfifuration();
        }
        private void dgvConfigurations_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 is the header row, which holds no configuration.
            if (e.RowIndex == -1)
                return;
            // Clicks on the delete column are left to CellContentClick, so deleting a row does not
            // also load it for editing.
            if (dgvConfigurations.Columns[e.ColumnIndex].Name != "clmDeleteConf")
            {
                // A non-empty selected key switches btnSaveConf_Click from insert to update.
                this._SelectedConfiguration = dgvConfigurations.Rows[e.RowIndex].Cells["clmConfKey"].Value.ToString();
                this.txtConfKey.Text = dgvConfigurations.Rows[e.RowIndex].Cells["clmConfKey"].Value.ToString();
                txtConfKey.Enabled = false;
                this.txtConfValue.Text = dgvConfigurations.Rows[e.RowIndex].Cells["clmConfValue"].Value.ToString();
                this.txtConfDescription.Text = dgvConfigurations.Rows[e.RowIndex].Cells["clmConfDescription"].Value.ToString();

                // The colors are reset after the text is set, so any change highlighting raised
                // while loading the values is cleared.
                this.txtConfKey.BackColor = System.Drawing.Color.White;
                this.txtConfValue.BackColor = System.Drawing.Color.White;
                this.txtConfDescription.BackColor = System.Drawing.Color.White;

                this.btnSaveConf.Text = "Update";
            }
        }

        private void dgvConfigurations_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
                return;
            if (dgvConfigurations.Columns[e.ColumnIndex].Name == "clmDeleteConf")
                if (MessageBox.Show("Are you sure you want to delete '" + dgvConfigurations.Rows[e.RowIndex].Cells["clmConfKey"].Value.ToString() + "' key from configuration?", "Delete Configuration key", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // After the delete, the grid is reloaded and the edit boxes are cleared, so a
                    // deleted key cannot stay selected and later drive an update.
                    DAL.DBService.DeleteConfigurationKey(dgvConfigurations.Rows[e.RowIndex].Cells["clmConfKey"].Value.ToString());
                    this.FillConfigurations();
                    this.ClearConfifuration();
                }
        }

        private void btnSaveConf_Click(object sender, EventArgs e)
        {
            // An empty key is rejected before any database call.
            if (txtConfKey.Text == "")
            {
                MessageBox.Show("Please enter key name!");
                return;
            }

            if (this._SelectedConfiguration == "")
            {
                // In add mode the trimmed key is looked up, and any result other than the
                // "***NotExists***" marker counts as an existing key, so the insert is refused.
                if (DAL.DBService.GetCONFIGURATIONValue(this.txtConfKey.Text.Trim(), true) != "***NotExists***")
                {
                    MessageBox.Show("Such key name exists already!");
                    return;
                }
                DAL.DBService.InsertFIGURATIONValue(this.txtConfKey.Text, this.txtConfValue.Text, this.txtConfDescription.Text);
            }
            else
            {
                DAL.DBService.UpdateCONFIGURATIONValue(this.txtConfKey.Text, this.txtConfValue.Text, this.txtConfDescription.Text);
            }
            // Both paths end in add mode with a reloaded grid.
            ClearConfifuration();
            this.FillConfigurations();

        }
        #endregion

        #region DICOM Tab

        private void btnDICOMServiceHandling_Click(object sender, EventArgs e)
        {
            this.DICOMServiceHandlingClicked();
        }

        private void btnInstallDICOMServer_Click(object sender, EventArgs e)
        {
            // The INI is written before the installer runs, so the install sees the current
            // database settings.
            BuildDICOMServerConnectionString();
            Program.InstallDICOMServer();
        }

        void BuildDICOMServerConnectionString()
        {
            // _Save stays true unless the SQLite check fails. When it is false the file is not
            // written, and the previous INI is kept.
            bool _Save = true;
            // The file always has two lines: the "[DB]" header and a ConnectionString line. On
            // first run the second line stays empty.
            string[] linesToWrite = {"",""};
            linesToWrite[0] = "[DB]";

            if (!_FirstRun)
            {
                SqlConnectionStringBuilder builder = null;
                if (!this.rbSQLite.Checked)
                    builder = new SqlConnectionStringBuilder(txtConnectionString.Text);

                // The branch follows the radio buttons, as the builder and the connection string
                // text do; SaveConnStringForAll has saved that provider before calling this method.
                if (this.GetProviderName() == "System.Data.SqlClient")
                {
                    // Translates the client string into an OLE DB string. For example, "Data
                    // Source=.\sqlexpress;Initial Catalog=HL7;integrated security=SSPI" becomes
                    // ConnectionString="Provider=SQLOLEDB.1;Initial Catalog=HL7;Data
                    // Source=.\sqlexpress;Integrated Security=SSPI;". Without integrated security,
                    // the user, password, TrustServerCertificate, Encrypt and timeout are written
                    // instead.
                    linesToWrite[1] = "ConnectionString=\"Provider=SQLOLEDB.1;Initial Catalog=" + builder.InitialCatalog + ";Data Source=" + builder.DataSource + (builder.IntegratedSecurity ? ";Integrated Security=SSPI;" : ";Uid=" + builder.UserID + ";Pwd=" + builder.Password + ";TrustServerCertificate=" + builder.TrustServerCertificate.ToString() + ";Encrypt=" + builder.Encrypt.ToString() + ";Connection Timeout=" + builder.ConnectTimeout.ToString()) + "\"";
                }
                else
                    if (this.GetProviderName() == "mysql")
                    {
                        // SqlConnectionStringBuilder takes Server, Database, Uid and Pwd as
                        // synonyms, so the MySQL text parses too. For example,
                        // "Server=localhost;Database=hl7;Uid=root;Pwd=;" gives
                        // "Provider=MSDASQL;Database=hl7;DSN=mysql;UID=root;PWD=". Any host other
                        // than "localhost" is written as ";Server=host" instead of the DSN.
                        linesToWrite[1] = "ConnectionString=\"Provider=MSDASQL;Database=" + builder.InitialCatalog + (builder.DataSource == "localhost" ? ";DSN=mysql" : ";Server=" + builder.DataSource) + ";UID=" + builder.UserID + ";PWD=" + builder.Password + "\"";
                    }
                    else
                        if (this.GetProviderName() == "SQLite")
                        {
                            // A SQLite database passes only when IfBuiltInDataBase accepts it for
                            // the startup folder; the INI then carries an empty connection line.
                            if (DAL.SQLiteDBService.IfBuiltInDataBase(txtConnectionString.Text, Application.StartupPath))
                                linesToWrite[1] = "";
                            else
                            {
                                MessageBox.Show("Dicom server DB is not synchronized with HL7 applications!", "Error");
                                _Save = false;
                            }
                        }
            }
            // WriteAllLines replaces the whole file rather than appending to it.
            if (_Save)
                System.IO.File.WriteAllLines(Application.StartupPath + "\\DicomServer.ini", linesToWrite);
        }
        #endregion

        /// <summary>
        /// Returns false only when saving this tool's own config fails. When config is null, that
        /// save is skipped and the method still returns true after the INI and the other configs
        /// are written.
        /// </summary>
        private bool SaveConnStringForAll(bool installDICOMServer)
        {
            if (!this.rbSQLite.Checked)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(txtConnectionString.Text);
            }
            if (config != null)
            {
                ConnectionStringSettings loaded = config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"];
                // The current values are captured before the assignment so the catch block can put
                // them back. The null-conditional operator gives nulls when the entry is missing.
                string loadedString = loaded?.ConnectionString, loadedProvider = loaded?.ProviderName;
                try
                {
                     
                    // A failure saving this tool's own config is shown, and the INI and the other
                    // tools' configs are then left as they were.
                    config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString = txtConnectionString.Text;
                    config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName = this.GetProviderName();
                    config.Save(System.Configuration.ConfigurationSaveMode.Full);
                }
                catch (Exception ex)
                {
                    // The loaded values are put back, so that the next save tries the new ones again.
                    if (loaded != null)
                    {
                        loaded.ConnectionString = loadedString;
                        loaded.ProviderName = loadedProvider;
                    }
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            // This runs after config.Save, so the INI follows only a saved provider.
            this.BuildDICOMServerConnectionString();
            // The installer runs only when the caller asks for it and the DICOM menu item's text
            // still contains "not installed".
            if (installDICOMServer)
                if (startDICOMToolStripMenuItem.Text.Contains("not installed"))
                    Program.InstallDICOMServer();

            // Now update connection string in other exe configs
            this.SetConnectionStringInConfig("\\HL7Mapper.exe");
            this.SetConnectionStringInConfig("\\WorklistManager.exe");
            this.SetConnectionStringInConfig("\\DICOMMapper.exe");
            return true;
        }

        private void SetConnectionStringInConfig(string EXEName)
        {
            // EXEName starts with a backslash because it is joined straight onto the startup path.
            // For example, "\\HL7Mapper.exe" becomes "<startup>\HL7Mapper.exe".
            string fullEXPath = Application.StartupPath + EXEName;
            // An executable without a .config file next to it is skipped with no message.
            if (System.IO.File.Exists(fullEXPath + ".config"))
            {
                // OpenExeConfiguration takes the executable's path and opens the matching .config
                // file.
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(fullEXPath);
                configuration.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString = this.txtConnectionString.Text;
                configuration.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName = this.GetProviderName();
                configuration.Save(ConfigurationSaveMode.Modified);
            }
        }

        private void FillTRANSFER_SYNTAX_GROUP()
        {
            DAL.DBService.GetTRANSFER_SYNTAX_GROUP();
        }

        private void FillConfigurations()
        {
            // The flag is set to true first and lowered only when the table is missing, so each
            // call recomputes it.
            ConfigurationTableExists = true;
            // The grid is unbound before the check, so a missing table leaves it empty and
            // disables the edit panel.
            dgvConfigurations.DataSource = null;
            if (!DAL.DBService.IfTableExists("CONFIGURATION"))
            {
                ConfigurationTableExists = false;
                this.pnlConfigEdit.Enabled = false;
                return;
            }
            DataTable d;
            d = DAL.DBService.GetConfigurationValues();
            if (d != null)
            {
                // With column generation off, only the designer's columns whose data properties
                // match the table's columns are shown.
                dgvConfigurations.AutoGenerateColumns = false;
                dgvConfigurations.DataSource = d;
            }
        }

        private void FillDICOMApplications()
        {
            ApplicationTableExists = true;
            dgvDApps.DataSource = null;
            if (!DAL.DBService.IfTableExists("DICOM_APPLICATIONS"))
            {
                ApplicationTableExists = false;
                this.pnlDICOMApplicationsEdit.Enabled = false;
                this.DCMProfileColumnExists = false;
                return;
            }
            DataTable d = DAL.DBService.GetDICOMApplications();
            if (d != null)
            {
                // This records whether the table has a dcm_profile column; a null table also
                // counts as no column. btnSaveApp_Click reads the flag to choose its last
                // argument.
                this.DCMProfileColumnExists = d.Columns.Contains("dcm_profile");
                dgvDApps.AutoGenerateColumns = false;
                dgvDApps.DataSource = d;
            }
            else
                this.DCMProfileColumnExists = false;
        }

        private void dgvDApps_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
                return;
            if (dgvDApps.Columns[e.ColumnIndex].Name == "clmDeleteApp")
                if (MessageBox.Show("Are you sure you want to " +
                    "delete '" + dgvDApps.Rows[e.RowIndex].Cells["clmAETitle"].Value.ToString() +
                    "' application?", "Delete DICOM Application", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The application is deleted by its numeric ID, not by the AE title shown in
                    // the prompt.
                    DAL.DBService.DeleteDICOMApplication(Convert.ToInt32(dgvDApps.Rows[e.RowIndex].Cells["clmAppID"].Value));
                    // Must refresh the grid values
                    this.FillDICOMApplications();
                    this.ClearDICOMApplication();
                }
        }

        private void ClearConfifuration()
        {
            this._SelectedConfiguration = "";
            this.txtConfKey.Text = "";
            this.txtConfKey.Enabled = true;
            this.txtConfValue.Text = "";
            this.txtConfDescription.Text = "";

            this.txtConfKey.BackColor = System.Drawing.Color.White;
            this.txtConfValue.BackColor = System.Drawing.Color.White;
            this.txtConfDescription.BackColor = System.Drawing.Color.White;

            this.btnSaveConf.Text = "Add";
        }

        private void ClearDICOMApplication()
        {
            // -1 marks add mode for btnSaveApp_Click; any other value is the row ID to update.
            this._SelectedDICOMApplication = -1;
            this.txtAppAETitle.Text = "";
            this.txtAppHost.Text = "";
            this.txtAppPort.Text = "";
            this.txtAppAlias.Text = "";

            this.txtAppAETitle.BackColor = System.Drawing.Color.White;
            this.txtAppHost.BackColor = System.Drawing.Color.White;
            this.txtAppPort.BackColor = System.Drawing.Color.White;
            this.txtAppAlias.BackColor = System.Drawing.Color.White;

            this.btnSaveApp.Text = "Add";

        }

        private void btnNewApp_Click(object sender, EventArgs e)
        {
            ClearDICOMApplication();
        }

        private void btnSaveApp_Click(object sender, EventArgs e)
        {
            // All four boxes must be filled; a box holding only spaces counts as filled.
            if (txtAppAETitle.Text == "" || txtAppHost.Text == "" || txtAppPort.Text == "" ||
                txtAppAlias.Text == "")
            {
                MessageBox.Show("Please enter all values");
                return;
            }
            // Validate port
            try
            {
                // Any text Convert.ToInt32 accepts passes; "104" is accepted. "abc" throws
                // FormatException and a number beyond the Int32 range throws OverflowException,
                // and both end in "Invalid port".
                Convert.ToInt32(txtAppPort.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Invalid port");
                return;
            }
            // Add or edit to the database
            if (this._SelectedDICOMApplication == -1)
            {
                // The profile argument is a single space when the dcm_profile column exists and
                // "None" otherwise. The port is passed as the text the user typed.
                DAL.DBService.InsertDICOMApplication(txtAppAlias.Text, txtAppAETitle.Text, txtAppHost.Text, txtAppPort.Text, DCMProfileColumnExists ? " " : "None");
            }
            else
            {
                DAL.DBService.UpdateDICOMApplication(this._SelectedDICOMApplication,
                    txtAppAlias.Text, txtAppAETitle.Text, txtAppHost.Text, txtAppPort.Text, DCMProfileColumnExists ? " " : "None");
            }
            // The form is cleared before the reload, which returns it to add mode with -1 as the
            // selection.
            this.ClearDICOMApplication();
            this.FillDICOMApplications();
        }

        private void dgvDApps_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
                return;
            if (dgvDApps.Columns[e.ColumnIndex].Name != "clmDeleteApp")
            {
                this._SelectedDICOMApplication = Convert.ToInt32(dgvDApps.Rows[e.RowIndex].Cells["clmAppID"].Value);
                this.txtAppAETitle.Text = dgvDApps.Rows[e.RowIndex].Cells["clmAETitle"].Value.ToString();
                this.txtAppHost.Text = dgvDApps.Rows[e.RowIndex].Cells["clmDAHost"].Value.ToString();
                this.txtAppPort.Text = dgvDApps.Rows[e.RowIndex].Cells["clmDAPort"].Value.ToString();
                this.txtAppAlias.Text = dgvDApps.Rows[e.RowIndex].Cells["clmAlias"].Value.ToString();
                // The colors are reset after the values are set, so any highlight raised by
                // TextChanged while loading is cleared.
                this.txtAppAETitle.BackColor = System.Drawing.Color.White;
                this.txtAppHost.BackColor = System.Drawing.Color.White;
                this.txtAppPort.BackColor = System.Drawing.Color.White;
                this.txtAppAlias.BackColor = System.Drawing.Color.White;
                this.btnSaveApp.Text = "Update";
            }
        }

        private void txtDICOMAppTextChanged(object sender, EventArgs e)
        {
            (sender as TextBox).BackColor = HL7UIDefinitions.ChangedBackground;

        }

        private void rbMSSQL_Click(object sender, EventArgs e)
        {
            this.LoadConnectionStringToView(this.rbMSSQL.Tag.ToString());
        }


        private void rbMySQL_Click(object sender, EventArgs e)
        {
            LoadConnectionStringToView(this.rbMySQL.Tag.ToString());
        }

        private void LoadConnectionStringToView(string ProviderName)
        {
            lblQueue.Text = "";
            lblQueue.Visible = false;

            // This check reads the connection text as it stands before this method replaces it
            // below.
            this.btnBuiltIn.Enabled = (this.rbMSSQL.Checked && !this.txtConnectionString.Text.Contains("RZ_DICOM_HL7"));

            // The wizard button is hidden for MySQL. The MySQL case also sets no tooltip, so the
            // last tooltip set is kept.
            this.btnWizard.Visible = this.rbMSSQL.Checked || this.rbSQLite.Checked;

            switch (ProviderName)
            {
                case "System.Data.SqlClient":
                    this.btnWizard.Text = "Connection Wizard";
                    this.toolTipMain.SetToolTip(btnWizard, "Run UDL connection wizard");
                    break;
                case "mysql":
                    this.btnWizard.Text = "Connection Wizard";
                    break;
                case "SQLite":
                    this.btnWizard.Text = "Select Data Base";
                    this.toolTipMain.SetToolTip(btnWizard, "Select SQLite Data Base file");
                    break;
            }

            // The saved string comes back only when the saved provider matches the selected one.
            // For example, with System.Data.SqlClient saved, clicking MySQL shows
            // "Server=localhost;Database=;Uid=root;Pwd=;", and clicking MSSQL again restores the
            // saved string.
            if (!_FirstRun && config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName == ProviderName)
                txtConnectionString.Text = config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString;
            else
                switch (ProviderName)
                {
                    case "System.Data.SqlClient":
                        txtConnectionString.Text = @"Data Source=.\sqlexpress;Initial Catalog=;integrated security=SSPI;persist security info=False";
                        break;
                    case "mysql":
                        txtConnectionString.Text = @"Server=localhost;Database=;Uid=root;Pwd=;";
                        break;
                    case "SQLite":
                        // The default SQLite database is DicomServer.db in the startup folder.
                        txtConnectionString.Text = @"Data Source=" + Path.Combine(Application.StartupPath, "DicomServer.db") + "; Version=3;";
                        break;
                }
            // The queue check runs after the new text is in place, so it sees the selected
            // provider's string.
            this.CheckQueueTable(false);
        }

        private void rbSQLite_Click(object sender, EventArgs e)
        {
            this.LoadConnectionStringToView(this.rbSQLite.Tag.ToString());
        }

        private void btnEcho_Click(object sender, EventArgs e)
        {
            // Logs go to HL7\LOGS under the user's Personal folder, which is created when missing.
            string LOGS_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"HL7\LOGS");
            if (!Directory.Exists(LOGS_FOLDER))
            {
                Directory.CreateDirectory(LOGS_FOLDER);
            }
            string outputFile = Path.Combine(LOGS_FOLDER, @"LastEchoToDICOMApplication.log");

            try
            {
                // The calling AE title is "HL7", and the target comes from the application edit
                // boxes. The port must fit a UInt16, so "104" works, while "70000" throws
                // OverflowException and lands in the catch. An empty return string means success;
                // any other text is the failure reason.
                string ret = DICOMHandler.Echo.SendEcho(outputFile, "HL7", this.txtAppAETitle.Text.Trim(), this.txtAppHost.Text.Trim(), Convert.ToUInt16(this.txtAppPort.Text.Trim()), 10);
                if (ret != string.Empty)
                {
                    MessageBox.Show("C-ECHO failed.\r\n" + ret + "\r\nSee log in " + outputFile);
                }
                else
                {
                    MessageBox.Show("C-ECHO succeeded.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void btnSelectReceivedFolder_Click(object sender, EventArgs e)
        {
            // The text box changes only when the dialog returns OK; cancelling keeps the previous
            // path.
            if (this.fbdStoreMessagesFolder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtPathToSaveFiles.Text = this.fbdStoreMessagesFolder.SelectedPath;
            }
        }

        private void btnRemApplBrowseOutgoingFolderPath_Click(object sender, EventArgs e)
        {
            // As with the received folder, the path is copied only when the dialog returns OK.
            if (this.fbdBrowseOutgoungHotFolder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtRemApplOutgoingFolderPath.Text = this.fbdBrowseOutgoungHotFolder.SelectedPath;
            }
        }

        private void btnGetMappingFiles_Click(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed disposal releases the designer's components container; the base class
            // then disposes the form itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
