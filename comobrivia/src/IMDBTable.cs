/*
 * A single in-memory table: field definitions, a doubly linked list of rows from FirstRow to
 * LastRow, and up to MAX_CURSORS cursors in AttPos, each pointing at a row or null for end of
 * data. Most methods take a cursor index and act on that cursor's row; adding a row moves the
 * cursor onto it, and deleting one moves every cursor on it to the following row. Adding, deleting
 * and truncating flag the table and its owning IMDBObj as modified. Static members hold version
 * and expiry state shared by every table in the process, updated by CheckVersion and CheckClock.
 */
using System;
using System.Collections;
using com.obrivia.ids;

namespace com.obrivia
{
    [Serializable]
    public sealed class IMDBTable
    {
        /// <summary>
        /// Size of AttPos, so cursor indexes run from 0 to 31.
        /// </summary>
        internal const int        MAX_CURSORS = 32;
        public const int          ATT_DB = 10, ATT_QUERY = 0, TABLE_LOCAL = -1; // a panel's cursor, the query's modified flag, no IMDB source
        
        /// <summary>
        /// True only when the last CheckVersion value equalled the hash of all codes.
        /// </summary>
        private static bool       VersionOK = false;
        /// <summary>
        /// Starts true, so VersionStatus reports expired until a check passes.
        /// </summary>
        private static bool       Expired   = true;
        /// <summary>
        /// Last clock reading taken by CheckClock; a later, smaller reading sets Expired.
        /// </summary>
        private static long       LastTime  = 0;
        private static long       StartTime = 0;
        /// <summary>
        /// State of NextRandom, reset from the value given to CheckVersion.
        /// </summary>
        private static int        seed;
        
        internal      int         NumFields;
        internal      int         NumRows;
        /// <summary>
        /// -1 means the table has no auto-numbered field.
        /// </summary>
        internal      int         IdentityField = -1;
        internal      string      Code = "";
        /// <summary>
        /// Highest identity value issued or stored; AddNew increments it before use.
        /// </summary>
        internal      int         IdentityValue;
        
        internal      IMDBObj     Parent;
        
        internal      IMDBFieldDef[] FieldDefs;

        internal      IMDBTblRows[] AttPos = new IMDBTblRows[MAX_CURSORS]; // positions of attached cursors
        internal      IMDBTblRows FirstRow;
        internal      IMDBTblRows LastRow;

        internal      ArrayList   SortFields = new ArrayList();
        /// <summary>
        /// True if the last StartSort ran with at least one sort field.
        /// </summary>
        internal      bool        WasSorted;

        /// <summary>
        /// Counter for row bookmarks; incremented for every row created and never lowered by Delete
        /// or Truncate.
        /// </summary>
        internal      int         NextBookMark;

        internal IMDBTable(IMDBObj p)
        {   Parent = p;
          }
        
          // field and datatype methods

        internal void SetNumFields(int newSize)
        {   NumFields = newSize;
            // Replaces all definitions; rows that already exist keep Values arrays sized for the
            // old count.
            FieldDefs = new IMDBFieldDef[newSize];
            for (int a=0; a<newSize; a++)
                FieldDefs[a] = new IMDBFieldDef(a);
          }

        internal int AddField()
        {   NumFields++;
            IMDBFieldDef[] tmp = new IMDBFieldDef[NumFields];
            // FieldDefs must already exist, so SetNumFields has to run first. Rows created
            // afterwards get a value slot for the new field.
            FieldDefs.CopyTo(tmp, 0);
            tmp[NumFields-1] = new IMDBFieldDef(NumFields-1);
            FieldDefs = tmp;
            return(NumFields-1);
          }

        internal IMDBFieldDef FieldDef(int FldIdx)
        { return FieldDefs[FldIdx]; }

          // value methods

        internal IDVariant GetValue(int FieldIdx,int CursorIdx)
        {   if (AttPos[CursorIdx]!=null)
                return AttPos[CursorIdx].Values[FieldIdx].GetValue();
            return new IDVariant();
          }

        internal bool PutValue(IDVariant pValue,int FieldIdx,int CursorIdx)
        {   if (AttPos[CursorIdx]!=null)
            {   AttPos[CursorIdx].Values[FieldIdx].PutValue(pValue);
                // Raises IdentityValue to a stored identity at or above it. Example: IdentityValue
                // 5, storing 9 makes it 9, so the next AddNew gives 10.
                if (FieldIdx==IdentityField)
                {   IDVariant pVal = new IDVariant(pValue);
                    if (pVal.intValue()>=IdentityValue)
                        IdentityValue = pVal.intValue();
                }
                return true;
            }
            return false;
          }

