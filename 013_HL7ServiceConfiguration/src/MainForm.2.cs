/*
 * Loads the service's settings from HL7Service.exe.config beside this program, upgrades the file
 * through a fixed series of steps, fills the form's controls with defaults for missing keys, and
 * writes the edited values back on save. The same config field is shared by loading,
 * validation-free readers such as LoadMsgVersions, and SaveConfiguration, so LoadConfiguration
 * must run before any save. Saving goes through SaveConfigClick, which runs AllIsValid first and
 * then SaveConfiguration. The rest drives the tray icon, starts and stops the two services through
 * their ServiceController fields, and lets the window be dragged with the mouse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Configuration;
using HL7MSG;
using DAL;
using CommonControls;
using HL7ServiceConfiguration.Properties;

namespace HL7ServiceConfiguration
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Opens the config file, runs the upgrade steps, then copies each appSetting into its
        /// control and refreshes the dependent parts of the form; if the file is missing or cannot
        /// be opened or upgraded, the tab control and Save item are disabled instead.
        /// </summary>
        private void LoadConfiguration()
        {
            // The folder and file name are joined with a backslash, so the path assumes
            // Windows-style separators.
            string path = Application.StartupPath + "\\HL7Service.exe.config";
            var _configFile = new ExeConfigurationFileMap();
            _configFile.ExeConfigFilename = path;
            // Cleared by either failure branch below; it decides between filling the form and
            // disabling it.
            bool CanContinue = true;
            if( File.Exists( path ) )
            {
                try
                {
                    // ConfigurationUserLevel.None maps only the given exe config file, with no
                    // per-user overlay.
                    config = ConfigurationManager.OpenMappedExeConfiguration( _configFile, ConfigurationUserLevel.None );
               
                    // Each upgrade step that reports a change is followed by reopening the file
                    // from disk, so the next step works on the saved result; the last step's
                    // result does not cause a reopen.
                    if( ConfigurationHandler.UpgradeConfigFileToVersion1_3( ref config, true ) )
                        config = ConfigurationManager.OpenMappedExeConfiguration( _configFile, ConfigurationUserLevel.None );
                    if( ConfigurationHandler.UpgradeConfigFileToVersion1_4( ref config, true ) )
                        config = ConfigurationManager.OpenMappedExeConfiguration( _configFile, ConfigurationUserLevel.None );
                    if( ConfigurationHandler.UpgradeConfigFileToVersion2_2( ref config, true ) )
                        config = ConfigurationManager.OpenMappedExeConfiguration( _configFile, ConfigurationUserLevel.None );
                    ConfigurationHandler.UpgradeConfigFileToVersion2_3(ref config, true);
                }
                catch( Exception ex )
                {
                    // Any exception from opening or upgrading is shown to the user, and the form
                    // is then disabled through CanContinue.
                    MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                    CanContinue = false;
                }
            }
            else
            {
                MessageBox.Show( "Configuration file (HL7Service.exe.config) does not exist in the startup folder !!!\r\n", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                CanContinue = false;
            }
            if( CanContinue )
            {
                // The combo box index is stored as an integer string, the same form
                // SaveConfiguration writes with SelectedIndex.ToString().
                SetComboBoxValueFromConfig   ( cmbBasicSecurity,                "BasicSecurity",                    0 );
                // Each call uses the third argument only when config is null or the key is absent;
                // a present key always wins, even if empty.
                SetStringValueFromConfig     ( txtListenerPort,                 "ListenerPort",                     "8080"  );
                SetStringValueFromConfig     ( txtMaxRetries,                   "MaxRetries",                       "3"     );
                // The envelope and separator defaults use the space-separated hex byte format that
                // CheckPrefixSuffix validates on save.
                SetStringValueFromConfig     ( txtMLPEnvelopePrefix,            "MLPEnvelopePrefix",                "0xB"   );
                SetStringValueFromConfig     ( txtMLPEnvelopeSuffix,            "MLPEnvelopeSuffix",                "0x1C 0xD" );
                SetStringValueFromConfig     ( txtSegmentSeparator,             "SegmentSeparator",                 "0xD"   );
                SetStringValueFromConfig     ( txtMaxMessageLength,             "MaxMessageLength",                 "16384" );
                SetStringValueFromConfig     ( txtOutPollSeconds,               "OutPollSeconds",                   "30"    );
                SetStringValueFromConfig     ( txtQueueTableName,               "QueueTableName",                   "HL7_QUEUE" );
                SetStringValueFromConfig     ( txtReceiveConnectionTimeout,     "ReceiveConnectionTimeout",         "15000" );
                SetStringValueFromConfig     ( txtSendConnectionTimeout,        "SendConnectionTimeout",            "15000" );
                SetStringValueFromConfig     ( txtMaxMessageLength,             "MaxMessageLength",                 "16384" );
                SetStringValueFromConfig     ( txtRetryFreq,                    "RetryFreq",                        "5"     );
                SetStringValueFromConfig     ( txtMappingFile,                  "MappingXMLName",                   "mapping.hl7kit" );
                SetStringValueFromConfig     ( txtThisApplicationFacility,      "Facility",                         "FAC"   );
                SetStringValueFromConfig     ( txtThisApplicationName,          "ApplicationName",                  "HL7"  );

                SetBooleanValueFromConfig    ( chbLogFullText,                  "LogFullText",                      true );
                SetBooleanValueFromConfig    ( chbReceiveAcknowledge,           "ReceiveAcknowledge",               true );
                SetBooleanValueFromConfig    ( chbSendAcknowledge,              "SendAcknowledge",                  true );
                SetBooleanValueFromConfig    ( chbUnmapped,                     "UnmappedACK",                      false );
                SetBooleanValueFromConfig    ( chbGetSendingFromIncomingMessage,"GetSendingFromIncomingMessage",    false );
                // An empty default leaves the text box blank when the key is absent, so no path or
                // filter is assumed.
                SetStringValueFromConfig     ( txtIncomingHotFolderPath,        "IncomingHotFolderPath",            "" );
                SetStringValueFromConfig     ( txtIncomingHotFolderFilter,      "IncomingHotFolderFilter",          "" );
                SetStringValueFromConfig     ( txtOutgoingFolderPath,           "OutgoingHotFolderPath",            "" );
                SetBooleanValueFromConfig    ( cbIsIncomingHotFolder,           "IsIncomingHotFolder",              false );
                SetBooleanValueFromConfig    ( cbIsOutgoingHotFolder,           "IsOutgoingHotFolder",              false );
                // This check box must be set before LoadRemoteApplications runs below, because
                // that method reads it to decide how many rows to show.
                SetBooleanValueFromConfig    ( chbMultipleDestinations,         "MultipleDestinations",             false );
                SetBooleanValueFromConfig    ( chbXMLV2,                        "XMLV2",                            false );
                SetBooleanValueFromConfig    ( chbConnOpened,                   "ConnOpened",                       false );
                SetStringValueFromConfig     ( txtInterconnectionPause,         "InterConnection",                  "0" );
                SetBooleanValueFromConfig    ( chbInboundEnabled,               "InboundEnabled",                   true );
                SetBooleanValueFromConfig    ( chbOutboundEnabled,              "OutboundEnabled",                  true );
                SetBooleanValueFromConfig    ( chbSaveMess,                     "SaveMessages",                     false );
                SetStringValueFromConfig     ( txtPathToSaveFiles,              "PathToSaveFiles",                  "" );
                // The key is spelled exactly as SaveConfiguration writes it; the two must match
                // for the value to round-trip.
                SetBooleanValueFromConfig    ( cbRunDICOMMapping,              "RunDICOMMApping",                 false );

                // If the HL7ConnectionString entry is missing, the indexer returns null and the
                // exception is swallowed, so the radio buttons, DB service and wizard button stay
                // as they were.
                try
                {
                    txtConnectionString.Text = config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString;
                    // Provider names are compared case-sensitively; any other name leaves both of
                    // these radio buttons untouched.
                    if( config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName == "mysql" )
                        rbMySQL.Checked = true;
                    if( config.ConnectionStrings.ConnectionStrings[ "HL7ConnectionString" ].ProviderName == "SQLite" ) 
                    {
                        rbSQLite.Checked = true;
                        btnWizard.Text = "Select Data Base";
                    }
                    // The DB service is loaded from the text just placed in the box, with the
                    // provider picked by the radio buttons set above.
                    DBService.LoadCurrentDBService( txtConnectionString.Text, GetProviderName(), true );
                    // The built-in button is offered only for MSSQL connection strings that do not
                    // already contain RZ_DICOM_HL7.
                    btnBuiltIn.Enabled = rbMSSQL.Checked && !txtConnectionString.Text.Contains( "RZ_DICOM_HL7" );
                    btnWizard.Visible = rbMSSQL.Checked || rbSQLite.Checked;
                    toolTipMain.SetToolTip( btnWizard,rbMSSQL.Checked ? "Run UDL connection wizard" : "Select SQLite Data Base file" );
                }
                catch (Exception) { }

                // These three run after every control is filled, since they read the
                // multiple-destinations flag, the queue table name and the connection string from
                // the form.
                LoadRemoteApplications();
                LoadMsgVersions();
                CheckQueueTable( false );

                ResetComponentStatus();

                // Mirrors chbSaveMess_CheckedChanged here because that handler may not be attached
                // yet while the values are being loaded.
                txtPathToSaveFiles.Enabled = chbSaveMess.Checked;
                btnSelectReceivedFolder.Enabled = chbSaveMess.Checked;

                // These handlers are attached after the values are set, so filling the check boxes
                // while loading does not count as an edit by the user; they are attached once.
                if( !ChangeHandlersSet )
                {
                    cbIsIncomingHotFolder.CheckedChanged += new EventHandler( cbIsHotFolder_CheckedChanged );
                    cbIsOutgoingHotFolder.CheckedChanged += new EventHandler( cbIsHotFolder_CheckedChanged );
                    chbMultipleDestinations.CheckedChanged += new EventHandler( cbIsHotFolder_CheckedChanged ); 
                    chbSaveMess.CheckedChanged += new EventHandler( chbSaveMess_CheckedChanged );

                    SetMainDataChangedHandling();
                    ChangeHandlersSet = true;
                }

            }
            else
            {
                // Only this branch disables the editor; a later successful load does not re-enable
                // these controls.
                tcMain.Enabled = false;
                toolSaveStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Checks that the queue table exists and has a valid structure, using the label text as
        /// the result flag: empty means everything passed, non-empty holds the warning to show.
        /// </summary>
        private void CheckQueueTable( bool ShowSuccess )
        {
            // The label is cleared first so a warning from an earlier check does not survive a
            // passing one.
            lblQueue.Text = "";
            lblQueue.Visible = false;

            // With no working connection the method stops here, leaving the label hidden and the
            // validity button unchanged.
            if( !CheckConnection(false, ShowSuccess) )
                return;

            string TableName = txtQueueTableName.Text;
            var dt = DBService.IfQueueTableExists( txtConnectionString.Text, GetProviderName(), TableName );
            // A null result means the table was not found; the structure check below is then
            // skipped because the label already holds text.
            if( dt == null )
                lblQueue.Text = TableName + " table doesn't exist! Click here to create";
            if( lblQueue.Text == "" && !DBService.IsQueueTableValid( dt ) )
                lblQueue.Text = TableName + " table structure is not valid! Click here to fix";
            // On any warning the label is shown on the warning background and the success path,
            // including hiding the validity button, is not reached.
            if( lblQueue.Text != "" )
            {
                lblQueue.BackColor = HL7UIDefinitions.WarningBackground;
                lblQueue.Visible = true;
                return;
            }
            // The validity button is hidden only after both checks pass.
            btnCheckQueueTableValidity.Visible = false;
            if( ShowSuccess )
                MessageBox.Show( "Structure of the " + TableName + " table is valid", "Check validity", MessageBoxButtons.OK, MessageBoxIcon.Information );
        }

        /// <summary>
        /// Loads the remote applications list and the index of the default entry; the section field
        /// filled by the out parameter is the one SaveConfiguration later marks for saving.
        /// </summary>
        private void LoadRemoteApplications()
        {
            ResetRemoteApplicationControls();

            // Stays -1 when no default entry is reported, which the single-destination branch
            // treats as an empty grid.
            int defaultMetaIndex = -1;

            var Approutes = ConfigurationHandler.Load_Remote_Applications_List( config, out RemoteApplicationsConfigurationSection, out defaultMetaIndex );

            // In single-destination mode the grid shows at most one row, the default entry; e.g. a
            // list of three with default index 2 shows only the third element.
            if( !chbMultipleDestinations.Checked )
            {
                List<RemoteApplicationElement> Lst = new List<RemoteApplicationElement>();
                if( defaultMetaIndex != -1 )
                    Lst.Add( Approutes[defaultMetaIndex] );
                dgwRemoteApplicationsList.DataSource = Lst;
                // A row is selected only when one was added, since an empty list has no row 0.
                if( defaultMetaIndex != -1 )
                {
                    dgwRemoteApplicationsList.Rows[0].Selected = true;
                    SelectRemoteApplicationInGrid();
                }
            }
            else
                dgwRemoteApplicationsList.DataSource = Approutes;
        }

        /// <summary>
        /// Sets the combo box index from the setting; the stored text is parsed with int.Parse, so
        /// a non-numeric value throws to the caller.
        /// </summary>
        private void SetComboBoxValueFromConfig( System.Windows.Forms.ComboBox dest, string KeyName, int DefaultIndex )
        {
            if( config == null )
                dest.SelectedIndex = DefaultIndex;
            else
                if( config.AppSettings.Settings[KeyName] == null )
                    dest.SelectedIndex = DefaultIndex;
                else
                    dest.SelectedIndex = int.Parse( config.AppSettings.Settings[KeyName].Value );
        }
        /// <summary>
        /// Copies the setting's text into the text box, or the default when there is no config or
        /// no such key.
        /// </summary>
        private void SetStringValueFromConfig( System.Windows.Forms.TextBox dest, string KeyName, string DefaultValue )
        {
            if( config == null )
                dest.Text = DefaultValue;
            else
                if( config.AppSettings.Settings[KeyName] == null )
                    dest.Text = DefaultValue;
                else
                    dest.Text = config.AppSettings.Settings[KeyName].Value;
        }
        /// <summary>
        /// Only the exact lowercase text "true" checks the box; "True" or "1" give an unchecked
        /// box, matching the "true"/"false" text SaveConfiguration writes.
        /// </summary>
        private void SetBooleanValueFromConfig( System.Windows.Forms.CheckBox dest, string KeyName, bool DefaultValue )
        {
            if( config == null )
                dest.Checked = DefaultValue;
            else
                if( config.AppSettings.Settings[KeyName] == null )
                    dest.Checked = DefaultValue;
                else
                    dest.Checked = config.AppSettings.Settings[KeyName].Value == "true";
        }

        /// <summary>
        /// Lists the extensions of msgRules.* files in the startup folder as the selectable message
        /// rule versions, in both combo boxes.
        /// </summary>
        private void LoadMsgVersions()
        {
            cbMessageConfiguratuionVersions.Items.Clear();
            cbAppMessageConfiguratuionVersions.Items.Clear();

            foreach( string FileName in Directory.GetFiles( Application.StartupPath, "msgRules.*" ) )
            {
                FileInfo fi = new FileInfo( FileName );
                // FileInfo.Extension keeps the leading dot, e.g. msgRules.v25 yields ".v25", so
                // the stored MsgConfigVersion must include the dot to match an item.
                cbMessageConfiguratuionVersions.Items.Add( fi.Extension );
                cbAppMessageConfiguratuionVersions.Items.Add( fi.Extension );
            }
            // Only the first combo box is preselected from the config; a missing MsgConfigVersion
            // key throws and is swallowed, leaving nothing selected.
            if( cbMessageConfiguratuionVersions.Items.Count > 0 )
            {
                try
                {
                    cbMessageConfiguratuionVersions.SelectedItem = config.AppSettings.Settings["MsgConfigVersion"].Value;
                }
                catch (Exception) { }
            }
        }

        private void btnSave_Click( object sender, EventArgs e )
        {
            SaveConfigClick();
        }

        /// <summary>
        /// Saves without a success message, and only after every field has passed AllIsValid.
        /// </summary>
        private void SaveConfigClick()
        {
            if( !AllIsValid() )
                return;
            SaveConfiguration( false );
        }

        /// <summary>
        /// Checks the numeric fields and then the hex byte fields in order, showing a message for
        /// the first failure and returning false; true means every field parsed.
        /// </summary>
        private bool AllIsValid()
        {
            try
            {
                // Convert.ToInt32 accepts any value that fits in Int32, negatives included:
                // "16384" passes, while "16k" or an empty box throws and fails the check.
                Convert.ToInt32( txtMaxMessageLength.Text );
            }
            catch( Exception )
            {
                MessageBox.Show( "Max. message length value is not correct!!!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }
            try
            {
                Convert.ToInt32( txtListenerPort.Text );
            }
            catch( Exception )
            {
                MessageBox.Show( "Listener port value is not correct!!!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }
            try
            {
                Convert.ToInt32( txtSendConnectionTimeout.Text );
            }
            catch( Exception )
            {
                MessageBox.Show( "Send timeout value is not correct!!!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }
            try
            {
                Convert.ToInt32( txtReceiveConnectionTimeout.Text );
            }
            catch( Exception )
            {
                MessageBox.Show( "Receive timeout value is not correct!!!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }
            try
            {
                Convert.ToInt32( txtOutPollSeconds.Text );
            }
            catch( Exception )
            {
                MessageBox.Show( "Poll seconds value is not correct!!!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }
            try
            {
                Convert.ToInt32( txtMaxRetries.Text );
            }
            catch( Exception )
            {
                MessageBox.Show( "Maximum retries value is not correct!!!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }
            try
            {
                Convert.ToInt32( txtRetryFreq.Text );
            }
            catch( Exception )
            {
                MessageBox.Show( "Retry frequency value is not correct!!!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }
            try
            {
                Convert.ToInt32( txtInterconnectionPause.Text );
            }
            catch( Exception )
            {
                MessageBox.Show( "Interconnection pause value is not correct!!!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }
            // The three byte fields are checked last, so a numeric error is always reported before
            // a byte-format error.
            if( !CheckPrefixSuffix( txtMLPEnvelopePrefix.Text, "Prefix" ) )
                return false;
            if( !CheckPrefixSuffix( txtMLPEnvelopeSuffix.Text, "Suffix" ) )
                return false;
            if( !CheckPrefixSuffix( txtSegmentSeparator.Text, "Segment Separator" ) )
                return false;
            return true;
        }

        /// <summary>
        /// Returns true when every space-separated token of the text parses as a base-16 byte; any
        /// parse error shows a message naming ErrStr and returns false.
        /// </summary>
        private bool CheckPrefixSuffix( string StrToParse, string ErrStr )
        {
            try
            {
                // Splitting on single spaces yields empty pieces for repeated spaces, which both
                // loops skip; an empty string therefore has no tokens and passes.
                string[] values = StrToParse.Split( ' ' );
                int num = 0;
                // The first pass counts the non-empty tokens to size the array filled by the
                // second pass.
                for( int i = 0; i < values.Length; i++ )
                    if( values[i] != "" )
                        num++;
                byte[] bytes = new byte[num];
                num = 0;
                for( int i = 0; i < values.Length; i++ )
                    if( values[i] != "" )
                    {
                        // Base-16 parsing accepts an optional 0x prefix, so "0x1C 0xD" gives two
                        // bytes, 0x1C and 0x0D; a token over FF, such as "0x100", overflows and
                        // fails the check.
                        bytes[num] = Convert.ToByte( values[i], 16 );
                        num++;
                    }
                return true;
            }
            catch( Exception )
            {
                MessageBox.Show( ErrStr + " value is not correct!!!" );
                return false;
            }
        }

        /// <summary>
        /// Writes every control back into the loaded config and saves it; nothing happens when no
        /// config was loaded, and any exception shows its message and skips the rest, including the
        /// save.
        /// </summary>
        private void SaveConfiguration( bool ShowSuccess )
        {
            if( config != null )
            {
                try
                {
                    ResetOneSettingValue( "ApplicationName", txtThisApplicationName.Text );
                    ResetOneSettingValue( "Facility", txtThisApplicationFacility.Text );
                    ResetOneSettingValue( "ListenerPort", txtListenerPort.Text );
                    ResetOneSettingValue( "MaxMessageLength", txtMaxMessageLength.Text );
                    ResetOneSettingValue( "MLPEnvelopePrefix", txtMLPEnvelopePrefix.Text );
                    ResetOneSettingValue( "MLPEnvelopeSuffix", txtMLPEnvelopeSuffix.Text );
                    ResetOneSettingValue( "SegmentSeparator", txtSegmentSeparator.Text );
                    ResetOneSettingValue( "SendConnectionTimeout", txtSendConnectionTimeout.Text );
                    ResetOneSettingValue( "ReceiveConnectionTimeout", txtReceiveConnectionTimeout.Text );
                    ResetOneSettingValue( "BasicSecurity", cmbBasicSecurity.SelectedIndex.ToString() );
                    ResetOneSettingValue( "OutPollSeconds", txtOutPollSeconds.Text );
                    ResetOneSettingValue( "MaxRetries", txtMaxRetries.Text );
                    ResetOneSettingValue( "RetryFreq", txtRetryFreq.Text );
                    ResetOneSettingValue( "MappingXMLName", txtMappingFile.Text );
                    // The mapping file name is also written into DICOMMapper.exe.config when that
                    // file exists beside this program.
                    string fullName = Application.StartupPath + "\\DICOMMapper.exe";
                    if( File.Exists( fullName+".config" ) )
                    {
                        // OpenExeConfiguration takes the executable's path and opens the matching
                        // .config file.
                        Configuration mapconfig = ConfigurationManager.OpenExeConfiguration( fullName );

                        // If that file has no MappingXMLName key, the indexer returns null and the
                        // exception lands in the catch below before the main config is saved.
                        mapconfig.AppSettings.Settings["MappingXMLName"].Value = txtMappingFile.Text;
                        mapconfig.Save( ConfigurationSaveMode.Modified );
                    }
                    ResetOneSettingValue( "QueueTableName", txtQueueTableName.Text );
                    // With no version selected an empty string is stored, so the key always exists
                    // after a save.
                    if( cbMessageConfiguratuionVersions.SelectedItem != null )
                        ResetOneSettingValue( "MsgConfigVersion", cbMessageConfiguratuionVersions.SelectedItem.ToString() );
                    else
                        ResetOneSettingValue( "MsgConfigVersion", "" );
                    ResetOneSettingValue( "GetSendingFromIncomingMessage", chbGetSendingFromIncomingMessage.Checked ? "true" : "false" );
                    ResetOneSettingValue( "SendAcknowledge", chbSendAcknowledge.Checked ? "true" : "false" );
                    ResetOneSettingValue( "ReceiveAcknowledge", chbReceiveAcknowledge.Checked ? "true" : "false" );
                    ResetOneSettingValue( "UnmappedACK", chbUnmapped.Checked ? "true" : "false" );
                    ResetOneSettingValue( "LogFullText", chbLogFullText.Checked ? "true" : "false" );
                    ResetOneSettingValue( "IncomingHotFolderPath", txtIncomingHotFolderPath.Text );
                    ResetOneSettingValue( "IncomingHotFolderFilter", txtIncomingHotFolderFilter.Text );
                    ResetOneSettingValue( "OutgoingHotFolderPath", txtOutgoingFolderPath.Text );
                    ResetOneSettingValue( "IsIncomingHotFolder", cbIsIncomingHotFolder.Checked ? "true" : "false" );
                    ResetOneSettingValue( "IsOutgoingHotFolder", cbIsOutgoingHotFolder.Checked ? "true" : "false" );
                    ResetOneSettingValue( "MultipleDestinations", chbMultipleDestinations.Checked ? "true" : "false" );
                    ResetOneSettingValue( "XMLV2", chbXMLV2.Checked ? "true" : "false" );
                    ResetOneSettingValue( "ConnOpened", chbConnOpened.Checked ? "true" : "false" );
                    ResetOneSettingValue( "InterConnection", txtInterconnectionPause.Text );
                    ResetOneSettingValue( "SaveMessages", chbSaveMess.Checked ? "true" : "false" );
                    ResetOneSettingValue( "PathToSaveFiles", txtPathToSaveFiles.Text );
                    ResetOneSettingValue( "InboundEnabled", chbInboundEnabled.Checked ? "true" : "false" );
                    ResetOneSettingValue( "OutboundEnabled", chbOutboundEnabled.Checked ? "true" : "false" );
                    ResetOneSettingValue("RunDICOMMApping", cbRunDICOMMapping.Checked ? "true" : "false");

                    // ForceSave makes the remote applications section be written even when the
                    // configuration system does not see it as modified.
                    if( RemoteApplicationsConfigurationSection != null )
                        RemoteApplicationsConfigurationSection.SectionInformation.ForceSave = true;
                    // A changed connection string takes the SaveConnStringForAll path and then
                    // reloads the DB service; an unchanged one just saves this file in full.
                    if( config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString == null ||
                        config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString != txtConnectionString.Text )
                    {
                        // When that call returns false, the method returns with no success message
                        // and without resetting the controls.
                        if( !SaveConnStringForAll(false) )
                            return;
                        DAL.DBService.LoadCurrentDBService(txtConnectionString.Text, GetProviderName(), true); 

                    }
                    else
                        config.Save( ConfigurationSaveMode.Full );

                    if( ShowSuccess )
                        MessageBox.Show( "Configuration saved!", "OK", MessageBoxButtons.OK, MessageBoxIcon.Information );

                    // Runs only after a save path has completed without returning early or
                    // throwing.
                    ResetMainDataControls();
                }
                catch( Exception ex )
                {
                    MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                }
            }
        }

        /// <summary>
        /// Brings one appSetting to the new value: an unchanged value is left alone, a changed one
        /// is removed and added again, and a missing key is added; e.g. "8080" to "9090" removes
        /// the old entry and adds "9090".
        /// </summary>
        private void ResetOneSettingValue( string keyName, string newValue )
        {
            bool bSave = false;
            if( config.AppSettings.Settings[keyName] != null )
            {
                if( config.AppSettings.Settings[keyName].Value != newValue )
                {
                    config.AppSettings.Settings.Remove( keyName );
                    bSave = true;
                }
            }
            else
                bSave = true;
            if( bSave )
                config.AppSettings.Settings.Add( keyName, newValue );
        }

        private void btnBrowseMappingFile_Click( object sender, EventArgs e )
        {
            BrowseMappingFile( txtMappingFile );
        }

        private void BrowseMappingFile( TextBox txtMapFile )
        {
            // The dialog opens in the startup folder, where the bare file names below are resolved
            // against.
            openXMLDialog.InitialDirectory = Application.StartupPath;
            if( openXMLDialog.ShowDialog() == DialogResult.OK )
            {
                String FName = openXMLDialog.FileName;
                // A file directly in the startup folder is stored as a bare name. A file
                // elsewhere, a subfolder too, keeps its full path.
                if( Path.GetDirectoryName( FName ) == Application.StartupPath )
                    FName = Path.GetFileName( FName );
                txtMapFile.Text = FName;
            }
        }
        private void btnCancel_Click( object sender, EventArgs e )
        {
            OnMinimized();
        }

        /// <summary>
        /// Cancel path: the form is reloaded from the file on disk, discarding unsaved edits, then
        /// reset to the first tab and hidden in the tray.
        /// </summary>
        private void OnMinimized()
        {
            // Runs before the reload, while the edited values are still in the controls.
            CheckTotalChanged( false );
            // Change handlers are not attached again here because LoadConfiguration attaches them
            // only once.
            LoadConfiguration();
            ResetMainDataControls();
            tcMain.SelectedIndex = 0;
            ClearRemoteApplicationData();

            MinimizeToTray();
        }

        private void MinimizeToTray()
        {
            // The tray icon is shown before the window leaves the taskbar, so the program stays
            // reachable.
            _notifyicon.Visible = true;
            // First: under Mono it recreates the window, which would no longer read Minimized;
            // there a window minimised already (its minimise box) is recreated as not minimised.
            if (ShowInTaskbar && Type.GetType("Mono.Runtime") != null)
                WindowState = FormWindowState.Normal;
            ShowInTaskbar = false;
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Polls both services on each timer tick and updates the tray icon and its two-line text.
        /// </summary>
        private void tmrMain_Tick( object sender, EventArgs e )
        {
            bool Status = CheckServiceStatus();
            bool Status2 = CheckDICOMServiceStatus();

            // When either status check returns true the Stopped resource is used; only when both
            // return false is the Started resource shown.
            _notifyicon.Icon = ( Status|| Status2 ) ? global::HL7ServiceConfiguration.Properties.Resources.Stopped : global::HL7ServiceConfiguration.Properties.Resources.Started;
            _notifyicon.Text = HL7NotifyText + "\r\n" + DICOMNotifyText;
        }

        private void contextMenu_ItemClicked( object sender, ToolStripItemClickedEventArgs e )
        {
            TrayMenuClicked( e );
        }

        /// <summary>
        /// Dispatches a tray menu click by comparing the clicked item with each known menu item; an
        /// unmatched item does nothing.
        /// </summary>
        private void TrayMenuClicked( ToolStripItemClickedEventArgs e )
        {
            if( e.ClickedItem == toolStripMenuItemExit )
            {
                if( MessageBox.Show( "Are you sure?", "Exit HL7 Service Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
                {
                    // The tray icon is disposed before exiting so it is removed from the
                    // notification area.
                    _notifyicon.Dispose();
                    Application.Exit();
                }
            }
            else
                if( e.ClickedItem == toolStripMenuItemOpen )
                    RestoreFromTray();
                else
                    if( e.ClickedItem == toolStripMenuItemStart )
                        StartService();
                    else
                        if( e.ClickedItem == toolStripMenuItemStop )
                            StopService();
                        else
                            if( e.ClickedItem == toolStripMenuItemStartDICOM )
                                StartDICOMService();
                            else
                                if( e.ClickedItem == toolStripMenuItemStopDICOM )
                                    StopDICOMService();
        }

        /// <summary>
        /// Requests a start only when a controller exists and the service is not already running;
        /// Start returns without waiting for the service to be running.
        /// </summary>
        private void StartService()
        {
            if( controller != null && controller.Status != ServiceControllerStatus.Running )
            {
                try
                {
                    controller.Start();
                    // The Save menu item is disabled after a start request and re-enabled by a
                    // failed start or by StopService.
                    toolSaveStripMenuItem.Enabled = false;
                }
                catch( Exception )
                {
                    MessageBox.Show( "Service can not be started! \r\nYou might didn't saved changed configuration or have not administrative rights!\r\n For more information see PRIBEREX Application Event Viewer", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                    toolSaveStripMenuItem.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Reading Status can itself throw, e.g. when the service is not installed, so the outer
        /// try keeps that from reaching the caller.
        /// </summary>
        private void StopService()
        {
            try
            {
                if( controller != null && controller.Status != ServiceControllerStatus.Stopped )
                {
                    try
                    {
                        controller.Stop();
                        toolSaveStripMenuItem.Enabled = true;
                    }
                    catch( Exception ex )
                    {
                        MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                    }
                }
            }
            catch( Exception ) { }
        }

        /// <summary>
        /// Same start logic as StartService for the DICOM controller, without touching the Save
        /// menu item.
        /// </summary>
        private void StartDICOMService()
        {
            if( DICOMController != null && DICOMController.Status != ServiceControllerStatus.Running )
            {
                try
                {
                    DICOMController.Start();
                }
                catch( Exception )
                {
                    MessageBox.Show( "Service can not be started! \r\nYou might didn't saved changed configuration or have not administrative rights!\r\n For more information see PRIBEREX Application Event Viewer", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                }
            }
        }

        /// <summary>
        /// Same stop logic as StopService for the DICOM controller, without touching the Save menu
        /// item.
        /// </summary>
        private void StopDICOMService()
        {
            if( DICOMController != null && DICOMController.Status != ServiceControllerStatus.Stopped )
            {
                try
                {
                    DICOMController.Stop();
                }
                catch( Exception ex )
                {
                    MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                }
            }
        }

        private void btnExit_Click( object sender, EventArgs e )
        {
            // Closing the form leads to MainForm_FormClosed, which disposes the tray icon.
            Close();
        }

        /// <summary>
        /// After confirmation, CheckTotalChanged(true) runs before the application exits, so it
        /// gets to see unsaved changes.
        /// </summary>
        private  void TryToExit()
        {
            if( MessageBox.Show( "Are you sure?", "Exit HL7 Service Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
            {
                CheckTotalChanged( true );
                Application.Exit();
            }
        }

        private void btnServiceHandling_Click( object sender, EventArgs e )
        {
            ServiceHandlingClicked();
        }

        /// <summary>
        /// The menu item text serves as the current state: text containing "Stop" means a stop is
        /// requested, any other text a start.
        /// </summary>
        private void ServiceHandlingClicked()
        {
            if( startHL7ToolStripMenuItem.Text.Contains( "Stop" ) )
                StopService();
            else
                StartService();
        }

        private void DICOMServiceHandlingClicked()
        {
            if( startDICOMToolStripMenuItem.Text.Contains( "Stop" ) )
                StopDICOMService();
            else
                StartDICOMService();
        }

        /// <summary>
        /// Begins a window drag with the left (or middle) button: the SizeAll cursor marks
        /// dragging, and the grab point is kept in InitLeft and InitTop.
        /// </summary>
        private void MouseDownPrc( object sender, MouseEventArgs e )
        {
            // The event counter is reset on every press, right button included, so each drag
            // starts counting afresh.
            MouseCount = 0;
            if( e.Button == MouseButtons.Right )
                return;

            (sender as Control).Cursor = Cursors.SizeAll;
            InitLeft = e.X;
            InitTop = e.Y;
        }

        /// <summary>
        /// Ends a drag: one last move is applied and the Arrow cursor is restored, which stops
        /// MouseMovePrc from moving the window.
        /// </summary>
        private void MouseUpPrc( object sender, MouseEventArgs e )
        {
            if( e.Button == MouseButtons.Right )
                return;

            Control ctl = sender as Control;
            if( ctl.Cursor != Cursors.Arrow )
            {
                MouseEventPrc( e );
                ctl.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Moves the window only on every fourth call: calls with MouseCount 0, 1 and 2 just count
        /// up, and the next one resets it and moves.
        /// </summary>
        private void MouseEventPrc( MouseEventArgs e )
        {
            if( MouseCount < 3 )
            {
                MouseCount++;
                return;
            }
            MouseCount = 0;
            // The offset from the grab point is added to the window position; e.g. grabbed at X=10
            // and now at X=25 moves the window 15 pixels right.
            this.Left = Left + e.X - InitLeft;
            this.Top = Top + e.Y - InitTop;
        }

        /// <summary>
        /// While the cursor is not Arrow, that is, during a drag, each move is passed to
        /// MouseEventPrc.
        /// </summary>
        private void MouseMovePrc( object sender, MouseEventArgs e )
        {
            if( e.Button == MouseButtons.Right )
                return;
            if( (sender as Control).Cursor != Cursors.Arrow )
                MouseEventPrc( e );
        }

        /// <summary>
        /// Un-minimises and shows the window only when it is minimised; it is brought to the front
        /// in every case.
        /// </summary>
        private void RestoreFromTray()
        {
            if( this.WindowState == FormWindowState.Minimized )
            {
                // Reverses MinimizeToTray: the tray icon is hidden and the taskbar button
                // restored.
                _notifyicon.Visible = false;
                WindowState = FormWindowState.Normal;
                ShowInTaskbar = true;
                Show();
            }
            this.BringToFront();
        }

        private void MainForm_FormClosed( object sender, FormClosedEventArgs e )
        {
            _notifyicon.Dispose();
        }

        private void IconClick(object sender, EventArgs e)
        {
            RestoreFromTray();
        }

        private void btnRegistered_Click( object sender, EventArgs e )
        {
        }

        /// <summary>
        /// Copies the chosen folder into the path box only when the dialog returns OK; Cancel
        /// leaves the old path.
        /// </summary>
        private void btnIncomingBrowseHotFolderPath_Click( object sender, EventArgs e )
        {
            if( fbdBrowseIncomingHotFolder.ShowDialog() == System.Windows.Forms.DialogResult.OK )
                txtIncomingHotFolderPath.Text = fbdBrowseIncomingHotFolder.SelectedPath;
        }

        private void btnBrowseOutgoingFolderPath_Click( object sender, EventArgs e )
        {
            if( fbdBrowseOutgoungHotFolder.ShowDialog() == System.Windows.Forms.DialogResult.OK )
                txtOutgoingFolderPath.Text = fbdBrowseOutgoungHotFolder.SelectedPath;
        }

        /// <summary>
        /// Shared by the two hot folder check boxes and the multiple-destinations box;
        /// FromCBClicked is set before ResetComponentStatus runs, and the change is then recorded
        /// through ValueChanged.
        /// </summary>
        private void cbIsHotFolder_CheckedChanged( object sender, EventArgs e )
        {
            FromCBClicked = true;
           ResetComponentStatus();
            ValueChanged( sender, e );

        }

        /// <summary>
        /// Enables the save path box and its browse button only while saving messages is checked,
        /// then records the change.
        /// </summary>
        private void chbSaveMess_CheckedChanged( object sender, EventArgs e )
        {
            txtPathToSaveFiles.Enabled = chbSaveMess.Checked;
            btnSelectReceivedFolder.Enabled = chbSaveMess.Checked;
            ValueChanged( sender, e );
        }


    }
}
