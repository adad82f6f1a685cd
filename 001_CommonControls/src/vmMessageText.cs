/*
 * Text-box view of a message. It loads text into a TextBox with one segment per CRLF-terminated
 * line and maps between character positions and segment/field numbers in both directions. In
 * Editor mode, user edits go through txtMessage_TextChanged, which marks the mapping as edited and
 * rebuilds the tree; programmatic loads detach that handler first so they do not count as edits.
 * All position arithmetic adds two characters per line for "\r\n" and splits fields on '|'.
 * CurrCompStart and CurrCompLength cache the span found by HandleCursor so caret moves inside it
 * are ignored.
 */
using System;
using System.Windows.Forms;
using HL7MAPPING;
using HL7Library;
using HL7MSG;
using IHL7;

namespace CommonControls
{
    public class vmMessageText : vmMessageView
    {
        /// <summary>
        /// Holds the last text loaded or seen by the TextChanged handler; the empty string marks an
        /// empty box, which makes the next edit normalise the whole text.
        /// </summary>
        private string _curText;
        private TextBox _MyTextBox = null;

        #region "Properties"

        public string CurrentText { get { return _MyTextBox.Text; } }

        #endregion //"Properties"

        #region "Constructors"

        public vmMessageText(vmMediator mediator, MessageViewType viewType, TextBox MyTextBox)
            : base(mediator, viewType)
        {
            _MyTextBox = MyTextBox;
            if (viewType == MessageViewType.Mapper)
                _MyTextBox.ReadOnly = true;
        }

        #endregion //"Constructors"

        /// <summary>
        /// Character span of the component last resolved by HandleCursor. Setting the start to
        /// Text.Length + 1 with length 0 makes the cache match no caret position.
        /// </summary>
        private int CurrCompStart;
        private int CurrCompLength = 0;


