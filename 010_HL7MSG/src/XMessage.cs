/*
 * Converts messages between pipe-delimited HL7 text and an XML V2 form, and renders a wrapped
 * message as text. The rules constructor loads a flavor plus message, segment and type
 * definitions. XMLV2HL7 walks the XML tree through ProcessSegmentNode, ProcessFieldNode and
 * ProcessCompositeFieldNode to rebuild segment text, then hands it to a message created by the
 * flavor. HL7XMLV2 goes the other way, starting from the library's own XML and passing through
 * InsertSegmentNode and the field builders. The separator fields and MsgType are instance state
 * shared by both directions: ProcessMSH resets and overwrites the separators, and HL7XMLV2 reads
 * whatever values are current.
 */
using System;
using System.Collections.Generic;
using System.Text;
using HL7Library;
using IHL7;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;

namespace HL7MSG
{
    public class XMessage
    {
        /// <summary>
        /// Set only by the rules constructor, as are the parsers; every instance method except
        /// ToString relies on them.
        /// </summary>
        private IFlavor _flavor;
        private MessagesListParser _MessagesListParser;
        private SegmentsListParser _SegmentsListParser;
        private HL7TypesParser _HL7TypesParser;
        /// <summary>
        /// Set only by the message constructor and read only by ToString.
        /// </summary>
        private IMessage _msg;
        private int _MaxMessageLength;
        /// <summary>
        /// Overwritten by each conversion. XMLV2HL7 stores the root name without underscores for
        /// the list check and with '^' for MSH-9, while HL7XMLV2 stores the type joined by '_' for
        /// element names.
        /// </summary>
        private string MsgType, Hl7MsgType;
        private string _SegmentSeparator;
        /// <summary>
        /// Defaults for the standard encoding characters; ProcessMSH resets them for each XML
        /// message and then takes the values found in MSH.1 and MSH.2.
        /// </summary>
        private string FieldSeparator = "|";
        private string ComponentSeparator = "^";
        private string RepetitionSeparator = "~";
        private string SubComponentSeparator = "&";
        private string EscapeSeparator = "\\";

        public IFlavor Flavor
        {
            get { return _flavor; }
        }

        /// <summary>
        /// Wraps an existing message for ToString; no flavor or definition files are loaded.
        /// </summary>
        public XMessage(IMessage inMsg, int MaxMessageLength, string SegmentSeparator)
        {
            _msg = inMsg;
            _MaxMessageLength = MaxMessageLength;
            _SegmentSeparator = SegmentSeparator;
        }

        public XMessage(string MsgVersionPath, string MsgVersion, string PathToTypesXML, 
            string SegmentSeparator)
        {
            _flavor = FlavorFactory.CreateFlavor(MsgVersionPath, MsgVersion, SegmentSeparator);
            // A version without a leading dot gets one, so 2.5 selects the files msgRules.2.5 and
            // segDefs.2.5 under MsgVersionPath.
            string msgVersion2 = MsgVersion;
            if (msgVersion2.Substring(0, 1) != ".")
            {
                msgVersion2 = "." + msgVersion2;
            }
            string PathToMessagesRules = Path.Combine(MsgVersionPath, "msgRules" + msgVersion2);
            _MessagesListParser = new MessagesListParser(PathToMessagesRules);
            _MessagesListParser.ParseMessagesList();
            string PathToSegmentsDefinitions = Path.Combine(MsgVersionPath, "segDefs" + msgVersion2);
            _SegmentsListParser = new SegmentsListParser(PathToSegmentsDefinitions);
            _HL7TypesParser = new HL7TypesParser(PathToTypesXML);
            _SegmentSeparator = SegmentSeparator;
        }

        unsafe public override string ToString()
        {
            // The buffer is sized to the configured maximum. WriteHL7Message fills the pinned
            // buffer and returns how many bytes it wrote, and only that many bytes become the
            // string.
            Byte[] MsgBytes = new Byte[_MaxMessageLength];
            int ResLen;
            string ResStr = "";
            try
            {
                fixed (Byte* MsgBuffer = MsgBytes)
                {
                    ResLen = _msg.WriteHL7Message(MsgBuffer, MsgBytes.Length);
                    ResStr = new string((sbyte*)MsgBuffer, 0, ResLen);
                }
            }
            catch
            {
                // Any exception is swallowed and this fixed text is returned in place of the
                // message.
                ResStr = "WriteHL7Message failed. MaxMessageLength might be not enough";
            }
            return ResStr;
        }

