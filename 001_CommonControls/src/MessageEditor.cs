/*
 * A WinForms control that shows HL7 message text beside a tree of its parsed structure and keeps
 * the two in step. LoadMessage calls LoadTree directly, and typed text reaches it through the
 * TextChanged handler. LoadTree splits the text into messages and reads each with
 * ParseMessageIterationPass, which can repair the text or ask the user about unknown types. It
 * then builds tree nodes from each message's XML and fills the event-structure tree.
 * selectAllField maps node tags back to text selections, and HandleCursor maps the caret to nodes
 * through _segNodes. MessageEditorInit or StartNewMessage attaches the handler and sets segParser,
 * which parsing needs.
 */
using System;
using System.Windows.Forms;
using IHL7;
using HL7Library;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using System.Drawing;
using HL7MSG;



namespace CommonControls
{

    #region Message editor

    /// <summary>
    /// Control for editing HL7 messages
    /// </summary>
    public partial class MessageEditor : UserControl
    {
        #region Private Members

        private int _CurLinesNum;
        private int _CurLength;

        /// <summary>
        /// Counters used while LoadTree builds the message tree. _CurSegNum numbers segments across
        /// every message in the box, starting at 1. _CurFldNum numbers leaf fields within the
        /// current segment and restarts at 1 at each group node.
        /// </summary>
        private int _CurSegNum;
        private int _CurFldNum;


        /// <summary>
        /// Built from the flavor path plus "segDefs" plus the version. IsSegmentInList decides
        /// whether an XML element or an error fragment names a known segment.
        /// </summary>
        SegmentsListParser segParser;

        /// <summary>
        /// Running counters for the event-structure tree. LoadEventStructure resets both to 1, and
        /// each leaf's SenderMessageNodeInfo stores them.
        /// </summary>
        private int _CurFldNumEvent;
        private int _TotalFldNumEvent;

        /// <summary>
        /// Start and length of the field the caret was last resolved to. HandleCursor returns early
        /// while the caret stays inside this range, so setting the start past the end of the text
        /// forces the next call to resolve again.
        /// </summary>
        private int CurrCompStart;
        private int CurrCompLength;
        /// <summary>
        /// Segment tree nodes in the order LoadNodeToTreeView met them, so index n stands for the
        /// n-th non-empty line of the text. HandleCursor indexes it by line.
        /// </summary>
        private List<TreeNode> _segNodes = null;
        private bool _Edited;

        private string _curText;


        #endregion

        #region Properties

        /// <summary>
        /// Set by the TextChanged handler and by the line-joining repair in
        /// ParseMessageIterationPass. It is cleared when LoadTree reloads after a rules-file
        /// change, and callers may also reset it.
        /// </summary>
        public bool Edited
        {
            get
            {
                return _Edited;
            }
            set
            {
                _Edited = value;
            }
        }

        /// <summary>
        /// True when the box holds only whitespace, since Trim removes it before the comparison.
        /// </summary>
        public bool Empty
        {
            get
            {
                return txtMessage.Text.Trim() == "";
            }
        }

        #endregion

        string _PathToFlavor="";
        string _MsgVersion = "";
        string _SegmentSeparator = "\r";

        #region Public methods
        /// <summary>
        /// Only the segment-node list is created here. The TextChanged handler is attached by
        /// MessageEditorInit, StartNewMessage or LoadMessage, so text set before that builds no
        /// tree.
        /// </summary>
        public MessageEditor()
            {
                InitializeComponent();
                _segNodes = new List<TreeNode>();
            }

        /// <summary>
        /// Clears the editor for a fresh message under the given flavor path and version. The
        /// handler is detached before the text is cleared so that emptying the box does not run
        /// LoadTree. The -=/+= pair leaves one subscription if there was at most one before.
        /// </summary>
        public void StartNewMessage(string PathToFlavor, string MsgVersion)
        {
            _PathToFlavor = PathToFlavor;
            _MsgVersion = MsgVersion;
            FlavorFactory.CreateFlavor(_PathToFlavor, _MsgVersion, _SegmentSeparator);

            txtMessage.TextChanged -= new EventHandler(txtMessage_TextChanged);
            segParser = new SegmentsListParser(PathToFlavor + "segDefs" + MsgVersion);
            txtMessage.Text = "";
            // An empty _curText makes the first text typed or pasted be normalised by the
            // TextChanged handler.
            _curText = "";
            // A caret at 0 lies before start 1, so the first HandleCursor call resolves the field
            // afresh.
            CurrCompStart = 1;
            CurrCompLength = 0;           
            _segNodes.Clear();
            tvStruct.Nodes.Clear();

            this.ActiveControl = txtMessage;
            _CurLinesNum = txtMessage.Lines.Length;
            _CurLength = txtMessage.Text.Length;
            txtMessage.TextChanged += new EventHandler(txtMessage_TextChanged);
            ResetSelection();
            ClearEventTree();
        }

