/*
 * Holds tabular data in memory. A table keeps a list of columns and a list of rows. NewRow builds
 * a row with one empty cell for each column that exists at that moment, and each cell points back
 * to its column and its row. A row's cells can be looked up by position, by column name or by
 * column object. Columns added after a row was built do not appear in that row's cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;



    public class KGFDataCell
    {
        /// <summary>
        /// These back-references are set only in the constructor and have no setters, so a cell
        /// stays tied to the column and row it was created for.
        /// </summary>
        private KGFDataColumn theColumn;
        private KGFDataRow theRow;

        /// <summary>
        /// Starts as null; ToString renders null as the text NULL, and KGFDataRow.IsNull counts a
        /// null value as empty.
        /// </summary>
        private Object theValue;


        public KGFDataCell(KGFDataColumn theColumn, KGFDataRow theRow)
        {
            this.theColumn = theColumn;
            this.theRow = theRow;
            theValue = null;
        }


        #region Attributes
        public KGFDataColumn Column { get { return theColumn; } }
        public KGFDataRow Row { get { return theRow; } }


        public System.Object Value
        {
            get { return theValue; }
            set { theValue = value; }
        }
        #endregion


        #region Override
        public override string ToString()
        {
            if (theValue == null) return "NULL";
            return theValue.ToString();
        }
        #endregion
    }



    public class KGFDataColumn
    {
        private string theName;
        private System.Type theType;


        public KGFDataColumn(string theName, System.Type theType)
        {
            this.theName = theName;
            this.theType = theType;
        }


        /// <summary>
        /// Overwrites this column's name and type in place; no second column is created.
        /// </summary>
        public void Add(string theName, System.Type theType)
        {
            this.theName = theName;
            this.theType = theType;
        }


        #region Attributes
        public string ColumnName
        {
            get { return theName; }
            set { theName = value; }
        }


        public Type ColumnType
        {
            get { return theType; }
            set { theType = value; }
        }
        #endregion
    }



    public class KGFDataRow
    {
        private KGFDataTable theTable;
        /// <summary>
        /// Cells follow the table's column order when the row is built, so cell i matches
        /// Columns[i] only while the column list stays unchanged.
        /// </summary>
        private List<KGFDataCell> theCells = new List<KGFDataCell>();


        /// <summary>
        /// Leaves the row with no table and no cells; the indexers read theTable.Columns, so only
        /// rows from the other constructor can use them.
        /// </summary>
        public KGFDataRow()
        {
            theTable = null;
        }


        /// <summary>
        /// One null cell per current column; for example, a table with columns Id and Name gives a
        /// row of two null cells.
        /// </summary>
        public KGFDataRow(KGFDataTable theTable)
        {
            this.theTable = theTable;
            foreach (KGFDataColumn theColumn in theTable.Columns)
            {
                theCells.Add(new KGFDataCell(theColumn, this));
            }
        }


        #region Attributes
        public KGFDataCell this[int theIndex]
        {
            get
            {
                // The bound is the table's current column count, not the length of this row's cell
                // list.
                if (theIndex < 0 || theIndex >= theTable.Columns.Count)
                    throw new ArgumentOutOfRangeException();
                return theCells[theIndex];
            }
            set
            {
                if (theIndex < 0 || theIndex >= theTable.Columns.Count)
                    throw new ArgumentOutOfRangeException();
                theCells[theIndex] = value;
            }

        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; if names repeat, the first matching cell
        /// wins, and no match throws.
        /// </summary>
        public KGFDataCell this[string theName]
        {
            get
            {
                foreach (KGFDataCell theCell in theCells)
                {
                    if (theCell.Column.ColumnName.Equals(theName))
                    {
                        return theCell;
                    }
                }
                throw new ArgumentOutOfRangeException();
            }
            set
            {
                bool theNameFound = false;

                for (int theIndex = 0; theIndex < theCells.Count; theIndex++)
                {
                    if (theCells[theIndex].Column.ColumnName.Equals(theName))
                    {
                        // The whole cell object is replaced, so the new cell keeps whatever Column
                        // and Row references it was given.
                        theCells[theIndex] = value;
                        theNameFound = true;
                        break;
                    }
                }
                if (!theNameFound)
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// KGFDataColumn does not override Equals, so only the same column instance matches;
        /// another column with the same name and type does not.
        /// </summary>
        public KGFDataCell this[KGFDataColumn theColumn]
        {
            get
            {
                for (int iC = 0; iC < theTable.Columns.Count; iC++)
                {
                    if (theCells[iC].Column.Equals(theColumn)) return theCells[iC];
                }
                throw new ArgumentOutOfRangeException();
            }
            set
            {
                for (int iC = 0; iC < theTable.Columns.Count; iC++)
                {
                    if (theCells[iC].Column.Equals(theColumn))
                    {
                        theCells[iC] = value;
                        return;
                    }
                }
                throw new ArgumentOutOfRangeException();
            }
        }
        #endregion


        /// <summary>
        /// Delegates to the name-based overload, so the match is by column name rather than by
        /// instance.
        /// </summary>
        public bool IsNull(KGFDataColumn theColumn)
        {
            return IsNull(theColumn.ColumnName);
        }

        /// <summary>
        /// Returns true when no cell with that name holds a value, including when no column has
        /// that name; with duplicate names, any non-null match returns false.
        /// </summary>
        public bool IsNull(string theColumn)
        {
            foreach (KGFDataCell theCell in theCells)
            {
                if (theCell.Column.ColumnName.Equals(theColumn))
                {
                    if (theCell.Value != null) return false;
                }
            }
            return true;
        }
    }


    [NotConverted]
    public class KGFDataTable
    {
        private List<KGFDataColumn> theColumns = new List<KGFDataColumn>();
        private List<KGFDataRow> theRows = new List<KGFDataRow>();



        public KGFDataTable()
        {

        }




        #region Attributes
        /// <summary>
        /// Returns the live list, so changes made through it change the table, while existing rows
        /// keep their old cells.
        /// </summary>
        public List<KGFDataColumn> Columns { get { return theColumns; } }

        public List<KGFDataRow> Rows { get { return theRows; } }
        #endregion


        /// <summary>
        /// The new row is not added to Rows; it only captures the columns that exist now.
        /// </summary>
        public KGFDataRow NewRow()
        {
            return new KGFDataRow(this);
        }
    }