        /// <summary>
        /// Normalizes message text taken from the GUI or a file
        /// and splits it into separate messages
        /// </summary>
        public static String[] FixMessageTextFromGUIOrFile(String MessText, String SegmentSeparator)
        {
            // TrimStart with an empty array removes leading white space, each "MSH " loses its
            // space, and CRLF pairs become single CRs.
            String MessText2 = MessText.TrimStart(new char[] { }).Replace("MSH ", "MSH").Replace("\r\n", "\r");
            String[] Ress = null;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // A CR is kept only when another character follows and that character is not a CR. So
            // a run of CRs collapses to one and a trailing CR is dropped: A, three CRs, B, CR
            // becomes A, CR, B.
            for (int ii = 0; ii < MessText2.Length; ii++)
            {
                if (MessText2[ii] == '\r')
                {
                    if (ii < ((MessText2.Length) - 1) && MessText2[ii + 1] != '\r')
                    {
                        sb.Append("\r");
                    }
                }
                else
                {
                    sb.Append(MessText2[ii]);
                }
            }
            MessText2 = sb.ToString();
            // Restores exactly one CR at the end, so the example above ends as A, CR, B, CR.
            if (MessText2.Length > 0 && MessText2[MessText2.Length - 1] != '\r')
            {
                MessText2 = MessText2 + '\r';
            }
            // Segments are normalised with CR and swapped to the configured separator only at the
            // end.
            if (SegmentSeparator != "\r")
            {
                MessText2 = MessText2.Replace("\r", SegmentSeparator);
            }
            // Empty input returns null. Otherwise the first four characters, such as MSH followed
            // by the field separator, mark each message start, so text holding two messages yields
            // two strings. Each gets its marker back because Split removes it, and at most 1000
            // pieces are produced, the last holding any remainder.
            if (MessText != string.Empty)
            {
                String StartChars = MessText2.Substring(0, 4);
                Ress = MessText2.Split(new string[] { StartChars },
                    1000, StringSplitOptions.RemoveEmptyEntries);
                for (int ii = 0; ii < Ress.Length; ii++)
                {
                    Ress[ii] = StartChars + Ress[ii];
                }
            }
            return Ress;
        }

        public IMessage XMLV2HL7(string XmlContent, bool IsPath)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver the document does not fetch external resources such as DTDs.
            doc.XmlResolver = null;
            if (IsPath)
            {
                string xmlfile = File.ReadAllText(XmlContent);
                doc.LoadXml(xmlfile);
            }
            else
            {
                // Inline text beginning with MSH is treated as pipe-delimited rather than XML, and
                // null is returned for it instead of a parse error.
                if (XmlContent.Length > 3 && XmlContent.Substring(0, 3) == "MSH")
                {
                    return null;
                }
                try
                {
                    doc.LoadXml(XmlContent);
                }
                catch (Exception ex)
                {
                    // Load errors are rethrown with an Invalid XML prefix and the parser's message
                    // only.
                    throw new Exception("Invalid XML: " + ex.Message);
                }
            }

            IMessage msg = _flavor.CreateMessage();
            XmlElement rootElement = doc.DocumentElement;
            // A root named ADT_A01 gives MsgType ADTA01, which is checked against the message
            // rules list, and Hl7MsgType ADT^A01, which is later written into MSH-9.
            MsgType = rootElement.Name.ToString().Replace("_", "");
            Hl7MsgType = rootElement.Name.ToString().Replace("_", "^");
            if (!_MessagesListParser.IsMessageInList(MsgType))
            {
                throw new Exception("Invalid message type " + rootElement.Name);
            }
            try
            {
                // Each top-level child is a segment or group; the whole text is assembled in
                // document order and read by the message in one call.
                System.Text.StringBuilder msgText = new StringBuilder();
                foreach (XmlNode nd in rootElement.ChildNodes)
                {
                    ProcessSegmentNode(nd, msgText);
                }
                msg.Read(msgText.ToString());
            }
            catch (Exception ex)
            {
                // Any failure from building or reading is rethrown as a plain Exception carrying
                // only its message text.
                throw new Exception(ex.Message);
            }
            return msg;
        }

