/*
 * Tests drive MessageView, MessageEditor, vmMediator and MsgTypeSelectionFrm of CommonControls in
 * a shown Form, using the HL7 definition files, mapping file and database copied next to the test
 * binaries. Controls are reached by name through Controls.Find. User clicks are imitated by
 * calling the protected OnClick and OnDoubleClick methods through reflection. xUnit builds a new
 * instance for each test, so _form and _view hold only that test's controls, and Dispose frees
 * them afterwards. The Editor and Mapper helpers set the view up in the order its callers use:
 * Editor calls SetViewMode before MessageViewInit and LoadMessage, while Mapper loads the
 * database, rules and message list before InitForMapping.
 */
using System;
using System.Collections.Generic;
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

        /// <summary>
        /// A short ADT^A01 message whose segments end with "\r", the separator passed to
        /// LoadMessage and MessageViewInit; tests build their other inputs from it with Replace,
        /// such as a changed name component, an inserted segment or another message type.
        /// </summary>
        const string Adt =
            "MSH|^~\\&|SENDER|SFAC|RECEIVER|RFAC|20240101120000||ADT^A01|MSG00001|P|2.5.1\r" +
            "EVN|A01|20240101120000\r" +
            "PID|1||12345^^^HOSP^MR||DOE^JOHN^A||19700101|M\r" +
            "PV1|1|I|WARD^101^1\r";

        readonly Form _form = new Form();
        /// <summary>
        /// Show sets this to the latest view, and Find and Status search only this view, so the
        /// MessageEditor test searches its own control instead.
        /// </summary>
        MessageView _view;

        /// <summary>
        /// xUnit calls this after each test; disposing the form also disposes the views added to
        /// it.
        /// </summary>
        public void Dispose()
        {
            _form.Dispose();
        }

        /// <summary>
        /// Each call adds one more view to the same form and shows the form before SetViewMode, so
        /// the mode is set on a view that is already on screen.
        /// </summary>
        MessageView Show(MessageViewType type)
        {
            _view = new MessageView();
            _view.Dock = DockStyle.Fill;
            _form.Controls.Add(_view);
            _form.Show();
            _view.SetViewMode(type);
            return _view;
        }

        // As the README's Mapper example: the built-in inbound rules, with these message files opened
        // for the first event type.
        MessageView Mapper(BeforeSelectEventTypeHandler leaving, ExecuteInboundTestHandler tested, params OpenedMessageFile[] files)
        {
            // The mapping path needs a current database service, here the copied DicomServer.db
            // opened through SQLite.
            DAL.DBService.LoadCurrentDBService("Data Source=" + Folder + "DicomServer.db; Version=3;", "SQLite");
            HL7Rules rules = new HL7Rules("built-in");
            string err = "";
            rules.ReloadRulesFromXML(Folder + "built_in_mapping.HL7KIT", ref err);
            MessagesListParser types = new MessagesListParser(Folder + "msgRules.251");
            types.ParseMessagesList();

            MessageView view = Show(MessageViewType.Mapper);
            // The first callback gives the view its rules: it reads the inbound rules for the
            // view's selected event type, appends the test's files to OpenedFiles, adds each rule
            // to the view and returns the file list; apart from it, only leaving, tested and the
            // type callback, which reloads the selected type, do anything here.
            view.InitForMapping(
                (r, fromSwitch, rebuild) =>
                {
                    rules.ReadRulesFromLoadedXML(RulesDirection.Inbound, view.SelectedEventType);
                    rules.OpenedFiles.AddRange(files);
                    foreach (MsgRule rule in rules.Rules) view.AddRule(rule);
                    return rules.OpenedFiles;
                },
                () => { }, (rule, by) => { }, leaving, asterisk => { }, source => { },
                evType => view.LoadSelectedType(false), path => { }, tested, types.MsgNames);
            // The event types are filled in before MessageViewInit and LoadFirstRuleFromFile; the
            // assertion below fails the setup itself when found comes back false.
            view.UpdateEventTypesList(rules.Events);
            view.MessageViewInit(Folder, ".251", "\r");
            bool found;
            view.LoadFirstRuleFromFile(rules, "", RulesDirection.Inbound, StructureSource.HL7, out found);
            Assert.True(found);
            return view;
        }

        // As HL7Receiver's MainForm: SetViewMode on load, MessageViewInit, then LoadMessage.
        MessageView Editor(string definitions)
        {
            Show(MessageViewType.XML).MessageViewInit(definitions, ".251", "\r");
            return _view;
        }

        T Find<T>(string name) where T : Control
        {
            // Searches child controls at every depth and takes the first match; a name that no
            // control has throws IndexOutOfRangeException on the empty array.
            return (T)_view.Controls.Find(name, true)[0];
        }

        string Status
        {
            get { return Find<Label>("lblStatus").Text; }
        }

        /// <summary>
        /// Returns the child at zero-based index field of the first segment node under the root
        /// whose text matches, or null: index 4 is field 5, so Node(tree, "PID", 4) is PatientName,
        /// and index 7 is AdministrativeSex, holding "M".
        /// </summary>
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
            // In Editor mode the text stays editable, unlike the Mapper test, where it is
            // read-only.
            Assert.False(text.ReadOnly);
            Assert.False(_view.Edited);

            // Editing the box marks the view edited and revalidates it; GetAllMessagesText still
            // returns "\r"-separated text, although the box shows "\r\n" line ends.
            text.Text = text.Text.Replace("DOE", "ROE");
            Assert.True(_view.Edited);
            Assert.Equal("Message is valid", Status);
            Assert.Equal(Adt.Replace("DOE", "ROE"), _view.GetAllMessagesText()[0]);

            // A click in the text selects the field under the caret in both trees.
            text.SelectionStart = text.Text.IndexOf("ROE") + 1;
            // With the caret one character into "ROE", inside PID field 5, the click selects that
            // field in both trees, and the node's tool tip holds the whole field value.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(text, new object[] { EventArgs.Empty });
            Assert.Equal("5. PatientName (XPN)", msgTree.SelectedNode.Text);
            Assert.Equal("ROE^JOHN^A", msgTree.SelectedNode.ToolTipText);
            Assert.Equal("5. PatientName (XPN)", evTree.SelectedNode.Text);

            // The last field of a segment as well.
            text.SelectionStart = text.Text.LastIndexOf("|M") + 2;
            // LastIndexOf("|M") + 2 puts the caret right after the final M of the PID line, at the
            // segment's end; it still resolves to field 8, the last one.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(text, new object[] { EventArgs.Empty });
            Assert.Equal("8. AdministrativeSex (IS)", msgTree.SelectedNode.Text);
        }

        [Fact]
        public void AckLoadsValidAndABrokenMessageShowsItsError()
        {
            // The root of the ACK^A01 structure is named ACKXXX, not after its trigger event.
            Editor(Folder).LoadMessage("MSH|^~\\&|RCV|RF|SND|SF|20240101||ACK^A01|A1|P|2.5.1\rMSA|AA|MSG00001\r", Folder, ".251", "\r", true, false);
            Assert.Equal("Message is valid", Status);
            Assert.Equal("ACKXXX", Find<TreeView>("tvStruct").Nodes[0].Text);

            // The unknown segment ZZZ after PID fails validation: the status names the segment and
            // its position, the label takes the MessageInvalid colour and the structure tree is
            // emptied.
            _view.LoadMessage(Adt.Replace("PV1|", "ZZZ|1\rPV1|"), Folder, ".251", "\r", true, false);
            Assert.Equal("Segment ZZZ is missing in message structure in msgRules file after PID segment", Status);
            Assert.Equal(HL7UIDefinitions.MessageInvalid, Find<Label>("lblStatus").BackColor);
            Assert.Empty(Find<TreeView>("tvStruct").Nodes);
        }

        [Fact]
        public void UnknownTypeOffersASubstituteAndAddsItToMsgRules()
        {
            // The definitions go to a fresh temp folder because this test makes LoadMessage append
            // a line to msgRules.251, which must not change the copies other tests use.
            string defs = Path.Combine(Path.GetTempPath(), "cc_defs_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(defs);
            foreach (string name in new[] { "hl7types.xml", "segDefs.251", "msgRules.251" })
                File.Copy(Folder + name, defs + name);
            // Answers the modal question "Yes", then picks ADTA01 in MsgTypeSelectionFrm.
            bool offered = false;
            // A Windows Forms timer ticks on the UI thread's message loop, which keeps running
            // while LoadMessage waits on the question and the selection form, so its handler can
            // answer them.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Each tick acts at most once: it handles the selection form first, and otherwise
                // clicks the first top-level button with "Yes" in its text on an open form.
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
                // Disposed in finally, so the timer stops ticking even when LoadMessage throws.
                timer.Dispose();
            }
            Assert.True(offered);
            // The answer is kept as a new last line of msgRules.251 pairing the unknown type with
            // its substitute, while the tree root keeps the message's own type name.
            Assert.EndsWith("\nORMO01;ADTA01", File.ReadAllText(defs + "msgRules.251"));
            Assert.Equal("ORMO01", Find<TreeView>("tvStruct").Nodes[0].Text);
            Directory.Delete(defs, true);
        }

        [Fact]
        public void MapperShowsTheRulesOfTheFirstEventTypeOnItsMessage()
        {
            string msgFile = Path.Combine(Path.GetTempPath(), "cc_" + Guid.NewGuid().ToString("N") + ".hl7");
            File.WriteAllText(msgFile, Adt);
            string tested = null;

            // The file is passed flagged active; tested receives the text that the test handler is
            // given.
            MessageView view = Mapper(leaving => { }, text => tested = text, new OpenedMessageFile(msgFile, true));

            Assert.Equal("ADTA01", view.SelectedEventType);
            Assert.Equal("Message is valid", Status);
            Assert.True(Find<TextBox>("txtMessage").ReadOnly);
            Assert.EndsWith("-> Inbound rules... ", Node(Find<TreeView>("tvStruct"), "PID", 4).Text);
            Assert.EndsWith("-> Inbound rules... ", Node(Find<TreeView>("tvEventStructure"), "PID", 4).Text);
            // Clicking Test hands the current message text to the ExecuteInboundTestHandler, which
            // stores it in tested.
            Find<Button>("btnTest").PerformClick();
            Assert.StartsWith("MSH|^~\\&|SENDER", tested);
            File.Delete(msgFile);
        }

        static void Raise(Control c, string on)
        {
            // The method is looked up by name alone, which works for OnClick and OnDoubleClick
            // because Control declares each with one overload taking EventArgs.
            typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void EditorFieldWithNoNodeAndTextPastedAfterANewMessage()
        {
            // The added "|||||||X" puts X in EVN field 9.
            Editor(Folder).LoadMessage(Adt.Replace("120000\rPID", "120000|||||||X\rPID"), Folder, ".251", "\r", true, false);
            TreeView msgTree = Find<TreeView>("tvStruct");
            TextBox text = Find<TextBox>("txtMessage");
            // The root stays selected when the caret is in a field past the segment's definition.
            msgTree.SelectedNode = msgTree.Nodes[0];
            // The root is selected beforehand, so Assert.Same shows that the click left the
            // selection where it was.
            text.SelectionStart = text.Text.IndexOf("|X") + 2;
            Raise(text, "OnClick");
            Assert.Same(msgTree.Nodes[0], msgTree.SelectedNode);

            // Text pasted into the box after StartNewMessage is cleaned as loaded text is.
            _view.StartNewMessage(".251", "\r");
            // Assigning raw "\r"-separated text shows it with "\r\n" line ends and parses it into
            // the tree.
            text.Text = Adt;
            Assert.Equal(Adt.Replace("\r", "\r\n"), text.Text);
            Assert.Equal("ADTA01", msgTree.Nodes[0].Text);
        }

        [Fact]
        public void MessageEditorSelectsNodesInTheTextAndFollowsTheCaret()
        {
            // Built directly rather than through Show, so _view and Find do not apply, and
            // controls are searched on editor.
            MessageEditor editor = new MessageEditor();
            _form.Controls.Add(editor);
            _form.Show();
            editor.MessageEditorInit(Folder, ".251");
            editor.LoadMessage(Adt, Folder, ".251");
            TreeView tree = (TreeView)editor.Controls.Find("tvStruct", true)[0];
            TextBox text = (TextBox)editor.Controls.Find("txtMessage", true)[0];
            tree.SelectedNode = tree.Nodes[0];
            // Only checks that a double-click with the root selected runs without an exception.
            Raise(text, "OnDoubleClick");

            // A message node selects all its segments, also past a blank line.
            text.Text = text.Text.Replace("EVN", "\r\nEVN");
            // After "\r\n" is inserted before EVN, an empty line separates MSH and EVN; the
            // selection must still run to the end of PV1, without the final line break.
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            Raise(text, "OnDoubleClick");
            Assert.EndsWith("EVN|A01|20240101120000\r\nPID|1||12345^^^HOSP^MR||DOE^JOHN^A||19700101|M\r\nPV1|1|I|WARD^101^1", text.SelectedText);

            text.SelectionStart = text.Text.LastIndexOf("|M") + 2;
            Raise(text, "OnClick");
            Assert.Equal("8. AdministrativeSex (IS)", tree.SelectedNode.Text);

            editor.StartNewMessage(Folder, ".251");
            text.Text = Adt;
            Assert.Equal(Adt.Replace("\r", "\r\n"), text.Text);
        }

        [Fact]
        public void MediatorWithoutEventTypeViewLoadsAMessage()
        {
            // Only a text view and a structure view are wired; LoadMessage must fill the tree
            // without an event-type view.
            vmMediator mediator = new vmMediator();
            mediator.TextView = new vmMessageText(mediator, MessageViewType.Editor, new TextBox());
            TreeView tree = new TreeView();
            mediator.MessageStructureView = new vmMessageStructure(mediator, MessageViewType.Editor, tree);
            mediator.LoadMessage(Adt, Folder, ".251", "\r");
            Assert.Equal("ADTA01", tree.Nodes[0].Text);
        }

        [Fact]
        public void MsgTypeSelectionWithAnEmptyListChoosesNothing()
        {
            // GetTempFileName creates an empty file, so the form has no types to list.
            string empty = Path.GetTempFileName();
            MsgTypeSelectionFrm frm = new MsgTypeSelectionFrm(empty, "ADT");
            frm.Show();
            ((Button)frm.Controls.Find("btnSelect", true)[0]).PerformClick();
            // With nothing chosen, AccessibleDescription, read here as the form's result, stays
            // null.
            Assert.Null(frm.AccessibleDescription);
            File.Delete(empty);
        }

        [Fact]
        public void MapperOpensTheFirstFileReportsTheTypeLeftAndKeepsDeletedRulesOut()
        {
            string msgFile = Path.Combine(Path.GetTempPath(), "cc_" + Guid.NewGuid().ToString("N") + ".hl7");
            string other = msgFile + "2.hl7";
            File.WriteAllText(msgFile, Adt);
            File.WriteAllText(other, Adt.Replace("DOE", "ROE"));
            List<string> leaving = new List<string>();

            // No file is flagged active.
            MessageView view = Mapper(leaving.Add, text => { }, new OpenedMessageFile(msgFile, false), new OpenedMessageFile(other, false));
            // Neither file is flagged, and leaving.Add records each event type the view reports
            // leaving; setup must not report ADTA01.
            TreeView msgTree = Find<TreeView>("tvStruct");
            Assert.Equal("Message is valid", Status);
            Assert.StartsWith("ADTA01", msgTree.Nodes[0].Text);
            Assert.DoesNotContain("ADTA01", leaving);

            // A second rule on a field keeps its own comment; a copy of a node keeps its value.
            MsgRule sex = new MsgRule("", "PID", "AdministrativeSex", 8, -1, -1, -1, "ADT_PATIENT", "sex_code", "ADTA01", "second");
            Assert.Equal("second", view.AddRule(sex).RuleInfo.Comment);
            // The MessageNodeInfo copy constructor must keep FieldValue: index 7 is PID field 8,
            // whose value is M.
            Assert.Equal("M", new MessageNodeInfo((MessageNodeInfo)Node(msgTree, "PID", 7).Tag).FieldValue);

            // A deleted rule does not come back when another file is chosen.
            view.DeleteRule(sex);
            // Setting SelectedValue to the second path loads that file: PID field 5 now shows its
            // changed name, and PID field 8 ends in the "rule" suffix, not "rules".
            Find<ComboBox>("cmbLoadedFiles").SelectedValue = other;
            Assert.StartsWith("ROE^JOHN^A", Node(msgTree, "PID", 4).ToolTipText);
            Assert.EndsWith("-> Inbound rule... ", Node(msgTree, "PID", 7).Text);
            File.Delete(msgFile);
            File.Delete(other);
        }
    }
}
