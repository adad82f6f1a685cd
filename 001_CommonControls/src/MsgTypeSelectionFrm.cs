/*
 * A small modal picker that lists message names parsed from the given file and preselects the
 * first name that starts with the given prefix. The chosen name is handed back through
 * AccessibleDescription when the form closes.
 */
using System;
using System.Windows.Forms;
using HL7MAPPING;

namespace CommonControls
{
    public partial class MsgTypeSelectionFrm : Form
    {
        private MessagesListParser _MessagesListParser = null;

        private string _TypePrefix;
        public MsgTypeSelectionFrm(string FullMsgVersionPath, string TypePrefix)
        {
            // The parser is only constructed here; the file is read in the Load handler, when the
            // form is shown.
            _MessagesListParser = new MessagesListParser(FullMsgVersionPath);

            _TypePrefix = TypePrefix;

            InitializeComponent();
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            // This stays null when nothing is selected or the form is closed without Select, and
            // callers test for null.
            this.AccessibleDescription = lbMsgTypes.SelectedItem?.ToString();
            this.Close();
        }

        private void MsgTypeSelectionFrm_Load(object sender, EventArgs e)
        {
            _MessagesListParser.ParseMessagesList();
            lbMsgTypes.DataSource = _MessagesListParser.MsgNames;

            for (int i = 0; i < lbMsgTypes.Items.Count; i++)
            {
                // Only the first three characters are compared, so the prefix is expected to be a
                // three-character type code.
                if (lbMsgTypes.Items[i].ToString().Substring(0, 3) == _TypePrefix)
                {
                    lbMsgTypes.SelectedIndex = i;
                    break;
                }
            }
        }
    }
}