        private void ProcessSegmentNode(XmlNode nd, StringBuilder msgText)
        {
            string[] st;
            string PrevFieldNum = "";
            int FieldsCounter = 1;
            string SegmentsName = nd.Name;
            // MSH is handled separately because its first two fields set the separators that
            // ProcessFieldNode uses for all segments after it.
            if (SegmentsName == "MSH")
            {
                ProcessMSH(nd, msgText);
                return;
            }
            st = nd.Name.Split(new char[] { '.' });
            // A name without a dot is a segment such as PID and must be in the segment
            // definitions. A dotted name such as ADT_A01.PATIENT is a group whose children are
            // processed recursively in order.
            if (!SegmentsName.Contains("."))
            {
                if (!_SegmentsListParser.IsSegmentInList(nd.Name))
                {
                    throw new Exception("Invalid segment " + nd.Name);
                }
                // Writes the segment name and the first field separator. Each field then appends
                // its own trailing separator, and the segment always ends with CR.
                msgText.Append(st[0] + FieldSeparator);
                foreach (XmlNode fd in nd.ChildNodes)
                {
                    // PrevFieldNum carries the last field number so repeated fields can be joined;
                    // FieldsCounter is the next field position to be written.
                    PrevFieldNum = ProcessFieldNode(fd, msgText, PrevFieldNum, ref FieldsCounter);
                }
                msgText.Append("\r");
            }
            else
            {
                foreach (XmlNode sd in nd.ChildNodes)
                {
                    ProcessSegmentNode(sd, msgText);
                }
            }
        }

        /// <summary>
        /// Pads up to the requested position: with FieldsCounter 2 and FieldIndex 5 it appends
        /// three separators and returns 5. An index at or below the counter adds nothing, and a
        /// non-numeric index makes Convert.ToInt32 throw.
        /// </summary>
        private int InsertEmptyEntries(StringBuilder msgText, string FieldIndex, int FieldsCounter,
            string EntrySeparator)
        {
            int CurFieldIndex = System.Convert.ToInt32(FieldIndex);
            if (CurFieldIndex > FieldsCounter)
            {
                for (int ii = 1; ii <= (CurFieldIndex - FieldsCounter); ii++)
                {
                    msgText.Append(EntrySeparator);
                }
            }
            return CurFieldIndex;
        }

        // affects on FieldsCounter
        private string ProcessFieldNode(XmlNode nd, StringBuilder msgText, string PrevFieldNum, ref int FieldsCounter)
        {
            // Field elements are named segment dot number, such as PID.3, and st[1] is the number.
            string[] st = nd.Name.Split(new char[] { '.' });
            // The same number as the previous element means a repetition. The trailing field
            // separator is swapped for the repetition separator, so PID.3 elements holding 123 and
            // 456 become 123~456, and the counter stays unchanged.
            if (st[1] == PrevFieldNum)
            {
                msgText.Remove(msgText.Length - 1, 1);
                msgText.Append(RepetitionSeparator);
            }
            else
            {
                // After PID| with counter 1, PID.3 appends two separators for the empty PID-1 and
                // PID-2, giving PID|||, and the counter becomes 4.
                FieldsCounter = InsertEmptyEntries(msgText, st[1], FieldsCounter, FieldSeparator) + 1;
            }
            // A lone text child is a simple value, and text mixed with other nodes keeps only its
            // text nodes. Anything else, including an empty element, is built from component
            // elements, so an empty element yields just a field separator.
            if (nd.ChildNodes.Count == 1 && nd.FirstChild.NodeType == XmlNodeType.Text)
            {
                msgText.Append(ConvertFromXMLFormat(nd.InnerText, 0) + FieldSeparator);
            }
            else if (nd.ChildNodes.Count > 1 && nd.FirstChild.NodeType == XmlNodeType.Text)
            {
                msgText.Append(ConvertFromXMLFormat(GetTextNodeWithEscapes(nd), 0) + FieldSeparator);
            }
            else
            {
                ProcessCompositeFieldNode(nd, msgText);
            }
            return st[1];
        }

        private string GetTextNodeWithEscapes(XmlNode nd)
        {
            // Concatenates only direct text children, dropping the text of any element children.
            string res = "";
            foreach (XmlNode kd in nd.ChildNodes)
            {
                if (kd.NodeType == XmlNodeType.Text)
                {
                    res += kd.InnerText;
                }
            }
            return res;
        }

