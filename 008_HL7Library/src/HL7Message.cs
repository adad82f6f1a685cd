using System;
using System.Text;
using IHL7;
using System.Collections.Generic;

namespace HL7Library
{
    /// <summary>
    /// Represents data which are contained in HL7 message.
    /// Implements <see cref="IHL7.IMessage"/> interface.
    /// </summary>
    /// <remarks>
    /// Each instance of this class represents only one message,
    /// you need to create new <see cref="HL7Message"/> object for each new message.
    /// You can read and write HL7 version 2.5 messages using this class.
    /// </remarks>
    public class HL7Message : IMessage
    {
        private HL7Structure _messageStructure;
        private string _MyEventType;
        private HL7MessageStructure _message;
        private int _CurrentSegmentIndex;
        private List<HL7Segment> _allSegments = new List<HL7Segment>();
        private string _SegmentSeparator;

        /// <summary>
        /// Generate a new message by the definition of an HL7 message structure.
        /// </summary>
        /// <param name="messageStructure">message structure definition</param>
		/// <param name="SegmentSeparator">segment separator</param>
        public HL7Message(HL7Structure messageStructure, String SegmentSeparator)
        {
            _messageStructure = messageStructure;
            _SegmentSeparator = SegmentSeparator;
        }

        /// <summary>
        /// Message structure. Definition of expected messages.
        /// Read from the msgRules.xml file.
        /// </summary>
        public IFlavor MessageStructure
        {
            get
            {
                return _messageStructure;
            }
        }

        /// <summary>
        /// Determine debug mode.
        /// </summary>
        public bool Debug
        {
            get;
            set;
        }

        /// <summary>
        /// Event type. Defines HL7 messages.
        /// </summary>
        public string MyEventType
        {
            get
            {
                return _MyEventType;
            }
        }

        private String FieldSeparator = "|";
        private String ComponentSeparator = "^";
        private String RepetitionSeparator = "~";
        private String SubComponentSeparator = "&";
        private String EscapeSeparator = "\\";
        
        /// <summary>
        /// Reads message from string. Separators are found in MSH segment.
        /// </summary>
        /// <param name="messageText">HL7 message in string</param>
        public void Read(String messageText)
        {
            _MyEventType = FindMessageTypeAndSeparators(messageText);
            
            // The event type is usually two or three components of MSH-9, for example
            // "ADT^A01^ADT_A01". When there is more than one separator, the last component is
            // dropped, giving "ADT^A01".
            int Pos = _MyEventType.IndexOf(ComponentSeparator);
            int PosLast = _MyEventType.LastIndexOf(ComponentSeparator);
            if (Pos != PosLast)
            {
                _MyEventType = _MyEventType.Substring(0, PosLast);
            }

            // Separators are removed to form the lookup key, so "ADT^A01" becomes "ADTA01".
            string sEventType = _MyEventType.Replace(ComponentSeparator, "");
            HL7MessageStructure msgStruct = _messageStructure.FindMessageStructureByEventType(sEventType);
            
            // If the rules file has an error entry for this event type, that error is thrown
            // instead of the missing-definition one.
            if (msgStruct == null)
            {
                string res = _messageStructure.FindMessageErrorByEventType(sEventType);
                if (res != "")
                {
                    throw new ReadException("Event type " + sEventType + "." + res, 8457, 0);
                }
                throw new ReadException("Event type "+sEventType+". Structure definition is not defined in msgRules file", 8452, 0);
            }
          
            //msgRules keeps structure of file
            if (msgStruct.MyErrors != null && msgStruct.MyErrors != "")
            {
                throw new ReadException(msgStruct.MyErrors, 8457, 0);
            }

            // MyEventType returns the same field as _MyEventType, so this key matches the
            // sEventType used for the lookup.
            _message = new HL7MessageStructure(MyEventType.Replace(ComponentSeparator, ""));
            _allSegments.Clear();
            ParseMessage(messageText, msgStruct);

        }

        /// <summary>
        /// Getting message as string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder msg = new StringBuilder();
            foreach (HL7Segment seg in _allSegments)
            {
                seg.WriteMe(msg, FieldSeparator);
            }
            return msg.ToString();
        }

