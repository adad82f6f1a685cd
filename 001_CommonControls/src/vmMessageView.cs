/*
 * Base for the message views. It holds the mediator, the view type, flavor path, message version
 * and segment separator, along with the selection numbers that derived views fill in.
 * InitDefinitions must run before ParseMessageIterationPass can handle stray breaks, because it
 * creates segParser; both InitDefinitions and SetCurrentMsgVersion rebuild the flavor through
 * FlavorFactory. The class also normalises line breaks for display and recovers from some read
 * errors: it strips a stray segment break and retries, or lets the user map an unknown message
 * type to a known one by appending a line to the msgRules file.
 */
using System;
using System.Windows.Forms;
using HL7MAPPING;
using HL7Library;
using HL7MSG;
using System.IO;
using System.Text;
using IHL7;

namespace CommonControls
{
    public class vmMessageView
    {
        private MessageViewType _MessageViewType;
        protected SegmentsListParser segParser;
        protected vmMediator _Mediator;

        protected string _SelectedEvStructurePath;
        protected string _SelectedSegmentsInAlias;
        protected int _SelectedSegmentNumber;//SEG-1, OBR-2, OBx - 3, 5
        protected int _SelectedComponentNumber;
        /// <summary>
        /// Called by ParentSelectRulesInTheList with the rule of the selected node.
        /// </summary>
        protected SelectRulesInTheListHandler _SelectRulesInTheListHandler;

        #region "Properties"

        public MessageViewType MessageViewType { get { return _MessageViewType; } }
        public string SelectedEventStructurePath { get { return _SelectedEvStructurePath; } }
        public string SelectedSegmentsInAlias { get { return _SelectedSegmentsInAlias; } }
        public int SelectedSegmentNumber { get { return _SelectedSegmentNumber; } }
        public int SelectedComponentNumber { get { return _SelectedComponentNumber; } }
        public SelectRulesInTheListHandler SelectRulesInTheListParent
        {
            set { _SelectRulesInTheListHandler = value; }
            get { return _SelectRulesInTheListHandler; }
        }

        #endregion //"Properties"

        protected string _PathToFlavor = "";
        protected string _MsgVersion = "";
        /// <summary>
        /// "\r" is used until InitDefinitions or SetCurrentMsgVersion supplies another separator.
        /// </summary>
        protected string _SegmentSeparator = "\r";

        #region "Constructors"

        public vmMessageView(vmMediator mediator, MessageViewType viewType)
        {
            _Mediator = mediator;
            _MessageViewType = viewType;
        }

        #endregion //"Constructors"

        #region "Public methods"

        public void InitDefinitions(string PathToFlavor, string MsgVersion, string SegmentSeparator)
        {
            _PathToFlavor = PathToFlavor;
            _MsgVersion = MsgVersion;
            _SegmentSeparator = SegmentSeparator;

            HL7Library.FlavorFactory.CreateFlavor(_PathToFlavor, _MsgVersion, _SegmentSeparator);

            // The file name is built by plain concatenation, so PathToFlavor needs its trailing
            // directory separator; msgRules files are named the same way.
            segParser = new SegmentsListParser(PathToFlavor + "segDefs" + MsgVersion);
        }

        public void SetCurrentMsgVersion(string MsgVersion, string SegmentSeparator)
        {
            _MsgVersion = MsgVersion;
            _SegmentSeparator = SegmentSeparator;

            HL7Library.FlavorFactory.CreateFlavor(_PathToFlavor, _MsgVersion, _SegmentSeparator);
        }

        public void ParentSelectRulesInTheList(MessageNodeInfo selectedNode)
        {
            // Without a handler or a node the call does nothing.
            if (_SelectRulesInTheListHandler != null && selectedNode != null)
            {
                _SelectRulesInTheListHandler(selectedNode.RuleInfo, SelectionSource.Structure);
            }
        }

        public void ResetSelection()
        {
            _Mediator.ResetSelection();
        }

