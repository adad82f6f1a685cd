/*
 * Represents one segment: a name plus an ordered list of HL7Field objects, built either from
 * definition lines through AddField or by copying a loaded definition. In the structure tree it is
 * a leaf: AddEntity ignores children and EntitiesCount counts fields. It renders itself as XML
 * with one child per field, and writes its values as one delimited text segment ended by a
 * carriage return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace HL7Library
{
    public class HL7Segment:IHL7MessageEntity
    {
        private string  _Name;
        private string _IndexPathInEventStructure;
        private bool _Filled;
        private List<HL7Field> _HL7Fields;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string IndexPathInEventStructure
        {
            get { return _IndexPathInEventStructure; }
            set { _IndexPathInEventStructure = value; }
        }

        public bool Filled
        {
            get { return _Filled; }
            set { _Filled = value; }
        }
	
        public bool IsAlias
        {
            get 
            {
                return false;
            }
        }

        /// <summary>
        /// Counts fields, so a child number built from this count is a field position.
        /// </summary>
        public int EntitiesCount
        {
            get
            {
                return HL7Fields.Count;
            }
        }


        public List<HL7Field> HL7Fields
        {
            get { return _HL7Fields; }
        }

        public HL7Segment()
        {
            _HL7Fields = new List<HL7Field>();
            _Filled = false;
        }

        public HL7Segment(string SegName)
        {
            _Name = SegName;
            _HL7Fields = new List<HL7Field>();
            _Filled = false;
        }

        /// <summary>
        /// The copy gets its own fields, with the source's names, types, values and paths.
        /// </summary>
        public HL7Segment(HL7Segment fromSegment)
        {
            _Name = fromSegment.Name;
            _HL7Fields = new List<HL7Field>();
            foreach (HL7Field fld in fromSegment.HL7Fields)
                _HL7Fields.Add(new HL7Field(fld.Name, fld.Type, fld.Value, fld.IndexPathInEventStructure));
            _Filled = false;
        }

        /// <summary>
        /// Expects a definition line with at least five whitespace-separated tokens, and uses token
        /// 1 as the type and token 4 as the name. Shorter lines are ignored, and names containing
        /// FieldSeparator are skipped. The path is built from the segment's current path and the
        /// field's position, so the first field gets ":0" while the path is still unset.
        /// </summary>
        public void AddField(string FullString)
        {
            string[] target = FullString.Replace('\t', ' ').Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (target.Length >= 5)
            {
                if (target[4].Replace(" ", "").Contains("FieldSeparator"))
                {
                    return;
                }
                HL7Field newField = new HL7Field(target[4], target[1]);
                newField.IndexPathInEventStructure = IndexPathInEventStructure + ":" + _HL7Fields.Count.ToString();
                _HL7Fields.Add(newField);
            }
        }

        public XmlNode GetMyXML(XmlDocument doc)
        {
            XmlNode lNode = doc.CreateNode("element", _Name, "");
            XmlAttribute attr = doc.CreateAttribute("IndexPath");
            attr.Value = IndexPathInEventStructure;
            lNode.Attributes.Append(attr);
            foreach (HL7Field fl in _HL7Fields)
            {
                lNode.AppendChild(fl.GetMyXML(doc));
            }
            return lNode;
        }

        /// <summary>
        /// Appends the name, then each field value preceded by the separator, leaving out any field
        /// whose value equals the separator itself. With separator "|", a PID segment with values
        /// "1" and "" gives "PID|1|" followed by '\r'.
        /// </summary>
        public void WriteMe(StringBuilder bldr, string FieldSeparator)
        {
            bldr.Append(_Name);
            foreach (HL7Field fl in _HL7Fields)
            {
                if (fl.Value != FieldSeparator)
                {
                    bldr.Append(FieldSeparator + fl.Value);
                }
            }
            bldr.Append('\r');
        }

        /// <summary>
        /// Segments take no child entities, so this does nothing.
        /// </summary>
        public void AddEntity(IHL7MessageEntity ent)
        {

        }
    }
}