        private string FixMessageTextFromGUIOrFile(string MessText)
        {
            // CRLF is collapsed to CR first, so the loop below only has to handle one line-break
            // character.
            string msg = MessText.Replace("\r\n", "\r");
            StringBuilder sRes = new StringBuilder();
            for (int i = 0; i < msg.Length; i++)
            {
                // Runs of CR become a single CR, and a CR in the last position is dropped here.
                // The check below then adds exactly one CR back at the end.
                if (msg[i] == '\r')
                {
                    //add next only if next item is not separator
                    if (i < msg.Length - 1 && msg[i + 1] != '\r')
                        sRes.Append('\r');
                }
                else sRes.Append(msg[i]);
            }

            msg = sRes.ToString();
            //add separator if lacks
            if (msg.Length > 0 && msg[msg.Length - 1] != '\r')
                msg += "\r";
            // Bare CRs are mapped to the configured segment separator, so the text splits the same
            // way as in ParseMessage.
            if (_SegmentSeparator != "\r")
                msg = msg.Replace("\r", _SegmentSeparator);
            return msg;
        }

        /// <summary>
        /// Reads message from byte array. For ActiveX interface.
        /// </summary>
        /// <param name="data">array of bytes</param>
        /// <param name="length">length of the array</param>
        public unsafe void Read(byte* data, int length)
        {
            // The bytes are widened one by one as signed bytes, with no code-page decoding. The
            // length must not exceed the buffer behind the pointer.
            string MessageText = new string((sbyte*)data, 0, length);
            Read(FixMessageTextFromGUIOrFile(MessageText));

        }

        /// <summary>
        /// Move pointer to first segment of the message. 
        /// </summary>
        /// <returns>name of the first segment</returns>
        public string ReadFirstSegm()
        {
            _CurrentSegmentIndex = 0;
            return GetCurrentSegmentName();
        }

        /// <summary>
        /// Move pointer to next segment of the message. 
        /// </summary>
        /// <returns>name of the next segment</returns>
        public string ReadNextSegment()
        {
            _CurrentSegmentIndex++;
            return GetCurrentSegmentName();
        }

        /// <summary>
        /// Past the last segment the name is "", which is how ReadNextSegment signals the end.
        /// </summary>
        private string GetCurrentSegmentName()
        {
            if (_CurrentSegmentIndex < _allSegments.Count)
                return (_allSegments[_CurrentSegmentIndex] as HL7Segment).Name;
            return "";
        }
        /// <summary>
        /// Return i-th field of current segment.
        /// </summary>
        /// <param name="i">Order number of the field in current segment.</param>
        /// <returns></returns>
        public string ReadFieldValue(int i)
        {
            // MSH-1 is the field separator itself and is not stored as a field, so MSH field i
            // sits at index i-2. Other segments use i-1.
            HL7Segment seg = _allSegments[_CurrentSegmentIndex] as HL7Segment;
            if (seg.Name == "MSH")
                return seg.HL7Fields[i - 2].Value;

            return seg.HL7Fields[i - 1].Value;
        }

        /// <summary>
        /// Return value of n-th component of i-th field in current segment.
        /// </summary>
        /// <param name="FieldNum">Field number in current segment.</param>
        /// <param name="RepNum">Number of repetition.</param>
        /// <param name="CompNum">Number of component.</param>
        /// <param name="StructOnly"></param>
        /// <returns></returns>
        public string ReadComponentValue(int FieldNum, int RepNum, int CompNum, int StructOnly)
        {
            // Empty repetitions and components keep their place, so the second component of
            // "A^^C" is "".
            String[] vals = ReadFieldValue(FieldNum).Split(new string[] { RepetitionSeparator }, StringSplitOptions.None);
            // RepNum and CompNum are 1-based. Zero or a negative value makes the index -1 or
            // lower.
            if (RepNum <= vals.Length)
            {
                string[] subvals = vals[RepNum - 1].Split(new string[] { ComponentSeparator }, StringSplitOptions.None);
                if (CompNum <= subvals.Length)
                    return subvals[CompNum - 1];
            }
            return "";
        }

