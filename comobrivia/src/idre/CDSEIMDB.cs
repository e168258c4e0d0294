/*
 * Serves report rows from a single in-memory table, IMDBTable, using the table's own cursor, which
 * each call addresses with cursor argument 10. Field indexes are 1-based on this class's interface
 * and are shifted to 0-based for the IMDB; GetFieldName and GetRowId pass 0-based indexes instead.
 * Open raises the IMDB update event and rewinds. UpdateIMDB closes the source when the table is
 * marked modified, so the next Open repeats that. IsFirstRow and IsBOF let MovePrevious reach a
 * position before the first row.
 */
using System;

namespace com.obrivia.idre
{
	
	[Serializable]
	public class CDSEIMDB:CDSEBase
	{
		internal int IMDBTable;
		internal bool IsBOF, IsFirstRow;
		
		public CDSEIMDB():base()
		{
			IMDBTable=- 1;
			IsBOF=false;
			IsFirstRow=false;
		}
		
		public override bool Open()
		{
			// The report's ID is mapped to its old form before OnIMDBUpdate is raised.
			int OldRepIdx=Parent.Parent.Parent.GetNewID2OldID(Parent.ReportID);
			Parent.Parent.Parent.Fire_OnIMDBUpdate(OldRepIdx);
			MoveFirst();
			base.Open();
			if (Parent.Parent.DTTObj.Level > 0)
			{
				Parent.Parent.DTTObj.AddQuery(iGuid, ((Parent.ParentBox != null)?("Sub-Report '"):("Report '")) + Parent.Parent.Parent.GetObjName(Parent.ReportID) + "' loading data from IMDB", "CDSEIMDB.FindData", 1536, "");
				Parent.Parent.DTTObj.AddIMDBDataSource(IMDBTable, (Parent.Parent.Parent.ParentS != null)?(Parent.Parent.Parent.ParentS.Parent.IMDB):(null));
				Parent.Parent.DTTObj.EndQuery(iGuid);
				if (Parent.Parent.IMDB.TblNumRows(IMDBTable) == 0)
					Parent.Parent.DTTObj.AddMsg(2, iGuid, 422, "CDSEIMDB.Open", "Report '" + Parent.Parent.Parent.GetObjName(Parent.ReportID) + "': the query returned NO data");
			}
			return true;
		}
		
		public override void  Close(bool flRefresh)
		{
			base.Close(flRefresh);
			MoveFirst();
		}
		
		public override bool IsEof()
		{
			// As in CDSEDB, a positive MaxRows ends the data at row MaxRows + 1.
			return ((MaxRows > 0 && GetCurrentPosition() == MaxRows + 1) || Parent.Parent.IMDB.Eof(IMDBTable, 10));
		}
		
		public override int GetFldIdx(String DBFieldName)
		{
			// If FldByCode gives -1 for an unknown code, the result is 0.
			return Parent.Parent.IMDB.FldByCode(IMDBTable, DBFieldName) + 1;
		}
		
		public override String FieldName(int FieldIdx)
		{
			return Parent.Parent.IMDB.FldCode(IMDBTable, FieldIdx - 1);
		}
		
		public override void  GetFldParam(int FldIdx, IDVariant DataType, IDVariant MaxLength, IDVariant Scale)
		{
			DataType.set(new IDVariant((long)Parent.Parent.IMDB.GetFldDataType(IMDBTable, FldIdx - 1)));
			MaxLength.set(new IDVariant((long)Parent.Parent.IMDB.GetFldMaxLength(IMDBTable, FldIdx - 1)));
			Scale.set(new IDVariant((long)Parent.Parent.IMDB.GetFldScale(IMDBTable, FldIdx - 1)));
		}
		
		public override void  GetFieldValue(IDVariant ris, int FldIdx)
		{
			ris.set(Parent.Parent.IMDB.Value(IMDBTable, FldIdx - 1, 10));
		}
		
		public override void SetFieldValue(int FieldIdx, IDVariant Value)
		{
			Parent.Parent.IMDB.set_Value(IMDBTable, FieldIdx - 1, 10, Value);
		}
		
