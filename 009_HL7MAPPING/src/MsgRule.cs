/*
 * Holds one mapping rule as a read-only record, with static helpers that compare two rules, order
 * them by message position and print one as a fixed-width text line. Position tests treat any
 * value below 1 as unset. IsEqual and CompareRules look at different fields, so two rules can sort
 * as equal yet not be equal.
 */
using System;
using System.Collections.Generic;

namespace HL7MAPPING
{
    /// <summary>
    /// One mapping rule: a message position (alias, segment, field, sequence number and optional
    /// component, repetition, subcomponent) joined to a table field. Unset positions are -1.
    /// </summary>
    public class MsgRule
    {
        /// <summary>
        /// Each field is set only by the constructor and read only through a getter, so a rule does
        /// not change after it is built.
        /// </summary>
        private string _Alias;
        public string Alias
        {
            get { return _Alias; }
        }

        private string _Segment;
        public string Segment
        {
            get { return _Segment; }
        }

        private string _MessageField;
        public string MessageField
        {
            get { return _MessageField; }
        }

        private int _SequenceNum;
        public int SequenceNum
        {
            get { return _SequenceNum; }
        }

        private int _Component;
        public int Component
        {
            get { return _Component; }
        }

        private int _Repetition;
        public int Repetition
        {
            get { return _Repetition; }
        }

        private int _SubComponent;
        public int SubComponent
        {
            get { return _SubComponent; }
        }

        private string _TableName;
        public string TableName
        {
            get { return _TableName; }
        }

        private string _TableField;
        public string TableField
        {
            get { return _TableField; }
        }

        private string _EventType;
        public string EventType
        {
            get { return _EventType; }
        }

        private string _Comment;
        public string Comment
        {
            get { return _Comment; }
        }

        /// <summary>
        /// Stores every argument as given, with no checks; null strings stay null.
        /// </summary>
        public MsgRule(string Alias, string Segment, string MessageField, int SequenceNum, int Component, int Repetition,
                       int SubComponent, string TableName, string TableField, string EventType, string Comment)
        {
            _Alias = Alias;
            _Segment = Segment;
            _MessageField = MessageField;
            _SequenceNum = SequenceNum;
            _Component = Component;
            _Repetition = Repetition;
            _SubComponent = SubComponent;
            _TableName = TableName;
            _TableField = TableField;
            _EventType = EventType;
            _Comment = Comment;
        }

        /// <summary>
        /// The rule of the message's root node: it has no segment and takes the whole message text.
        /// </summary>
        public bool IsEntireMessageRule()
        {
            // A null Segment is not equal to "", so such a rule never counts here; SequenceNum 0
            // and -1 both pass.
            return _Segment == "" && _SequenceNum < 1;
        }

        public static bool IsEqual(MsgRule a, MsgRule b)
        {
            // Two nulls are equal and one null is not; EventType and Comment are ignored.
            if (a == null || b == null) return a == b;
            return a.Alias == b.Alias && a.Segment == b.Segment && a.MessageField == b.MessageField &&
                   a.SequenceNum == b.SequenceNum && a.Component == b.Component && a.Repetition == b.Repetition &&
                   a.SubComponent == b.SubComponent && a.TableName == b.TableName && a.TableField == b.TableField;
        }

        /// <summary>
        /// Orders rules by message position, so the rules of one field lie side by side by
        /// repetition, component and subcomponent.
        /// </summary>
        public static int CompareRules(MsgRule a, MsgRule b)
        {
            // MessageField is not compared. Example: at the same alias, segment and SequenceNum 3,
            // repetition 1 component 2 sorts before repetition 2 component 1, and an unset -1
            // sorts before 0 or 1.
            int res = string.Compare(a.Alias, b.Alias, StringComparison.Ordinal);
            if (res == 0) res = string.Compare(a.Segment, b.Segment, StringComparison.Ordinal);
            if (res == 0) res = a.SequenceNum.CompareTo(b.SequenceNum);
            if (res == 0) res = a.Repetition.CompareTo(b.Repetition);
            if (res == 0) res = a.Component.CompareTo(b.Component);
            if (res == 0) res = a.SubComponent.CompareTo(b.SubComponent);
            return res;
        }

        public static string AddBlanksTo25(string Str, int Length)
        {
            // PadRight never cuts, so a longer string stays whole and shifts the later columns;
            // null becomes Length spaces.
            if (Str == null) Str = "";
            return Str.PadRight(Length);
        }

        public void SendToString(List<string> rels)
        {
            // With MessageField "PID.3", Repetition 2, Component 1 and SubComponent -1 the label
            // is "PID.3~2^1"; values of 0 and -1 are left out.
            string fld = _MessageField;
            if (_Repetition > 0) fld += "~" + _Repetition.ToString();
            if (_Component > 0) fld += "^" + _Component.ToString();
            if (_SubComponent > 0) fld += "&" + _SubComponent.ToString();
            // Widths 15, 15, 22, 15 and 15 joined by '|' give one table row; SequenceNum,
            // EventType and Comment are not printed.
            rels.Add(AddBlanksTo25(_Alias, 15) + "|" +
                     AddBlanksTo25(_Segment, 15) + "|" +
                     AddBlanksTo25(fld, 22) + "|" +
                     AddBlanksTo25(_TableName, 15) + "|" +
                     AddBlanksTo25(_TableField, 15));
        }
    }
}
