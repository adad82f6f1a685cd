/*
 * Shows, in a fixed read-only dialog, the SQL that DBService builds for the named queue table and
 * provider, and on Run has DBService apply it over the stored connection string. StructureMode is
 * read only in the constructor, where it picks the title, notice and button caption as well as the
 * SQL shown. A successful run reports and closes the dialog; any exception leaves it open with its
 * message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonControls;
using DAL;

namespace HL7ServiceConfiguration
{
    /// <summary>
    /// Shows the SQL that creates the queue table for the chosen provider (with a DROP first when
    /// the existing table's structure is wrong) and runs it on the database when asked.
    /// </summary>
    public class QueueTableRepair : Form
    {
        private string _ConnectionString;
        private string _ProviderName;
        private string _QueueTableName;

        private Label lblInfo;
        private TextBox txtSQL;
        private HL7IconButton btnRun;
        private HL7IconButton btnClose;

        public QueueTableRepair(string ConnectionString, string ProviderName, bool StructureMode, string QueueTableName)
        {
            // InitializeComponent has to run first, because the lines below write to lblInfo and
            // btnRun, which stay null until it creates them.
            InitializeComponent();
            _ConnectionString = ConnectionString;
            _ProviderName = ProviderName;
            _QueueTableName = QueueTableName;
            Text = (StructureMode ? "Repair " : "Create ") + QueueTableName + " table";
            lblInfo.Text = StructureMode ? "The table is dropped and created again; its rows are lost." : "The table is created with this SQL:";
            btnRun.Text = StructureMode ? "Repair" : "Create";
            txtSQL.Text = DBService.GetRepairQueueTableText(ProviderName, QueueTableName, StructureMode);
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            try
            {
                DBService.RepairQueueTable(_ConnectionString, _ProviderName, _QueueTableName);
                MessageBox.Show(_QueueTableName + " table is created", "Queue table", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            lblInfo = new Label();
            txtSQL = new TextBox();
            btnRun = new HL7IconButton();
            btnClose = new HL7IconButton();
            SuspendLayout();
            lblInfo.AutoSize = true;
            lblInfo.Location = new Point(8, 8);
            lblInfo.Name = "lblInfo";
            txtSQL.Location = new Point(8, 28);
            txtSQL.Multiline = true;
            txtSQL.Name = "txtSQL";
            txtSQL.ReadOnly = true;
            txtSQL.ScrollBars = ScrollBars.Both;
            txtSQL.Size = new Size(560, 300);
            btnRun.Location = new Point(388, 336);
            btnRun.Name = "btnRun";
            btnRun.Size = new Size(86, 26);
            btnRun.Click += btnRun_Click;
            btnClose.Location = new Point(482, 336);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(86, 26);
            btnClose.Text = "Close";
            btnClose.Click += btnClose_Click;
            ClientSize = new Size(576, 370);
            Controls.Add(lblInfo);
            Controls.Add(txtSQL);
            Controls.Add(btnRun);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "QueueTableRepair";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
