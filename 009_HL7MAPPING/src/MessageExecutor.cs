/*
 * Maps HL7 messages held as XML onto database tables and back, driven by the HL7Rules passed in.
 * The constructor orders the rules' tables so that parents come before children, and both
 * directions then work on those ProceedTable objects and the rows collected in them. Inbound,
 * ProceedMessage walks the XML and lets the virtual WhatIsNodeName classify each node as alias,
 * segment or field. Field values go into rows whose foreign keys hold "*n" markers pointing at
 * parent rows, and all rows are inserted in one transaction. Outbound, BuildMessage loads a start
 * row and its related rows, writes them into a structure XML, prunes and regroups it, and joins
 * its segments into pipe-delimited text.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using System.Security.Cryptography;
using DAL;
using System.Text;
using System.Threading;
using System.Globalization;

namespace HL7MAPPING
{
    /// <summary>
    /// This class carry out basic methods to get message either from XML or to build XML/HL7 message
    /// </summary>
    public class MessageExecutor
    {
        private string _connectionString;                              // Connection string to outbound database                           
        protected HL7Rules _msgRules;                                  // Rules to create message(=rule, taking message field value either from the XML or from the database 
                                                                       // and provide XML or HL7 message from tables)

        private List<ProceedTable> _ProceedTables;                      // List of ProceedTable objects used in rule processing
        private bool _DayBeforeMonth;                                   // Defines short datetime format for the current windows OS     
        /// <summary>
        /// Indicates whether class is initialized correctly or not
        /// </summary>
        /// 
        public bool IsValid{get; set;}

        /// <summary>
        /// The constructor always replaces this default with its own argument, and
        /// AddSegmentToMessage appends the separator after every segment, including the last one.
        /// </summary>
        private string _SegmentSeparator = "\r";                        // Separator appended after each segment of the text message

        /// <summary>
        /// Initializes the class.
        /// </summary>
        /// <param name="ConnectionString">The connection string to database.</param>
        /// <param name="Rules">The rules to use for message loading.</param>
        public MessageExecutor(string ConnectionString,  HL7Rules Rules, bool FromOutbound, string SegmentSeparator)
        {            
            // The culture is read once, here, so a later change to the thread's culture does not
            // alter how this instance treats dates.
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            // Only the literal "DD/MM" is matched after upper-casing: "dd/MM/yyyy" gives true,
            // while "dd.MM.yyyy", "d/M/yyyy" or "M/d/yyyy" give false. The flag is passed to the
            // SetFieldValue calls that convert values in both directions.
            _DayBeforeMonth = ci.DateTimeFormat.ShortDatePattern.ToUpper().Contains("DD/MM");
            _connectionString = ConnectionString;         
            _msgRules = Rules;
            _SegmentSeparator = SegmentSeparator;

            // The list has to exist before LoadTablesToProceed runs, because that method returns
            // false when it is null.
            _ProceedTables = new List<ProceedTable>();            
            // IsValid reports only whether the table ordering succeeded. It is false when the
            // rules or their UsedTables are null, or when UsedTables holds a null entry; nothing
            // else in this class reads it.
            IsValid = LoadTablesToProceed(FromOutbound);            
        }

        /// <summary>
        /// AddSegmentToMessage runs every field through this, which also undoes the "&amp;amp;"
        /// that LoadComposedFieldToMessageXML puts between subcomponents and the "&amp;apos;" that
        /// LoadEntireFieldToMessageXML puts in place of apostrophes.
        /// </summary>
        public static string ConvertFromXMLFormat(string ToConvert)
        {
            // Reverses the five predefined XML entities; "&amp;" goes after "&lt;" and "&gt;", so
            // "&amp;lt;" becomes "&lt;", not "<".
            return ToConvert.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&").Replace("&quot;", "\"").Replace("&apos;", "'");


        }

        /// <summary>
        /// Insert additional rows to database (virtual used to provide the ability of inheritance)
        /// </summary>
        /// <param name="msgXML">The message XML input for processing.</param>
        protected virtual void InsertAdditionalValues(XmlDocument msgXML)
        {}

        /// <summary>
        /// Proceeds the global message described by message XML: enters this XML to database according to defined rules
        /// and 
        /// </summary>
        /// <param name="MsgXMLStr">The message XML.</param>
        /// <param name="TestMode">Inserting to DB without proceeding if = true</param>
        /// <param name="messText">The messText to be inserted in the ROW table</param>
        /// <param name="ErrMess">The error message.</param>
        /// <returns>true if XML proceeding was successful, false otherwise.</returns>
        public bool ProceedMessage(string MsgXMLStr, bool TestMode, string messText, string EvType, ref string ErrMess)
        {
            // Renames both the opening and the closing root tag, e.g. "<HL7>…</HL7>" with EvType
            // "EV" becomes "<EV>…</EV>"; any other text ending in "HL7>" is renamed the same way.
            // The new root name is later passed on as DocElName, so a node whose parent is the
            // root counts as having no parent segment.
            MsgXMLStr = MsgXMLStr.Replace("HL7>", EvType + ">");
                    
            XmlDocument msgXML = null;            
            try
            {                
                // load to document
                msgXML = LoadMsgXML(MsgXMLStr, ref ErrMess);
                // LoadMsgXML reports a parse failure in ErrMess itself and returns null rather
                // than throwing.
                if (msgXML == null) return false;
            }
            catch (Exception excp)
            {
                // Any other exception while loading replaces ErrMess instead of adding to it.
                ErrMess = excp.Message;
                return false;
            }
            
            // proceed XML (load values described in XML to tables to be inserted into the database from XML)
            if (!FillValuesToDBSaving(msgXML, messText, EvType, ref ErrMess)) return false;
            
            //here we insert one or more additional rows to database. Next row depends on previous and should be inserted after the result of inserting of the previous one.
            //We cannot do it in midst of the other tables preparing so let's insert row here due to a child table that has a mandatory FK.
            InsertAdditionalValues(msgXML);
            // result stays true unless a commit, rollback or insert step fails;
            // CheckParentExistence also receives it by ref and may set it to false.
            bool result = true;            
            // InsertRow fills commandText through its ref argument, so the SQL of a failing insert
            // can be appended to ErrMess in the outer catch.
            string commandText = "";
            try
            {
                // Every insert for this message shares one transaction, which ends in a rollback
                // (test mode or any failure) or a commit.
                DBService.StartTransaction();

                ProceedTable parTable = null;
                string FKValue = "";
                // rowIdx is the parent row index decoded from a "*n" marker in a foreign-key
                // field.
                int rowIdx = 0;

                // we should insert rows to the database when the table is to be proceeded,
                //both when ProceededRows.Count==0(insert one row) and when Count >0 (inserting all rows in collection to the database)

                foreach (ProceedTable PrTbl in _ProceedTables)
                {
                    // GetValueFromFieldNode sets ToProceed on tables that received values, and
                    // AddRowToProceedTableIfNeed sets it on the parents of those tables; tables
                    // with the flag unset are not inserted.
                    if (PrTbl.ToProceed)
                    {
                        // A table marked for processing that has no collected row, typically a
                        // parent flagged by a child, still gets one empty row, so its child rows
                        // have a parent to point at.
                        if (PrTbl.ToProceed && PrTbl.ProceededRows.Count == 0)
                        {
                            TableEntry te = _msgRules.FindTableByName(PrTbl.TableInfo.TableName);
                            // FindTableByName is expected to find the entry, because
                            // _ProceedTables was built from the same rules.
                            PrTbl.ProceededRows.Add(new ProceedTableRow(te.ColumnsList)); // for created only FK set in order SQL insert not to fail. If is required to be in the table but not passed in HL!!
                            if (PrTbl.TableInfo.FKList.Count > 0)
                            {
                                foreach (ForeignKey fk in PrTbl.TableInfo.FKList)
                                {
                                    // Each foreign key of the new row gets the marker "*0", which
                                    // points it at row 0 of its parent table.
                                    PrTbl.ProceededRows[PrTbl.ProceededRows.Count-1].SetFieldValue(fk.FK_field, "*0");
                                }
                            }
                        }
                        
                        // insert data rows to database table with FK-PK keeping support
                        foreach (ProceedTableRow row in PrTbl.ProceededRows)
                        { 
                            bool FKFound = false;
                        
                            // A table with no foreign keys needs no parent, so its rows count as
                            // resolved.
                            if (PrTbl.TableInfo.FKList.Count == 0) FKFound = true;

                            if (PrTbl.TableInfo.FKList.Count > 0)
                            {
                                foreach (ForeignKey fk in PrTbl.TableInfo.FKList)
                                {
                                    // Parents come earlier in _ProceedTables than their children,
                                    // so any parent rows being inserted have already been inserted
                                    // by the time a child row is handled here.
                                    parTable = FindTableInProceedList(fk.ParentTableName);
                                    if (parTable != null)
                                    {
                                        // The stored value is a "*n" marker written by
                                        // AddRowToProceedTableIfNeed or by the empty-row step
                                        // above. Removing "*" leaves the parent row index, e.g.
                                        // "*2" gives 2.
                                        string rowstr = row.GetFieldValue(fk.FK_field).Replace("*", "");

                                        rowIdx = Convert.ToInt32(rowstr);
                                        // An index past the parent's collected rows means this row
                                        // cannot be linked. The exception aborts the whole
                                        // message, and the outer catch rolls it back.
                                        if (rowstr =="" || parTable.ProceededRows.Count <= rowIdx)
                                        {
                                            // Cleared so that the outer catch does not append the
                                            // SQL of an earlier, successful insert to this error.
                                            commandText = "";
                                            throw new ApplicationException("Foreign key field '" + fk.FK_field + "' in the table '" + PrTbl.TableInfo.TableName + "' can not be filled from the message!!!" + "\r\nNo inserting into parent table " + parTable.TableInfo.TableName);
                                        }
                                        // Example: with parent rows whose PK values are "10", "11"
                                        // and "12", the marker "*1" gives the FK value "11".
                                        FKValue = parTable.ProceededRows[rowIdx].GetFieldValue(fk.PK_field);
                                        row.SetFieldValue(fk.FK_field, FKValue);
                                        FKFound = true;
                                    }
                                    else
                                    {
                                        // When the parent table is not part of this mapping, a
                                        // literal key value taken from the message is kept. An
                                        // empty value or a leftover marker becomes empty text.
                                        string val = row.GetFieldValue(fk.FK_field);
                                        if (val != "" && !val.Contains("*"))
                                        {
                                            row.SetFieldValue(fk.FK_field, val);
                                            FKFound = true;
                                        }
                                        else
                                        {
                                            row.SetFieldValue(fk.FK_field, "");
                                        }
                                    }
                                }
                            }

                            // Reached only when every foreign key points outside the mapping and
                            // none of them had a literal value; the hook decides what that means.
                            if (!FKFound)
                            {
                                CheckParentExistence(PrTbl.TableInfo.TableName, ref ErrMess, ref result);
                            }

                            // insert data rows to database 
                            object newID = row.InsertRow(PrTbl.TableInfo.TableName, ref commandText);
                            // For tables with an identity column, the value returned by the insert
                            // is stored back into the row before any later row or table is
                            // processed.
                            if (row.HasIdentity)
                            {
                                row.SetNewIdentity(newID.ToString());
                            }
                        }
                    }
                }

                // In test mode every insert is still executed, so SQL and key errors surface, but
                // the transaction is then rolled back and nothing persists.
                if (TestMode)
                {
                    try
                    {
                        DBService.RollbackTransaction();
                    }
                    catch (Exception excp)
                    {
                        // Only the exception type is recorded when the test-mode rollback fails.
                        ErrMess += System.Environment.NewLine + excp.GetType();
                        result = false;
                    }
                }
                else
                {
                    try
                    { DBService.CommitTransaction(); }
                    catch (Exception excp)
                    {
                        // A failed commit marks the run as failed, but no rollback follows it
                        // here.
                        ErrMess += System.Environment.NewLine + excp.Message;
                        result = false;
                    }
                }
            }
            catch (Exception excp)
            {
                ErrMess += System.Environment.NewLine + excp.Message;
                // commandText holds the SQL of the insert that was running when the exception
                // occurred. It is empty when the failure came before any insert or from the
                // foreign-key check.
                if (commandText != "") 
                    ErrMess += System.Environment.NewLine + System.Environment.NewLine + "SQL:" + System.Environment.NewLine + commandText;
                result = false;
                try
                {
                    // Undoes every insert already made for this message.
                    DBService.RollbackTransaction();
                }
                catch (Exception rollbackExcp)
                {
                    ErrMess += System.Environment.NewLine + rollbackExcp.GetType(); // if such internal exceptions occur - only exception type is suficient
                }
            }
            return result;
        }
        /// <summary>
        /// Hook called for each row whose foreign keys could not be resolved; the base version does
        /// nothing, so such rows are inserted with empty key fields. An override can add text to
        /// ErrMess and set result to false, which makes ProceedMessage report failure while still
        /// committing or rolling back as usual.
        /// </summary>
        protected virtual void CheckParentExistence(string TableName, ref string ErrMess, ref bool result) 
        {
            
        }

        /// <summary>
        /// Walks a subtree recursively from the last child to the first. It appends a copy of every
        /// segment node it meets to root and descends into all other nodes, and a segment passed in
        /// directly stops the walk. Because of the reverse walk, the copies arrive in reverse
        /// document order, and the originals stay where they are.
        /// </summary>
        private void RemoveAliases(XmlNode nod, XmlElement root, List<string> segNames)
        {
            if (segNames.Contains(nod.Name)) return;

            for (int i = nod.ChildNodes.Count - 1; i >= 0; i--)
            {
                XmlNode ch = nod.ChildNodes[i];
                if (segNames.Contains(ch.Name))
                {
                    root.AppendChild(ch.Clone());
                }
                else
                {
                    RemoveAliases(ch, root, segNames);
                }
            }
        }


        private void RemoveAliases(XmlDocument doc)
        {
            StringReader sr = new StringReader(doc.InnerXml);
            System.Xml.XmlReader rdr = System.Xml.XmlReader.Create(sr);
            while (rdr.Read())
            {
                System.Xml.XmlNodeType tp = rdr.NodeType;
            }
        }

        /// <summary>
        /// Runs the outbound steps in an order that matters: rows are loaded from the database,
        /// unused template nodes are pruned, MSH is filled from conf, and row values are written
        /// into the XML, with segments cloned for extra rows. Constants are then applied over those
        /// values, and the result is regrouped before being turned into text. Errors from the
        /// wrapped steps replace ErrMess with the step name and the message;
        /// FillMSHSegmentFromConfig, FillConstantValues and RestructureXML are not wrapped, so
        /// their exceptions reach the caller.
        /// </summary>
        public bool BuildMessage(string StartTable, string StartField, long StartPointValue, string MsgStructXMLStr, ref string ResultText, ExecuteConfiguration conf, ref string ErrMess)
        {
            // segNames tells segment elements from alias (group) elements throughout the build: it
            // holds MSH plus each distinct segment named by any rule.
            List<string> segNames = new List<string>();
            segNames.Add("MSH");

            foreach (MsgRule rul in _msgRules.Rules)
                if (!segNames.Contains(rul.Segment)) segNames.Add(rul.Segment);

            XmlDocument msgXML = null;            
            try
            {                
                msgXML = LoadMsgXML(MsgStructXMLStr, ref ErrMess);
                if (msgXML == null) return false;  
            }
            catch (Exception excp)
            {
                ErrMess = " LoadMsgXML method failed: " + excp.Message;
                return false;
            }

            // proceed XML (load values taken from the database according to defined parameters and rules)
            try
            {
                // StartPointValue is turned into text and used as the value of StartField in
                // StartTable to find the first row. The call returns false without any message
                // when StartTable is not among the processed tables.
                if (!FillValuesFromDB(StartTable, StartField, StartPointValue, ref ErrMess)) return false;
            }
            catch (Exception excp)
            {
                ErrMess = " FillValuesFromDB method failed: " + excp.Message;
                return false;
            }

            // delete all unused nodes of XML message in order to not to insert to result text message unused node
            try
            {
                // Pruning runs before any values are written, so LoadEntireFieldToMessageXML
                // clones only segments that some rule refers to.
                DeleteUnusedNodes(msgXML, segNames);
            }
            catch (Exception excp)
            {
                ErrMess = " DeleteUnusedNodes method failed: " + excp.Message;
                return false;
            }
            // Runs after pruning, which always keeps the first MSH, and before the row values, so
            // a rule mapped to an MSH field writes over the configured value.
            FillMSHSegmentFromConfig(msgXML, conf);
            // load actual values from tables to be converted to message step by step
            try
            {
                if (!LoadDBValuesToMessageXML(msgXML, segNames, ref ErrMess)) return false;
            }
            catch (Exception excp)
            {
                ErrMess = " LoadDBValuesToMessageXML method failed: " + excp.Message;
                return false;
            }
            
            // Constants are applied after the rows, so they also reach the segment copies made
            // while the rows were written.
            FillConstantValues(msgXML); // fill values from configuration mapped as ** CONSTANT **

            // Rebuilds the document in the order of the original structure template; the returned
            // document's root is always named HL7.
            msgXML = RestructureXML(MsgStructXMLStr, msgXML, segNames);
            
            // build text message from XML
            try
            {
                // An empty result counts as failure, e.g. when no segment survived pruning.
                if ((ResultText = BuildTextMessageFromXML(msgXML, segNames, ref ErrMess)) == "") return false;
            }
            catch (Exception excp)
            {
                ErrMess = " BuildTextMessageFromXML method failed: " + excp.Message;
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Builds a fresh HL7 document by walking the top level of a newly parsed copy of the
        /// structure template, which still has its full shape because only msgXML was pruned.
        /// Top-level segments are moved across as they are. Top-level aliases are rebuilt by
        /// RestructureAlias, so each segment copy ends up under the alias instance its link
        /// attributes point to. Source nodes whose names do not appear in the template are not
        /// carried over.
        /// </summary>
        private XmlDocument RestructureXML(string MsgStructXMLStr, XmlDocument msgXML, List<string> segNames)
        {
            XmlDocument res = new XmlDocument();
            res.LoadXml("<HL7></HL7>");
            XmlNode rt = res.DocumentElement;
            if (msgXML.DocumentElement != null)
            {
                XmlNode rt2 = msgXML.DocumentElement;
                string err = "";
                // The template string is parsed again here and its error text is discarded;
                // BuildMessage has already parsed the same string successfully.
                foreach (XmlNode nd in LoadMsgXML(MsgStructXMLStr, ref err).DocumentElement.ChildNodes)
                {
                    if (segNames.Contains(nd.Name))
                    {
#region "R&D 11/25/2013: Restructuring of XML with aliases" - MOVED BELOW
                        // The children are copied into a list first, because LoadNodesFromSource
                        // removes moved nodes from rt2, which would shift a live ChildNodes
                        // collection.
                        List<XmlNode> toLoad = new List<XmlNode>();
                        for (int i = 0; i < rt2.ChildNodes.Count; i++)
                            toLoad.Add(rt2.ChildNodes[i]);
                        LoadNodesFromSource(rt, toLoad, res, nd, false, "", rt2, segNames);                      
#endregion
                    }
                    else
                    {
#region "R&D 11/25/2013: Restructuring of XML with aliases" - MOVED BELOW
                        // Only top-level nodes named like this template alias are rebuilt; the
                        // XPath is relative to the source root.
                        XmlNodeList nds = rt2.SelectNodes(nd.Name);
                        List<XmlNode> toLoad = new List<XmlNode>();
                        for (int i = 0; i < nds.Count; i++)
                            toLoad.Add(nds[i]);
                        LoadNodesFromSource(rt, toLoad, res, nd, true, "", rt2, segNames);
#endregion
                    }
                }
            }
            return res;
        }


#region "R&D 11/25/2013: Restructuring of XML with aliases"
        /// <summary>
        /// Appends to toAdd each node in nds that is named like structNode. Segments are imported
        /// whole and removed from the source, so a later selection over the same path no longer
        /// finds them. Aliases are rebuilt through RestructureAlias with their path extended, and
        /// an alias without children is skipped.
        /// </summary>
        private void LoadNodesFromSource(XmlNode toAdd, List<XmlNode> nds, XmlDocument res, XmlNode structNode, bool IsAlias, string ParentAlias, XmlNode sourceRoot, List<string> segNames)
        {
            for (int i = 0; i < nds.Count; i++)
            {
                XmlNode nd = nds[i];
                if (nd.Name == structNode.Name)
                {
#region "R&D 11/25/2013: Restructuring of XML with aliases"
                    XmlNode nd2;
                    if (IsAlias)
                    {
                        // Example: ParentAlias "" and node "GRP" give "GRP"; ParentAlias "GRP" and
                        // node "SUB" give "GRP/SUB".
                        nd2 = RestructureAlias(res, nds[i], ParentAlias + (ParentAlias != "" ? "/" : "") + nds[i].Name, sourceRoot, segNames, structNode);
                        if (nd2 == null) continue; //don't load because empty - without child nodes
                    }
                    else
                    {
                        nd2 = res.ImportNode(nd, true);
                        nd.ParentNode.RemoveChild(nd);
                    }                                 
#endregion

                    toAdd.AppendChild(nd2);
                }
            }
        }

        /// <summary>
        /// Returns the value of the first attribute whose name contains "Parent", which matches
        /// both the GUID link "Parent" and key attributes such as "Parent_T_F"; it returns "" when
        /// there is none.
        /// </summary>
        private string FindParentAttribute(XmlNode nd)
        {
            foreach(XmlAttribute att in nd.Attributes)
                if (att.Name.Contains("Parent"))
                    return att.Value;
            return "";
        }

        /// <summary>
        /// Decides whether a node belongs under the alias instance whose link attributes produced
        /// parentNames and parentValues. First, a node attribute matches when renaming "Child" to
        /// "Parent" gives "Parent_" plus a listed name with the same value, e.g. node
        /// "Child_T_F"="5" against alias "Parent_T_F"="5". Second, a plain "Child" attribute
        /// matches the alias's plain "Parent" GUID, which appears in the lists under the name
        /// "Parent". A single match is enough.
        /// </summary>
        private bool IsChild(XmlNode nd, bool IsSegment, List<string> parentNames, List<string> parentValues)
        {
            foreach(XmlAttribute att in nd.Attributes)
                for (int i = 0; i < parentNames.Count; i++)
                    if (att.Name.Replace("Child", "Parent") == "Parent_" + parentNames[i] && att.Value == parentValues[i])
                        return true;

            foreach (XmlAttribute att in nd.Attributes)
                if (att.Name == "Child")
                    for (int i = 0; i < parentNames.Count; i++)
                        if (parentNames[i] == "Parent" && att.Value == parentValues[i])
                            return true;
            return false;
        }

        /// <summary>
        /// Returns a copy of the alias node that keeps its attributes but has no children, or null
        /// when the alias has no children. The copy is then filled in template order. For each
        /// child of structNode, the source nodes at ParentAlias plus that name are selected across
        /// the whole document, and when the alias carries link attributes only the nodes passing
        /// IsChild are kept. Segments are moved in through LoadNodesFromSource, while nested
        /// aliases are rebuilt recursively and added when they are not empty.
        /// </summary>
        private XmlNode RestructureAlias(XmlDocument res, XmlNode AliasNode, string ParentAlias, XmlNode sourceRoot, List<string> segNames, XmlNode structNode)
        {
            if (AliasNode.ChildNodes.Count == 0) return null;

            XmlNode res2 = res.ImportNode(AliasNode, false);
            
            List <string> parentNames = new List<string>();
            List<string> parentValues = new List<string>();
            foreach(XmlAttribute att in AliasNode.Attributes)
                if (att.Name.Contains("Parent"))
                {
                    // Names are stored without the "Parent_" prefix, so "Parent_T_F" becomes "T_F"
                    // while the GUID attribute "Parent" stays "Parent"; this is the form IsChild
                    // compares against.
                    parentNames.Add(att.Name.Replace("Parent_",""));
                    parentValues.Add(att.Value);
                }
            foreach (XmlNode ch in structNode.ChildNodes) //search for all parents with aliases referring to the children getting immediately below
            {
                // ParentAlias already ends with this alias's own name, so "GRP" plus the child
                // "SEG" selects "GRP/SEG" under the source root, from every GRP instance at once.
                XmlNodeList nds = sourceRoot.SelectNodes(ParentAlias + "/" + ch.Name);
                List<XmlNode> toLoad = new List<XmlNode>();
                for(int i = 0; i < nds.Count; i++)
                    if (parentNames.Count > 0)
                    {
                        if (IsChild(nds[i], segNames.Contains(nds[i].Name), parentNames, parentValues))
                            toLoad.Add(nds[i]);
                    }
                    else
                        toLoad.Add(nds[i]);
                if (segNames.Contains(ch.Name)) //for children that is segments just load all the nodes from this "point"
                {
                    LoadNodesFromSource(res2, toLoad, res, ch, false, ParentAlias + (ParentAlias != "" ? "/" : "") + ch.Name, sourceRoot, segNames);                    
                }
                else //go to the next level
                {
                    foreach (XmlNode toAdd in toLoad)
                    {
                        XmlNode toAdd2 = RestructureAlias(res, toAdd, ParentAlias + (ParentAlias != "" ? "/" : "") + toAdd.Name, sourceRoot, segNames, ch);
                        if (toAdd2 != null)                        
                            res2.AppendChild(toAdd2);                        
                    }
                }
            }


            return res2;
        }

#endregion
        /// <summary>
        /// Loads ProceedTables.
        /// </summary>
        /// <returns>true if loaded successfully, otherwise false.
        /// </returns>
        private bool LoadTablesToProceed(bool FromOutbound)
        {
            // Any missing input leaves _ProceedTables empty and makes the constructor set IsValid
            // to false.
            if (_ProceedTables == null || _msgRules == null || _msgRules.UsedTables == null) return false;

            ProceedTable pt = null;
            bool foreignExists = false;

            // Makes repeated passes over UsedTables until every table is in _ProceedTables, and
            // each pass adds only tables whose parents are already there. Example: UsedTables [C
            // with an FK to P, P] gives P in pass one and C in pass two, so the order is P, C,
            // which is also the order ProceedMessage inserts in.
            while (_ProceedTables.Count != _msgRules.UsedTables.Count)
            {
                foreach (TableEntry te in _msgRules.UsedTables)
                {
                    // A null entry stops the loading; tables added in earlier passes stay in the
                    // list.
                    if (te == null)
                        return false;
                    foreignExists = true;
                    if (te.FKList.Count > 0)  //ensure that all parent tables already exists in the _ProceedTables list
                    {
                        for (int i = 0; i < te.FKList.Count; i++)
                        {
                            // A foreign key holds a table back only when its parent is another
                            // table that the rules use and that is not yet in the list;
                            // self-references and parents outside the rules are ignored.
                            if (te.FKList[i].ParentTableName.ToUpper() != te.TableName.ToUpper() && _msgRules.FindTableByName(te.FKList[i].ParentTableName) != null && FindTableInProceedList(te.FKList[i].ParentTableName) == null)
                            {
                                foreignExists = false;
                                break;
                            }
                        }
                    }
                    // The name check keeps a table from being added twice across passes.
                    if (foreignExists && FindTableInProceedList(te.TableName) == null)
                    {
                        // FromOutbound is handed to every ProceedTable; OutMessageExecutor passes
                        // false.
                        pt = new ProceedTable(te, FromOutbound);
                        _ProceedTables.Add(pt);
                        if (_ProceedTables.Count == _msgRules.UsedTables.Count)
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the table in a list of ProceedTables by the table TblName.
        /// </summary>
        /// <param name="TblName">The searching table name.</param>
        /// <returns>ProceedTable instance if found, otherwise null.</returns>
        protected ProceedTable FindTableInProceedList(string TblName)
        {
            // The lookup is case-insensitive and returns the first match, or null when the name is
            // not found.
            if (_ProceedTables != null)
            {
                foreach (ProceedTable pTable in _ProceedTables)
                {
                    if (pTable.TableInfo.TableName.ToUpper() == TblName.ToUpper())
                        return pTable;
                }
            }
            return null;
        }
       
        /// <summary>
        /// Gets the value from the node of an XML element marked as <Field> </Field> (marked with &lt;[Field]&gt pair) 
        /// according to the defined rules and sets it to the defined table fields.
       /// </summary>
        /// <param name="nod">An XMlNode object.</param>
        private void GetValueFromFieldNode(XmlNode nod, ProceedTable prTbl, MsgRule rulEntry, string messText, string EvType)
        {
            // Every rule that maps this same message field (same alias, segment and sequence
            // number) is applied, so one field can feed several columns or tables.
            List<MsgRule> rls = _msgRules.FindAllRulesByMessageInfo(rulEntry.Alias, rulEntry.Segment, rulEntry.SequenceNum);            
            // InnerXml keeps XML escapes, so "&amp;" is turned back into "&" to make the
            // subcomponent separator visible for the splits below.
            string text = nod.InnerXml.Replace("&amp;", "&");
            // Repetitions are split on '~' and components on '^', both over the whole field text.
            // Example: "A^B&C~D" gives the repeats "A^B&C" and "D", and the components "A" and
            // "B&C~D".
            string[] repeats = text.Split(new char[] { '~' });
            string[] components = text.Split(new char[] { '^' });
            string[] subcomps;
            ProceedTable pt=prTbl;

            foreach (MsgRule rul in rls)
            {
                pt = FindTableInProceedList(rul.TableName);
                // A rule that names a table outside the processed list ends processing of the
                // remaining rules for this field.
                if (pt == null) return;
                // Starts a new row when the target column of the current last row already holds a
                // value, so repeated segments become separate rows.
                AddRowToProceedTableIfNeed(pt, rul);

                // A rule with no component, repetition or subcomponent takes the whole field, or
                // the entire raw message text when IsEntireMessageRule says so.
                if (rul.Component < 1 && rul.Repetition < 1 && rul.SubComponent < 1)
                {
                    if (rul.IsEntireMessageRule())
                        pt.ProceededRows[pt.ProceededRows.Count - 1].SetFieldValue(rul.TableField, messText, RulesDirection.Inbound, _DayBeforeMonth, false);
                    else
                        pt.ProceededRows[pt.ProceededRows.Count - 1].SetFieldValue(rul.TableField, text, RulesDirection.Inbound, _DayBeforeMonth);
                }
                else if (rul.Repetition >= 1)
                {
                    //Repetition matters, if Component < 1 then whole Repetition, otherwise go deeper
                    if (rul.Component < 1)
                    {
                        // Indexes are 1-based. A repetition, component or subcomponent beyond what
                        // the text holds is skipped silently, leaving the column unchanged.
                        if (repeats.Length >= rul.Repetition)
                        {
                            pt.ProceededRows[pt.ProceededRows.Count - 1].SetFieldValue(rul.TableField, repeats[rul.Repetition - 1], RulesDirection.Inbound, _DayBeforeMonth);
                        }
                    }
                    else
                    {
                       if (repeats.Length >= rul.Repetition)
                        {
                            // Example: for "A^B&C~D", Repetition 1, Component 2 and SubComponent 2
                            // give repeats[0] "A^B&C", then components[1] "B&C", then subcomps[1]
                            // "C".
                            components = repeats[rul.Repetition - 1].Split(new char[] { '^' });
                            if (components.Length >= rul.Component)
                            {
                                if (rul.SubComponent < 1)
                                {
                                    pt.ProceededRows[pt.ProceededRows.Count - 1].SetFieldValue(rul.TableField, components[rul.Component - 1], RulesDirection.Inbound, _DayBeforeMonth);
                                }
                                else
                                {
                                    subcomps = components[rul.Component - 1].Split(new char[] { '&' });
                                    if (subcomps.Length >= rul.SubComponent)
                                    {
                                        pt.ProceededRows[pt.ProceededRows.Count - 1].SetFieldValue(rul.TableField, subcomps[rul.SubComponent - 1], RulesDirection.Inbound, _DayBeforeMonth);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (rul.Component >= 1 && components.Length >= rul.Component)
                {
                    // Without a repetition, the component comes from the split of the whole field,
                    // e.g. Component 1 of "X^Y" gives "X".
                    if (rul.SubComponent < 1)
                    {
                        pt.ProceededRows[pt.ProceededRows.Count - 1].SetFieldValue(rul.TableField, components[rul.Component - 1], RulesDirection.Inbound, _DayBeforeMonth);
                    }
                    else
                    {
                        subcomps = components[rul.Component - 1].Split(new char[] { '&' });
                        if (subcomps.Length >= rul.SubComponent)
                        {
                            pt.ProceededRows[pt.ProceededRows.Count - 1].SetFieldValue(rul.TableField, subcomps[rul.SubComponent - 1], RulesDirection.Inbound, _DayBeforeMonth);
                        }
                    }
                }
                // The table is marked even when no value matched, so ProceedMessage still inserts
                // its rows.
                pt.ToProceed = true;
            }
        }

        /// <summary>
        /// Decides whether a rule's value needs a new row. The start value "new" makes an empty
        /// table always get its first row. Otherwise a row is added only if the last row's target
        /// column is already filled, with both "" and "''" counting as empty.
        /// </summary>
        private void AddRowToProceedTableIfNeed(ProceedTable prTbl, MsgRule rulEntry)
        {
            string val = "new";
            
            if (prTbl.ProceededRows.Count>0) val = prTbl.ProceededRows[prTbl.ProceededRows.Count-1].GetFieldValue(rulEntry.TableField);            

            if (val != "" && val!="''")
            {
                TableEntry te = _msgRules.FindTableByName(rulEntry.TableName);
                prTbl.ProceededRows.Add(new ProceedTableRow(te.ColumnsList)); // add new row to ProcessedRows collection
                if (prTbl.TableInfo.FKList.Count > 0)
                {
                    ProceedTable parTable = null;
                    int rowsCount = 0;

                    foreach (ForeignKey fk in prTbl.TableInfo.FKList)
                    {
                        parTable = FindTableInProceedList(fk.ParentTableName); // return ProceedTable from the ProceededTables collection
                        if (parTable != null)
                        {
                            parTable.ToProceed = true;
                            // Each foreign key of the new row records which parent row it belongs
                            // to: the parent's last row at this moment, or 0 when the parent has
                            // none yet. Example: a parent with 3 rows gives "*2". The parent is
                            // marked ToProceed so that ProceedMessage inserts it and can resolve
                            // the marker.
                            if (parTable.ProceededRows.Count > 0) rowsCount = parTable.ProceededRows.Count - 1;
                            else rowsCount = 0;
                            prTbl.ProceededRows[prTbl.ProceededRows.Count - 1].SetFieldValue(fk.FK_field, "*" + rowsCount);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Processes each child of an alias node with no current table. The first failure stops the
        /// loop, and exceptions are added to ErrMess.
        /// </summary>
        private bool FillNestedValues(string DocElName, string XPath, XmlNode nod, string messText, string EvType, ref string ErrMess)
        {
            try
            {
                foreach (XmlNode chNode in nod.ChildNodes)
                {
                    if (!ExecuteNodeFromMessageXML(DocElName, XPath, chNode, null, messText, EvType, ref ErrMess))
                        return false;
                }
            }
            catch (Exception excp)
            {
                ErrMess += System.Environment.NewLine + excp.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calculate node index
        /// </summary>
        /// <returns>node index - an integer digit values sequence, takes place of values if MSH.2</returns>
        private int CalculateNodeIndex(XmlNode nod)
        {
            // Gives the node's 1-based position among all child nodes of its parent, e.g. 3 for
            // the third child, or -1 when it is not found. WhatIsNodeName receives this as the
            // field index.
            for (int i = 0; i < nod.ParentNode.ChildNodes.Count; i++)
            {
                if (nod.ParentNode.ChildNodes[i] == nod)
                    return i + 1;
            }
            return -1;
        }

        /// <summary>
        /// Recursive inbound walk. XPath is the alias path so far; together with the parent segment
        /// name, the node name and its index, it lets WhatIsNodeName pick a node type and rule.
        /// Field nodes feed values into rows, segment nodes pass their rule's table to their
        /// children, and alias or unknown nodes extend the path. The document element itself is
        /// never descended from here.
        /// </summary>
        private bool ExecuteNodeFromMessageXML(string DocElName, string XPath, XmlNode nod, ProceedTable prTbl, string messText, string EvType, ref string ErrMess)
        {
            MsgRule rulEntry = null;          
            string prntName = "";
            int nodeIndex = 0;
            // The document element has the XmlDocument as its parent, so it is checked with an
            // empty parent name and index 0.
            if (nod.ParentNode != null && !(nod.ParentNode is XmlDocument))
            {
                prntName = nod.ParentNode.Name != DocElName ? nod.ParentNode.Name : ""; //to fix bug when instead of alias document element (e.g. HL7) is used to identify rule
                nodeIndex = CalculateNodeIndex(nod);
            }
            NodeType ndTp = WhatIsNodeName(XPath, prntName, nod.Name, nodeIndex, ref rulEntry);
            if (ndTp == NodeType.Field) // value of the XML document element is a value of some table field
            {                
                GetValueFromFieldNode(nod, prTbl, rulEntry, messText, EvType);
            }
            else
            {
                // Nothing is walked for the document element here; FillValuesToDBSaving walks its
                // children itself.
                if (nod.ParentNode is XmlDocument) return true;
                else if (ndTp == NodeType.Segment) 
                {
                    // WhatIsNodeName must have set rulEntry for a segment, because its TableName
                    // is read here.
                    ProceedTable tmpTbl = FindTableInProceedList(rulEntry.TableName);                   
                    foreach (XmlNode chNode in nod.ChildNodes)
                    {
                        if (!ExecuteNodeFromMessageXML(DocElName, XPath, chNode, tmpTbl, messText, EvType, ref ErrMess))
                            return false;
                    }
                }
                else if (ndTp == NodeType.None || ndTp == NodeType.Alias)
                {
                    // An alias (group) node or an unrecognised node is taken as an alias level; its
                    // name is added to the path and its children are processed with that path.
                    XPath += (XPath != "" ? "/" : "") + nod.Name;
                    if (!FillNestedValues(DocElName, XPath, nod, messText, EvType, ref ErrMess)) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The base version classifies every node as None. With it, every element is treated as an
        /// alias level and no field value is ever collected; a derived class supplies the real
        /// lookup and sets rulEntry for segments and fields.
        /// </summary>
        protected virtual NodeType WhatIsNodeName(string AliasToCheck, string SegmentToCheck, string FieldToCheck, int FldIdx, ref MsgRule rulEntry)
        {
            return NodeType.None; //virtual: defines that nothing is reckognized
        }

        /// <summary>
        /// Checks the document element first, then walks each top-level child with an empty path; a
        /// false result from any child stops the walk. Exceptions replace ErrMess.
        /// </summary>
        private bool FillValuesToDBSaving(XmlDocument msgXML, string messText, string EvType, ref string ErrMess)
        {
            try
            {
                ExecuteNodeFromMessageXML(msgXML.DocumentElement.Name, "", msgXML.DocumentElement, null, messText, EvType, ref ErrMess);
                foreach (XmlNode msgNode in msgXML.DocumentElement.ChildNodes)
                {
                    if (!ExecuteNodeFromMessageXML(msgXML.DocumentElement.Name, "", msgNode, null, messText, EvType, ref ErrMess)) 
                        return false;
                }
            }
            catch (Exception excp)
            {
                ErrMess = excp.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Outbound loading is anchored on one start row, which goes into the last row of the start
        /// table. Next, each parent referenced by that row's foreign keys is loaded by its primary
        /// key, together with that parent's other child tables. Finally, the start table's own
        /// child tables are loaded.
        /// </summary>
        private bool FillValuesFromDB(string StartTable, string StartField, long StartPointValue, ref string ErrMess)
        {
            ProceedTable st = FindTableInProceedList(StartTable);
            if (st == null) return false;

            if (!FillProceedTableValuesFromDataRow(st, StartTable, StartField, StartPointValue.ToString(), ref ErrMess))
                return false;
            
            ProceedTable parTe = null;
            foreach (ForeignKey fk in st.TableInfo.FKList)
            {
                parTe = FindTableInProceedList(fk.ParentTableName);
                if (parTe != null)
                {
                    // The parent is looked up where its PK_field equals the FK value just read
                    // from the start row.
                    if (!FillProceedTableValuesFromDataRow(parTe, fk.ParentTableName, fk.PK_field, st.ProceededRows[st.ProceededRows.Count - 1].GetFieldValue(fk.FK_field), ref ErrMess))
                        return false;
                    if (!FillAllLinkedTables(parTe, StartTable, ref ErrMess))
                        return false;
                }
            }
            if (!FillAllLinkedTables(st, StartTable, ref ErrMess))
                return false;

            return true;
        }

        /// <summary>
        /// Works depth first. For every processed table other than the start table that has a
        /// foreign key to parTe, the child rows of each parTe row are loaded by matching FK_field
        /// to that row's PK value, and then the same is done for the child's own children. Example:
        /// with A, B (FK to A) and C (FK to B), B rows are loaded per A row and then C rows per B
        /// row. The start table is skipped so its row is not loaded again.
        /// </summary>
        private bool FillAllLinkedTables(ProceedTable parTe, string StartTable, ref string ErrMess)
        {
            foreach (ProceedTable ch in _ProceedTables)
            {
                if (ch.TableInfo.TableName.ToUpper() == StartTable.ToUpper()) continue;
                foreach (ForeignKey fk in ch.TableInfo.FKList)
                {
                    if (fk.ParentTableName.ToUpper() == parTe.TableInfo.TableName.ToUpper())
                    {
                        foreach (ProceedTableRow row in parTe.ProceededRows)
                        {
                            if (!FillProceedTableValuesFromDataRowsSet(ch, ch.TableInfo.TableName, fk.FK_field, row.GetFieldValue(fk.PK_field), ref ErrMess))
                                return false;
                        }
                        if (!FillAllLinkedTables(ch, StartTable, ref ErrMess))
                            return false;
                    }
                }
            }
            return true;
        }
       
        /// <summary>
        /// Copies one database row into the table's last collected row, column by column, so the
        /// table needs at least one row already. When nothing matches, the table and condition are
        /// appended to ErrMess and the result is false.
        /// </summary>
        private bool FillProceedTableValuesFromDataRow(ProceedTable te, string TblName, string WhereField, string WhereValue, ref string ErrMess)
        {
            DataRow row = DBService.GetOneDataRow(TblName, WhereField, WhereValue); 
            if (row == null) 
            {
                ErrMess += " Output data was not found in DB:" + System.Environment.NewLine + " From ";
                ErrMess += TblName + " where " + WhereField + "=" + WhereValue;
                return false;
            }

             ProceedTableRow pRow = te.ProceededRows[te.ProceededRows.Count - 1];
            foreach (ProceedTableColumn col in pRow.ProceededColumns)
            {
                if (col.ColumnInfo.ColumnType.Contains("binary") && row[col.ColumnInfo.ColumnName] is byte[])
                {
                    // Binary columns are copied as bytes, not text; a database null goes in as
                    // empty text.
                    pRow.SetFieldValue(col.ColumnInfo.ColumnName, (byte[])row[col.ColumnInfo.ColumnName]);
                }
                else
                {
                    // Non-binary values are trimmed text, converted for the outbound direction
                    // using the date-order flag.
                    pRow.SetFieldValue(col.ColumnInfo.ColumnName, row[col.ColumnInfo.ColumnName].ToString().Trim(), RulesDirection.Outbound, _DayBeforeMonth);
                }
            }
            return true;
        }

        /// <summary>
        /// Loads every database row matching the condition into the table's rows, adding or reusing
        /// rows as needed. A null result from GetDataRowsSet means failure, and the condition is
        /// added to ErrMess.
        /// </summary>
        private bool FillProceedTableValuesFromDataRowsSet(ProceedTable te, string TblName, string WhereField, string WhereValue, ref string ErrMess)
        {
            DataRowCollection rows = DBService.GetDataRowsSet(TblName, WhereField, WhereValue, ref ErrMess);
            if (rows == null) 
            {
                ErrMess += " From " + TblName + " where " + WhereField + "=" + WhereValue;
                return false;
            }
            string cv = null;            
            foreach(DataRow row in rows)
            {
                // Each database row starts from the current last row; that row is reused while it
                // is still empty and replaced below once a column turns out to be filled.
                ProceedTableRow pRow = te.ProceededRows[te.ProceededRows.Count - 1];
                foreach (ProceedTableColumn col in pRow.ProceededColumns)
                {
                    cv = te.ProceededRows[te.ProceededRows.Count - 1].GetFieldValue(col.ColumnInfo.ColumnName);
                    // A filled column (not "", "''" or a "*" marker) means the last row belongs to
                    // an earlier database row. Example: the first database row fills the empty
                    // starting row. For the second, the first column is already filled, so a new
                    // or matching row is taken, and its later columns are found empty and written
                    // into it.
                    if (cv != "" && cv != "''" && !cv.Contains("*"))
                    {
                        string identity = "";
                        int identityIdx = -1;
                        for (int i = 0; i < pRow.ProceededColumns.Count; i++)
                        {
                            if (pRow.ProceededColumns[i].ColumnInfo.IsIdentity)
                            {
                                identityIdx = i;
                                break;
                            }
                        }
                        bool Exists = false;
                        if (identityIdx != -1)
                        {
                            // The identity value is read from the DataRow by position, so the
                            // query's column order has to match ProceededColumns.
                            identity = row[identityIdx].ToString();
                            // A collected row with the same identity value is reused instead of
                            // adding a duplicate. This happens when the same record is reached
                            // through more than one parent row.
                            foreach (ProceedTableRow pr in te.ProceededRows)
                            {
                                if (pr.ProceededColumns[identityIdx].ColumnValue == identity)
                                {
                                    Exists = true;
                                    pRow = pr;
                                    break;
                                }
                            }
                        }
                        if (!Exists)
                        {
                            te.ProceededRows.Add(new ProceedTableRow(te.TableInfo.ColumnsList));
                            pRow = te.ProceededRows[te.ProceededRows.Count - 1];
                        }
                    }
                    string val = row[col.ColumnInfo.ColumnName].ToString().Trim();
                    if (col.ColumnInfo.ColumnType.Contains("binary") && row[col.ColumnInfo.ColumnName] is byte[])
                    {
                        try
                        {
                            // Binary data goes into the message as Base64; a database null keeps
                            // its empty text.
                            val = System.Convert.ToBase64String(row[col.ColumnInfo.ColumnName] as byte[]);
                        }
                        catch (Exception) //overwrite to the text value
                        { val = System.Text.Encoding.Default.GetString(row[col.ColumnInfo.ColumnName] as byte[]); }
                    }
                    
                    pRow.SetFieldValue(col.ColumnInfo.ColumnName, val, RulesDirection.Outbound, _DayBeforeMonth);
                }
            }
            return true;
        }

        /// <summary>
        /// Marks the first MSH, every segment node at a rule's alias path and all of their
        /// ancestors with a "used" attribute, then removes every unmarked node. An empty Alias
        /// gives "/Root//Segment", which XPath reads as that segment at any depth.
        /// </summary>
        private void DeleteUnusedNodes(XmlDocument msgXML, List<string> segNames)
        {
            XmlElement root = msgXML.DocumentElement;
            if (msgXML.DocumentElement == null) return;

            XmlNodeList nodes = null;
            nodes = root.SelectNodes("MSH");
            if (nodes != null && nodes.Count > 0)
                AddAttribute(msgXML, "used", "true", nodes[0]);
            

            foreach (MsgRule row in _msgRules.Rules)
            {
                nodes = root.SelectNodes("/" + root.Name + "/" + row.Alias + "/" + row.Segment);
                if (nodes != null && nodes.Count>0)
                {
                    foreach (XmlNode node in nodes)
                    {
                        // Nodes that are already marked are skipped, since their ancestors were
                        // marked on the earlier visit.
                        if (node.Attributes["used"] == null)
                        {
                            AddAttribute(msgXML, "used", "true", node);
                            SetUsedAttributeToParentChain(msgXML, node);                            
                        }
                    }
                }
            }

            RemoveUnusedChildren(root, segNames);
        }

        private void SetUsedAttributeToParentChain(XmlDocument msgXML, XmlNode node)
        {
            // Climbs until it reaches the document node or an already marked ancestor, whose own
            // ancestors are already marked; the root element ends up marked too.
            for (XmlNode prnt = node.ParentNode; prnt != null; prnt = prnt.ParentNode)
            {                        
                if (prnt.NodeType != XmlNodeType.Element) break;
                if (prnt.Attributes["used"] == null)
                    AddAttribute(msgXML, "used", "true", prnt);
                else break;
            }
        }

        private void RemoveUnusedChildren(XmlNode ParNode, List<string> segNames)
        {
            // Runs backwards so that removing a child does not shift the indexes still to be
            // visited. Only kept alias nodes are descended into, so the fields inside a kept
            // segment are never removed.
            for (int i = ParNode.ChildNodes.Count - 1; i >= 0; i--)
            {
                if (ParNode.ChildNodes[i].Attributes["used"] == null)
                {
                    ParNode.RemoveChild(ParNode.ChildNodes[i]);
                }
                else if (!segNames.Contains(ParNode.ChildNodes[i].Name))
                    RemoveUnusedChildren(ParNode.ChildNodes[i], segNames);
            }
        }

        private void AddAttribute(XmlDocument msgXML, string AttrName, string AttrValue, XmlNode parNode)
        {
            // SetNamedItem replaces any attribute of the same name, so adding "used" or a link
            // attribute again overwrites its value.
            XmlNode att = msgXML.CreateNode(XmlNodeType.Attribute, AttrName, "");
            att.Value = AttrValue;
            parNode.Attributes.SetNamedItem(att);
        }

        private void FillMSHSegmentFromConfig(XmlDocument msgXML, ExecuteConfiguration config)
        {
            // The first MSH node's children are filled by position, starting at MSH-2, because
            // AddSegmentToMessage writes the field separator right after the segment name. The
            // node needs at least 13 children.
            System.Xml.XmlNodeList nodes = msgXML.DocumentElement.SelectNodes("MSH");
            if (nodes != null && nodes.Count > 0)
            {
                nodes[0].ChildNodes[0].InnerText = config.EncodingCharacters;
                nodes[0].ChildNodes[1].InnerText = config.SendingApplication;
                nodes[0].ChildNodes[2].InnerText = config.SendingFacility;
                nodes[0].ChildNodes[3].InnerText = config.ReceivingApplication;
                nodes[0].ChildNodes[4].InnerText = config.ReceivingFacility;
                // Local time in yyyyMMddHHmmss.fff form.
                nodes[0].ChildNodes[5].InnerText = DateTime.Now.ToString("yyyyMMddHHmmss.fff");                
                nodes[0].ChildNodes[6].InnerText = config.Security;
                // A type without '^' is split after its third character, e.g. "ABCD01" becomes
                // "ABC^D01", so such a value needs at least three characters.
                if (config.EventType.Contains("^"))
                    nodes[0].ChildNodes[7].InnerText = config.EventType;
                else
                    nodes[0].ChildNodes[7].InnerText = config.EventType.Substring(0, 3) + "^" + config.EventType.Substring(3);
                nodes[0].ChildNodes[8].InnerText = config.MessageControlID;
                nodes[0].ChildNodes[9].InnerText = config.ProcessingID;
                // Dots are dropped, e.g. "2.5" becomes "25".
                nodes[0].ChildNodes[10].InnerText = config.VersionID.Replace(".", "");
                nodes[0].ChildNodes[11].InnerText = config.SequenceNumber;
                nodes[0].ChildNodes[12].InnerText = config.ContinuationPointer;
            }
           
        }

        /// <summary>
        /// For each rule whose TableName is "**CONSTANT**", the rule's TableField text is written
        /// into every matching field node under its alias and segment.
        /// </summary>
        private void FillConstantValues(XmlDocument msgXML)
        {
            XmlElement root = msgXML.DocumentElement;
            if (msgXML.DocumentElement == null) return;

            foreach (MsgRule row in _msgRules.Rules)
            {
                if (row.TableName == "**CONSTANT**")
                {
                    System.Xml.XmlNodeList nodes = root.SelectNodes("/" + root.Name + "/" + row.Alias + "/" + row.Segment + "/" + row.MessageField);
                    if (nodes != null)
                    {
                        foreach (System.Xml.XmlNode nd in nodes)
                        {
                            nd.InnerText = row.TableField;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Load Values to proceed from database tables to message XML.
        /// </summary>
        /// <param name="msgXML">XML document with proceeded message.</param>
        /// <returns>true if rewriting succeeds.
        /// otherwise false.
        /// </returns>
        private bool LoadDBValuesToMessageXML(XmlDocument msgXML, List<string> segNames, ref string ErrMess)
        {
            List<MsgRule> rulesToFind = null;
            List<MsgRule> rlsToFind;
            XmlElement root = msgXML.DocumentElement;
            List<ForeignKey> FKs = new List<ForeignKey>();


            // Tables are handled in parent-first order. For each table, FKs collects every foreign
            // key, from any processed table, that points at it. These are passed as ParentKeys, so
            // the segment copies get Parent_ attributes carrying this row's key values.
            foreach (ProceedTable pTbl in _ProceedTables)
            {
                FKs.Clear();
                foreach (ProceedTable fkTbl in _ProceedTables)
                    foreach (ForeignKey fk in fkTbl.TableInfo.FKList)
                        if (fk.ParentTableName.ToUpper() == pTbl.TableInfo.TableName.ToUpper())
                            FKs.Add(fk);

                foreach (ProceedTableRow tRow in pTbl.ProceededRows)
                {
                    foreach (ProceedTableColumn pcol in tRow.ProceededColumns)
                    {
                        // Handled columns are skipped. A column is marked when its single-rule
                        // field is written or when it took part in a composed field, so a composed
                        // field is built only once even though several of its columns lead here.
                        if (!pcol.Handled)
                        {
                            rulesToFind = _msgRules.FindAllRulesByTableField(pTbl.TableInfo.TableName, pcol.ColumnInfo.ColumnName);
                            //now, to skip many fields for one text message, we should check if field participate in more than one rule!!
                            //if yes, than it described structured field and needed to compose resultant field
                            if (rulesToFind != null && rulesToFind.Count > 0)
                            {
                                foreach (MsgRule rul in rulesToFind)
                                {
                                    rlsToFind = _msgRules.FindAllRulesByMessageInfo(rul.Alias, rul.Segment, rul.SequenceNum);
                                    // One rule for the message field means this column fills it
                                    // alone. More rules mean the field is made of components,
                                    // repetitions or subcomponents taken from several columns of
                                    // the row.
                                    if (rlsToFind.Count == 1)
                                    {
                                        LoadEntireFieldToMessageXML(root, rlsToFind[0], pcol.ColumnValue, pTbl.TableInfo.TableName, FKs, pTbl.TableInfo.FKList, tRow, segNames);
                                        pcol.Handled = true;
                                    }
                                    else
                                    {
 #region "R&D 11/25/2013: Restructuring of XML with aliases - BEFORE"
                                        LoadComposedFieldToMessageXML(root, rlsToFind, tRow, pTbl.TableInfo.TableName);
 #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Assembles one structured field from several columns of a row. compComponents[0] holds
        /// the components of rules without repetition, and compComponents[r] those of repetition r,
        /// each at index Component-1. Consecutive rules with the same repetition and component add
        /// subcomponents joined by "&amp;amp;", which AddSegmentToMessage later turns into "&amp;".
        /// The rules are used in the order given.
        /// </summary>
        private void LoadComposedFieldToMessageXML(XmlElement root, List<MsgRule> rules, ProceedTableRow tr, string ProceededTableName)
        {
            List<List<string>> compComponents = new List<List<string>>();
            compComponents.Add(new List<string>()); // first '0' element always stores components that has Repetition==0
            ProceedTableColumn prtCol = null;
            string ResValue = "";
            int listCapacity;
            int LastRepetition = -1;
            int LastComponent = -1;
            string fieldToWrite;

            foreach (MsgRule rule in rules)
            {
                // A change of repetition or component starts a new value; otherwise the next
                // column's value is appended as a further subcomponent.
                if (LastRepetition != rule.Repetition)
                {
                    LastRepetition = rule.Repetition;
                    LastComponent = rule.Component;
                    ResValue = "";
                }
                if (LastComponent != rule.Component)
                {
                    LastComponent = rule.Component;
                    ResValue = "";
                }

                // A rule whose column is missing from the row clears the value built so far.
                prtCol = tr.FindColumnByName(rule.TableField);
                if (prtCol != null)
                {
                    prtCol.Handled = true;
                    if (ResValue == "")
                    {
                        // Leading '&' pad the position, e.g. SubComponent 3 on an empty value
                        // gives "&amp;&amp;value".
                        if (rule.SubComponent > 1)
                        {
                            for (int j = 1; j < rule.SubComponent; j++)
                                ResValue += "&amp;";

                        }
                        ResValue += prtCol.ColumnValue;
                    }
                    else
                        ResValue += "&amp;" + prtCol.ColumnValue;
                }
                else
                    ResValue = "";

                if (rule.Repetition > 0)
                {                    
                    if (compComponents.Count - 1 < rule.Repetition)
                    {
                        listCapacity = compComponents.Count;
                        // Grows the outer list so that index rule.Repetition exists, e.g. from 1
                        // entry to 3 for Repetition 2.
                        for (int k = 1; k <= rule.Repetition - listCapacity + 1; k++)
                        {
                            compComponents.Add(new List<string>());
                        }
                    }

                    compComponents[rule.Repetition].Add(""); //to avoid IndexOutOfRange Exceptions

                    if (rule.Component > 0)
                    {                        
                        if (compComponents[rule.Repetition].Count < rule.Component)
                        {
                            listCapacity = compComponents[rule.Repetition].Count;
                            // Pads with empty components so that index Component-1 exists; skipped
                            // components stay empty and show up as adjacent '^'.
                            for (int k = 1; k <= rule.Component - listCapacity; k++)
                                compComponents[rule.Repetition].Add("");
                        }
                        compComponents[rule.Repetition][rule.Component - 1] = ResValue;
                    }
                    else
                    {
                        compComponents[rule.Repetition][0] = ResValue;
                    }
                }
                else
                {
                    if (compComponents[0].Count < rule.Component)
                    {
                        listCapacity = compComponents[0].Count;
                        for (int k = 1; k <= rule.Component - listCapacity; k++)
                            compComponents[0].Add("");
                    }
                    compComponents[0][rule.Component - 1] = ResValue;         
                }
        }

            fieldToWrite = "";

            // Components without repetition take precedence: when any exist, only they are joined
            // with '^', and the repetition lists are ignored. Example: Component 1 "X" and
            // Component 3 "Z" give "X^^Z".
            if (compComponents[0].Count > 0)
            {
                for (int i = 0; i < compComponents[0].Count; i++)
                {
                    if (i > 0) fieldToWrite += '^';
                    fieldToWrite += compComponents[0][i];
                }
            }
            else
            {
                // Otherwise repetitions from 1 upward are joined with '~' and their components
                // with '^', e.g. rep 1 "A","B" and rep 2 "C" give "A^B~C".
                for (int rep = 1; rep < compComponents.Count; rep++)
                {
                    if (rep > 1) fieldToWrite += '~';
                    for (int comp = 0; comp < compComponents[rep].Count; comp++)
                    {
                        if (comp > 0) fieldToWrite += '^';
                        fieldToWrite += compComponents[rep][comp];
                    }
                }
            }

            // Written at the location of the first rule, with empty key lists and no row, so no
            // key attributes are added for composed fields.
            LoadEntireFieldToMessageXML(root, rules[0], fieldToWrite, ProceededTableName, new List<ForeignKey>(), new List<ForeignKey>());
        }

        /// <summary>
        /// Checks whether an alias node carries the key attributes this row implies. For each
        /// parent key that is "Parent_{FK_TableName}_{PK_field}" with the row's PK value, and for
        /// each child key "Child_{FK_TableName}_{FK_field}" with the row's FK value, e.g. PK "12"
        /// on field ID for table T requires Parent_T_ID="12". Keys whose value in the row is empty
        /// are not required. Every required attribute must be present with an equal value, and the
        /// answer is true when none are required.
        /// </summary>
        private bool IsFKTheSame(XmlNode parNode, List<ForeignKey> ParentKeys, List<ForeignKey> FKKeys, ProceedTableRow tr = null)
        {
            List<string> existKeys = new List<string>();
            List<string> existKeyValues = new List<string>();

            foreach (ForeignKey key in ParentKeys)
                foreach (ProceedTableColumn cl in tr.ProceededColumns)
                    if (cl.ColumnInfo.ColumnName == key.PK_field)
                    {
                        if(cl.ColumnValue=="") break;
                        existKeys.Add("Parent_" + key.FK_TableName + "_" + key.PK_field);
                        existKeyValues.Add(cl.ColumnValue);
                        break;
                    }
            foreach (ForeignKey key in FKKeys)
                foreach (ProceedTableColumn cl in tr.ProceededColumns)
                    if (cl.ColumnInfo.ColumnName == key.FK_field)
                    {
                        if(cl.ColumnValue=="") break;
                        existKeys.Add("Child_" + key.FK_TableName + "_" + key.FK_field);
                        existKeyValues.Add(cl.ColumnValue);
                        break;
                    }

            for (int i = 0; i < existKeys.Count; i++)
            {
                bool FKexists = false;
                foreach (XmlAttribute att in parNode.Attributes)
                {
                    if (att.Name == existKeys[i])
                    {
                        FKexists = true;
                        if (att.Value == existKeyValues[i]) break;
                        else return false;
                    }
                }
                if (!FKexists) return false;
            }

            return true;
        }
        /// <summary>
        /// Loads the value to message XML.
        /// </summary>
        /// <param name="root">Root XML node.</param>
        /// <param name="rule">The rule according to which we should load.</param>
        /// <param name="TextToLoad">The text to load.</param>
        private void LoadEntireFieldToMessageXML(XmlElement root, MsgRule rule, string TextToLoad, string ProceededTableName, List<ForeignKey> ParentKeys = null, List<ForeignKey> FKKeys = null, ProceedTableRow tr = null, List<string> segNames = null)
        {
            // Selects every instance of the segment under the rule's alias path. The last instance
            // is the current target, and the first holds the template's default field values.
            XmlNodeList nodes = root.SelectNodes("/" + root.Name + "/" + rule.Alias + "/" + rule.Segment);
            // Nothing is written when the segment is not in the XML or has fewer children than the
            // rule's sequence number.
            if (nodes != null && nodes.Count > 0 && nodes[nodes.Count - 1].ChildNodes.Count >= rule.SequenceNum)
            {
                XmlNode overrideNd = nodes[0];                                
                XmlNode fieldNode = nodes[nodes.Count-1].ChildNodes[rule.SequenceNum-1];
                // A filled field means an earlier row already used this segment instance, so a new
                // copy is made for this row; MSH is always written in place.
                if (fieldNode.InnerText != "" && rule.Segment != "MSH") //Appendind of MSH segment not supported yet
                {                        
                    XmlNode endParentNd = nodes[nodes.Count - 1].ParentNode;
                    bool ItIsForeignKeyProblem = true;
                    // When the segment sits inside an alias, the copy must go under an alias
                    // instance whose key attributes match this row. The current instance is tried
                    // first, then every instance at the alias path.
                    if (nodes[nodes.Count - 1].ParentNode.Name != "HL7") // If there is anything wrapping the node
                    { 
                        ItIsForeignKeyProblem = !IsFKTheSame(endParentNd, ParentKeys, FKKeys, tr); // check if we do not have Foreign keys

                        if (ItIsForeignKeyProblem)
                        {
                            foreach(XmlNode nd in  root.SelectNodes("/" + root.Name + "/" + rule.Alias))
                                if (IsFKTheSame(nd, ParentKeys, FKKeys, tr))
                                {
                                    endParentNd = nd;
                                    ItIsForeignKeyProblem = false;
                                    break;
                                }
                                                        
                        }

                        // When no alias instance matches, an empty clone of the alias, with
                        // neither children nor attributes, is made to hold the copy.
                        if (ItIsForeignKeyProblem) // Load to XML parent node with alias
                        {
                            XmlNode nd = nodes[nodes.Count - 1].ParentNode.Clone();
                            nd.RemoveAll();
                            endParentNd = nd;
                            if (rule.Alias.Contains("/")) //Alias contains nested alias - e.g. Responsible_Party/item so we should insert the root nest element with Child attribute
                            {
                                // The new alias gets a Child attribute linking it to an outer
                                // alias's Parent GUID. The current outer instance is used when its
                                // keys match; otherwise the first matching instance is used, and
                                // the new alias is appended to it.
                                if (IsFKTheSame(nodes[nodes.Count - 1].ParentNode.ParentNode, ParentKeys, FKKeys,tr))
                                    AddAttribute(root.OwnerDocument, "Child", nodes[nodes.Count - 1].ParentNode.ParentNode.Attributes["Parent"].Value, nd); //attribute is in immediately parent node 
                                else
                                {
                                    foreach(XmlNode nd2 in root.SelectNodes("/" + root.Name + "/" + rule.Alias.Substring(0,rule.Alias.LastIndexOf("/"))))
                                        if (IsFKTheSame(nd2, ParentKeys, FKKeys, tr))
                                        {
                                            AddAttribute(root.OwnerDocument, "Child", nd2.Attributes["Parent"].Value, nd);
                                            nd2.AppendChild(nd);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                // A clone of a single-level alias goes next to the original, under
                                // the alias's parent.
                                nodes[nodes.Count - 1].ParentNode.ParentNode.AppendChild(nd);
                            }
                        }
                    }
                    
                    // The last instance is cloned with its fields, and a field is kept only if
                    // some non-constant rule maps it for a different table. Fields of this table,
                    // constants and unmapped fields are cleared, so values from other tables, such
                    // as a parent's, carry over into the copy.
                    XmlNode nd1 = nodes[nodes.Count - 1].Clone();  // Correct value of child nodes of nodes[i] according to the rule - must be one!
                    foreach (XmlNode chNode in nd1.ChildNodes)
                    {                            
                        bool SetEmpty = true; 
                        foreach (MsgRule r in _msgRules.Rules) // those that are related to all other Tables.Fiedls are sett empty
                        {
                            if (r.TableName != "**CONSTANT**" && nd1.Name == r.Segment && chNode.Name == r.MessageField
                                && ProceededTableName != r.TableName) 
                            { 
                                    SetEmpty = false; 
                            }
                        }
                        if (SetEmpty) chNode.InnerText = "";
                    }
                    endParentNd.AppendChild(nd1);

                    // The holder and the copy are tied by a shared value in "Parent" and "Child",
                    // a new GUID when the holder has none yet; this is the link IsChild follows
                    // when RestructureXML regroups the segments.
                    string parent = FindParentAttribute(endParentNd);
                    if (parent == "")
                    {
                        string strGuid = Guid.NewGuid().ToString();
                        AddAttribute(root.OwnerDocument, "Parent", strGuid, endParentNd);
                        AddAttribute(root.OwnerDocument, "Child", strGuid, nd1);
                    }
                    else
                        AddAttribute(root.OwnerDocument, "Child", parent, nd1);
#region R&D 12/09/2013: FillFKAttributes
                    // here we add FK - PK attributes
                    if ((rule.Segment != "MSH") && (ParentKeys != null) && (ParentKeys.Count > 0))
                    {
                        // The copy gets Parent_ attributes with this row's key values. A newly
                        // made holder also gets Child_ attributes, which fall back to the PK value
                        // where the row has no FK value, and Parent_ attributes, so that
                        // IsFKTheSame matches it for later rows.
                        AddFKAttributes(true, ParentKeys, root.OwnerDocument, nd1, tr);
                        if (ItIsForeignKeyProblem)
                        {
                            AddFKAttributes(false, ParentKeys, root.OwnerDocument, endParentNd, tr, true);
                            AddFKAttributes(true, ParentKeys, root.OwnerDocument, endParentNd, tr);
                        }
                    }
                    if ((FKKeys != null) && (FKKeys.Count > 0))
                    {
                        // Child_ attributes from the row's own foreign keys go on the copy, and
                        // also on a new holder unless the holder is the root.
                        AddFKAttributes(false, FKKeys, root.OwnerDocument, nd1, tr);
                        if ((endParentNd.Name != "HL7") && ItIsForeignKeyProblem)
                            AddFKAttributes(false, FKKeys, root.OwnerDocument, endParentNd, tr);
                    }
#endregion

                    fieldNode = nd1.ChildNodes[rule.SequenceNum - 1];
                    if (fieldNode != null)
                    {
                        // Apostrophes are stored as "&apos;" and turned back into "'" by
                        // ConvertFromXMLFormat when the text is built.
                        fieldNode.InnerText = TextToLoad.Replace("'","&apos;");
                        // An empty value falls back to the first instance's field, which is the
                        // template's default.
                        if (fieldNode.InnerText == "")
                        {
                            fieldNode.InnerText = overrideNd.ChildNodes[rule.SequenceNum - 1].InnerText;
                        }
                    }
                }
                else
                {
#region R&D 12/09/2013: FillFKAttributes
                    // R&D 06/30/2014 
                    if ((fieldNode.ParentNode.ParentNode.Name != "HL7")) // Set PK Attribute to ancestor only if needed!
                    {
                        // On the first write into this instance, the segment is linked to its
                        // alias by a new GUID when the alias has no Parent attribute yet, and a
                        // nested alias is also tied to the outer alias's Parent value. Otherwise
                        // the segment takes the existing value as its Child.
                        string parent = FindParentAttribute(fieldNode.ParentNode.ParentNode);
                        if (parent == "")
                        {
                            string strGuid = Guid.NewGuid().ToString();
                            AddAttribute(root.OwnerDocument, "Parent", strGuid, fieldNode.ParentNode.ParentNode);
                            AddAttribute(root.OwnerDocument, "Child", strGuid, fieldNode.ParentNode);
                            if (rule.Alias.Contains("/")) //Alias contains nested alias - e.g. Responsible_Party/item so we should insert the root nest element with Child attribute
                            {
                                AddAttribute(root.OwnerDocument, "Child", fieldNode.ParentNode.ParentNode.ParentNode.Attributes["Parent"].Value, fieldNode.ParentNode.ParentNode);
                            }
                        }
                        else
                            AddAttribute(root.OwnerDocument, "Child", parent, fieldNode.ParentNode);
                    }

                    // here we add FK - PK attributes
                    if ((rule.Segment != "MSH") && (ParentKeys != null) && (ParentKeys.Count > 0))
                    {
                        // Key attributes are added only once, judged by the first key's attribute,
                        // so later fields of the same segment do not overwrite them.
                        if ((fieldNode.ParentNode.ParentNode.Attributes["Parent_" + ParentKeys[0].FK_TableName + "_" + ParentKeys[0].PK_field] == null) ||
                            (fieldNode.ParentNode.ParentNode.Attributes["Parent_" + ParentKeys[0].FK_TableName + "_" + ParentKeys[0].PK_field].Value == ""))
                        {
                            AddFKAttributes(false, ParentKeys, root.OwnerDocument, fieldNode.ParentNode, tr, true);
                        // R&D 10/02/2013: Needed for Status
                            if (fieldNode.ParentNode.ParentNode.Name != "HL7")
                            {
                                AddFKAttributes(false, ParentKeys, root.OwnerDocument, fieldNode.ParentNode.ParentNode, tr, true);
                                AddFKAttributes(true, ParentKeys, root.OwnerDocument, fieldNode.ParentNode.ParentNode, tr);
                            }                            
                        }
                    }
                    if ((FKKeys != null) && (FKKeys.Count > 0))
                    {
                        if ((fieldNode.ParentNode.Attributes["Child_" + FKKeys[0].FK_TableName + "_" + FKKeys[0].FK_field] == null) ||
                            (fieldNode.ParentNode.Attributes["Child_" + FKKeys[0].FK_TableName + "_" + FKKeys[0].FK_field].Value == ""))
                        {
                            AddFKAttributes(false, FKKeys, root.OwnerDocument, fieldNode.ParentNode, tr, true);
                            if (fieldNode.ParentNode.ParentNode.Name != "HL7")
                                AddFKAttributes(false, FKKeys, root.OwnerDocument, fieldNode.ParentNode.ParentNode, tr, true);
                        }
                    }
#endregion
                    
                    // Writes into the last instance, which in this branch is the instance that was
                    // just checked.
                    fieldNode = nodes[nodes.Count - 1].ChildNodes[rule.SequenceNum - 1];


                    // Apostrophes are handled as for a new copy; for MSH this writes over the
                    // value FillMSHSegmentFromConfig put there.
                    fieldNode.InnerText = TextToLoad.Replace("'","&apos;");
                    
                    if (fieldNode.InnerText == "")
                    {
                        fieldNode.InnerText = overrideNd.ChildNodes[rule.SequenceNum - 1].InnerText;
                    }
                    
                }
            }
        }

 #region R&D 12/09/2013: FillFKAttributes      
        /// <summary>
        /// Adds one attribute per key to toNode: "Parent_{FK_TableName}_{PK_field}" with the row's
        /// PK value, or "Child_{FK_TableName}_{FK_field}" with its FK value. With AddParentAsChild,
        /// a child attribute whose FK value is empty takes the PK value instead. Example: a child
        /// key for table T on field PID with row value "7" gives Child_T_PID="7". tr must not be
        /// null when FKeys has entries.
        /// </summary>
        void AddFKAttributes(bool IsParent, List<ForeignKey> FKeys, XmlDocument doc, XmlNode toNode, ProceedTableRow tr, bool AddParentAsChild = false)
        {
            string val ="";
            foreach (ForeignKey key in FKeys)
            {
                foreach (ProceedTableColumn cl in tr.ProceededColumns)
                {
                    if ((IsParent && cl.ColumnInfo.ColumnName == key.PK_field) ||
                        (!IsParent && cl.ColumnInfo.ColumnName == key.FK_field))
                        {
                            val = cl.ColumnValue;
                            break;
                        }
                }
                if (val == "" && !IsParent && AddParentAsChild)
                {
                   foreach (ProceedTableColumn cl in tr.ProceededColumns)
                   {
                        if (cl.ColumnInfo.ColumnName == key.PK_field)
                        {
                            val = cl.ColumnValue;
                            break;
                        }
                   }
                }
                AddAttribute(doc, IsParent ? "Parent_" + key.FK_TableName + "_" + key.PK_field : "Child_" + key.FK_TableName + "_" + key.FK_field, val, toNode);
            }
        }

#endregion
        /// <summary>
        /// Builds the text message from XML.
        /// </summary>
        /// <param name="msgXML">The msgXML.</param>
        /// <param name="ErrMess">The error message.</param>
        /// <returns>built message.</returns>
        private string BuildTextMessageFromXML(XmlDocument msgXML, List<string> segNames, ref string ErrMess)
        {
            // Walks the document element's children in document order; alias elements contribute
            // only the segments inside them.
            StringBuilder sb = new StringBuilder(); 
            if (msgXML.DocumentElement != null && msgXML.DocumentElement.ChildNodes != null)
            {
                foreach (XmlNode msgNode in msgXML.DocumentElement.ChildNodes)
                    AddSegmentToMessage(msgNode, segNames, sb);
            }
            return sb.ToString();
        }

        private void AddSegmentToMessage(XmlNode node, List<string> segNames, StringBuilder build)
        {
            string identationLine = "";
            // Example: a segment PID with the fields "1", "" and "X^Y" gives "PID|1||X^Y|"
            // followed by the separator; every field ends with '|', including the last.
            if (segNames.Contains(node.Name))   // if name is segment name
            {
                build.Append(identationLine + node.Name + "|");

                foreach (XmlNode nod in node.ChildNodes)
                {
                    
                    // The field text is decoded, so the "&amp;" written between subcomponents
                    // becomes "&".
                    build.Append(ConvertFromXMLFormat(nod.InnerText) + "|");
                }

                build.Append(_SegmentSeparator); // вынесено как свойство класса, так как время от времени требуется менять разделительный символ (наоиространное \r)
            }
            else
                foreach (XmlNode nod in node.ChildNodes)
                    AddSegmentToMessage(nod, segNames, build);
        }

        /// <summary>
        /// Loads the message XML to the memory.
        /// </summary>
        /// <param name="MsgXML">The string to load.</param>
        /// <param name="ErrMess">The error message.</param>
        /// <returns>loaded XML document.</returns>
        private XmlDocument LoadMsgXML(string MsgXML, ref string ErrMess)
        {
            try
            {
                XmlDocument sourceXmlMessageDocument = new XmlDocument();
                // With no resolver, external resources such as a DTD are not fetched while
                // parsing.
                sourceXmlMessageDocument.XmlResolver = null;
                sourceXmlMessageDocument.LoadXml(MsgXML);
                return sourceXmlMessageDocument;
            }
            catch (Exception excp)
            {
                // Appends to ErrMess rather than replacing it, and returns null so callers can
                // test for failure without catching.
                ErrMess += System.Environment.NewLine + "Message XML is not valid: " + excp.Message;
                return null;
            }
        }
    }
}
