/*
 * Turns one structure line from the rules file into a tree of segment and alias entities, copying
 * segments it finds by name in the loaded segment definitions. ParseStructure splits the text into
 * bracketed portions and their positions through ParseBrackets, reads the plain text before the
 * first bracket, and then hands each portion to ProceedBracket. ProceedBracket recurses through
 * ParseBrackets, LoopBrackets, CheckForAlias and ProceedSegments. Each new entity gets an index
 * path built from its parent's path and that parent's current child count, so entities have to be
 * added in order. Undefined three-letter names are collected in MyErrors, and GetMyXML caches the
 * XML the first time it is built.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace HL7Library
{
    public class HL7MessageStructure
    {
        private string _EventType;
        /// <summary>
        /// Cached XML text, where an empty string means it has not been built yet. Entities added
        /// after the first GetMyXML call do not appear in the cached text.
        /// </summary>
        private string _MyXMLString;
        private List<IHL7MessageEntity> _entities = new List<IHL7MessageEntity>();
        private string _MyErrors;
        public string EventType
        {
            get { return _EventType; }
        }

        public List<IHL7MessageEntity> Entities
        {
            get { return _entities; }
        }

        public string MyErrors
        {
            get { return _MyErrors; }
            set { _MyErrors = value; }
        }

        public HL7MessageStructure(string pEventType)
        {
            _EventType = pEventType;
            _MyXMLString = "";
            _MyErrors = "";
        }

        /// <summary>
        /// MyErrors is not set here, so it starts as null. FindSegment appends to it, and string
        /// concatenation treats null as empty.
        /// </summary>
        public HL7MessageStructure(string pEventType, string MsgStructureText, List<HL7Segment> _allSegments)
        {
            _EventType = pEventType;
            _MyXMLString = "";
            ParseStructure(MsgStructureText, _allSegments);
        }

        /// <summary>
        /// Keeps the given list itself rather than copying it. HL7Structure uses this for event
        /// types that reuse another event's entities.
        /// </summary>
        public HL7MessageStructure(string pEventType, List<IHL7MessageEntity> pEntities, string pMyErrors)
        {
            _EventType = pEventType;
            _entities = pEntities;
            _MyXMLString = "";
            _MyErrors = pMyErrors;
        }

        private XmlDocument BuildMyXML()
        {
            XmlDocument xmlEvType = new XmlDocument();
            // Every top-level entity becomes a child of a single HL7 root element.
            XmlElement msg = (XmlElement)xmlEvType.AppendChild(xmlEvType.CreateElement("HL7"));
            foreach (IHL7MessageEntity ent in _entities)
            {
                msg.AppendChild(ent.GetMyXML(xmlEvType));
            }
            return xmlEvType;
        }

        public string GetMyXML()
        {
            if (_MyXMLString == "")
            {
                _MyXMLString = BuildMyXML().OuterXml;
            }
            return _MyXMLString;
        }

        public void AddEntity(IHL7MessageEntity ent)
        {
            _entities.Add(ent);
        }

        private void ParseStructure(string MsgStructureText, List<HL7Segment> _allSegments)
        {
            List<int> idxs;
            // Tabs become spaces so that the later splits on single spaces also separate names
            // written with tabs.
            string MessText = MsgStructureText.Replace('\t', ' ');
            List<string> brackets = ParseBrackets(MessText, out idxs);
            if (brackets.Count == 0)
            {
                ProceedSegments(MessText, null, _allSegments);
                return;
            }
            // Text before the first bracket is read as plain segments at the top level.
            if (idxs[0] > 0)
            {
                string s1 = MessText.Substring(0, idxs[0]-1);
                ProceedSegments(s1, null, _allSegments);
            }
            for (Int32 i1 = 0; i1 < brackets.Count; i1++)
            {  
                // Each portion is given the start of the next portion so it knows where its
                // trailing text ends; -1 marks the last portion.
                ProceedBracket(brackets[i1], idxs[i1],  i1 < brackets.Count - 1 ? idxs[i1 + 1] : -1, MessText, null, _allSegments);
            }
        }

        /// <summary>
        /// Collects the contents of successive top-level brackets together with their start
        /// positions in the original text. Example: "MSH [PID] {OBX}" gives "PID" at 5, then the
        /// text left over is " {OBX}", which gives "OBX" at 2 + 9 = 11.
        /// </summary>
        private List<string> ParseBrackets(string text, out List<int> partInBracketsIndexes)
        {
            List<string> partInBrackets = new List<string>();
            partInBracketsIndexes = new List<int>();
            try
            {
                string sLoc = Brackets.ExtractPortion(text);
                // The portion's position is the first occurrence of its text right after an
                // opening bracket, so the same text earlier in the line is skipped.
                int idx = PortionIndex(text, sLoc);
                string tempLine = text;
                while (sLoc != "")
                {
                    partInBrackets.Add(sLoc);
                    // text.Length - tempLine.Length is how much has been cut from the front, which
                    // turns a position in tempLine back into a position in the full text.
                    partInBracketsIndexes.Add(idx + (text.Length - tempLine.Length));
                    // Moves past the portion and its closing bracket.
                    tempLine = tempLine.Substring(idx + sLoc.Length + 1);
                    sLoc = Brackets.ExtractPortion(tempLine);
                    idx = PortionIndex(tempLine, sLoc);
                }
            }
            catch (Exception)
            {
                // Any exception raised while scanning is rethrown with the whole text in its
                // message. HL7Structure stores that message under the event type.
                throw new Exception("Bracket pair are not valid: " + text);
            }
            return partInBrackets;
        }

        /// <summary>
        /// Returns the first occurrence of portion that comes right after an opening bracket. For
        /// "PID [PID]", index 0 is rejected because nothing precedes it, and 5 is returned. An
        /// empty portion returns 0.
        /// </summary>
        private static int PortionIndex(string text, string portion)
        {
            int idx = text.IndexOf(portion);
            while (portion != "" && (idx < 1 || Brackets.FindBracketPairByStart(text.Substring(idx - 1, 1)) == null))
            {
                idx = text.IndexOf(portion, idx + 1);
            }
            return idx;
        }

        /// <summary>
        /// Handles one bracket portion. bracketIdx is where the portion's text starts in MessText,
        /// and nextBracketIdx is where the next sibling portion starts, or -1 for the last one. A
        /// portion of three characters is a single segment, and a longer one is parsed recursively.
        /// </summary>
        private void ProceedBracket(string bracketText, int bracketIdx, int nextBracketIdx, string MessText, IHL7MessageEntity parent, List<HL7Segment> _allSegments)
        {
            // left is the position just after the closing bracket; a portion "PID" starting at 5
            // gives 9.
            int left = bracketIdx + bracketText.Length + 1;
            string after = MessText.Substring(left);
            if (bracketText.Trim().Length == 3) //текст в круглых скобках - один сегмент (например (IVC)
            {
                HL7Segment tst = FindSegment(bracketText.Trim(), _allSegments, true);
                if (tst != null)
                {
                    // The definition is copied, so each place in the tree gets its own list of
                    // fields.
                    HL7Segment seg = new HL7Segment(tst);
                    if (parent == null)
                    {
                        // Top-level segments are numbered from the entity count before they are
                        // added, so the third top-level entity becomes Seg2.
                        seg.IndexPathInEventStructure = "Seg" + _entities.Count.ToString();
                    }
                    else
                    {
                        seg.IndexPathInEventStructure = parent.IndexPathInEventStructure + ":Seg" + parent.EntitiesCount.ToString();
                    }
                    Boolean toAdd = true;
                    if (after.Trim() != "")
                    {
                        List<int> idxs;
                        List<string> brackets = ParseBrackets(after.Trim(), out idxs);
                        // The trailing text is treated as a possible alias only when it does not
                        // start with another bracket. After trimming, a first bracket index above
                        // 1 means a word comes before that bracket.
                        if (brackets.Count == 0 || idxs[0] > 1)
                        {
                            //проверить не является ли текст алиасом
                            string Res = CheckForAlias(after.Trim(), _allSegments);
                            if (Res != "") //если текст - алиас, создать соответствующую сущность
                            {
                                // The segment goes inside the alias and not directly into the
                                // parent.
                                toAdd = false;
                                HL7Alias ali = new HL7Alias(Res);
                                ali.AddEntity(seg);
                                if (parent == null)
                                {
                                    ali.IndexPathInEventStructure = ali.Name;
                                    _entities.Add(ali);
                                }
                                else
                                {
                                    ali.IndexPathInEventStructure = parent.IndexPathInEventStructure + ":" + ali.Name;
                                    parent.AddEntity(ali);
                                }
                            }

                        }
                    }
                    if (toAdd)
                    {
                        if (parent == null)
                        {
                            _entities.Add(seg);
                        }
                        else
                        {
                            parent.AddEntity(seg);
                        }
                    }
                    // Plain segments after the last bracket follow this segment.
                    if (toAdd && nextBracketIdx == -1)
                    {
                        ProceedSegments(after, parent, _allSegments);
                    }
                }
                //здесь аналогичный процесс для текста для segment
                if (nextBracketIdx != -1)
                {
                    // Text between this bracket and the next sibling is read as plain segments.
                    // For "MSH [PID] EVN {OBX}", left is 9 and the next portion starts at 15, so
                    // the substring is " EVN ", which stops before the '{'.
                    ProceedSegments(MessText.Substring(left, nextBracketIdx - left - 1), parent, _allSegments);
                }
                return;
            }
            //Если в круглых скобках больше одного сегмента
            List<int> idxsLoc = new List<int>();
            // These are the portions nested inside this bracket's text, with positions relative to
            // that text.
            List<string> parts = ParseBrackets(bracketText, out idxsLoc);

            // Nothing follows the bracket, so its inner parts are attached straight to the current
            // parent; a bracket of plain segments is read below.
            if (after == "" && parts.Count > 0) //если после скобок нет текста
            {
                LoopBrackets(parts, idxsLoc, bracketText, parent, _allSegments);
                return;
            }
            IHL7MessageEntity parentLoc = parent;
            HL7Alias HA = null;
            // Only the text up to the next sibling bracket counts as this bracket's trailing text.
            if (nextBracketIdx != -1)
            {
                after = MessText.Substring(left, nextBracketIdx - left - 1);
            }
            Boolean reCall = true;
            if (after.Trim() != "")
            {
                //проверить не является ли текст алиасом
                string sName = CheckForAlias(after.Trim(), _allSegments);
                // A first word that is not a defined segment names an alias group for the
                // bracket's contents. That word is removed from the trailing text, and when it was
                // the whole of it, nothing is left to read afterwards.
                if (sName != "")
                {
                    HA = new HL7Alias(sName);
                    if (parent == null)
                    {
                        HA.IndexPathInEventStructure = HA.Name;
                    }
                    else
                    {
                        HA.IndexPathInEventStructure = parent.IndexPathInEventStructure + ":" + HA.Name;
                    }
                    if (sName != after.Trim())
                    {
                        after = after.Replace(sName, "");
                    }
                    else
                    {
                        reCall = false;
                    }
                }
            }
            if (HA != null)
            {
                if (parent == null)
                {
                    _entities.Add(HA);
                }
                else
                {
                    parent.AddEntity(HA);
                }
                // When there is an alias, the bracket's contents go under it.
                parentLoc = HA;
            }
            if (parts.Count > 0)
            {
                LoopBrackets(parts, idxsLoc, bracketText, parentLoc, _allSegments);
            }
            else
            {
                ProceedSegments(bracketText, parentLoc, _allSegments);
            }
            if (reCall == true)
            {
                // Trailing segments are siblings of the bracket, so they are added to the original
                // parent after the bracket's contents.
                ProceedSegments(after.Trim(), parent, _allSegments);
            }
        }

        /// <summary>
        /// Runs the same steps as ParseStructure, but over a bracket's inner text, and attaches the
        /// results to the given parent.
        /// </summary>
        private void LoopBrackets(List<string> partInBrackets, List<int> partInBracketsIndexes, string bracketText, IHL7MessageEntity parent, List<HL7Segment> _allSegments)
        {
            //проверяем текст до первых круглых скобок
            if (partInBracketsIndexes[0] > 0)
            {
                string s1 = bracketText.Substring(0, partInBracketsIndexes[0] - 1);
                ProceedSegments(s1, parent, _allSegments);
            }
            for (Int32 i1 = 0; i1 < partInBrackets.Count; i1++)
            {
                ProceedBracket(partInBrackets[i1], partInBracketsIndexes[i1], i1 < partInBrackets.Count - 1 ? partInBracketsIndexes[i1 + 1] : -1, bracketText, parent, _allSegments);
            }
        }

        /// <summary>
        /// Returns the first word of txt when, after one bracket pair is stripped, it is not a
        /// defined segment, and an empty string otherwise. With PID defined, "GROUP1 PID" gives
        /// "GROUP1" and "[PID] X" gives "". Passing false to FindSegment keeps these checks from
        /// logging errors.
        /// </summary>
        private string CheckForAlias(string txt, List<HL7Segment> _allSegments)
        {
            if (txt.Trim() == "")
            {
                return "";
            }
            string[] elements = txt.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (elements.Length > 0)
            {
                string SegName = Brackets.CheckForSegmentInBrackets(elements[0]);
                if (FindSegment(SegName, _allSegments, false) == null)
                {
                    return elements[0];
                }
            }
            return "";
        }

        /// <summary>
        /// Adds a copy of each defined segment among the words split on spaces, in order. Unknown
        /// words are skipped, and FindSegment records those that are three letters long.
        /// </summary>
        private void ProceedSegments(string txt, IHL7MessageEntity parent, List<HL7Segment> _allSegments)
        {
            if (txt.Trim() == "")
            {
                return;
            }

            string[] elements = txt.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (elements.Length > 0)
            {
                HL7Segment seg;
                for (Int32 i1 = 0; i1 < elements.Length; i1++)
                {
                    seg = FindSegment(elements[i1], _allSegments, true);
                    if (seg != null)
                    {
                        HL7Segment LocSeg = new HL7Segment(seg);
                        if (parent == null)
                        {
                            LocSeg.IndexPathInEventStructure = "Seg" + _entities.Count.ToString();
                            _entities.Add(LocSeg);
                        }
                        else
                        {
                            LocSeg.IndexPathInEventStructure = parent.IndexPathInEventStructure + ":Seg" + parent.EntitiesCount.ToString();
                            parent.AddEntity(LocSeg);
                        }
                        txt = txt.Substring(3);
                    }
                }
            }
        }

        /// <summary>
        /// A linear search for an exact name. JustSegment decides whether a missing three-letter
        /// name is logged, so the alias checks in CheckForAlias add no errors.
        /// </summary>
        private HL7Segment FindSegment(string name, List<HL7Segment> _allSegments, Boolean JustSegment)
        {
            foreach (HL7Segment seg in _allSegments)
            {
                if (seg.Name == name)
                {
                    return seg;
                }
            }
            if (JustSegment && name.Length == 3)
            {
                _MyErrors = _MyErrors + " Segment " + name + " is not defined in SegDefs file";
            }
            return null;
        }

    }
}
