/*
 * Wraps one database table row as a list of column wrappers and moves values between message
 * fields and SQL. A row is built from a table's column definitions, filled through the
 * SetFieldValue overloads, and then written with InsertRow; SetNewIdentity can write a generated
 * key back into the row. Each column holds two values: ColumnValueForInboundMessage, which inbound
 * setters fill and InsertRow sends to the database, and ColumnValue, which outbound setters fill
 * and GetFieldValue reads. Date columns are reshaped on the way in or out. ProceedTable groups
 * such rows with their TableEntry.
 */
using System;
using System.Collections.Generic;
using DAL;

namespace HL7MAPPING
{
    public class ProceedTableRow
    {
        /// <summary>
        /// One wrapper per TableColumn, kept in the order of the list given to the constructor.
        /// </summary>
        private List<ProceedTableColumn> _proceededClmns;
        /// <summary>
        /// True as soon as any column is marked as an identity column; InsertRow passes this flag
        /// to DBService.InsertRow.
        /// </summary>
        public bool HasIdentity {
            get
            {
                foreach (ProceedTableColumn col in _proceededClmns)
                    if (col.ColumnInfo.IsIdentity)
                        return true;
                return false;
            }
        }
        public List<ProceedTableColumn> ProceededColumns
        {
            get
            {
                return _proceededClmns;
            }
        }
        public ProceedTableRow(List<TableColumn> Clmns)
        {
            _proceededClmns = new List<ProceedTableColumn>();
            ProceedTableColumn addColumn = null;
            foreach (TableColumn col in Clmns)
            {
                addColumn = new ProceedTableColumn(col);
                _proceededClmns.Add(addColumn);
            }
        }
        /// <summary>
        /// Compares names case-insensitively through ToUpper, returns the first match, or null when
        /// no column has that name.
        /// </summary>
        public ProceedTableColumn FindColumnByName(string FieldName)
        {
            foreach (ProceedTableColumn clm in _proceededClmns)
                if (clm.ColumnInfo.ColumnName.ToUpper() == FieldName.ToUpper())
                    return clm;
            return null;
        }
        /// <summary>
        /// Builds two parallel lists with the same index for each column: the column definitions
        /// and their inbound values. It returns DBService.InsertRow's result unchanged; SQLStr is
        /// passed by reference to that call.
        /// </summary>
        public object InsertRow(string TableName, ref string SQLStr)
        {
            List<TableColumn> cls = new List<TableColumn>();
            List<string> vals=new List<string>();
            for (int i = 0; i < _proceededClmns.Count; i++)
            {
                cls.Add(_proceededClmns[i].ColumnInfo);
                vals.Add(_proceededClmns[i].ColumnValueForInboundMessage);
            }
            return DBService.InsertRow(TableName, HasIdentity, cls, vals, ref SQLStr);
        }
        /// <summary>
        /// Only the first identity column gets the value; the loop stops there.
        /// </summary>
        public void SetNewIdentity(string newId)
        {
            foreach (ProceedTableColumn clm in _proceededClmns)
                if (clm.ColumnInfo.IsIdentity)
                {
                    clm.ColumnValueForInboundMessage = newId;
                    break;
                }
        }
        /// <summary>
        /// Reads ColumnValue, the outbound value, not the inbound one; an unknown name yields ""
        /// instead of null.
        /// </summary>
        public string GetFieldValue(string FieldName)
        {
            foreach (ProceedTableColumn clm in _proceededClmns)
                if (clm.ColumnInfo.ColumnName.ToUpper() == FieldName.ToUpper())
                    return clm.ColumnValue;
            return "";
        }
        /// <summary>
        /// Converts from XML format and stores the result as the inbound value; an unknown field
        /// name is silently ignored.
        /// </summary>
        public void SetFieldValue(string FieldName, string FieldValue)
        {
            foreach (ProceedTableColumn clm in _proceededClmns)
                if (clm.ColumnInfo.ColumnName.ToUpper() == FieldName.ToUpper())
                {
                    clm.ColumnValueForInboundMessage = MessageExecutor.ConvertFromXMLFormat(FieldValue);
                    break;
                }
        }
        /// <summary>
        /// Direction decides both which date formatter runs and which of the two column values is
        /// written.
        /// </summary>
        public void SetFieldValue(string FieldName, string FieldValue,RulesDirection dir,bool MonthBeforeDay,bool ConvertXML = true)
        {
            foreach (ProceedTableColumn clm in _proceededClmns)
                if (clm.ColumnInfo.ColumnName.ToUpper() == FieldName.ToUpper())
                {
                    string val;
                    if (ConvertXML)
                    {
                        val = MessageExecutor.ConvertFromXMLFormat(FieldValue);
                    }
                    else
                    {
                        val = FieldValue;
                    }
                    // Only these three SQL types, compared in lower case, get date reformatting;
                    // every other type keeps the converted text as is.
                    string fType = clm.ColumnInfo.ColumnType.ToLower();
                    if (fType == "datetime" || fType == "smalldatetime" || fType == "date")
                    {
                        if (dir == RulesDirection.Inbound)
                        {
                            val = FormatInboundDate(val);
                        }
                        else
                        {
                            val = FormatOutboundDate(val, MonthBeforeDay, fType);
                        }

                    }
                    if (dir == RulesDirection.Inbound)
                        clm.ColumnValueForInboundMessage = val;
                    else
                        clm.ColumnValue = val;
                    break;
                }
        }
        /// <summary>
        /// Binary data is stored as Base64 text in the inbound value.
        /// </summary>
        public void SetFieldValue(string FieldName, byte[] FieldValue)
        {
            foreach (ProceedTableColumn clm in _proceededClmns)
                if (clm.ColumnInfo.ColumnName.ToUpper() == FieldName.ToUpper())
                {
                    clm.ColumnValueForInboundMessage = Convert.ToBase64String(FieldValue);
                    break;
                }
        }
        /// <summary>
        /// Turns an HL7-style timestamp into SQL date text, padded or cut to the yyyyMMddHHmm form
        /// first; null, empty or an all-zero number gives "".
        /// </summary>
        private string FormatInboundDate(string MsgDate)
        {
            if (MsgDate == null || MsgDate == "")
                return "";
            try
            {
                //First see if we have a valid date already
                DateTime d = DateTime.ParseExact(MsgDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                // A plain yyyyMMdd value is handled here with hour and minute 0.
                return DBService.BuildDateToSQLFromValues(d.Day.ToString(), d.Month.ToString(), d.Year.ToString(), d.Hour.ToString(), d.Minute.ToString(),"");
            }
            catch
            {
                //just continue
            }
            long dtLong = 0;
            // A purely numeric value of zero means no date.
            if (long.TryParse(MsgDate, out dtLong))
            {
                if (dtLong == 0)
                    return "";
            }
            // Removes dash, space and colon separators so only digits are left for the length
            // checks below.
            MsgDate = MsgDate.Replace("-", "");
            MsgDate = MsgDate.Replace(" ", "");
            MsgDate = MsgDate.Replace(":", "");
            //normal message format is yyyyMMddHHmmss, but sometimes shorter formats could be met
            //we padd date to make it normal length
            if (MsgDate.Length <= 8)
            {
                // Padding by length: 4 digits (yyyy) gain month 01, then day 01; 6 digits gain day
                // 01; an 8-character result then gets 0000 as the time, giving 12 characters.
                if (MsgDate.Length == 4)
                    MsgDate += "01";//add month if absent
                if (MsgDate.Length == 6)
                    MsgDate += "01";//add day if absent
                MsgDate += "0000";//supply time
            }
            else if (MsgDate.Length == 9) //fix incomplete date 
            {
                // Nine characters, yyyyMMdHH, gets a 0 before the one-digit day and 00 minutes,
                // yyyyMM0dHH00; eleven characters, yyyyMMddHmm, gets a 0 before the one-digit
                // hour.
                MsgDate = MsgDate.Substring(0, 6) + "0" + MsgDate.Substring(6, 3) + "00";
            }
            else if (MsgDate.Length == 10)
                MsgDate = MsgDate + "00";
            else if (MsgDate.Length == 11)
                MsgDate = MsgDate.Substring(0, 8) + "0" + MsgDate.Substring(8, 3);//fix incomplete time
            else if (MsgDate.Length > 12)
                MsgDate = MsgDate.Substring(0, 12); //skip seconds
            // Slices the 12-character string as day at 6, month at 4, year at 0, hour at 8 and
            // minute at 10.
            return DBService.BuildDateToSQLFromValues(MsgDate.Substring(6, 2), MsgDate.Substring(4, 2), MsgDate.Substring(0, 4), MsgDate.Substring(8, 2), MsgDate.Substring(10, 2), "");
        }
        /// <summary>
        /// Formats a value read from the database for a message: date columns give yyyyMMdd, other
        /// date types give yyyyMMddHHmmss.fff.
        /// </summary>
        private string FormatOutboundDate(string MsgDate,bool MonthBeforeDay,string fType)
        {
            if (MsgDate == "")
                return "";
            string res = "";
            DateTime d = DateTime.MinValue;
            // Parsing uses the current culture; text that does not parse yields "".
            if (DateTime.TryParse(MsgDate,out d))
            {
                if (fType == "date")
                    res=d.ToString("yyyyMMdd");
                else
                    res=d.ToString("yyyyMMddHHmmss.fff");
            }
            return res;
        }
}
    /// <summary>
    /// Ties a TableEntry to its rows; ToProceed starts false and is only changed by callers.
    /// </summary>
    public class ProceedTable
    {
        private List<ProceedTableRow> _proceededRows;
        TableEntry _tblEntry;
        bool _ToProceed;
        public List<ProceedTableRow> ProceededRows
        {
            get
            {
                return _proceededRows;
            }
        }
        public TableEntry TableInfo
        {
            get
            {
                return _tblEntry;
            }
        }
        public bool ToProceed { get { return _ToProceed; } set { _ToProceed = value; } }
        public ProceedTable(TableEntry te, bool FromOutbound)
        {
            _ToProceed = false;
            _tblEntry = te;
            _proceededRows = new List<ProceedTableRow>();
            if (FromOutbound)
            {
                // An outbound table starts with one row holding every column, and each foreign-key
                // field is set to "*0" through the inbound setter.
                _proceededRows.Add(new ProceedTableRow(te.ColumnsList));
                if (TableInfo.FKList.Count>0)
                    foreach (ForeignKey fk in TableInfo.FKList)
                        ProceededRows[0].SetFieldValue(fk.FK_field, "*0");
            }
        }
    }
}
