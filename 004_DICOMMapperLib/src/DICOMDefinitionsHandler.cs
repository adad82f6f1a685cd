using System.Collections.Generic;
using System.Xml;

namespace DICOMMapperLib
{
    /// <summary>
    /// One definition of DICOMDefinitions.xml: the DICOM structure values that identify a file
    /// (element name or path under the DICOM root, and its value). ID is the event name of its
    /// rules under &lt;ToHL7&gt; in the mapping file.
    /// </summary>
    public class DICOMDefinition
    {
        public string ID;
        public Dictionary<string, string> IdentifyingFields = new Dictionary<string, string>();

        public bool Matches(XmlDocument dicomXml)
        {
            foreach (KeyValuePair<string, string> field in IdentifyingFields)
            {
                XmlNode node = dicomXml.DocumentElement.SelectSingleNode(field.Key);
                if (node == null || node.InnerText.Trim() != field.Value)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Reads DICOMDefinitions.xml from the programs' folder and finds the definition of a file.
    /// </summary>
    public class DICOMDefinitionsHandler
    {
        public const string FileName = "DICOMDefinitions.xml";
        private List<DICOMDefinition> _Definitions = new List<DICOMDefinition>();

        public void LoadData(string exeFolder)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(exeFolder + FileName);
            _Definitions.Clear();
            foreach (XmlNode defNode in doc.DocumentElement.SelectNodes("Definition"))
            {
                DICOMDefinition def = new DICOMDefinition();
                def.ID = defNode.Attributes["ID"].Value;
                foreach (XmlNode field in defNode.SelectNodes("IdentifyingField"))
                    def.IdentifyingFields[field.Attributes["Name"].Value] = field.Attributes["Value"].Value;
                _Definitions.Add(def);
            }
        }

        /// <summary>
        /// The first definition whose identifying fields all match the structure's values, or null.
        /// </summary>
        public DICOMDefinition FindDefinitionByIdentifyingFields(XmlDocument dicomXml)
        {
            foreach (DICOMDefinition def in _Definitions)
            {
                if (def.Matches(dicomXml))
                    return def;
            }
            return null;
        }
    }
}
