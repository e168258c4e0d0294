/*
 * Holds an array of in-memory tables and exposes them through index-based methods that all route
 * through Table, so a caller names a table by index, a field by index and a row through a numbered
 * cursor. When a master object is set, any slot whose table has no field definitions yet is served
 * by the master's table at the same index, so an object can define some tables itself and share
 * the rest. Modification state is kept as bit flags at two levels, iIsModified here and IsModified
 * on each table, and a table's change sets every bit here too. set_DBSize must run before the
 * other methods, since they all index into Tables.
 */
using System;
using System.Collections;
using com.obrivia.ids;

namespace com.obrivia
{
    [Serializable]
    public sealed class IMDBObj
    {
        /// <summary>
        /// Last value passed to set_Version, kept so Reset can run the same check again.
        /// </summary>
        int    LastV;
        
        /// <summary>
        /// Object whose tables stand in for this object's uninitialized ones; set through
        /// SetMaster.
        /// </summary>
        internal IMDBObj Master;

        /// <summary>
        /// One bit per ModIdx; -1 sets all 32 bits at once.
        /// </summary>
        internal int iIsModified;
        IMDBTable[] Tables;
        
        public  IMDBTable Table(int Idx)
        { 
            // Falls back only when a master is set and the local table has no field definitions,
            // and the master may fall back further along its own chain. Example: Tables[3] never
            // given fields and Master set, so Table(3) returns Master.Table(3).
            return (Master!=null && !Tables[Idx].Initialized()) ? Master.Table(Idx) : Tables[Idx]; 
        }

        public int DBSize()
        { return Tables.Length; }
		public void set_DBSize(int newSize)
		{
            // Reallocates only when the size changes; a new size discards every existing table and
            // creates empty ones owned by this object, while the same size keeps them as they are.
            if (Tables==null || Tables.Length !=newSize)
            {
                Tables = new IMDBTable[newSize];
                for (int a=0; a<newSize; a++)
                    Tables[a] = new IMDBTable(this);
            }
        }

        public int TblNumField(int TblIdx) 
        { return Table(TblIdx).NumFields; }
		public void set_TblNumField(int TblIdx, int newSize)
		{
            // Goes through Table, so for an uninitialized slot with a master this resizes the
            // master's table, not the local one.
            Table(TblIdx).SetNumFields(newSize);
        }

        public IDVariant Value(int TblIdx,int FldIdx,int CurIdx) { return Value(TblIdx,FldIdx,CurIdx,0); }
        public IDVariant Value(int TblIdx,int FldIdx,int CurIdx,int DesiredType) 
        {   IDVariant val = Table(TblIdx).GetValue(FldIdx,CurIdx);
            // Conversion is skipped when DesiredType is 0 or the value's Type is 0.
            if (DesiredType!=0 && val.Type!=0) val.changeType(DesiredType);
            return val;
        }
		public void set_Value(int TblIdx,int FldIdx,int CurIdx, IDVariant newValue)
		{
            Table(TblIdx).PutValue(newValue,FldIdx,CurIdx);
        }
     
		  // Table Navigation methods

        public void TblAddNew   (int TblIdx,int CurIdx)         {   Table(TblIdx).AddNew    (CurIdx); }
        public void TblDelete   (int TblIdx,int CurIdx)         {   Table(TblIdx).Delete    (CurIdx); }
        public void TblTruncate (int TblIdx)                    {   Table(TblIdx).Truncate  (); }
        /// <summary>
        /// Removes the rows that fail the conditions from the table itself; see
        /// IMDBTable.FilterRows.
        /// </summary>
        public void TblFilter   (int TblIdx,ArrayList FldIdx,ArrayList FldQBE,int CurIdx,bool flUseQBE, com.obrivia.ids.WebEntryPoint   w)     {   Table(TblIdx).FilterRows(FldIdx,FldQBE,CurIdx,flUseQBE,w); }
        public void TblMoveFirst(int TblIdx,int CurIdx)         {   Table(TblIdx).MoveFirst (CurIdx); }
        public void TblMoveLast (int TblIdx,int CurIdx)         {   Table(TblIdx).MoveLast  (CurIdx); }
        public void TblMoveNext (int TblIdx,int CurIdx)         {   Table(TblIdx).MoveNext  (CurIdx); }
        public void TblMovePrev (int TblIdx,int CurIdx)         {   Table(TblIdx).MovePrev  (CurIdx); }
        public int  TblNumRows  (int TblIdx)                    {   return Table(TblIdx).NumRows;     }
        public bool Eof         (int TblIdx,int CurIdx)         {   return Table(TblIdx).IsEof(CurIdx); }
        public bool TblGoToAbsoluteRow (int TblIdx,int CurIdx,int BookMark) { return Table(TblIdx).Absolute(CurIdx,BookMark); }
        /// <summary>
        /// Reads the cursor's row directly, so the cursor must be on a row.
        /// </summary>
        public int  GetRowBookMark(int TblIdx,int CurIdx)       {   return Table(TblIdx).AttPos[CurIdx].RowBookMark; }

