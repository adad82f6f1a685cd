/*
 * Reads a named Windows event log when the form loads and fills a read-only grid with one row per
 * entry. The selected row's message is mirrored into the text box below. The Load handler calls
 * the selection handler once itself, so the box is filled at start.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls;

namespace HL7ServiceConfiguration
{
    /// <summary>
    /// Shows the entries that the programs wrote to the event log "LanveLia" through HL7MSG.Logger,
    /// newest first; the selected entry's whole text is shown below the list.
    /// </summary>
    public class LogEventForm : Form
    {
        private const string LogName = "LanveLia";

        private HL7Grid dgvEntries;
        private TextBox txtMessage;
        private DataGridViewTextBoxColumn clmType;
        private DataGridViewTextBoxColumn clmTime;
        private DataGridViewTextBoxColumn clmEventID;
        private DataGridViewTextBoxColumn clmMessage;

        public LogEventForm()
        {
            InitializeComponent();
        }

        private void LogEventForm_Load(object sender, EventArgs e)
        {
            // When the log does not exist, the grid and the text box stay empty.
            if (!EventLog.Exists(LogName))
                return;
            using (EventLog log = new EventLog(LogName))
            {
                for (int i = log.Entries.Count - 1; i >= 0; i--)
                {
                    EventLogEntry entry = log.Entries[i];
                    dgvEntries.Rows.Add(entry.EntryType.ToString(), entry.TimeGenerated.ToString(), entry.InstanceId.ToString(), entry.Message);
                }
            }
            dgvEntries_SelectionChanged(this, EventArgs.Empty);
        }

        private void dgvEntries_SelectionChanged(object sender, EventArgs e)
        {
            // The text is read from the Message column by its index, and Convert.ToString turns a
            // null cell into an empty string.
            if (dgvEntries.SelectedRows.Count > 0)
                txtMessage.Text = Convert.ToString(dgvEntries.SelectedRows[0].Cells[clmMessage.Index].Value);
        }

        private void InitializeComponent()
        {
            dgvEntries = new HL7Grid();
            txtMessage = new TextBox();
            clmType = new DataGridViewTextBoxColumn();
            clmTime = new DataGridViewTextBoxColumn();
            clmEventID = new DataGridViewTextBoxColumn();
            clmMessage = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(dgvEntries)).BeginInit();
            SuspendLayout();
            clmType.HeaderText = "Type";
            clmType.Width = 90;
            clmTime.HeaderText = "Time";
            clmTime.Width = 140;
            clmEventID.HeaderText = "Event ID";
            clmEventID.Width = 60;
            clmMessage.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            clmMessage.HeaderText = "Message";
            dgvEntries.Columns.AddRange(new DataGridViewColumn[] { clmType, clmTime, clmEventID, clmMessage });
            dgvEntries.Dock = DockStyle.Fill;
            dgvEntries.Name = "dgvEntries";
            dgvEntries.ReadOnly = true;
            dgvEntries.SelectionChanged += dgvEntries_SelectionChanged;
            txtMessage.Dock = DockStyle.Bottom;
            txtMessage.Multiline = true;
            txtMessage.Name = "txtMessage";
            txtMessage.ReadOnly = true;
            txtMessage.ScrollBars = ScrollBars.Vertical;
            txtMessage.Size = new Size(700, 150);
            ClientSize = new Size(700, 500);
            Controls.Add(dgvEntries);
            Controls.Add(txtMessage);
            Name = "LogEventForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Event log";
            Load += LogEventForm_Load;
            ((System.ComponentModel.ISupportInitialize)(dgvEntries)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