        // ends with field separator
        private void ProcessCompositeFieldNode(XmlNode nd, StringBuilder msgText)
        {
            string[] st;
            // Holds the next component position. It is reused for subcomponents inside a component
            // and restored afterwards from CurFieldsCounter.
            int FieldsCounter1 = 1;

            foreach (XmlNode kd in nd.ChildNodes)
            {
                st = kd.Name.Split(new char[] { '.' });
                // Names such as CX.4 give the position after the dot, and missing positions are
                // padded with component separators.
                int CurFieldsCounter = InsertEmptyEntries(msgText, st[1], FieldsCounter1, ComponentSeparator);

                // Together with the padding, this places values correctly. After CX.1 holding a,
                // the counter is 2, so CX.4 holding b adds two padding separators plus this one,
                // giving a^^^b. A first element CX.3 holding c gets only padding, giving ^^c.
                if (FieldsCounter1 > 1)
                {
                    msgText.Append(ComponentSeparator);
                }
                if (kd.ChildNodes.Count == 1 && kd.FirstChild.NodeType == XmlNodeType.Text)
                {
                    msgText.Append(ConvertFromXMLFormat(kd.InnerText, 1));
                }
                else
                {
                    // A component with element children is split into subcomponents, padded and
                    // separated the same way with the subcomponent separator.
                    FieldsCounter1 = 1;
                    foreach (XmlNode ld in kd.ChildNodes)
                    {
                        string[] st2 = ld.Name.Split(new char[] { '.' });
                        int CurFieldsCounter2 = InsertEmptyEntries(msgText,
                            st2[1], FieldsCounter1, SubComponentSeparator);
                        if (FieldsCounter1 > 1)
                        {
                            msgText.Append(SubComponentSeparator);
                        }
                        if (ld.ChildNodes.Count == 1 && ld.FirstChild.NodeType == XmlNodeType.Text)
                        {
                            msgText.Append(ConvertFromXMLFormat(ld.InnerText, 2));
                        }
                        else
                        {
                            // A subcomponent with several or non-text children has its children's
                            // inner texts joined with spaces and trimmed.
                            string toAppend = "";
                            foreach (XmlNode mnd in ld.ChildNodes)
                            {
                                toAppend += mnd.InnerText + " ";
                            }

                            msgText.Append(ConvertFromXMLFormat(toAppend.Trim(), 2));
                        }
                        FieldsCounter1 = CurFieldsCounter2 + 1;
                    }
                }
                // Restores the component counter after the subcomponent loop reused the same
                // variable.
                FieldsCounter1 = CurFieldsCounter + 1;
            }
            msgText.Append(FieldSeparator);
        }

        // Level is 0 for a field, 1 for a component and 2 for a subcomponent.
        private string ConvertFromXMLFormat(string ToConvert, int Level)
        {
            // The XML reader has already decoded the entities. A separator that cannot be structure
            // at this level (the field separator anywhere, the component separator in a component,
            // the subcomponent separator in a subcomponent) is data and gets its HL7 escape, and
            // line breaks become spaces, since '\r' would end the segment.
            ToConvert = ToConvert.Replace(FieldSeparator, EscapeSeparator + "F" + EscapeSeparator);
            if (Level > 0)
            {
                ToConvert = ToConvert.Replace(ComponentSeparator, EscapeSeparator + "S" + EscapeSeparator);
            }
            if (Level > 1)
            {
                ToConvert = ToConvert.Replace(SubComponentSeparator, EscapeSeparator + "T" + EscapeSeparator);
            }
            return ToConvert.Replace("\n", " ").Replace("\r", " ");
        }