        /// <summary>
        /// The base view loads nothing; vmMessageText overrides this.
        /// </summary>
        public virtual string LoadMessage(string MessageText)
        {
            return "";
        }

        public string ConvertFromXMLFormat(string ToConvert)
        {
            // "&lt;" and "&gt;" are replaced before "&amp;", so "&amp;lt;" ends as "&lt;" rather
            // than "<".
            return ToConvert.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        public string FixMessageTextToGUI(string InputMessText)
        {
            string ToReturnStr = InputMessText;
            
            // The custom separator is first turned into "\r", so the loop below handles only CR
            // and LF.
            if (_SegmentSeparator != "\r")
                ToReturnStr = ToReturnStr.Replace(_SegmentSeparator, "\r"); 

            StringBuilder MessageText = new StringBuilder();
            // Each kept "\r" becomes "\r\n", and a lone "\n" is dropped. A "\r" followed by "\r",
            // or by "\n\r", is skipped so runs of breaks collapse. Examples: "A\r\r\nB" and
            // "A\r\n\rB" both give "A\r\nB", "A\nB" gives "AB", and a trailing "\r" gives "\r\n".
            for (int idx = 0; idx < ToReturnStr.Length; idx++)
            {
                if (ToReturnStr[idx] == '\r')
                {
                    if (idx < ToReturnStr.Length - 1)
                    {
                        if (ToReturnStr[idx + 1] == '\n')
                        { 
                            if (idx + 1 < ToReturnStr.Length - 1)
                            {
                                if (ToReturnStr[idx + 2] != '\r')
                                    MessageText.Append("\r\n");
                            }
                            else
                                MessageText.Append("\r\n");
                        }
                        else if (ToReturnStr[idx + 1] != '\r')
                            MessageText.Append("\r\n");
                    }
                    else
                        MessageText.Append("\r\n");
                }
                else if (ToReturnStr[idx] != '\n')
                {
                    MessageText.Append(ToReturnStr[idx]);
                }
            }

            return MessageText.ToString();
        }

        public string ParseMessageIterationPass(ref IMessage msg, string MessageText)
        {
            string RetMessageText = MessageText;
            try
            {
                msg.Read(MessageText);
            }
            catch (ReadException ex)
            {
                // The characters at index 3 and 4 of the text are used below as FieldSeparator and
                // SegmentSeparator.
                string FieldSeparator = MessageText.Substring(3, 1);
                string SegmentSeparator = MessageText.Substring(4, 1);

                // ex.Pos is counted back from the end of the text. Example: with length 100 and
                // Pos 20, FirstPart holds 79 characters and SecondPart starts at index 79.
                string FirstPart = MessageText.Substring(0, MessageText.Length - ex.Pos - 1);
                string SecondPart = MessageText.Substring(MessageText.Length - ex.Pos - 1);

                if (ex.Code == 257 || (ex.Code == 8193 && SecondPart.Substring(4, 1) != FieldSeparator))
                {
                    bool bMSH = false;
                    // A "\r" followed by a known segment name and the field separator starts a
                    // genuine segment, so the error is raised. Any other "\r" is removed, joining
                    // the line to the previous one, and parsing is retried recursively on text one
                    // character shorter.
                    if (SecondPart[0] == '\r')
                    {
                        if (segParser.IsSegmentInList(SecondPart.Substring(1, 3)) && SecondPart.Substring(4, 1) == FieldSeparator)
                            bMSH = true;
                    }
                    else
                    {
                        bMSH = true;
                    }

                    if (!bMSH)
                    {
                        RetMessageText = FirstPart + SecondPart.Substring(1);
                        _Mediator.SetEdited(true);
                        // The repaired text is returned so the caller can show what was changed.
                        RetMessageText = ParseMessageIterationPass(ref msg, RetMessageText);
                    }
                    else
                    {
                        // The ReadException is rethrown as a plain Exception carrying only its
                        // message; code and position are not passed on.
                        throw new Exception(ex.Message);
                    }
                }
                else if (ex.Code == 8452)
                {
                    // This may return "Reload" instead of message text when a substitute type was
                    // recorded.
                    RetMessageText = HandleUnknownMessageType(MessageText, FieldSeparator, SegmentSeparator, ex.Message, msg.MessageStructure);
                }
                else if (ex.Code == 8457)
                {
                    // This branch always throws, falling back to a fixed text when the reader gave
                    // no message.
                    if (ex.Message != null && ex.Message != "")
                        RetMessageText = ex.Message;
                    else
                        RetMessageText = "One or more segments of the message are not defined in message structure in msgRules";
                    throw new Exception(RetMessageText);
                }
                else
                {
                    throw new Exception(ex.Message);
                }
            }
            return RetMessageText;
        }
        private string HandleUnknownMessageType(string MessageText, string FieldSeparator, string SegmentSeparator, string ErrMessage, IFlavor structMess)
        {
            string RetMessageText = MessageText;

            bool ThrowMessage = true;
            string InvalidMsgType = ExtractInvalidMsgType(MessageText, FieldSeparator, SegmentSeparator);
            // The user is asked only when a type could be extracted from the text.
            if (InvalidMsgType != string.Empty && MessageBox.Show("Message type is unknown!!! \r\nDo you want to select substitute type?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The picker reads the msgRules file of the current version and preselects by the
                // type's first three characters.
                MsgTypeSelectionFrm newForm = new MsgTypeSelectionFrm(_PathToFlavor + "msgRules" + _MsgVersion, InvalidMsgType.Substring(0, 3));
                newForm.ShowDialog();

                if (newForm.AccessibleDescription != null)
                {
                    // The separator is removed from the new type, so "ADT^A01" is stored as
                    // "ADTA01". The structure is then reloaded so the next read sees the new line.
                    AddNewMsgTypeToMsgRules(InvalidMsgType.Replace(SegmentSeparator, ""), newForm.AccessibleDescription);
                    structMess.ReloadStructure();
                    RetMessageText = "Reload";
                    ThrowMessage = false;
                }
            }
            // Declining, cancelling the picker or an unextractable type all end in the original
            // error.
            if (ThrowMessage)
            {
                throw new Exception(ErrMessage);
            }

            return RetMessageText;
        }
        private string ExtractInvalidMsgType(string MessageText, string FieldSeparator, string SegmentSeparator)
        {
            // temp[8] is the ninth piece of the text split on the field separator. It is accepted
            // if it has at least 7 characters, index 3 equals SegmentSeparator and index 6 is a
            // digit. Example: "ADT^A01" passes when the message's fifth character is '^'.
            string[] temp = MessageText.Split(FieldSeparator[0]);
            if (temp.Length > 8 && temp[8].Length >= 7 && temp[8].Substring(3, 1) == SegmentSeparator && Char.IsDigit(temp[8], 6))
            {
                return temp[8];
            }
            return string.Empty;
        }

        private void AddNewMsgTypeToMsgRules(string NewType, string SubstituteType)
        {
            // Read or append failures are swallowed by the catch below, so the caller reloads the
            // structure either way.
            try
            {
                // True means the file does not yet end in a line break, so one is written before
                // the new line.
                bool FileEndsWithRN = true;
                string Path = _PathToFlavor + "msgRules" + _MsgVersion;
                using (StreamReader reader = new StreamReader(Path))
                {
                    string contents = reader.ReadToEnd();
                    if (contents[contents.Length - 1] == '\r' || contents[contents.Length - 1] == '\n')
                        FileEndsWithRN = false;

                }

                using (StreamWriter w = File.AppendText(Path))
                {
                    // Appends one line of the form "NewType;SubstituteType".
                    w.Write((FileEndsWithRN ? "\r\n" : "") + NewType + ";" + SubstituteType);
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion //"Public methods"
    }
}