        /// <summary>
        /// Shows MessageText for editing and builds both trees from it. The box gets the normalised
        /// CRLF form, while LoadTree receives the raw MessageText and splits it itself.
        /// </summary>
        public void LoadMessage(string MessageText, string PathToFlavor, string MsgVersion)
        {
            _PathToFlavor = PathToFlavor;
            _MsgVersion = MsgVersion;
            
            

            txtMessage.TextChanged -= new EventHandler(txtMessage_TextChanged);
            segParser = new SegmentsListParser(PathToFlavor + "segDefs" + MsgVersion);
            txtMessage.Text = FixMessageTextToGUI(MessageText);
            // A non-empty _curText means later edits are not re-normalised by the TextChanged
            // handler.
            _curText = txtMessage.Text;
            // One past the end, so the next HandleCursor call never matches the cached range and
            // looks the field up again.
            CurrCompStart = txtMessage.Text.Length+1;
            CurrCompLength = 0;
            // Reattached before LoadTree. If LoadTree rewrites the box with corrected text, that
            // change raises TextChanged and the tree is rebuilt from the new text.
            txtMessage.TextChanged += new EventHandler(txtMessage_TextChanged);

            LoadTree(MessageText);

            this.ActiveControl = txtMessage;
            _CurLinesNum = txtMessage.Lines.Length;
            _CurLength = txtMessage.Text.Length;
            ResetSelection();
        }

        /// <summary>
        /// Turns message text into the TextBox form: one segment per CRLF line, with no blank
        /// lines. The custom separator is first mapped to CR. In a run of CRs only the last one
        /// emits CRLF, and a CR followed by LF emits CRLF unless a CR follows the LF. Bare LFs are
        /// dropped. Example: "A\r\r\nB\nC" becomes "A\r\nBC", and a trailing CR becomes a trailing
        /// CRLF.
        /// </summary>
        private string FixMessageTextToGUI(string InputMessText) 
        {
            string localMessageText = InputMessText;

            if (_SegmentSeparator != "\r")
            {
                localMessageText = localMessageText.Replace(_SegmentSeparator, "\r");
            }

            StringBuilder sbSegments = new StringBuilder();

            for (int i = 0; i < localMessageText.Length; i++)
            {
                if (localMessageText[i] == '\r')
                {
                    if (i < localMessageText.Length - 1)
                    {
                        if (localMessageText[i + 1] == '\n')
                        {
                            if (i + 1 < localMessageText.Length - 1)
                            {
                                if (localMessageText[i + 2] != '\r')
                                {
                                    sbSegments.Append("\r\n");
                                }

                            }
                            else
                            {
                                sbSegments.Append("\r\n");
                            }
                        }
                        else if (localMessageText[i + 1] != '\r')
                        {
                            sbSegments.Append("\r\n");
                        }
                    }
                    else
                    {
                        sbSegments.Append("\r\n");
                    }
                }
                else if (localMessageText[i] != '\n')
                {
                    sbSegments.Append(localMessageText[i]);
                }
            }


            return sbSegments.ToString();
        }

        /// <summary>
        /// Rebuilds the message tree from MessageText and sets the status label. If every text
        /// returned by ParseMessageIterationPass equals its input, the tree is shown, the status
        /// turns green and the event tree is loaded. Otherwise the box is rewritten with the
        /// repaired text. An exception ends the build with no tree shown and, unless the box is
        /// blank, a red status.
        /// </summary>
        private void LoadTree(string MessageText)
        {

            
            _segNodes.Clear();
            tvStruct.Nodes.Clear();
            tvStruct.BeginUpdate();
            try
            {
                // These counters restart here but not per message, so segment numbers run on
                // across all messages. This matches how the Find methods count non-empty lines
                // over the whole box.
                _CurFldNum = 1;
                _CurSegNum = 0;

                XmlDocument xml = new XmlDocument();

                IFlavor flavor = FlavorFactory.CreateFlavor(_PathToFlavor, _MsgVersion, _SegmentSeparator);
                
                IMessage structMess = null;

                String firstMesType = string.Empty;
                string allMessagesText = string.Empty;

                string[] afterFixMessagesText = XMessage.FixMessageTextFromGUIOrFile(MessageText, _SegmentSeparator);

                // allMessagesText is the split messages joined back together, used after the loop
                // to detect whether any repair changed the text.
                foreach (string item in afterFixMessagesText)
                {
                    allMessagesText += item;
                }
                
               

                TreeNode root1 = new TreeNode("Messages");

                string fixTotalMessageSegment = string.Empty;
                string CurMessText = string.Empty;
                string CurMessTitle = string.Empty;
                TreeNode curMessNode = null;
                List<string> EvTypes = new List<string>();

                foreach (string curMessText in afterFixMessagesText)
                {
                    
                    structMess = flavor.CreateMessage();

                    // Returns the text as read (possibly with lines joined), or "Reload" after a
                    // rules file was changed; otherwise it throws.
                    fixTotalMessageSegment = ParseMessageIterationPass(ref structMess, curMessText);

                    // After a rules-file change the box is rewritten with the normalised text of
                    // all messages. With the handler attached, that rewrite runs LoadTree again
                    // against the reloaded rules. _Edited is cleared after the rewrites, which set
                    // it through the handler.
                    if (fixTotalMessageSegment == "Reload")
                    {
                        txtMessage.Text = "";
                        txtMessage.Text = FixMessageTextToGUI(allMessagesText);
                        _Edited = false;
                        return;
                    }

                    // firstMesType collects each returned text in order and is compared with
                    // allMessagesText after the loop.
                    firstMesType += fixTotalMessageSegment;

                    //if the message has fixed after read lets go on 
                    if (fixTotalMessageSegment == curMessText)
                    {
                        // Only a message read without change gets a tree node. A repaired message
                        // is left out, and the box is rewritten below.
                        CurMessText = structMess.WriteXML();

                        try
                        {
                            xml.LoadXml(CurMessText);
                        }
                        catch (System.Exception E)
                        {
                            lblStatus.Text = E.Message;
                            // Rethrown so the outer catch replaces this status with its own text
                            // and colour.
                            throw;
                        }
                        CurMessTitle = structMess.GetMessageType();
                        curMessNode = new TreeNode(CurMessTitle);

                        // An empty string tag lets LoadSegmentToAllHisAliases append segment
                        // numbers, ending as a list such as "1,2,3," that selectAllField treats as
                        // a span.
                        curMessNode.Tag = "";
                        if (xml != null)
                        {
                            // curMessNode joins root1 only after its children are loaded. While
                            // segments append their numbers up the parent chain, the walk ends at
                            // curMessNode and never reaches root1, whose Tag is null.
                            LoadNodeToTreeView(curMessNode, xml.DocumentElement, "");
                            MSH_Fields_Patch(curMessNode);
                            root1.Nodes.Add(curMessNode);
                            // Carets are removed before the type is stored and passed to
                            // LoadEventStructure, e.g. "ADT^A01" becomes "ADTA01". Each type is
                            // kept once.
                            CurMessTitle = CurMessTitle.Replace("^", "");
                            if (!EvTypes.Contains(CurMessTitle)) { EvTypes.Add(CurMessTitle); }

                        }
                    }
                }

                // A difference means some message was repaired. The box gets the repaired text,
                // and no tree is shown in this pass.
                if (firstMesType != allMessagesText)
                {
                    txtMessage.Text = FixMessageTextToGUI(firstMesType);
                }
                else
                {
                    tvStruct.Nodes.Add(root1);
                    root1.Expand();
                    lblStatus.Text = "Message is valid";
                    lblStatus.BackColor = Color.FromArgb(73, 155, 49);

                    LoadEventStructure(EvTypes);

                    return;
                }
                
            }
            catch (System.Exception E)
            {
                // An empty box clears the status and keeps its colour. Otherwise the status turns
                // red and shows a generic invalid notice if the message is exactly "HL7ImExa (E):
                // ", a structure notice if it is empty, and the message itself in any other case.
                if (txtMessage.Text.Trim() == string.Empty)
                {
                    lblStatus.Text = string.Empty;
                }
                else
                {
                    if (E.Message == "HL7ImExa (E): ")
                    {
                        lblStatus.Text = "Message is invalid";
                    }
                    else
                    {
                        lblStatus.Text = (E.Message != "") ? E.Message : "Message structure is not valid";
                    }
                    
                    lblStatus.BackColor = Color.Red;
                }
            }
            finally
            {
                // Runs on every path, including the early return and the rethrow, pairing with the
                // BeginUpdate made before the try.
                tvStruct.EndUpdate();
            }
        }