        /// <summary>
        /// After creating empty message from MessageStructure, you can insert segments, fields, component step by step. 
        /// </summary>
        /// <param name="newSegment">Name of the segment.</param>
        public void InsertSegment(string newSegment)
        {
            HL7Segment seg = new HL7Segment(newSegment);

            _allSegments.Add(seg);
            // The new segment becomes the current one, so the Put methods that follow write into
            // it.
            _CurrentSegmentIndex = _allSegments.Count - 1;
        }

        /// <summary>
        /// After creating empty message and adding new segment, you can insert fields.
        /// </summary>
        /// <param name="newField">Value of next field.</param>
        /// <param name="fieldNumber">Number of field in current segment.</param>
        /// <param name="StructOnly"></param>
        public void PutField(string newField, int fieldNumber, int StructOnly)
        {
            HL7Segment seg = _allSegments[_CurrentSegmentIndex] as HL7Segment;

            AddFieldsIfNeed(seg, fieldNumber);
            // The MSH shift only applies when the first field is not the FieldSeparator
            // placeholder that AddFieldsIfNeed may create.
            int ind = (seg.Name == "MSH" && !seg.HL7Fields[0].Name.Contains("Separator")) ? fieldNumber - 2 : fieldNumber - 1;
            seg.HL7Fields[ind].Value = newField;
        }

        private void AddFieldsIfNeed(HL7Segment seg, int fieldNumber)
        {
            int CurFieldsCount = seg.HL7Fields.Count;
            // Field 1 of MSH has no rule entry, so rule indexes are shifted down by one. The slot
            // that would fall at index -1 is named FieldSeparator.
            int MSHChange = (seg.Name == "MSH") ? -1 : 0;
            //add empty fields if needed
            if (CurFieldsCount < fieldNumber)
            {
                HL7Segment msgseg = _messageStructure.GetSegment(seg.Name) as HL7Segment;
                // After this loop the segment holds fieldNumber fields. For an MSH built from the
                // rules, that is one slot more than the -2 index uses.
                int fieldsToAdd = fieldNumber - seg.HL7Fields.Count;
                for (var i = 0; i < fieldsToAdd; i++)
                {
                    string name = "";
                    string type = "";
                    // If no rule segment exists, the fields are added without a name or type.
                    if (msgseg != null)
                    {
                        if (CurFieldsCount + i + MSHChange >= 0)
                        {
                            name =  msgseg.HL7Fields[CurFieldsCount + i + MSHChange].Name;
                            type = msgseg.HL7Fields[CurFieldsCount + i + MSHChange].Type;
                        }
                        else
                        {
                            name = "FieldSeparator";
                            type = "ST";
                        }
                    }
                    seg.HL7Fields.Add(new HL7Field(name, type));
                }
            }
        }

        /// <summary>
        /// After creating empty message and adding new segment, you can insert fields and components.
        /// </summary>
        /// <param name="newComponent">Value of next component.</param>
        /// <param name="fieldNumber">Number of field in current segment.</param>
        /// <param name="StructOnly"></param>
        public void PutComponent(string newComponent, int fieldNumber, int StructOnly)
        {
            HL7Segment seg = _allSegments[_CurrentSegmentIndex] as HL7Segment;

            AddFieldsIfNeed(seg, fieldNumber);
            int ind = (seg.Name == "MSH" && !seg.HL7Fields[0].Name.Contains("Separator")) ? fieldNumber - 2 : fieldNumber - 1;
            seg.HL7Fields[ind].Value = newComponent;
        }

