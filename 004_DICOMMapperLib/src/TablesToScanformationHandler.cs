/*
 * TableToScan wraps one configured table and tracks the last ID processed in it. That ID is read
 * from the database when the object is built and written back under a key made from the table
 * name. TablesToScanHandler builds one TableToScan for each configured element, in configuration
 * order.
 */
using System.Configuration;
using System.Collections.Generic;
using DAL;

namespace DICOMMapperLib
{
    public class TableToScan
    {
        private TableToScanElement _TableConfiguration;

        private int _LastID;
        public int LastID { get { return _LastID; } set { _LastID = value; } }
        private string confKey;

        public TableToScan(TableToScanElement el)
        {
            _TableConfiguration = el;
            // Example: table DICOM_FILES gives the key "DM_DICOM_FILES_last_id". Two elements
            // naming the same table share this key, and with it their progress.
            confKey = "DM_" + el.TableName + "_last_id";
            // Stored progress is read at construction, so each new handler resumes from the last
            // saved ID.
            _LastID = DBService.GetLastProccessedByMapperID(confKey);
        }

        /// <summary>
        /// Setting LastID alone does not persist it; the caller has to call this with an open
        /// connection.
        /// </summary>
        public void StoreLastIDToDB(object Connection)
        {
            DBService.UpdateCONFIGURATIONValue(Connection, confKey, _LastID.ToString());
        }

        public string TableName
        {
            get
            {
                return _TableConfiguration.TableName;
            }
        }
        public string IDField
        {
            get
            {
                return _TableConfiguration.IDField;
            }
        }
        public string StatusField
        {
            get
            {
                return _TableConfiguration.StatusField;
            }
        }
        public string RelPathField
        {
            get
            {
                return _TableConfiguration.RelPathField;
            }
        }
    }

    public class TablesToScanHandler
    {
        private TablesToScanConfigurationHandler TablesToScanConfigurationSection;
        private List<TableToScan> _Tables;

        public List<TableToScan> Tables
        {
            get
            {
                return _Tables;
            }
        }

        public TablesToScanHandler(Configuration conf)
        {
            _Tables = new List<TableToScan>();

            // If the "TablesToScan" section is not declared, Sections returns null and the foreach
            // below throws.
            TablesToScanConfigurationSection = (TablesToScanConfigurationHandler)conf.Sections["TablesToScan"];
            foreach (TableToScanElement el in TablesToScanConfigurationSection.TablesToScan)
            {
                _Tables.Add(new TableToScan(el));
            }
        }
    }
}