        /// <summary>
        /// Reads MessageText into msg and returns the text that read successfully. On code 257, or
        /// 8193 when ErrorPart's fifth character is not the field separator, a leading CR not
        /// followed by a known segment name is removed, joining that line to the one before; the
        /// read is then retried recursively with _Edited set. Code 8452 goes to
        /// HandleUnknownMessageType, 8457 gets a fixed text when its message is empty, and every
        /// other code is rethrown as a plain exception.
        /// </summary>
        private string ParseMessageIterationPass(ref IMessage msg, string MessageText)
        {
            string messText = MessageText;
            try
            {
                msg.Read(MessageText);
            }
            catch (ReadException ex)
            {
                // Index 3 of an MSH-led message is the field separator. The character at index 4
                // is kept as SegmentSeparator for HandleUnknownMessageType.
                string FieldSeparator = MessageText.Substring(3, 1);
                string SegmentSeparator = MessageText.Substring(4, 1);
                // ex.Pos counts from the end, so ErrorPart is the last Pos+1 characters. Example:
                // length 20 and Pos 5 split the text at 14, giving a 6-character ErrorPart.
                string SegmentsAfterErrorPart = MessageText.Substring(0, MessageText.Length - ex.Pos - 1);
                string ErrorPart = MessageText.Substring(MessageText.Length - ex.Pos - 1);
                
                if (ex.Code==257 || (ex.Code == 8193 && ErrorPart.Substring(4, 1) != FieldSeparator))  //Bad Segment Name in MSH Segment
                {
                    bool IsActualSegment=false;
                    // A fragment that does not begin with CR, or that begins a real segment (CR, a
                    // known name, then the field separator), is not repaired, and the error is
                    // rethrown.
                    if (ErrorPart[0] == '\r')
                    {
                        if (segParser.IsSegmentInList(ErrorPart.Substring(1, 3)) && ErrorPart.Substring(4, 1) == FieldSeparator)
                        {
                            IsActualSegment = true;
                        }
                    }
                    else
                    {
                        IsActualSegment = true;
                    }

                    if (!IsActualSegment)
                    {
                        // Dropping the CR makes each retry one character shorter, so repeated
                        // repairs end within the length of the text.
                        messText = SegmentsAfterErrorPart + ErrorPart.Substring(1);
                        _Edited = true;
                        messText = ParseMessageIterationPass(ref msg, messText);
                    }
                    else
                    {
                        throw new System.Exception(ex.Message);
                    }
                }
                else if (ex.Code == 8452)       // Bad Message Type
                {
                    // Returns "Reload" if the user picks a substitute type; otherwise it throws.
                    messText = HandleUnknownMessageType(MessageText, FieldSeparator, SegmentSeparator, ex.Message, msg.MessageStructure);
                }
                else if (ex.Code == 8457) // Type of segment that has been trying to read is not in segRules table
                {
                    string msgTxt = string.Empty;
                    if (ex.Message !=null && ex.Message !="")
                    {
                        msgTxt = ex.Message;
                    }
                    else
                    {
                        msgTxt = "One or more segments of the message are not defined in message structure in msgRules";
                    }
                   
                    throw new System.Exception(msgTxt);
                }
                else
                {
                    throw new System.Exception(ex.Message);
                }
            }
            return messText;
        }
        