          // sorting methods
        public void TblStartSort(int TblIdx)                    {   Table(TblIdx).StartSort();                  }
        public void TblInitSort (int TblIdx)                    {   Table(TblIdx).InitSort();                   }
        public void TblSortBy   (int TblIdx,int FldIdx,bool Ascending)  {   Table(TblIdx).SortBy(FldIdx,Ascending);  }

          // identity methods
        public IDVariant TblIdentityValue(int TblIdx)           {   return new IDVariant((long)Table(TblIdx).IdentityValue); }
		public void set_TblIdentityValue(int TblIdx, int newVal)
		{
            Table(TblIdx).IdentityValue = newVal;
        }
        public int  TblIdentityField(int TblIdx)                {   return Table(TblIdx).IdentityField; }
		public void set_TblIdentityField(int TblIdx, int newFld)
		{
            Table(TblIdx).IdentityField = newFld;
        }

          // link methods
        public void TblLinkRow  (int TblIdxTo,int CurIdxTo,int TblIdxFrom,int CurIdxFrom) { Table(TblIdxTo).LinkRow(CurIdxTo,Table(TblIdxFrom),CurIdxFrom); }
        public void TblLinkField(int TblIdxTo,int FldIdxTo,int CurIdxTo,int TblIdxFrom,int FldIdxFrom,int CurIdxFrom) { Table(TblIdxTo).LinkField(FldIdxTo,CurIdxTo,Table(TblIdxFrom),FldIdxFrom,CurIdxFrom); }

          // modification info methodss
        public bool IsModified       (int ModIdx)               { int sh = 1<<ModIdx; return ((iIsModified & sh)!=0); }
        /// <summary>
        /// Passes the local Tables array to the table, which uses it for the clock check in
        /// GetModified.
        /// </summary>
        public bool TblModified      (int TblIdx,int ModIdx)    { return Table(TblIdx).GetModified(ModIdx,Tables); }
        /// <summary>
        /// Setting -1 makes IsModified true for every ModIdx from 0 to 31.
        /// </summary>
        public void SetModified      ()                         { iIsModified = -1; }
        public void ResetModified    (int ModIdx)               { ResetModified(ModIdx,true); }
        /// <summary>
        /// Clears bit ModIdx here and, when alsoTables is true, in each resolved table, so master
        /// tables standing in for uninitialized slots are cleared too.
        /// </summary>
        public void ResetModified    (int ModIdx, bool alsoTables) { int sh = 1<<ModIdx; iIsModified &= ~sh; if (alsoTables) for (int a=0; a<Tables.Length; a++) if (Table(a)!=null) Table(a).ResetModified(ModIdx); }
        /// <summary>
        /// Writes Status as the whole bit set here and in each resolved table.
        /// </summary>
        public void ResetAllModified (int Status)               { iIsModified = Status; for (int a=0; a<Tables.Length; a++) if (Table(a)!=null) Table(a).ResetAllModified(Status); }
        public void TblResetModified (int TblIdx,int ModIdx)    { Table(TblIdx).ResetModified(ModIdx); }
        public void TblSetModified   (int TblIdx,int ModIdx)    { Table(TblIdx).SetModified(ModIdx); }
        
          // code info methods
        public string TblCode   (int TblIdx)           {   return Table(TblIdx).Code; }
		public void set_TblCode(int TblIdx, string newCode)
		{
            Table(TblIdx).Code = newCode;
        }

        public string FldCode   (int TblIdx,int FldIndex) { return Table(TblIdx).FieldDef(FldIndex).Code; }
		public void set_FldCode(int TblIdx,int FldIndex, string newVal)
		{
            Table(TblIdx).FieldDef(FldIndex).Code = newVal;
        }
        /// <summary>
        /// A code of the form "ns$CODE" starts the search at the IMDB offset of the component
        /// registered under ns; with no '$' or no w, the search starts at 0 and compares the whole
        /// code. Returns the first exact match at or after the offset, or -1. Example: "ord$Items"
        /// with that component at offset 12 searches from index 12 for "Items".
        /// </summary>
        public int TblByCode (string TblCode,IWebEntryPoint w)
        {   int ofs = 0;
            if (TblCode.IndexOf('$')!=-1 && w!=null)
            {   IWebEntryPoint appw = w.GetApplication();
                String nameSpace = TblCode.Substring(0,TblCode.IndexOf('$'));
        		com.obrivia.ids.WebEntryPoint matchw = appw.GetCompFromNameSpace(nameSpace);
                // An unknown namespace leaves the offset at 0, but the prefix is still stripped
                // below.
                if (matchw != null)
                    ofs = matchw.IMDBOffset();
                
                TblCode = TblCode.Substring(TblCode.IndexOf('$')+1);
            }
            
            for (int a=ofs; a<Tables.Length; a++)
                if (Table(a)!=null && Table(a).Code.Equals(TblCode))
                    return a;
            return -1;
          }
        /// <summary>
        /// Linear, case-sensitive search over the resolved table's field codes; -1 when none
        /// matches.
        /// </summary>
        public int FldByCode(int TblIndex,string FldCode)
        {
            for (int a=0; a<Table(TblIndex).NumFields; a++)
                if (Table(TblIndex).FieldDef(a).Code.Equals(FldCode))
                    return a;
            return -1;
          }

