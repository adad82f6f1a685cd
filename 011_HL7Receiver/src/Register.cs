/*
 * The user enters a registration code, and Activate sends it with the machine hash from the
 * licence object to the activation web service; the result code decides what follows. Success
 * records WasActivated, sets DialogResult.OK and closes the dialog. A refusal or a failed call
 * writes the reason to lblResult and leaves the dialog open for another try.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using HL7Receiver.ActivationWS;

#endregion

namespace HL7Receiver
{
    /// <summary>
    ///   Activation dialog opened by the licence check (also used by HL7ServiceConfiguration).
    ///   It shows the licence message, takes the registration code, asks the activation
    ///   service and shows its answer.
    /// </summary>
    public class Register : Form
    {
        /// <summary>
        /// Read only for its machine hash, which goes to the service together with the code.
        /// </summary>
        private SOLVINIX.LicenseLib.License _license;
        private bool _wasActivated;

        private Label lblInfo;
        private Label lblMessage;
        private Label lblCode;
        private TextBox txtRegistrationCode;
        private Label lblResult;
        private Button btnActivate;
        private Button btnClose;

        public Register(SOLVINIX.LicenseLib.License license, string message)
        {
            InitializeComponent();
            _license = license;
            // "NotRelevant" is the callers' marker for "nothing to show".
            if (message != "NotRelevant")
            {
                lblMessage.Text = message;
            }
        }

        /// <summary>
        ///   True only when the activation service answered Success.
        /// </summary>
        public bool WasActivated
        {
            get { return _wasActivated; }
        }

        /// <summary>
        ///   There is no evaluation path, so this stays false.
        /// </summary>
        public bool WasEvaluated
        {
            get { return false; }
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            ActivationResultCode result;
            try
            {
                // The code is trimmed, so leading or trailing spaces typed or pasted with it do
                // not reach the service.
                result = new Activation().Activate(Product.HL7Kit, txtRegistrationCode.Text.Trim(), _license._PCHash);
            }
            catch (Exception ex)
            {
                // Any exception from the call is shown here and the dialog stays open;
                // _wasActivated keeps its value.
                lblResult.Text = "The activation service could not be reached: " + ex.Message;
                return;
            }
            if (result == ActivationResultCode.Success)
            {
                _wasActivated = true;
                // A modal caller then gets OK from ShowDialog, while the Close button gives
                // Cancel.
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // Only these four refusals have a text; any other code leaves lblResult as it was.
            switch (result)
            {
                case ActivationResultCode.NotFoundInDB:
                    lblResult.Text = "Activation refused: the registration code was not found.";
                    break;
                case ActivationResultCode.InvalidRegistrationCode:
                    lblResult.Text = "Activation refused: the registration code is not valid.";
                    break;
                case ActivationResultCode.TooMany:
                    lblResult.Text = "Activation refused: the registration code has been used too many times.";
                    break;
                case ActivationResultCode.Expired:
                    lblResult.Text = "Activation refused: the registration code has expired.";
                    break;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            lblInfo = new Label();
            lblMessage = new Label();
            lblCode = new Label();
            txtRegistrationCode = new TextBox();
            lblResult = new Label();
            btnActivate = new Button();
            btnClose = new Button();
            SuspendLayout();
            lblInfo.Location = new Point(12, 12);
            lblInfo.Size = new Size(370, 20);
            lblInfo.Text = "Enter your registration code to activate the application.";
            lblMessage.ForeColor = Color.DarkRed;
            lblMessage.Location = new Point(12, 36);
            lblMessage.Size = new Size(370, 34);
            lblCode.Location = new Point(12, 78);
            lblCode.Size = new Size(110, 20);
            lblCode.Text = "Registration code";
            txtRegistrationCode.Location = new Point(125, 75);
            txtRegistrationCode.Name = "txtRegistrationCode";
            txtRegistrationCode.Size = new Size(257, 20);
            lblResult.Location = new Point(12, 105);
            lblResult.Name = "lblResult";
            lblResult.Size = new Size(370, 34);
            btnActivate.Location = new Point(226, 145);
            btnActivate.Name = "btnActivate";
            btnActivate.Size = new Size(75, 25);
            btnActivate.Text = "Activate";
            btnActivate.Click += btnActivate_Click;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(307, 145);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 25);
            btnClose.Text = "Close";
            btnClose.Click += btnClose_Click;
            AcceptButton = btnActivate;
            CancelButton = btnClose;
            ClientSize = new Size(394, 182);
            Controls.Add(lblInfo);
            Controls.Add(lblMessage);
            Controls.Add(lblCode);
            Controls.Add(txtRegistrationCode);
            Controls.Add(lblResult);
            Controls.Add(btnActivate);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Register";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Register";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