          // table methods

        internal void AddNew(int CursorIdx)
        {   IMDBTblRows pNew = new IMDBTblRows(this);
         
            if (IdentityField>-1)
            {   IDVariant pidVar = new IDVariant((long)++IdentityValue);
                pNew.Values[IdentityField].PutValue(pidVar);
            }

            if (NumRows==0)
            {   FirstRow = pNew;
                LastRow = pNew;
            }
            else
            {   LastRow.Next   = pNew;
                pNew.Prev      = LastRow;
                LastRow        = pNew;
            }
            
            // The cursor that added the row moves onto it.
            AttPos[CursorIdx] = pNew;
            ++NumRows;
            SetModified();
            // Gives each value a back reference to its new row.
            AttPos[CursorIdx].SetPRows();
        }
        
        internal bool MoveFirst(int CursorIdx)
        {
            AttPos[CursorIdx] = FirstRow;
            // On an empty table the cursor becomes null and false is returned.
            return (FirstRow!=null);
        }
        internal bool MoveLast(int CursorIdx)
        {
            AttPos[CursorIdx] = LastRow;
            return (LastRow!=null);
        }
        
        internal bool MoveNext(int CursorIdx)
        {
            // Returns true even when the move goes past the last row; false only if the cursor was
            // already off.
            if (AttPos[CursorIdx]!=null)
            {
                AttPos[CursorIdx] = AttPos[CursorIdx].Next;
                return true;
            }
            return false;
        }
        
