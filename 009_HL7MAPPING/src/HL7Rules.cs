/*
 * Holds the mapping rules between message fields and database table fields for one event type at a
 * time. It keeps them in an in-memory RULES XML document with an Inbound and an Outbound section,
 * each holding one child element per event type. The usual order is: ReloadRulesFromXML loads or
 * creates the document and fills Events; ReadRulesFromLoadedXML picks one event and fills Rules,
 * ACKMappingRules, OpenedFiles, the start point and the used tables; callers edit those lists;
 * SaveRulesToLoadedXML writes them back into the document; SaveToFile writes the document to disk.
 * Table names are resolved to TableEntry objects through DBService.FindTable. ProceedMessage and
 * BuildMessage hand this object to executor classes.
 */
using System;
using System.Collections.Generic;
using DAL;
using System.Data ;
using System.Xml;
using System.IO;

namespace HL7MAPPING
{
    public class HL7Rules
    {
        /// <summary>
        /// Passed to every executor created by ProceedMessage and BuildMessage, and quoted in the
        /// AddTable error text.
        /// </summary>
        private string _connectionString;

        /// <summary>
        /// Table name that marks a rule as giving a constant value; AddTable returns early for it,
        /// so no database table is looked up or recorded.
        /// </summary>
        public const string ConstantName = "**CONSTANT**";

        // the path of loaded RULES.XML file
        private string _pathToXMLs;
        /// <summary>
        /// Stays null until ReloadRulesFromXML or ResetXMLPath runs. SaveRulesToLoadedXML only
        /// changes this document; nothing reaches disk until WriteToFile.
        /// </summary>
        private XmlDocument _rulesXML;

        private bool _Enabled = true;
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        /// <summary>
        /// Filled by LoadEventsToInnerList, one entry per child element of each direction section;
        /// cleared by ReloadEvents and ReloadRulesFromXML before refilling.
        /// </summary>
        private List<EventEntry> _Events = new List<EventEntry>();
        public List<EventEntry> Events
        {
            get { return _Events; }
        }

        /// <summary>
        /// Rebuilt on each ReadRulesFromLoadedXML, keeping only listed files that exist on disk;
        /// written back as MessageFile elements on save.
        /// </summary>
        private List<OpenedMessageFile> _OpenedFiles;
        public List<OpenedMessageFile> OpenedFiles
        {
            get { return _OpenedFiles; }
            set { _OpenedFiles = value; }
        }

        /// <summary>
        /// Set by ReadRulesFromLoadedXML before the event is looked up, so it holds the requested
        /// name even when that event is absent.
        /// </summary>
        private string _CurrentEventType = "";
        public string CurrentEventType
        {
            get { return _CurrentEventType; }
        }

        // set outside
        private bool _IsStartPointValid;
        public bool IsStartPointValid
        {
            get { return _IsStartPointValid; }
            set { _IsStartPointValid = value; }
        }

        /// <summary>
        /// total list of DB tables used in all rules
        /// </summary>
        private List<string> _UsedTablesNames;
        public List<string> UsedTablesNames
        {
            get { return _UsedTablesNames ; }
        }
        private List<TableEntry> _UsedTables;    // the same as UsedTablesNames but we have objects for use
        public List<TableEntry> UsedTables
        {
            get { return _UsedTables; }
        }

        /// <summary>
        /// Rules of the current event in XML order; the Find, WhatIs and Delete methods work on
        /// this list, and SaveRulesToLoadedXML writes it back.
        /// </summary>
        private List<MsgRule> _Rules;
        public List<MsgRule> Rules
        {
            get { return _Rules; }
        }        
        public string PathToXMLs
        {
            get { return _pathToXMLs; }
            // NO SET-TER HERE
        }

        // start point of rules
        private string _StartTable;
        public string StartTable
        {
            get { return _StartTable ; }
            set { _StartTable = value ; }
        }

        private string _StartField;
        public string StartField
        {
            get { return _StartField; }
            set { _StartField = value; }
        }

        private string _Response;
        public string Response
        {
            get { return _Response; }
            set { _Response = value; }
        }

        // special for ACK mapping
        private List<MsgRule> _ACKMappingRules;
        /// <summary>
        /// Read from the child element named by ACKMappingEvent inside an outbound event; kept
        /// apart from Rules, and their tables are not added to the used tables.
        /// </summary>
        public List<MsgRule> ACKMappingRules
        {
            get { return _ACKMappingRules; }
            set { _ACKMappingRules = value; }
        }

