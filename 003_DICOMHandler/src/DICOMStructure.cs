using System;
using System.Xml;
using System.IO;
using rzdcxLib;

namespace DICOMHandler
{
    /// <summary>
    /// Helps to get structure of DICOM file.There are 2 tags in structure: type and tag
    /// type is equal to value of VR of DICOM tag
    /// tag - a number which define DICOM tag
    /// </summary>
    public class DICOMStructure
    {
        /// <summary>
        /// Loads structure of DICOM file
        /// </summary>
        /// <param name="PathToDICOM">Full path to DICOM file</param>
        /// <param name="StructureOnly">If true, repeating elements will not be added to structure</param>
        /// <param name="MainLevelOnly">If true, only main level elements will be added to structure</param>
        /// <param name="FileID">Id of DICOM file</param>
        /// <returns>XmlDocument</returns>
        public static XmlDocument LoadStructure(string PathToDICOM, bool StructureOnly, bool MainLevelOnly, string FileID)
        {
            // The check runs before any COM object is created, so a missing path never reaches the
            // library.
            if (!File.Exists(PathToDICOM))
                throw new Exception("File '" + PathToDICOM + "' doesn't exist");

            XmlDocument doc = new XmlDocument();
            XmlElement el = (XmlElement)doc.AppendChild(doc.CreateElement("DICOM"));
            
            // The file_id element is written only when sequences are also loaded. It becomes the
            // first child of the root, and plain elements read later are still placed ahead of the
            // first sequence.
            if (!MainLevelOnly)
            {
                XmlNode ID = doc.CreateNode(XmlNodeType.Element, "file_id", "");
                XmlAttribute attr = doc.CreateAttribute("tag");
                attr.Value = "-1001";
                ID.Attributes.Append(attr);
                attr = doc.CreateAttribute("type");
                attr.Value = "ID";
                ID.Attributes.Append(attr);
                ID.InnerText = FileID;
                el.AppendChild(ID);
            }

            DCXOBJ obj = new DCXOBJ();
            try
            {
                // Any failure to open is reported as one generic message, and the library's own
                // exception text is dropped.
                obj.openFile(PathToDICOM);
            }
            catch (Exception)
            {
                throw new Exception("Not valid DICOM file");
            }

            DCXELMIterator it = obj.iterator();

            // The top level gets the caller's MainLevelOnly. Nested levels always get false, so
            // once a sequence is loaded its inner sequences are loaded too.
            LoadFromIterator(it, doc, el, StructureOnly,MainLevelOnly);

            if (it != null && System.Runtime.InteropServices.Marshal.IsComObject(it))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(it);
            return doc;
        }

