/*
 * Supplies report rows from a SQL query and builds group trees over them. CDSEDB turns ~~
 * placeholders in SQLstr into ? parameters. Their values come from another report's current row or
 * from an in-memory table field. Open runs the query into a cached row set, which then serves
 * field values, blobs and cursor moves; after SortRecords a logical cursor maps through
 * LookupRows. UpdateIMDB re-reads the parameter values and closes the row set when any changed, so
 * the next Open runs the query again. CDSEGroup walks any CDSEBase cursor once to build nested
 * group ranges with per-column aggregates, which are later looked up by record index.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.IO;

namespace com.obrivia.idre
{	
	[Serializable]
	public class CDSEDB : CDSEBase
	{
		/// <summary>
		/// SQL text whose ~~…~~ placeholders are replaced in place by ? markers once PrepareParam
		/// runs.
		/// </summary>
		internal String SQLstr="";
		/// <summary>
		/// Copy of SQLstr saved by the first MergeWhereClause call, so each later merge starts from
		/// it rather than from the previous merge's result.
		/// </summary>
		internal String OldSQLstr;
		
		internal IDCachedRowSet RS;
		[NonSerialized]
        internal IDConnection ConnectionS;
		/// <summary>
		/// True once PrepareParam has parsed the placeholders; MergeWhereClause clears it when
		/// placeholders are left in the text.
		/// </summary>
		internal bool QueryOK;
		
		/// <summary>
		/// One CQueryParam per placeholder, in the order they appear in the SQL, so entry n matches
		/// the n-th ? marker.
		/// </summary>
		internal ArrayList QueryParameters=new ArrayList();
		/// <summary>
		/// Values passed to RS.execute, rebuilt from QueryParameters by UpdateParam whenever any
		/// value changes.
		/// </summary>
		internal ArrayList RSParam=new ArrayList();
		
		/// <summary>
		/// Sort keys gathered by SortBy; NumSort counts the slots in use.
		/// </summary>
		internal int[] SortColumns;
		internal bool[] SortAscending;
		internal int NumSort;
		/// <summary>
		/// When not null, maps a 1-based logical position to a 1-based row of RS and is set by
		/// StartSort; CursorPos holds the logical position. When null, cursor moves go straight to
		/// RS.
		/// </summary>
		internal int[] LookupRows;
		internal int CursorPos;
		
		public CDSEDB(): base()
		{
			RS=new IDCachedRowSet();
			QueryOK=false;
		}
		
		/// <summary>
		/// Runs the query first; base.Open is called only when FindData succeeds.
		/// </summary>
		public override bool Open()
		{
			bool flret=FindData();
			if (flret)
				base.Open();
			return flret;
		}
		
		/// <summary>
		/// With flRefresh the row set is closed, ignoring errors, so the next Open runs the query
		/// again; otherwise the cursor is only rewound to the first row.
		/// </summary>
		public override void  Close(bool flRefresh)
		{
			base.Close(flRefresh);
			if (flRefresh)
			{
				try
				{
					RS.Close();
				}
				catch(Exception)
				{
				}
			}
			if (RS.IsOpen())
				MoveFirst();
		}
		
		/// <summary>
		/// Out-of-range positions park RS just before the first or just after the last row and
		/// leave CursorPos as the caller set it. MoveNext and MovePrevious update CursorPos before
		/// calling, so IsEof sees a value past LookupRows.Length. Example: with three sorted rows,
		/// r=4 moves RS past the end.
		/// </summary>
		internal virtual void GotoAbsolute(int r)
		{
			try
			{
				if (r <= 0)
				{
					RS.MoveFirst();
					RS.MovePrevious();
				}
				else if (r > LookupRows.Length)
				{
					RS.MoveLast();
					RS.MoveNext();
				}
				else
				{
					RS.absolute(LookupRows[r - 1]);
					CursorPos=r;
				}
			}
			catch(Exception)
			{
			}
		}
		
		public override bool IsEof()
		{
			if (LookupRows == null)
			{
				try
				{
					// With a positive MaxRows, reaching row MaxRows + 1 counts as end of data even
					// when RS holds more rows; any error also reads as end of data.
					return ((MaxRows > 0 && GetCurrentPosition() == MaxRows + 1) || RS.EOF());
				}
				catch(Exception)
				{
					return true;
				}
			}
			else
				return ((MaxRows > 0 && CursorPos == MaxRows + 1) || (CursorPos > LookupRows.Length));
		}
		
		/// <summary>
		/// Returns true at once when RS is already open, so the query runs only after a
		/// Close(true). The table substitution applied to SQLstr lasts only for this call: the
		/// finally block restores the text captured after UpdateParam, and that text keeps its
		/// placeholder replacement. Errors are written to the trace and make the result false.
		/// </summary>
		public virtual bool FindData()
		{
			bool Ris=true;
			if (RS.IsOpen())
				return Ris;
			String OldsSQLstr=null;
			try
			{
				// First run only: parses the placeholders and fills RSParam.
				if (!QueryOK)
					UpdateParam(false);
				OldsSQLstr=SQLstr;
				if (this.Parent.Parent.Parent.ParentS != null)
					SQLstr=this.Parent.Parent.Parent.ParentS.MainFrm.HandleTableSubst(SQLstr, 0);
				if (ConnectionS != null)
				{
					// A trace level above zero logs the query and each parameter value, numbered
					// from 1.
					if (Parent.Parent.DTTObj.Level > 0)
					{
						Parent.Parent.DTTObj.AddQuery(iGuid, ((Parent.ParentBox != null)?("Sub-Report '"):("Report '")) + Parent.Parent.Parent.GetObjName(Parent.ReportID) + "' loading data from DB", "CDSEDB.FindData", 1536, SQLstr);
						try
						{
							int i=1;
							foreach (IDVariant iData in RSParam)
								Parent.Parent.DTTObj.AddParameter("", "", "Param " + (i++), iData);
						}
						catch(Exception)
						{
						}
					}
					// Raises OnConnecting when the connection is not open yet, before RS is
					// configured and executed with RSParam.
					if (!ConnectionS.IsOpen())
						Parent.Parent.Parent.Fire_OnConnecting(ConnectionS);
					RS.setMaxRows(MaxRows);
					RS.setUpdatable();
					RS.setCommand((ConnectionS != null)?(ConnectionS.ApplySubstitutions(SQLstr)):(SQLstr));
					RS.execute(RSParam, ConnectionS);
					if (Parent.Parent.DTTObj.Level > 0)
					{
						Parent.Parent.DTTObj.AddDBDataSource(RS, new StringBuilder(RS.getCommand()));
						Parent.Parent.DTTObj.EndQuery(iGuid);
					}
				}
				// Puts the cursor on the first row, going through LookupRows if a sort is active.
				if (!RS.EOF())
					MoveFirst();
				if (Parent.Parent.DTTObj.Level > 0 && RS.RecordCount() == 0)
					Parent.Parent.DTTObj.AddMsg(2, iGuid, 420, "CDSEDB.FindData", "Report '" + Parent.Parent.Parent.GetObjName(Parent.ReportID) + "': the query returned NO data");
			}
			catch(Exception e)
			{
				if (Parent.Parent.DTTObj.Level > 0)
				{
					Parent.Parent.DTTObj.AddMsg(1, "", 421, "CDSEDB.FindData", "Report '" + Parent.Parent.Parent.GetObjName(Parent.ReportID) + "' - Error: " + e.Message);
					Parent.Parent.DTTObj.AddParameter("", "", "SQL", new IDVariant(RS.getCommand()));
				}
				Ris=false;
			}
			finally 
			{
				// Restores the text without the table substitution, even when the query failed.
				if (OldsSQLstr != null && !SQLstr.Equals(OldsSQLstr))
				{
					SQLstr=OldsSQLstr;
				}
			}
			return Ris;
		}
		
		/// <summary>
		/// Returns -1 when the column is missing or the lookup throws; GetFieldValue and
		/// GetFldParam treat -1 as no field.
		/// </summary>
		public override int GetFldIdx(String DBFieldName)
		{
			try
			{
				return RS.findColumn(DBFieldName);
			}
			catch(Exception)
			{
				return - 1;
			}
		}
		
		public override String FieldName(int FieldIdx)
		{
			try
			{
				return RS.GetName(FieldIdx);
			}
			catch(Exception)
			{
				return null;
			}
		}
		
		public override void  GetFldParam(int FldIdx, IDVariant DataType, IDVariant MaxLength, IDVariant Scale)
		{
			if (FldIdx != - 1)
			{
				try
				{
					IDCachedRowSetMetaData md=RS.getMetaData();
					if (md == null)
						return ;
					// Metadata columns are 1-based, as FldIdx is.
					DataType.set(new IDVariant((long)IDL.Type2DT(md.getColumnType(FldIdx))));
					MaxLength.set(new IDVariant((long)md.getColumnDisplaySize(FldIdx)));
					Scale.set(new IDVariant((long)md.getScale(FldIdx)));
				}
				catch(Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// An unknown field (-1) yields the marker text ???, and a read error yields an empty
		/// IDVariant.
		/// </summary>
		public override void  GetFieldValue(IDVariant ris, int FldIdx)
		{
			if (FldIdx == - 1)
			{
				ris.set(new IDVariant("???"));
				return ;
			}
			try
			{
				ris.set(RS.Get(FldIdx));
			}
			catch(Exception)
			{
				ris.set(new IDVariant());
			}
		}
		
		public override void SetFieldValue(int FieldIdx, IDVariant Value)
		{
			try
			{
				RS.Set(FieldIdx, Value);
			}
			catch(Exception)
			{
			}
		}
		
		/// <summary>
		/// Tries the column as a byte array first and then as a binary stream. If both fail, Text
		/// stays empty and Image is left untouched. The connection's Unicode flag is passed on to
		/// the base decoder.
		/// </summary>
		public override void  GetBlobContent(int FldIdx, MyImage Image, IDVariant Text, bool IsNative)
		{
			Text.set(new IDVariant(""));
			MemoryStream fis=null;
			try
			{
				fis=new MemoryStream(RS.getBlob(FldIdx));
			}
			catch(Exception)
			{
			}
			if (fis == null)
			{
				try
				{
					fis=RS.getBinaryStream(FldIdx);
				}
				catch(Exception)
				{
				}
			}
			if (fis == null)
				return ;
			GetBlobContent(fis, Image, Text, IsNative, ConnectionS != null && ConnectionS.Unicode);
		}
		
		/// <summary>
		/// Uses the same fallback as GetBlobContent; Text and MimeType stay empty when no content
		/// can be read.
		/// </summary>
		public override void  GetWEBBlobContent(int FldIdx, IDVariant Text, IDVariant MimeType, bool flDownloadAlways, bool IsNative)
		{
			Text.set(new IDVariant(""));
			MimeType.set(new IDVariant(""));
			MemoryStream fis=null;
			try
			{
				fis=new MemoryStream(RS.getBlob(FldIdx));
			}
			catch(Exception)
			{
			}
			if (fis == null)
			{
				try
				{
					fis=RS.getBinaryStream(FldIdx);
				}
				catch(Exception)
				{
				}
			}
			if (fis == null)
				return ;
			GetWEBBlobContent(fis, Text, MimeType, flDownloadAlways, IsNative, ConnectionS != null && ConnectionS.Unicode);
		}
		
		/// <summary>
		/// Each ~~QID~~ pair becomes a ?, and a CQueryParam is added even when QID cannot be
		/// resolved, keeping entries aligned with the markers. A QID of the form number.field
		/// refers to that report's field; any other prefix.field refers to an in-memory table
		/// field. Example: "where A=~~5.NAME~~" becomes "where A=?", with RepIdx 5 and FldIdx taken
		/// from report 5's NAME column.
		/// </summary>
		public virtual void PrepareParam()
		{
			int st=- 1, f=- 1;
			QueryParameters.Clear();
			do 
			{
				// Searching from st + 1 still works after the splice, because the ? sits at st,
				// before any later placeholder.
				st=SQLstr.IndexOf("~~", st + 1);
				f=SQLstr.IndexOf("~~", st + 1);
				// The loop ends when no complete pair remains, so a lone ~~ is left in the text.
				if (st > - 1 && f > - 1)
				{
					CQueryParam tmpNewQ=new CQueryParam();
					
					String QID=SQLstr.Substring(st + 2, (f) - (st + 2));
					SQLstr=SQLstr.Substring(0, (st)) + "?" + SQLstr.Substring(f + 2);
					QueryParameters.Add(tmpNewQ);
					int idx=QID.LastIndexOf('.');
					if (idx > - 1)
					{
						int i=0;
						try
						{
							// A non-numeric prefix leaves i at 0, which selects the table branch.
							i=Int32.Parse(QID.Substring(0, (idx)));
						}
						catch(Exception)
						{
						}
						if (i > 0)
						{
							tmpNewQ.RepIdx=i;
							CReport tmpreport=(CReport) this.Parent.Parent.Parent.FindObjByID(tmpNewQ.RepIdx);
							if (tmpNewQ.RepIdx > - 1)
								tmpNewQ.FldIdx=tmpreport.DSE.GetFldIdx(QID.Substring(idx + 1));
						}
						else
						{
							IWebEntryPoint t_IDWW_oWWO = (this.Parent.Parent.Parent.ParentS != null)?this.Parent.Parent.Parent.ParentS.MainFrm:null;
							tmpNewQ.TblIdx=this.Parent.Parent.IMDB.TblByCode(QID.Substring(0, (idx)), t_IDWW_oWWO);
							if (tmpNewQ.TblIdx > - 1)
							{
								tmpNewQ.FldIdx=this.Parent.Parent.IMDB.FldByCode(tmpNewQ.TblIdx, QID.Substring(idx + 1));
							}
						}
					}
					// Seeds the parameter with the source's current value and its data type,
					// length and scale.
					if (tmpNewQ.FldIdx > - 1)
					{
						if (tmpNewQ.RepIdx > - 1)
						{
							CReport tmpRep=(CReport) this.Parent.Parent.Parent.FindObjByID(tmpNewQ.RepIdx);
							tmpRep.DSE.GetFieldValue(tmpNewQ.AttValue, tmpNewQ.FldIdx);
							
							IDVariant TmpDT=new IDVariant(), TmpML=new IDVariant(), TmpSC=new IDVariant();
							tmpRep.DSE.GetFldParam(tmpNewQ.FldIdx, TmpDT, TmpML, TmpSC);
							tmpNewQ.DataType=TmpDT.intValue();
							tmpNewQ.MaxLength=TmpML.intValue();
							tmpNewQ.Scale=TmpSC.intValue();
						}
						else
						{
							tmpNewQ.AttValue.set(this.Parent.Parent.IMDB.Value(tmpNewQ.TblIdx, tmpNewQ.FldIdx, 0));
							tmpNewQ.DataType=this.Parent.Parent.IMDB.GetFldDataType(tmpNewQ.TblIdx, tmpNewQ.FldIdx);
							tmpNewQ.MaxLength=this.Parent.Parent.IMDB.GetFldMaxLength(tmpNewQ.TblIdx, tmpNewQ.FldIdx);
							tmpNewQ.Scale=this.Parent.Parent.IMDB.GetFldScale(tmpNewQ.TblIdx, tmpNewQ.FldIdx);
						}
					}
				}
			}
			while (st > - 1 && f > - 1);
			QueryOK=true;
		}
		
		/// <summary>
		/// Returns true only when at least one value changed and at least one parameter was
		/// actually checked. Report parameters are re-read on every call; table parameters only
		/// when the table is marked modified or ForceModified is set. A difference between two
		/// values that both have Type 0 is ignored. On any change, RSParam is rebuilt from all
		/// parameters in order.
		/// </summary>
		public virtual bool UpdateParam(bool ForceModified)
		{
			bool flAtLeastOneChanged=false;
			bool flRet=false;
			if (!QueryOK)
			{
				this.PrepareParam();
				// A fresh parse counts as a change whenever there are parameters, so RSParam gets
				// filled even if no value differs.
				flAtLeastOneChanged=QueryParameters.Count > 0;
			}
			int i=0;
			foreach (CQueryParam tmpQ in QueryParameters)
            {
                if (tmpQ.RepIdx > -1 && tmpQ.FldIdx > -1)
                {
                    CReport tmprep = (CReport)this.Parent.Parent.Parent.FindObjByID(tmpQ.RepIdx);
                    IDVariant t_IDWW_oAttValue = new IDVariant();
                    tmprep.DSE.GetFieldValue(t_IDWW_oAttValue, tmpQ.FldIdx);
                    flRet = true;
                    if (t_IDWW_oAttValue.CompareTo(tmpQ.AttValue) != 0)
                    {
                        if (tmpQ.AttValue.Type != 0 || t_IDWW_oAttValue.Type != 0)
                        {
                            tmpQ.AttValue = t_IDWW_oAttValue;
                            flAtLeastOneChanged = true;
                        }
                    }
                }
                if (tmpQ.TblIdx > -1 && tmpQ.FldIdx > -1)
                {
                    if (this.Parent.Parent.IMDB.TblModified(tmpQ.TblIdx, 1) || ForceModified)
                    {
                        IDVariant t_IDWW_oAttValue = new IDVariant(this.Parent.Parent.IMDB.Value(tmpQ.TblIdx, tmpQ.FldIdx, 0));
                        flRet = true;
                        if (t_IDWW_oAttValue.CompareTo(tmpQ.AttValue) != 0)
                        {
                            if (tmpQ.AttValue.Type != 0 || t_IDWW_oAttValue.Type != 0)
                            {
                                tmpQ.AttValue = t_IDWW_oAttValue;
                                flAtLeastOneChanged = true;
                            }
                        }
                    }
                }
                i++;
            }
			if (flAtLeastOneChanged)
			{
				RSParam.Clear();
				i=0;
				foreach (CQueryParam tmpQ2 in QueryParameters)
                {
                    RSParam.Add(tmpQ2.AttValue);
                    i++;
                }
			}
			return (flAtLeastOneChanged && flRet);
		}
		
		/// <summary>
		/// A frozen report is never refreshed. Otherwise changed parameters close the row set, and
		/// because FindData skips an open row set, the next Open runs the query again with the new
		/// RSParam.
		/// </summary>
		public override bool UpdateIMDB(bool ForceModified)
		{
			if (Parent.Freezed)
			{
				IWebEntryPoint webentry=(IWebEntryPoint) this.Parent.Parent.MainFrm;
				if (webentry.getDTTObj() != null)
				{
					webentry.getDTTObj().AddMsg(3, iGuid, 71, "CDSEDB.UpdateIMDB", "Report " + Parent.Parent.Parent.GetObjName(Parent.ReportID) + ": update not performed (the report is freezed)");
				}
				return false;
			}
            bool flchanged = UpdateParam(ForceModified);

            // The query has to be issued again
            if (flchanged && RS.IsOpen())
                Close(true);

            return flchanged;
		}
		
		public override void MoveFirst()
		{
			try
			{
				if (LookupRows == null)
					RS.MoveFirst();
				else
				{
					GotoAbsolute(1);
				}
			}
			catch(Exception)
			{
			}
		}
		
		public override void MoveLast()
		{
			try
			{
				if (LookupRows == null)
					RS.MoveLast();
				else
				{
					GotoAbsolute(LookupRows.Length);
				}
			}
			catch(Exception)
			{
			}
		}
		
		public override void MoveNext()
		{
			try
			{
				if (LookupRows == null)
					RS.MoveNext();
				else
				{
					// CursorPos is advanced before the move, so IsEof can see a position past the
					// last row even though GotoAbsolute does not store that position.
					GotoAbsolute(CursorPos = CursorPos + 1);
				}
			}
			catch(Exception)
			{
			}
		}
		
		public override void MovePrevious()
		{
			try
			{
				if (LookupRows == null)
					RS.MovePrevious();
				else
				{
					GotoAbsolute(CursorPos = CursorPos - 1);
				}
			}
			catch(Exception)
			{
			}
		}
		
		public override int RecordCount()
		{
			return RS.RecordCount();
		}
		
		public override int ColumnCount()
		{
			try
			{
				return RS.GetNumFields();
			}
			catch(Exception)
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Drops the sort order; the key arrays are kept and refilled from slot 0.
		/// </summary>
		internal virtual void InitSort()
		{
			LookupRows=null;
			NumSort=0;
			CursorPos=1;
		}
		
		/// <summary>
		/// The key arrays hold 32 entries and are allocated once; keys are compared in the order
		/// they were added.
		/// </summary>
		internal virtual void SortBy(int ColIdx, bool Ascending)
		{
			if (SortColumns == null)
			{
				SortColumns=new int[32];
				SortAscending=new bool[32];
			}
			SortColumns[NumSort]=ColIdx;
			SortAscending[NumSort]=Ascending;
			NumSort++;
		}
		
		/// <summary>
		/// Sorts the 1-based row numbers 1..size with SortRS over the chosen keys. Example: rows
		/// whose first-key values are B, A, C give LookupRows {2, 1, 3}. With no keys or no rows,
		/// LookupRows keeps its value, which is null after InitSort.
		/// </summary>
		internal virtual void StartSort()
		{
			if (NumSort == 0)
				return ;
			if (RS.size() == 0)
				return ;
			int[] tmp=new int[RS.size()];
			int i;
			for (i=0; i < tmp.Length; i++)
				tmp[i] = i + 1;
			
			SortRS Comp=new SortRS(SortColumns, SortAscending, NumSort, RS);
			Array.Sort(tmp, Comp);
			LookupRows=new int[RS.size()];
			for (int j=0; j < tmp.Length; j++)
				LookupRows[j] = tmp[j];
		}
		
		/// <summary>
		/// With no groups the query order is kept. Otherwise each group column, in group order,
		/// becomes an ascending key, so rows with equal group values end up next to each other.
		/// </summary>
		public override bool SortRecords()
		{
			if (GroupStringArray.Count == 0)
				return true;
			InitSort();
			for (int i=0; i < GroupStringArray.Count; i++)
			{
				SortBy((int) GroupArray[i], true);
			}
			StartSort();
			MoveFirst();
			return true;
		}
		
		/// <summary>
		/// Both clauses must be non-null. The where clause goes before the earliest GROUP BY or
		/// ORDER BY, or at the end if there is neither. It is joined with "and" when a top-level
		/// WHERE exists. Example: "SELECT A FROM T ORDER BY A" with "B=1" becomes "SELECT A FROM T
		/// where B=1 ORDER BY A".
		/// </summary>
		public virtual void MergeWhereClause(String WhereClause, String OrderByClause, bool flReplaceOrderBy)
		{
			if (OldSQLstr == null)
				OldSQLstr=SQLstr;
			SQLstr=OldSQLstr;
			
			if (WhereClause.Length > 0 || OrderByClause.Length > 0)
			{
				String SQLup=SQLstr.ToUpper();
				int IdxWhere=- 1;
				int countpar=0;
				int i;
				// Tracks parenthesis depth so that a WHERE inside a subquery is not taken as the
				// main one.
				for (i = 0; i < SQLup.Length; i++)
				{
					String t_string=SQLup.Substring(i, (1) - (0));
					if (t_string.Equals("("))
						countpar++;
					if (t_string.Equals(")"))
						countpar--;
					if (countpar == 0)
					{
						if (i <= SQLup.Length - 7 && SQLup.Substring(i, (7) - (0)).Equals(" WHERE "))
						{
							IdxWhere=i;
							break;
						}
					}
				}
				
				// These searches ignore nesting, and the keywords must have a space on both sides.
				int IdxGroup=SQLup.IndexOf(" GROUP BY ");
				int IdxOrder=SQLup.IndexOf(" ORDER BY ");
				if (WhereClause.Length > 0)
				{
					if (IdxWhere > 0)
						WhereClause=" and " + WhereClause; // if there is an existing WHERE, "and" ...
					else
						WhereClause=" where " + WhereClause;
					int idx=System.Int32.MaxValue;
					if (IdxOrder > 0 && IdxOrder < idx)
						idx=IdxOrder;
					if (IdxGroup > 0 && IdxGroup < idx)
						idx=IdxGroup;
					
					if (idx != System.Int32.MaxValue)
					{
						SQLstr=SQLstr.Insert(idx, WhereClause);
						// Shifts the indexes past the inserted text so the ORDER BY replacement
						// below cuts at the right place.
						if (IdxGroup > 0)
							IdxGroup+=WhereClause.Length;
						if (IdxOrder > 0)
							IdxOrder+=WhereClause.Length;
					}
					else
						SQLstr+=WhereClause;
				}
				if (OrderByClause.Length > 0)
				{
					OrderByClause=" order by " + OrderByClause;
					// Without flReplaceOrderBy an existing ORDER BY is kept and the new one is
					// dropped; with it, everything from ORDER BY onward is replaced.
					if (IdxOrder == - 1)
						SQLstr+=OrderByClause;
					else if (flReplaceOrderBy)
						SQLstr=SQLstr.Substring(0, (IdxOrder)) + OrderByClause;
				}
			}
			// Placeholders still in the text force PrepareParam to run again before the next
			// query.
			if ((SQLstr.IndexOf("~~") != - 1))
				QueryOK=false;
		}
		
		/// <summary>
		/// Uses the HASH column of the current row when present, otherwise the base row id.
		/// </summary>
		public override String GetRowId()
		{
			int HashFldIdx=RS.findColumn("HASH");
			if (HashFldIdx != - 1)
				return RS.Get("HASH").stringValue();
			else
				return base.GetRowId();
		}
	}
	
	/// <summary>
	/// One node of a group tree: the record range StartGroupIdx..EndGroupIdx, the group's key
	/// values, child groups of the next level, and per-column aggregates keyed by upper-case field
	/// name.
	/// </summary>
	[Serializable]
	public sealed class CDSEGroup
	{
		internal int StartGroupIdx;
		internal int EndGroupIdx;
		internal int Level;
		internal int FieldIdx;
		internal ArrayList ValuesArray=new ArrayList();
		internal ArrayList GroupList=new ArrayList();
		internal Hashtable AggrMap=new Hashtable();
		
		public CDSEGroup()
		{
			StartGroupIdx=0;
			EndGroupIdx=0;
			Level=0;
			FieldIdx=- 1;
		}
		
		/// <summary>
		/// Consumes rows from DSE's current position until the key for levels 0..Level changes or
		/// data ends; Level -1 is the root and takes every row. Inner levels add child groups and
		/// merge their aggregates, while the deepest level aggregates each row and advances.
		/// Example with one group column and keys A, A, B: the child for A covers 1..2, the child
		/// for B covers 3..3, and the root covers 1..3.
		/// </summary>
		public void  AddGroup(int Level, CDSEBase DSE)
		{
		    StartGroupIdx = DSE.GetCurrentPosition();
            this.Level = Level;
            if (Level >= 0)
            {
                FieldIdx = (int)DSE.GroupArray[Level];
                // The key is captured from the current row, so the first loop pass never breaks
                // and each group holds at least one row.
                IDREGlb.SetArraySize(ValuesArray, Level + 1);
                for (int i = 0; i < ValuesArray.Count; i++)
                {
                    if (ValuesArray[i] == null)
                        ValuesArray[i] = new IDVariant();
                    DSE.GetFieldValue((IDVariant)ValuesArray[i], (int)DSE.GroupArray[i]);
                }
            }
		    while (!DSE.IsEof())
            {
                if (Level != -1)
                {
                    bool flChangedLevel = false;
                    for (int i = 0; i < ValuesArray.Count && !flChangedLevel; i++)
                    {
                        IDVariant t_IDWW_oTmp = new IDVariant();
                        DSE.GetFieldValue(t_IDWW_oTmp, (int)DSE.GroupArray[i]);
                        if (t_IDWW_oTmp.CompareTo((IDVariant)ValuesArray[i]) != 0)
                            flChangedLevel = true;
                    }
                    if (flChangedLevel)
                        break;
                }

                if (Level < DSE.GroupArray.Count - 1)
                {
                    CDSEGroup t_CDSE_GRP = new CDSEGroup();
                    GroupList.Add(t_CDSE_GRP);
                    t_CDSE_GRP.AddGroup(Level + 1, DSE);
                    // Column names are read 0-based here, while the values below are read 1-based.
                    for (int i = 0; i < DSE.GetNumColumns(); i++)
                    {
                        CDSEAggr t_CDSE_AGG = (CDSEAggr)AggrMap[DSE.GetFieldName(i).ToUpper()];
                        if (t_CDSE_AGG == null)
                        {
                            t_CDSE_AGG = new CDSEAggr();
                            AggrMap[DSE.GetFieldName(i).ToUpper()] = t_CDSE_AGG;
                        }
                        t_CDSE_AGG.Update((CDSEAggr)t_CDSE_GRP.AggrMap[DSE.GetFieldName(i).ToUpper()]);
                    }
                }
                else
                {
                    for (int i = 0; i < DSE.GetNumColumns(); i++)
                    {
                        CDSEAggr t_CDSE_AGG = (CDSEAggr)AggrMap[DSE.GetFieldName(i).ToUpper()];
                        if (t_CDSE_AGG == null)
                        {
                            t_CDSE_AGG = new CDSEAggr();
                            AggrMap[DSE.GetFieldName(i).ToUpper()] = t_CDSE_AGG;
                        }
                        IDVariant t_IDWW_oTmp = new IDVariant();
                        DSE.GetFieldValue(t_IDWW_oTmp, i + 1);
                        t_CDSE_AGG.Update(t_IDWW_oTmp);
                    }
                    DSE.Next();
                }
            }
            // The row that ended the loop belongs to the next group, hence the minus one.
            if (!DSE.IsEof())
                EndGroupIdx = DSE.GetCurrentPosition() - 1;
            else
                EndGroupIdx = DSE.GetNumRecords();
		}
		
		/// <summary>
		/// True when RecIdx is the first (header) or last (footer) record of the GroupLevel group
		/// containing it. That group is found by descending into the child whose range holds
		/// RecIdx.
		/// </summary>
		public bool IsMyGroupTime(int RecIdx, bool flGroupHeader, int GroupLevel)
		{
			if (this.Level == GroupLevel)
			{
				if (flGroupHeader)
					return RecIdx == StartGroupIdx;
				else
					return RecIdx == EndGroupIdx;
			}
			foreach (CDSEGroup GrpSource in GroupList)
            {
                if (RecIdx >= GrpSource.StartGroupIdx && RecIdx <= GrpSource.EndGroupIdx)
                    return GrpSource.IsMyGroupTime(RecIdx, flGroupHeader, GroupLevel);
            }
			return false;
		}
		
		/// <summary>
		/// Returns null when no child range contains RecIdx.
		/// </summary>
		public CDSEGroup GetGroup(int RecIdx, int GroupLevel)
		{
			if (this.Level == GroupLevel)
				return this;
			foreach (CDSEGroup GrpSource in GroupList)
            {
                if (RecIdx >= GrpSource.StartGroupIdx && RecIdx <= GrpSource.EndGroupIdx)
                    return GrpSource.GetGroup(RecIdx, GroupLevel);
            }
			return null;
		}
		
		/// <summary>
		/// FunctType 0 returns the group's first record index; other types come from the field's
		/// aggregate. RetVal is left unchanged when the field or the range is not found.
		/// </summary>
		public void  GetAggrFunct(int RecIdx, int FunctType, int GroupLevel, String FieldName, IDVariant RetVal)
		{
			CDSEAggr tmpAggr;
			
			if (this.Level == GroupLevel)
			{
				tmpAggr=(CDSEAggr) AggrMap[FieldName.ToUpper()];
				if (FunctType == 0)
				{
					RetVal.set(new IDVariant((long)StartGroupIdx));
				}
				else if (tmpAggr != null)
					tmpAggr.GetAggrFunct(FunctType, RetVal);
			}
			else
			{
				foreach (CDSEGroup GrpSource in GroupList)
                {
                    if (RecIdx >= GrpSource.StartGroupIdx && RecIdx <= GrpSource.EndGroupIdx)
                    {
                        GrpSource.GetAggrFunct(RecIdx, FunctType, GroupLevel, FieldName, RetVal);
                        break;
                    }
                }
			}
		}
	}
}
