/*
 * One row of an IMDBTable: a value per field, its place in the table's linked list, a bookmark
 * unique within the table, and two lists of links to rows in other tables. LinkToRows holds the
 * rows this row was linked to, and each of those holds this row in LinkFromRows. Deleting a row
 * removes it from its targets' lists and deletes every row linked from it, which can cascade.
 * CompareTo orders rows by the table's sort fields for StartSort.
 */
using System;
using System.Collections;
using com.obrivia.ids;

namespace com.obrivia
{
    [Serializable]
    sealed class IMDBTblRows : IComparable
    {
        internal      IMDBTable pTable;
        internal      IMDBFldValue[] Values;
       
        internal      int       RowBookMark;   // necessary for cursors on rows

        internal      IMDBTblRows Prev;
        internal      IMDBTblRows Next;
        
        /// <summary>
        /// Rows this row was linked to through LinkRow.
        /// </summary>
        internal      ArrayList LinkToRows   = new ArrayList();
        /// <summary>
        /// Rows that linked to this row; each is deleted when this row is.
        /// </summary>
        internal      ArrayList LinkFromRows = new ArrayList();

        internal IMDBTblRows(IMDBTable parent)
        {   pTable = parent;
            // Sized to the field count at creation; later AddField calls do not extend it.
            Values = new IMDBFldValue[parent.NumFields];
        
            for (int a=0; a<Values.Length; a++)
            {   Values[a] = new IMDBFldValue();
              }
            RowBookMark = parent.NextBookMark++;
        }

        /// <summary>
        /// With no sort fields, orders by bookmark. Otherwise the first sort field whose values
        /// differ decides, negated for descending. Example: A ascending, B descending, rows (1,5)
        /// and (1,7): A is equal, B gives -1, negated to 1, so (1,7) sorts first.
        /// </summary>
        public int CompareTo(Object o)
        {   IMDBTblRows row = (IMDBTblRows) o;
            if (pTable.SortFields.Count==0)
            {   if (RowBookMark==row.RowBookMark)
                    return 0;
                else
                    return (RowBookMark>row.RowBookMark) ? 1 : -1;
              }

            IEnumerator e = pTable.SortFields.GetEnumerator();
            while (e.MoveNext())
            {   IMDBFieldDef def = (IMDBFieldDef)e.Current;
                
                if (!Values[def.Index].equals(row.Values[def.Index]))
                {   int res = Values[def.Index].CompareTo(row.Values[def.Index]);
                    return    def.SortAsc ? res : -res;
                  }
              }
            return 0;
          }
        
        internal bool equals(IMDBTblRows r)
        {   return (CompareTo(r)==0);    }
          
        
        internal bool LinkRow(IMDBTable TblFrom,int CurIdxFrom)
        {   if (TblFrom.AttPos[CurIdxFrom]==null)
                return(false);
                
            // Records the link on both sides so deletion can follow it either way.
            IMDBTblRows pValue = TblFrom.AttPos[CurIdxFrom];
            LinkToRows.Add(pValue);
            pValue.LinkFromRows.Add(this);
            return(true);
          }

        internal void DeleteLink()
        {   IEnumerator e = LinkToRows.GetEnumerator();
            while (e.MoveNext())
                ((IMDBTblRows) e.Current).LinkFromRows.Remove(this);
            
            // Copied because each AutoDelete removes the source row from this row's LinkFromRows
            // while the loop runs.
            ArrayList temp = new ArrayList(LinkFromRows);
            
            e = temp.GetEnumerator();
            while (e.MoveNext())
                ((IMDBTblRows) e.Current).AutoDelete();
        }

        internal void SynchronizeRows(int SrcCurIdx)
        {   IEnumerator e = LinkToRows.GetEnumerator();
            while (e.MoveNext())
            {   IMDBTblRows row = (IMDBTblRows) e.Current;
                // Moves cursor SrcCurIdx of each target's table onto that target.
                row.pTable.AttPos[SrcCurIdx] = row;
              }
          }

        internal void AutoDelete()
        {   pTable.AttPos[0] = this;
            pTable.Delete(0);
          }

        internal bool LinkField(int FldIdxTo,IMDBTable TblFrom,int FldIdxFrom,int CurIdxFrom)
        {   if (TblFrom.AttPos[CurIdxFrom]==null)
                return(false);
            IMDBTblRows pSrcRow = TblFrom.AttPos[CurIdxFrom];
            // Returns false and links nothing when the source cursor is off any row.
            Values[FldIdxTo].LinkTo(pSrcRow.Values[FldIdxFrom]);
            return(true);
        }
        
        internal void SetModified()
        {   pTable.SetModified();
        }
        
        internal void SetPRows()
        {   for (int a=0; a<Values.Length; a++)
                Values[a].pRow = this;
        }
    }
}