        /// <summary>
        /// Adds new repetition of component to existing field.
        /// </summary>
        /// <param name="newComponent">Value of component.</param>
        /// <param name="fieldNumber">Number of field in current segment.</param>
        /// <param name="repNumber">Number of component repetion to add.</param>
        public void PutComponentN(string newComponent, int fieldNumber, int repNumber)
        {
            HL7Segment seg = _allSegments[_CurrentSegmentIndex] as HL7Segment;

            AddFieldsIfNeed(seg, fieldNumber);
            
            int ind = (seg.Name == "MSH" && !seg.HL7Fields[0].Name.Contains("Separator")) ? fieldNumber - 2 : fieldNumber - 1;
            string value = seg.HL7Fields[ind].Value;

            // This counts the existing component separators in the stored value. For example,
            // "A^B^C" gives 2.
            int ComponentCurInField = 0;
            int pos = value.IndexOf(ComponentSeparator);
            while (pos >= 0)
            {
                ComponentCurInField+=1;
                value = value.Substring(pos + 1);
                pos = value.IndexOf(ComponentSeparator);
            }
            
            // Separators are appended until the count reaches repNumber, and then the value goes
            // after them, into the same field as the read above.
            if (repNumber > ComponentCurInField)
            {
                int separatorsToAdd = repNumber - ComponentCurInField;
                for (int i = 0; i < separatorsToAdd; i++)
                {
                    seg.HL7Fields[ind].Value = seg.HL7Fields[ind].Value + ComponentSeparator;
                }
            }
            seg.HL7Fields[ind].Value = seg.HL7Fields[ind].Value + newComponent;
        }

        /// <summary>
        /// Return event type of message. If the message was not read yet, it is read from its own text first.
        /// </summary>
        /// <returns></returns>
        public string GetMessageType()
        {
            // A message that was built with the Put methods is parsed from its own text the first
            // time this is called.
            if (_message == null)
                Read(this.ToString());
            return _MyEventType;
        }

        /// <summary>
        /// Writes message to byte array. For ActiveX interface.
        /// </summary>
        /// <param name="data">pointer to data</param>
        /// <param name="length">length of new message string</param>
        /// <returns>length of message</returns>
        public unsafe int WriteHL7Message(byte* data, int length)
        {
            string resMess = ToString();

            // The array allocated here is replaced by GetBytes. The copy stops at the smaller of
            // the two lengths, but the full byte count is always returned, so callers can detect
            // truncation.
            byte[] converted = new byte[length];
            converted = Encoding.Default.GetBytes(resMess);

            for (int i = 0; i < length && i < converted.Length; i++)
            {
                data[i] = converted[i];
            }
            return converted.Length;
        }

        /// <summary>
        /// Writes XML to byte array. For ActiveX interface.
        /// </summary>
        /// <param name="data">pointer to data</param>
        /// <param name="length">length of XML string</param>
        /// <returns>always 0</returns>
        public unsafe int WriteXML(byte* data, int length)
        {
            return 0;
        }

        /// <summary>
        /// Writes XML of message data. For ActiveX interface.
        /// </summary>
        /// <returns>XML in string format</returns>
        public string WriteXML()
        {
            // Same lazy parse as GetMessageType, so the XML reflects a message built by hand.
            if (_message == null)
                Read(this.ToString());
            
            return _message.GetMyXML();
        }

        /// <summary>
        /// Writes XML of message structure. For ActiveX interface.
        /// </summary>
        /// <param name="EvType">Event type</param>
        /// <returns>XML of message structure in string format</returns>
        public String WriteMessageStructureToXML(string EvType)
        {
            try
            {
                return _messageStructure.GetMyXML(EvType);
            }
            catch (Exception e)
            {
                // Only the message text of the inner exception is kept. Its type and stack trace
                // are lost.
                throw new Exception("Error on writing message structure to XML: " + e.Message);
            }
        }
        #region privat_methods 