        // two fields are always resrved by MSH so the lowest field index is 2
        //ProcessMSH processes '|','^~\\&' cases of separators
        private void ProcessMSH(XmlNode nd, StringBuilder msgText)
        {
            string[] st;
            string PrevFieldNum = "";
            // Separators are reset for every message so values from an earlier MSH on this
            // instance do not carry over.
            FieldSeparator = "|";
            ComponentSeparator = "^";
            RepetitionSeparator = "~";
            SubComponentSeparator = "&";
            EscapeSeparator = "\\";
            if (nd.ChildNodes.Count > 0)
            {
                // The first child is taken as MSH.1 and its text becomes the field separator,
                // whatever the element is named.
                FieldSeparator = nd.ChildNodes[0].InnerText;
            }
            if (nd.ChildNodes.Count > 1)
            {
                // The second child holds the encoding characters in HL7 order: component,
                // repetition, escape, subcomponent. Any missing character keeps its default.
                string Separators = (nd.ChildNodes[1]).InnerText;
                if (Separators.Length > 0)
                {
                    ComponentSeparator = Separators[0].ToString();
                }
                if (Separators.Length > 1)
                {
                    RepetitionSeparator = Separators[1].ToString();
                }
                if (Separators.Length > 2)
                {
                    EscapeSeparator = Separators[2].ToString();
                }
                if (Separators.Length > 3)
                {
                    SubComponentSeparator = Separators[3].ToString();
                }

            }
            msgText.Append("MSH" + FieldSeparator);
            // MSH-1 is the separator just written, so the next value goes to position 2.
            int CurFieldCounter = 2;
            foreach (XmlNode fd in nd.ChildNodes)
            {
                st = fd.Name.Split(new char[] { '.' });
                // MSH.1 was already consumed as the field separator and is not written again.
                if (st[1] == "1")
                {
                    continue;
                }
                // MSH-9 comes from the root element name, not the XML content. After MSH.7 the
                // counter is 8, so one separator is added, then ADT^A01 and a separator follow,
                // and the counter jumps to 10.
                if (st[1] == "9")
                {
                    if (CurFieldCounter < 9)
                    {
                        for (int ii = 1; ii <= (9 - CurFieldCounter); ii++)
                        {
                            msgText.Append(FieldSeparator);
                        }
                    }
                    msgText.Append(Hl7MsgType + FieldSeparator);
                    CurFieldCounter = 10;
                    continue;
                }

                PrevFieldNum = ProcessFieldNode(fd, msgText, PrevFieldNum, ref CurFieldCounter);
            }
            msgText.Append("\r");
        }

        public byte[] ConvertMessageBufferToXML(byte[] msgBuffer)
        {
            try
            {
                IMessage msg = _flavor.CreateMessage();
                // The bytes are read as UTF-8 and normalised with the constructor's segment
                // separator; only the first message in the text is parsed.
                msg.Read(FixMessageTextFromGUIOrFile(new UTF8Encoding().GetString(msgBuffer), _SegmentSeparator)[0]);
                string ResString = HL7XMLV2(msg).OuterXml;
                return System.Text.Encoding.UTF8.GetBytes(ResString);
            }
            catch (Exception)
            {
                // On any failure the input buffer itself is returned, unconverted.
                return msgBuffer;
            }
        }

        public XmlDocument HL7XMLV2(IMessage msg)
        {
            XmlDocument V2Doc = new XmlDocument();
            XmlDocument HL7Doc = new XmlDocument();
            // A type ADT^A01 becomes the root element ADT_A01, and MsgType keeps this form for
            // group names and MSH-9.
            MsgType = msg.GetMessageType().Replace("^", "_");
            V2Doc.LoadXml("<" + MsgType + "></" + MsgType + ">");
            XmlNode V2RootNode = V2Doc.DocumentElement;
            // The library's own XML of the message is the source, and each of its top-level
            // children is a segment or group.
            HL7Doc.LoadXml(msg.WriteXML());
            foreach (XmlNode nd in HL7Doc.DocumentElement.ChildNodes)
            {
                InsertSegmentNode(V2Doc, V2RootNode, nd);
            }
            return V2Doc;
        }

        private void InsertSegmentNode(XmlDocument V2Xml, XmlNode parentNode, XmlNode segHL7Node)
        {
            XmlNode NewSegNode = null;
            // Names missing from the segment definitions are groups, written as MsgType, a dot and
            // the name, such as ADT_A01.PATIENT; ProcessSegmentNode recognises this form by the
            // dot.
            if (!_SegmentsListParser.IsSegmentInList(segHL7Node.Name))
            {
                NewSegNode = V2Xml.CreateNode(XmlNodeType.Element,
                    MsgType + "." + segHL7Node.Name, null);
                foreach (XmlNode chd in segHL7Node.ChildNodes)
                {
                    InsertSegmentNode(V2Xml, NewSegNode, chd);
                }
            }
            else
            {
                NewSegNode = V2Xml.CreateNode(XmlNodeType.Element,
                    segHL7Node.Name, null);
                // MSH gets its own builder because MSH.1 comes from the field separator and MSH-9
                // is rebuilt from the type.
                if (segHL7Node.Name == "MSH")
                {
                    InsertMSHFieldNodes(V2Xml, NewSegNode, segHL7Node);
                }
                else
                {
                    InsertFieldNodes(V2Xml, NewSegNode, segHL7Node);
                }
            }
            parentNode.AppendChild(NewSegNode);
        }

