/*
 * A WinForms user control that shows one HL7 message as text, together with two trees: the current
 * message structure and the selected event type's structure. The user picks an event type and a
 * previously loaded message file to build mapping rules against them. SetViewMode must run first,
 * because it creates the vmMediator that LoadMessage, MessageViewInit, LoadStructure and the combo
 * handlers all use. InitForMapping then stores the host's callbacks. Event-type changes run
 * SelectEventTypeInCombo, which calls the host's before-select, clear and select handlers in that
 * order and then replays _CurrentRules. File changes flow through SetNewActiveOpenedFile,
 * OpenHL7MessageFromFile, LoadMessage and the mediator. Around programmatic combo changes the
 * SelectedIndexChanged handlers are detached, then attached again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using HL7MSG;
using HL7MAPPING;
using IHL7;
namespace CommonControls
{
    public partial class MessageView : UserControl, IStructureView
    {
        /// <summary>
        /// Calls ToString on SelectedValue directly, so a selected event type is required; with
        /// nothing selected this throws a NullReferenceException.
        /// </summary>
        public string SelectedEventType
        {
            get { return cmbEventTypes.SelectedValue.ToString(); }
        }

        MessageViewType _MessageViewType;
        /// <summary>
        /// Path of the message file now shown, or "" when none. SetNewActiveOpenedFile can also
        /// briefly hold the "LoadType" marker here.
        /// </summary>
        string _CurrentFilePath = "";
        /// <summary>
        /// Event type whose rules are loaded. It is handed to the before-select handler and
        /// compared against to skip reselecting the same type. Reset and the event-type paths set
        /// it back to "".
        /// </summary>
        string _CurrentEventType = "";
        /// <summary>
        /// Rules added through AddRule. They are replayed into messageStructureView after that tree
        /// is rebuilt and are cleared at the start of LoadStructure.
        /// </summary>
        List<MsgRule> _CurrentRules = new List<MsgRule>();
        bool _Edited;
        protected string _PathToFlavor = "";
        protected string _MsgVersion = "";
        protected string _SegmentSeparator = "\r";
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

        public bool Empty
        {
            get
            {
                return messageTextView.Empty;
            }
        }

        private List<TreeNode> _fieldNodes = null;
        /// <summary>
        /// Bound to cmbLoadedFiles; the IsActive flag marks the file that should be shown. Comes
        /// from HL7Rules.OpenedFiles or from the load-rules handler.
        /// </summary>
        private List<OpenedMessageFile> _openedFiles;
        private LoadRulesForEventTypeHandler _LoadRulesForEventTypeHandler;
        private ClearRulesHandler _ClearRulesHandler;
        private BeforeSelectEventTypeHandler _BeforeSelectEventTypeHandler;
        private SetEditedSavedValuesHandler _SetEditedSavedValuesHandler;
        private SwitchToOutboundResponseHandler _SwitchToOutboundResponseHandler;
        private SelectEventTypeHandler _SelectEventTypeHandler;
        private OnOpenMessageFileHandler _OnOpenMessageFileHandler;
        private ExecuteInboundTestHandler _ExecuteInboundTestHandler;
        vmMediator _mediator = null;
        /// <summary>
        /// These two flags record whether the SelectedIndexChanged handlers of cmbLoadedFiles and
        /// cmbEventTypes are attached.
        /// </summary>
        private bool FileListIndexChangedAttached;
        private bool EventsListIndexChangedAttached;

        public LoadRulesForEventTypeHandler LoadRulesForEventTypeParent
        {
            get { return _LoadRulesForEventTypeHandler; }
            set { _LoadRulesForEventTypeHandler = value; }
        }

        public ClearRulesHandler ClearRulesParent
        {
            get { return _ClearRulesHandler; }
            set { _ClearRulesHandler = value; }
        }

        public vmMediator Mediator
        {
            get { return _mediator; }
        }

        /// <summary>
        /// Replaces the culture of the whole calling thread with he-IL before building the
        /// controls, so culture-sensitive formatting on that thread changes too. Both HL7 combos
        /// get item callbacks that supply each drawn item's text and state.
        /// </summary>
        public MessageView()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("he-IL");
            InitializeComponent();
            this.cmbEventTypes.GetItemValuesHandler = new HL7ComboBox.GetItemValues(this.cmbEventTypesGetItemValues);
            this.cmbLoadedFiles.GetItemValuesHandler = new HL7ComboBox.GetItemValues(this.cmbLoadedFilesGetItemValues);
        }

        /// <summary>
        /// Enumerated by cmbEventTypesGetItemValues, so UpdateEventTypesList must set it before the
        /// combo draws its items.
        /// </summary>
        List<EventEntry> _events;

        public void UpdateEventTypesList(List<EventEntry> events)
        {
            _events = events;
            // The redraw makes the owner-drawn combo query cmbEventTypesGetItemValues again with
            // the new entries.
            cmbEventTypes.Refresh();
        }

        public void InitForMapping(LoadRulesForEventTypeHandler pLoadRulesForEventTypeHandler,
                                    ClearRulesHandler pClearRulesHandler,
                                    SelectRulesInTheListHandler pSelectRulesInTheListHandler,
                                    BeforeSelectEventTypeHandler pBeforeSelectEventTypeHandler,
                                    SetEditedSavedValuesHandler pSetEditedSavedValuesHandler,
                                    SwitchToOutboundResponseHandler pSwitchToOutboundResponseHandler,
                                    SelectEventTypeHandler pSelectEventTypeHandler,
                                    OnOpenMessageFileHandler pOnOpenMessageFileHandler,
									ExecuteInboundTestHandler pExecuteInboundTestHandler,
                                    ArrayList msgNames)
        {
			// Adds a Resize subscription on each call; MessageView_Resize keeps the caption
			// controls aligned.
			this.Resize += new EventHandler(MessageView_Resize);
            _LoadRulesForEventTypeHandler = pLoadRulesForEventTypeHandler;
            _ClearRulesHandler = pClearRulesHandler;
            _BeforeSelectEventTypeHandler = pBeforeSelectEventTypeHandler;
            _SetEditedSavedValuesHandler = pSetEditedSavedValuesHandler;
            _SwitchToOutboundResponseHandler = pSwitchToOutboundResponseHandler;
            _SelectEventTypeHandler = pSelectEventTypeHandler;
            _OnOpenMessageFileHandler = pOnOpenMessageFileHandler;
            _ExecuteInboundTestHandler = pExecuteInboundTestHandler;

            eventTypeStructureView.InitForMapping(pLoadRulesForEventTypeHandler,
                                                  pClearRulesHandler,
                                                  pSelectRulesInTheListHandler);
            messageStructureView.InitForMapping(pLoadRulesForEventTypeHandler,
                                                pClearRulesHandler,
                                                pSelectRulesInTheListHandler,
                                                msgNames);
            // The selection handler is detached while msgNames is bound, because binding a
            // DataSource changes the selection. That would otherwise run SelectEventTypeInCombo
            // and the host callbacks during setup.
            this.cmbEventTypes.SelectedIndexChanged -= new EventHandler(this.SelectEventTypeInCombo);
            EventsListIndexChangedAttached = false;
            _fieldNodes = new List<TreeNode>();
            this.cmbEventTypes.DataSource = msgNames;
            if (EventsListIndexChangedAttached == false)
            {
                this.cmbEventTypes.SelectedIndexChanged += new EventHandler(this.SelectEventTypeInCombo);
                EventsListIndexChangedAttached = true;
            }
        }

        public void SetCaptionLayout()
        {
           
        }

        public void SynchronizeOutputStartData(string OldStart, string NewStart)
        {
        }

        public void LoadData(long StartValue)
        {
          
        }

        public void SetViewMode(MessageViewType viewType)
        {
            // A new mediator is created on each call, and all three child views are registered
            // with it below, so they share one mediator.
            _mediator = new vmMediator(this);
            _MessageViewType = viewType;
            switch (viewType)
            {
                case MessageViewType.Sender:
                    // Hiding the caption also turns off the automatic event-type selection in
                    // ShowMessageValidity, because that step checks pnlCaption.Visible.
                    this.pnlCaption.Visible = false;
                    break;
                case MessageViewType.Mapper:
                    this.lblMessageStructure.Text = "Current message structure";
                    this.lblEventStructrure.Text = "Event type structure";
                    break;
            }
            this.messageTextView.RegisterMe(_mediator, viewType);
            this.eventTypeStructureView.RegisterMe(_mediator, viewType);
            this.messageStructureView.RegisterMe(_mediator, viewType);
        }

        public void ResetSelection()
        {
            this.messageTextView.ResetSelection();
        }

        public void ResetRules()
        {
            // The host is first told about the event type being left and only then asked to clear
            // rules. This is the same order the selection paths use.
            if (_BeforeSelectEventTypeHandler != null)
            {
                _BeforeSelectEventTypeHandler(_CurrentEventType);
            }
            
            if (_ClearRulesHandler != null)
            {
                _ClearRulesHandler();
            }
        }
        public void Reset()
        {
            // Clearing the event type keeps the next LoadStructure for the same type from being
            // skipped by its equality check.
            this._CurrentEventType = "";
            this.btnTest.Visible = false;
            this.messageTextView.Reset();
            this.messageStructureView.Reset(false);
            this.eventTypeStructureView.Reset(false);
        }

        public void ResetStatus()
        {
            lblStatus.Text = String.Empty;
            pbMessageResult.Image = null;
        }

        public MessageNodeInfo AddRule(MsgRule rule, bool RebuildOutputMessage = false)
        {
            // The node info returned comes from the event-type tree. The rule is also recorded in
            // _CurrentRules so it can be replayed when the message tree is rebuilt.
            MessageNodeInfo RetValue = this.eventTypeStructureView.AddRule(rule);
            messageStructureView.AddRule(rule);
            _CurrentRules.Add(rule);
            return RetValue;
        }
        public void ReloadCurrentRulesToMessageStructure()
        {
            // Only the message-structure tree is refilled here; the event-type tree keeps the
            // rules it already holds.
            foreach (MsgRule rl in _CurrentRules)
            {
                this.messageStructureView.AddRule(rl);
            }
        }
        public void DeleteAllRulesByTable(MsgRule rule, List<MsgRule> AllRules)
        {
            this.eventTypeStructureView.DeleteAllRulesByTable(rule, AllRules);
            messageStructureView.DeleteAllRulesByTable(rule, AllRules);
            // Removes every recorded rule with the same TableName and TableField. For example, for
            // a rule on table PAT, field ID, all PAT/ID rules go, whichever message element they
            // map.
            _CurrentRules.RemoveAll(r => rule.TableName == r.TableName && rule.TableField == r.TableField);
        }

        public void DeleteRule(MsgRule rule, bool RebuildOutputMessage = false)
        {
            this.eventTypeStructureView.DeleteRule(rule);
            messageStructureView.DeleteRule(rule);
            // Uses MsgRule.IsEqual, so only rules equal to the given one by that comparison are
            // dropped from the local list.
            _CurrentRules.RemoveAll(r => MsgRule.IsEqual(r, rule));
        }

        public void UpdateMessage()
        {
            // The tree is rebuilt only when the text view returns non-null message text.
            if (messageTextView.GetMessageText() != null)
            {
                _mediator.LoadTree();
            }
        }

        public string LoadFirstRuleFromFile(HL7Rules rules, string CurrentEventType, RulesDirection CurrentDirection, StructureSource CurrentSource, out bool RulesFound)
        {
            string Retval = CurrentEventType;
            // Searches only the rules' inbound event types. When one is found, selecting it in the
            // combo raises SelectEventTypeInCombo if that handler is attached.
            string FirstET = rules.FindFirstEventTypeInLoadedXML(RulesDirection.Inbound);
            if (FirstET != String.Empty)
            {
                Retval = FirstET;
                cmbEventTypes.SelectedItem = Retval;
            } 
            // Is false when the search returns String.Empty; in that case the passed
            // CurrentEventType is returned unchanged.
            RulesFound = FirstET != String.Empty;
            SetResponseInfo(rules.Response);
            return Retval;
        }

        public void LoadCurrentRules(HL7Rules CurrentRules)
        {
            _openedFiles = CurrentRules.OpenedFiles;
            if (_openedFiles.Count > 0)
            {
                // The combo is rebound with its selection handler detached so that binding does
                // not load a file. The active file is then loaded explicitly below.
                this.cmbLoadedFiles.SelectedIndexChanged -= new EventHandler(this.cmbLoadedFiles_SelectedIndexChanged);
                FileListIndexChangedAttached = false;
                LoadOpenedFiles();
                if (FileListIndexChangedAttached == false)
                {
                    this.cmbLoadedFiles.SelectedIndexChanged += new EventHandler(this.cmbLoadedFiles_SelectedIndexChanged);
                    FileListIndexChangedAttached = true;
                }

                // Scanning from the end means the entry with the highest index wins when several
                // are flagged active. If none is active, no file is loaded here.
                for (int i = _openedFiles.Count - 1; i >= 0; i--)
                {
                    if (_openedFiles[i].IsActive == true)
                    {
                        SetNewActiveOpenedFile(_openedFiles[i].PathToFile);
                        break;
                    }
                }
            }
            else
            {
                // Without opened files, the saved event type and its rules load directly, with
                // SetToSaved true.
                LoadStructure(CurrentRules.CurrentEventType, CurrentRules.Rules, true, false, true);
            }
        }

        public void SetResponseInfo(string RespForEvent)
        {
            // An empty name hides the response panel. Otherwise the raw event name goes into
            // lblResp.Tag: "QRYA01" shows "Response for QRYA01" with Tag "QRYA01".
            if (RespForEvent != "")
            {
                this.lblResp.Text = "Response for " + RespForEvent;
                this.lblResp.Tag = RespForEvent;
                this.pnlResp.Visible = true;
            }
            else
            {
                this.pnlResp.Visible = false;
            }
        }

        public string UpdateResponseInfo(string CurrResponse)
        {
            string Retval = CurrResponse;
            // Returns the stored response event only while the panel is visible; otherwise the
            // caller's value comes back unchanged.
            if (this.pnlResp.Visible && this.lblResp.Tag != null)
            {
                Retval = this.lblResp.Tag.ToString();
            }
            return Retval;
        }

        private void btnGoto_Click(object sender, EventArgs e)
        {
            if (_SwitchToOutboundResponseHandler != null)
            {
                // The button sits inside pnlResp, which is shown only after SetResponseInfo has
                // set the Tag.
                _SwitchToOutboundResponseHandler(this.lblResp.Tag.ToString());
            }
        }

        public void ShowMessageValidity(string ResultMessage, string FirstEventType, bool FromSelection = false)
        {
            lblStatus.Text = ResultMessage;
            // An exact string comparison. Only the text "Message is valid" takes this branch; the
            // empty string gets valid colouring below but selects no event type.
            if (ResultMessage == "Message is valid")
            {
                lblStatus.BackColor = HL7UIDefinitions.MessageValid;
                pbMessageResult.Image = CommonControls.Properties.Resources.MessageValid;
                if (this.pnlCaption.Visible == true && FirstEventType != "")
                {
                    this.btnTest.Visible = true;
                    if (FromSelection == false)
                    {
                        // Try to select the first event type
                        this.cmbEventTypes.SelectedIndexChanged -= new EventHandler(this.SelectEventTypeInCombo);
                        EventsListIndexChangedAttached = false;
                        this.cmbEventTypes.SelectedItem = FirstEventType;
                        LoadSelectedType(false, false, FromSelection);
                        if (EventsListIndexChangedAttached == false)
                        {
                            this.cmbEventTypes.SelectedIndexChanged += new EventHandler(this.SelectEventTypeInCombo);
                            EventsListIndexChangedAttached = true;
                        }
                    }
                    else
                    {
                        // When the message came from a file selection, the current event type is
                        // kept and its rules are only drawn again on the new message tree.
                        ReloadCurrentRulesToMessageStructure();
                    }
                }
            }
            else
            {
                lblStatus.BackColor = (ResultMessage == "") ? HL7UIDefinitions.MessageValid : HL7UIDefinitions.MessageInvalid;
                pbMessageResult.Image = (ResultMessage == "") ? CommonControls.Properties.Resources.MessageValid : CommonControls.Properties.Resources.MessageInvalid;
                if (this._MessageViewType == MessageViewType.Mapper)
                {
                    // Clearing both selections raises their handlers, but each returns at once
                    // because SelectedValue is then null.
                    cmbEventTypes.SelectedItem = null;
                    cmbLoadedFiles.SelectedItem = null;
                }
            }
            // The status strip panel takes the label's colour so the whole bottom bar shows the
            // result.
            this.spUpper.Panel2.BackColor = lblStatus.BackColor;
        }

		public void LoadMessage(string MessageText,string PathToFlavor, string MsgVersion, string SegmentSeparator, bool ReloadStructure = true, bool FromSelection = false)
		{
            // The definitions are cached because TryToOpenXML and file reloads use them later
            // without the caller passing them again.
            _PathToFlavor = PathToFlavor;
            _MsgVersion = MsgVersion;
            _SegmentSeparator = SegmentSeparator;
			_mediator.LoadMessage(MessageText, PathToFlavor, MsgVersion, SegmentSeparator, ReloadStructure, FromSelection);
			messageTextView.ResetSelection();
			this.btnTest.Visible = true;
		}

        public bool IfPointIsWithinEditor(Point editorPoint, int X, int Y)
        {
            // The rectangle starts one structure-view width to the right of editorPoint and has
            // the text view's size; X and Y must be in the same coordinates as editorPoint. With
            // editorPoint (100,50), a width of 211 and a 419x276 text view, it covers x 311 to 729
            // and y 50 to 325, because Contains excludes the right and bottom edges.
            Rectangle rect = new Rectangle(editorPoint.X + this.messageStructureView.Width,
                                           editorPoint.Y,
                                           this.messageTextView.Width,
                                           this.messageTextView.Height);
            return rect.Contains(X, Y);
        }

        public int GetSpitterPosition()
        {
            // spMain divides the structure trees from the message text; splStructure divides the
            // two trees.
            return this.spMain.SplitterDistance;
        }

        public int GetSecondSpitterPosition()
        {
            return this.splStructure.SplitterDistance;
        }

        public void SetSpitterPosition(int NewValue)
        {
            this.spMain.SplitterDistance = NewValue;
        }

        public void SetSecondSpitterPosition(int NewValue)
        {
            this.splStructure.SplitterDistance = NewValue;
        }

        public string[] GetAllMessagesText()
        {
            return messageTextView.GetAllMessagesText();
        }

        public void PlaceTextToMessageBySegmentComponent(int SegNum, int ComNum, string Value)
        {
            this.messageTextView.PlaceTextToMessageBySegmentComponent(SegNum, ComNum, Value);
        }

        public string GetSelectedMessageText(int SelIdx)
        {
            return messageTextView.GetSelectedMessageText(SelIdx);
        }

        public string GetComponentText(int SegNum, int ComNum)
        {
            return messageTextView.GetComponentText(SegNum, ComNum);
        }

        public void MessageViewInit(string PathToFlavor, string MsgVersion, string SegmentSeparator)
        {
            _PathToFlavor = PathToFlavor;
            _MsgVersion = MsgVersion;
            _SegmentSeparator = SegmentSeparator;
	        // Uses _mediator, so SetViewMode has to come first.
	        _mediator.InitDefinitions(PathToFlavor, MsgVersion, SegmentSeparator);
        }

        public void SetCurrentMsgVersion(string MsgVer, string SegmentSeparator)
        {
            _MsgVersion = MsgVer;
            _SegmentSeparator = SegmentSeparator;
			_mediator.SetCurrentMsgVersion(MsgVer, SegmentSeparator);
        }

        public void StartNewMessage(string MsgVersion, string SegmentSeparator)
        {
            _MsgVersion = MsgVersion;
            _SegmentSeparator = SegmentSeparator;
			// The version is pushed to the mediator before StartNewMessage so the new message is
			// built for it.
			_mediator.SetCurrentMsgVersion(MsgVersion, SegmentSeparator);
			_mediator.StartNewMessage();
            SetFocusOnText();
        }

        public void SetFocusOnText()
        {
            // Focus is set at two levels: on the text view as this control's active child, then
            // inside the text view itself.
            this.ActiveControl = this.messageTextView;
            this.messageTextView.SetActiveControl();
        }

        private void btnOpenMessage_Click(object sender, EventArgs e)
        {
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // Cancelling the dialog, or choosing the file already shown, changes nothing.
                if (ofd.FileName == _CurrentFilePath)
                {
                    return;
                }
                // Needs _openedFiles from LoadCurrentRules or LoadStructure. A file already in the
                // list is only selected in the combo, and the loaded-files handler then loads it.
                foreach(OpenedMessageFile opmf in _openedFiles)
                {
                    if (opmf.PathToFile == ofd.FileName)
                    {
                        cmbLoadedFiles.SelectedValue = opmf.PathToFile;
                        return;
                    }
                }
                if (_BeforeSelectEventTypeHandler != null)
                {
                    _BeforeSelectEventTypeHandler(_CurrentEventType);
                }
                // State is cleared after the host has seen the old event type and before it opens
                // the new file, so the later path comparison starts from "".
                _CurrentFilePath = "";
                _CurrentEventType = "";
                if (_ClearRulesHandler != null)
                {
                    _ClearRulesHandler();
                }
                if (_OnOpenMessageFileHandler != null)
                {
                    _OnOpenMessageFileHandler(ofd.FileName);
                }
                // The path is checked again after the host handler runs. If the shown file still
                // differs, selecting it in the combo loads it through
                // cmbLoadedFiles_SelectedIndexChanged.
                if (_CurrentFilePath != ofd.FileName)
                {
                    cmbLoadedFiles.SelectedValue = ofd.FileName;
                }
            }
        }

        public void SelectRulesInTheList(MsgRule rule)
        {
            this._mediator.SelectRulesInTheList(rule);
        }

        public string TryToOpenXML(string FilePath)
        {
            // A case-insensitive substring test. Any path containing ".xml", such as "a.xml.txt",
            // is treated as HL7 V2.XML.
            if (FilePath.ToLower().Contains(".xml"))
            {
                string MsgText1 = string.Empty;
                try
                {
                    // The type definitions are read from hl7types.xml inside the flavor folder,
                    // using the cached version and separator.
                    XMessage M = new HL7MSG.XMessage(_PathToFlavor, _MsgVersion, System.IO.Path.Combine(_PathToFlavor, "hl7types.xml"), _SegmentSeparator);
                    IMessage M1 = M.XMLV2HL7(FilePath, true);
                    if (M1 != null)
                    {
                        MsgText1 = M1.ToString();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(FilePath + " is not valid HL7 V2.XML or selected message version doesn't support V2 or there is structure mismath:" + "\r\n" + ex.Message);
                    
                }
                // Is String.Empty when conversion threw or returned null; callers take that as
                // failure. "NotXML" is returned for other files.
                return MsgText1;            
            }            
            else
            {
                return "NotXML";
            }
        }
        
        private void OpenHL7MessageFromFile(string FilePath, bool FromSelection = false)
        {
            string MessageText = TryToOpenXML(FilePath);
            // A failed XML conversion has already been reported, so nothing is loaded and
            // _CurrentFilePath is left unchanged.
            if ((MessageText != "NotXML") && (MessageText == string.Empty))
            {
                return;
            }
            StreamReader sr = null;
            try
            {
                if (MessageText == "NotXML" || MessageText == string.Empty)
                {
                    // Plain files are read with the system default encoding, which a byte order
                    // mark can override.
                    sr = new StreamReader(FilePath, Encoding.Default, true);
                    MessageText = sr.ReadToEnd();
                }
                // A file chosen in the combo loads with ReloadStructure false, so only the message
                // is replaced and the event-type tree stays.
                LoadMessage(MessageText, _PathToFlavor, _MsgVersion, _SegmentSeparator, !FromSelection, FromSelection);
                // Set only after a successful load, so a failed open leaves the previous path.
                _CurrentFilePath = FilePath;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (sr != null) sr.Close();
            }
        }

        private void SelectEventTypeInCombo(object sender, EventArgs e)
        {
            // The guards skip work before SetViewMode, while the mediator is hidden, with no
            // selection, or when the chosen type is already loaded.
            if (this._mediator == null) return;
            if (this._mediator.IsVisible == false) return;
            if (cmbEventTypes.SelectedValue == null) 
                return;
            if (cmbEventTypes.SelectedValue.ToString() == _CurrentEventType)
            {
                return;
            }
            if (_BeforeSelectEventTypeHandler != null)
            {
                // Exceptions from host callbacks are shown in a message box and do not stop the
                // switch.
                try
                {
                    _BeforeSelectEventTypeHandler(_CurrentEventType);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            // Clearing the path makes the next file activation proceed instead of being skipped as
            // the same file.
            _CurrentFilePath = "";
                if (_ClearRulesHandler != null)
                {
                    try
                    {
                        _ClearRulesHandler();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                if (_SelectEventTypeHandler != null && cmbEventTypes.SelectedValue != null)
                {
                    _SelectEventTypeHandler(cmbEventTypes.SelectedValue.ToString());
                }
            // The new type is recorded only after the host has been told about the old one and
            // about the new selection.
            if (cmbEventTypes.SelectedValue != null)
            {
                _CurrentEventType = cmbEventTypes.SelectedValue.ToString();
            }

            try
            {
                ReloadCurrentRulesToMessageStructure();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void LoadSelectedType(bool FromSourceSwitch, bool ReloadStructure = true, bool FromSelection = false)
        {
            string evType = "";
            if (cmbEventTypes.SelectedValue == null)
            {
                return;
            }
            else
            {
                evType = cmbEventTypes.SelectedValue.ToString();
                // With ReloadStructure true, the load is skipped when the event-type tree already
                // shows that type.
                if (ReloadStructure && eventTypeStructureView.SameTypeSelected(evType))
                {
                    return;
                }
            }
            if (_BeforeSelectEventTypeHandler != null)
            {
                _BeforeSelectEventTypeHandler(_CurrentEventType);
            }
            LoadStructure(evType, null, true, FromSourceSwitch, ReloadStructure, FromSelection);
        }

        private void LoadOpenedFiles()
        {
            // Setting the source to null first makes the combo rebind even when the same list
            // object is assigned again. Both members are PathToFile, so SelectedValue is the path
            // string.
            cmbLoadedFiles.DataSource = null;
            cmbLoadedFiles.DataSource = _openedFiles;
            cmbLoadedFiles.DisplayMember = "PathToFile";
            cmbLoadedFiles.ValueMember = "PathToFile";
            cmbLoadedFiles.Refresh();
        }

        public void LoadStructure(string EvType, List<MsgRule> rules, bool SetToSaved, bool FromSourceSwitch, bool ReloadStructure, bool FromSelection = false)
        {
            // Nothing loads while the mediator's views are hidden. The same type is skipped unless
            // the call comes from a file selection.
            if (!this._mediator.IsVisible) return;
            if (FromSelection == false && _CurrentEventType == EvType)
            {
                return;
            }
            if (EvType != "" && _MsgVersion != "")
            {
                _CurrentRules.Clear();
                // With ReloadStructure true, rules are loaded only if the mediator could load the
                // event type; with false, the tree is left alone and rules load directly.
                if (!ReloadStructure || (ReloadStructure && _mediator.LoadEventType(EvType)))
                {
                    if (_LoadRulesForEventTypeHandler != null)
                    {
                        this.cmbLoadedFiles.SelectedIndexChanged -= new EventHandler(this.cmbLoadedFiles_SelectedIndexChanged);
                        FileListIndexChangedAttached = false;
                        // The host returns the opened files for the type. If no file is shown yet,
                        // the "LoadType" marker makes SetNewActiveOpenedFile open the flagged
                        // file, or else the first one.
                        _openedFiles = _LoadRulesForEventTypeHandler(null, FromSourceSwitch, false);
                        if (_openedFiles.Count > 0)
                        {
                            LoadOpenedFiles();
                            
                            if (this._CurrentFilePath == "")
                            {
                                SetNewActiveOpenedFile("LoadType");
                            }
                        }
                        else
                        {
                            cmbLoadedFiles.DataSource = null; 
                            cmbLoadedFiles.Items.Clear();                            
                        }
                        if (FileListIndexChangedAttached == false)
                        {
                            this.cmbLoadedFiles.SelectedIndexChanged += new EventHandler(this.cmbLoadedFiles_SelectedIndexChanged);
                            FileListIndexChangedAttached = true;
                        }
                    }
                }
                // Setting the combo while its handler is attached runs SelectEventTypeInCombo,
                // which calls the host callbacks and records the type in _CurrentEventType.
                if (cmbEventTypes.SelectedValue == null || cmbEventTypes.SelectedValue.ToString() != EvType)
                {
                    cmbEventTypes.SelectedItem = EvType;
                }
            }
            else
            {
                // Without a message version the event list is emptied. With a version but an empty
                // type, "" is selected with the handler detached; the host then clears its rules
                // in both cases.
                if (_MsgVersion == "")
                {
                    cmbEventTypes.DataSource = null;
                    cmbEventTypes.Items.Clear();
                }
                else
                {
                    this.cmbEventTypes.SelectedIndexChanged -= new EventHandler(this.SelectEventTypeInCombo);
                    EventsListIndexChangedAttached = false;
                    this.cmbEventTypes.SelectedItem = "";
                    if (EventsListIndexChangedAttached == false)
                    {
                        this.cmbEventTypes.SelectedIndexChanged += new EventHandler(this.SelectEventTypeInCombo);
                        EventsListIndexChangedAttached = true;
                    }
                }
                if (_ClearRulesHandler != null)
                {
                    _ClearRulesHandler();
                }
            }
            // SetToSaved makes the host mark the rules as not edited by passing false.
            if (SetToSaved)
            {
                if (_SetEditedSavedValuesHandler != null)
                {
                    _SetEditedSavedValuesHandler(false);
                }
            }
        }

        private void cmbLoadedFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips an empty selection, the file already shown, and paths no longer on disk,
            // telling the user about the last case.
            if (this.cmbLoadedFiles.SelectedValue == null)
            {
                return;
            }
            if (this._CurrentFilePath == this.cmbLoadedFiles.SelectedValue.ToString())
            {
                return;
            }
            if (File.Exists(this.cmbLoadedFiles.SelectedValue.ToString()) == false)
            {
                MessageBox.Show("File " + this.cmbLoadedFiles.SelectedValue.ToString() + " doesn't exists");
                return;
            }
            // The message tree is cleared before the new file loads. FromSelection true keeps the
            // event-type structure and makes the host mark the state as edited.
            this.messageStructureView.Reset(false);

			SetNewActiveOpenedFile(this.cmbLoadedFiles.SelectedValue.ToString(), true);
            if (_SetEditedSavedValuesHandler != null)
            {
                _SetEditedSavedValuesHandler(true);
            }
        }

        /// <summary>
        /// _openedFiles must be non-empty, because when no entry is active the method falls back to
        /// index 0.
        /// </summary>
        public void SetNewActiveOpenedFile(string newPath, bool FromSelection = false)
        {
            if (this._CurrentFilePath == newPath)
            {
                return;
            }

            this._CurrentFilePath = newPath;
            // The "LoadType" marker keeps the existing IsActive flags. A real path flags only
            // matching entries: with files [A, B] and path C, both flags are cleared, so A is
            // opened below and marked active.
            if (newPath != "LoadType")
            {
                for (int i = _openedFiles.Count - 1; i >= 0; i--)
                {
                    _openedFiles[i].IsActive = _openedFiles[i].PathToFile == newPath;
                }
            }
            // Opens the active entry with the highest index.
            for (int i = _openedFiles.Count - 1; i >= 0; i--)
            {
                if (_openedFiles[i].IsActive == true)
                {
                    OpenHL7MessageFromFile(_openedFiles[i].PathToFile, FromSelection);
                    cmbLoadedFiles.SelectedValue = _openedFiles[i].PathToFile;
                    // OpenHL7MessageFromFile sets _CurrentFilePath only on success. It is assigned
                    // again here so the field names the file even if loading failed, and later
                    // calls for the same file are skipped.
                    _CurrentFilePath = _openedFiles[i].PathToFile;
                    return;
                }
            }
            //if loadType then make first  item in list active 
            _openedFiles[0].IsActive = true;
            // Making the first file active is a change to the opened-files state, so the host is
            // told that edits exist.
            if (_SetEditedSavedValuesHandler != null)
            {
                _SetEditedSavedValuesHandler(true);
            }

            OpenHL7MessageFromFile(_openedFiles[0].PathToFile, FromSelection);
            cmbLoadedFiles.SelectedValue = _openedFiles[0].PathToFile;
            _CurrentFilePath = _openedFiles[0].PathToFile;
        }

        private void ResetAllOpenedFilesToInactive()
        {
            // Clears every IsActive flag in the list.
            for (int i = _openedFiles.Count - 1; i >= 0; i--)
            {
                _openedFiles[i].IsActive = false;
            }

        }


        #region Inbound testing

        private void btnTest_Click(object sender, EventArgs e)
        {
			if (this._ExecuteInboundTestHandler != null)
			{
				// The host receives the raw text currently in the editor, not a file path.
				this._ExecuteInboundTestHandler(messageTextView.GetMessageText());
			}
        }

        #endregion


        public void RedrawEventList()
        {
            this.cmbEventTypes.Refresh();
        }
        
        private string cmbEventTypesGetItemValues(int Idx, out bool IsInUse, out bool IsEnabled)
        {
            // An item counts as in use when an inbound EventEntry has the same event type, and
            // that entry's Enabled flag decides how it is drawn. Outbound entries are ignored;
            // with no match, the item is not in use and is enabled.
            string Title = this.cmbEventTypes.Items[Idx].ToString();
            IsInUse = false;
            IsEnabled = true;
            foreach (EventEntry entry in _events)
            {
                if (entry.Direction != RulesDirection.Inbound) continue;
                if (Title == entry.EventType)
                {
                    IsEnabled = entry.Enabled;
                    IsInUse = true; 
                    break;
                }
            }
            return Title;
        }

        private string cmbLoadedFilesGetItemValues(int Idx, out bool IsInUse, out bool IsEnabled)
        {
            IsInUse = false;
            IsEnabled = true;
            // Loaded-file items are never marked in use or disabled; each item must be an
            // OpenedMessageFile, as LoadOpenedFiles binds.
            return (this.cmbLoadedFiles.Items[Idx] as OpenedMessageFile).PathToFile;
        }

	    private void MessageView_Resize(object sender, EventArgs e)
	    {
			cmbEventTypes.Left = 256;
		    // The dropdown fills the height below the caption and status label, but only when that
		    // is over 50 px. At 384 high with an 82 px caption and an 18 px status label it is
		    // 284.
		    if (this.Height - this.pnlCaption.Height - this.lblStatus.Height > 50)
		    {
			    cmbEventTypes.DropDownHeight = this.Height - this.pnlCaption.Height - this.lblStatus.Height;
		    }
			cmbLoadedFiles.Left = 85;
            // Stretches the file combo to end at the event combo's right edge: 256 + 100 - 85 =
            // 271. The buttons then follow at 376 and 403.
            cmbLoadedFiles.Width = cmbEventTypes.Left + cmbEventTypes.Width - cmbLoadedFiles.Left;
			cmbLoadedFiles.DropDownHeight = 500;
			btnOpenMessage.Left = cmbLoadedFiles.Left + cmbLoadedFiles.Width + 20;
			btnTest.Left = btnOpenMessage.Left + btnOpenMessage.Width + 5;
	    }
    }
}