        /// <summary>
        /// Is used to create structure of DICOM file.Can be used recursively in case of seqence tag
        /// </summary>
        /// <param name="elIt">Element iterator of DCXOBJ</param>
        /// <param name="doc">XmlDocument object for structure</param>
        /// <param name="Alias">Respective XMLNode</param>
        /// <param name="StructureOnly">If true, repeating elements will not be added to structure</param>        
        /// <param name="MainLevelOnly">If true, sequence elements will not be added to structure</param>
        private static void LoadFromIterator(DCXELMIterator elIt, XmlDocument doc, XmlNode Alias, bool StructureOnly,bool MainLevelOnly)
        {
            DCXELM el = null;
            XmlNode node;
            string name, value;
            // This holds the index of the first sequence node under Alias, or -1 until one is
            // appended. Later plain elements are inserted before it, so at each level plain
            // elements come before sequences.
            int fileIdIndex = -1;
            for (; !elIt.AtEnd(); elIt.Next())
            {
                el = elIt.Get();
                try
                {
                    // An undefined enum value turns into its number as text, and an XML name
                    // cannot start with a digit. The prefix keeps CreateNode from throwing.
                    name = ((DICOM_TAGS_ENUM)el.Tag).ToString();
                    if (char.IsDigit(name[0]))
                        name = "Tag_" + el.Tag;
                }
                catch (Exception)
                {
                    name = "Tag_" + el.Tag;
                }
                try
                {
                    // If reading the value throws, the element is still written with empty text
                    // rather than being skipped.
                    value = el.Value.ToString();
                }
                catch (Exception)
                {
                    value = "";
                }
                node = doc.CreateNode(XmlNodeType.Element, name, "");
                XmlAttribute attr = doc.CreateAttribute("tag");
                attr.Value = el.Tag.ToString();
                node.Attributes.Append(attr);
                if (el.ValueRepresentation != VR_CODE.VR_CODE_SQ)
                {
                    attr = doc.CreateAttribute("type");
                    attr.Value = el.ValueRepresentation.ToString().Replace("VR_CODE_", "");
                    node.Attributes.Append(attr);
                    node.InnerText = value;
                    if (fileIdIndex == -1)
                        Alias.AppendChild(node);
                    else
                    {
                        // Inserting before the first sequence moves it one slot down. The
                        // increment keeps the index pointing at that sequence.
                        Alias.InsertBefore(node, Alias.ChildNodes[fileIdIndex]);
                        fileIdIndex++;
                    }
                }
                else
                {
                    // With MainLevelOnly, sequence elements are dropped completely, including the
                    // node itself.
                    if (!MainLevelOnly)
                    {
                        Alias.AppendChild(node);
                        if (fileIdIndex == -1)
                            fileIdIndex = Alias.ChildNodes.Count-1;
                        LoadSequence(el, doc, node, StructureOnly);
                    }
                }
            }
        }

        /// <summary>
        /// Used to get and iterate DCXOBJ iterator of sequence element. In other ways repeatively calls LoadFromIterator
        /// </summary>
        /// <param name="elAlias">Element of sequence</param>
        /// <param name="doc">XmlDocument object for structure</param>
        /// <param name="Alias">Respective XMLNode</param>
        /// <param name="StructureOnly">If true, repeating elements will not be added to structure</param>        
        private static void LoadSequence(DCXELM elAlias, XmlDocument doc, XmlNode Alias, bool StructureOnly)
        {
            DCXOBJIterator objIt = elAlias.Value as DCXOBJIterator;
            if (objIt == null)
                return;
            DCXOBJ obj = null;
            // The first item fills the existing sequence node. Every later item gets a new node
            // with the same name, added as a sibling under Alias.ParentNode.
            XmlNode al = Alias;
            bool firstTime = true;
            for (; !objIt.AtEnd(); objIt.Next())
            {
                if (!firstTime)
                {
                    al = doc.CreateNode(XmlNodeType.Element, Alias.Name, "");
                }
                obj = objIt.Get();
                DCXELMIterator it = obj.iterator();
                // MainLevelOnly is false here, so sequences inside items are always expanded.
                LoadFromIterator(it, doc, al, StructureOnly,false);
                if (it != null && System.Runtime.InteropServices.Marshal.IsComObject(it))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(it);
                if (!firstTime)
                {
                    // When StructureOnly is set, an item is kept only if no node already under the
                    // parent matches it. A match means the same child count and every child name
                    // found among that node's children.
                    bool canAdd = !StructureOnly;
                    if (StructureOnly)
                    {
                        canAdd = true;
                        // The comparison looks at every child of the parent, not only nodes with
                        // this sequence's name.
                        foreach (XmlNode child in Alias.ParentNode.ChildNodes)
                        {
                            if (child.ChildNodes.Count == al.ChildNodes.Count)
                            {
                                bool same = true;
                                foreach (XmlNode child1 in al.ChildNodes)
                                {

                                    try
                                    {
                                        if (child.SelectSingleNode(child1.Name) == null)
                                        {
                                            same = false;
                                            break;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        same = false;
                                        break;
                                    }
                                }
                                if (same)
                                {
                                    canAdd = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (canAdd)
                        Alias.ParentNode.AppendChild(al);
                }
                firstTime = false;
            }
        }
    }
}
