/*
 * A named group node in a message-structure tree. It holds child entities, which are segments or
 * nested aliases, under an alias name, and renders them as one XML element that carries its index
 * path and has each child's XML appended in the order the children were added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace HL7Library
{
    public class HL7Alias : IHL7MessageEntity
    {
        private string _Name;
        private string _IndexPathInEventStructure;
        private bool _Filled;
        /// <summary>
        /// Children are kept in the order they were added. HL7MessageStructure appends to this list
        /// and uses its count to build the index paths of new children.
        /// </summary>
        private List<IHL7MessageEntity> _entities = new List<IHL7MessageEntity>();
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
                return true;
            }
        }

        public List<IHL7MessageEntity> Entities
        {
            get { return _entities; }
        }

        public int EntitiesCount
        {
            get
            {
                return _entities.Count;
              }
        }

        public HL7Alias(string pName)
        {
            _Name = pName;
            _Filled = false;
        }

        public XmlNode GetMyXML(XmlDocument doc)
        {
            // The "element" string is taken as the node type, and the alias name becomes the
            // element name.
            XmlNode lNode = doc.CreateNode("element", _Name, "");
            XmlAttribute attr = doc.CreateAttribute("IndexPath");
            attr.Value = IndexPathInEventStructure;
            lNode.Attributes.Append(attr);
            foreach (IHL7MessageEntity ent in _entities)
            {
                lNode.AppendChild(ent.GetMyXML(doc));
            }
            return lNode;
        }

        public void AddEntity(IHL7MessageEntity ent)
        {
            _entities.Add(ent);
        }
    }
}