        /// <summary>
        /// Parse message, using existing segment.
        /// </summary>
        /// <param name="InputMessText">message in string</param>
        /// <param name="messStruct">MessageStructure</param>
        private bool ParseMessage(String InputMessText, HL7MessageStructure messStruct)
        {
            String MessageText = InputMessText;
            if (_SegmentSeparator != "\r")
                MessageText = MessageText.Replace("\r", _SegmentSeparator);


            // Splitting text that ends with a separator leaves an empty last item. The loops skip
            // empty items, and the completeness check expects SegmInd to be past the last segment
            // or on an empty item.
            string[] segments = MessageText.Split(new String[] { _SegmentSeparator }, StringSplitOptions.None);
            //correct fool: one field in segment bust delete at the end FieldSeparator
            for (int i = 0; i < segments.Length; i++)
            {
                // A segment of three or more characters with no field separator, such as "EVN",
                // gets one appended so it splits into a name plus fields.
                if (segments[i].IndexOf(FieldSeparator) == -1 && segments[i].Length > 3 - 1)
                    segments[i] += FieldSeparator;
            }

            int SegmInd;
	        bool WrongBefore;
            SegmInd = 0;
            bool ChildError = false;
            foreach (IHL7MessageEntity ent in messStruct.Entities)
            {
                if (ent.IsAlias)
                    ParseMessageAlias(ent as HL7Alias, segments, null, ref SegmInd, out WrongBefore);
                else
                    ParseMessageSegment(ent as HL7Segment, segments, null, ref SegmInd, out WrongBefore);

                // Stops at the first entity whose parsing reports a problem. The leftover-segment
                // check below then reports the error.
                if (WrongBefore)
                {
                    ChildError = true;
                    break;
                }
            }
            //all segments must be parsed - SegmInd must be past them or on an empty item
            if (SegmInd < segments.Length && segments[SegmInd] != "")
            { 
                if(ChildError)
                    throw new Exception("Segment " + segments[SegmInd - 1].Substring(0, 3) + " is not defined in msgRules file before segment " + segments[SegmInd].Substring(0, 3));
                else if (segments[SegmInd].Length >= 3)
                {
                    string SegNameBef = "";
                    if (SegmInd != 0) SegNameBef = segments[SegmInd - 1].Substring(0, 3);
                    throw new Exception("Segment " + segments[SegmInd].Substring(0, 3) + " is missing in message structure in msgRules file" + (SegNameBef == "" ? "" : " after " + SegNameBef+ " segment"));
                }
            }
            return true;
        }

        private void ParseMessageAlias(HL7Alias structAlias, String[] segments, IHL7MessageEntity parent,
                ref int SegmentsIndex, out bool WrongBefore)
        {
            WrongBefore = false;
            HL7Alias alias = new HL7Alias(structAlias.Name);
            alias.IndexPathInEventStructure = structAlias.IndexPathInEventStructure;
                
            foreach (IHL7MessageEntity ent in structAlias.Entities)
            {
                if (ent.IsAlias)
                    ParseMessageAlias(ent as HL7Alias, segments, alias, ref SegmentsIndex, out WrongBefore);
                else
                    if(ParseMessageSegment(ent as HL7Segment, segments, alias, ref SegmentsIndex, out WrongBefore))
                        alias.Filled = true;
            }
            // A group also counts as filled when one of its nested groups was filled, even if none
            // of its direct segments matched.
            if (!alias.Filled)
            {
                foreach (IHL7MessageEntity ent in alias.Entities)
                {
                    if (ent.IsAlias && ent.Filled)
                    {
                        alias.Filled = true;
                        break;
                    }
                }
            }
            if (alias.Filled)
            {
                AddEntity(alias, parent);
            }
            // If the next segment's name matches a direct segment of this group, the group is
            // parsed again. This is how repeating groups are read, with each pass adding a new
            // alias.
            if (SegmentsIndex < segments.Length && segments[SegmentsIndex] != "")
            {
                bool tm = false;
                string SegName = GetSegmentName(segments[SegmentsIndex]);
                foreach (IHL7MessageEntity ent in alias.Entities)
                {
                    if (!ent.IsAlias && SegName == ent.Name)
                    {
                        tm = true;
                        break;
                    }
                }
                if (tm)
                {
                    ParseMessageAlias(structAlias, segments, parent, ref SegmentsIndex, out WrongBefore);
                }
            }
        }

        void AddEntity(IHL7MessageEntity ent, IHL7MessageEntity parent)
        {
            if (parent == null)
                _message.AddEntity(ent);
            else parent.AddEntity(ent);
            
        }