          // field type and length
        public void SetFldParams(int TblIdx,int FldIdx,int DataType,int MaxLength,int Scale)
        {   IMDBFieldDef fd = Table(TblIdx).FieldDef(FldIdx);
            fd.DataType  = DataType;
            fd.MaxLength = MaxLength;
            fd.Scale     = Scale;
          }
        public int GetFldDataType(int TblIdx,int FldIdx)  {   return Table(TblIdx).FieldDef(FldIdx).DataType;  }
        public int GetFldMaxLength(int TblIdx,int FldIdx) {   return Table(TblIdx).FieldDef(FldIdx).MaxLength; }
        public int GetFldScale(int TblIdx,int FldIdx)     {   return Table(TblIdx).FieldDef(FldIdx).Scale;     }

        public void SynchronizeRows(int TblIdx, int CursorIdx, int SrcCurIdx)  { Table(TblIdx).SynchronizeRows(CursorIdx,SrcCurIdx); }

        public int  Version()       { return IMDBTable.VersionStatus(); }
        /// <summary>
        /// Stores the value for Reset, then checks it against a hash of all local table and field
        /// codes.
        /// </summary>
        public void set_Version(int newVal)
        {
            LastV = newVal;
            IMDBTable.CheckVersion(Tables,newVal);
        }
        
        public void Reset()
        {
            // Repeats the check with the last value, e.g. after codes or tables have changed.
            IMDBTable.CheckVersion(Tables,LastV);
        }


        public void SetMaster(IMDBObj mst)
        {
            Master = mst;
          }
      
        /// <summary>
        /// extra names a table code, optionally followed by "." and a field code. With a field,
        /// returns the debug text of that field's value at cursor 0; without one, level 1 dumps the
        /// table as a recordset and other levels give a single element with row count and position.
        /// An empty string results when nothing matches.
        /// </summary>
        public string getDebugInfo(int detailLevel, String extra)
        { String res = "";
          String FldCode = null;

          int ix = extra.IndexOf('.');
          if (ix > -1)
          { FldCode = extra.Substring(ix+1);
            extra = extra.Substring(0,ix);
            }

          // No entry point is passed, so a "ns$" prefix is not resolved here.
          int TblIndex = TblByCode(extra,null);
          if (TblIndex >= 0)
          { if (FldCode != null)
            { int FldIndex = FldByCode(TblIndex,FldCode);
              if (FldIndex > -1)
              { IDVariant val = this.Value(TblIndex,FldIndex,0);
                if (val != null)
                   res = val.getDebugInfo(detailLevel,"");
                }
              }
            else
            { if (detailLevel == 1)
              { IDCachedRowSet rs = Table(TblIndex).GetRecordset();
                // GetRecordset walks cursor 1 through every row, leaving it past the end.
                res = rs.getDebugInfo(1,"");
                }
              else
              { int curPos = 0;
                // Position stays 0 when cursor 0 is off any row; otherwise it is the row's
                // bookmark plus one, not its place in the list.
                if (Table(TblIndex).AttPos[0] != null)
                  curPos = Table(TblIndex).AttPos[0].RowBookMark+1;

                res = "<recordset count=\"" + this.TblNumRows(TblIndex) + "\" position=\"" + curPos + "\" />";
                }
              }
            }

          return(res);
          }


        /// <summary>
        /// With ofs 0, iobj's tables are appended after the current length of this object's
        /// tables. Otherwise iobj's tables from ofs onward overwrite the same indexes here. Only
        /// references are copied, so both objects share these tables, and their Parent now points
        /// here.
        /// </summary>
        public void AppendTables(IMDBObj iobj, int ofs)
        {   if (ofs == 0)
            {   System.Array.Resize(ref Tables, Tables.Length + iobj.Tables.Length);
                // Example: 5 tables here and 3 in iobj give 8, with iobj's tables at indexes 5 to
                // 7.
                System.Array.Copy(iobj.Tables,0,Tables,Tables.Length-iobj.Tables.Length,iobj.Tables.Length);
                for (int a=Tables.Length-iobj.Tables.Length; a<Tables.Length; a++)
                    Tables[a].Parent = this;
            }
            else
            {   System.Array.Resize(ref Tables, System.Math.Max(iobj.Tables.Length, Tables.Length));
                System.Array.Copy(iobj.Tables,ofs,Tables,ofs,iobj.Tables.Length-ofs);
                for (int a=ofs; a<iobj.Tables.Length; a++)
                    Tables[a].Parent = this;
            }
            // FilledTo is static, so it records the largest table count reached by any instance
            // through AppendTables.
            FilledTo = Math.Max(FilledTo, Tables.Length);
        }

        public static int FilledTo = 0;

        public int add_TblField(int TblIdx)
        {
            // Returns the new field's index, which equals the previous field count.
            return Table(TblIdx).AddField();
        }

        public bool IsMasterTable(int TblIdx)
        {
            // Same condition Table uses, so true means Table(TblIdx) reads from the master.
            return (Master!=null && !Tables[TblIdx].Initialized());
        }

    }
}