        #region "Public methods"
        //***********************************************************************
        public void StartNewMessage()
        {
            // The handler is detached around clearing the box, so emptying it is not reported to
            // the mediator as an edit.
            CurrCompStart = 1; CurrCompLength = 0; _curText = "";
            if (MessageViewType == MessageViewType.Editor)
                _MyTextBox.TextChanged -= txtMessage_TextChanged;
            _MyTextBox.Text = "";
            if (MessageViewType == MessageViewType.Editor)
                _MyTextBox.TextChanged += txtMessage_TextChanged;
        }
        //***********************************************************************
        public void ResetTextSelection()
        {
            _MyTextBox.SelectionStart = 0;
            _MyTextBox.SelectionLength = 0;
            _MyTextBox.ScrollToCaret();
        }
        //***********************************************************************
        public void FindComponentInTextBox(int SegNum, int ComNum)
        {
            // idx accumulates the character offset of the current line, and OffsetFS counts
            // non-empty lines, so SegNum is 1-based over non-empty lines.
            int idx = 0; int OffsetFS = 0;
            for (int i = 0; i < _MyTextBox.Lines.Length; i++)
            {
                if (_MyTextBox.Lines[i] != "")
                    OffsetFS++;
                if (OffsetFS >= SegNum)
                {
                    string[] ss = _MyTextBox.Lines[i].Split('|');
                    // Piece 0 is the segment name, so ComNum counts fields after it. Example: for
                    // the line "PID|1|X" with ComNum 2, idx moves 0→4→6, and then "X" is selected
                    // at 6 with length 1.
                    for (int j = 0; j < ss.Length; j++)
                    {
                        if (j >= ComNum)
                        {
                            _MyTextBox.SelectionStart = idx;
                            _MyTextBox.SelectionLength = ss[j].Length;
                            _MyTextBox.ScrollToCaret();
                            this._MyTextBox.Focus();
                            break;
                        }
                        else
                            idx += ss[j].Length + 1;
                    }
                    // The loop stops after the target segment even if ComNum exceeds its field
                    // count, in which case nothing new is selected.
                    break;
                }
                else
                    idx += _MyTextBox.Lines[i].Length + 2;
            }
        }
        //***********************************************************************
        public void SelectFieldSeparator()
        {
            // Selects the single character at index 3, the one that follows the three-letter name
            // at the start of the text.
            _MyTextBox.Select(3, 1);
        }
        //***********************************************************************
        //selects one or more segs
        public void FindAliasInTextBox(string[] segs)
        {
            // segs[0] is the first segment number and segs[Length-2] is the last; the final
            // element is not read as a number.
            int ofsStart = Convert.ToInt32(segs[0]);
            int ofsEnd = Convert.ToInt32(segs[segs.Length - 2]);

            int ZeroOfsStart = 0;
            int ZeroOfsEnd = 0;
            int FSOfs = 0;
            
            // Lines before ofsStart add to the start offset and lines up to ofsEnd add to the
            // length. Each empty line raises ofsEnd, because ofsEnd is compared with the raw line
            // index i+1.
            for (int i = 0; i < _MyTextBox.Lines.Length; i++)
            {
                if (_MyTextBox.Lines[i] != "")
                    FSOfs++;
                else
                    ofsEnd++;

                if (FSOfs < ofsStart)
                    ZeroOfsStart += _MyTextBox.Lines[i].Length + 2;
                else if (i + 1 > ofsEnd)
                    break;
                else
                    ZeroOfsEnd += _MyTextBox.Lines[i].Length + 2;
            }

            _MyTextBox.SelectionStart = ZeroOfsStart;
            // The trailing "\r\n" of the last line is dropped. Example: with lines "MSH|a",
            // "PID|b", "PV1|c" and segs {"2","3",…}, the start is 7 and the length is 14-2=12,
            // which covers "PID|b\r\nPV1|c".
            _MyTextBox.SelectionLength = ZeroOfsEnd - 2;
            _MyTextBox.ScrollToCaret();
            this._MyTextBox.Focus();

        }
        //***********************************************************************
        public void FindSegmentInTextBox(int SegNum)
        {
            int idx = 0; int OffsetFS = 0;
            for (int i = 0; i < _MyTextBox.Lines.Length; i++)
            {
                if (_MyTextBox.Lines[i] != "")
                    OffsetFS++;

                // SegNum is 1-based over non-empty lines, the same as in FindComponentInTextBox;
                // the whole line is selected without its line break.
                if (OffsetFS < SegNum)
                {
                    idx += _MyTextBox.Lines[i].Length + 2;
                }
                else
                {
                    _MyTextBox.SelectionStart = idx;
                    _MyTextBox.SelectionLength = _MyTextBox.Lines[i].Length;
                    _MyTextBox.ScrollToCaret();
                    this._MyTextBox.Focus();
                    break;
                }
            }
        }
        //***********************************************************************
        public void SetMessageText(string NewText)
        {
            // Unlike LoadMessage, this leaves the TextChanged handler attached, so in Editor mode
            // a changed text is handled as a user edit.
            _MyTextBox.Text = NewText;
        }
        //***********************************************************************
        public void LoadMessageToMapping(string MessageText)
        {
            // Rules are reset first so the reloaded message starts without stale rules. Flavor
            // path, version and separator come from InitDefinitions or SetCurrentMsgVersion.
            _Mediator.ResetRules();
            _Mediator.LoadMessage(MessageText, _PathToFlavor, _MsgVersion, _SegmentSeparator, true, false);
        }

        //**********************************************************************************************************
        //***Override
        /// <summary>
        /// Load the message text
        /// </summary>
        /// <param name="MessageText"></param>
        /// <returns>empty string</returns>
        public override string LoadMessage(string MessageText)
        {
            // Empty input leaves the box and the cached text untouched.
            if (MessageText == "")
                return "";

            if (MessageViewType == MessageViewType.Editor)
                _MyTextBox.TextChanged -= txtMessage_TextChanged;

            _curText = FixMessageTextToGUI(MessageText);

            // multiple messages in file - only take first
            if (MessageViewType == MessageViewType.Mapper)
            {
                // In Mapper mode only the first message is kept. The first three characters after
                // leading whitespace, such as "MSH", act as the delimiter. Example:
                // "MSH|a\r\nPID|b\r\nMSH|c" splits into "|a\r\nPID|b\r\n" and "|c", and becomes
                // "MSH|a\r\nPID|b\r\n".
                string delimiter = _curText.TrimStart().Substring(0, 3);
                string[] parts = _curText.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1)
                    _curText = delimiter + parts[0];
            }

            _MyTextBox.Text = _curText;
            // A new text invalidates the cached component span.
            CurrCompStart = _MyTextBox.Text.Length + 1; CurrCompLength = 0;

            if (MessageViewType == MessageViewType.Editor)
                _MyTextBox.TextChanged += txtMessage_TextChanged;
            