        private bool ParseMessageSegment(HL7Segment structSegment, String[] segments, IHL7MessageEntity parent,
                ref int SegmentsIndex, out bool WrongBefore)
        {
            WrongBefore = false; 
            string name;
            bool found = false;
            for (int i = SegmentsIndex; i < segments.Length; i++)
            {
                if (segments[i] == "") continue;

                name = GetSegmentName(segments[i]);

                if (name != structSegment.Name)
                {
                    // The loop stops at the first segment with a different name. It returns true
                    // if at least one matching segment was consumed, which allows repeated
                    // segments.
                    if (found) return true;
                    else return false;
                }
                found = true;

                String[] items = segments[i].Split(new string[] { FieldSeparator }, StringSplitOptions.None);
                HL7Segment msgSegment = new HL7Segment(name);
                msgSegment.IndexPathInEventStructure = structSegment.IndexPathInEventStructure;
                int k = 0;
                for (int j = k; j < structSegment.HL7Fields.Count; j++)
                {
                    // items[0] is the segment name, so rule field j takes items[j+1]. Fields
                    // beyond what the message holds are not added, so the segment may have fewer
                    // fields than its rule.
                    if (j + 1 < items.Length)                   
                    {
                        HL7Field fld = structSegment.HL7Fields[j];
                        msgSegment.HL7Fields.Add(new HL7Field(fld.Name, fld.Type, items[j - k + 1], msgSegment.IndexPathInEventStructure + fld.IndexPathInEventStructure));
                    }
                }
                AddEntity(msgSegment, parent);
                _allSegments.Add(msgSegment);
                SegmentsIndex = i + 1;
				//if the parent alias contains only one segment,
				//other next segments couldn't be added to the alias
				//so exit from for cycle
                if (parent != null && parent is HL7Alias && 
                       (parent as HL7Alias).Entities.Count == 1 && ((parent as HL7Alias).Entities[0] is HL7Segment))
                    break;
            }
            return found;
        }

        private void GetSeparatorsFromMSH(string separators)
        {
            // Each call resets the defaults, so separators from a previous message never carry
            // over. Missing characters in MSH-2 keep the defaults.
            ComponentSeparator = "^";
            RepetitionSeparator = "~";
            SubComponentSeparator = "&";
            EscapeSeparator = "\\";
            // MSH-2 holds the component, repetition, escape and subcomponent characters in that
            // order, for example "^~\&".
            if (separators.Length > 0) ComponentSeparator = separators[0].ToString();
            if (separators.Length > 1) RepetitionSeparator = separators[1].ToString();
            if (separators.Length > 2) EscapeSeparator = separators[2].ToString();
            if (separators.Length > 3) SubComponentSeparator = separators[3].ToString();
        }

        /// <summary>
        /// Return message type of single message and read separators from its MSH segment.
        /// </summary>
        /// <param name="messageText">Message to read.</param>
        /// <returns>Message type.</returns>
        private String FindMessageTypeAndSeparators(String messageText)
        {
            string res = "";
            FieldSeparator = "|";
            if (GetSegmentName(messageText) == "MSH")
            {
                // The fourth non-space character is the field separator, for example '|' in
                // "MSH|^~\&".
                FieldSeparator = messageText.Replace(" ", "").Substring(3, 1);

                int pos = messageText.IndexOf('\r');
                if (pos < 0) pos = messageText.Length;
                string[] fld = (messageText.Substring(0, pos)).Split(new String[] { FieldSeparator }, StringSplitOptions.None);

                if (fld.Length > 1) GetSeparatorsFromMSH(fld[1]);

                // The split puts MSH-1 before fld[0], so fld[8] holds MSH-9, the message type.
                if (fld.Length > 8)
                {
                    res = fld[8];
                }
            }

            return res;
        }

        private string GetSegmentName(String Src)
        {
            // Texts of three characters or fewer give "", so a bare "MSH" is not recognised as a
            // header.
            if (Src.Length > 3)
                return Src.TrimStart(new Char[] { }).Substring(0, 3);
            return "";
        }
        #endregion
    }

}
