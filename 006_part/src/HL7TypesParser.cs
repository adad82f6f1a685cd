using System.Collections.Generic;
using System.Xml;
/// <summary>
/// Summary description for HL7TypesParser
/// This parser handle HL7Types in HL7_v2.16.xml
/// This will be used for creating components of the tree view
/// </summary>

//this class represents a single HL7 type
//used in composite types and in rules

public class HL7Type
{
    //type name: e.g. FT, DLD, PPX
    private string _TypeName;
    public string TypeName
    {
        get { return _TypeName; }
        set { _TypeName = value; }
    }

    //is the type composite: CX, HD, DR
    private bool _IsComposite;
    public bool IsComposite
    {
        get { return _IsComposite; }
        set { _IsComposite = value; }
    }

    //list of child names
    private List<string> _ChildNames;

    //list of child types
    private List<HL7Type> _ChildTypes;

    //get total number of child types
    public int ChildCount
    {
        get { return _ChildTypes.Count; }
    }

    //constructor
    public HL7Type(string pTypeName, bool pIsComposite, XmlNodeList ChildNodes)
    {
        _TypeName = pTypeName;
        _IsComposite = pIsComposite;
        if (pIsComposite)
        {
            _ChildNames = new List<string>();
            _ChildTypes = new List<HL7Type>();

            //get child names from Xml Node
            foreach (XmlNode ChildNode in ChildNodes)
            {
                // Child names are upper-cased and trimmed to match the form type names are stored
                // in, since FindTypeByName compares exactly.
                _ChildNames.Add(ChildNode.Name.ToUpper().Trim());
            }
        }
    } // end: constructor

    //Fill in child node types from names in child nodes
    public void FillChilds(HL7TypesParser pHL7TypesParser)
    {
        if (_IsComposite)
        {
            HL7Type TempType = null;
            foreach (string strChildName in _ChildNames)
            {
                // A child name with no matching type keeps its place as null, so later children
                // keep their index; ToXml writes that component's text as it is.
                TempType = pHL7TypesParser.FindTypeByName(strChildName);
                _ChildTypes.Add(TempType);
            }
        }
    } // end: void FillChilds(HL7TypesParser pHL7TypesParser)

    //recursively add text to xml node for display
    //this is copied from MSV v2 HL7Utils
    public void ToXml(XmlDocument V2Xml, XmlNode fldNode, string HL7Text, string ComponentSeparator, string SubComponentSeparator)
    {
        if (IsComposite)
        {
            // Empty pieces are kept by StringSplitOptions.None so each index matches its component
            // position; "A^^C" gives three texts.
            string[] texts = HL7Text.Split(new string[] { ComponentSeparator} , System.StringSplitOptions.None);
            XmlNode tmpNode;
            int cnt = 1;
            //be careful - HL7 begins with 1 !!!
            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i].Trim() != "")
                {
                    // Node names count from 1 and the counter advances even for skipped empty
                    // components, so "A^^C" under CX yields CX.1 and CX.3.
                    tmpNode = V2Xml.CreateNode(System.Xml.XmlNodeType.Element, this.TypeName + "." + cnt.ToString(), null);

                    //use the definition to display this if possible
                    if (ChildCount > i && _ChildTypes[i] != null)
                    {
                        if (_ChildTypes[i].IsComposite)
                        {
                            // recurse
                            _ChildTypes[i].ToXml(V2Xml, tmpNode, texts[i].Trim(), SubComponentSeparator, "?");
                        }
                        else
                        {
                            // Without a composite child definition the text is stored untrimmed,
                            // while composite children get trimmed text.
                            tmpNode.InnerText = texts[i];
                        }
                    }
                    else
                    {
                        tmpNode.InnerText = texts[i];
                    }
                    //be careful to exclude empty subelement containing separator (e.g. ~)
                    fldNode.AppendChild(tmpNode);
                }
                cnt += 1;
            }
        }
        else
        {
            // A non-composite type writes the whole text into the field node, replacing any
            // content it had.
            fldNode.InnerText = HL7Text;
        }
    } // end: void ToXml(XmlDocument V2Xml, XmlNode fldNode, string HL7Text, string ComponentSeparator, string SubComponentSeparator)
}

public class HL7TypesParser
{
    //a list of all HL7 types read
    private List<HL7Type> _AllHL7Types;

    //constructor
    public HL7TypesParser(string PathToXML)
    {
        _AllHL7Types = new List<HL7Type>();
        ParseXML(PathToXML);
    }

    //reads all types from XML
    private void ParseXML(string PathToXML)
    {
        XmlDocument XmlParser = new XmlDocument();
        // With no resolver, external DTDs and entities in the file are not fetched during Load.
        XmlParser.XmlResolver = null;
        XmlParser.Load(PathToXML);

        //clear type list
        _AllHL7Types.Clear();

        //get not composite types and add to list
        XmlNode NotCompNode = XmlParser.DocumentElement.SelectSingleNode("HL7_NOT_COMPOSITE_TYPES");
        if (NotCompNode != null)
        {
            foreach (XmlNode TypeNode in NotCompNode.ChildNodes)
            {
                // Type names are upper-cased and trimmed so lookups by child name match; a name in
                // both sections is added twice and the first one found wins.
                _AllHL7Types.Add(new HL7Type(TypeNode.Name.ToUpper().Trim(), false, null));
            } // end foreach
        } // end: if(NotCompNode != null)

        //get composite types and add to list
        XmlNode CompNode = XmlParser.DocumentElement.SelectSingleNode("HL7_COMPOSITE_TYPES");
        if (CompNode != null)
        {
            foreach(XmlNode TypeNode in CompNode.ChildNodes)
            {
                _AllHL7Types.Add(new HL7Type(TypeNode.Name.ToUpper().Trim(), true, TypeNode.ChildNodes));
            } // end foreach
        } // end: if (CompNode != null)

        //make composite child types
        foreach (HL7Type TypeItem in _AllHL7Types)
        {
            TypeItem.FillChilds(this);
        }

    } // end: void ParseXML(string PathToXML)

    //finds a HL type which has the given typeName
    public HL7Type FindTypeByName(string typeName)
    {
        foreach (HL7Type HL7TypeItem in _AllHL7Types)
        {
            if (HL7TypeItem.TypeName == typeName)
                return HL7TypeItem;
        } // end foreach

        return null;
    } // end: public HL7Type FindTypeByName(string typeName)
} // end: public class HL7TypesParser