        internal bool MovePrev(int CursorIdx)
        {
            if (AttPos[CursorIdx]!=null)
            {
                AttPos[CursorIdx] = AttPos[CursorIdx].Prev;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Searches forward from the cursor, or from the first row if it is off, then backward from
        /// the row before the starting one. Example: cursor on bookmark 5, seeking 2 forward fails,
        /// so the scan restarts at 5's previous row and walks back. If not found, the cursor ends
        /// null and false is returned.
        /// </summary>
        internal bool Absolute(int CursorIdx,int BookMark)
        {   
            IMDBTblRows holdRow = AttPos[CursorIdx];
            if (IsEof(CursorIdx))
                MoveFirst(CursorIdx);
            while (!IsEof(CursorIdx))
            {   if (AttPos[CursorIdx].RowBookMark==BookMark)
                    return true;
                MoveNext(CursorIdx);
            }
            AttPos[CursorIdx] = (holdRow!=null) ? holdRow.Prev : null;
            while (!IsEof(CursorIdx))
            {   if (AttPos[CursorIdx].RowBookMark==BookMark)
                    return true;
                MovePrev(CursorIdx);
            }
            return false;
        }

        internal bool IsEof    (int CursorIdx)                          { return (AttPos[CursorIdx]==null);        }

        internal bool Delete   (int CursorIdx)                          
        {   IMDBTblRows pTmp = AttPos[CursorIdx];
            if (pTmp!=null)
            {   
                // Runs first so rows linked from this one are deleted too, through cursor 0 of
                // their own tables, possibly cascading.
                pTmp.DeleteLink();
               
                if (pTmp.Next!=null)
                    pTmp.Next.Prev = pTmp.Prev;
                if (pTmp.Prev!=null)
                    pTmp.Prev.Next = pTmp.Next;

                if (FirstRow == pTmp)
                    FirstRow = pTmp.Next;
                if (LastRow == pTmp)
                    LastRow  = pTmp.Prev;
                
                --NumRows;
                SetModified();

                // Every cursor on the deleted row, not only CursorIdx, moves to the next row, or
                // null at the end.
                for (int a=0; a<AttPos.Length; a++)
                    if (AttPos[a]==pTmp)
                        AttPos[a] = pTmp.Next;
                return true;
            }
            return false;
          }

        /// <summary>
        /// Dropping each row's links may delete linked rows in other tables; then the list and
        /// every cursor are cleared. NextBookMark and IdentityValue keep their values.
        /// </summary>
        internal void Truncate()
        {
            for (IMDBTblRows pTmp=FirstRow; pTmp!=null; pTmp=pTmp.Next)
                pTmp.DeleteLink();

            LastRow = null;
            FirstRow = null;
          
            for (int a=0; a<AttPos.Length; a++)
                AttPos[a] = null;
          
            NumRows  = 0;
            SetModified();
            IsFiltered = false;
          }

        internal void InitSort()
        {
            // Clears the sort order; StartSort then falls back to bookmark order.
            SortFields.Clear();
          }

        internal void SortBy(int FieldIdx, bool Ascending)
        {   
            // Fields are compared in the order added. The direction lives on the field definition,
            // so adding the same field twice keeps the last direction for both entries.
            SortFields.Add(FieldDef(FieldIdx));
            FieldDef(FieldIdx).SortAsc = Ascending;
          }

        /// <summary>
        /// Copies the rows into a list, sorts them with IMDBTblRows.CompareTo and rebuilds the
        /// links in the new order. ArrayList.Sort is not stable, so rows equal on every sort field
        /// may come out in any order.
        /// </summary>
        internal void StartSort()
        {   
            if (NumRows==0)
                return;
          
            WasSorted = (SortFields.Count>0);
         
                      // Copy all elements to an arraylist
            ArrayList sorter = new ArrayList(NumRows);
            
            IMDBTblRows pTmp = FirstRow;
            for (; pTmp!=null; pTmp=pTmp.Next)
                sorter.Add(pTmp);
            
            sorter.Sort();
          
            IEnumerator e = sorter.GetEnumerator();
            IMDBTblRows prev = null;
            
            // One row gets both the first and the last branch, so its Prev and Next become null.
            for (int a=0; a<NumRows; a++)
            {   e.MoveNext();
                pTmp = (IMDBTblRows) e.Current;
                
                if (a==0)
                {   FirstRow = pTmp;
                    pTmp.Prev = null;
                }
                if (a>0)  
                {   prev.Next = pTmp;
                    pTmp.Prev = prev;
                }
                
                if (a==NumRows-1)
                {   LastRow = pTmp;
                    pTmp.Next = null;
                }

                prev = pTmp;
            }
        }

        internal bool LinkRow(int CurIdxTo,IMDBTable TblFrom,int CurIdxFrom)
        {   if (AttPos[CurIdxTo]==null)
                return false;
            return AttPos[CurIdxTo].LinkRow(TblFrom,CurIdxFrom);
          }

        internal bool LinkField(int FldIdxTo,int CurIdxTo,IMDBTable TblFrom,int FldIdxFrom,int CurIdxFrom)
        {   if (AttPos[CurIdxTo]==null)
                return false;
            return AttPos[CurIdxTo].LinkField(FldIdxTo,TblFrom,FldIdxFrom,CurIdxFrom);
        }
           
        /// <summary>
        /// Bit set per table, one bit per ModIdx; -1 means all set.
        /// </summary>
        internal int  IsModified;
        internal bool GetModified(int ModIdx, IMDBTable[] Tables)
        {   if (Parent.Master==null)
                CheckClock(Tables);
            int mask = 1<<ModIdx;
            return ((IsModified & mask) > 0);
        }
        
        internal void SetModified()
        {   IsModified = -1;
            if (Parent!=null)
                Parent.SetModified();
        }
        
        internal void ResetModified(int ModIdx)
        {   if (ModIdx==-1)
            {   IsModified = 0;
                return;
            }
            int mask = 1<<ModIdx;
            IsModified &= ~mask;
        }
        
        internal void SetModified(int ModIdx)
        {   if (ModIdx==-1)
            {   IsModified = -1;
                return;
            }
            int mask = 1<<ModIdx;
            IsModified |= mask;
        }
        
        internal void ResetAllModified(int Status)
        {
            // Status becomes the whole bit set.
            IsModified = Status;
        }

        internal bool SynchronizeRows(int CursorIdx, int SrcCurIdx)
        {   if (AttPos[CursorIdx]!=null)
            {   AttPos[CursorIdx].SynchronizeRows(SrcCurIdx);
                return(true);
            }
            return(false);
        }

        /// <summary>
        /// Set by FilterRows, cleared by Truncate.
        /// </summary>
        internal bool IsFiltered = false;

        /// <summary>
        /// Walks the cursor through every row and deletes any row failing one of the conditions;
        /// FldIdx and FldQBE are parallel lists of field index and value. A row is kept only if all
        /// conditions match, and the cursor ends null.
        /// </summary>
        internal void FilterRows(ArrayList FldIdx,ArrayList FldQBE,int CursorIdx,bool flUseQBE,com.obrivia.ids.WebEntryPoint w)
        {
            MoveFirst(CursorIdx);
            while (!IsEof(CursorIdx))
            {   bool delIt = false;
                int a;
                for (a=0; a<FldIdx.Count; a++)
                {
                    IDVariant val1 = AttPos[CursorIdx].Values[(int)FldIdx[a]].GetValue();
                    IDVariant val2 = (IDVariant)FldQBE[a];
                    // flUseQBE chooses pattern matching through IDL.QbeMatch; otherwise the value
                    // must be equal.
                    bool qbeMatch = flUseQBE;
   
                    IMDBFieldDef fldDef = (IMDBFieldDef) FieldDefs[(int)FldIdx[a]];
                
     
                    bool flMultiQbe = false;
                    IDVariant delim = new IDVariant(";");
                    if (fldDef.DataType == 12 && fldDef.MaxLength == 20)
                    {   flMultiQbe = true;
                        delim = new IDVariant(" ");
                        if (val2.stringValue().IndexOf((String) delim.stringValue())==-1)
                        {   qbeMatch = false;
                            if (val2.stringValue().Length>0 && val2.stringValue()[0]=='\u00A7')
                                val2 = new IDVariant(val2.stringValue().Substring(1));
                        }
                    }

                    bool match = qbeMatch ? 
                                IDL.QbeMatch(val1,val2,w,delim,flMultiQbe) :
                                val1.equals(val2);
          
                    if (!match)
                    {   delIt = true;
                        break;
                      }
                  }

                // Delete already moves the cursor to the next row, so MoveNext runs only for kept
                // rows.
                if (delIt)
                    Delete(CursorIdx);
                else
                    MoveNext(CursorIdx);
              }

            IsFiltered = true;
          }

        internal static int VG = 86400000, GG = 10957, V15A = 225, V15B = 210, V16 = 16;
        /// <summary>
        /// Returns 1, 2 or 3 shifted left by V16: 1 while expired, 2 when not expired but the hash
        /// did not match, 3 when it matched. With V16 at 16 these are 65536, 131072 and 196608.
        /// </summary>
        internal static int VersionStatus()                                                        
        {   if (IMDBTable.Expired)                         
                return(1 << V16);
            if (!IMDBTable.VersionOK)               
                return(2 << V16);
            return(3 << V16);
        }
        
        internal static int V255 = 255;
        internal static long V255L = 255;
        internal static int N255 = -256;
        internal static int VF8 = -134217728;
        internal static int V1F = 31;
        internal static int V7F = 134217727;
        internal static int V27 = 27;
        internal static int V5 = 5;

        /// <summary>
        /// Hashes each initialized local table's code followed by its field codes in order. A
        /// newVal equal to the hash sets VersionOK and clears Expired. Otherwise the upper 16 bits
        /// must equal the low 16 bits of NextRandom seeded with the lower 16, and a clock value
        /// computed with VG and GG must fall within V15A minus V15B of that seed; failing either
        /// sets Expired.
        /// </summary>
        internal static void CheckVersion(IMDBTable[] Tables,int newVal)
        {   
            int V = 0;
            for (int a=0; a<Tables.Length; a++)
            {   if (Tables[a].FieldDefs!=null)
                {   V = HashString(Tables[a].Code,V);
                    for (int b=0; b<Tables[a].FieldDefs.Length; b++)
                        V = HashString(Tables[a].FieldDefs[b].Code,V);
                }
            }

            VersionOK = (newVal==V);
            if (VersionOK)
            {   IMDBTable.Expired = false;
                return;
            }
            
            // Example: newVal 0x00050003 gives tmpV 5 and inputSeed 3.
            int tmpV = (newVal & (0xFFFF << V16)) >> V16;
            tmpV &= 0xFFFF;
            int inputSeed = newVal & 0xFFFF;
            // seed is static, so this resets the generator for the whole process.
            seed = inputSeed;
            
            int check = (NextRandom() & 0xFFFF);
            if (check != tmpV)
                IMDBTable.Expired = true;
            else
            {   long timeNow = (((System.DateTime.Now.Ticks - 621355968000000000)/10000) / VG) - GG;
                if (timeNow - inputSeed >= 0 && timeNow - inputSeed <= (V15A - V15B))
                    IMDBTable.Expired = false;
                else
                    IMDBTable.Expired = true;
            }
        }

        internal static void CheckClock(IMDBTable[] Tables)
        {   
            // Runs only while VersionOK is false; a reading earlier than the last one sets
            // Expired, and StartTime is taken once.
            if (!VersionOK)
            {   long tmpC = (System.DateTime.Now.Ticks - 621355968000000000)/10000;
                if (tmpC < IMDBTable.LastTime)
                    IMDBTable.Expired = true;
                IMDBTable.LastTime = tmpC;
                
                if (IMDBTable.StartTime==0)
                    IMDBTable.StartTime = IMDBTable.LastTime;
            }
        }

        internal static int ra = 16807, rm = 2147483647, rq = 127773, rr = 2836;
        /// <summary>
        /// Multiplies seed by ra modulo rm, splitting seed by rq so the products stay within int
        /// range; a non-positive result is brought up by adding rm. Example: seed 1 gives rh 0, rl
        /// 1, rt 16807, so seed becomes 16807.
        /// </summary>
        internal static int NextRandom() 
        {   int rh = seed / rq;                            
            int rl = seed % rq;                                       
            int rt = ra * rl - rr * rh;
            if (rt > 0)                               
                seed = rt;                       
            else                                      
                seed = rt + rm;
            return(seed);
        }

        internal static int HashString(String s,int iv)
        {
            // For each character, XORs its low byte into the low byte of iv, then rotates iv left
            // by V5 bits, moving the top bits taken with VF8 and V27 to the bottom. Only the low 8
            // bits of each char count; an empty string returns iv unchanged.
            for (long i=0; i<s.Length; i++)
            {   sbyte c = ((sbyte)s[(int)i]);
                sbyte c1 = (sbyte)((sbyte) iv & V255);
                int t = (int)((c^c1) & V255L);
                iv = (iv & N255) | t;
                int h = ((iv & VF8) >> V27) & V1F;
                iv = (iv & V7F) << V5;
                iv |= h;
            }
            return(iv);
        }     

        public void CopyFrom(IMDBTable Src)
        {   CopyFrom(Src,false);
        }
        
        /// <summary>
        /// Replaces this table's fields and rows with copies of Src's, walking cursor 0 of both;
        /// both end on their first row and this table's own bits are cleared. With flRelink, link
        /// lists are shared as the same ArrayList objects and linked values keep their link;
        /// otherwise values are copied through PutValue, which overwrites the identity AddNew
        /// assigned.
        /// </summary>
        public void CopyFrom(IMDBTable Src, bool flRelink)
        {
            SetNumFields(Src.NumFields);
            // Truncate runs DeleteLink on the old rows, which may delete linked rows elsewhere.
            Truncate();
            for (int a=0; a<Src.NumFields; a++)
                FieldDefs[a].CopyFrom(Src.FieldDefs[a]);

            Src.MoveFirst(0);
            while (!Src.IsEof(0))
            {   AddNew(0);
                if (flRelink)
                {   AttPos[0].LinkFromRows = Src.AttPos[0].LinkFromRows;
                    AttPos[0].LinkToRows   = Src.AttPos[0].LinkToRows;
                    for (int a=0; a<Src.NumFields; a++)
                        if (Src.AttPos[0].Values[a].LinkedValue!=null)
                            AttPos[0].Values[a].LinkedValue = Src.AttPos[0].Values[a].LinkedValue;
                        else
                            AttPos[0].Values[a].Value = Src.AttPos[0].Values[a].Value;
                }
                else
                    for (int a=0; a<Src.NumFields; a++)
                        PutValue(Src.GetValue(a,0),a,0);
                Src.MoveNext(0);
            }
            // reset cursor to original position
            Src.MoveFirst(0);
            MoveFirst(0);
            // Clears only this table's bits; the owner's flags set by AddNew remain.
            ResetModified(-1);
        }
        
        /// <summary>
        /// Builds a recordset with 1-based column indexes, walking cursor 1 through every row. It
        /// is then positioned at cursor 0's place counted from FirstRow; cursor 0 on the third row
        /// gives absolute(3). A cursor 0 off any row leaves the position unset.
        /// </summary>
        public IDCachedRowSet GetRecordset()
        {
            IDCachedRowSet            rowSet           = new IDCachedRowSet();
            IDCachedRowSetMetaData    rowSetMetaData   = new IDCachedRowSetMetaData();
            
            rowSetMetaData.setColumnCount(NumFields);
            
            for (int a=0; a<NumFields; a++)
            {   int       dataType = FieldDef(a).DataType;
                rowSetMetaData.setColumnName(a+1,FieldDef(a).Code);
                rowSetMetaData.setColumnType(a+1,dataType);
              }
            
            rowSet.setMetaData(rowSetMetaData);
            this.MoveFirst(1);
            while (!IsEof(1))
            {   ArrayList v = new ArrayList();
                for (int a=0; a<NumFields; a++)
                    v.Add(GetValue(a,1));
                rowSet.AddRow(v);
                this.MoveNext(1);
              }

            if (AttPos[0]!=null)
            {
                int curPos = 0;
                IMDBTblRows tmpRow = FirstRow;
                while (tmpRow!=null && tmpRow!=AttPos[0])
                {
                    tmpRow = tmpRow.Next;
                    curPos++;
                }

                rowSet.absolute(curPos+1);
            }
                
             
            return(rowSet);
          }

        internal bool Initialized()
        {   return(FieldDefs!=null);
        }
    }
}
