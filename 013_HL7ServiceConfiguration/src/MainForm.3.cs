/*
 * Manages the editing state of the HL7 service configuration form. It enables controls according
 * to the hot-folder and multiple-destination choices, marks edited controls by colour, and loads,
 * checks, inserts, updates and deletes remote application entries before saving the configuration.
 * Change tracking rests entirely on colours: ValueChanged paints the edited control and either the
 * remote-application save button or the save menu item, CheckTotalChanged and
 * CheckRemoteApplicationChanged read those colours back to decide whether to prompt, and the Reset
 * methods paint them back. CurrentSelectedRemoteApplicationIdx is shared state: -1 means the edit
 * panel describes a new application, and any other value indexes the remote applications
 * collection. ConnectToBuiltInDB points the connection string at a fixed catalog and, if that
 * cannot be opened, runs an install batch script before saving the string and loading the data
 * service.
 */
namespace HL7ServiceConfiguration
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.ServiceProcess;
    using System.Windows.Forms;
    using CommonControls;
    using HL7MSG;
    using System.Management;

    public partial class MainForm : Form
    {
        /// <summary>
        /// Derives enabled states from three check boxes. An incoming hot folder enables its path,
        /// filter and browse controls and disables the listener port. An outgoing hot folder
        /// enables its folder controls and disables the retry, envelope, timeout, open-connection
        /// and pause fields. For example, with only the outgoing box checked, txtListenerPort stays
        /// enabled while txtMaxRetries and txtRetryFreq are disabled.
        /// </summary>
        private void ResetComponentStatus()
        {
            bool isHC = cbIsIncomingHotFolder.Checked;
            bool isOHC = cbIsOutgoingHotFolder.Checked;
            bool isMultipleDest = chbMultipleDestinations.Checked;
            txtIncomingHotFolderPath.Enabled = isHC;
            txtIncomingHotFolderFilter.Enabled = isHC;
            btnBrowseIncomingHotFolderPath.Enabled = isHC;
            txtOutgoingFolderPath.Enabled = isOHC;
            btnBrowseOutgoingFolderPath.Enabled = isOHC;
            txtListenerPort.Enabled = !isHC;
            txtMaxRetries.Enabled = !isOHC;
            txtRetryFreq.Enabled = !isOHC;
            txtMLPEnvelopePrefix.Enabled = !isOHC;
            txtMLPEnvelopeSuffix.Enabled = !isOHC;
            txtSendConnectionTimeout.Enabled = !isOHC;
            txtReceiveConnectionTimeout.Enabled = !isOHC;
            chbConnOpened.Enabled = !isOHC;
            txtInterconnectionPause.Enabled = !isOHC;
            // Also reloads the remote applications grid, so toggling multiple destinations
            // refreshes the rows as well as the delete column.
            EnableControlsOnRemoteApplicationsTab(tpRemoteApplicationsList, isMultipleDest);
        }

        /// <summary>
        /// Shows the delete column and the Clear button only when enable is true, then reloads the
        /// grid through LoadRemoteApplications so the rows match the current mode.
        /// </summary>
        private void EnableControlsOnRemoteApplicationsTab(TabPage page, bool enable)
        {
            clmDelete.Visible = enable;
            btnClearData.Visible = enable;
            LoadRemoteApplications();
        }

        /// <summary>
        /// Routes every listed general-setting control to ValueChanged, which colours the control
        /// and the save menu item. Each call adds one more subscription per event, so a second call
        /// would make ValueChanged run twice for every change.
        /// </summary>
        private void SetMainDataChangedHandling()
        {
            chbLogFullText.CheckedChanged += new EventHandler(this.ValueChanged);
            chbSendAcknowledge.CheckedChanged += new EventHandler(this.ValueChanged);
            chbGetSendingFromIncomingMessage.CheckedChanged += new EventHandler(this.ValueChanged);
            chbReceiveAcknowledge.CheckedChanged += new EventHandler(this.ValueChanged);
            chbUnmapped.CheckedChanged += new EventHandler(this.ValueChanged);
            cbMessageConfiguratuionVersions.SelectedIndexChanged += new EventHandler(this.ValueChanged);
            txtConnectionString.TextChanged += new EventHandler(this.ValueChanged);
            txtMappingFile.TextChanged += new EventHandler(this.ValueChanged);
            txtThisApplicationName.TextChanged += new EventHandler(this.ValueChanged);
            txtThisApplicationFacility.TextChanged += new EventHandler(this.ValueChanged);
            txtListenerPort.TextChanged += new EventHandler(this.ValueChanged);
            txtMaxMessageLength.TextChanged += new EventHandler(this.ValueChanged);
            txtMLPEnvelopePrefix.TextChanged += new EventHandler(this.ValueChanged);
            txtMLPEnvelopeSuffix.TextChanged += new EventHandler(this.ValueChanged);
            txtSegmentSeparator.TextChanged += new EventHandler(this.ValueChanged);
            txtSendConnectionTimeout.TextChanged += new EventHandler(this.ValueChanged);
            txtReceiveConnectionTimeout.TextChanged += new EventHandler(this.ValueChanged);
            cmbBasicSecurity.SelectedIndexChanged += new EventHandler(this.ValueChanged);
            txtOutPollSeconds.TextChanged += new EventHandler(this.ValueChanged);
            txtMaxRetries.TextChanged += new EventHandler(this.ValueChanged);
            txtRetryFreq.TextChanged += new EventHandler(this.ValueChanged);
            txtQueueTableName.TextChanged += new EventHandler(this.ValueChanged);
            txtIncomingHotFolderPath.TextChanged += new EventHandler(this.ValueChanged);
            txtIncomingHotFolderFilter.TextChanged += new EventHandler(this.ValueChanged);
            txtOutgoingFolderPath.TextChanged += new EventHandler(this.ValueChanged);
            chbXMLV2.CheckedChanged += new EventHandler(this.ValueChanged);
            chbConnOpened.CheckedChanged += new EventHandler(this.ValueChanged);
            txtInterconnectionPause.TextChanged += new EventHandler(this.ValueChanged);
            txtPathToSaveFiles.TextChanged += new EventHandler(this.ValueChanged);
            chbInboundEnabled.CheckedChanged += new EventHandler(this.ValueChanged);
            chbOutboundEnabled.CheckedChanged += new EventHandler(this.ValueChanged);
            cbRunDICOMMapping.CheckedChanged += new EventHandler(this.ValueChanged);
        }

        /// <summary>
        /// Restores the unchanged look of the general settings: White menu text, the form
        /// background for check boxes and White for inputs. CheckTotalChanged treats a menu item
        /// that is not ChangedMenuColor as having no pending general change, so this is what clears
        /// that state after a save or load.
        /// </summary>
        private void ResetMainDataControls()
        {
            toolSaveStripMenuItem.ForeColor = Color.White;
            chbLogFullText.BackColor = HL7UIDefinitions.FormBackColor;
            chbSendAcknowledge.BackColor = HL7UIDefinitions.FormBackColor;
            chbGetSendingFromIncomingMessage.BackColor = HL7UIDefinitions.FormBackColor;
            chbReceiveAcknowledge.BackColor = HL7UIDefinitions.FormBackColor;
            chbUnmapped.BackColor = HL7UIDefinitions.FormBackColor;
            cbIsIncomingHotFolder.BackColor = HL7UIDefinitions.FormBackColor;
            cbIsOutgoingHotFolder.BackColor = HL7UIDefinitions.FormBackColor;
            chbMultipleDestinations.BackColor = HL7UIDefinitions.FormBackColor;
            chbConnOpened.BackColor = HL7UIDefinitions.FormBackColor;
            cbMessageConfiguratuionVersions.BackColor = Color.White;
            txtConnectionString.BackColor = Color.White;
            txtMappingFile.BackColor = Color.White;
            txtThisApplicationName.BackColor = Color.White;
            txtThisApplicationFacility.BackColor = Color.White;
            txtListenerPort.BackColor = Color.White;
            txtMaxMessageLength.BackColor = Color.White;
            txtMLPEnvelopePrefix.BackColor = Color.White;
            txtMLPEnvelopeSuffix.BackColor = Color.White;
            txtSegmentSeparator.BackColor = Color.White;
            txtSendConnectionTimeout.BackColor = Color.White;
            txtReceiveConnectionTimeout.BackColor = Color.White;
            cmbBasicSecurity.BackColor = Color.White;
            txtOutPollSeconds.BackColor = Color.White;
            txtMaxRetries.BackColor = Color.White;
            txtRetryFreq.BackColor = Color.White;
            txtQueueTableName.BackColor = Color.White;
            txtIncomingHotFolderPath.BackColor = Color.White;
            txtIncomingHotFolderFilter.BackColor = Color.White;
            txtOutgoingFolderPath.BackColor = Color.White;
            chbXMLV2.BackColor = HL7UIDefinitions.FormBackColor;
            txtInterconnectionPause.BackColor = Color.White;
            chbSaveMess.BackColor = HL7UIDefinitions.FormBackColor;
            txtPathToSaveFiles.BackColor = Color.White;
            chbInboundEnabled.BackColor = HL7UIDefinitions.FormBackColor;
            chbOutboundEnabled.BackColor = HL7UIDefinitions.FormBackColor;
            cbRunDICOMMapping.BackColor = HL7UIDefinitions.FormBackColor;
        }

        /// <summary>
        /// The prompt must come before the clear, because ClearRemoteApplicationData sets the index
        /// to -1 and CheckRemoteApplicationChanged only prompts while an existing application is
        /// selected.
        /// </summary>
        private void btnClearData_Click(object sender, EventArgs e)
        {
            CheckRemoteApplicationChanged();
            ClearRemoteApplicationData();
        }

        /// <summary>
        /// Painting btnSaveRemoteApplication White clears the pending-edit marker that
        /// CheckRemoteApplicationChanged, CheckTotalChanged and tcMain_SelectedIndexChanged test.
        /// </summary>
        private void ResetRemoteApplicationControls()
        {
            btnSaveRemoteApplication.BackColor = Color.White;
            chbIsApplicationActive.BackColor = HL7UIDefinitions.FormBackColor;
            chbIsApplicationDefault.BackColor = HL7UIDefinitions.FormBackColor;
            chbIsReceive.BackColor = HL7UIDefinitions.FormBackColor;
            chbIsSend.BackColor = HL7UIDefinitions.FormBackColor;
            chbOneRemoteApplicationSendAck.BackColor = HL7UIDefinitions.FormBackColor;
            chbOneRemoteApplicationReceiveAck.BackColor = HL7UIDefinitions.FormBackColor;
            txtOneRemoteApplicationName.BackColor = Color.White;
            txtOneRemoteApplicationFacility.BackColor = Color.White;
            txtOneRemoteApplicationHost.BackColor = Color.White;
            txtOneRemoteApplicationPort.BackColor = Color.White;
            txtAppMappingFile.BackColor = Color.White;
            cbAppMessageConfiguratuionVersions.BackColor = Color.White;
            chbEnableAppXML.BackColor = HL7UIDefinitions.FormBackColor;
            chbUseDefault.BackColor = HL7UIDefinitions.FormBackColor;
            chbOneRemoteApplicationXMLV2.BackColor = HL7UIDefinitions.FormBackColor;
            txtRemApplOutgoingFolderPath.BackColor = Color.White;
        }

        /// <summary>
        /// Prepares the edit panel for a new entry. Handlers are detached first, so blanking the
        /// fields is not recorded as a user edit. The index becomes -1, so a later save inserts
        /// rather than updates.
        /// </summary>
        private void ClearRemoteApplicationData()
        {
            SetOneRemoteApplicationChangedHandling(false);
            CurrentSelectedRemoteApplicationIdx = -1;
            chbIsApplicationActive.Checked = false;
            chbIsApplicationDefault.Checked = false;
            chbIsReceive.Checked = false;
            chbIsSend.Checked = false;
            // A new entry takes its acknowledgement flags from the general settings tab as
            // defaults.
            chbOneRemoteApplicationSendAck.Checked = chbSendAcknowledge.Checked;
            chbOneRemoteApplicationReceiveAck.Checked = chbReceiveAcknowledge.Checked;
            txtOneRemoteApplicationName.Text = string.Empty;
            lblCurrentRemAppName.Text = "New remote application";
            btnSaveRemoteApplication.Text = "Insert application";
            txtOneRemoteApplicationFacility.Text = string.Empty;
            txtOneRemoteApplicationHost.Text = string.Empty;
            txtOneRemoteApplicationPort.Text = string.Empty;
            txtAppMappingFile.Text = string.Empty;
            // The new entry's configuration version starts out matching the one chosen on the
            // general tab.
            cbAppMessageConfiguratuionVersions.SelectedValue = this.cbMessageConfiguratuionVersions.SelectedValue;
            chbEnableAppXML.Checked = false;
            chbUseDefault.Checked = false;
            this.chbOneRemoteApplicationXMLV2.Checked = this.chbXMLV2.Checked;
            this.txtRemApplOutgoingFolderPath.Text = string.Empty;
            // Runs after all the assignments so that no control keeps a changed colour from an
            // earlier edit.
            ResetRemoteApplicationControls();
            // Deselecting every row leaves no current application in the grid.
            // SelectRemoteApplicationInGrid loads data only while at least one row is still
            // selected.
            if (this.dgwRemoteApplicationsList.Rows.Count > 0)
            {
                for (int index = 0; index < this.dgwRemoteApplicationsList.Rows.Count; index++)
                {
                    this.dgwRemoteApplicationsList.Rows[index].Selected = false;
                }
            }
        }

        /// <summary>
        /// Fills the edit panel from one element. The index comes from the element's position in
        /// the collection, not from a grid row, because in single-destination mode the two differ.
        /// Handlers stay detached while the fields are set and are reattached at the end, so only
        /// later user edits colour the controls.
        /// </summary>
        private void LoadRemoteApplicationData(RemoteApplicationElement remAppl)
        {
            SetOneRemoteApplicationChangedHandling(false);
            CurrentSelectedRemoteApplicationIdx = RemoteApplicationsConfigurationSection.RemoteApplications.IndexOf(remAppl);
            chbIsApplicationActive.Checked = remAppl.IsActive;
            chbIsApplicationDefault.Checked = remAppl.IsDefault;
            chbIsReceive.Checked = remAppl.Receive;
            chbIsSend.Checked = remAppl.Send;
            chbOneRemoteApplicationSendAck.Checked = remAppl.SendAcknowledge;
            chbOneRemoteApplicationReceiveAck.Checked = remAppl.ReceiveAcknowledge;
            lblCurrentRemAppName.Text = remAppl.RemoteApplicationName;
            btnSaveRemoteApplication.Text = "Update application";
            txtOneRemoteApplicationName.Text = remAppl.RemoteApplicationName;
            txtOneRemoteApplicationFacility.Text = remAppl.RemoteApplicationFacility;
            txtOneRemoteApplicationHost.Text = remAppl.RemoteApplicationHostName;
            txtOneRemoteApplicationPort.Text = remAppl.RemoteApplicationPort;
            txtAppMappingFile.Text = remAppl.AppMappingFile;
            txtRemApplOutgoingFolderPath.Text = remAppl.OutputFolder;
            // A version is selected only when the combo has items. An empty stored version clears
            // the selection, and any other value is selected by item.
            if (cbAppMessageConfiguratuionVersions.Items.Count > 0)
            {
                // An exception while selecting the version is ignored, so the remaining fields
                // still load.
                try
                {
                    if (remAppl.AppConfigurationVersion == string.Empty)
                    {
                        cbAppMessageConfiguratuionVersions.SelectedIndex = -1;
                    }
                    else
                    {
                        this.cbAppMessageConfiguratuionVersions.SelectedItem = remAppl.AppConfigurationVersion;
                    }
                }
                catch (Exception)
                {
                }
            }
            chbEnableAppXML.Checked = remAppl.UseSpecificXML;
            chbUseDefault.Checked = remAppl.UseDefaultWhenRuleNotFound;
            chbOneRemoteApplicationXMLV2.Checked = remAppl.IsXMLV2;
            // From here on, user edits mark the panel as changed.
            SetOneRemoteApplicationChangedHandling(true);
        }

        /// <summary>
        /// With Add true, ValueChanged is subscribed to each per-application control; with false,
        /// it is unsubscribed. Removal works with a new delegate instance because delegates compare
        /// equal by target and method, and removing one that is not attached does nothing. Add true
        /// twice subscribes twice. The false branch also paints the save button White, clearing the
        /// pending-edit marker.
        /// </summary>
        private void SetOneRemoteApplicationChangedHandling(bool Add)
        {
            if (Add)
            {
                chbIsApplicationActive.CheckedChanged += new EventHandler(this.ValueChanged);
                chbIsApplicationDefault.CheckedChanged += new EventHandler(this.ValueChanged);
                chbIsReceive.CheckedChanged += new EventHandler(this.ValueChanged);
                chbIsSend.CheckedChanged += new EventHandler(this.ValueChanged);
                chbOneRemoteApplicationSendAck.CheckedChanged += new EventHandler(this.ValueChanged);
                chbOneRemoteApplicationReceiveAck.CheckedChanged += new EventHandler(this.ValueChanged);
                txtOneRemoteApplicationName.TextChanged += new EventHandler(this.ValueChanged);
                txtOneRemoteApplicationFacility.TextChanged += new EventHandler(this.ValueChanged);
                txtOneRemoteApplicationHost.TextChanged += new EventHandler(this.ValueChanged);
                txtOneRemoteApplicationPort.TextChanged += new EventHandler(this.ValueChanged);
                txtAppMappingFile.TextChanged += new EventHandler(this.ValueChanged);
                chbUseDefault.CheckedChanged += new EventHandler(this.ValueChanged);
                chbEnableAppXML.CheckedChanged += new EventHandler(this.ValueChanged);
                chbOneRemoteApplicationXMLV2.CheckedChanged += new EventHandler(this.ValueChanged);
                cbAppMessageConfiguratuionVersions.SelectedIndexChanged += new EventHandler(this.ValueChanged);
                txtRemApplOutgoingFolderPath.TextChanged += new EventHandler(this.ValueChanged);
            }
            else
            {
                btnSaveRemoteApplication.BackColor = Color.White;
                chbIsApplicationActive.CheckedChanged -= new EventHandler(this.ValueChanged);
                chbIsApplicationDefault.CheckedChanged -= new EventHandler(this.ValueChanged);
                chbIsReceive.CheckedChanged -= new EventHandler(this.ValueChanged);
                chbIsSend.CheckedChanged -= new EventHandler(this.ValueChanged);
                chbOneRemoteApplicationSendAck.CheckedChanged -= new EventHandler(this.ValueChanged);
                chbOneRemoteApplicationReceiveAck.CheckedChanged -= new EventHandler(this.ValueChanged);
                chbOneRemoteApplicationXMLV2.CheckedChanged -= new EventHandler(this.ValueChanged);
                txtOneRemoteApplicationName.TextChanged -= new EventHandler(this.ValueChanged);
                txtOneRemoteApplicationFacility.TextChanged -= new EventHandler(this.ValueChanged);
                txtOneRemoteApplicationHost.TextChanged -= new EventHandler(this.ValueChanged);
                txtOneRemoteApplicationPort.TextChanged -= new EventHandler(this.ValueChanged);
                txtAppMappingFile.TextChanged -= new EventHandler(this.ValueChanged);
                chbUseDefault.CheckedChanged -= new EventHandler(this.ValueChanged);
                chbEnableAppXML.CheckedChanged -= new EventHandler(this.ValueChanged);
                cbAppMessageConfiguratuionVersions.SelectedIndexChanged -= new EventHandler(this.ValueChanged);
                txtRemApplOutgoingFolderPath.TextChanged -= new EventHandler(this.ValueChanged);
            }
        }

        private void dgwRemoteApplicationsList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report RowIndex -1 and are ignored.
            if (e.RowIndex < 0)
            {
                return;
            }
            // The delete column is visible only with multiple destinations, where rows follow the
            // collection, so the row index is passed on as the collection index.
            if (this.dgwRemoteApplicationsList.Columns[e.ColumnIndex].Name == "clmDelete")
            {
                DeleteRemoteApplication(e.RowIndex);
            }
        }

        /// <summary>
        /// Refuses to delete the default application. Otherwise it asks for confirmation, removes
        /// the element, reloads the grid and clears the panel. Any exception, including an index
        /// outside the collection, is shown in a message box.
        /// </summary>
        private void DeleteRemoteApplication(int AppIdx)
        {
            try
            {
                if (RemoteApplicationsConfigurationSection.RemoteApplications[AppIdx].IsDefault)
                {
                    MessageBox.Show("Default remote application can not be removed");
                    return;
                }
                if (MessageBox.Show("Are you sure?", "Delete remote application", MessageBoxButtons.YesNo)
                    == DialogResult.Yes)
                {
                    RemoteApplicationsConfigurationSection.RemoteApplications.RemoveAt(AppIdx);
                    LoadRemoteApplications();
                    ClearRemoteApplicationData();
                }
                // Runs after the confirmation step whatever the answer, writing the whole
                // configuration in Full mode.
                config.Save(ConfigurationSaveMode.Full);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSaveRemoteApplication_Click(object sender, EventArgs e)
        {
            AddUpdateRemoteApplication();
        }

        /// <summary>
        /// Returns an empty string when the panel passes all checks, or else the first error
        /// message found. Checks run in this order: mandatory fields, port format, XML-specific
        /// fields, then name uniqueness. NewApp selects how a name clash is judged.
        /// </summary>
        private string CheckBeforeUpdate(bool NewApp)
        {
            // Fields are trimmed before the test, so a name of only spaces counts as empty.
            if (this.txtOneRemoteApplicationName.Text.Trim() == string.Empty ||
                this.txtOneRemoteApplicationFacility.Text.Trim() == string.Empty ||
                this.txtOneRemoteApplicationHost.Text.Trim() == string.Empty ||
                this.txtOneRemoteApplicationPort.Text.Trim() == string.Empty)
            {
                return "Please fill all mandatory fields!!!";
            }
            try
            {
                // Convert.ToInt32 accepts surrounding whitespace and any Int32 value, including
                // negatives. For example, "2575" passes, while "25a" or "99999999999" (overflow)
                // returns the port message.
                Convert.ToInt32(txtOneRemoteApplicationPort.Text);
            }
            catch (Exception)
            {
                return "Remote application port value is not correct!!!";
            }
            // When specific XML is enabled, both a mapping file and a configuration version are
            // required.
            if (chbEnableAppXML.Checked)
            {
                if (this.txtAppMappingFile.Text.Trim() == string.Empty || cbAppMessageConfiguratuionVersions.Text == string.Empty)
                {
                    return "Please select application mapping file and conf.version or un-check 'Enable specific XML' check box !!!";
                }
            }
            string strRemoteApplicationName = this.txtOneRemoteApplicationName.Text.Trim();
            // A null result means no application has that name.
            RemoteApplicationElement appl = RemoteApplicationsConfigurationSection.RemoteApplications[strRemoteApplicationName];
            if (appl != null)
            {
                if (!NewApp)
                {
                    // When editing, a match is a clash only if it is a different element from the
                    // one being edited. For example, saving app A under its own unchanged name
                    // passes, but renaming A to B's name fails.
                    if (appl != RemoteApplicationsConfigurationSection.RemoteApplications[CurrentSelectedRemoteApplicationIdx])
                    {
                        return "Another remote application with such name exists already!!!";
                    }
                }
                else
                {
                    return "Another remote application with such name exists already!!!";
                }
            }
            return string.Empty;

        }

        /// <summary>
        /// Saves the edit panel into the remote applications section. It validates, picks a new
        /// element or the one at the current index, copies the fields, keeps a single default,
        /// reloads the grid, restores the selection or clears the panel, and writes the
        /// configuration. Nothing happens when the section is null, and exceptions are shown rather
        /// than thrown.
        /// </summary>
        private void AddUpdateRemoteApplication()
        {
            if (RemoteApplicationsConfigurationSection != null)
            {
                try
                {
                    // The index is captured before LoadRemoteApplications runs, because reloading
                    // can change the grid selection, and SelectionChanged then reloads the panel
                    // and changes CurrentSelectedRemoteApplicationIdx.
                    int selectedAppIdx = CurrentSelectedRemoteApplicationIdx;
                    bool newApp = (CurrentSelectedRemoteApplicationIdx == -1);
                    string res = CheckBeforeUpdate(newApp);
                    if (res != string.Empty)
                    {
                        MessageBox.Show(res, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    RemoteApplicationElement remAppl = null;
                    if (newApp)
                    {
                        remAppl = new RemoteApplicationElement();
                        // The current format, so that the upgrade at the next start keeps its flags.
                        remAppl.Version = "2.3";
                    }
                    else
                    {
                        remAppl = RemoteApplicationsConfigurationSection.RemoteApplications[CurrentSelectedRemoteApplicationIdx];
                    }
                    // Name, facility, host and port are trimmed, while the mapping file and output
                    // folder are stored exactly as typed.
                    remAppl.IsActive = this.chbIsApplicationActive.Checked;
                    remAppl.IsDefault = this.chbIsApplicationDefault.Checked;
                    remAppl.Receive = this.chbIsReceive.Checked;
                    remAppl.Send = this.chbIsSend.Checked;
                    remAppl.SendAcknowledge = this.chbOneRemoteApplicationSendAck.Checked;
                    remAppl.ReceiveAcknowledge = this.chbOneRemoteApplicationReceiveAck.Checked;
                    remAppl.RemoteApplicationName = this.txtOneRemoteApplicationName.Text.Trim();
                    remAppl.RemoteApplicationFacility = this.txtOneRemoteApplicationFacility.Text.Trim();
                    remAppl.RemoteApplicationHostName = this.txtOneRemoteApplicationHost.Text.Trim();
                    remAppl.RemoteApplicationPort = this.txtOneRemoteApplicationPort.Text.Trim();
                    remAppl.AppMappingFile = this.txtAppMappingFile.Text;
                    remAppl.AppConfigurationVersion = this.cbAppMessageConfiguratuionVersions.Text;
                    remAppl.UseSpecificXML = chbEnableAppXML.Checked;
                    remAppl.UseDefaultWhenRuleNotFound = chbUseDefault.Checked;
                    remAppl.IsXMLV2 = chbOneRemoteApplicationXMLV2.Checked;
                    remAppl.OutputFolder = txtRemApplOutgoingFolderPath.Text;
                    if (newApp)
                    {
                        // Only new elements are added, since an existing one was edited in place
                        // through the collection indexer.
                        RemoteApplicationsConfigurationSection.RemoteApplications.Add(remAppl);
                    }
                    // Keeps a single default. For example, saving B as default clears IsDefault on
                    // A and every other element, using IsEqual to skip B itself.
                    if (remAppl.IsDefault)
                    {
                        foreach (RemoteApplicationElement ae in (ConfigurationElementCollection)RemoteApplicationsConfigurationSection.RemoteApplications)
                        {
                            if (!ae.IsEqual(remAppl))
                            {
                                ae.IsDefault = false;
                            }
                        }
                    }
                    // Reloads the grid so it shows the saved values before the selection is
                    // restored.
                    LoadRemoteApplications();
                    if (!newApp)
                    {
                        lblCurrentRemAppName.Text = remAppl.RemoteApplicationName;
                        btnSaveRemoteApplication.Text = "Update application";
                        // With a single destination LoadRemoteApplications has already selected
                        // and loaded the one row; with several, rows follow the collection.
                        if (selectedAppIdx != -1 && chbMultipleDestinations.Checked)
                        {
                            dgwRemoteApplicationsList.Rows[selectedAppIdx].Selected = true;
                        }
                    }
                    else
                    {
                        // After an insert, the panel is reset for another new entry.
                        ClearRemoteApplicationData();
                    }
                    config.Save(ConfigurationSaveMode.Full);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Common handler for every tracked control. It paints the sender as changed, then marks
        /// either the remote-application save button or the save menu item. A change to
        /// txtQueueTableName also reveals the queue table check button.
        /// </summary>
        void ValueChanged(object sender, EventArgs e)
        {
            Control changedControl = sender as Control;

            if (changedControl.Name == cbIsIncomingHotFolder.Name)
            {
                cbIsIncomingHotFolder.BackColor = HL7UIDefinitions.ChangedBackground;
            }
            changedControl.BackColor = HL7UIDefinitions.ChangedBackground;
            // chbMultipleDestinations counts as a general setting even though it sits on the
            // remote applications tab, so its change goes to the menu item.
            if (changedControl.Name != chbMultipleDestinations.Name && tcMain.SelectedTab == tpRemoteApplicationsList)
            {
                // The save button is coloured only while an existing application is selected and
                // the change did not come through FromCBClicked. A new, unsaved entry therefore
                // never triggers the unsaved-changes prompts.
                if (!FromCBClicked && CurrentSelectedRemoteApplicationIdx != -1)
                {
                    btnSaveRemoteApplication.BackColor = HL7UIDefinitions.ChangedBackground;
                }
                // FromCBClicked is a one-shot flag: it is cleared by the first remote-tab change,
                // whatever that change is.
                FromCBClicked = false;
            }
            else
            {
                toolSaveStripMenuItem.ForeColor = HL7UIDefinitions.ChangedMenuColor;
            }
            if (changedControl.Name == txtQueueTableName.Name)
            {
                btnCheckQueueTableValidity.Visible = true;
            }
        }

        /// <summary>
        /// Asks about unsaved work when either the menu item shows a general change or, with
        /// multiple destinations, an existing application has a pending edit. On Yes, the
        /// application is saved first through AddUpdateRemoteApplication, which writes the
        /// configuration itself, and then SaveConfiguration(false) runs.
        /// </summary>
        private void CheckTotalChanged(bool ShowSuccess)
        {
            if (toolSaveStripMenuItem.ForeColor == HL7UIDefinitions.ChangedMenuColor ||
                (
                    chbMultipleDestinations.Checked && btnSaveRemoteApplication.BackColor == HL7UIDefinitions.ChangedBackground && CurrentSelectedRemoteApplicationIdx != -1
                  )
               )
            {
                if (MessageBox.Show("There are some unsaved changes. Do you want to save them?", "", MessageBoxButtons.YesNo)
                  == DialogResult.Yes)
                {
                    if (btnSaveRemoteApplication.BackColor == HL7UIDefinitions.ChangedBackground)
                    {
                        AddUpdateRemoteApplication();
                    }
                    SaveConfiguration(false);
                }
            }
        }

        /// <summary>
        /// Prompts only for an existing application with a coloured save button. At this point
        /// CurrentSelectedRemoteApplicationIdx still refers to the application being left, so the
        /// save applies to that one.
        /// </summary>
        private void CheckRemoteApplicationChanged()
        {
            if (btnSaveRemoteApplication.BackColor == HL7UIDefinitions.ChangedBackground && CurrentSelectedRemoteApplicationIdx != -1)
            {
                if (MessageBox.Show("There are some unsaved changes. Do you want to save them?", "", MessageBoxButtons.YesNo)
                    == DialogResult.Yes)
                {
                    AddUpdateRemoteApplication();
                }
            }
        }

        /// <summary>
        /// Adjusts the form as tabs change. The remote and DICOM tabs both disable the save menu
        /// item. Other tabs enable it only while the service menu item reads "Start HL7 Service".
        /// </summary>
        private void tcMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tcMain.SelectedTab == tpRemoteApplicationsList)
            {
                // With multiple destinations and no pending edit, the remote tab opens on a blank
                // panel. A pending edit is left in place so it is not lost.
                if (btnSaveRemoteApplication.BackColor != HL7UIDefinitions.ChangedBackground)
                {
                    if (chbMultipleDestinations.Checked)
                    {
                        ClearRemoteApplicationData();
                    }
                }
                toolSaveStripMenuItem.Enabled = false;
            }
            else if (tcMain.SelectedTab == tpDICOMState)
            {
                // DICOM data is loaded only after CheckConnection succeeds. Otherwise both grids
                // are unbound and the configuration panel is disabled.
                if (CheckConnection(false, false))
                {
                    FillDICOMApplications();
                    FillConfigurations();
                    pnlDICOMConfig.Enabled = true;
                    txtConfKey.Enabled = true;
                }
                else
                {
                    dgvDApps.DataSource = null;
                    dgvConfigurations.DataSource = null;
                    pnlDICOMConfig.Enabled = false;
                }
                toolSaveStripMenuItem.Enabled = false;
                // For the SQLite provider, the sync warning is shown only when the connection
                // string does not point to the built-in database. Other providers hide it.
                if (config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName == "SQLite")
                {
                    string connStr = config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString;
                    lblWarningSync.Visible = !DAL.SQLiteDBService.IfBuiltInDataBase(connStr, Application.StartupPath);
                }
                else
                    lblWarningSync.Visible = false;
            }
            else
            {
                toolSaveStripMenuItem.Enabled = (startHL7ToolStripMenuItem.Text == "Start HL7 Service");
            }
        }

        private void dgwRemoteApplicationsList_SelectionChanged(object sender, EventArgs e)
        {
            SelectRemoteApplicationInGrid();
        }

        private void SelectRemoteApplicationInGrid()
        {
            if (dgwRemoteApplicationsList.SelectedRows != null && dgwRemoteApplicationsList.SelectedRows.Count > 0)
            {
                // The row's own application: in single-destination mode the grid lists only the
                // default one, so the row index is not the collection index.
                RemoteApplicationElement SelectedRemApp = (RemoteApplicationElement)dgwRemoteApplicationsList.SelectedRows[0].DataBoundItem;
                // Offers to save the previously selected application before its panel is
                // overwritten.
                CheckRemoteApplicationChanged();
                // Colours are reset before loading, so the new application starts out unchanged.
                ResetRemoteApplicationControls();
                LoadRemoteApplicationData(SelectedRemApp);
            }
        }

        private void ShowEventLog(object sender, EventArgs e)
        {
            // A wait cursor is shown while the modal event log dialog is open and restored after
            // ShowDialog returns.
            this.Cursor = Cursors.WaitCursor;
            LogEventForm f = new LogEventForm();
            f.ShowDialog();
            this.Cursor = Cursors.Default;
        }

        private void btnCheckQueueTableValidity_Click(object sender, EventArgs e)
        {
            CheckQueueTable(true);
        }

        private void lblQueue_Click(object sender, EventArgs e)
        {
            CreateRepairQueueTable();
        }

        private void CreateRepairQueueTable()
        {
            // Opens the repair dialog, telling it whether lblQueue's text contains "structure",
            // and then runs CheckQueueTable again so the form reflects the dialog's result.
            QueueTableRepair qtr = new QueueTableRepair(txtConnectionString.Text, GetProviderName(), lblQueue.Text.Contains("structure"), txtQueueTableName.Text);
            qtr.ShowDialog();
            CheckQueueTable(false);
        }

        private void btnBrowseAppMappingFile_Click(object sender, EventArgs e)
        {
            BrowseMappingFile(txtAppMappingFile);
        }

        /// <summary>
        /// The mapping file, browse button, fallback box and version combo are usable only with
        /// specific XML enabled. An empty version combo takes the general tab's version.
        /// </summary>
        private void chbEnableAppXML_CheckedChanged(object sender, EventArgs e)
        {
            txtAppMappingFile.Enabled = chbEnableAppXML.Checked;
            btnBrowseAppMappingFile.Enabled = chbEnableAppXML.Checked;
            chbUseDefault.Enabled = chbEnableAppXML.Checked;
            cbAppMessageConfiguratuionVersions.Enabled = chbEnableAppXML.Checked;
            if (cbAppMessageConfiguratuionVersions.Text == "")
            {
                cbAppMessageConfiguratuionVersions.SelectedItem = this.cbMessageConfiguratuionVersions.SelectedItem;
            }
        }

        private void btnBuiltIn_Click(object sender, EventArgs e)
        {
            ConnectToBuiltInDB(false);
        }

        /// <summary>
        /// Points the connection string at the catalog named below and opens it. On success, the
        /// string is saved and the data service loaded. If opening fails, the install script is run
        /// for the server and the same save and load follow. FromLoad true paints the connection
        /// field and menu item unchanged afterwards, so connecting during load does not count as an
        /// edit. Returns false on any failure after the message has been shown.
        /// </summary>
        private bool ConnectToBuiltInDB(bool FromLoad)
        {
            System.Data.SqlClient.SqlConnectionStringBuilder sb = new System.Data.SqlClient.SqlConnectionStringBuilder(txtConnectionString.Text);
            // The catalog is forced to this name whatever the text box named before.
            sb.InitialCatalog = "RZ_DICOM_HL7";
            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(sb.ConnectionString);
            bool opened = false;
            try
            {
                conn.Open();
                // The text box receives the rebuilt string, including the forced catalog.
                txtConnectionString.Text = sb.ConnectionString;
                conn.Close();
                opened = true;
                // A false result from SaveConnStringForAll stops here without loading the data
                // service.
                if (!SaveConnStringForAll(true))
                    return false;
                DAL.DBService.LoadCurrentDBService(txtConnectionString.Text, GetProviderName(), true);
                if (FromLoad)
                {
                    toolSaveStripMenuItem.ForeColor = Color.White;
                    txtConnectionString.BackColor = Color.White;
                }
                return true;
            }
            catch (Exception ex)
            {
                // The catalog exists: a failure after opening it is shown, not installed over.
                if (opened)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
                // The server name is pasted into batch text, so names containing characters that
                // have meaning in batch syntax, quotes, percent signs or line breaks are refused
                // before the script is built.
                if (sb.DataSource.IndexOfAny(new char[] { '&', '|', '<', '>', '^', '"', '%', '\r', '\n' }) >= 0)
                {
                    MessageBox.Show("Server name contains invalid characters");
                    return false;
                }
                string orbat = Application.StartupPath + @"\MSSQLScripts\installDB.bat";
                string txt = File.ReadAllText(orbat);
                // Only the [ServerName] placeholder is filled; the rest of the batch text is kept
                // as it is.
                txt = txt.Replace("[ServerName]", sb.DataSource);
                // If the script does not already contain the startup path, the bare SQL script
                // name becomes an absolute path, so it is found from any working directory.
                if (!txt.Contains(Application.StartupPath))
                {
                    txt = txt.Replace("RZ_DICOM_HL7_CreateDB_Script.sql", Application.StartupPath + @"\MSSQLScripts\RZ_DICOM_HL7_CreateDB_Script.sql");
                }
                try
                {
                    // The filled-in text goes into a file of its own, so installDB.bat keeps its
                    // placeholder for a later run against another server.
                    string runbat = Application.StartupPath + @"\MSSQLScripts\installDB_run.bat";
                    File.WriteAllText(runbat, txt);
                    // cmd /k keeps the console open after the script finishes, so WaitForExit
                    // returns only when that window is closed.
                    string cmdArg = string.Format("/k \"{0}\"", runbat);
                    Process process = System.Diagnostics.Process.Start("cmd", cmdArg);
                    process.WaitForExit();
                    process.Close();
                    txtConnectionString.Text = sb.ConnectionString;
                    // Pauses 5000 ms after the install before the connection string is saved and
                    // used.
                    System.Threading.Thread.Sleep(5000);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return false;
                }
            }
            // Reached only after the install branch, which saves the string and loads the data
            // service just as the success path does.
            if (!SaveConnStringForAll(true))
                return false;
            try
            {
                DAL.DBService.LoadCurrentDBService(txtConnectionString.Text, GetProviderName(), true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }

            if (FromLoad)
            {
                toolSaveStripMenuItem.ForeColor = Color.White;
                txtConnectionString.BackColor = Color.White;
            }
            return true;
        }
    }
}