        private string _ACKMappingEvent = "";
        public string ACKMappingEvent
        {
            get { return _ACKMappingEvent; }
            set { _ACKMappingEvent = value; }
        }

        /// <summary>
        /// On read it becomes true exactly when ACKMappingEvent is non-empty; on save, false clears
        /// ACKMappingEvent so no ACK element is written.
        /// </summary>
        private bool _MapACK = false;
        public bool MapACK
        {
            get { return _MapACK; }
            set { _MapACK = value; }
        }

        #region class methods
        /// <summary>
        /// Leaves every list field null, so most methods need the connection-string constructor.
        /// </summary>
        public HL7Rules() // default tor
        {}

        /// <summary>
        /// Starts with an empty start point marked valid and with empty lists; _rulesXML remains
        /// null until a document is loaded or reset.
        /// </summary>
        public HL7Rules(string ConnectionString)
        {
            _connectionString = ConnectionString;
            _StartTable = "";
            _StartField = "";
            _IsStartPointValid = true;
            _Response = "";
            _ACKMappingEvent = "";

            try
            {
                _UsedTables = new List<TableEntry>();
                _UsedTablesNames = new List<string>();
                _Rules = new List<MsgRule>();
                _ACKMappingRules = new List<MsgRule>();
                _OpenedFiles = new List<OpenedMessageFile>();
            }
            catch (Exception ex)
            {
                // Only the message of the caught exception is kept in the new one.
                throw new Exception(ex.Message);
            }
        }

        public void SaveToFile()
        {
            // Uses the path from the last load or save; WriteToFile does nothing when that path is
            // "".
            WriteToFile(_pathToXMLs);
        }

        public void SaveToFile(string PathToSave)
        {
            // Remembered so that later parameterless saves go to the same file.
            _pathToXMLs = PathToSave ;
            WriteToFile(PathToSave);
        }

        // new one can be added to a container
        public void RefreshFKInUsedTables(List<string> usedTablesNames)
        {
            // Only the object list is cleared; the given names are appended to the names already
            // held, and _UsedTables is rebuilt from the combined name list, leaving out names
            // DBService cannot find.
            _UsedTables.Clear();
            _UsedTablesNames.AddRange(usedTablesNames);
            foreach (string tblN in _UsedTablesNames)
            {
                TableEntry te = DBService.FindTable(tblN);
                if (te != null)
                {
                    _UsedTables.Add(te);
                }
            }            
        }

