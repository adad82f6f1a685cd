using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommonControls;
using HL7MAPPING;
using Xunit;

namespace CommonControls.Tests
{
    // MessageView as HL7Receiver (Editor) and a mapping program (Mapper) set it up, on the test
    // thread under Xvfb.
    public class MessageViewTests : IDisposable
    {
        // The shipped definition files, the mapping file and DicomServer.db are copied here.
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;

        const string Adt =
            "MSH|^~\\&|SENDER|SFAC|RECEIVER|RFAC|20240101120000||ADT^A01|MSG00001|P|2.5.1\r" +
            "EVN|A01|20240101120000\r" +
            "PID|1||12345^^^HOSP^MR||DOE^JOHN^A||19700101|M\r" +
            "PV1|1|I|WARD^101^1\r";

        readonly Form _form = new Form();
        MessageView _view;

        public void Dispose()
        {
            _form.Dispose();
        }

        MessageView Show(MessageViewType type)
        {
            _view = new MessageView();
            _view.Dock = DockStyle.Fill;
            _form.Controls.Add(_view);
            _form.Show();
            _view.SetViewMode(type);
            return _view;
        }

        // As HL7Receiver's MainForm: SetViewMode on load, MessageViewInit, then LoadMessage.
        MessageView Editor(string definitions)
        {
            Show(MessageViewType.XML).MessageViewInit(definitions, ".251", "\r");
            return _view;
        }

        T Find<T>(string name) where T : Control
        {
            return (T)_view.Controls.Find(name, true)[0];
        }

        string Status
        {
            get { return Find<Label>("lblStatus").Text; }
        }

        static TreeNode Node(TreeView tree, string segment, int field)
        {
            foreach (TreeNode seg in tree.Nodes[0].Nodes)
                if (seg.Text == segment)
                    return seg.Nodes[field];
            return null;
        }

        [Fact]
        public void EditorLoadsEditsAndFollowsTheCaret()
        {
            Editor(Folder).LoadMessage(Adt, Folder, ".251", "\r", true, false);
            TreeView msgTree = Find<TreeView>("tvStruct");
            TreeView evTree = Find<TreeView>("tvEventStructure");
            TextBox text = Find<TextBox>("txtMessage");
            Assert.Equal("Message is valid", Status);
            Assert.Equal("ADTA01", msgTree.Nodes[0].Text);
            Assert.Equal("ADTA01", evTree.Nodes[0].Text);
            Assert.False(text.ReadOnly);
            Assert.False(_view.Edited);

            text.Text = text.Text.Replace("DOE", "ROE");
            Assert.True(_view.Edited);
            Assert.Equal("Message is valid", Status);
            Assert.Equal(Adt.Replace("DOE", "ROE"), _view.GetAllMessagesText()[0]);

            // A click in the text selects the field under the caret in both trees.
            text.SelectionStart = text.Text.IndexOf("ROE") + 1;
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(text, new object[] { EventArgs.Empty });
            Assert.Equal("5. PatientName (XPN)", msgTree.SelectedNode.Text);
            Assert.Equal("ROE^JOHN^A", msgTree.SelectedNode.ToolTipText);
            Assert.Equal("5. PatientName (XPN)", evTree.SelectedNode.Text);

            // The last field of a segment as well.
            text.SelectionStart = text.Text.LastIndexOf("|M") + 2;
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(text, new object[] { EventArgs.Empty });
            Assert.Equal("8. AdministrativeSex (IS)", msgTree.SelectedNode.Text);
        }

        [Fact]
        public void AckLoadsValidAndABrokenMessageShowsItsError()
        {
            Editor(Folder).LoadMessage("MSH|^~\\&|RCV|RF|SND|SF|20240101||ACK^A01|A1|P|2.5.1\rMSA|AA|MSG00001\r", Folder, ".251", "\r", true, false);
            Assert.Equal("Message is valid", Status);
            Assert.Equal("ACKXXX", Find<TreeView>("tvStruct").Nodes[0].Text);

            _view.LoadMessage(Adt.Replace("PV1|", "ZZZ|1\rPV1|"), Folder, ".251", "\r", true, false);
            Assert.Equal("Segment ZZZ is missing in message structure in msgRules file after PID segment", Status);
            Assert.Equal(HL7UIDefinitions.MessageInvalid, Find<Label>("lblStatus").BackColor);
            Assert.Empty(Find<TreeView>("tvStruct").Nodes);
        }

