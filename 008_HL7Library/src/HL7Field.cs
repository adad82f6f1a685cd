/*
 * Holds one field of a segment, with its name, type, value and index path, and turns it into an
 * XML element that has type and IndexPath attributes and the value as its inner text.
 */
using System;
using System.Linq;
using System.Xml;

namespace HL7Library
{
    public class HL7Field
    {
        private string _Name;
        private string _IndexPathInEventStructure;
        private string _Type;
        private string _Value;

        public string Name
        {
            get { return _Name; }
        }

        public string IndexPathInEventStructure
        {
            get { return _IndexPathInEventStructure; }
            set { _IndexPathInEventStructure = value; }
        }

        public string Type
        {
            get { return _Type; }
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Used for definitions read from the segment file. The value starts as an empty string
        /// rather than null, so XML output and the separator comparison in HL7Segment.WriteMe
        /// always see a string.
        /// </summary>
        public HL7Field(string pName, string pType)
        {
            _Name = pName;
            _Type = pType;
            _Value = "";
        }
        /// <summary>
        /// HL7Segment's copy constructor uses this overload to carry over every stored property of
        /// a field.
        /// </summary>
        public HL7Field(string pName, string pType, string pValue, string IndexPath)
        {
            _Name = pName;
            _Type = pType;
            _Value = pValue;
            _IndexPathInEventStructure = IndexPath;
        }

        public XmlNode GetMyXML(XmlDocument doc)
        {
            XmlNode lNode = doc.CreateNode(XmlNodeType.Element, _Name, "");
            XmlAttribute attr = doc.CreateAttribute("type");
            attr.Value = _Type;
            lNode.Attributes.Append(attr);
            attr = doc.CreateAttribute("IndexPath");
            attr.Value = IndexPathInEventStructure;
            lNode.Attributes.Append(attr);
            // Setting InnerText escapes any markup characters in the value.
            lNode.InnerText = _Value;
            return lNode;
        }
    }  
}