		public override void  GetBlobContent(int FldIdx, MyImage Image, IDVariant Text, bool IsNative)
		{
			Text.set(new IDVariant(""));
			IDVariant CntVal=Parent.Parent.IMDB.Value(IMDBTable, FldIdx - 1, 10);
			// Only Type 6 values are read as byte arrays; anything else leaves Text empty. The
			// Unicode flag passed on is always true here.
			if (CntVal.Type != 6)
				return ;
			System.IO.MemoryStream fis=new System.IO.MemoryStream((System.Byte[]) CntVal.Value);
			GetBlobContent(fis, Image, Text, IsNative, true);
		}
		
		public override void  GetWEBBlobContent(int FldIdx, IDVariant Text, IDVariant MimeType, bool flDownloadAlways, bool IsNative)
		{
			Text.set(new IDVariant(""));
			MimeType.set(new IDVariant(""));
			IDVariant CntVal=Parent.Parent.IMDB.Value(IMDBTable, FldIdx - 1, 10);
			if (CntVal.Type != 6)
				return ;
			System.IO.MemoryStream fis=new System.IO.MemoryStream((System.Byte[]) CntVal.Value);
			GetWEBBlobContent(fis, Text, MimeType, flDownloadAlways, IsNative, true);
		}
		
		public override bool UpdateIMDB(bool ForceModified)
		{
			if (Parent.Freezed)
			{
				IWebEntryPoint webentry=(IWebEntryPoint) this.Parent.Parent.MainFrm;
				if (webentry.getDTTObj() != null)
				{
					webentry.getDTTObj().AddMsg(3, iGuid, 71, "CDSEIMDB.UpdateIMDB", "Report " + Parent.Parent.Parent.GetObjName(Parent.ReportID) + ": update not performed (the report is freezed)");
				}
				return false;
			}
			// Table modification flag 1 or ForceModified marks the data as stale.
			bool toReturn=Parent.Parent.IMDB.TblModified(IMDBTable, 1) || ForceModified;
			if (toReturn && IsOpen())
				Close();
			return toReturn;
		}
		
		public override void  MoveFirst()
		{
			Parent.Parent.IMDB.TblMoveFirst(IMDBTable, 10);
			IsFirstRow=true;
			IsBOF=false;
		}
		
		public override void  MoveLast()
		{
			Parent.Parent.IMDB.TblMoveLast(IMDBTable, 10);
			IsFirstRow=false;
			IsBOF=false;
		}
		
		public override void  MoveNext()
		{
			Parent.Parent.IMDB.TblMoveNext(IMDBTable, 10);
			IsFirstRow=false;
			IsBOF=false;
		}
		
		/// <summary>
		/// Right after MoveFirst, the first MovePrevious only records the before-first state
		/// without moving the table cursor; later calls do move it back.
		/// </summary>
		public override void  MovePrevious()
		{
			if (!IsBOF && IsFirstRow)
			{
				IsFirstRow=false;
				IsBOF=true;
				return ;
			}
			Parent.Parent.IMDB.TblMovePrev(IMDBTable, 10);
			IsFirstRow=false;
			IsBOF=false;
		}
		
		public override int RecordCount()
		{
			return Parent.Parent.IMDB.TblNumRows(IMDBTable);
		}
		
		public override int ColumnCount()
		{
			return Parent.Parent.IMDB.TblNumField(IMDBTable);
		}

        /// <summary>
        /// Unlike FieldName, this takes a 0-based index.
        /// </summary>
        public override String GetFieldName(int FldIdx)
		{
			return Parent.Parent.IMDB.FldCode(IMDBTable, FldIdx);
		}

        /// <summary>
        /// GroupArray holds 1-based columns, hence the minus one; the table is re-sorted even when
        /// there are no groups.
        /// </summary>
        public override bool SortRecords()
		{
			Parent.Parent.IMDB.TblInitSort(IMDBTable);
			for (int i=0; i < GroupArray.Count; i++)
			{
				Parent.Parent.IMDB.TblSortBy(IMDBTable, (int) GroupArray[i] - 1, true);
			}
			Parent.Parent.IMDB.TblStartSort(IMDBTable);
			MoveFirst();
			return true;
		}
		
		public override String GetRowId()
		{
			int HashFldIdx=Parent.Parent.IMDB.FldByCode(IMDBTable, "HASH");
			if (HashFldIdx != - 1)
				return Parent.Parent.IMDB.Value(IMDBTable, HashFldIdx, 10).stringValue();
			else
				return base.GetRowId();
		}
	}
}