        [Fact]
        public void UnknownTypeOffersASubstituteAndAddsItToMsgRules()
        {
            string defs = Path.Combine(Path.GetTempPath(), "cc_defs_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(defs);
            foreach (string name in new[] { "hl7types.xml", "segDefs.251", "msgRules.251" })
                File.Copy(Folder + name, defs + name);
            // Answers the modal question "Yes", then picks ADTA01 in MsgTypeSelectionFrm.
            bool offered = false;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f is MsgTypeSelectionFrm)
                    {
                        offered = true;
                        ((ListBox)f.Controls.Find("lbMsgTypes", true)[0]).SelectedItem = "ADTA01";
                        ((Button)f.Controls.Find("btnSelect", true)[0]).PerformClick();
                        return;
                    }
                    foreach (Control c in f.Controls)
                        if (c is Button && c.Text.Contains("Yes"))
                        {
                            ((Button)c).PerformClick();
                            return;
                        }
                }
            };
            timer.Start();
            try
            {
                Editor(defs).LoadMessage(Adt.Replace("ADT^A01", "ORM^O01"), defs, ".251", "\r", true, false);
            }
            finally
            {
                timer.Dispose();
            }
            Assert.True(offered);
            Assert.EndsWith("\nORMO01;ADTA01", File.ReadAllText(defs + "msgRules.251"));
            Assert.Equal("ORMO01", Find<TreeView>("tvStruct").Nodes[0].Text);
            Directory.Delete(defs, true);
        }

        [Fact]
        public void MapperShowsTheRulesOfTheFirstEventTypeOnItsMessage()
        {
            string msgFile = Path.Combine(Path.GetTempPath(), "cc_" + Guid.NewGuid().ToString("N") + ".hl7");
            File.WriteAllText(msgFile, Adt);
            DAL.DBService.LoadCurrentDBService("Data Source=" + Folder + "DicomServer.db; Version=3;", "SQLite");
            HL7Rules rules = new HL7Rules("built-in");
            string err = "";
            rules.ReloadRulesFromXML(Folder + "built_in_mapping.HL7KIT", ref err);
            MessagesListParser types = new MessagesListParser(Folder + "msgRules.251");
            types.ParseMessagesList();
            string tested = null;

            MessageView view = Show(MessageViewType.Mapper);
            view.InitForMapping(
                (r, fromSwitch, rebuild) =>
                {
                    rules.ReadRulesFromLoadedXML(RulesDirection.Inbound, view.SelectedEventType);
                    rules.OpenedFiles.Add(new OpenedMessageFile(msgFile, true));
                    foreach (MsgRule rule in rules.Rules) view.AddRule(rule);
                    return rules.OpenedFiles;
                },
                () => { }, (rule, by) => { }, leaving => { }, asterisk => { }, source => { },
                evType => view.LoadSelectedType(false),
                path => { },
                text => tested = text,
                types.MsgNames);
            view.UpdateEventTypesList(rules.Events);
            view.MessageViewInit(Folder, ".251", "\r");
            bool found;
            view.LoadFirstRuleFromFile(rules, "", RulesDirection.Inbound, StructureSource.HL7, out found);

            Assert.True(found);
            Assert.Equal("ADTA01", view.SelectedEventType);
            Assert.Equal("Message is valid", Status);
            Assert.True(Find<TextBox>("txtMessage").ReadOnly);
            Assert.EndsWith("-> Inbound rules... ", Node(Find<TreeView>("tvStruct"), "PID", 4).Text);
            Assert.EndsWith("-> Inbound rules... ", Node(Find<TreeView>("tvEventStructure"), "PID", 4).Text);
            Find<Button>("btnTest").PerformClick();
            Assert.StartsWith("MSH|^~\\&|SENDER", tested);
            File.Delete(msgFile);
        }
    }
}
