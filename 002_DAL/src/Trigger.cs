/*
 * Records one trigger's name, its table and its creation text. A trigger comes from a schema row,
 * where DBNull becomes an empty string, from DBService.CreateTrigger's values, or as a copy of
 * another trigger. Only the name and creation text are exposed.
 */
using System;
using System.Data;

namespace DAL
{
    public class Trigger
    {
        String _ParentTblName;
        String _TriggerName;
        String _CreateText;

        public String TriggerName
        {
            get { return _TriggerName; }
        }
        public String CreateText
        {
            get { return _CreateText; }
        }

        /// <summary>
        /// Reads TABLE_NAME, TRIGGER_NAME and TRIGGER_DEFINITION from the schema row.
        /// </summary>
        public Trigger(DataRow trRow)
        {
            _ParentTblName = trRow["TABLE_NAME"] != DBNull.Value ? trRow["TABLE_NAME"].ToString() : "";
            _TriggerName = trRow["TRIGGER_NAME"] != DBNull.Value ? trRow["TRIGGER_NAME"].ToString() : "";
            _CreateText = trRow["TRIGGER_DEFINITION"] != DBNull.Value ? trRow["TRIGGER_DEFINITION"].ToString() : "";
        }

        public Trigger(String TableName, string triggerName, string triggerText)
        {
            _ParentTblName = TableName;
            _TriggerName = triggerName;
            _CreateText = triggerText;
        }
        
        // Copy constructor.
        public Trigger(Trigger source)
        {
            _ParentTblName = source._ParentTblName;
            _TriggerName = source._TriggerName;
            _CreateText = source._CreateText;
        }
    }
}