        private string HandleBadSegmentName(string MessageText, string FieldSeparator, string SegmentSeparator, ReadException ex)
        {
            string messText = MessageText;
            bool ExthrowReadException = true;
            string ErrorPart = MessageText.Substring(MessageText.Length - ex.Pos - 1);
            int segEndPos = ErrorPart.IndexOf(FieldSeparator);
            string NewSegName = ErrorPart.Substring(1, segEndPos - 1);
            if (NewSegName.Length == 3)
            {
                string message = "Segment '" + NewSegName + "'";
                if (segParser.IsSegmentInList(NewSegName))
                    message += " is not defined or misplaced in the message rule file. \r\nDo you want to";
                else
                    message += " is unknown!!! \r\nDo you want to add it to definition file and";

                message += " insert it into message rules file?";

                if (MessageBox.Show(message, "Invalid segment name", MessageBoxButtons.YesNo)
                    == DialogResult.Yes)
                {
                    AddNewSegmentNameToSegDefinitions(NewSegName);
                    segParser.Reload();
                    InsertSegmentToRuleDefinition(NewSegName, ErrorPart, MessageText, FieldSeparator, SegmentSeparator);
                    messText= "Reload";
                    ExthrowReadException = false;
                }
            }
            if (ExthrowReadException)
            {
                throw new  System.Exception(ex.Message);
            }
            return messText;
        }

        private void InsertSegmentToRuleDefinition(string NewSegName, string ErrorPart, string MessageText, string FieldSeparator, string SegmentSeparator)
        {
            string LastTypeInMsgType = string.Empty;
            string[] parts = MessageText.Split(FieldSeparator[0]);
            if (parts.Length > 8)
            {
                LastTypeInMsgType = parts[8].Replace(SegmentSeparator, "");
            }

            using (StreamReader txtReader = new StreamReader(this._PathToFlavor + "msgRules" + _MsgVersion))
            {
                string content = txtReader.ReadToEnd();
                int ind = content.IndexOf(LastTypeInMsgType);
                bool haveCRLF = (content.Substring(ind + LastTypeInMsgType.Length) == ";");
            }
        }