        private void InsertFieldNodes(XmlDocument V2Xml, XmlNode segNode, XmlNode segHL7Node)
        {
            // FieldCounter advances for every child, empty or not, so element names keep real
            // positions: an empty third child still makes the next one PID.4.
            int FieldCounter = 1;
            foreach (XmlNode chd in segHL7Node.ChildNodes)
            {
                if (chd.InnerText.Trim() != string.Empty)
                {
                    // Each repetition becomes its own element with the same name, the form
                    // ProcessFieldNode joins back with the repetition separator. Empty repetitions
                    // are dropped.
                    string[] RepSep = chd.InnerText.Split(new string[] { RepetitionSeparator },
                        StringSplitOptions.RemoveEmptyEntries);
                    for (int ii = 0; ii < RepSep.Length; ii++)
                    {
                        segNode.AppendChild(BuildFieldNode(V2Xml,
                            segNode.Name + "." + FieldCounter.ToString(), RepSep[ii],
                            chd.Attributes["type"].Value));
                    }
                }
                FieldCounter++;
            }
        }

        private XmlNode BuildFieldNode(XmlDocument V2Xml, string FieldName, string FieldText,
            string HL7FieldType)
        {
            XmlNode res = V2Xml.CreateNode(XmlNodeType.Element, FieldName, null);
            // MSH.2 holds the encoding characters themselves, so its text is copied raw instead of
            // being split into components.
            if (FieldName == "MSH.2")
            {
                res.InnerText = FieldText;
            }
            else
            {
                HL7Type ct = _HL7TypesParser.FindTypeByName(HL7FieldType);
                // A type missing from the types file leaves the element empty.
                if (ct != null)
                {
                    ct.ToXml(V2Xml, res, FieldText, ComponentSeparator, SubComponentSeparator);
                }
            }
            return res;
        }

        private void InsertMSHFieldNodes(XmlDocument V2Xml, XmlNode segNode, XmlNode segHL7Node)
        {
            // The library's MSH children are counted from MSH-2, because MSH.1 is built here from
            // the current field separator with type ST.
            int FieldCounter = 2;
            segNode.AppendChild(BuildFieldNode(V2Xml, "MSH.1", FieldSeparator, "ST"));
            foreach (XmlNode chd in segHL7Node.ChildNodes)
            {
                // Empty fields produce no element but still advance the counter; repetitions in
                // MSH fields are not split.
                if (chd.InnerText.Trim() != string.Empty)
                {
                    // Position 9 is rebuilt from MsgType instead of from the field text.
                    if (FieldCounter == 9)
                    {
                        segNode.AppendChild(CreateMessageTypeFieldNode(V2Xml));
                    }
                    else
                    {
                        segNode.AppendChild(BuildFieldNode(V2Xml,
                            segNode.Name + "." + FieldCounter.ToString(), chd.InnerText,
                            chd.Attributes["type"].Value));
                    }
                }
                FieldCounter++;
            }
        }

        private XmlNode CreateMessageTypeFieldNode(XmlDocument V2Xml)
        {
            XmlNode MessTypeNode = V2Xml.CreateNode(XmlNodeType.Element, "MSH.9", null);
            // MsgType ADT_A01 gives MSH.9 with MSG.1 ADT and MSG.2 A01. The type needs at least
            // two parts joined by '_', and any further parts are left out.
            string[] MshParts = MsgType.Split(new char[] { '_' });
            XmlNode MsgNode = V2Xml.CreateNode(XmlNodeType.Element, "MSG.1", null);
            MsgNode.InnerText = MshParts[0];
            MessTypeNode.AppendChild(MsgNode);
            MsgNode = V2Xml.CreateNode(XmlNodeType.Element, "MSG.2", null);
            MsgNode.InnerText = MshParts[1];
            MessTypeNode.AppendChild(MsgNode);
            return MessTypeNode;
        }
    }
}
