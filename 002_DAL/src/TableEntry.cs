/*
 * Takes a snapshot of one table's schema: its columns, foreign keys and triggers, built from rows
 * LoadTableList has already filtered by table name. The copy constructor makes an independent copy
 * of all three lists. IsEqual compares the columns and foreign keys of two snapshots, and
 * SendToString writes a readable listing.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DAL
{
    public class TableEntry
    {
        private String _TblName;
        private List<TableColumn> _ClmList;
        private List<ForeignKey> _FKList;
        private List<Trigger> _Triggers;

        /// <summary>
        /// Returns the live list, which DBService.CreateTrigger and DropTrigger edit in place.
        /// </summary>
        public List<Trigger> Triggers
        {
            get { return _Triggers; }
        }

        public String TableName
        {
            get
            {
                return _TblName;
            }
        }
        
        public List<ForeignKey> FKList
        {
            get
            {
                return _FKList;
            }
        }
        
        public List<TableColumn> ColumnsList
        {
            get
            {
                return _ClmList;
            }
        }

        // Copy constructor.
        public TableEntry(TableEntry source)
        {
            _TblName = source._TblName;
            _Triggers = new List<Trigger>();
            foreach (Trigger trig in source._Triggers)
            {
                _Triggers.Add(new Trigger(trig));
            }
            _ClmList = new List<TableColumn>();
            foreach (TableColumn c in source._ClmList)
            {
                _ClmList.Add(new TableColumn(c));
            }
            _FKList = new List<ForeignKey>();
            foreach (ForeignKey f in source._FKList)
            {
                _FKList.Add(new ForeignKey(f));
            }
        }

        /// <summary>
        /// Counts must match first. Then each column here needs a column of the same name in the
        /// other, matched case-sensitively, with equal type, length, nullability and identity flag.
        /// Each foreign key needs a match on all four fields, ignoring case. Order, table name and
        /// triggers are not compared.
        /// </summary>
        public Boolean IsEqual(TableEntry compareWith)
        {
            if (_ClmList.Count != compareWith._ClmList.Count ||
                _FKList.Count != compareWith._FKList.Count) return false;
            foreach (TableColumn c1 in _ClmList)
            {
                Boolean fnd = false;
                foreach (TableColumn c2 in compareWith._ClmList)
                {
                    if (c2.ColumnName == c1.ColumnName)
                    {
                        fnd = c2.ColumnType == c1.ColumnType && c2.ColumnLength == c1.ColumnLength &&
                            c2.IsNullable == c1.IsNullable && c2.IsIdentity == c1.IsIdentity;
                        break;
                    }
                }
                if (!fnd) return false;
            }
            foreach (ForeignKey f1 in _FKList)
            {
                Boolean fnd = false;
                foreach (ForeignKey f2 in compareWith._FKList)
                {
                    if (f1.FK_TableName.ToUpper() == f2.FK_TableName.ToUpper()&&
                        f1.FK_field.ToUpper() == f2.FK_field.ToUpper()&&
                        f1.ParentTableName.ToUpper() == f2.ParentTableName.ToUpper()&&
                        f1.PK_field.ToUpper() == f2.PK_field.ToUpper())
                    {
                        fnd = true;
                        break;
                    }
                }
                if (!fnd) return false;
            }
            return true;
        }

        /// <summary>
        /// Null row arrays give empty lists. The same identity rows go to every column so each can
        /// decide whether it is the identity.
        /// </summary>
        public TableEntry(String TblName, DataRow[] allColumns, DataRow[] allFKs, DataRow[] Idents, DataRow[] allTriggers)
        {
            _TblName = TblName;
            _ClmList = new List<TableColumn>();
            TableColumn tblCol=null;
            if (allColumns != null)
            {
                foreach (DataRow rw in allColumns)
                {
                    tblCol = new TableColumn(rw, Idents);
                    _ClmList.Add(tblCol);
                }
            }
            _FKList = new List<ForeignKey>();
            if (allFKs != null && allFKs.Length>0)
            {
                ForeignKey Fk = null;
                foreach (DataRow rw in allFKs)
                {
                    Fk = new ForeignKey(rw);
                    _FKList.Add(Fk);
                }
            }

            _Triggers = new List<Trigger>();
            if (allTriggers != null && allTriggers.Length > 0)
            {
                Trigger tr = null;
                foreach (DataRow rw in allTriggers)
                {
                    tr = new Trigger(rw);
                    _Triggers.Add(tr);
                }
            }

        }

        /// <summary>
        /// Compares names ignoring case and returns the first match, or null.
        /// </summary>
        public TableColumn FindColumnByName(String ToFind)
        {
            foreach (TableColumn clm in _ClmList)
            {
                if (clm.ColumnName.ToUpper() == ToFind.ToUpper())
                {
                    return clm;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends lines to the caller's list. Triggers and identity flags are left out, and the
        /// foreign-key heading appears only when there are foreign keys.
        /// </summary>
        public void SendToString(List<String> rels)
        {
            rels.Add("======");
            rels.Add("TABLE NAME - " + _TblName);
            rels.Add("COLUMNS");
            foreach (TableColumn c in _ClmList)
            {
                rels.Add("  " + c.ColumnName + ",  " + c.ColumnType);
            }
            if (_FKList.Count > 0)
            {
                rels.Add("FOREIGN KEYS");
                foreach (ForeignKey f in _FKList)
                {
                    rels.Add("  FK field name - " + f.FK_field);
                    rels.Add("  Parent table name - " + f.ParentTableName);
                    rels.Add("  PK field name - " + f.PK_field);
                }
            }
        }
    }
}