        private void AddNewSegmentNameToSegDefinitions(string NewSegName)
        {
            try
            {
                using (StreamWriter w = File.AppendText(this._PathToFlavor  + "segDefs" + this._MsgVersion ))
                {
                    w.WriteLine("");
                    w.WriteLine("");
                    for (int i = 1; i <= 20; i++)
                    {
                        w.WriteLine("250  ST  OPT  NO_RPT  Field" + i.ToString());
                    }
                    w.Write(NewSegName);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Asks whether to map an unrecognised MSH-9 type to an existing one. If the user agrees
        /// and picks a type in MsgTypeSelectionFrm, which reports the choice through
        /// AccessibleDescription, a line is appended to msgRules, the structure is reloaded and
        /// "Reload" is returned. Declining, a type outside the expected pattern, or closing without
        /// a choice rethrows ErrMessage.
        /// </summary>
        private string HandleUnknownMessageType(string MessageText, string FieldSeparator, string SegmentSeparator, string ErrMessage, IFlavor structMess)
        {
            string messText = MessageText;
            bool ExthrowReadException = true;
            string MsgTypeString = ExtractInvalidMsgType(MessageText, FieldSeparator, SegmentSeparator);
            if (MsgTypeString != string.Empty)
            {
                if(  MessageBox.Show("Message type is unknown!!! \r\nDo you want to select substitute type?", "",  MessageBoxButtons.YesNo)
                    == DialogResult.Yes )
                {
                    MsgTypeSelectionFrm msgFrm = new MsgTypeSelectionFrm(_PathToFlavor + "msgRules" + _MsgVersion, 
                                                                            MsgTypeString.Substring(0, 3));
                    msgFrm.ShowDialog();
                    if (msgFrm.AccessibleDescription != null)
                    {
                        // The stored key is the type with the separator removed, e.g. "ADTA01".
                        AddNewMsgTypeToMsgRules(MsgTypeString.Replace(SegmentSeparator, ""), msgFrm.AccessibleDescription);
                        structMess.ReloadStructure();
                        messText = "Reload";
                        ExthrowReadException = false;
                    }
                }
            
            }
            if (ExthrowReadException)
            {
                throw new System.Exception(ErrMessage);
            }
            return messText;
        }

        /// <summary>
        /// parts[8] is MSH-9, since MSH-1 is the separator itself and MSH-2 lands in parts[1]. The
        /// type qualifies when it has at least 7 characters, index 3 is the passed separator and
        /// index 6 is a digit. "ADT^A01" with "^" passes, while "ADT" or "ADT^A0X" returns an empty
        /// string.
        /// </summary>
        private string ExtractInvalidMsgType(string MessageText, string FieldSeparator, string SegmentSeparator)
        {
            string[] parts = MessageText.Split(FieldSeparator[0]);
            if (parts.Length > 8 && parts[8].Length >= 7 && parts[8].Substring(3, 1) == SegmentSeparator && Char.IsDigit(parts[8],6))
            {
                return parts[8];
            }
            return string.Empty;
        }

        /// <summary>
        /// Appends "NewType;SubstituteType" to msgRules, adding CRLF first unless the file already
        /// ends with CR or LF. Any exception is swallowed, including the one an empty file raises
        /// at the last-character lookup; an exception while reading leaves the file unchanged.
        /// </summary>
        private void AddNewMsgTypeToMsgRules(string NewType, string SubstituteType)
        {
            try
            {
                bool neadCRLF = true;
                string MessageRulesPath = this._PathToFlavor + "msgRules" + _MsgVersion;

                using (StreamReader txtReader = new StreamReader(MessageRulesPath))
                {
                    string content = txtReader.ReadToEnd();
                    if (content[content.Length - 1] == '\r' || content[content.Length - 1] == '\n')
                        neadCRLF = false;
                }
                using (StreamWriter w = File.AppendText(MessageRulesPath))
                {
                    w.Write((neadCRLF ? "\r\n" : "") + NewType + ";" + SubstituteType);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// LoadEventStructure calls this first, so a failed load leaves the tree and caption blank.
        /// </summary>
        private void ClearEventTree()
        {
            lblEventStructrure.Text = "";
            tvEventStructure.Nodes.Clear();
        }

        /// <summary>
        /// Builds one subtree per event type from the flavor's structure XML. Nothing is shown for
        /// a null or empty list or an empty version. Exceptions are swallowed, and because root is
        /// added only after the loop, a failure leaves the event tree empty.
        /// </summary>
        public void LoadEventStructure(List<string> EvTypes)
        {
            ClearEventTree();
            if (EvTypes != null && EvTypes.Count > 0 && this._MsgVersion != "")
            {
                tvEventStructure.BeginUpdate();
                _CurFldNumEvent = 1;
                _TotalFldNumEvent = 1;

                TreeNode root = new TreeNode("MessageTypes");
                try
                {
                    IFlavor flavor = FlavorFactory.CreateFlavor(_PathToFlavor, _MsgVersion, _SegmentSeparator);
                    string CurStructXML = string.Empty;
                    XmlDocument xml = null;
                    TreeNode curNode = null;
                    foreach (string eventType in EvTypes)
                    {
                        CurStructXML = flavor.CreateMessage().WriteMessageStructureToXML(eventType);
                        xml = new XmlDocument();
                        xml.LoadXml(CurStructXML);
                        curNode = new TreeNode(eventType);
                        curNode.Tag = null;
                        LoadNodeToEventTreeView(curNode, xml.DocumentElement, "");
                        // Gives each event subtree's first child the same Field Separator entry
                        // and renumbering as the message tree.
                        MSH_Fields_Patch(curNode);
                        root.Nodes.Add(curNode);
                    }

                    tvEventStructure.Nodes.Add(root);
                    lblEventStructrure.Text = "Structure of the messages";
                    root.Expand();
                }
                catch (Exception)
                {
                }
                finally
                {
                    tvEventStructure.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Prepends "1. Field Separator" to the first child of parTreeViewNode, taken as the MSH
        /// segment, and renumbers its existing children from 2. For example, "1. Encoding
        /// Characters (ST)" becomes "2. Encoding Characters (ST)". If the first child is already
        /// that node, the method returns at once, so repeat calls change nothing. Only text
        /// changes: message-tree tags keep their original field numbers, which match the '|' split
        /// positions FindComponentInTextBox uses.
        /// </summary>
        private void MSH_Fields_Patch(TreeNode parTreeViewNode)
        {
            TreeNode mshNode = parTreeViewNode.Nodes[0];
            TreeNode childNode = null;
            
            string txt;
            int i;
            for (int j = 0; j < mshNode.Nodes.Count; j++)
            {
                childNode = mshNode.Nodes[j];
                txt = childNode.Text;
                if (txt.Replace(" ","").Contains("FieldSeparator" ))
                {
                    return;
                }

                i = txt.IndexOf(".");
                txt = ((j + 2).ToString() + txt.Substring(i));
                childNode.Text = txt;
            }
            // The "FieldSeparator" tag makes selectAllField select the single character at index
            // 3.
            mshNode.Nodes.Insert(0, "1. Field Separator");
            mshNode.Nodes[0].Tag = "FieldSeparator";
        }

        /// <summary>
        /// Walks structure XML. Elements with a type attribute become numbered leaves tagged with a
        /// SenderMessageNodeInfo built from both event counters, the name, XPath and the parent
        /// name. Other elements become plain nodes with a null tag and are walked recursively.
        /// XPath grows only with names segParser knows as segments. The displayed number comes from
        /// _CurFldNum, which resets to 1 at each untyped element.
        /// </summary>
        private void LoadNodeToEventTreeView(TreeNode parTreeViewNode, XmlNode parXMLNod, string XPath)
        {
            TreeNode curTreeNode;
            SenderMessageNodeInfo _selectNodeInfo;
            string _type;
            foreach (XmlNode childNod in parXMLNod)
            {
                curTreeNode = new TreeNode();
                if (childNod.Attributes["type"] != null)
                {
                    _type = childNod.Attributes["type"].Value.ToString();
                    curTreeNode.Text = this._CurFldNum.ToString() + ". " + childNod.Name + " (" + _type + ")";
                    _selectNodeInfo = new SenderMessageNodeInfo(this._TotalFldNumEvent, this._CurFldNumEvent,
                        _type, childNod.Name, XPath, childNod.ParentNode.Name);
                    curTreeNode.Tag = _selectNodeInfo;
                    _CurFldNumEvent++;
                    _TotalFldNumEvent++;
                    _CurFldNum++;
                }
                else
                {
                    curTreeNode.Text = childNod.Name;
                    curTreeNode.Tag = null;
                    _CurFldNum = 1;
                }
                parTreeViewNode.Nodes.Add(curTreeNode);
                if (childNod.Attributes["type"] == null)
                {
                    string _XPath = XPath;
                    if (segParser.IsSegmentInList(childNod.Name))
                    {
                        _XPath=_XPath +( _XPath!=""?"/":"")+ childNod.Name;
                    }
                    LoadNodeToEventTreeView(curTreeNode, childNod, _XPath);
                }
            }
        }
        
        /// <summary>
        /// Turns a message's XML into nodes. An element whose InnerXml has no '&lt;' is a leaf
        /// shown as "N. name (type)", with its decoded value as the tooltip ("No value" if empty)
        /// and the tag "segment:field", e.g. "2:3". Other elements reset the field count and are
        /// walked recursively. A known segment also gets its number as an int tag, adds that number
        /// to every ancestor's tag and is recorded in _segNodes.
        /// </summary>
        private void LoadNodeToTreeView(TreeNode parTreeViewNode, XmlNode parXMLNod, string XPath)
        {
            TreeNode curTreeNode;
            string _type = "";
            foreach (XmlNode childNod in parXMLNod)
            {
                curTreeNode = new TreeNode();
                curTreeNode.Tag = "";
                if (!childNod.InnerXml.Contains("<"))
                {
                    _type = "";
                    if (childNod.Attributes["type"] != null)
                    {
                        _type = childNod.Attributes["type"].Value.ToString();
                    }

                    curTreeNode.Text = this._CurFldNum.ToString() + ". " + childNod.Name + " (" + _type + ")";
                    if (childNod.InnerText != "")
                    {
                        curTreeNode.ToolTipText = this.ConvertFromXMLFormat(childNod.InnerText);
                    }
                    else
                    {
                        curTreeNode.ToolTipText = "No value";
                    }

                    curTreeNode.Tag = _CurSegNum.ToString() + ":" + _CurFldNum.ToString();
                    _CurFldNum++;
                }
                else
                {
                    curTreeNode.Text = childNod.Name;
                    _CurFldNum = 1;
                }
                parTreeViewNode.Nodes.Add(curTreeNode);
                if (childNod.InnerXml.Contains("<"))
                {
                    string _XPath = XPath;
                    // XPath accumulates only the names of group elements; segment elements are
                    // numbered instead.
                    if (!segParser.IsSegmentInList(childNod.Name))
                    {
                        _XPath = _XPath + (_XPath != "" ? "/" : "") + childNod.Name;
                    }
                    else
                    {
                        _CurSegNum++;
                        curTreeNode.Tag = _CurSegNum;
                        LoadSegmentToAllHisAliases(parTreeViewNode);
                        _segNodes.Add(curTreeNode);
                    }

                    LoadNodeToTreeView(curTreeNode, childNod, _XPath);
                }
            }
        }

        /// <summary>
        /// Appends "n," to the tag of parTreeViewNode and each of its ancestors. Example: with
        /// segments 1 and 2 directly under a message node tagged "", the message tag becomes
        /// "1,2,". Each ancestor's tag must be non-null, which holds for nodes from
        /// LoadNodeToTreeView and for the message node.
        /// </summary>
        private void LoadSegmentToAllHisAliases(TreeNode parTreeViewNode)
        {
            parTreeViewNode.Tag = parTreeViewNode.Tag.ToString() + _CurSegNum.ToString() + ",";
            if (parTreeViewNode.Parent != null)
            {
                LoadSegmentToAllHisAliases(parTreeViewNode.Parent);
            }
        }

        /// <summary>
        /// Decodes the five XML entities, with &amp;amp; last, so "&amp;amp;lt;" yields the literal
        /// "&amp;lt;" rather than "&lt;".
        /// </summary>
        private string ConvertFromXMLFormat(string ToConvert)
        {
            return ToConvert.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        /// <summary>
        /// spMain's splitter distance, which is the width given to the two structure trees.
        /// </summary>
        public int GetSpitterPosition()
        {
            return spMain.SplitterDistance;
        }

        public void SetSpitterPosition(int NewValue)
        {
            spMain.SplitterDistance = NewValue;
        }

        public string[] GetAllMessagesText() 
        {
            return XMessage.FixMessageTextFromGUIOrFile(txtMessage.Text, this._SegmentSeparator);
        }

        /// <summary>
        /// SelIdx indexes that array; an index outside it throws IndexOutOfRangeException.
        /// </summary>
        public string GetSelectedMessageText(int SelIdx)
        {
            return XMessage.FixMessageTextFromGUIOrFile(txtMessage.Text, this._SegmentSeparator)[SelIdx];
        }

        public void ResetSelection()
        {
            txtMessage.Select(0, 0);
        }
#endregion

        #region Private methods
        /// <summary>
        /// A tagged node is selected, and its text is located on the next tmrMain tick rather than
        /// inside the click. The Messages root is the only untagged node LoadTree builds, and
        /// clicking it moves the caret to the start.
        /// </summary>
        private void tvStruct_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Tag != null)
            {
                tvStruct.SelectedNode = e.Node;
                tmrMain.Start();
            }
            else
            {
                txtMessage.SelectionStart = 0;
                txtMessage.SelectionLength = 0;
                txtMessage.ScrollToCaret();
            }
        }

        /// <summary>
        /// Selects field ComNum of the SegNum-th non-empty line, counting fields of the '|' split
        /// from 0 at the segment name. Each earlier line adds its length plus 2 for CRLF, and each
        /// earlier field its length plus 1 for the bar. Example: with "PID|1|X" as the first line,
        /// (1, 2) gives start 6 and length 1, the "X". If the segment or field is absent, the
        /// selection stays as it was.
        /// </summary>
        private void FindComponentInTextBox(int SegNum, int ComNum)
        {
            int CharCount = 0, SegCount = 0;
            for (int i = 0; i < txtMessage.Lines.Length; i++)
            {
                if (txtMessage.Lines[i] != "")
                {
                    SegCount++;
                }

                if (SegCount < SegNum)
                {
                    CharCount += (txtMessage.Lines[i].Length + 2);
                }
                else
                {
                    string[] flds = txtMessage.Lines[i].Split('|');
                    for (int j = 0; j < flds.Length; j++)
                    {
                        if (j < ComNum)
                        {
                            CharCount += (flds[j].Length + 1);
                        }
                        else
                        {
                            txtMessage.SelectionStart = CharCount;
                            txtMessage.SelectionLength = flds[j].Length;
                            txtMessage.ScrollToCaret();
                            txtMessage.Focus();
                            return;
                        }
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Selects the lines from segment segs[0] through segs[segs.Length - 2], which is the last
        /// number before the empty entry left by the final comma. Subtracting 2 drops the last
        /// CRLF. Example: lines "MSH|a", "PID|b", "OBX|c" with tag "1,2," give start 0 and length
        /// 12, covering the first two lines.
        /// </summary>
        private void FindAliasInTextBox(string[] segs)
        {
            int CharCount = 0, SegCount = 0, toSelect = 0;
            int FirstSegNum = Convert.ToInt32(segs[0]);
            int LastSegNum = Convert.ToInt32(segs[segs.Length - 2]);
            for (int i = 0; i < txtMessage.Lines.Length; i++)
            {
                if (txtMessage.Lines[i] != "")
                {
                    SegCount++;
                }

                if (SegCount < FirstSegNum)
                {
                    CharCount += (txtMessage.Lines[i].Length + 2);
                }
                else if (SegCount < LastSegNum || (SegCount == LastSegNum && txtMessage.Lines[i] != ""))
                {
                    toSelect += (txtMessage.Lines[i].Length + 2);
                }
                else
                {
                    break;
                }
            }

            txtMessage.SelectionStart = CharCount;
            txtMessage.SelectionLength = toSelect - 2;
            txtMessage.ScrollToCaret();
            txtMessage.Focus();
        }

        /// <summary>
        /// Selects the whole SegNum-th non-empty line without its CRLF. Blank lines before it still
        /// add 2 each to the offset.
        /// </summary>
        private void FindSegmentInTextBox(int SegNum)
        {
            int CharCount = 0, SegCount = 0;
            for (int i = 0; i < txtMessage.Lines.Length; i++)
            {
                if (txtMessage.Lines[i] != "")
                {
                    SegCount++;
                }

                if (SegCount < SegNum)
                {
                    CharCount += (txtMessage.Lines[i].Length + 2);
                }
                else
                {
                    txtMessage.SelectionStart = CharCount;
                    txtMessage.SelectionLength = txtMessage.Lines[i].Length;
                    txtMessage.ScrollToCaret();
                    txtMessage.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// _curText is "" only after MessageEditorInit, StartNewMessage or once the box was emptied.
        /// The first text then entered or pasted is normalised with the handler detached, so the
        /// assignment does not re-enter. Every change rebuilds the whole tree.
        /// </summary>
        private void txtMessage_TextChanged(object sender, EventArgs e)
        {
            if (_curText == "")
            {
                txtMessage.TextChanged -= new EventHandler(txtMessage_TextChanged);
                txtMessage.Text = FixMessageTextToGUI(txtMessage.Text);
                txtMessage.TextChanged += new EventHandler(txtMessage_TextChanged);
            }
            _curText = txtMessage.Text;
            _Edited = true;
            LoadTree(txtMessage.Text);
            // Past the end of the text, so the HandleCursor call below always looks the field up
            // instead of reusing the old range.
            CurrCompStart = txtMessage.Text.Length + 1;
            CurrCompLength = 0;
            HandleCursor();

        }

        /// <summary>
        /// Fires once per node click: the selection is made and the timer is stopped.
        /// </summary>
        private void tmrMain_Tick(object sender, EventArgs e)
        {
            selectAllField();
            tmrMain.Stop();
        }

        /// <summary>
        /// Dispatches on the selected node's tag. "FieldSeparator" selects index 3, a "seg:field"
        /// string selects one field, a comma list selects a span of segments, and anything else is
        /// parsed as a single segment number.
        /// </summary>
        private void selectAllField()
        {
            if (tvStruct.SelectedNode != null && tvStruct.SelectedNode.Tag != null)
            {
                string index = tvStruct.SelectedNode.Tag.ToString();
                if (index == "FieldSeparator")
                    txtMessage.Select(3, 1);
                else if (index.Contains(":"))
                {
                    string[] segs = tvStruct.SelectedNode.Tag.ToString().Split(':');

                    FindComponentInTextBox(Convert.ToInt32(segs[0]), Convert.ToInt32(segs[1]));

                }
                else if (index.Contains(",")) // we have alias
                {

                    string[] segs = tvStruct.SelectedNode.Tag.ToString().Split(',');

                    FindAliasInTextBox(segs);

                }
                else
                {
                    FindSegmentInTextBox(Convert.ToInt32(tvStruct.SelectedNode.Tag));
                }

            }
        }

        #region Sender method
        /// <summary>
        /// Puts Value in place of field ComNum of segment SegNum; if that field is not found, the
        /// current selection is replaced instead. Changing the text raises TextChanged, which
        /// rebuilds the tree.
        /// </summary>
        public void PlaceTextToMessageBySegmentComponent(int SegNum, int ComNum, string Value)
        {
            FindComponentInTextBox(SegNum, ComNum);
            txtMessage.SelectedText = Value;
        }

        /// <summary>
        /// Moves the selection and focus to the field as a side effect. If the field is not found,
        /// it returns whatever was selected before.
        /// </summary>
        public string GetComponentText(int SegNum, int ComNum)
        {
            FindComponentInTextBox(SegNum, ComNum);
            return txtMessage.SelectedText;
        }
        #endregion

        #region Utils

        private void txtMessageDown(object sender, MouseEventArgs e)
        {
            HandleCursor();
        }

        private void txtMessageKeyUp(object sender, KeyEventArgs e)
        {
            // Enter is ignored here. The line break it inserts changes the text, and the
            // TextChanged handler calls HandleCursor itself.
            if (e.KeyCode == Keys.Return)
            {
                return;
            }
            HandleCursor();
        }

        private void HandleCursor()
        {
            int CursorPosition = txtMessage.SelectionStart;
            if (CursorPosition >= CurrCompStart && CursorPosition <= CurrCompStart +  CurrCompLength)
            {
                /*
                 * if we are in the same element don't do anything
                 */
                return;
            }
            int size = 0;
            int seg = 0;
            int nullLines = 0;
            for (int i = 0; i < txtMessage.Lines.Length; i++)
            {
                if (txtMessage.Lines[i] == "")
                {
                    nullLines++;
                }
                if (CursorPosition < size + txtMessage.Lines[i].Length + 2)
                {
                    seg = i - nullLines;
                    break;
                }
                else
                {
                    size += txtMessage.Lines[i].Length + 2;
                }
            }

            if (seg < _segNodes.Count)
            {
                // we get the open field//
                string[] line = txtMessage.Lines[seg + nullLines].Split('|');
                int f = 0;
                // A line with exactly one bar maps to the first field without updating the cached
                // range.
                if (line.Length == 2) { f = 1; }
                else
                {
                    for (int i = 0; i < line.Length; i++)
                    {
                        if (CursorPosition <= size + line[i].Length)
                        {
                            f = i;
                            CurrCompStart = size;
                            CurrCompLength = line[i].Length;
                            break;
                        }
                        else
                        {
                            size += line[i].Length + 1;
                        }
                    }
                }
                        
                if (seg >= 0 && seg < _segNodes.Count)
                {
                    if (f == 0)
                    {
                        tvStruct.SelectedNode = _segNodes[seg];
                    }
                    else
                    {
                        for (int i = 0; i < _segNodes[seg].Nodes.Count; i++)
                        {
                            if (i == f - 1)
                            {
                                // In MSH, node 0 is the Field Separator from MSH_Fields_Patch, so
                                // the field after the first bar is node 1. If no such node exists,
                                // nothing is selected.
                                if (_segNodes[seg].Text == "MSH")
                                {
                                    if (i + 1 < _segNodes[seg].Nodes.Count)
                                    {
                                        tvStruct.SelectedNode = _segNodes[seg].Nodes[i + 1];
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    tvStruct.SelectedNode = _segNodes[seg].Nodes[i];
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Accessible Methods
        /// <summary>
        /// Method that loads the segment structure lists.
        /// </summary>
        /// <param name="PathToFlavor"> Path to the system folders.</param>
        /// <param name="MsgVersion"> Message version.</param>

        public void MessageEditorInit(string PathToFlavor, string MsgVersion)
        {
            _PathToFlavor = PathToFlavor;
            _MsgVersion = MsgVersion;
            FlavorFactory.CreateFlavor(_PathToFlavor, _MsgVersion, _SegmentSeparator);
            segParser = new SegmentsListParser(PathToFlavor + "segDefs" + MsgVersion);
            // An empty _curText makes the first text entered be normalised. The handler attached
            // next is what connects typing to LoadTree.
            _curText = "";

            txtMessage.TextChanged += new EventHandler(txtMessage_TextChanged);
        }

        private void txtMessage_DoubleClick(object sender, EventArgs e)
        {
            selectAllField();
        }

        private void txtMessage_Click(object sender, EventArgs e)
        {
            HandleCursor();
        }

        /// <summary>
        /// Method for drag and drop editor.
        /// Returns true if the point lies within the message text area,
        /// otherwise false.
        /// </summary>
        /// <param name="editorPoint"></param>
        /// <returns></returns>
        public bool IfPointIsWithinEditor(Point editorPoint,int X, int Y)
        {
            // The text area is taken to start tvStruct's width to the right of editorPoint, with
            // txtMessage's size, so X and Y must be in the same coordinates as editorPoint.
            Rectangle editorBounds = new Rectangle(editorPoint.X + tvStruct.Width, editorPoint.Y, txtMessage.Width, txtMessage.Height);
            return editorBounds.Contains(X, Y);
        }

        private void txtMessage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A) 
            {
                this.txtMessage.SelectAll();
            }
        }
        /// <summary>
        /// Reset the status text in the message editor controller.
        /// </summary>
        public void ResetStatus()
        {
            lblStatus.Text = string.Empty;
        }

        public void SetCurrentMsgVersion(string MsgVer, string SegmentSeparator)
        {
            // Later loads use the new separator when mapping and splitting text; the current tree
            // is not rebuilt here.
            this._MsgVersion = MsgVer;
            this._SegmentSeparator = SegmentSeparator;

            FlavorFactory.CreateFlavor(_PathToFlavor, _MsgVersion, _SegmentSeparator);
        }

        public void UpdateMessage() 
        {
            // Rebuilds the tree without going through TextChanged, so _curText and the cached
            // caret range are left as they are.
            if (this.txtMessage.Text != null)
            {
                LoadTree(this.txtMessage.Text);
            }
        }

        #endregion
    }
    #endregion
}
