/*
 * Defines the configuration section that lists the tables the mapper scans.
 * TablesToScanConfigurationHandler exposes a "tables" collection whose items are added with "add".
 * Each TableToScanElement names a table and its ID, status and relative-path columns, and falls
 * back to defaults for any attribute left out.
 */
using System;
using System.Configuration;
using System.Collections.Generic;

namespace DICOMMapperLib
{
    public class TablesToScanList : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new TableToScanElement();
        }

        /// <summary>
        /// The key built by getKey identifies an element within the collection; the string indexer
        /// and removal use it.
        /// </summary>
        protected override Object GetElementKey(ConfigurationElement element)
        {
            TableToScanElement tblToScan = (TableToScanElement)element;
            return getKey(tblToScan);
        }

        /// <summary>
        /// The setter replaces the element at the index by removing the existing entry and then
        /// adding the new one at the same position.
        /// </summary>
        public TableToScanElement this[int index]
        { 
            get
            {
                return (TableToScanElement)BaseGet(index);
            }
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        } 
        /// <summary>
        /// The lookup uses the combined key from getKey, not the table name alone; with the
        /// defaults that key is "DICOM_FILESFILE_IDMAPPING_STATErel_path". An unknown key returns
        /// null.
        /// </summary>
        new public TableToScanElement this[string name] 
        { get { return (TableToScanElement)BaseGet(name); } }

        new public int Count { get { return base.Count; } }

        public int IndexOf(TableToScanElement tblToScan) 
        { return BaseIndexOf(tblToScan); } 

        public void RemoveAt(int index) 
        { BaseRemoveAt(index); } 

        public void Add(TableToScanElement item) 
        { BaseAdd(item); } 

        public void Clear() 
        { BaseClear(); }

        public bool Contains(TableToScanElement item) 
        { return BaseIndexOf(item) >= 0; } 

        public void CopyTo(TableToScanElement[] array, int arrayIndex) 
        { base.CopyTo(array, arrayIndex); } 

        public bool IsReadOnly 
        { get { return false; } } 

        /// <summary>
        /// Returns true only when the element was found and removed.
        /// </summary>
        public bool Remove(TableToScanElement item) 
        { 
            if (BaseIndexOf(item) >= 0) 
            { 
                BaseRemove(item); 
                return true; 
            } 
            return false; 
        }

        /// <summary>
        /// The first three names are upper-cased but RelPathField keeps its casing, so "rel_path"
        /// and "REL_PATH" give different keys for otherwise identical entries.
        /// </summary>
        private string getKey(TableToScanElement tblToScan)
        {
            return tblToScan.TableName.ToUpper() +
                tblToScan.IDField.ToUpper() +
                tblToScan.StatusField.ToUpper() +
                tblToScan.RelPathField.ToString();
        }

    }

    /// <summary>
    /// Every attribute is optional, so a bare add element scans DICOM_FILES using the file_id,
    /// mapping_state and rel_path columns.
    /// </summary>
    public class TableToScanElement : ConfigurationElement
    {
        [ConfigurationProperty("TableName", DefaultValue = "DICOM_FILES", IsRequired = false)]
        public string TableName
        {
            get
            {
                return (string)this["TableName"];
            }
            set
            {
                this["TableName"] = value;
            }
        }

        [ConfigurationProperty("IDField", DefaultValue = "file_id", IsRequired = false)]
        public string IDField
        {
            get
            {
                return (string)this["IDField"];
            }
            set
            {
                this["IDField"] = value;
            }
        }

        [ConfigurationProperty("StatusField", DefaultValue = "mapping_state", IsRequired = false)]
        public string StatusField
        {
            get
            {
                return (string)this["StatusField"];
            }
            set
            {
                this["StatusField"] = value;
            }
        }

        [ConfigurationProperty("RelPathField", DefaultValue = "rel_path", IsRequired = false)]
        public string RelPathField
        {
            get
            {
                return (string)this["RelPathField"];
            }
            set
            {
                this["RelPathField"] = value;
            }
        }
    }

    /// <summary>
    /// Its collection is read from a "tables" child element whose items use the tag "add".
    /// </summary>
    public class TablesToScanConfigurationHandler:ConfigurationSection
    {
        [ConfigurationProperty("tables", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(TablesToScanList),AddItemName = "add")]
        public TablesToScanList TablesToScan
        {
            get
            {
                return (TablesToScanList)base["tables"];
            }
        }
    }
}