        /// <summary>
        /// Takes the first element under the root named after the direction and turns each of its
        /// child elements into an EventEntry. Any exception, such as no document being loaded, is
        /// swallowed, keeping the entries added so far.
        /// </summary>
        private void LoadEventsToInnerList(RulesDirection dir)
        {
            try
            {
                XmlNodeList xnlist = _rulesXML.DocumentElement.SelectNodes(dir.ToString());                 
                if (xnlist.Count > 0 && xnlist[0].ChildNodes.Count > 0)             
                {                    
                    bool evEnabled = true;
                    foreach (XmlNode xndirection in xnlist[0].ChildNodes)
                    {
                        // An event is enabled unless an Enabled attribute exists and is not "true"
                        // ignoring case: "TRUE" gives true, "yes" gives false, no attribute gives
                        // true.
                        evEnabled = (xndirection.Attributes["Enabled"] != null) ? ((xndirection.Attributes["Enabled"].Value.ToLower() == "true") ? true : false) : true;       
                        _Events.Add(new EventEntry(dir, xndirection.Name, evEnabled));
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// This method is used for updating list of events (e.g. adding a new event)
        /// without need to change current selected file. Otherwise we can use ReloadRulesFromXML
        /// so the rules file will be opened and rules read...
        /// </summary>
        public void ReloadEvents()
        {
            // Nothing is refreshed when the path does not name an existing file, for example after
            // ResetXMLPath, so Events keeps its old content.
            if (File.Exists(_pathToXMLs))
            {
                _Events.Clear();
                LoadEventsToInnerList(RulesDirection.Inbound);
                LoadEventsToInnerList(RulesDirection.Outbound);            
            }
        }  
        
        /// <summary>
        /// Loads the file when it exists; otherwise it builds an empty document with both direction
        /// sections. ErrMess is "" on success.
        /// </summary>
        public void ReloadRulesFromXML(string PathToXML, ref string ErrMess)
        {
            ErrMess = "";

            _Events.Clear();
            try
            {
                _rulesXML = new XmlDocument();
                _pathToXMLs = PathToXML;
                if (File.Exists(_pathToXMLs)) // if file exists, then open it
                {
                    _rulesXML.Load(_pathToXMLs);

                    LoadEventsToInnerList(RulesDirection.Inbound);
                    LoadEventsToInnerList(RulesDirection.Outbound);
                }
                else // create clear new (empty)
                {
                    // An empty path gives a new empty document with no message; a non-empty
                    // missing path also gives one, but reports the missing file in ErrMess.
                    if (_pathToXMLs != "")
                    { 
                        ErrMess = "File " + _pathToXMLs + " does not exist!!!"; 
                    }
                    string xmlStr = "<RULES><" + RulesDirection.Inbound.ToString() +
                                    " /><" + RulesDirection.Outbound.ToString() +
                                    " /></RULES>";

                    _rulesXML.LoadXml(xmlStr);
                }
            }
            catch (Exception ex)
            {
                // Events has already been cleared, and _rulesXML may be the new empty document, so
                // callers should check ErrMess before using it.
                ErrMess = ex.Message;
            }
        }

        /// <summary>
        /// Compares element names ignoring case and looks only at direct children; it returns the
        /// first match or null.
        /// </summary>
        public XmlNode FindEventTypeRules(XmlNode parNode, string EventType) // inbound or outbound
        {            
            foreach (XmlNode evNode in parNode.ChildNodes)
            {
                if (evNode.Name.ToUpper() == EventType.ToUpper())
                {
                    return evNode;
                }                
            }

            return null;
        }

        /// <summary>
        /// Loads one event's settings, ACK rules, message files and rules from the loaded document
        /// into the fields, replacing the lists; StartTable, StartField and Response are only
        /// overwritten when their attributes exist, so ResetRules is used to clear them. Any error
        /// is rethrown with a prefix.
        /// </summary>
        public void ReadRulesFromLoadedXML(RulesDirection direct, string EventType)
        {
            try
            {                
                _CurrentEventType = EventType ;
                // The lists are cleared first, so a missing section or event leaves them empty.
                // _UsedTables is not cleared; AddTable skips names already recorded.
                _OpenedFiles.Clear();                
                _Rules.Clear();
                _ACKMappingRules.Clear();
                _ACKMappingEvent = "";

                XmlNodeList xnlist = _rulesXML.DocumentElement.SelectNodes(direct.ToString()); // in or out, rulesfile is setted                
                if (xnlist == null || xnlist.Count == 0) { return; }

                XmlNode xndirection = FindEventTypeRules(xnlist[0], EventType); // e.g. ADT_A01
                if (xndirection == null) 
                {
                    // by default it is enabled
                    _Enabled = true;
                    return; 
                }
                // by default
                _Enabled = true;
                if (xndirection.Attributes["Enabled"] != null)
                {
                    _Enabled = (xndirection.Attributes["Enabled"].Value.ToLower() == "true") ? true : false;
                }                

                if (direct == RulesDirection.Outbound) // outbound has startpoint 
                {
                    if (xndirection.Attributes["StartTable"] != null)
                    {
                        _StartTable = xndirection.Attributes["StartTable"].Value;
                    }
                    if (xndirection.Attributes["StartField"] != null)
                    {
                        _StartField = xndirection.Attributes["StartField"].Value;
                    }

                    // if rules were opened we must check that start point had been changed
                    if (_StartField != "" && _StartTable != "")                    
                    {
                        // The start point is checked against the database only when both parts are
                        // set; otherwise _IsStartPointValid keeps its previous value.
                        _IsStartPointValid = DBService.IsStartPointValid(_StartTable, _StartField);
                    }

                    // it can be empty if it does not exist
                    _ACKMappingEvent = "";
                    if (xndirection.Attributes["ACKMappingEvent"] != null)
                    {
                        _ACKMappingEvent = xndirection.Attributes["ACKMappingEvent"].Value;
                    }
                    // Only outbound events set MapACK here; for inbound it keeps its previous
                    // value.
                    _MapACK = (_ACKMappingEvent != "") ? true : false;
                }

                if (xndirection.Attributes["Response"] != null)
                {
                    _Response = xndirection.Attributes["Response"].Value;
                }
           
                XmlNodeList lst;
                // if the ack mapping was specified then read its rules
                if (_ACKMappingEvent != "") 
                {
                    // The ACK event name is used as a relative XPath, so it matches a direct child
                    // element of that name.
                    XmlNode ackNode = xndirection.SelectSingleNode(_ACKMappingEvent);
                    if (ackNode == null) 
                    {
                        // MapACK stays true here, but a later save writes an empty ACKMappingEvent
                        // attribute and no ACK element.
                        _ACKMappingEvent = ""; // not found - cleared
                    }
                    else
                    {
                        lst = ackNode.SelectNodes("Rule");                        
                        if (lst != null || lst.Count > 0)
                        {
                            // AddTable is false, so ACK rule tables are not added to the used
                            // tables.
                            ReadRulesFromNodes(lst, _ACKMappingEvent, _ACKMappingRules, false);
                        }
                    }
                }

                // read opened files
                lst = xndirection.SelectNodes("MessageFile");
                if (lst != null && lst.Count > 0)
                {
                    // there can be messages without any set as active...
                    bool AtLeast_ISetTo_Active = false;
                    string savePath = "";
                    foreach (XmlNode msgNode in lst)                    
                    {
                        if (msgNode.Attributes["path"] != null)
                        {
                            savePath = msgNode.Attributes["path"].Value;
                            if (File.Exists(savePath))
                            {
                                // A MessageFile with the path of an existing file must also have
                                // an active attribute; without it this throws, and the error is
                                // rethrown with the prefix below.
                                OpenedMessageFile omf = new OpenedMessageFile(savePath, (msgNode.Attributes["active"].Value.ToLower() == "true") ? true : false);
                                _OpenedFiles.Add(omf);
                                if (omf.IsActive == true)
                                {
                                    AtLeast_ISetTo_Active = true;
                                }
                            }
                        }
                    }

                    // not set ,but they exist - then check first
                    if (!AtLeast_ISetTo_Active && _OpenedFiles.Count > 0)
                    {
                        // When files were loaded but none is marked active, the first one kept
                        // becomes active, so at least one active file exists whenever the list is
                        // not empty.
                        _OpenedFiles[0].IsActive = true;
                    }
                }
                        
                lst = xndirection.SelectNodes("Rule");
                // With no Rule elements, Rules stays empty while the ACK rules and message files
                // loaded above remain.
                if (lst == null || lst.Count == 0) { return; }

                // Each rule's table is also added to the used tables, which throws when DBService
                // cannot find it.
                ReadRulesFromNodes(lst, EventType, _Rules, true);    
            }
            catch (Exception ex)
            {
                // Every failure, including a missing table from AddTable, ends up here.
                throw new Exception("Error on reading rules from XML: " + ex.Message);
            }
        }

        /// <summary>
        /// MsgAlias, MsgSegment, MsgField, SeqNum, TblName and TblField must be present, and SeqNum
        /// must be an integer, or this throws. Component, Repetition and SubComponent are optional
        /// and default to -1. The element's inner text becomes the rule's comment.
        /// </summary>
        private void ReadRulesFromNodes(XmlNodeList lst, string EventType, List<MsgRule> listToAdd, bool AddTable)
        {
            MsgRule rul = null;
            string ThisRulTblName = "";
            int Component = -1;
            int Repetition = -1;
            int SubComponent = -1;
            foreach (XmlNode nodeRule in lst) // enter in
            {
                // Reset for each node so an optional value does not carry over from the previous
                // rule.
                Component = -1;
                Repetition = -1;
                SubComponent = -1;
                if (nodeRule.Attributes["Component"] != null)
                {
                    Component = Convert.ToInt32(nodeRule.Attributes["Component"].Value);
                }
                if (nodeRule.Attributes["Repetition"] != null)
                {
                    Repetition = Convert.ToInt32(nodeRule.Attributes["Repetition"].Value);
                }
                if (nodeRule.Attributes["SubComponent"] != null)
                {
                    SubComponent = Convert.ToInt32(nodeRule.Attributes["SubComponent"].Value);
                }
                ThisRulTblName = nodeRule.Attributes["TblName"].Value;

                rul = new MsgRule(nodeRule.Attributes["MsgAlias"].Value,
                                  nodeRule.Attributes["MsgSegment"].Value,
                                  nodeRule.Attributes["MsgField"].Value,
                                  Convert.ToInt32(nodeRule.Attributes["SeqNum"].Value),
                                  Component, Repetition, SubComponent,
                                  ThisRulTblName,
                                  nodeRule.Attributes["TblField"].Value, EventType, nodeRule.InnerText);
                listToAdd.Add(rul) ;

                if (AddTable)
                {
                    this.AddTable(ThisRulTblName);
                }
            }
        }

        /// <summary>
        /// Returns the upper-cased name of the first event element in the section, or string.Empty
        /// when the section is missing or empty or no document is loaded.
        /// </summary>
        public string FindFirstEventTypeInLoadedXML(RulesDirection direct)
        {
            try
            {
                XmlNodeList xnlist = _rulesXML.DocumentElement.SelectNodes(direct.ToString());
                if (xnlist.Count > 0 && xnlist[0].ChildNodes.Count > 0)
                {
                    return xnlist[0].ChildNodes[0].Name.ToUpper();
                }
            }
            catch (Exception ex)
            {

            }

            return string.Empty;
        }

        public void SaveRulesToLoadedXML(RulesDirection direct, string EventType, bool CheckRules = true)
        {
            // With CheckRules true, an empty rule list leaves the stored event untouched; passing
            // false lets an event with no rules replace its old content.
            if ((CheckRules == true && _Rules.Count == 0) ||
                (_rulesXML == null || EventType == ""))
            {
                return;
            }
            
            XmlNodeList xnlist = _rulesXML.DocumentElement.SelectNodes(direct.ToString());                        
            // No section with this direction's name means nothing is written.
            if (xnlist.Count == 0) { return; }

            XmlNode xndirection = FindEventTypeRules(xnlist[0], EventType);
            if (xndirection == null)
            {
                // A new event element is appended after the existing events of the section.
                xndirection = _rulesXML.CreateNode(XmlNodeType.Element, EventType, "");
                xnlist[0].AppendChild(xndirection);
            }
            else
            {
                // RemoveAll drops both attributes and child elements, so the event is rebuilt
                // entirely from the current fields.
                xndirection.RemoveAll();
            }

            AddAttribute("Enabled", (_Enabled == true) ? "true" : "false", xndirection);

            if (direct == RulesDirection.Outbound)
            {
                AddAttribute("StartTable", _StartTable, xndirection);
                AddAttribute("StartField", _StartField, xndirection);
                // When MapACK is off, the ACK event name is cleared both here and in the field, so
                // any stored ACK element is dropped.
                if (!_MapACK) { _ACKMappingEvent = "" ; }
                AddAttribute("ACKMappingEvent", _ACKMappingEvent, xndirection);             
                
                if (_ACKMappingEvent != "")
                {
                    XmlNode ackNode = _rulesXML.CreateNode(XmlNodeType.Element, _ACKMappingEvent, "");
                    xndirection.AppendChild(ackNode);
                    // ACK rules go into their own child element; ReadRulesFromLoadedXML selects
                    // only direct Rule children of the event, so they are not read back as
                    // ordinary rules.
                    BuildRulesNodes(ackNode, _ACKMappingRules);
                }
            }

            AddAttribute("Response", _Response, xndirection);
            BuildRulesNodes(xndirection, _Rules);

            // Written after the rules, with active stored as "true" or "false", matching how the
            // reader parses it.
            if (_OpenedFiles.Count > 0)
            {
                XmlNode omfNode;
                foreach (OpenedMessageFile omf in _OpenedFiles)
                {
                    omfNode = _rulesXML.CreateNode(XmlNodeType.Element, "MessageFile", "");
                    AddAttribute("path", omf.PathToFile, omfNode);
                    AddAttribute("active", (omf.IsActive == true) ? "true" : "false", omfNode);

                    xndirection.AppendChild(omfNode);
                }
            }
        }

        /// <summary>
        /// Writes every rule attribute, including -1 for an unset Component, Repetition or
        /// SubComponent, which the reader turns back into -1. The comment becomes inner text only
        /// when it is non-empty.
        /// </summary>
        private void BuildRulesNodes(XmlNode evTypeNode, List<MsgRule> fromList)
        {
            XmlNode ruleNode;
            foreach (MsgRule msgRul in fromList)
            {
                ruleNode = _rulesXML.CreateNode(XmlNodeType.Element, "Rule", "");

                AddAttribute("MsgAlias",  msgRul.Alias, ruleNode);
                AddAttribute("MsgSegment", msgRul.Segment, ruleNode);
                AddAttribute("MsgField", msgRul.MessageField, ruleNode);
                AddAttribute("SeqNum", msgRul.SequenceNum.ToString(), ruleNode);
                AddAttribute("Component", msgRul.Component.ToString(), ruleNode);
                AddAttribute("Repetition", msgRul.Repetition.ToString(), ruleNode);
                AddAttribute("SubComponent", msgRul.SubComponent.ToString(), ruleNode);
                AddAttribute("TblName", msgRul.TableName, ruleNode);
                AddAttribute("TblField", msgRul.TableField, ruleNode);
                if (msgRul.Comment != "")
                {
                    ruleNode.InnerText = msgRul.Comment;
                }
                
                evTypeNode.AppendChild(ruleNode);
            }
        }

        /// <summary>
        /// Clears the current rules, used tables and start point, but not ACKMappingRules,
        /// OpenedFiles, Events or the document.
        /// </summary>
        public void ResetRules()
        {
            _UsedTables.Clear();
            _UsedTablesNames.Clear();
            _Rules.Clear();
            _StartTable = "";
            _StartField = "";
            _IsStartPointValid = true;
            _Response = "";
        }

        public void ResetXMLPath()
        {
            _pathToXMLs = "";
            _rulesXML = new XmlDocument();
            // The same empty two-section document that ReloadRulesFromXML builds for a missing
            // file.
            string xmlStr = "<RULES><" + RulesDirection.Inbound.ToString() +
                            " /><" + RulesDirection.Outbound.ToString() +
                            " /></RULES>";


            _rulesXML.LoadXml(xmlStr);
        }

        public bool IsRulesDefined()
        {
            if (_Rules.Count > 0) { return true; }
            return false;
        }        

        /// <summary>
        /// Compares table names ignoring case and returns the first match, or null.
        /// </summary>
        public TableEntry FindTableByName(string TblName)
        {
            foreach (TableEntry te in _UsedTables)
            {
                if (te.TableName.ToUpper() == TblName.ToUpper())
                {
                    return te;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches table and field ignoring case; the result is a new list and is empty when
        /// nothing matches.
        /// </summary>
        public List<MsgRule> FindAllRulesByTableField(string TblName, string FldName)
        {
            List<MsgRule> rulesLst = new List<MsgRule>();
            foreach (MsgRule rulEntry in _Rules)
            {
                if (rulEntry.TableName.ToUpper() == TblName.ToUpper() &&
                    rulEntry.TableField.ToUpper() == FldName.ToUpper())
                {
                    rulesLst.Add(rulEntry);
                }
            }

            return rulesLst;
        }

        /// <summary>
        /// Same match as FindAllRulesByTableField, but it returns only the first rule in list
        /// order, or null.
        /// </summary>
        public MsgRule FindRuleByTableField(string TblName, string FldName)
        {            
            foreach (MsgRule rulEntry in _Rules)
            {
                if (rulEntry.TableName.ToUpper() == TblName.ToUpper() &&
                    rulEntry.TableField.ToUpper() == FldName.ToUpper())
                {
                    return rulEntry;
                }
            }

            return null;
        }

        /// <summary>
        /// Alias and segment must match exactly, case included. The matches are then ordered by
        /// MsgRule.CompareRules.
        /// </summary>
        public List<MsgRule> FindAllRulesByMessageInfo(string Alias, string Segment, int SeqNum)
        {
            List<MsgRule> lsRules = new List<MsgRule>();
            foreach (MsgRule rulEntry in _Rules)
            {                
                if (rulEntry.Alias == Alias && rulEntry.Segment == Segment &&
                    rulEntry.SequenceNum == SeqNum)
                {
                    lsRules.Add(rulEntry);
                }
            }
            lsRules.Sort(MsgRule.CompareRules);

            return lsRules ;
        }
        
        /// <summary>
        /// Determines whether the given HL7 node name is an alias, a segment or a mapped field
        /// </summary>
        public NodeType WhatIsHL7NodeName(string AliasToCheck, string SegmentToCheck, string FieldToCheck, int FldIdx, ref MsgRule rulEntry)
        {
            // Goes through the rules in order and returns at the first Field, Segment or Alias
            // hit; otherwise it returns whatever the last matching-alias rule set. Example: for a
            // rule with Alias "ADT", Segment "PID" and SeqNum 3, the call ("ADT","PID","x",3)
            // gives Field, and ("ADT","MSH","PID",0) gives Segment.
            NodeType ret = NodeType.None;
            
            foreach(MsgRule msgR in _Rules)
            {
                // search for alias description: alias match or alias is "" and we have another message
                if (msgR.Alias == "" || (AliasToCheck != "" && msgR.Alias.IndexOf(AliasToCheck) >= 0))
                {
                    // A rule with an empty alias matches any alias. A non-empty alias matches when
                    // it contains AliasToCheck as a substring.
                    ret = NodeType.Alias;
                    // yes it is alias ! 

                    if (msgR.Segment == SegmentToCheck)
                    {
                        // it is now not an alias but field/other or none
                        ret = NodeType.None ;

                        // particular field definition or entire message
                        if (FldIdx > 0)
                        {
                            // the same segment type but differnt line
                            if (msgR.SequenceNum != FldIdx)
                                continue;

                            // With FldIdx above 0, the rule's sequence number must equal it; a
                            // segment match with another number moves on to the next rule.
                            rulEntry = msgR;
                            return NodeType.Field;
                        }
                        else
                        {
                            // With FldIdx 0 or less, only rules for which IsEntireMessageRule is
                            // true can match, by exact field name.
                            if (msgR.IsEntireMessageRule())
                            {
                                if (FieldToCheck == msgR.MessageField)
                                {
                                    rulEntry = msgR;
                                    return NodeType.Field;
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the segment differs, FieldToCheck is compared with the rule's
                        // segment, so a segment node is found by its name.
                        if (msgR.Segment == FieldToCheck)
                        {
                            rulEntry = msgR;
                            return NodeType.Segment;
                        }
                    }
                }                
                else // alias description
                {
                    // IndexOf returns 0 for an empty string, so an empty FieldToCheck matches the
                    // first rule whose alias did not match above.
                    if (msgR.Alias.IndexOf(FieldToCheck) >= 0)
                    {
                        rulEntry = msgR;
                        return NodeType.Alias;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Determines whether the given DICOM node name is an alias or a mapped field
        /// </summary>
        public NodeType WhatIsDICOMNodeName(string AliasToCheck, string FieldToCheck, ref MsgRule rulEntry)
        {
            // An exact alias and field match returns Field at once. A rule whose alias only
            // contains AliasToCheck marks the result as Alias, but the search goes on in case a
            // later rule is a field match.
            NodeType ret = NodeType.None;

            foreach (MsgRule msgR in _Rules)
            {
                if (msgR.Alias == AliasToCheck)
                {
                    if (msgR.MessageField == FieldToCheck)
                    {
                        rulEntry = msgR;
                        return NodeType.Field;
                    }
                }
                if (msgR.Alias.IndexOf(AliasToCheck) >= 0)
                {
                    ret = NodeType.Alias;
                }
            }

            return ret;
        }        

        /// <summary>
        /// Records the name first and then looks up the table; unknown tables throw
        /// ApplicationException. The name is already recorded by then, so a repeated call for it
        /// returns without throwing.
        /// </summary>
        public void AddTable(string TblName)
        {
            if (TblName == ConstantName) { return; } // for constant values - no tables
            
            if (AddTableToTotalList(TblName))
            {
                TableEntry NewTbl = DBService.FindTable(TblName);
                if (NewTbl == null)
                {
                    throw new ApplicationException(" Table " + TblName + " not found in the list of all DB tables.\r\n\r\nConnection string:  " + _connectionString + ".\r\n\r\nRules file: " + _pathToXMLs + "\r\n\r\nIf you are using MSSQL it might mean that your login user does not have DBO rights." );                    
                }
                _UsedTables.Add(NewTbl);
            }
        }

        public void DeleteTable(string TblName)
        {
            // The table is looked up again through DBService rather than in _UsedTables, and the
            // name is removed with an exact, case-sensitive match.
            TableEntry te = DBService.FindTable(TblName);
            _UsedTables.Remove(te);
            _UsedTablesNames.Remove(TblName);
        }

        public void DeleteRule(MsgRule ruleToDelete)
        {
            foreach(MsgRule currentRule in _Rules)
            {
                if (MsgRule.IsEqual(currentRule, ruleToDelete))
                {
                    // Returning right after Remove is needed, because continuing the foreach over
                    // a changed list would throw.
                    _Rules.Remove(currentRule);
                    return;
                }
            }
        }

        public void DeleteACKRule(MsgRule ruleToDelete)
        {
            foreach (MsgRule currentRule in _ACKMappingRules)
            {
                if (MsgRule.IsEqual(currentRule, ruleToDelete))
                {
                    _ACKMappingRules.Remove(currentRule);
                    return;
                }
            }
        }

        /// <summary>
        /// Going from the end means a removal does not shift entries still to be visited. Table and
        /// field match exactly, case included.
        /// </summary>
        public void DeleteAllRulesByTable(MsgRule ruleToDelete)
        {
            // cannot remove on running for loop so the machines
            for (int i = _Rules.Count - 1; i >= 0; i--)
            {                
                if (_Rules[i].TableName == ruleToDelete.TableName &&
                    _Rules[i].TableField == ruleToDelete.TableField)
                {
                    _Rules.Remove(_Rules[i]);
                }
            }
        }

        /// <summary>
        /// Same backward removal as DeleteAllRulesByTable, applied to the ACK rules.
        /// </summary>
        public void DeleteAllACKRulesByTable(MsgRule ruleToDelete)
        {
            // cannot remove on running for loop so the machines
            for (int i = _ACKMappingRules.Count - 1; i >= 0; i--)
            {
                if (_ACKMappingRules[i].TableName == ruleToDelete.TableName &&
                    _ACKMappingRules[i].TableField == ruleToDelete.TableField)
                {
                    _ACKMappingRules.Remove(_ACKMappingRules[i]);
                }
            }
        }
        /// <summary>
        /// Chooses DICOMToDB or HL7ToDB according to IsDICOM, passes this object as the rule
        /// source, and returns the executor's result, with details in ErrMess.
        /// </summary>
        public bool ProceedMessage(string MsgXMLStr, bool TestMode, string messText, string EvType, string SegmentSeparator, bool IsDICOM, ref string ErrMess)
        {            
            MessageExecutor cache;
            if (IsDICOM)
            {
                cache = new DICOMToDB(_connectionString, this, false, SegmentSeparator );
            }
            else
            {
                cache = new HL7ToDB(_connectionString, this, false, SegmentSeparator );
            }

            return cache.ProceedMessage(MsgXMLStr, TestMode, messText, EvType, ref ErrMess);            
        }

        /// <summary>
        /// Builds message text starting from the row given by StartTable, StartField and
        /// StartPointValue. Every failure, including an executor whose IsValid is false, is
        /// rethrown as ApplicationException with a prefix.
        /// </summary>
        public bool BuildMessage(long StartPointValue, string MsgStructXMLStr, string SegmentSeparator, ref string ResultText,
                                 ExecuteConfiguration conf, ref string ErrMess)
        {
            try
            {
                MessageExecutor cache = new MessageExecutor(_connectionString, this, true, SegmentSeparator);
                if (cache == null || cache.IsValid == false)
                {
                    throw new ApplicationException(" MessageExecutor object failed to load tables ");
                }

                return cache.BuildMessage(StartTable, StartField, StartPointValue, MsgStructXMLStr, ref ResultText, conf, ref ErrMess); 
            }
            catch (Exception ex)
            {
                throw new ApplicationException(" BuildMessage method failed " + ex.Message);
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison, unlike FindTableByName, so names differing only in
        /// case count as different tables.
        /// </summary>
        private bool FindTableInUsedList(string TblName)
        {            
            foreach (string tblname in _UsedTablesNames)
            {
                if (tblname == TblName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// SetNamedItem replaces an existing attribute of the same name, so repeated calls leave
        /// one attribute.
        /// </summary>
        private void AddAttribute(string AttrName, string AttrValue, XmlNode parNode)
        {
            XmlNode atrib = _rulesXML.CreateNode(XmlNodeType.Attribute, AttrName, "");
            atrib.Value = AttrValue;
            parNode.Attributes.SetNamedItem(atrib);
        }     

        /// <summary>
        /// Returns true only when the name was new and has just been added; AddTable resolves the
        /// table only in that case.
        /// </summary>
        private bool AddTableToTotalList(string TblName)
        {
            if (FindTableInUsedList(TblName))
            {
                return false;
            }
            _UsedTablesNames.Add(TblName);
            return true;
        }

        private void WriteToFile(string PathToSave)
        {
            try
            {
                // An empty path is skipped without error; other save failures are rethrown with
                // only their message.
                if (PathToSave != "")
                {
                    _rulesXML.Save(PathToSave);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Each TableEntry appends its own lines to the shared list.
        /// </summary>
        public List<string> SendAllTableEntriesToString()
        {
            List<string> lstAll = new List<string>();

            foreach (TableEntry te in _UsedTables)
            {
                te.SendToString(lstAll);
            }
            return lstAll ;
        }

        public List<string> SendAllRulesToString()
        {
            List<string> lstAll = new List<string>();
            lstAll.Add("-----------------------------------------------------------------------------------------");
            // Header columns are padded with AddBlanksTo25 to the widths 15, 15, 22, 15 and 15,
            // separated by "|".
            lstAll.Add(MsgRule.AddBlanksTo25("Msg Alias", 15) + "|" +
                MsgRule.AddBlanksTo25("Msg Segment", 15) + "|" +
                MsgRule.AddBlanksTo25("Msg Field", 22) + "|" +
                MsgRule.AddBlanksTo25("Table name", 15) + "|" +
                MsgRule.AddBlanksTo25("Table field", 15));
            lstAll.Add("-----------------------------------------------------------------------------------------");
            lstAll.Add("-----------------------------------------------------------------------------------------");
            foreach (MsgRule r in _Rules)
            { r.SendToString(lstAll); }
            return lstAll;
        }
        #endregion 
    }
}
