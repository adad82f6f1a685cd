/*
 * Holds one foreign-key relation taken from a schema row: the referencing table and column, and
 * the parent table and column they point to. Values are fixed when the object is built. The copy
 * constructor lets TableEntry copy its foreign keys one by one.
 */
using System;
using System.Data;

namespace DAL
{
    public class ForeignKey
    {
        String _ParentTblName;
        String _PK_field;
        String _FK_TableName;
        String _FK_field;

        public String ParentTableName
        {
            get
            {
                return _ParentTblName;
            }
        }
        public String PK_field
        {
            get
            {
                return _PK_field;
            }
        }
        public String FK_TableName
        {
            get
            {
                return _FK_TableName;
            }
        }
        public String FK_field
        {
            get
            {
                return _FK_field;
            }
        }


        // Copy constructor.
        public ForeignKey(ForeignKey source)
        {
            _ParentTblName = source._ParentTblName;
            _FK_TableName = source._FK_TableName;
            _FK_field = source._FK_field;
            _PK_field = source._PK_field;
        }
        /// <summary>
        /// Reads PK_Table, FK_Table, FK_Column and PK_Column; a DBNull in any of them becomes an
        /// empty string.
        /// </summary>
        public ForeignKey(DataRow FKRow)
        {
            _ParentTblName = FKRow["PK_Table"]!=DBNull.Value ? FKRow["PK_Table"].ToString() : "";
            _FK_TableName = FKRow["FK_Table"]!=DBNull.Value ? FKRow["FK_Table"].ToString() : "";
            _FK_field = FKRow["FK_Column"] != DBNull.Value ? FKRow["FK_Column"].ToString() : "";
            _PK_field = FKRow["PK_Column"] != DBNull.Value ? FKRow["PK_Column"].ToString() : "";
        }



    }
}
