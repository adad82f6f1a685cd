/*
 * Describes one table column taken from a schema row and that table's identity rows: its name,
 * data type, nullability, maximum length and whether it is an identity. Values are fixed once
 * built, and the copy constructor copies each field so TableEntry can copy its columns.
 */
using System;
using System.Data;

namespace DAL
{
    public class TableColumn
    {
        private String _clmName;
        private String _clmType;
        private Boolean _isNullable;
        private Boolean _IsIdentity;
        private Int32 _clmLength;

        public String ColumnName
        {
            get
            {
                return _clmName;
            }
        }
        public String ColumnType
        {
            get
            {
                return _clmType;
            }
        }
        public Boolean IsNullable
        {
            get
            {
                return _isNullable;
            }
        }
        public Boolean IsIdentity
        {
            get
            {
                return _IsIdentity;
            }
        }
        public Int32 ColumnLength
        {
            get
            {
                return _clmLength;
            }
        }

        // Copy constructor.
        public TableColumn(TableColumn source)
        {
            _clmName = source._clmName;
            _clmType = source._clmType;
            _isNullable = source._isNullable;
            _clmLength = source._clmLength;
            _IsIdentity = source._IsIdentity;
        }

        /// <summary>
        /// A DBNull IS_NULLABLE counts as nullable. Otherwise only "TRUE" or "YES" in any case, or
        /// "1", mean nullable, so "NO" or "0" give false. A DBNull length becomes -1.
        /// </summary>
        public TableColumn(DataRow ClmRow, DataRow[] Idents)
        {
            _clmName = ClmRow["COLUMN_NAME"] != DBNull.Value ? ClmRow["COLUMN_NAME"].ToString() : "";
            _clmType = ClmRow["DATA_TYPE"] != DBNull.Value ? ClmRow["DATA_TYPE"].ToString() : "";
            if (ClmRow["IS_NULLABLE"] != DBNull.Value)
            {
                String nullableStr = ClmRow["IS_NULLABLE"].ToString();
                _isNullable = nullableStr.ToUpper() == "TRUE" || nullableStr.ToUpper() == "YES" || nullableStr == "1";
            }
            else
            {
                _isNullable = true;
            }
            _clmLength = ClmRow["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value ? Convert.ToInt32(ClmRow["CHARACTER_MAXIMUM_LENGTH"]) : -1;
            _IsIdentity = false;
            // Idents holds the identity rows of the whole table; the column is an identity when
            // any IdentityName equals its name, ignoring case.
            if (Idents != null && Idents.Length > 0)
            {
                foreach (DataRow ident in Idents)
                {
                    if (ident["IdentityName"].ToString().ToUpper() == _clmName.ToUpper())
                    {
                        _IsIdentity = true;
                    }
                }
            }
        }
    }
}