            return "";
        }
        //***********************************************************************
        private void txtMessage_TextChanged(object sender, EventArgs e)
        {
            // The first text typed or pasted into an empty box is normalised once. The handler is
            // detached around the assignment because setting Text would raise TextChanged again.
            if (_curText == "") // there was no text in txtBoxMessage, but now we can get one, then we modify 
            {
                // prevent infinite loop here
                if (MessageViewType == MessageViewType.Editor)
                    _MyTextBox.TextChanged -= txtMessage_TextChanged;
                _MyTextBox.Text = FixMessageTextToGUI(_MyTextBox.Text);
                if (MessageViewType == MessageViewType.Editor)
                    _MyTextBox.TextChanged += txtMessage_TextChanged;
            }
            // Every edit marks the mapping as edited and rebuilds the tree, and only then
            // re-resolves the caret position.
            _curText = _MyTextBox.Text;
            _Mediator.SetEdited(true);
            _Mediator.LoadTree();
            CurrCompStart = _MyTextBox.Text.Length + 1; CurrCompLength = 0;

            HandleCursor();
        }
        /// <summary>
        /// Get all the messages text separeted by message delimiter
        /// </summary>
        /// <returns></returns>
        public string[] GetAllMessagesText()
        {
            return XMessage.FixMessageTextFromGUIOrFile(_MyTextBox.Text, _SegmentSeparator);
        }
        /// <summary>
        /// Get the selected message with searchIdx
        /// </summary>
        /// <param name="SelIdx">index of the message</param>
        /// <returns></returns>
        public string GetSelectedMessageText(int SelIdx)
        {
            // SelIdx indexes the same array GetAllMessagesText returns, so it must be within its
            // bounds.
            return XMessage.FixMessageTextFromGUIOrFile(_MyTextBox.Text, _SegmentSeparator)[SelIdx];
        }

        //***********************************************************************
        public void PlaceTextToMessageBySegmentComponent(int SegNum, int ComNum, string Value)
        {
            FindComponentInTextBox(SegNum, ComNum);
            // Value replaces whatever FindComponentInTextBox left selected; in Editor mode this
            // fires TextChanged like any other edit.
            _MyTextBox.SelectedText = Value;
        }
        //***********************************************************************
        public string GetComponentText(int SegNum, int ComNum)
        {
            FindComponentInTextBox(SegNum, ComNum);
            // The text is read by selecting it, so caret, scroll position and focus move as a side
            // effect.
            return _MyTextBox.SelectedText;
        }
        //***********************************************************************
        public void HandleCursor()
        {

            if (_MyTextBox.Text == "")
                return;

            int SelIdx = _MyTextBox.SelectionStart;

            //Check if the selection is in the range of prevoiusly selected component
            if (SelIdx >= CurrCompStart && SelIdx <= CurrCompStart + CurrCompLength)
                return;

            int idx = 0; int OffsetFS = 0;
            for (int i = 0; i < _MyTextBox.Lines.Length; i++)
            {
                if (_MyTextBox.Lines[i] == "")
                    OffsetFS++;

                // Line i owns offsets idx to idx+len+1, including its "\r\n". Empty lines before
                // it are subtracted, so the segment number is zero-based; the first line gives 0.
                if (SelIdx < idx + _MyTextBox.Lines[i].Length + 2)
                {
                    _SelectedSegmentNumber = i - OffsetFS;
                    break;
                }
                idx += _MyTextBox.Lines[i].Length + 2;
            }

            // The line is read back by adding the empty-line count; idx now points at that line's
            // start.
            string[] ss = _MyTextBox.Lines[SelectedSegmentNumber + OffsetFS].Split('|');
            // A line with a single '|' gives component 1, and the cached span is not updated in
            // this branch.
            if (ss.Length == 2)//SEG|-> No Components let's Select the Whole filed
                _SelectedComponentNumber = 1;
            else
            {
                //First element of ss is the segment
                for (int j = 0; j < ss.Length; j++)
                {
                    // Each piece spans idx to idx+len. Example: for "PID|12|X" at offset 0, a
                    // caret at 5 passes "PID" (idx becomes 4) and matches "12" as component 1,
                    // caching start 4 and length 2; a caret at 3 gives component 0, the segment
                    // name.
                    if (SelIdx <= idx + ss[j].Length)
                    {
                        _SelectedComponentNumber = j;
                        //Initialize class variables
                        CurrCompStart = idx; CurrCompLength = ss[j].Length;
                        break;
                    }
                    else
                        idx += ss[j].Length + 1;
                }
            }
            // The mediator is notified only after the selected numbers are stored in the
            // base-class fields.
            _Mediator.ReceiveSelectionRequestFromTextView();
        }

        #endregion //"Public methods"

    }
}
