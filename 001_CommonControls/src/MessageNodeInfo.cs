/*
 * Holds the data kept in a tree node's Tag for one element of a message structure: running and
 * in-segment field numbers, segment number, index path, field type and value, and a MsgRule that
 * describes the mapping. The full constructor builds that MsgRule from its mapping arguments, and
 * the copy constructor rebuilds one from the source's rule. The parameterless constructor leaves
 * RuleInfo null, as the tree loader uses it for container nodes that carry only an index path.
 * Tooltip text is built from the rule, and GetMessageFieldNameFormatted turns tag-style field
 * names into hexadecimal pairs. SenderMessageNodeInfo keeps only the field numbers and type.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using HL7MAPPING;

namespace CommonControls
{
    public class MessageNodeInfo
    {
        /// <summary>
        /// Running field number across the whole loaded structure, unlike _FldIdx, which restarts
        /// in each segment.
        /// </summary>
        private int _totalFldIdx = 0;
        private int _SegIdx = 0;
        private int _FldIdx = 0; //in segment
        private string _fldType = "";
        private string _fldValue = "";
        private MsgRule _ruleInfo = null;
        private string _IndexPathInEventStructure = "";
        private string _SegmentsInAlias = "";//Field with specified Alias can be within other segments

        public int TotalFielldIndex
        {
            get
            {
                return _totalFldIdx;
            }
        }


        public int FielldIndex
        {
            get
            {
                return _FldIdx;
            }
        }
        public int SegmentIndex
        {
            get
            {
                return _SegIdx;
            }
            set
            {
                _SegIdx = value;
            }
        }

        public string FieldType
        {
            get
            {
                return _fldType;
            }
        }

        public string FieldValue
        {
            get
            {
                return _fldValue;
            }
        }

        public string IndexPathInEventStructure
        {
            get
            {
                return _IndexPathInEventStructure;
            }
            set
            {
                _IndexPathInEventStructure = value;
            }
        }

        public string SegmentsInAlias
        {
            get
            {
                return _SegmentsInAlias;
            }
            set
            {
                _SegmentsInAlias = value;
            }
        }
        public MsgRule RuleInfo
        {
            get
            {
                return _ruleInfo;
            }
        }



        public MessageNodeInfo()
        {
        }//End  of class constructor


        /// <summary>
        /// The argument order differs from MsgRule's: Alias, Segment, FldName, SeqNum, Component,
        /// Repetition, SubComp, TblName, TblField, EvType and Comment go to the rule, while the
        /// index, type and value arguments stay on this object.
        /// </summary>
        public MessageNodeInfo(int TotalFldIdx, int FldIdx, int SegIdx, string IndexPathInEventStructure, string FldType, string FldName, string Alias, string Segment
                                , string TblName, string TblField, string Comment, int SeqNum, int Component, int Repetition, int SubComp, string EvType, string FldValue)
        {
            _totalFldIdx = TotalFldIdx;
            _FldIdx = FldIdx;
            _SegIdx = SegIdx;
            _IndexPathInEventStructure = IndexPathInEventStructure;
            _fldType = FldType;

            _fldValue = FldValue;

            _ruleInfo = new MsgRule(Alias, Segment, FldName, SeqNum, Component, Repetition, SubComp, TblName, TblField, EvType, Comment);
        }//End of class constructor


        /// <summary>
        /// Builds a new MsgRule from the source rule's values rather than sharing the object;
        /// FromNode must have a non-null RuleInfo.
        /// </summary>
        public MessageNodeInfo(MessageNodeInfo FromNode)
        {
            _totalFldIdx = FromNode.TotalFielldIndex;
            _FldIdx = FromNode.FielldIndex;
            _SegIdx = FromNode.SegmentIndex;
            _IndexPathInEventStructure = FromNode.IndexPathInEventStructure;
            _fldType = FromNode.FieldType;
            _fldValue = FromNode.FieldValue;

            _ruleInfo = new MsgRule(FromNode.RuleInfo.Alias, FromNode.RuleInfo.Segment, FromNode.RuleInfo.MessageField, FromNode.RuleInfo.SequenceNum,
                          FromNode.RuleInfo.Component, FromNode.RuleInfo.Repetition, FromNode.RuleInfo.SubComponent, FromNode.RuleInfo.TableName,
                          FromNode.RuleInfo.TableField, FromNode.RuleInfo.EventType, FromNode.RuleInfo.Comment);
        }//End of class constructor


        /// <summary>
        /// Produces "Inbound rule: alias/segment/field -&gt; table|field", leaving out the alias
        /// and segment when they are empty and passing the alias and field through the tag
        /// formatting.
        /// </summary>
        private string BuildInputToolTip()
        {
            StringBuilder toolTipTextBuilder = new StringBuilder();
            toolTipTextBuilder.Append("Inbound rule: ");
            if (RuleInfo.Alias != "")
            {
                toolTipTextBuilder.Append(GetMessageFieldNameFormatted(RuleInfo.Alias)); toolTipTextBuilder.Append("/");
            }
            if (RuleInfo.Segment != "")
            {
                toolTipTextBuilder.Append(RuleInfo.Segment); toolTipTextBuilder.Append("/");
            }
            toolTipTextBuilder.Append(GetMessageFieldNameFormatted(RuleInfo.MessageField));
            toolTipTextBuilder.Append(" -> "); toolTipTextBuilder.Append(RuleInfo.TableName); toolTipTextBuilder.Append("|"); toolTipTextBuilder.Append(RuleInfo.TableField);
            string toolTipText = toolTipTextBuilder.ToString();
            return toolTipText;
        }//End of method 'BuildInputToolTip'


        /// <summary>
        /// Produces "Output rule: table|field -&gt; alias/segment/field"; only the alias is
        /// optional, the segment and its slash are always written, and no tag formatting is
        /// applied.
        /// </summary>
        private string BuildOutputToolTip()
        {
            StringBuilder toolTipTextBuilder = new StringBuilder();
            toolTipTextBuilder.Append("Output rule: ");
            toolTipTextBuilder.Append(RuleInfo.TableName); toolTipTextBuilder.Append("|"); toolTipTextBuilder.Append(RuleInfo.TableField);
            toolTipTextBuilder.Append(" -> ");
            if (RuleInfo.Alias != "")
            {
                toolTipTextBuilder.Append(RuleInfo.Alias);
                toolTipTextBuilder.Append("/");
            }
            toolTipTextBuilder.Append(RuleInfo.Segment);
            toolTipTextBuilder.Append("/");
            toolTipTextBuilder.Append(RuleInfo.MessageField);
            string toolTipText = toolTipTextBuilder.ToString();
            return toolTipText;
        }//End of method 'BuildOutputToolTip'


        /// <summary>
        /// ACK mappings always use the inbound layout whatever the direction; otherwise only the
        /// Inbound direction does.
        /// </summary>
        public string BuildToolTipText(bool IsACKMapping, RulesDirection CurrentDirection)
        {
            if (IsACKMapping || CurrentDirection == RulesDirection.Inbound)
                return BuildInputToolTip();
            else
                return BuildOutputToolTip();
        }//End of method 'BuildToolTipText'


        /// <summary>
        /// Returns names without "Tag_" unchanged. Otherwise, in each slash-separated part
        /// containing it, "Tag_" is removed and the rest is read as a decimal integer and written
        /// as eight hex digits in two groups of four: "Tag_1048592" is 0x00100010, so it becomes
        /// "(0010,0010)". Other parts are kept as they are, and a non-numeric remainder makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        public static string GetMessageFieldNameFormatted(string MessField)
        {
            if (MessField.Contains("Tag_") == false)
                return MessField;

            string outStr = "";
            int Tag;

            string[] parts = MessField.Split('/');
            for (int var = 0; var < parts.Length; var++)
            {
                if (var > 0)
                    outStr += "/";
                if (parts[var].Contains("Tag_"))
                {
                    Tag = Convert.ToInt32(parts[var].Replace("Tag_", ""));
                    string str = Tag.ToString("X8");

                    outStr += "(" + str.Substring(0, 4) + "," + str.Substring(4, 4) + ")";
                }
                else
                    outStr += parts[var];
            }
            return outStr;
        }//End of method 'GetMessageFieldNameFormatted'
    }//End of class 'MessageNodeInfo'


    /// <summary>
    /// Lighter node data that keeps only the running field number, the field number within its node
    /// and the field type.
    /// </summary>
    public class SenderMessageNodeInfo
    {
        private int _totalFldIdx = 0;
        private int _FldIdx = 0;              //the field number in the node
        private string _fldType = "";

        public int TotalFielldIndex
        {
            get
            {
                return _totalFldIdx;
            }
        }

        public int FielldIndex
        {
            get { return _FldIdx; }
        }

        public string FieldType
        {
            get { return _fldType; }
        }

        public SenderMessageNodeInfo(int TotalFldIdx, int FldIdx, string FldType, string FldName, string Alias, string Segment)
        {
            _totalFldIdx = TotalFldIdx;
            _FldIdx = FldIdx;
            _fldType = FldType;
        }

        public SenderMessageNodeInfo(SenderMessageNodeInfo FromNode)
        {
            _totalFldIdx = FromNode.TotalFielldIndex;
            _FldIdx = FromNode.FielldIndex;
            _fldType = FromNode.FieldType;
        } //End of 'SenderMessageNodeInfo' constructor
    }//End of class 'SenderMessageNodeInfo'
}//End of namespace CommonControls
