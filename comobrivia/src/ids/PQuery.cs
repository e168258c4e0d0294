/*
 * Serves one panel query from a database recordset RS, from an in-memory table (IMDBDataSource)
 * or, when IsDO is set, from a document collection. FindData joins the Text clauses with the
 * GetQBE criteria, runs the result and sets ActualPosition. FillPanel then copies NumRows rows
 * from that position into the field buffers, and UpdateRecords and DeleteRecord write changes
 * back. Queries after the first in the panel act as lookups: ~~name~~ placeholders become ? bound
 * through LookupParams, and UpdateLookup, GetValueSource and the LKE methods decode codes and fill
 * choice lists. RSParam is the shared positional parameter list that each path rebuilds or trims
 * before it executes.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Web;

using com.obrivia.doc;

namespace com.obrivia.ids
{
	/// <summary>
	/// Marked serializable with no field excluded, so the recordset, the lookup caches and the blob
	/// cache are all part of the object graph when it is serialized.
	/// </summary>
	[Serializable()]
	public sealed class PQuery
	{
		/// <summary>
		/// Separates two kinds of LKE choice values. GetLKEValues emits "LKE" + (1000 + bookmark)
		/// for rows already held in LkeMS. GetLKERow reads any number above 1000 as an LkeMS row,
		/// so 1003 selects LkeMS row 3, while 1000 or less selects a row of the current result.
		/// </summary>
		internal const int LKE_OLDSEL_OFFSET = 1000;
		
		/// <summary>
		/// Row cap given to IDColl when MaxRows is zero or negative, so a document find always
		/// passes a positive limit to the collection.
		/// </summary>
		internal const int MAX_COLL_ROWS = 500;

		/// <summary>
		/// Owning panel; its fields, flags, status, in-memory database (IMDB) and main form are all
		/// reached through this reference.
		/// </summary>
		internal IDPanel Parent;
		
		/// <summary>
		/// Index is this query's slot in the panel's query list, and it is matched against
		/// PField.IdxPanel to find the fields the query feeds. FieldIndex stays -1 unless the query
		/// serves one single field; lookups then write code and description to that field only.
		/// </summary>
		internal int Index, FieldIndex = -1;

		/// <summary>
		/// Opened on demand by InitConnection before each execute. Its MaxRows is set only around
		/// the main find and is reset to 0 afterwards.
		/// </summary>
		internal IDConnection DB;
		/// <summary>
		/// Passed to Glb.ClassDB to choose how case-insensitive LIKE and date literals are written.
		/// </summary>
		internal int DBType;
		
		/// <summary>
		/// -1 means the query is not backed by an in-memory table. IMDBPrimaryTable receives
		/// inserts and deletes, and gets its own linked row when it differs from the data source.
		/// </summary>
		internal int IMDBDataSource = -1, IMDBPrimaryTable = -1;
		
		/// <summary>
		/// Unfiltered copy of the in-memory source table. It is taken on the first find so that
		/// later finds can restore the full data before applying a new filter.
		/// </summary>
		internal IMDBTable IMDBOrigTable;

		/// <summary>
		/// Key under which queries and parameters are traced in the debug engine.
		/// </summary>
		internal string iGuid;
		/// <summary>
		/// Set once ~~name~~ placeholders have been turned into ? by PrepareParam or PrepareLookup;
		/// while it is false, the next caller prepares again.
		/// </summary>
		internal bool QueryOK;
		/// <summary>
		/// Text slot that PrepareLookup last compiled into RS: 0 for plain lookups and value
		/// sources, 1 for auto-lookup and LKE. -1 forces the next lookup call to prepare again.
		/// </summary>
		internal int LastPreparedQueryIndex;

		/// <summary>
		/// Table name set on RS, after connection substitutions, before every insert, update,
		/// delete or blob write.
		/// </summary>
		internal string MstTableName;
		/// <summary>
		/// When set, the generated key of a new row is read back through this sequence instead of
		/// through the table and field.
		/// </summary>
		internal string SeqCode;
		/// <summary>
		/// Statement run before an insert to fill an empty auto-increment field; only its first
		/// column is used.
		/// </summary>
		internal string AIQuery;
		/// <summary>
		/// Row limit for the main find; zero leaves RS unlimited and gives MAX_COLL_ROWS for a
		/// document collection.
		/// </summary>
		internal int MaxRows;

		/// <summary>
		/// 1-based record number shown in the first panel row, so panel row r shows record
		/// ActualPosition + r. It is 0 while a find is failing.
		/// </summary>
		internal int ActualPosition;

		/// <summary>
		/// Clause pieces indexed by the Glb.SQL_* constants. FindData joins all six in index order,
		/// one per line, while PrepareLookup uses slot 0 or slot 1 alone as a complete lookup
		/// statement.
		/// </summary>
		internal string[] Text = new String[6];

		/// <summary>
		/// Shared by the main find, lookups, value sources and LKE searches; each of them replaces
		/// its command and its contents.
		/// </summary>
		internal IDCachedRowSet RS = new IDCachedRowSet();
		/// <summary>
		/// Where text of the last find. PrepareLastWhereClause later replaces its ? marks with
		/// literal values so the text stands on its own.
		/// </summary>
		internal string LastWhereClause = "";
		/// <summary>
		/// Index in Parent.Fields of the auto-increment field, or -1.
		/// </summary>
		internal int AIFieldIndex = -1;

		/// <summary>
		/// Cache of decoded lookups. Each PLookupValue pairs the parameter values of one execution
		/// with the values it returned, so rows that share the same codes are decoded without
		/// another query.
		/// </summary>
		internal System.Collections.ArrayList LookupValues = new System.Collections.ArrayList();
		/// <summary>
		/// Ordered bindings for the ? marks of a lookup statement; each one takes its value from a
		/// master field, from an in-memory table field or from a fixed Value.
		/// </summary>
		internal System.Collections.ArrayList LookupParams = new System.Collections.ArrayList();
		/// <summary>
		/// Emptied after every find and refresh.
		/// </summary>
		internal System.Collections.ArrayList UnboundData = new System.Collections.ArrayList();
		
		/// <summary>
		/// Fields that receive values from a chosen LKE row; PropName holds the result column to
		/// read. The list is created together with LKERows on the first AddLKEParam.
		/// </summary>
		internal System.Collections.ArrayList LKEParams = null;
		/// <summary>
		/// Panel rows waiting for an LKE search; UpdateLKE processes them and empties the list.
		/// </summary>
		internal System.Collections.ArrayList LKERows = null;
		/// <summary>
		/// Panel row of the last LKE query that was actually executed.
		/// </summary>
		internal int LastLKERow;
		/// <summary>
		/// Widening attempt, 0 to 4, that produced the current LKE rows. From 4 on, GetLKEValues
		/// also shows other columns that match the typed text.
		/// </summary>
		internal int LastLKETry;

		/// <summary>
		/// Document property indexes that FindData applies, in the order they were added, as
		/// collection sort keys on every document find.
		/// </summary>
		internal System.Collections.ArrayList DOSortCriteria;
		
		/// <summary>
		/// When set, LKE searches take master criteria from each field's LastQBE, and the result is
		/// always attached as a choice list instead of being applied to or blanking the fields.
		/// </summary>
		public bool QBEComboQuery;

		/// <summary>
		/// Cached answer of IsMultiSelect: -2 not computed yet, -1 yes, 0 no.
		/// </summary>
		internal int iIsMultiSelect = -2;
		
		/// <summary>
		/// Rows already chosen in a multi-selection combo while the panel is in QBE; GetLKEValues
		/// lists them first.
		/// </summary>
		internal IDCachedRowSet LkeMS;

		/// <summary>
		/// Column codes shown in choice lists. When set, they also decide which columns the text of
		/// a value-source item is built from.
		/// </summary>
		internal System.Collections.ArrayList VisibleColumns;
		/// <summary>
		/// Maps a column code to its header text. OrderColumns keeps the codes in the order they
		/// were added and also filters and orders the columns that GetLKEValues shows.
		/// </summary>
		internal System.Collections.Hashtable HeaderColumns;
		internal System.Collections.ArrayList OrderColumns;
		
		/// <summary>
		/// 1-based result column used as the description; 0 means the last column.
		/// </summary>
		internal int DecodeColumn;
		
		/// <summary>
		/// 0 shows every result column not read by an LKE parameter; any other value limits the
		/// display to VisibleColumns.
		/// </summary>
		internal int VisibilityColumnsMode;

		/// <summary>
		/// When true, changes are applied to RS but never sent to the database through
		/// acceptChanges.
		/// </summary>
		internal bool SkipRSSave;

		/// <summary>
		/// Bindings for the ~~table.field~~ placeholders of the main statement, in text order.
		/// Their values make up RSParam before the QBE values are appended.
		/// </summary>
		internal System.Collections.ArrayList QueryParameters = new System.Collections.ArrayList();
		/// <summary>
		/// One entry per blob on display, keyed by field and row bookmark. It is emptied after each
		/// find because bookmarks refer to the previous result.
		/// </summary>
		internal System.Collections.ArrayList BlobCache = new System.Collections.ArrayList();

		/// <summary>
		/// Positional values for the ? marks of the command now held in RS. For the main find it
		/// holds the QueryParameters values followed by NumQBEParameters QBE values.
		/// </summary>
		internal System.Collections.ArrayList RSParam = new System.Collections.ArrayList();
		/// <summary>
		/// Substituted text of the last find; RefreshQuery reuses it when the row limit has
		/// changed.
		/// </summary>
		internal string LastSQL = "";
		/// <summary>
		/// Number of trailing RSParam entries added by GetQBE; the next find removes them before
		/// rebuilding them.
		/// </summary>
		internal int NumQBEParameters;
		
		/// <summary>
		/// When true, LKE listings stop after the row limit and end with a "more values" entry.
		/// </summary>
		public bool LkeRSLimitedBySystem;
		
		
		/// <summary>
		/// Document is the current document. DocTempl, when set, is loaded with the QBE criteria to
		/// fill IDColl, and DocFilter filters an IDColl that is already loaded.
		/// </summary>
		public IDDocument Document, DocTempl, DocFilter;
		
		/// <summary>
		/// Collection shown by a document panel; null when the panel shows a single Document.
		/// </summary>
		public IDCollection IDColl;
		
		/// <summary>
		/// Update count of IDColl at the last fill or close, compared by CollIsModified.
		/// </summary>
		internal int CollUpdCount;
		
		/// <summary>
		/// IsDO routes every operation to documents. IsMasterDO makes DeleteRecord validate and
		/// save at once, and it suppresses AfterCommit during the panel's final update.
		/// </summary>
		public bool IsDO, IsMasterDO;
		
		/// <summary>
		/// Document count saved at find and fill time; RecordCount returns it for collections.
		/// </summary>
		public int LastRC;

		/// <summary>
		/// Sort keys for RS: one column index and one direction per key, with NumSort of them in
		/// use.
		/// </summary>
		internal int[] SortColumns;
		internal bool[] SortAscending;
		internal int NumSort;
		/// <summary>
		/// Sorted order of RS as 1-based record numbers, so LookupRows[k-1] is the record shown at
		/// sorted position k. Null when RS is read in its own order.
		/// </summary>
		internal int[] LookupRows;
		/// <summary>
		/// Current 1-based position within LookupRows; a value beyond its length means end of data.
		/// </summary>
		internal int CursorPos;

		/// <summary>
		/// State saved by ExtendLookup, so that a later call with a null link can restore the
		/// original lookup.
		/// </summary>
		private PLookupParam PreviousLookupParam, PreviousLkeParam;
		private IDDocument PreviuosDocument;

		/// <summary>
		/// The recordset gets a back reference to this query at construction.
		/// </summary>
		internal PQuery()
		{
			RS.pQuery = this;
		}

		/// <summary>
		/// PropType is the Text slot to set, one of the Glb.SQL_* indexes.
		/// </summary>
		internal void SetText(int PropType, string s)
		{
			Text[PropType] = s;
		}

		/// <summary>
		/// Runs the panel's search and leaves the source on its first record. With EmptyRS it runs
		/// with no rows: the where slot becomes false for RS, and the collection stays empty for
		/// documents. Returns false when BeforeFind cancels or when the RS execution fails. The
		/// document and in-memory paths return true after their own error handling.
		/// </summary>
		internal bool FindData(WebEntryPoint w, bool EmptyRS)
		{
			IDVariant v = new IDVariant();
			int i, j;
			string sClause = "", s;
			IDVariant WhereC, FromC, OrderC;
			bool CloneOk = true;
			int x;
			
			// A BeforeFind handler cancels the find by setting v to true.
			Parent.FireBeforeFind(v);
			if (v.isTrue())
			{
				w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 89, "PQuery.FindData", "Panel " + Parent.GetDTTCaption() + ": find data canceled");
				return false;
			}
			
			// Document path: the criteria go into the template document, not into SQL.
			if (IsDO)
			{
				if (DocTempl != null)
				{
					// The collection is emptied on every find; with EmptyRS it stays empty.
					IDColl.Clear();
					if (! EmptyRS)
					{
						DocTempl.Clear();
						NumQBEParameters = 0;
						for (i = 0; i < Parent.UMaster(); i++)
						{
							PField fld = Parent.bMaster(i);
							string s1 = fld.LastQBE;
							int propIndex = fld.GetDOIdx(DocTempl);
							if (! fld.QBELike || fld.HasConcept("DO_ID") || (fld.Flags & Glb.FLD_AUTOLOOKUP) != 0)
							{
								if (s1.Length > 0) s1 = "\u00a7" + s1;
							}
							// Named fields are set by code. Other fields are set only when the
							// template has the property; an index of 0 or less means it does not.
							if (fld.IsNamed)
							{
								DocTempl.SetNamedPropertyValue(fld.Code, new IDVariant(s1));
							}
							else if (propIndex > 0)
							{
								DocTempl.SetPropByIndex(propIndex, new IDVariant(s1));
							}
							// Counts the criteria actually set, including the prefixed ones.
							if (s1 != null && s1.Length > 0) NumQBEParameters++;
						}
						// For example, MaxRows 0 gives a limit of 500 documents.
						if (MaxRows > 0)
							IDColl.MaxRows = MaxRows;
						else
							IDColl.MaxRows = MAX_COLL_ROWS;
						// Explicit sort criteria replace any earlier sort and are applied in the
						// order they were added.
						if (DOSortCriteria != null)
						{
							IDColl.ClearSort();
							IEnumerator en = DOSortCriteria.GetEnumerator();
							while (en.MoveNext())
							{
								int so = (int) en.Current;
								IDColl.SortBy(so);
							}	
						}
						try
						{
							LastWhereClause = "";
							// Prepares the placeholder bindings on first use, so RSParam holds
							// current in-memory values before they are inlined below.
							if (! QueryOK)
								UpdateParam(false);
							// The template loads by a where string, not by parameters, so each
							// unquoted ? is replaced in turn by the literal of the next RSParam
							// value. A quote toggles op, so a ? inside a string literal is
							// skipped. For example, "a = ? and b = '?' and c = ?" with two values
							// fills the first and the last mark.
							s = Text[Glb.SQL_WHERE];
							if (s != null)
							{
								j = 0;
								foreach (IDVariant v1 in RSParam)
								{
									bool op = false;
									for (i = j; i < s.Length; i++)
									{
										if (s[i] == '\'')
											op = !op;
										else if (s[i] == '?' && ! op)
										{
											j = i;
											break;
										}
									}
									// No unquoted ? is left, so the remaining values are not used.
									if (i >= s.Length) break;
									s = s.Remove(i, 1);
									// Literal style for IDL.CSql: 0 for strings, 1 by default, and
									// for dates a style picked from the database class of the
									// template's metadata.
									int it = 1;
									switch (v1.Type)
									{
										case IDVariant.IDT_STRING:
											it = 0;
											break;
										case IDVariant.IDT_DATE:
											int jdbcType = DocTempl.GetMD().GetDBType();
											if (Glb.ClassDB(jdbcType) == 65)
												it = 2;
											else if (Glb.ClassDB(jdbcType) == 3590 || Glb.ClassDB(jdbcType) == 16384)
												it = 4;
											else if (Glb.ClassDB(jdbcType) == 65536)
												it = 6;
											else if (jdbcType == 4096 && DB.UseAS400Date)
												it = 7;
											else
												it = 3;
											break;
									}
									// The next scan starts at the inserted literal, whose own
									// quotes keep op balanced.
									s = s.Insert(i, IDL.CSql(v1, it, DB));
								}
							}
							// GetQBEClauses then returns the where text the collection actually
							// used, which is kept as LastWhereClause.
							DocTempl.LoadCollectionBE(IDColl, true, 0, s);
							WhereC = new IDVariant();
							FromC = new IDVariant();
							OrderC = new IDVariant();
							DocTempl.GetQBEClauses(IDColl, true, WhereC, FromC, OrderC);
							LastWhereClause = (WhereC.stringValue().Length > 0) ? "where " + WhereC.stringValue() : "";
						}
						catch (Exception e)
						{
							// On error the position drops to 0 and DBError fires with the find
							// operation code.
							w.DTTObj.AddMsg(DTTEngine.MSG_ERROR, "", 90, "PQuery.FindData", "Panel " + Parent.GetDTTCaption() + ": Find data error (" + e.Message + ")");
							CloneOk = false;
							ActualPosition = 0;
							Parent.FireDBError(new IDVariant(true), new IDVariant(false), e, Glb.PANOP_FIND, null);
						}
					}
				}
				// Runs even without a template: a collection that is already loaded is filtered in
				// memory with the same criteria and prefixes.
				if (IDColl != null && DocFilter != null)
				{
					DocFilter.Clear();
					for (int k = 0; k < Parent.UMaster(); k++)
					{
						PField fld = Parent.bMaster(k);
						string s1 = fld.LastQBE;
						int propIndex = fld.GetDOIdx(DocFilter);
						if (! fld.QBELike || fld.HasConcept("DO_ID") || (fld.Flags & Glb.FLD_AUTOLOOKUP) != 0)
						{
							if (s1.Length > 0) s1 = "\u00a7" + s1;
						}
						if (fld.IsNamed)
						{
							DocFilter.SetNamedPropertyValue(fld.Code, new IDVariant(s1));
						}
						else if (propIndex > 0)
						{
							DocFilter.SetPropByIndex(propIndex, new IDVariant(s1));
						}
					}
					IDColl.FilterDocs(DocFilter, true);
				}
				// Document results start at position 1 even when they are empty.
				ActualPosition = 1;
				if (IDColl != null) IDColl.MoveFirst();
				// The panel sort is applied only when there are at least two documents and a sort
				// list exists.
				if (IDColl != null && IDColl.Count() > 1)
					if (Parent.SortingList != null && Parent.SortingList.Count > 0)
					{
						EnableSorting(Parent.SortingList);
						GotoFirst();
					}
				if (IDColl != null)
				{
					// The count is read with UI mode on, and the mode is then put back to what it
					// was.
					bool orgUIMode = IDColl.UIMode();
					if (! orgUIMode) IDColl.set_UIMode(true);
					LastRC = IDColl.Count();
					if (! orgUIMode) IDColl.set_UIMode(false);
				}
				else
				{
					// Without a collection, a single bound document counts as one record.
					if (Document != null)
						LastRC = 1;
					else
						LastRC = 0;
				}
				// Blob entries keyed by old bookmarks are discarded.
				BlobCache.Clear();
				return true;
			}
			
			// In-memory path: filtering happens only when the panel allows searching; otherwise
			// the table is just rewound.
			if (IMDBDataSource > -1)
			{
				if ((Parent.Flags & Glb.PAN_CANSELECT) != 0)
				{
					// Collects the column index and criterion of each master field with a
					// non-empty QBE text, prefixing them as in the document path.
					ArrayList fldlist = new ArrayList();
					ArrayList vallist = new ArrayList();
					for (i = 0; i < Parent.UMaster(); i++)
					{
						PField fld = Parent.bMaster(i);
						s = fld.LastQBE;
						if (! fld.QBELike || fld.HasConcept("DO_ID") || (fld.Flags & Glb.FLD_AUTOLOOKUP) != 0)
						{
							if (s.Length > 0) s = "\u00a7" + s;
						}
						if (s.Length > 0)
						{
							fldlist.Add(fld.GetIMDBIdx());
							vallist.Add(new IDVariant(s));
						}
					}
					// A new snapshot is taken the first time, and again when the source table was
					// changed while it was not filtered. Otherwise the table is truncated and
					// refilled from the snapshot, so a new filter works on the full data and not
					// on the rows left by the previous filter.
					if (IMDBOrigTable == null || (Parent.IMDB.TblModified(IMDBDataSource, 1) && ! Parent.IMDB.Table(IMDBDataSource).IsFiltered))
					{
						IMDBOrigTable = new IMDBTable(Parent.IMDB);
						IMDBOrigTable.CopyFrom(Parent.IMDB.Table(IMDBDataSource), true);
					}
					else
					{
						Parent.IMDB.TblTruncate(IMDBDataSource);
						Parent.IMDB.Table(IMDBDataSource).CopyFrom(IMDBOrigTable, true);
					}
					// With no criteria, the table stays a full copy of the snapshot.
					if (fldlist.Count > 0)
						Parent.IMDB.TblFilter(IMDBDataSource, fldlist, vallist, IMDBTable.ATT_DB, true, Parent.MainFrm);
				}
				Parent.IMDB.TblMoveFirst(IMDBDataSource, IMDBTable.ATT_DB);
				ActualPosition = 1;
				Parent.UpdateDynRows(RecordCount());
				BlobCache.Clear();
				return true;
			}
			
			// Database path.
			if (! QueryOK) UpdateParam(false);
			// Drops the QBE values appended by the previous find before GetQBE appends new ones;
			// for example, 2 query values followed by 3 QBE values leaves 2.
			while (NumQBEParameters > 0)
			{
				RSParam.RemoveAt(RSParam.Count - 1);
				NumQBEParameters--;
			}
			// GetQBE appends the values for where criteria first, then those for having criteria.
			string sw = GetQBE(0);
			string hv = GetQBE(1);
			// Builds the statement from all six slots, each followed by a line break; the where
			// and having slots also take in the QBE criteria.
			for (i = 0; i < 6; i++)
			{
				switch (i)
				{
					case Glb.SQL_WHERE:
						if (! EmptyRS)
						{
							// For example, an empty slot with criteria "(A = ?)" gives "where ((A
							// = ?))", while a slot "where x=1" gives "where x=1" and then "and ((A
							// = ?))" on the next line.
							if (sw.Length == 0)
								LastWhereClause = Text[i] + "\r\n";
							else if (Text[i].Length == 0)
								LastWhereClause = "where (" + sw + ")\r\n";
							else
								LastWhereClause = Text[i] + "\r\nand (" + sw + ")\r\n";
							sClause = sClause + LastWhereClause;
						}
						else
						{
							// EmptyRS replaces the where slot with a false condition, so the
							// statement runs and returns no rows; RSParam is not passed in that
							// case.
							sClause = sClause + "where 0=1\r\n";
						}
						break;
					case Glb.SQL_HAVING:
						if (hv.Length == 0)
							sClause = sClause + Text[i] + "\r\n";
						else if (Text[i].Length == 0)
							sClause = sClause + "having (" + hv + ")\r\n";
						else
							sClause = sClause + Text[i] + "\r\nand (" + hv + ")\r\n";
						break;
					default:
						sClause = sClause + Text[i] + "\r\n";
						break;
				}
			}
			// Replaces any ~~table.field~~ placeholder still left in the assembled text with a
			// literal of the current in-memory value.
			IDVariant SQL = new IDVariant(sClause);
			PrepareParam(true, SQL);
			sClause = SQL.stringValue();
			// The unsubstituted text is put back into RS in finally, so RefreshQuery can apply
			// table substitution to the original command again.
			string sClauseOrg = sClause;
			sClause = Parent.MainFrm.HandleTableSubst(sClause, IDT.TBLSUBST_QUERY_FIND);
			try
			{
				ActualPosition = 0;
				// Tracing failures for parameters are ignored so they cannot stop the find.
				w.DTTObj.AddQuery(iGuid, Parent.GetDTTCaption() + " - Find data", "Panel find data", DTTEngine.DT_APPEND | DTTEngine.DT_QUERY_FIND, sClause);
				try
				{
					x = 1;
					foreach (IDVariant v1 in RSParam)
					{
						w.DTTObj.AddParameter(iGuid, Parent.Code, "Param " + x++, v1);
					}
				}
				catch (Exception e)
				{}
				// The recordset is opened read-only when the panel allows no insert, update or
				// delete.
				if ((Parent.Flags & Glb.PAN_CANINSERT) == 0 && (Parent.Flags & Glb.PAN_CANUPDATE) == 0 && (Parent.Flags & Glb.PAN_CANDELETE) == 0)
					RS.setReadOnly();
				else
					RS.setUpdatable();
				LastSQL = sClause;
				// The connection row limit applies only to this execution and is reset to 0 right
				// after it.
				DB.MaxRows = MaxRows;
				RS.setCommand(DB.ApplySubstitutions(sClause));
				RS.setMaxRows(MaxRows);
				InitConnection();
				if (EmptyRS)
					RS.execute(new ArrayList(), DB);
				else
					RS.execute(RSParam, DB);
				w.DTTObj.AddDBDataSource(RS, new StringBuilder(sClause));
				w.DTTObj.EndQuery(iGuid);
				DB.MaxRows = 0;
				// A previous sort permutation refers to the old rows, so it is dropped; StartSort
				// rebuilds it from the sort keys that are still set.
				if (LookupRows != null)
				{
					LookupRows = null;
					CursorPos = 1;
				}
				// Sorting and rewinding happen only when the result has rows.
				if (! RSEOF())
				{
					StartSort();
					GotoFirst();
				}
				BlobCache.Clear();
				ClearUnboundData();
				// Set to 1 only after a successful execute; the catch leaves it at 0.
				ActualPosition = 1;
			}
			catch (Exception e)
			{
				w.DTTObj.AddMsg(DTTEngine.MSG_ERROR, "", 90, "PQuery.FindData", "Panel " + Parent.GetDTTCaption() + ": Find data error (" + e.Message + ")");
				CloneOk = false;
				ActualPosition = 0;
				Parent.FireDBError(new IDVariant(true), new IDVariant(false), e, Glb.PANOP_FIND, null);
			}
			finally
			{
				if (! sClause.Equals(sClauseOrg))
					RS.setCommand(DB.ApplySubstitutions(sClauseOrg));
			}
			// Runs on success and on failure alike, replacing the ? marks of LastWhereClause with
			// literals.
			PrepareLastWhereClause();
			Parent.UpdateDynRows(RecordCount());
			return CloneOk;
		}

		/// <summary>
		/// Builds the QBE condition from the row-0 criteria of the master fields: nr 0 takes
		/// non-aggregate fields for the where clause, nr 1 takes FLD_ISAGGR fields for having. Each
		/// field's text is split on its QBE separator into alternatives joined with or, and the
		/// fields are joined with and. Every ? it writes adds one value to RSParam in the same
		/// order and raises NumQBEParameters. Returns an empty string when no field has criteria.
		/// </summary>
		private string GetQBE(int nr)
		{
			int i, j;
			string s;
			string sw = "";
			// PanelsLikeMode 2 adds a leading wildcard as well as the trailing one: "abc" becomes
			// "*abc*", and "abc*" otherwise.
			int mask = Parent.MainFrm.ParamsObj().PanelsLikeMode;

			for (i = 0; i < Parent.UMaster(); i++)
			{
				PField fld = Parent.bMaster(i);
				bool flLike = true;
				// Auto-lookup fields never use LIKE.
				if (! fld.QBELike || (fld.Flags & Glb.FLD_AUTOLOOKUP) != 0) flLike = false;
				// A single-criterion auto-lookup field is searched by its stored code, not by its
				// displayed text. A leading "=" makes it an exact match, except for the "." and
				// "!" shorthands.
				if (! fld.iMultiCriteria && (fld.Flags & Glb.FLD_AUTOLOOKUP) != 0)
				{
					s = fld.bValues(0).Value.stringValue();
					if (s.Length > 0 && ! s.Equals(".") && ! s.Equals("!"))
						s = "=" + s;
				}
				else
				{
					s = fld.bValues(0).Text;
				}
				// Aggregate fields feed only the having condition, and the others only the where
				// condition.
				if ((nr == 0 && (fld.Flags & Glb.FLD_ISAGGR) == 0) ||
					(nr == 1 && (fld.Flags & Glb.FLD_ISAGGR) != 0))
					if (s.Length > 0)
					{
						string swf = "";
						int l = -1;
						int fsl = -1;
						bool o = true;
						string ss;
						// Walks the alternatives: l is the next separator, fsl the previous one,
						// and o forces the first pass. Text starting with "=" is never split. For
						// example, "a;b" with separator ";" yields "a" and then "b".
						while (l >= 0 || o)
						{
							o = false;
							if (s[0] != '=')
								l = s.IndexOf(fld.GetQBESep(), l + 1);
							if (l >= 0)
								ss = s.Substring(fsl + 1, l - (fsl + 1));
							else
								ss = s.Substring(fsl + 1);
							string sw1 = "";
							// Up to two bound values per alternative; v[1] is used only by ranges.
							string[] v = {"", ""};
							if (ss.Length > 0)
							{
									// DO_ID fields: "." means not null and "!" means null. "#" or
									// "=" followed by exactly 20 characters gives <> or = on those
									// 20 characters, and anything else gives an equality on the
									// whole text.
									if (fld.HasConcept("DO_ID"))
									{
										if (ss.Equals("."))
											sw1 = "not " + fld.Expr + " is null";	
										else if (ss.Equals("!"))
											sw1 = fld.Expr + " is null";
										else if (ss[0] == '#' && ss.Length == 21)
										{
											sw1 = fld.Expr + " <> ?";
											v[0] = ss.Substring(1);	
										}
										else if (ss[0] == '=' && ss.Length == 21)
										{
											sw1 = fld.Expr + " = ?";
											v[0] = ss.Substring(1);	
										}
										else
										{
											sw1 = fld.Expr + " = ?";
											v[0] = ss;
										}
									}
									else
									{
										// ">x" is strictly greater when QBETrueLessThan is set,
										// and greater or equal otherwise. For data types 8 and 6 a
										// partial date turns it into ">= boundary". Mode 0 gives
										// the start of the date and mode 1 the point right after
										// it, as the ranges below pair them, so the strict form
										// excludes the whole named period.
										if (ss.Length > 1 && ss[0] == '>')
										{
											if (Parent.MainFrm.ParamsObj().QBETrueLessThan)
												sw1 = fld.Expr + " > ?";
											else
												sw1 = fld.Expr + " >= ?";
											v[0] = ss.Substring(1);
											if (fld.DataType == 8 || fld.DataType == 6)
											{
												IDVariant pt = IDL.ParsePartialDate(Parent.MainFrm, v[0], Parent.MainFrm.ParamsObj().QBETrueLessThan ? 1 : 0);
												if (pt.Type != IDVariant.IDT_NULL)
												{
													sw1 = fld.Expr + " >= ?";
													v[0] = pt.stringValue();
												}
											}
										}
										// "<x" is strictly less when QBETrueLessThan is set, and
										// less or equal otherwise. For partial dates the strict
										// form uses the start boundary and the other form the end
										// boundary, both with "<", so a month is either excluded
										// or included as a whole.
										if (ss.Length > 1 && ss[0] == '<')
										{
											if (Parent.MainFrm.ParamsObj().QBETrueLessThan)
												sw1 = fld.Expr + " < ?";
											else
												sw1 = fld.Expr + " <= ?";
											v[0] = ss.Substring(1);
											if (fld.DataType == 8 || fld.DataType == 6)
											{
												IDVariant pt = IDL.ParsePartialDate(Parent.MainFrm, v[0], Parent.MainFrm.ParamsObj().QBETrueLessThan ? 0 : 1);
												if (pt.Type != IDVariant.IDT_NULL)
												{
													sw1 = fld.Expr + " < ?";
													v[0] = pt.stringValue();
												}
											}
										}
										// "." alone means not null, and "!" alone means null.
										if (ss.Length == 1 && ss[0] == '.')
											sw1 = fld.Expr + " is not null";
										if (ss.Length == 1 && ss[0] == '!')
											sw1 = fld.Expr + " is null";
										// "#x" negates. A LIKE string field gets "not like" with
										// the same pattern rules as a plain search, other fields
										// get "<>", and a partial date must fall before its start
										// or at or after its end.
										if (ss.Length > 1 && ss[0] == '#')
										{
											ss = ss.Substring(1);
											if (flLike && Glb.ClassDT(fld.DataType) == Glb.DT_STRING)
											{
												ss = ss.Replace('%', '*');
												if ((fld.Flags & Glb.FLD_AUTOLOOKUP) == 0)
												{
													// Wildcards are added only when the text has none
													// and the field is not auto-lookup.
													if (ss.IndexOf("*") == -1) ss = ((mask == 2) ? "*" : "") + ss + "*";
												}
												int MaskFunMaxLen = 0;
												// A visual-style mask of ">" uppercases the pattern
												// and "<" lowercases it, leaving the column
												// unwrapped; without such a mask, a lower-case
												// function is chosen by database class.
												string newMask = Parent.VS.Mask(fld.VisualStyle);
												if (newMask.Equals(">"))
												{
													sw1 = "(";
													v[0] = ss.ToUpper();
												}
												else if (newMask.Equals("<"))
												{
													sw1 = "(";
													v[0] = ss.ToLower();
												}
												else 
												{
													switch (Glb.ClassDB(DBType))
													{
														case 65:
															sw1 = "lcase(";
															v[0] = ss.ToLower();
															break;
														case 408:
														case 12288:
														case 16384:
														case 32768:
														case 65536:
															sw1 = "lower(";
															v[0] = ss.ToLower();
															MaskFunMaxLen = DB.Unicode ? 4000 : 8000;
															break;
														case 3590:
															sw1 = "lower(";
															v[0] = ss.ToLower();
															MaskFunMaxLen = 2000;
															break;
														default:
															sw1 = "(";
															v[0] = ss;
															break;
													}	
													// Lower-casing is dropped when the field is longer
													// than the limit set above: 4000 or 8000 depending
													// on Unicode, or 2000. For example, MaxLength 5000
													// on a Unicode connection compares the text as
													// typed.
													if (MaskFunMaxLen > 0 && fld.MaxLength > MaskFunMaxLen)
													{
														sw1 = "(";
														v[0] = ss;
													}
												}
												IDVariant LikeValue = new IDVariant(v[0]);
												IDVariant LikeEscape = new IDVariant();
												// % was turned into * first, so both act as
												// wildcards. LikeEscape then adjusts the value and
												// returns an escape suffix for the clause, and *
												// becomes % only after that.
												IDL.LikeEscape(DBType, LikeValue, LikeEscape);
												v[0] = LikeValue.stringValue().Replace('*', '%');
												sw1 = sw1 + fld.Expr + ") not like ?" + LikeEscape.stringValue();
											}
											else
											{
												sw1 = fld.Expr + " <> ?";
												v[0] = ss;
												if (fld.DataType == 8 || fld.DataType == 6)
												{
													IDVariant start = IDL.ParsePartialDate(Parent.MainFrm, v[0], 0);
													IDVariant stop = IDL.ParsePartialDate(Parent.MainFrm, v[0], 1);
													if (start.Type != IDVariant.IDT_NULL)
													{
														sw1 = fld.Expr + " < ? or " + fld.Expr + " >= ?";
														v[0] = start.stringValue();
														v[1] = stop.stringValue();
													}
												}
											}
										}
										// "=x" is an exact match and overrides the rules below it.
										if (ss.Length > 1 && ss[0] == '=')
										{
											sw1 = fld.Expr + " = ?";
											v[0] = ss.Substring(1);	
										}
										else
										{
											// A trailing "&" on a string asks for a soundex match,
											// except on database classes 65, 32 and 16384, where
											// it becomes a trailing wildcard instead.
											if (Glb.ClassDT(fld.DataType) == Glb.DT_STRING && ss.Length > 1 && ss[ss.Length-1] == '&' && Glb.ClassDB(DBType) != 65 && Glb.ClassDB(DBType) != 32 && Glb.ClassDB(DBType) != 16384)
											{
												sw1 = "soundex(" + fld.Expr + ") = soundex(?)";
												v[0] = ss.Substring(0, ss.Length - 1);	
											}
											else if (Glb.ClassDT(fld.DataType) == Glb.DT_STRING && ss.Length > 1 && ss[ss.Length-1] == '&')
											{
												ss = ss.Substring(0, ss.Length - 1) + "*";
											}
											// Reached only when no prefix rule produced a
											// condition; a colon marks a range.
											if (sw1.Length == 0)
											{
												int iii;
												if ((iii = ss.IndexOf(":")) >= 0)
												{
													bool bonus = false;
													// Date-time fields need care because colons also
													// separate hours and minutes.
													if (Glb.ClassDT(fld.DataType) == Glb.DT_DATETIME)
													{
														bonus = true;
														IDVariant v0 = IDL.ParsePartialDate(Parent.MainFrm, ss.Substring(0, iii), 0);
														IDVariant v1 = IDL.ParsePartialDate(Parent.MainFrm, ss.Substring(iii + 1), 1);
														bool slash = v0.Type != IDVariant.IDT_NULL || v1.Type != IDVariant.IDT_NULL;
														// When the text holds date separators or either half
														// parses as a date, the split moves to the last
														// colon before the first date separator after the
														// first colon. For example, "1/1/20 10:00:2/1/20"
														// splits into "1/1/20 10:00" and "2/1/20".
														if (ss.IndexOfAny(new char[]{'/', '-'}) != -1 || slash)
														{
															for (j = iii + 1; j < ss.Length; j++)
															{
																if (ss[j] == ':')
																	iii = j;
																else if (ss[j] == '/' || ss[j] == '-')
																	break;
															}
															if (j <= ss.Length)
															{
																string s1 = ss.Substring(0, iii);
																string s2 = ss.Substring(iii + 1);
																if (s1.Length > 0 && s2.Length > 0)
																{
																	// When neither half is a partial date, a plain
																	// between is used. Otherwise parsed halves use their
																	// boundaries, so "1/1/20:31/1/20", with both halves
																	// parsed, runs from the start of the first day to
																	// the point right after the second.
																	if (v0.Type == IDVariant.IDT_NULL && v1.Type == IDVariant.IDT_NULL)
																	{
																		sw1 = fld.Expr + " between ? and ?";
																		v[0] = s1;
																		v[1] = s2;
																	}
																	else
																	{
																		sw1 = fld.Expr + " >= ?";
																		if (v0.Type == IDVariant.IDT_NULL)
																			v[0] = s1;
																		else
																			v[0] = v0.stringValue();
																		if (v1.Type == IDVariant.IDT_NULL)
																		{
																			sw1 = sw1 + " and " + fld.Expr + " <= ?";
																			v[1] = s2;
																		}
																		else
																		{
																			sw1 = sw1 + " and " + fld.Expr + " < ?";
																			v[1] = v1.stringValue();
																		}
																	}
																}
																else if (s1.Length > 0)
																{
																	sw1 = fld.Expr + " >= ?";
																	if (v0.Type == IDVariant.IDT_NULL)
																		v[0] = s1;
																	else
																		v[0] = v0.stringValue();
																}
																else if (s2.Length > 0)
																{
																	if (v1.Type == IDVariant.IDT_NULL)
																	{
																		sw1 = fld.Expr + " <= ?";
																		v[0] = s2;
																	}
																	else
																	{
																		sw1 = fld.Expr + " < ?";
																		v[0] = v1.stringValue();
																	}
																}
															}
														}
														else
														{
															// Time-only text: an odd number of colons above one
															// splits at the middle colon. "10:00:11:00" has
															// three colons and splits at the second into "10:00"
															// and "11:00". A single colon gives no range here
															// and falls through to the rules below.
															ArrayList cindex = new ArrayList();
															for (int j2 = 0; j2 < ss.Length; j2++)
															{
																if (ss[j2] == ':')
																	cindex.Add(j2);
															}
															if (cindex.Count > 2 && cindex.Count % 2 == 1)
															{
																iii = (int) cindex[(cindex.Count - 1) / 2];
																string s1 = ss.Substring(0, iii);
																string s2 = ss.Substring(iii + 1);
																if (s1.Length > 0 && s2.Length > 0)
																{
																	sw1 = fld.Expr + " between ? and ?";
																	v[0] = s1;
																	v[1] = s2;
																}
																else if (s1.Length > 0)
																{
																	sw1 = fld.Expr + " >= ?";
																	v[0] = s1;
																}
																else if (s2.Length > 0)
																{
																	sw1 = fld.Expr + " <= ?";
																	v[0] = s2;
																}
															}
														}
													}
													// Other types split at the first colon: "10:20"
													// gives between 10 and 20, "10:" gives >= 10 and
													// ":20" gives <= 20.
													if (! bonus)
													{
														string s1 = ss.Substring(0, iii);
														string s2 = ss.Substring(iii + 1);
														if (s1.Length > 0 && s2.Length > 0)
														{
															sw1 = fld.Expr + " between ? and ?";
															v[0] = s1;
															v[1] = s2;
														}
														else if (s1.Length > 0)
														{
															sw1 = fld.Expr + " >= ?";
															v[0] = s1;
														}
														else if (s2.Length > 0)
														{
															sw1 = fld.Expr + " <= ?";
															v[0] = s2;
														}
													}
												}
											}
											// Plain value: on data types 8 or 6, a parsable
											// partial date becomes a half-open range over the
											// whole period, so a month matches any instant within
											// it.
											if (sw1.Length == 0)
											{
												//gestione sintassi hh.mm.ss
												bool bDateTime = (ss.IndexOf(" ") >= 0 && (ss.IndexOf(":") >= 0 || ss.IndexOf(".") >= 0 )) ? true : false;

												IDVariant start = IDL.ParsePartialDate(Parent.MainFrm, ss, 0);
												IDVariant stop = IDL.ParsePartialDate(Parent.MainFrm, ss, 1);
												if (fld.DataType == 8 || fld.DataType == 6)
												{
													if (start.Type != IDVariant.IDT_NULL)
													{
														sw1 = fld.Expr + " >= ? and " + fld.Expr + " < ?";
														v[0] = start.stringValue();
														v[1] = stop.stringValue();
													}
												}
												// Otherwise, data type 8 without a time part, or
												// type 6 on database class 65536, covers the whole
												// day up to 23:59:59 when the value parses as a
												// date, and uses equality when it does not. Strings
												// may get LIKE, and everything else gets equality.
												if (sw1.Length == 0)
												{
													if (fld.DataType == 8 && !bDateTime || Glb.ClassDB(DBType) == 65536 && fld.DataType == 6)
													{
														start = new IDVariant(ss, IDVariant.IDT_DATE);
														if (start.Type != IDVariant.IDT_NULL)
														{
															sw1 = fld.Expr + " between ? and ?";
															v[0] = ss;
															v[1] = ss + " 23:59:59";
														}
														else
														{
															sw1 = fld.Expr + " = ?";
															v[0] = ss;
														}
													}
													else if (flLike && Glb.ClassDT(fld.DataType) == Glb.DT_STRING)
													{
														// Same pattern building as the "#" branch, but
														// producing like instead of not like.
														ss = ss.Replace('%', '*');
														if ((fld.Flags & Glb.FLD_AUTOLOOKUP) == 0)
														{
															if (ss.IndexOf("*") == -1) ss = ((mask == 2) ? "*" : "") + ss + "*";
														}
														int MaskFunMaxLen = 0;
														string newMask = Parent.VS.Mask(fld.VisualStyle);
														if (newMask.Equals(">"))
														{
															sw1 = "(";
															v[0] = ss.ToUpper();
														}
														else if (newMask.Equals("<"))
														{
															sw1 = "(";
															v[0] = ss.ToLower();
														}
														else
														{
															switch (Glb.ClassDB(DBType))
															{
																case 65:
																	sw1 = "lcase(";
																	v[0] = ss.ToLower();
																	break;
																case 408:
																case 12288:
																case 16384:
																case 32768:
																case 65536:
																	sw1 = "lower(";
																	v[0] = ss.ToLower();
																	MaskFunMaxLen = DB.Unicode ? 4000 : 8000;
																	break;
																case 3590:
																	sw1 = "lower(";
																	v[0] = ss.ToLower();
																	MaskFunMaxLen = 2000;
																	break;
																default:
																	sw1 = "(";
																	v[0] = ss;
																	break;
															}
															if (MaskFunMaxLen > 0 && fld.MaxLength > MaskFunMaxLen)
															{
																sw1 = "(";
																v[0] = ss;
															}
														}
														IDVariant LikeValue = new IDVariant(v[0]);
														IDVariant LikeEscape = new IDVariant();
														IDL.LikeEscape(DBType, LikeValue, LikeEscape);
														v[0] = LikeValue.stringValue().Replace('*', '%');
														sw1 = sw1 + fld.Expr + ") like ?" + LikeEscape.stringValue();
													}
													else
													{
														sw1 = fld.Expr + " = ?";
														v[0] = ss;
													}
												}
											}
										}
									}
								// Each non-empty bound is trimmed and converted through the
								// field's row-0 value object, and its resulting Value is added to
								// RSParam in the order of the ? marks in sw1.
								for (int j2 = 0; j2 < v.Length; j2++)
								{
									if (v[j2].Length > 0)
									{
										fld.bValues(0).Validate(v[j2].Trim());
										RSParam.Add(fld.bValues(0).Value);
										NumQBEParameters++;
									}
								}
								// Alternatives are joined with or inside one group per field.
								// Ignoring any escape suffix, "a;b" on a LIKE field with a class
								// that uses lower gives ((lower(F) like ?) or (lower(F) like ?)).
								if (sw1.Length > 0)
								{
									if (swf.Length > 0)
										swf = swf + " or ";
									swf = swf + "(" + sw1 + ")";
								}
							}
							fsl = l;
						}
						// Field groups are joined with and.
						if (swf.Length > 0)
						{
							if (sw.Length > 0)
								sw = sw + " and ";
							sw = sw + "(" + swf + ")";
						}
					}
			}
			return sw;
		}

		internal void FillPanel(WebEntryPoint w)
		{
			FillPanel(w, true);
		}

		/// <summary>
		/// Copies up to NumRows records from the source's current position into the panel rows, so
		/// callers position the source first. Every field buffer is cleared first, and a null w
		/// stops there; that is how CloseData empties the panel. Afterwards the lookup queries
		/// decode all rows and the master in-memory table is loaded from the active row.
		/// </summary>
		internal void FillPanel(WebEntryPoint w, bool flLKE)
		{
			Parent.RD3Change(RD3Glb.PAN_NUMROWS);
			Parent.RD3Change(RD3Glb.PAN_TOTALROWS);
			int i;
			for (i = 0; i < Parent.UFields(); i++)
				Parent.bFields(i).ClearBuffer(flLKE);

			if (w == null)
				return;
			
			int j;
			int k;
				// An exception stops the copy silently, leaving the later rows cleared; the
				// lookups below still run.
				try
				{
					// UI mode stays on for the whole copy and is switched off after the lookups;
					// the update count is saved for CollIsModified.
					if (IsDO && IDColl != null)
					{
						IDColl.set_UIMode(true);
						CollUpdCount = IDColl.UpdateCount();
						LastRC = IDColl.Count();
					}				
					for (j = 0; j < Parent.NumRows; j++)
					{
						// Stops at the end of the source; a lone Document without a collection
						// supplies only row 0.
						if (IsDO)
						{
							if (IDColl != null)
							{
								if (IDColl.IsEof()) break;
							}
							else if (Document != null)
							{
								if (j > 0) break;
							}
							else
								break;
						}
						else if (IMDBDataSource == -1)
						{
							if (RSEOF()) break;
						}
						else
						{
							if (Parent.IMDB.Eof(IMDBDataSource, IMDBTable.ATT_DB)) break;
						}
						Parent.SetRowError(j, "");
						if (IsDO)
						{
							// k1 is the 0-based record index of the row: ActualPosition 11 and j 2
							// give 12. A document whose update count differs from the cached one
							// invalidates that record's cached list and form output.
							int k1 = GetAttRecNumber() + j - 1;
							if (IDColl != null) Document = IDColl.GetAt();
							int updCount = Document.UpdateCount();
							if (Parent.RD3UpdateCount != null)
							{
								if (k1 >= Parent.RD3UpdateCount.Length || Parent.RD3UpdateCount[k1] != updCount)
								{
									if (k1 < Parent.RD3ListCache.Length) Parent.RD3ListCache[k1] = false;
									if (k1 < Parent.RD3FormCache.Length) Parent.RD3FormCache[k1] = false;
								}
								if (k1 < Parent.RD3UpdateCount.Length) Parent.RD3UpdateCount[k1] = updCount;	
							}
							Parent.set_RowUpdateCount(j, updCount);
						}
						for (k = 0; k < Parent.UMaster(); k++)
						{
							if (IsDO)
								Parent.bMaster(k).SetDOBuffer(j, Document, this);
							else if (IMDBDataSource > -1)
								Parent.bMaster(k).SetIMDBBuffer(j, IMDBDataSource, this);
							else
								Parent.bMaster(k).SetBuffer(j, RS, this);
						}
						if (IsDO)
						{
							// Dumping errors may move the collection, so its position is saved and
							// restored.
							int pos = 0;
							if (IDColl != null) pos = IDColl.AbsolutePosition();
							Parent.DumpDocErrors(Document, j, false, null);
							if (IDColl != null) IDColl.set_AbsolutePosition(pos);
						}
						// Advances the source by one record; for RS the move follows the sort
						// permutation.
						if (IsDO)
						{
							if (IDColl != null) IDColl.MoveNext();
						}
						else if (IMDBDataSource > -1)
							Parent.IMDB.TblMoveNext(IMDBDataSource, IMDBTable.ATT_DB);
						else
							GotoNext();
					}
				}
				catch (Exception e)
				{ }
			DoUpdateLookups(-1, w);
			UpdateIMDB(Parent.AttR, true, true, true);
			if (IsDO && IDColl != null) IDColl.set_UIMode(false);
			// Row selection is redrawn for multiple-selection panels and for document panels.
			if (Parent.ShowMultipleSel() || IsDO)
				Parent.SetRDRowSel(-1, true);
		}

		/// <summary>
		/// Number of records in the source, or -1 when RS is closed or throws. When RS cannot tell
		/// its count, ActualPosition + 100 is returned so scrolling can still move forward; at
		/// position 40 that is 140.
		/// </summary>
		public int RecordCount()
		{
			if (IsDO)
			{
				if (IDColl != null)
					return LastRC;
				else if (Document != null)
					return 1;
				else
					return 0;
			}
			else if (IMDBDataSource > -1)
				return Parent.IMDB.TblNumRows(IMDBDataSource);
			else
			{
				try
				{
					if (! RS.IsOpen()) return -1;
					if (RS.RecordCount() == -1) return ActualPosition + 100;
					return RS.RecordCount();
				}
				catch (Exception e)
				{
					return -1;
				}
			}
		}

		internal int GetAttRecNumber()
		{
			return ActualPosition;
		}

		/// <summary>
		/// Relative move; the clamping happens in ScrollTo.
		/// </summary>
		internal void ScrollBy(int n)
		{
			ScrollTo(ActualPosition + n);
		}

		/// <summary>
		/// Moves the first panel row to record n, clamped to 1..RecordCount. A list-mode panel
		/// whose flags include FLD_AUTOLOOKUP may go one past the end, such as 21 of 20, and the
		/// source is then placed after its last record. For RS the move follows the sort
		/// permutation, and errors are ignored.
		/// </summary>
		internal void ScrollTo(int n)
		{
			bool IsTable = (Parent.PanelMode == Glb.PANEL_LIST) && ((Parent.Flags & Glb.FLD_AUTOLOOKUP) != 0);
			bool reposstop = false;
			ActualPosition = n;
			if (IsTable)
			{
				if (ActualPosition > RecordCount())
				{
					ActualPosition = RecordCount() + 1;
					reposstop = true;
				}
			}
			else
			{
				// For example, 25 of 20 records becomes 20; with no records, the next line lifts
				// the value to 1.
				if (ActualPosition > RecordCount()) ActualPosition = RecordCount();
			}
			if (ActualPosition < 1) ActualPosition = 1;
			if (IsDO)
			{
				if (IDColl != null)
				{
					IDColl.set_UIMode(true);
					if (reposstop)
					{
						IDColl.MoveLast();
						IDColl.MoveNext();
					}
					else
					{
                                                IDColl.set_AbsolutePosition(ActualPosition);
					}
					IDColl.set_UIMode(false);
					return;
				}
			}
			else if (IMDBDataSource > -1)
			{
				if (reposstop)
				{
					Parent.IMDB.TblMoveLast(IMDBDataSource, IMDBTable.ATT_DB);
					Parent.IMDB.TblMoveNext(IMDBDataSource, IMDBTable.ATT_DB);
					return;
				}
				// In-memory tables are positioned by rewinding and stepping n-1 times.
				Parent.IMDB.TblMoveFirst(IMDBDataSource, IMDBTable.ATT_DB);
				for (int i = 1; i < ActualPosition; i++)
					Parent.IMDB.TblMoveNext(IMDBDataSource, IMDBTable.ATT_DB);
			}
			else
			{
				try
				{
					if (reposstop)
					{
						GotoLast();
						GotoNext();
					}
					else
					{
						GotoAbsolute(ActualPosition);
					}
				}
				catch (Exception e)
				{ }
			}
		}

		/// <summary>
		/// Releases the result: closes RS on the database path, empties a template-filled
		/// collection and records its update count, then clears every panel buffer. All errors are
		/// ignored.
		/// </summary>
		internal void CloseData()
		{
			try
			{
				if (IMDBDataSource == -1 && ! IsDO) RS.Close();
				if (IsDO && DocTempl != null)
				{
					IDColl.Clear();
					CollUpdCount = IDColl.UpdateCount();
				}
				FillPanel(null);
			}
			catch (Exception e)
			{}
		}

		/// <summary>
		/// Decodes lookup values for panel row riga, or for every panel row when riga is -1. In
		/// QBE, when a lookup source holds several separated values, the lookup runs once per
		/// value. giro is set to the value index, each value is temporarily written into the
		/// source, and the original text and value are restored afterwards.
		/// </summary>
		internal void UpdateLookup(int riga, WebEntryPoint w)
		{
			int r = riga, rf = riga;

			if (riga == -1) {
				r = 0; rf = Parent.NumRows - 1;
			}
			
			// Slot 0 holds the lookup statement; a previous auto-lookup or LKE preparation of slot
			// 1 must be replaced.
			if (! QueryOK || LastPreparedQueryIndex != 0) PrepareLookup(0);

			if (IsDO && Document != null)
			{
				foreach (PLookupParam elm in LookupParams)
				{
					// Parameters that point at the panel's own master table are rebound once to
					// the master field with the same code, so they read the row buffer instead of
					// the table.
					if (elm.TblIdx == Parent.MstTblIndex)
					{
						string Code = Parent.IMDB.FldCode(elm.TblIdx, elm.FldIdx);
						elm.TblIdx = -1;
						for (int i1 = 0; i1 < Parent.UMaster(); i1++)
						{
							if (Parent.bMaster(i1).Code.Equals(Code))
							{
								elm.MstField = Parent.bMaster(i1);
								break;
							}
						}
					}
					// Property names resolve to indexes once. PropName is then cleared, so a
					// failed name is not retried and PropIdx stays below 1.
					if (elm.PropIdx == -1 && elm.PropName.Length > 0) 
					{
						elm.PropIdx = Document.GetPropIndex(elm.PropName);
						if (elm.PropIdx < 1) elm.PropIdx = Document.GetPropertyIndex(elm.PropName);
						if (elm.PropIdx < 1)
						{
							Parent.MainFrm.DTTObj.AddMsg(DTTEngine.MSG_WARNING, Parent.iGuid, 100, "PQuery.UpdateLookup", "Cannot Find Document Property <" + elm.PropName + " in document: " + Document);
						}
						elm.PropName = "";
					}
				}
			}

			//compatibilità multiselezione
			for (int ir = r; ir <= rf; ir++)
			{
				PLookupParam elm = null;
				string[] vals = null;
				// Only QBE criteria can carry several values, and only parameters without a fixed
				// Value are checked; the first one holding more than one value drives the
				// repetition.
				if (Parent.Status() == Glb.PS_QBE)
				{
					foreach (PLookupParam el in LookupParams)
					{
						if (el.Value == null)
						{
							if (el.MstField != null)
							{
								if (! el.MstField.iMultiCriteria && (el.MstField.Flags & Glb.FLD_AUTOLOOKUP) != 0)
								{
									string s = el.MstField.bValues(ir).Value.stringValue();
									char[] cc = {el.MstField.GetQBESep()[0]};
									vals = s.Split(cc);
								}
								else
								{
									string s = el.MstField.bValues(ir).Text;
									char[] cc = {el.MstField.GetQBESep()[0]};
									vals = s.Split(cc);
								}
							}
							else
							{
								// In-memory sources split on ";", or on a space when the field has
								// data type 12 and maximum length 20.
								string sep = ";";
								if (Parent.IMDB.GetFldDataType(el.TblIdx, el.FldIdx) == 12 && Parent.IMDB.GetFldMaxLength(el.TblIdx, el.FldIdx) == 20)
									sep = " ";
								string s = Parent.IMDB.Value(el.TblIdx, el.FldIdx, 0).stringValue();
								char[] cc = {sep[0]};
								vals = s.Split(cc);
							}
							if (vals.Length > 1)
							{
								elm = el;
								break;
							}
						}
					}
				}
				if (elm == null)
				{
					UpdateLookupRow(ir, w, -1);                                                               
				}
				else
				{
					IDVariant vOrg = null;
					string sOrg = null;
					if (elm.MstField != null)
					{
						sOrg = elm.MstField.bValues(ir).Text;
						vOrg = new IDVariant(elm.MstField.bValues(ir).Value);
					}
					else
					{
						vOrg = Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0);
					}
					for (int l = 0; l < vals.Length; l++)
					{
						if (elm.MstField != null)
						{
							elm.MstField.bValues(ir).Value = new IDVariant(vals[l], IDL.DataType2IDVariantType(elm.MstField.DataType));						
						}
						else
						{
							Parent.IMDB.set_Value(elm.TblIdx, elm.FldIdx, 0, new IDVariant(vals[l]));
						}
						// giro 0 for the first value lets the row routine reset multi-selection
						// rows; higher values append to what the earlier values produced.
						UpdateLookupRow(ir, w, l);
					}
					if (elm.MstField != null)
					{
						elm.MstField.bValues(ir).Text = sOrg;	
						elm.MstField.bValues(ir).Value = vOrg;				
					}
					else
					{
						Parent.IMDB.set_Value(elm.TblIdx, elm.FldIdx, 0, new IDVariant(vOrg));
					}
				}
			}
		}
		
		/// <summary>
		/// Decodes one panel row for one value; giro is -1 when not repeating. For documents, the
		/// lookup document is filled from the parameters and loaded only when its key is usable.
		/// For SQL, results come from LookupValues or are fetched and cached, then written into the
		/// fields this query feeds. When giro is above 0, codes and texts are appended to those of
		/// earlier values and LastValue is restored.
		/// </summary>
		private void UpdateLookupRow(int riga, WebEntryPoint w, int giro)
		{
			bool flNoRow = false;
			
			if (IsDO)
			{
				bool flDOIdUse = false;
				bool flDOIdOverLap = false;
				if (Document != null)
				{
					DOMDObj mdd = Document.GetMD();

					//Fase di assegnamento valori collezione master
					Document.Clear();
					// Parameters with a source copy only non-null values, while fixed values are
					// always set. flDOIdUse records that a master field supplied a value, and
					// flDOIdOverLap that one of them went into a primary-key property.
					foreach (PLookupParam elm in LookupParams)
					{
						if (elm.Value == null)
						{
							IDVariant curr;
							if (elm.MstField != null)
							{
								curr = elm.MstField.bValues(riga).Value;
								if (elm.MstField.IsExtended && elm.MstField.IDLista.Length > 0)
								{
									int propIndex = Document.GetPropertyIndex("DO_LISTID", true, true, true, true);
									if (propIndex > 0)
									{
										Document.SetPropByIndex(propIndex, new IDVariant(elm.MstField.IDLista));
									}
								}
							} else 
							{
								curr = Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0);
							}
							if (elm.PropIdx > 0 && curr.Type != IDVariant.IDT_NULL)
							{
								Document.SetPropByIndex(elm.PropIdx, curr);
								if (elm.MstField != null)
								{
									flDOIdUse = true;
									if (mdd.GetProp(elm.PropIdx).PK) flDOIdOverLap = true;
								}
							}
						}
						else
						{
							Document.SetPropByIndex(elm.PropIdx, elm.Value);
						}
					}
					
					// flNoRow stays true while the key looks complete: a DO_CODE property with a
					// value settles it, and a null primary-key property not covered by the
					// document's master query makes it false.
					flNoRow = true;
					//Valutazione completezza chiave primaria per eventuale esecuzione LKE
					for (int i = 1; i <= mdd.GetNumProp(); i++)
					{
						DOMDProp mdp = mdd.GetProp(i);
						if ("DO_CODE".Equals(mdp.Concept) && Document.GetPropByIndex(i).Type != IDVariant.IDT_NULL)
						{
							flNoRow = true;							
							break;
						}
						else if (flNoRow && mdp.PK && Document.GetPropByIndex(i).Type == IDVariant.IDT_NULL)
						{
							string[] masterQuery = new string[Glb.SQL_MAXQUERIES];
							ArrayList propIdxList = new ArrayList();
							Document.GetMasterQuery(masterQuery, new IDVariant(), propIdxList);
							if (propIdxList.IndexOf(mdp.Index) == -1)
							{
								flNoRow = false;
							}
						}
					}
					// Without a complete key, or without a master value on a key property, the
					// document is cleared instead of loaded. The warning is shown only outside QBE
					// and only for rows that are not new and untouched.
					if ((! flNoRow || ! flDOIdOverLap))
					{
						Document.Clear();
						bool flNewRow = false;
						if (Parent.IsDO() && Parent.Status() != Glb.PS_UPDATE)
						{
							flNewRow = Parent.GetDocument(riga) == null;
						}
						else
						{
							flNewRow = Parent.IsNewRow(riga) && ! Parent.IsRowModified(riga);
						}
						if (Parent.Status() != Glb.PS_QBE && ! flNewRow)
						{
							w.DTTObj.AddMsg(DTTEngine.MSG_WARNING, "", 88, "PQuery.UpdateLookup", "Panel " + Parent.GetDTTCaption() + ": the lookup query was not performed for row " + (riga + 1) + " because the primary key is non complete.");
						}
					}
					else
					{
						// If the document reports updates, the fixed values are written again
						// before loading.
						if (Document.Updated())
						{
							foreach (PLookupParam elm in LookupParams)
							{
								if (elm.Value != null && elm.PropIdx > 0)
									Document.SetPropByIndex(elm.PropIdx, elm.Value);
							}
						}
						// Loading happens only when a master field supplied a value.
						if (flDOIdUse)
							Document.LoadLookupValues(true);
					}
					
					// In multi-select QBE the results are gathered in LkeMS. Its columns are built
					// once from properties that have a DB or IOT code and a data type other than
					// 10. Its rows are emptied for the first value, and a row is added when a
					// master value went into a key property.
					if (IsMultiSelect() && Parent.Status() == Glb.PS_QBE)
					{
						if (LkeMS == null)
						{
							LkeMS = new IDCachedRowSet();
							ArrayList indexes = new ArrayList();
							for (int i = 1; i <= mdd.GetNumProp(); i++)
							{
								DOMDProp prop = mdd.GetProp(i);
								if (prop.DBCode != null && prop.DBCode.Length > 0 || prop.IOTCode.Length > 0)
									if (prop.DataType != 10)
										indexes.Add(i);
							}
							IDCachedRowSetMetaData md = new IDCachedRowSetMetaData();
							md.Columns = new DataColumn[indexes.Count];
							for (int i = 0; i < indexes.Count; i++)
							{
								DOMDProp prop = mdd.GetProp((int) indexes[i]);
								md.Columns[i] = new DataColumn(prop.ObjTag, IDCachedRowSetMetaData.GetCSharpType(prop.DataType));
							}
							LkeMS.setMetaData(md);
						}
						else
						{
							if (giro <= 0) LkeMS.RemoveAllRows();
						}
						if (flDOIdOverLap)
						{
							ArrayList vals = new ArrayList();
							for (int i = 1; i <= mdd.GetNumProp(); i++)
							{
								DOMDProp prop = mdd.GetProp(i);
								if (prop.DBCode != null && prop.DBCode.Length > 0 || prop.IOTCode.Length > 0)
									if (prop.DataType != 10)
										vals.Add(Document.GetPropByIndex(i));
							}
							LkeMS.AddRow(vals);
						}
					}
					
					// Auto-lookup query: the field gets the document's code and description,
					// joined to earlier ones with the QBE and combo separators when giro is above
					// 0.
					if (FieldIndex > -1)
					{
						PField Fld = Parent.bFields(FieldIndex);
						IDVariant lasto = Fld.bValues(riga).LastValue;
						IDVariant Code = Document.GetAutoLookupCode();
						IDVariant Desc = Document.GetAutoLookupDescription();
						if (giro > 0)
						{
							Code = new IDVariant(Fld.bValues(riga).Value.stringValue() + Fld.GetQBESep() + Code.stringValue());
							Desc = new IDVariant(Fld.bValues(riga).Text + w.ComboNameSep + Desc.stringValue());
						}
						Fld.bValues(riga).SetAutoLookupValues(new IDVariant(Code), new IDVariant(Desc));
						if (giro > 0)
							Fld.bValues(riga).LastValue = new IDVariant(lasto);
					}
					else
					{
						// Other lookups: every field fed by this query is refreshed; in an
						// extended lookup (PreviuosDocument set) the field shows the linked
						// document's name.
						for (int i = 0; i < Parent.UFields(); i++)
						{
							PField Fld = Parent.bFields(i);
							if (Fld.IdxPanel == Index)
							{
								string v0 = Fld.bValues(riga).Text;
								IDVariant lasto = Fld.bValues(riga).LastValue;
								if (PreviuosDocument != null)
									Fld.bValues(riga).SetValue(new IDVariant((giro > 0 ? Fld.bValues(riga).Text + w.ComboNameSep : "") + Document.GetName()));
								else
									Fld.SetDOBuffer(riga, Document, this, giro);
								if (giro > 0)
									Fld.bValues(riga).LastValue = new IDVariant(lasto);									
								// Only a text that actually changed is flagged for the RD3 client.
								if (v0 != Parent.bFields(i).bValues(riga).Text) Parent.bFields(i).bValues(riga).RD3Change(RD3Glb.VAL_TEXT);
							}
						}
						return;
					}
				}
			}
			else
			{
				bool flNew = false;
				PLookupValue pls = null;
				bool newrs = true;
				// Searches the cache for an entry whose parameter list equals the current values,
				// element by element in LookupParams order.
				foreach (PLookupValue pl in LookupValues)
				{
					pls = pl;
					flNew = true;
					int i = 0;

					foreach (PLookupParam elm1 in LookupParams)
					{
						IDVariant param1 = (IDVariant) pls.ParamList[i];
						IDVariant param2;
						if (elm1.MstField != null)
						{
							param2 = elm1.MstField.bValues(riga).Value;
							if (! param1.Equals(param2))
							{
								flNew = false;
								break;
							}
						}
						else
						{
							param2 = Parent.IMDB.Value(elm1.TblIdx, elm1.FldIdx, 0);
							if (! param1.Equals(param2))
							{
								flNew = false;
								break;
							}
						}
						i++;
					}
					if (flNew)
						break;
				}
				// Cache miss: a new entry is registered before executing, and RSParam is rebuilt
				// from copies of the current values, which also become the entry's key.
				if (! flNew)
				{
					pls = new PLookupValue();
					LookupValues.Add(pls);
					RSParam.Clear();
					
					foreach (PLookupParam elm1 in LookupParams)
					{
						if (elm1.MstField != null)
						{
							IDVariant param1 = new IDVariant(elm1.MstField.bValues(riga).Value);
							RSParam.Add(param1);
							pls.ParamList.Add(param1);
						}
						else
						{ 
							IDVariant param1 = new IDVariant(Parent.IMDB.Value(elm1.TblIdx, elm1.FldIdx, 0));
							RSParam.Add(param1);
							pls.ParamList.Add(param1);
						}
					}
					// Table substitution applies to this execution only; finally puts the original
					// command back.
					string RSBak = RS.getCommand();

					string RSNew = Parent.MainFrm.HandleTableSubst(RSBak, IDT.TBLSUBST_QUERY_LOOKUP);
					if (! RSNew.Equals(RSBak)) RS.setCommand(RSNew);

					newrs = true;
					try
					{
						//Esecuzione Query
						w.DTTObj.AddQuery(iGuid, Parent.GetDTTCaption() + " - Update lookup (row " + (riga + 1) + ")", "Update Lookup query", DTTEngine.DT_APPEND | DTTEngine.DT_QUERY_FIND, RS.getCommand());
						try
						{
							int x = 1;
							foreach (IDVariant pv in RSParam)
							{
								w.DTTObj.AddParameter(iGuid, Parent.Code, "Param " + x++, pv);
							}
						}
						catch (Exception e)
						{}
						InitConnection();
						RS.execute(RSParam, DB);
						w.DTTObj.AddDBDataSource(RS, new StringBuilder(RS.getCommand()));
						w.DTTObj.EndQuery(iGuid);
						// More than one row is only reported; the first row is used.
						if (RS.RecordCount() > 1)
							w.DTTObj.AddMsg(DTTEngine.MSG_WARNING, "", 91, "PQuery.UpdateLookup", "Panel " + Parent.GetDTTCaption() + ": the lookup query returned more than one records (Num Records = " + RS.RecordCount() + ")");

						if (newrs)
						{
							if (LkeMS == null && IsMultiSelect() && Parent.Status() == Glb.PS_QBE)
							{
								LkeMS = new IDCachedRowSet();
								LkeMS.setMetaData(RS.getMetaDataCloned());
							}
							if (! RS.EOF()) RS.MoveFirst();
							if (RS.size() > 0)
							{
								// Auto-lookup entries hold exactly two values: the code from
								// column 1 and the description from DecodeColumn, or from the last
								// column when DecodeColumn is 0.
								if (FieldIndex > -1)
								{
									pls.ValueList.Add(RS.Get(1));
									
									pls.ValueList.Add(RS.Get(DecodeColumn > 0 ? DecodeColumn : RS.GetNumFields()));
								}
								else
								{
									// Multi-select keeps every column so the row can be added to
									// LkeMS; otherwise the entry holds one value per fed field, in
									// field order, taken from that field's result column.
									if (IsMultiSelect())
									{
										for (int i = 0; i < RS.GetNumFields(); i++)
										{
											pls.ValueList.Add(RS.Get(i+1));
										}
									}
									for (int i = 0; i < Parent.UFields(); i++)
									{
										PField Fld = Parent.bFields(i);
										if (Fld.IdxPanel == Index)
										{
											if (IsMultiSelect())
											{
												Fld.GetRSIdx(RS);
											}
											else
											{
												pls.ValueList.Add(RS.Get(Fld.GetRSIdx(RS)));
											}
										}
									}
								}
							}
							RS.Close();
						}
					}
					catch (Exception e)
					{
						// On failure the fields are left as they were.
						w.DTTObj.AddMsg(DTTEngine.MSG_ERROR, "", 158, "PQuery.UpdateLookup", "Panel " + Parent.GetDTTCaption() + " - Error: " + e.Message);
						w.DTTObj.AddParameter("", "", "SQL", new IDVariant(RS.getCommand()));
						newrs = false;
					}
					finally
					{
						if (!RSNew.Equals(RSBak)) RS.setCommand(RSBak);						
					}
				}
				// The row's values go into LkeMS; the first value of a repetition empties it
				// first.
				if (LkeMS != null && IsMultiSelect() && Parent.Status() == Glb.PS_QBE)
				{
					if (giro <= 0) LkeMS.RemoveAllRows();
					if (pls.ValueList.Count > 0)
						LkeMS.AddRow(pls.ValueList);
				}
				if (newrs)
				{
					if (FieldIndex > -1)
					{
						// Values are applied only when both code and description were found.
						if (pls.ValueList.Count == 2)
						{
							PField Fld = Parent.bFields(FieldIndex);
							IDVariant lasto = Fld.bValues(riga).LastValue;
							IDVariant v0 = IDVariant.convertObject(pls.ValueList[0]);
							IDVariant v1 = IDVariant.convertObject(pls.ValueList[1]);
							if (giro > 0)
							{
								v0 = new IDVariant(Fld.bValues(riga).Value.stringValue() + Fld.GetQBESep() + v0.stringValue());
								v1 = new IDVariant(Fld.bValues(riga).Text + w.ComboNameSep + v1.stringValue());
							}
							Fld.bValues(riga).SetAutoLookupValues(new IDVariant(v0), new IDVariant(v1));
							if (giro > 0)
								Fld.bValues(riga).LastValue = new IDVariant(lasto);
							// Outside QBE a linked sort field gets the description, and when the
							// main query is not document-based, the value is also stored in its
							// result row through WriteUnboundValue.
							if (Fld.SortFld != -1)
							{
								if (Parent.Status() != Glb.PS_QBE)
								{
									Parent.bFields(Fld.SortFld).bValues(riga).SetNewValue(new IDVariant(v1));
									if (! Parent.Queries[0].IsDO)
										Parent.Queries[0].WriteUnboundValue(riga, Parent.bFields(Fld.SortFld));
								}
							}

							// A disabled field resets LastPreparedQueryIndex, which forces the
							// lookup to be prepared again on the next call.
							if (! Fld.IsEnabled(riga))
							{
								LastPreparedQueryIndex = -1;
								return;
							}
						}
					}
					else
					{
						// j walks ValueList in field order; multi-select entries are indexed by
						// the field's 1-based column instead.
						int j = 0;
						for (int i = 0; i < Parent.UFields(); i++)
						{
							PField Fld = Parent.bFields(i);
							if (Fld.IdxPanel == Index)
							{
								if (pls.ValueList.Count > 0)
								{
									string v = Fld.bValues(riga).Text;
									IDVariant lasto = Fld.bValues(riga).LastValue;
									IDVariant o = null;
									if (IsMultiSelect())
										o = IDVariant.convertObject(pls.ValueList[Fld.GetRSIdx(null) - 1]);
									else
										o = IDVariant.convertObject(pls.ValueList[j]);
									if (giro > 0)
										o = new IDVariant(Fld.bValues(riga).Text + w.ComboNameSep + o.stringValue());
									Fld.bValues(riga).SetValue(new IDVariant(o));
									// OrgValue follows the decoded value, so the
									// Value-against-OrgValue checks elsewhere do not see the
									// decoded text as a user change.
									Fld.bValues(riga).OrgValue = new IDVariant(Fld.bValues(riga).Value);
									if (giro > 0)
										Fld.bValues(riga).LastValue = new IDVariant(lasto);
									if (v != Fld.bValues(riga).Text) Fld.bValues(riga).RD3Change(RD3Glb.VAL_TEXT);

									if (Fld.SortFld != -1 && Parent.Status() != Glb.PS_QBE)
									{
										v = Parent.bFields(Fld.SortFld).bValues(riga).Text;
										Parent.bFields(Fld.SortFld).bValues(riga).SetNewValue(new IDVariant(o));
										if (! Parent.Queries[0].IsDO)
											Parent.Queries[0].WriteUnboundValue(riga, Parent.bFields(Fld.SortFld));
										if (v != Parent.bFields(Fld.SortFld).bValues(riga).Text) Parent.bFields(Fld.SortFld).bValues(riga).RD3Change(RD3Glb.VAL_TEXT);
									}
									j++;
								}
								else
								{
									// No result: the field and its original value are both
									// emptied.
									string v = Fld.bValues(riga).Text;
									Fld.bValues(riga).SetValue(new IDVariant());
									Fld.bValues(riga).OrgValue = new IDVariant();
									if (v != Fld.bValues(riga).Text) Fld.bValues(riga).RD3Change(RD3Glb.VAL_TEXT);

									if (Fld.SortFld != -1 && Parent.Status() != Glb.PS_QBE)
									{
										v = Parent.bFields(Fld.SortFld).bValues(riga).Text;
										Parent.bFields(Fld.SortFld).bValues(riga).SetNewValue(new IDVariant());
										if (! Parent.Queries[0].IsDO)
											Parent.Queries[0].WriteUnboundValue(riga, Parent.bFields(Fld.SortFld));
										if (v != Parent.bFields(Fld.SortFld).bValues(riga).Text) Parent.bFields(Fld.SortFld).bValues(riga).RD3Change(RD3Glb.VAL_TEXT);
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Compiles Text[TxtIndex] into RS. Each ~~name~~ becomes ? and adds one PLookupParam in
		/// text order: a name with a dot binds to the in-memory table before the last dot and the
		/// field after it, and a name without a dot binds to the master field with that code.
		/// Unresolved names still produce a parameter with no source. For example, "c = ~~T.F~~ and
		/// d = ~~CODE~~" becomes "c = ? and d = ?". Document queries only set QueryOK.
		/// </summary>
		private void PrepareLookup(int TxtIndex)
		{
			int i = -1, j;
			string s;
			
			if (IsDO)
			{
				QueryOK = true;
				return;
			}

			LastPreparedQueryIndex = TxtIndex;
			LookupParams.Clear();
			string Sql = Text[TxtIndex];
			bool nonzero = true;
			while (i >= 0 || nonzero)
			{
				nonzero = false;
				// The search resumes after the single ? that replaced the pair, and the loop ends
				// when no opening ~~ is left.
				i = Sql.IndexOf("~~", i + 1);
				j = Sql.IndexOf("~~", i + 1);
				if (i >= 0 && j >= 0)
				{
					s = Sql.Substring(i + 2, j - (i + 2));
					Sql = Sql.Substring(0, i) + "?" + Sql.Substring(j + 2);
					int k = s.LastIndexOf(".");
					PLookupParam p = new PLookupParam();
					LookupParams.Add(p);
					if (k >= 0)
					{						
						p.TblIdx = Parent.IMDB.TblByCode(s.Substring(0, k), Parent.MainFrm);
						if (p.TblIdx > -1)
							p.FldIdx = Parent.IMDB.FldByCode(p.TblIdx, s.Substring(k + 1 ));
						if (p.FldIdx > -1)
						{
							p.DataType = Parent.IMDB.GetFldDataType(p.TblIdx, p.FldIdx);
							p.MaxLength = Parent.IMDB.GetFldMaxLength(p.TblIdx, p.FldIdx);
							p.vScale = Parent.IMDB.GetFldScale(p.TblIdx, p.FldIdx);
						}
					}
					else
					{
						for (int i1 = 0; i1 < Parent.UMaster(); i1++)
						{
							if (Parent.bMaster(i1).Code.Equals(s))
							{
								p.MstField = Parent.bMaster(i1);
								break;
							}
						}
					}
				}
			}
			// Substitution errors are ignored, and the query is marked prepared anyway.
			try
			{
				RS.setCommand(DB.ApplySubstitutions(Sql));
			}
			catch (Exception e)
			{ }
			QueryOK = true;
		}

		/// <summary>
		/// Deletes the record of the active panel row, ActualPosition + AttR; for example, 11 + 2
		/// gives record 13. Returns false without any action when that record is past RecordCount.
		/// On success the blob cache entries are adjusted before returning true.
		/// </summary>
		internal bool DeleteRecord(WebEntryPoint w)
		{
			bool CloneOk = true;
			object bkmk = null;
			
			if (ActualPosition + Parent.AttR > RecordCount()) return false;
			
			if (IsDO)
			{
				// Documents are locked first; a failed lock becomes a document error on the row.
				IDDocument mdd = Parent.GetDocument();
				bkmk = mdd;
				IDVariant Errmsg = new IDVariant();
				bool flLocked = mdd.GetLock(9999, "", Errmsg);
				if (flLocked)
				{
					mdd.set_Deleted(true);
					// Only a master document is validated and saved at once. A dependent document
					// is only marked deleted, and without a collection the panel's document is
					// detached.
					if (IsMasterDO)
					{
						try
						{
							CloneOk = mdd.Validate(0, 9999, true);
							if (CloneOk)
								CloneOk = mdd.SaveToDB();
						}
						catch (Exception e)
						{
							CloneOk = false;
						}
						if (! CloneOk)
						{
							Parent.DumpDocErrors(mdd, Parent.AttR, false, null);
							Parent.FireDBError(new IDVariant(true), new IDVariant(true), null, Glb.PANOP_DELETE, mdd.GetFailedDoc());
						}
					}
					else if (IDColl == null) Parent.SetDocument(null);
					// A failed save clears the deleted mark again.
					if (! CloneOk)
					{
						mdd.set_Deleted(false);
					}
					else
						RefreshAllLookups();
					if (IDColl != null)
					{
						// Deleted documents are purged only from template-loaded collections.
						if (CloneOk && DocTempl != null)
							IDColl.PurgeDeleted();
						Parent.UpdateDynRows(RecordCount());
					}
				}
				else
				{
					mdd.ClearErrors();
					mdd.AddDocError(Errmsg.stringValue());
					Parent.DumpDocErrors(mdd, Parent.AttR, false, null);
					CloneOk = false;
				}
			}
			else if (IMDBDataSource > -1)
			{
				// In-memory delete: the row is synchronized and then removed from the primary
				// table.
				this.IMDBAbsolutePosition(ActualPosition + Parent.AttR);
				bkmk = Parent.IMDB.Table(IMDBDataSource).AttPos[IMDBTable.ATT_DB].RowBookMark;
				Parent.IMDB.SynchronizeRows(IMDBDataSource, IMDBTable.ATT_DB, IMDBTable.ATT_DB);
				Parent.IMDB.TblDelete(IMDBPrimaryTable, IMDBTable.ATT_DB);
			}
			else
			{
				try
				{
					// Goes through the sort permutation, so the record deleted is the one on
					// display.
					GotoAbsolute(ActualPosition + Parent.AttR);
					bkmk = RS.BookMark();
					RS.setTableName(DB.ApplySubstitutions(MstTableName));
					RS.deleteRow();
					if (! SkipRSSave)
					{
						InitConnection();
						RS.acceptChanges(DB);
					}
					// Removes the deleted entry from the permutation and renumbers later records.
					// {2,3,1} with sorted position 1 (record 2) deleted becomes {3,1} and then
					// {2,1}.
					if (LookupRows != null)
					{
						int j;
						int i = ActualPosition + Parent.AttR - 1;
						int[] look1 = LookupRows;
						LookupRows = new int[look1.Length - 1];
						System.Array.Copy(look1, 0, LookupRows, 0, i);
						System.Array.Copy(look1, i+1, LookupRows, i, look1.Length - i - 1);
						
						for (j = 0; j < LookupRows.Length; j++)
						{
							if (LookupRows[j] > look1[i]) LookupRows[j]--;
						}
					}
				}
				catch (Exception e)
				{
					CloneOk = false;
					Parent.FireDBError(new IDVariant(true), new IDVariant(false), e, Glb.PANOP_DELETE, null);
				}
				// On failure the row is reread, so RS shows the database values again.
				if (! CloneOk)
				{
					try
					{
						RS.refreshRow();
					}
					catch (Exception e)
					{}
				}
				else
				{
					if (IMDBDataSource == -1) RefreshAllLookups();
					Parent.UpdateDynRows(RecordCount());
				}
			}
			if (CloneOk)
			{
				// Entries of the deleted row are dropped. For RS, bookmarks are record numbers, so
				// those after it shift down by one; RemoveAt(j--) keeps the loop on the next
				// entry.
				for (int j = 0; j < BlobCache.Count; j++)
				{
					PBlobCache v1 = (PBlobCache) BlobCache[j];
					if (v1.BookMark.Equals(bkmk))
						BlobCache.RemoveAt(j--);
					else if (! IsDO && IMDBDataSource == -1 && (int) v1.BookMark > (int) bkmk)
						v1.BookMark = (int) v1.BookMark - 1;
				}
			}
			return CloneOk;
		}
		
		/// <summary>
		/// Asks the main form to refresh the lookups based on MstTableName. It passes the DBCode of
		/// the first document's metadata, restoring the collection position, or that of Document;
		/// the filter stays empty for non-document queries.
		/// </summary>
		internal void RefreshAllLookups()
		{
			if (Parent.MainFrm == null)
				return;
			string flt = "";
			if (IDColl != null && IDColl.Count() > 0)
			{
				int rpos = IDColl.AbsolutePosition();
				IDColl.MoveFirst();
				IDDocument DC0 = IDColl.GetAt();
				IDColl.set_AbsolutePosition(rpos);
				if (DC0 != null && DC0.GetMD() != null)
					flt = DC0.GetMD().DBCode;
			}
			else if (Document != null && Document.GetMD() != null)
				flt = Document.GetMD().DBCode;

			Parent.MainFrm.RefreshAllLookups(MstTableName, flt);
		}
		
		/// <summary>
		/// Reruns the last search without rebuilding the criteria. Template-loaded documents repeat
		/// FindData and scroll back to the old position, RS re-executes its current command with
		/// the current RSParam, and in-memory sources are left alone. The lookup caches of the
		/// other queries are then cleared so decoded values follow the new data.
		/// </summary>
		internal bool RefreshQuery(WebEntryPoint w)
		{
			bool CloneOk = true;

			if (IMDBDataSource > -1) return true;
			int x, i;
			if (IsDO)
			{
				if (DocTempl != null)
				{
					int rpos = ActualPosition;
					FindData(w, false);
					ScrollTo(rpos);
				}
				if (IDColl != null)
					Parent.UpdateDynRows(RecordCount());
				return true;
			}

			string RSBak = RS.getCommand();
			string RSNew = Parent.MainFrm.HandleTableSubst(RSBak, IDT.TBLSUBST_QUERY_FIND);
			if (! RSNew.Equals(RSBak)) RS.setCommand(RSNew);
			
			try
			{
				RS.Close();

				InitConnection();
				// When MaxRows changed since the last find, the command is rebuilt from LastSQL
				// with the new limit.
				if (LastSQL.Length > 0 && RS.getMaxRows() != MaxRows)
				{
					DB.MaxRows = MaxRows;
					RS.setCommand(DB.ApplySubstitutions(LastSQL));
					RS.setMaxRows(MaxRows);
				}
				w.DTTObj.AddQuery(iGuid, Parent.GetDTTCaption() + " - Refresh query", "Panel find data", DTTEngine.DT_APPEND | DTTEngine.DT_QUERY_FIND, RS.getCommand());
				try
				{
					x = 1;
					foreach (IDVariant v in RSParam)
					{
						w.DTTObj.AddParameter(iGuid, Parent.Code, "Param " + x++, v);
					}
				}
				catch (Exception e)
				{}
				RS.execute(RSParam, DB);
				if (LookupRows != null)
				{
					LookupRows = null;
					CursorPos = 1;
				}
				if (! RSEOF())
				{
					StartSort();
					GotoFirst();
				}
				w.DTTObj.AddDBDataSource(RS, new StringBuilder(RS.getCommand()));
				w.DTTObj.EndQuery(iGuid);
				// Clears the same lookups that DoUpdateLookups runs: those not tied to a field, or
				// tied to an auto-lookup field.
				for (i = 1; i < Parent.UQueries(); i++)
				{
					if (Parent.bQueries(i).FieldIndex == -1)
						Parent.bQueries(i).ClearLookupBuffer();
					else
						if ((Parent.bFields(Parent.bQueries(i).FieldIndex).Flags & Glb.FLD_AUTOLOOKUP) != 0)
							Parent.bQueries(i).ClearLookupBuffer();
				}
				BlobCache.Clear();
				ClearUnboundData();
			}
			catch (Exception e)
			{ 
				CloneOk = false;
				// A null command means no find has run yet.
				if (RS.getCommand() == null) w.DTTObj.AddMsg(DTTEngine.MSG_ERROR, Parent.iGuid, 80, "PQuery.RefreshQuery", "Panel " + Parent.GetDTTCaption() + ": Recordset not initialized. Use FindData first.");
			}
			finally
			{
				DB.MaxRows = 0;
				if (! RSNew.Equals(RSBak)) RS.setCommand(RSBak);						
			}
			Parent.UpdateDynRows(RecordCount());
			return CloneOk;
		}

		/// <summary>
		/// Empties the decode cache and forces the next lookup to prepare its statement again.
		/// </summary>
		internal void ClearLookupBuffer()
		{
			LookupValues.Clear();
			LastPreparedQueryIndex = -1;
		}

		/// <summary>
		/// Saves every modified panel row. Rows whose record number, InitialPosition + ri, lies
		/// within the starting count are updates, and later rows are inserts. With position 9, 10
		/// records and 4 rows, records 9 and 10 are updated and rows 2 and 3 are inserted if
		/// modified. Fires BeforeCommit, which can cancel, the per-row events and AfterCommit.
		/// Returns false when any row raised an exception.
		/// </summary>
		internal bool UpdateRecords(WebEntryPoint w)
		{
			bool upOk, flLocked = false;
			int i;
			IDVariant v = new IDVariant();
			bool IsInsert;
			int ri;
			PField af = null;
			bool InsertMoveLast = false;
			int NumChanged = 0, NumErrors = 0;
			IDVariant Errmsg = new IDVariant();

			w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, Parent.iGuid, 58, "IDPanel.FireBeforeCommit", "Panel " + Parent.GetDTTCaption() + ": Fire BeforeCommit Event");

			Parent.Parent.BeforeCommit(Parent, v);
			if (v.isTrue())
			{
				w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 92, "PQuery.UpdateRecords", "Panel " + Parent.GetDTTCaption() + ": update records canceled");
				return false;
			}
			int InitialPosition = ActualPosition;
			int InitialRC = RecordCount();
			if (IDColl != null) IDColl.set_UIMode(true);

			upOk = true;
			// Source positioning: the first existing row is placed absolutely, later ones step
			// forward, and insert rows do not move the source.
			for (ri = 0; ri < Parent.NumRows; ri++)
			{
				bool SystemUpdate = false;
				try
				{
					if (InitialPosition + ri <= InitialRC)
					{
						if (ri == 0)
						{
							if (IsDO)
							{
								if (IDColl != null)
									IDColl.set_AbsolutePosition(ActualPosition + ri);
							}
							else if (IMDBDataSource > -1)
								this.IMDBAbsolutePosition(ActualPosition + ri);
							else
								GotoAbsolute(ActualPosition + ri);
						}
						else if (IsDO)
						{
							if (IDColl != null)
								IDColl.MoveNext();
						}
						else if (IMDBDataSource > -1)
							Parent.IMDB.TblMoveNext(IMDBDataSource, IMDBTable.ATT_DB);
						else
							GotoNext();
					}
					bool flToInsert = false;
					bool flEmpty = true;
					// A row is processed when any master value is modified, but an all-empty new
					// row is skipped.
					for (i = 0; i < Parent.UMaster(); i++)
					{
						flToInsert |= Parent.bMaster(i).bValues(ri).Modified;
						flEmpty &= Parent.bMaster(i).bValues(ri).Text.Length == 0;
					}
					// For documents with panel flag 512, an empty new row is not skipped, and the
					// first master field loses its modified mark.
					if (IsDO && ((Parent.Flags & 512) != 0))
					{
						if (flEmpty && InitialPosition + ri > InitialRC)
						{
							flEmpty = false;
							Parent.bMaster(0).bValues(ri).Modified = false;
						}
					}
					if (flToInsert)
					{
						if (!flEmpty || InitialPosition + ri <= InitialRC)
						{
							Parent.ValidatingRow = ri;
							// The row is copied into the master in-memory table before the events,
							// so the handlers see it.
							Parent.bQueries(0).UpdateIMDB(ri, true, false, false);
							v = new IDVariant();
							if (InitialPosition + ri > InitialRC)
							{
								// A BeforeInsert or BeforeUpdate handler cancels the row by
								// setting v to true; the save below runs only while v is false.
								Parent.FireBeforeInsert(v);
								if (v.isFalse())
								{
									if (IsDO)
									{
										if (IDColl != null)
										{
											try
											{
												int initCount = IDColl.Count();
												// The handler must add a document to the collection;
												// if the count does not grow, the row becomes a
												// SystemUpdate and no document is written.
												Parent.FireCreateDocument(IDColl, MstTableName);
												if (IDColl.Count() == initCount)
												{
													w.DTTObj.AddMsg(DTTEngine.MSG_WARNING, "", 98, "PQuery.UpdateRecords", "Panel " + Parent.GetDTTCaption() + ": Can't add new children");
													SystemUpdate = true;
												}
												else
												{
													LastRC++;
												}
											}
											catch (Exception e)
											{
												w.DTTObj.AddException("", "PQuery.UpdateRecords", "Execption while creating document", e);
											}
										}
									}
									else if (IMDBDataSource == -1)
										RS.moveToInsertRow();
									else 
									{	
										Parent.IMDB.TblAddNew(this.IMDBDataSource, IMDBTable.ATT_DB);
										// A panel over its primary table itself adds the row there once, with no link.
										if (IMDBPrimaryTable != IMDBDataSource)
										{
											Parent.IMDB.TblAddNew(this.IMDBPrimaryTable, IMDBTable.ATT_DB);
											Parent.IMDB.TblLinkRow(IMDBDataSource, IMDBTable.ATT_DB, IMDBPrimaryTable, IMDBTable.ATT_DB);
											// Fields with a PriIdx are linked between the new
											// data-source row and the new primary row.
											for (i = 0; i < Parent.UMaster(); i++)
											{
												if (Parent.bMaster(i).PriIdx > -1)
													Parent.IMDB.TblLinkField(IMDBDataSource, Parent.bMaster(i).GetIMDBIdx(), IMDBTable.ATT_DB, IMDBPrimaryTable, Parent.bMaster(i).PriIdx, IMDBTable.ATT_DB);
											}
										}
									}
								}
								else
								{
									w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 93, "PQuery.UpdateRecords", "Panel " + Parent.GetDTTCaption() + ": insert canceled");
								}
								IsInsert = true;
							}
							else
							{
								Parent.FireBeforeUpdate(v);
								if (v.isTrue())
								{
									w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 94, "PQuery.UpdateRecords", "Panel " + Parent.GetDTTCaption() + ": update canceled");
								}
								IsInsert = false;
							}
							if (v.isFalse())
							{
								// If handlers changed the master in-memory table, its values are
								// copied back into the row buffers, with a debug trace for each
								// difference.
								if (Parent.MstTblIndex > -1 && Parent.IMDB.TblModified(Parent.MstTblIndex, 1))
								{
									for (i = 0; i < Parent.UMaster(); i++)
									{
										if (Parent.bMaster(i).IdxPanel == 0)
										{
											int Idx = Parent.bMaster(i).GetIMDBIdx();
											if (Idx > -1)
											{
												if (Parent.bMaster(i).bValues(ri).Value.CompareTo(Parent.IMDB.Value(Parent.MstTblIndex, Idx, 0)) != 0)
												{
													w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 95, "PQuery.UpdateRecords", "Panel " + Parent.GetDTTCaption() + ": field value changed from " + Parent.bMaster(i).bValues(ri).Value + " to " + Parent.IMDB.Value(Parent.MstTblIndex, Idx, 0));
												}
												Parent.bMaster(i).bValues(ri).SetNewValue(Parent.IMDB.Value(Parent.MstTblIndex, Idx, 0));
											}
										}
									}
								}
								if (AIFieldIndex > -1) af = Parent.bFields(AIFieldIndex);
								// An empty auto-increment field gets the first column of AIQuery;
								// if it is still null, it is set to 1.
								if (af != null && AIQuery.Length > 0 && IDL.IsNull(af.bValues(ri).Value))
								{
									try
									{
										if (! DB.IsOpen())
										{
											w.OpenConnection(DB);
										}
										IDCachedRowSet AutoInc = DB.OpenRSR(AIQuery);
										if (! (AutoInc.EOF()))
										{
											af.bValues(ri).SetNewValue(AutoInc.Get(1));
										}
										AutoInc.Close();
									}
									catch (Exception e)
									{
										w.DTTObj.AddException("", "PQuery.UpdateRecords", "Execption while updating autoincrement field", e);
									}
									if (IDL.IsNull(af.bValues(ri).Value))
									{
										af.bValues(ri).SetNewValue(new IDVariant(1L));
										w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 96, "PQuery.UpdateRecords", "Panel " + Parent.GetDTTCaption() + ": empty autoincrement field substituted with 1");
									}
								}
								
								if (IsDO)
								{
									// Documents are written only under lock and inside a
									// transaction.
									if (SystemUpdate)
									{
										Document = null;
										flLocked = false;
									}
									else
									{
										if (IDColl != null) Document = IDColl.GetAt();
										if (Document != null)
										{
											flLocked = Document.GetLock(9999, "", Errmsg);
											if (flLocked) Document.BeginTrans();
										}
									}
								}
								
								bool modAlert = false;
								for (i = 0; i < Parent.UMaster(); i++)
								{
									if (Parent.bMaster(i).bValues(ri).Modified)
									{
										// A data type 10 field is only ever written here as null,
										// and only when its text is empty.
										if (Parent.bMaster(i).DataType == 10 && IMDBDataSource == -1)
										{
											if (Parent.bMaster(i).bValues(ri).Text.Length <= 0)
												RS.Set(Parent.bMaster(i).GetRSIdx(RS), new IDVariant());
										}
										else if (IsDO)
										{
											if (Document != null)
											{
												if (flLocked)	{
													int idx = Parent.bMaster(i).GetDOIdx(Document);
													if (idx < 1)
													{
														if (Parent.bMaster(i).IsNamed)
														{
															Document.SetNamedPropertyValue(Parent.bMaster(i).Code, Parent.bMaster(i).bValues(ri).Value);
														}
													}
													else
														Document.SetPropByIndex(idx, Parent.bMaster(i).bValues(ri).Value);
												}
											}
										}
										else if (IMDBDataSource == -1)
										{
											PField Fld = Parent.bMaster(i);
											IDVariant current;
											if (IsInsert)
												current = new IDVariant();
											else
												current = RS.Get(Fld.GetRSIdx(RS));
											// Glb.GetTI converts the buffer value into its stored
											// form, given the current stored value, which is null
											// for inserts; unbound fields are not written.
											IDVariant v1 = Glb.GetTI(current, Fld.bValues(ri).Value, Fld.Transformation, Fld.TrFormat, Fld.TrOffset, Fld.MaxLength);
											if (! Parent.bMaster(i).Unbound) RS.Set(Parent.bMaster(i).GetRSIdx(RS), v1);
										}
										else
										{
											Parent.IMDB.set_Value(IMDBDataSource, Parent.bMaster(i).GetIMDBIdx(), IMDBTable.ATT_DB, Parent.bMaster(i).bValues(ri).Value);
										}
										// An insert beyond RecordCount+1 flags text changes on
										// this row and on the row right after the last record.
										// With position 1, 3 records and row 5, rows 5 and 3 are
										// redrawn.
										if (IsInsert && InitialPosition + ri > RecordCount() + 1 && ! IsDO)
											modAlert = true;
									}
								}
								if (modAlert)
								{
									for (i = 0; i < Parent.Fields.Length; i++)
									{
										PField Fld = Parent.Fields[i];
										if (ri < Fld.Values.Length)
											Fld.Values[ri].RD3Change(RD3Glb.VAL_TEXT);
										int RecCount = RecordCount() + 1 - InitialPosition;
										if (RecCount < Fld.Values.Length && RecCount >= 0)
											Fld.Values[RecCount].RD3Change(RD3Glb.VAL_TEXT);
									}
								}
								if (IMDBDataSource == -1 && ! IsDO)
								{
									RS.setTableName(DB.ApplySubstitutions(MstTableName));
									// Inserts or updates, returns to the current row and saves
									// unless SkipRSSave is set; an inserted row is then moved to
									// the end.
									if (IsInsert)
										RS.insertRow();
									else
										RS.updateRow();
									RS.moveToCurrentRow();
									if (! SkipRSSave)
									{
										InitConnection();
										RS.acceptChanges(DB);
									}
									if (IsInsert)
									{
										InsertMoveLast = true;
										RS.MoveLast();
									}
									// After an insert the generated key is read back, from SeqCode
									// when it is set, else from the table and field. Only a
									// positive value is stored, and it is marked as the column's
									// original value.
									if (af != null) 
									{
										if (IsInsert)
										{
											int type = DBType;
											// The two CLOUDSCAPE types are handled as DBT_INFORMIX
											// here.
											if (type == Glb.DBT_CLOUDSCAPE || type == Glb.DBT_CLOUDSCAPERMI)
												type = Glb.DBT_INFORMIX;
											IDVariant r;
											if (SeqCode != null)
												r = Glb.GetLIV(DB, type, DB.ApplySubstitutions(SeqCode), "");
											else
												r = Glb.GetLIV(DB, type, DB.ApplySubstitutions(MstTableName), af.Code);
											if (r.intValue() > 0) 
											{
												RS.Set(af.GetRSIdx(RS), r);
												RS.setOriginalValue(af.GetRSIdx(RS));
											}
										}
									}
								}
								if (IMDBDataSource == -1 && ! IsDO)
								{
									try
									{
										// Reads back every IdxPanel 0 field whose data type is not
										// 10 from RS, through Glb.GetTD, into the master table and
										// the buffer, and marks it original. The auto-increment
										// field is flagged for redraw, and a failure resets the
										// master table's modified flags.
										for (i = 0; i < Parent.UFields(); i++)
										{
											PField Fld = Parent.bFields(i);
											if (Fld.IdxPanel == 0 && Fld.DataType != 10)
											{
												int Idx = Fld.GetIMDBIdx();
												int Idx1 = Fld.GetRSIdx(RS);
												if (Idx > -1 && Idx1 > -1)
												{
													IDVariant newv = Glb.GetTD(RS.Get(Idx1), Fld.Transformation, Fld.TrFormat, Fld.TrOffset, Fld.MaxLength);
													Parent.IMDB.set_Value(Parent.MstTblIndex, Idx, 0, newv);
													Fld.bValues(ri).SetValue(newv);
													Fld.bValues(ri).SetOriginal();
													if (Fld.Index == AIFieldIndex)
														Fld.bValues(ri).RD3Change(RD3Glb.VAL_TEXT);
												}
											}
										}
									}
									catch (Exception e)
									{
										w.DTTObj.AddException("", "PQuery.UpdateRecords", "Execption while updating IMDB field from RS one", e);
										if (Parent.MstTblIndex > -1)
										{
											Parent.IMDB.TblResetModified(Parent.MstTblIndex, -1);
										}
									}
								}
								if (IsInsert)
									Parent.FireAfterInsert();
								else
									Parent.FireAfterUpdate();
								NumChanged++;
								// Documents: the transaction ends, and the document is validated
								// with its errors shown on the row. An unlocked document gets the
								// lock message as its error, and a deleted one clears the RD3
								// cache of its record.
								if (IsDO)
								{
									if (Document != null)
									{
										if (flLocked)
										{
											Document.EndTrans();
											Document.Validate(1, 0, true);
											Parent.DumpDocErrors(Document, ri, false, null);
										}
										else
										{
											Document.ClearErrors();
											Document.AddDocError(Errmsg.stringValue());
										}
										if (Document.Deleted()) Parent.ClearRD3Cache(ActualPosition + ri);
									}
									else if (SystemUpdate)
									{
										// A SystemUpdate with flag 512 checks the lock on the
										// collection's parent document and shows the message when
										// the lock cannot be taken.
										if ((Parent.Flags & 512) != 0)
										{
											if (IDColl != null)
											{
												if (IDColl.Parent() != null)
												{
													IDVariant Errmsg1 = new IDVariant();
													if (! IDColl.Parent().GetLock(9999, "", Errmsg1))
														Parent.Parent.SetMessage(Parent, 3, Errmsg1.stringValue(), "", "VAL", Parent.NumRows > 1 ? ri + 1 : 0, false);
												}
											}
										}
									}
								}
							}
							// Modified marks are cleared for every processed row, even when an
							// event cancelled the save.
							for (i = 0; i < Parent.UMaster(); i++)
								Parent.bMaster(i).bValues(ri).Modified = false;
						}
					}
				}
				catch (Exception e)
				{
					w.DTTObj.AddMsg(DTTEngine.MSG_ERROR, "", 97, "PQuery.UpdateRecords", "Panel " + Parent.GetDTTCaption() + ": DB error while updating records (Error = " + e.Message + ")");
					NumErrors++;
					upOk = false;
					// v starts true, so the loop stops after a database error unless the DBError
					// handler sets it to false.
					v = new IDVariant(true);
					Parent.FireDBError(v, new IDVariant(false), e, Glb.PANOP_UPDATE, null);
					if (v.isTrue())
					{
						w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 98, "PQuery.UpdateRecords", "Panel " + Parent.GetDTTCaption() + ": update operation interrupted after a DB error");
						break;
					}
				}
			}
			if (IDColl != null) IDColl.set_UIMode(false);
			Parent.ValidatingRow = -1;
			// After a failure, the current RS row gets its original values back.
			if (! upOk && IMDBDataSource == -1 && ! IsDO)
			{
				try
				{
					RS.moveToCurrentRow();
					RS.restoreOriginal();
				}
				catch (Exception e)
				{}
			}
			try
			{
				// Inserted records are appended to the sort permutation in natural order: length
				// 10 with 12 records adds entries 11 and 12.
				if (InsertMoveLast && LookupRows != null && LookupRows.Length < RecordCount())
				{
					int k1 = LookupRows.Length;
					System.Array.Resize(ref LookupRows, RecordCount());
					for (int z1 = k1; z1 < LookupRows.Length; z1++)
						LookupRows[z1] = z1 + 1;
				}
				// RS is left on ActualPosition, or on its last record when that position is now
				// past the end.
				if (RS != null && IMDBDataSource == -1 && ! IsDO)
				{
					RS.MoveLast();
					if (ActualPosition <= RecordCount())
					{
						RS.MoveFirst();
						GotoAbsolute(ActualPosition);
					}
					else
						GotoLast();
				}
			}
			catch (Exception e)
			{}
			// AfterCommit is not fired for a master document during the panel's final update.
			if (! IsDO || ! IsMasterDO || ! Parent.FinalUpdate)
			{
				w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, Parent.iGuid, 59, "IDPanel.FireAfterCommit", "Panel " + Parent.GetDTTCaption() + ": Fire AfterCommit Event");
				Parent.Parent.AfterCommit(Parent, new IDVariant((long) NumChanged), new IDVariant((long) NumErrors));
			}
			// Reloads the master in-memory table from the active row without notifying; lookups
			// are refreshed only for non-in-memory sources that changed something.
			UpdateIMDB(Parent.AttR, true, false, false);
			if (IMDBDataSource == -1 && NumChanged > 0)
				RefreshAllLookups();
			Parent.UpdateDynRows(RecordCount());
			return upOk;
		}

		/// <summary>
		/// Refreshes row 0 of the panel's master in-memory table for panel row AttR. All its fields
		/// are first set to null. With flValues, record ActualPosition + AttR is copied in, after
		/// bRepos positions the source. The row buffers of AttR then overwrite those values when
		/// AttR is a valid panel row. Returns whether source values were available; bNotify fires
		/// OnChangeRow.
		/// </summary>
		internal bool UpdateIMDB(int AttR, bool flValues, bool bNotify, bool bRepos)
		{
			bool subz = flValues;
			int i;
			// Without a master table, only document panels may notify.
			if (Parent.MstTblIndex == -1)
			{
				if (IsDO)
					if (bNotify)
						Parent.FireOnChangeRow();
				return false;
			}

			if (Parent.IMDB == null)
				return false;
			for (i = 0; i < Parent.IMDB.TblNumField(Parent.MstTblIndex); i++)
			{
				Parent.IMDB.set_Value(Parent.MstTblIndex, i, 0, new IDVariant());
			}
			// No current record means no source values: no document or collection, a collection at
			// its end, an empty RS, or a position past RecordCount.
			if (IsDO)
			{
				if (Document == null) flValues = false;
				if (IDColl == null) flValues = false;
				if (IDColl != null && IDColl.IsEof()) flValues = false;
			}
			else if (IMDBDataSource == -1 && RS.size() == 0)
			{
				flValues = false;
			}
			else if (ActualPosition + AttR > RecordCount()) 
			{
				flValues = false;
			}
			if (flValues)
			{
				if (bRepos)
				{
					if (IsDO)
					{
						if (IDColl != null)
							IDColl.set_AbsolutePosition(ActualPosition + AttR);
					}
					else if (IMDBDataSource > -1)
					{
						if (! this.IMDBAbsolutePosition(ActualPosition + AttR))
							flValues = false;
					}
					else
					{
						flValues = false;
						try
						{
							GotoAbsolute(ActualPosition + AttR);
							flValues = true;
						}
						catch (Exception e)
						{}
					}
				}
			}
			// subz keeps the caller's flValues, so the buffers are copied even when the source had
			// no record.
			if (subz)
			{
				if (IDColl != null) Document = IDColl.GetAt();
				if (flValues)
				{
					for (i = 0; i < Parent.UMaster(); i++)
					{
						PField Fld = Parent.bMaster(i);
						int Idx = Fld.GetIMDBIdx();
						if (Idx > -1)
						{
							if (IsDO)
							{
								if (Document != null && Fld.GetDOIdx(Document) > 0)
									Parent.IMDB.set_Value(Parent.MstTblIndex, Idx, 0, Document.GetPropByIndex(Fld.GetDOIdx(Document)));
							}
							else if (IMDBDataSource > -1)
								Parent.IMDB.set_Value(Parent.MstTblIndex, Idx, 0, Parent.IMDB.Value(IMDBDataSource, Fld.GetRSIMDBIdx(IMDBDataSource), IMDBTable.ATT_DB));
							else
							{
								try
								{
									IDVariant v = RS.Get(Fld.GetRSIdx(RS));
									v = Glb.GetTD(v, Fld.Transformation, Fld.TrFormat, Fld.TrOffset, Fld.MaxLength);
									Parent.IMDB.set_Value(Parent.MstTblIndex, Idx, 0, v);
								}
								catch (Exception e)
								{}
							}
						}
					}
				}
				for (i = 0; i < Parent.UMaster(); i++)
				{
					int Idx = Parent.bMaster(i).GetIMDBIdx();
					if (Idx > -1 && AttR >= 0 && AttR < Parent.NumRows)
					{
						Parent.IMDB.set_Value(Parent.MstTblIndex, Idx, 0, Parent.bMaster(i).bValues(AttR).Value);
					}
				}
			}
			if (bNotify) Parent.FireOnChangeRow();
			return flValues;
		}

		/// <summary>
		/// Refreshes the main-query parameter values from the in-memory database. On first use it
		/// prepares the placeholders; afterwards each parameter whose table was modified for
		/// queries, or every parameter when ForceModified is set, is reread. If any value changed,
		/// RSParam is rebuilt from all parameters and the QBE values are dropped. Returns true only
		/// when a value changed and a modified table was read; in-memory sources report whether
		/// their table was modified, or ForceModified.
		/// </summary>
		internal bool UpdateParam(bool ForceModified)
		{
			bool flChanged = false, flMod = false;
			if (IMDBDataSource > -1)
			{
				if (! Parent.IMDB.TblModified(IMDBDataSource, IMDBTable.ATT_QUERY))
					return ForceModified;
				else
					return true;
			}
			if (! QueryOK)
			{
				PrepareParam();
				flChanged = QueryParameters.Count > 0;
			}
			int i = 0;
			foreach (PQueryParam elm in QueryParameters)
			{
				if (elm.TblIdx > -1 && elm.FldIdx > -1)
					if (Parent.IMDB.TblModified(elm.TblIdx, IMDBTable.ATT_QUERY) || ForceModified)
					{
						flMod = true;
						if (! (Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0).Equals(elm.AttValue)))
						{
							elm.AttValue = Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0);
							flChanged = true;
						}
					}
				i++;
			}
			if (flChanged)
			{
				RSParam.Clear();
				NumQBEParameters = 0;
				foreach (PQueryParam elm in QueryParameters)
				{
					RSParam.Add(elm.AttValue);
				}
			}
			if (flChanged) return flMod;
			return false;
		}

		private void PrepareParam()
		{
			PrepareParam(false, null);
		}

		/// <summary>
		/// Without flQBE, rewrites Text slots 0 to 2, turning each ~~table.field~~ into ? and
		/// adding a PQueryParam that holds the current value and field metadata. With flQBE it
		/// works on SQL instead: resolvable placeholders are replaced by Glb.ToSql literals, none
		/// are recorded, and only one pass is made, at the first non-null slot.
		/// </summary>
		private void PrepareParam(bool flQBE, IDVariant SQL)
		{
			PQueryParam elm;
			int i, j;
			string s, Sql;
			
			for (i = 0; i <= 2; i++)
			{
				if (Text[i] != null)
				{
					int k = -1, l = -1;
					if (! flQBE)
						Sql = Text[i];
					else
						Sql = SQL.stringValue();
					bool nonzero = true;
					// The pair search runs while placeholders are found; the non-QBE replacement
					// shortens the text, so the search resumes right after the ? just inserted.
					while (nonzero || (k > -1 && l > -1))
					{
						nonzero = false;
						k = Sql.IndexOf("~~", k + 1);
						l = Sql.IndexOf("~~", k + 1);
						if (k >= 0 && l >= 0)
						{
							s = Sql.Substring(k + 2, l - (k + 2));
							if (! flQBE)
								Sql = Sql.Substring(0, k) + "?" + Sql.Substring(l + 2);
							elm = new PQueryParam();
							if (! flQBE)
								QueryParameters.Add(elm);
							j = s.LastIndexOf(".");
							if (j >= 0)
							{
								elm.TblIdx = Parent.IMDB.TblByCode(s.Substring(0, j), Parent.MainFrm);
								if (elm.TblIdx > -1)
								{
									elm.FldIdx = Parent.IMDB.FldByCode(elm.TblIdx, s.Substring(j + 1));
								}
							}
							if (elm.FldIdx > -1)
							{
								elm.AttValue = Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0);
								elm.DataType = Parent.IMDB.GetFldDataType(elm.TblIdx, elm.FldIdx);
								elm.MaxLength = Parent.IMDB.GetFldMaxLength(elm.TblIdx, elm.FldIdx);
								elm.vScale = Parent.IMDB.GetFldScale(elm.TblIdx, elm.FldIdx);
								if (flQBE)
									Sql = Sql.Substring(0, k) + Glb.ToSql(elm.AttValue, DBType, DB) + Sql.Substring(l + 2);
							}
						}
					}
					if (! flQBE)
						Text[i] = Sql;
					else
					{
						SQL.set(new IDVariant(Sql));
						break;
					}
				}
			}
			QueryOK = true;
		}

		/// <summary>
		/// Returns the BlobNum of field FldIndex in the current record, creating a cache entry on
		/// first sight. The record is identified by a bookmark: the document object, the in-memory
		/// row bookmark or the RS bookmark. An existing entry whose value is now null is reset to
		/// empty. New entries store the byte length as size and are downloadable when smaller than
		/// MaxSize and blobs are not native.
		/// </summary>
		internal int GetBlobFromCache(int FldIndex, int RSIndex, int MaxSize)
		{
			PBlobCache v = null;
			object o = null;
			IDVariant vf = null;
			PBlobCache pl;

			if (IsDO)
			{
				if (IDColl != null)
				{
					o = IDColl.GetAt();
				}
				else if (Document != null)
				{
					o = Document;
				}
			}
			else if (IMDBDataSource > -1)
				o = Parent.IMDB.GetRowBookMark(IMDBDataSource, IMDBTable.ATT_DB);
			else
				o = RS.BookMark();

			if (IsDO)
			{
				// An RSIndex below 1 means the value is a named property, or none at all.
				if (RSIndex < 1)
				{
					if (Parent.Fields[FldIndex].IsNamed)
					{
						vf = ((IDDocument) o).GetNamedPropertyValue(Parent.Fields[FldIndex].Code);
					}
					else
						vf = new IDVariant();
				}
				else
					vf = ((IDDocument) o).GetPropByIndex(RSIndex);
			}
			else if (IMDBDataSource > -1)
				vf = Parent.IMDB.Value(IMDBDataSource, RSIndex, IMDBTable.ATT_DB);
			else
				vf = RS.Get(RSIndex);
			foreach (PBlobCache pl1 in BlobCache)
			{
				pl = pl1;
				if (pl.FldIndex == FldIndex && pl.BookMark.Equals(o))
				{
					if (vf.Type == IDVariant.IDT_NULL)
					{
						pl.IsValid = 0;
						pl.MimeType = "";
						pl.Size = 0;
						pl.ToDownload = false;
					}
					return pl.BlobNum;
				}
			}
			
			v = new PBlobCache();
			BlobCache.Add(v);
			
			// NextDouble is below 1, so numbers run from 1 to 1e9 and are never 0.
			v.BlobNum = (int) (Glb.Random.NextDouble() * 1e9) + 1;
			v.BookMark = o;
			v.FldIndex = FldIndex;
			v.RSIndex = RSIndex;
			v.Size = -1;
			
			MemoryStream dis = null;
			if (vf.Type != IDVariant.IDT_NULL)
			{
				dis = new MemoryStream((byte[]) vf.Value);
				v.Size = (int) dis.Length;
			}
			
			// A null value gives size 0 and no stream.
			if (v.Size == -1) v.Size = 0;
			v.ToDownload = (v.Size < MaxSize && ! Parent.Parent.MainFrm.ParamsObj().NativeBlob);

			// Non-native blobs read their header to find the extension and MIME type.
			if (! Parent.Parent.MainFrm.ParamsObj().NativeBlob)
				GetMimeData(v, dis);

			return v.BlobNum;
		}

		/// <summary>
		/// FldIndex -1 matches any field; returns null when the number is unknown.
		/// </summary>
		internal PBlobCache GetBlobData(int FldIndex, int BlobNum)
		{
			foreach (PBlobCache v in BlobCache)
			{
				if (v.FldIndex == FldIndex || FldIndex == -1)
				{
					if (v.BlobNum == BlobNum)
						return v;
				}
			}
			return null;
		}
		
		/**
		 * Downloads a blob and returns if it was successful.
		 */
		internal bool DownloadBlob(int BlobNum, WebEntryPoint w, bool AsText)
		{
			// Rereads the value at the cached bookmark, moving RS or the in-memory cursor there.
			// It checks the header if it is still unknown (IsValid -1) and streams the blob only
			// when IsValid is 1; IsValid 0 returns false at once.
			bool CloneOk = false;
			PBlobCache v = GetBlobData(-1, BlobNum);
			
			if (v != null)
			{
				if (v.IsValid != 0)
				{
					try
					{
						IDVariant vf = null;
						if (IsDO)
						{
							if (v.RSIndex < 1)
							{
								if (Parent.Fields[v.FldIndex].IsNamed)
								{
									vf = ((IDDocument) v.BookMark).GetNamedPropertyValue(Parent.Fields[v.FldIndex].Code);
								}
								else
									vf = new IDVariant();
							}
							else
								vf = ((IDDocument) v.BookMark).GetPropByIndex(v.RSIndex);
						}
						else if (IMDBDataSource > -1)
						{
							Parent.IMDB.TblGoToAbsoluteRow(IMDBDataSource, IMDBTable.ATT_DB, (int) v.BookMark);
							vf = Parent.IMDB.Value(IMDBDataSource, v.RSIndex, IMDBTable.ATT_DB);
						}
						else
						{
							RS.absolute((int)v.BookMark);
							vf = RS.Get(v.RSIndex);
						}
						MemoryStream dis = new MemoryStream((byte[]) vf.Value);
						if (v.IsValid == -1)
						{
							GetMimeData(v, dis);
						}
						if (v.IsValid == 1)
						{
							// Non-native blobs skip their header, which sits at the start of the
							// stream.
							if (! Parent.MainFrm.ParamsObj().NativeBlob) dis.Seek(IDPanel.BLOB_HEADER_LENGTH, SeekOrigin.Current);

							IDVariant Result = new IDVariant();
							IDVariant IsInline = new IDVariant(1L);
							IDVariant FName = new IDVariant(v.FileName);
							IDVariant FExt = new IDVariant(v.Extension);
							IDVariant MType = new IDVariant(v.MimeType);

							// OnDownloadBlob may change the name, extension, MIME type and inline
							// flag, or handle the download itself by setting Result.
							Parent.Parent.OnDownloadBlob(Parent, Result, new IDVariant((long) v.FldIndex), new IDVariant((long) v.Size), FExt, IsInline, FName, MType);

							// A new extension with an untouched MIME type recomputes the type from
							// the extension.
							if (! FExt.stringValue().Equals(v.Extension) && MType.stringValue().Equals(v.MimeType))
							{
								MType = new IDVariant(Parent.MainFrm.GetMimeType(FExt.stringValue()));
							}

							v.FileName = FName.stringValue();
							v.Extension = FExt.stringValue();
							v.MimeType = MType.stringValue();
							
							if (Result.isFalse())
							{
								if (w != null)
								{
									w.Response.CacheControl = "private";
									if (! AsText && MType.stringValue().Length > 0)
									{
										w.Response.ContentType = MType.stringValue();
									}
									if (v.Extension.Length > 0)
									{
										// A missing name defaults to "documento." plus the
										// extension, and the extension is appended, ignoring case,
										// when the name does not already end with it.
										if (v.FileName.Length == 0)
										{
											v.FileName = "documento." + v.Extension;
										}
										else if (! v.FileName.ToUpper().EndsWith("." + v.Extension.ToUpper()))
											v.FileName = v.FileName + "." + v.Extension;
									}
									// ZIP, RAR and BIN go out as attachments, as does anything the
									// handler marked not inline. An empty extension also matches
									// here, because IndexOf of an empty string returns 0.
									if ("ZIP;RAR;BIN;".IndexOf(v.Extension.ToUpper()) > -1 || IsInline.isFalse())
										w.Response.AppendHeader("Content-Disposition", "attachment;filename=\"" + v.FileName + "\"");
									else
										w.Response.AppendHeader("Content-Disposition", "inline;filename=\"" + v.FileName + "\"");
									w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 157, "PQuery.DownloadBlob", "Panel " + Parent.GetDTTCaption() + ": about to download blob");
									w.DTTObj.AddParameter("", "", "File Name", new IDVariant(v.FileName));
									w.DTTObj.AddParameter("", "", "Mime Type", new IDVariant(MType));
									w.DTTObj.AddParameter("", "", "Size", new IDVariant((long) v.Size));
									w.DTTObj.AddParameter("", "", "Inline", IsInline);
								}
								BufferedStream BufStream = new BufferedStream(dis);
								if (! AsText)
									w.Response.AppendHeader("Content-Length", (BufStream.Length - BufStream.Position).ToString());
								// Text mode reads the rest of the stream. On a Unicode connection,
								// a leading UTF-16 little-endian byte order mark selects Unicode
								// decoding; otherwise the system default encoding is used. Without
								// w, the text is returned in v.FileName.
								if (AsText)
								{
									byte[] c = new Byte[BufStream.Length - BufStream.Position];
									BufStream.Read(c, 0, c.Length);
									if (w != null)
									{
										if (DB != null && DB.Unicode && c.Length > 2 && c[0] == 255 && c[1] == 254)
											w.WriteStr(Glb.HTMLEncode(System.Text.Encoding.Unicode.GetString(c)));
										else
											w.WriteStr(Glb.HTMLEncode(System.Text.Encoding.Default.GetString(c)));
									}
									else
									{
										if (DB != null && DB.Unicode && c.Length > 2 && c[0] == 255 && c[1] == 254)
											v.FileName = System.Text.Encoding.Unicode.GetString(c);
										else
											v.FileName = System.Text.Encoding.Default.GetString(c);
									}
								}
								else
								{
									// Binary mode copies to the output in BLOB_STREAM_BUFFER
									// chunks.
									byte[] c = new Byte[IDPanel.BLOB_STREAM_BUFFER];
									int n;
									while ((n = BufStream.Read(c, 0, c.Length)) > 0)
										w.OutStr.Write(c, 0, n);
								}
								BufStream.Close();
								CloneOk = true;
							}
							else
							{
								if (w != null)
									w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 99, "PQuery.DownloadBlob", "Panel " + Parent.GetDTTCaption() + ": blob download canceled");
							}
						}
					}
					catch (Exception e)
					{
						w.DTTObj.AddException("", "PQuery.DownloadBlob", "Execption while handling blob download", e);
					}
				}
			}
			return CloneOk;
		}

		/// <summary>
		/// Sets a blob's validity and type from its header. Native blobs are valid with extension
		/// "bin". Otherwise the stream must hold at least BLOB_HEADER_LENGTH bytes; the header is
		/// read and the stream rewound to its start. A header that opens with four fixed marker
		/// bytes is valid, and the bytes after them, up to a zero byte or the header end, are the
		/// extension. Anything else stays invalid and is logged.
		/// </summary>
		internal void GetMimeData(PBlobCache b, Stream s)
		{
			if (Parent.MainFrm.ParamsObj().NativeBlob)
			{
				b.Extension = "bin";
				b.IsValid = 1;
				return;
			}

			b.IsValid = 0;
			if (s == null) return;
			byte[] b1 = new byte[IDPanel.BLOB_HEADER_LENGTH];
			try
			{
				if ((s.Length - s.Position) < IDPanel.BLOB_HEADER_LENGTH) return;
				s.Read(b1, 0, b1.Length);
				s.Seek(0, SeekOrigin.Begin);
			}
			catch (Exception e)
			{
				return;
			}

			if (b1[0] == 66 && b1[1] == 76 && b1[2] == 79 && b1[3] == 66)
			{
				StringBuilder Ext = new StringBuilder();
				for (int i = 4; i < IDPanel.BLOB_HEADER_LENGTH; i++)
				{
					if (b1[i] == 0) break;
					Ext.Append((char) b1[i]);
				}
				b.IsValid = 1;
				b.Extension = Ext.ToString();
				b.MimeType = Parent.MainFrm.GetMimeType(b.Extension);
				return;
			}
			else
				Parent.MainFrm.DTTObj.AddMsg(DTTEngine.MSG_ERROR, "", 100, "PQuery.GetMimeData", "Panel " + Parent.GetDTTCaption() + ": unknown Blob type (header not found)");
		}
		
		/**
		 * Writes the blob in txt format assuming it was a string
		 */
		internal void WriteTextBlob(int BlobNum, WebEntryPoint w)
		{
			DownloadBlob(BlobNum, (WebEntryPoint) w, true);
		}
	
		/**
		 * Downloads the blob as a file
		 */
		internal void SaveBlobFile(int BlobNum, WebEntryPoint w)
		{
			// Writes the blob to a file in the temp folder, registers it for cleanup and stores
			// its relative URL in FileName; errors are only traced.
			PBlobCache v = GetBlobData(-1, BlobNum);
			
			if (v != null)
			{
				if (v.IsValid != 0)
				{
					try
					{
						IDVariant vf = null;
						if (IsDO)
						{
							if (v.RSIndex < 1)
							{
								if (Parent.Fields[v.FldIndex].IsNamed)
								{
									vf = ((IDDocument) v.BookMark).GetNamedPropertyValue(Parent.Fields[v.FldIndex].Code);
								}
								else
									vf = new IDVariant();
							}
							else
								vf = ((IDDocument) v.BookMark).GetPropByIndex(v.RSIndex);
						}
						else if (IMDBDataSource > -1)
						{
							Parent.IMDB.TblGoToAbsoluteRow(IMDBDataSource, IMDBTable.ATT_DB, (int) v.BookMark);
							vf = Parent.IMDB.Value(IMDBDataSource, v.RSIndex, IMDBTable.ATT_DB);
						}
						else
						{
							RS.absolute((int)v.BookMark);
							vf = RS.Get(v.RSIndex);
						}
						MemoryStream dis = new MemoryStream((byte[]) vf.Value);

						v.FileName = Glb.SaveBlob(w, dis, w.TempPath(), "");
						w.TempFiles.Add(v.FileName);
						if (v.FileName.Length > 0)
						{
							v.FileName = Glb.ToRelativeUrl(Parent.MainFrm, v.FileName);
						}

					}
					catch (Exception e)
					{
						w.DTTObj.AddException("", "PQuery.SaveBlobFile", "Execption while saving blob to file", e);
					}
				}
			}
		}
		
		/**
		 * Deletes a blob from the database
		 */
		internal void DeleteBlob(WebEntryPoint w, PBlobCache b)
		{
			// BeforeBlobUpdate receives size -1 and an empty file name, and a handler setting
			// Handled cancels. Otherwise the value is set to null in the source, saved at once for
			// RS, and the cache entry is reset to empty after AfterBlobUpdate.
			IDVariant Ext = new IDVariant(b.Extension);
			IDVariant Size = new IDVariant(-1L);
			IDVariant Handled = new IDVariant();
			
			w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, Parent.iGuid, 48, "PQuery.DeleteBlob", "Panel " + Parent.GetDTTCaption() + ": Fire BeforeBlobUpdate Event");
			
			Parent.Parent.BeforeBlobUpdate(Parent, Handled, new IDVariant((long) b.FldIndex), Size, Ext, new IDVariant(""));
			if (Handled.isTrue())
			{
				w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 101, "PQuery.DeleteBlob", "Panel " + Parent.GetDTTCaption() + ": blob deletion canceled");
				return;
			}
			
			try
			{
				if (IsDO)
				{
					if (b.RSIndex < 1)
					{
						if (Parent.Fields[b.FldIndex].IsNamed)
						{
							((IDDocument) b.BookMark).SetNamedPropertyValue(Parent.Fields[b.FldIndex].Code, new IDVariant());
						}
					}
					else
						((IDDocument) b.BookMark).SetPropByIndex(b.RSIndex, new IDVariant());
				}
				else if (IMDBDataSource > -1)
				{
					Parent.IMDB.TblGoToAbsoluteRow(IMDBDataSource, IMDBTable.ATT_DB, (int) b.BookMark);
					Parent.IMDB.set_Value(IMDBDataSource, b.RSIndex, IMDBTable.ATT_DB, new IDVariant());
				}
				else
				{
					InitConnection();
					RS.absolute((int)b.BookMark);
					RS.setTableName(DB.ApplySubstitutions(MstTableName));
					RS.updateNull(b.RSIndex);
					RS.updateRow();
					RS.acceptChanges(DB);
				}
				
				w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, Parent.iGuid, 53, "PQuery.DeleteBlob", "Panel " + Parent.GetDTTCaption() + ": Fire AfterBlobUpdate Event");
				
				Parent.Parent.AfterBlobUpdate(Parent, new IDVariant((long) b.FldIndex), Size, Ext);
				b.IsValid = 0;
				b.MimeType = "";
				b.Size = 0;
				b.ToDownload = false;
			}
			catch (Exception e)
			{
				// Errors are traced, and the stack trace is written to the page output.
				w.DTTObj.AddMsg(DTTEngine.MSG_ERROR, "", 90, "PQuery.DeleteBlob", "Panel " + Parent.GetDTTCaption() + ": Delete Blob error (Err=" + e.Message + ")");
				w.Out.Write(e.StackTrace);
				w.Out.Flush();
			}
		}

		/// <summary>
		/// Fills a value-source list for panel row nRow, as HTML options when rd3node is null and
		/// as vli elements otherwise. The statement is slot 1 for auto-lookup and slot 0 otherwise,
		/// and the query reruns only when its parameter values changed. Returns true when the
		/// source was requeried, and always for documents with flCheckOnly; flCheckOnly skips the
		/// output.
		/// </summary>
		internal bool GetValueSource(WebEntryPoint w, int nRow, IDVariant Value, bool flPartial, bool AutoLookup, bool flCheckOnly, XMLNode rd3node)
		{
			PLookupParam elm;
			bool flReQbe = false;
			
			if (AutoLookup)
			{
				if (! QueryOK || LastPreparedQueryIndex != 1)
				{
					PrepareLookup(1);
					flReQbe = true;
				}
			}
			else
			{
				if (! QueryOK || LastPreparedQueryIndex != 0) 
				{
					PrepareLookup(0);
					flReQbe = true;
				}
			}

			// Partial matching needs a non-empty value.
			if (flPartial && Value.stringValue().Length == 0) flPartial = false;

			if (IsDO)
			{
				if (Document != null)
				{
					if (flCheckOnly) 
					{
						flReQbe = true;
					}
					else
					{
						Document.Clear();
						foreach (PLookupParam elm1 in LookupParams)
						{
							elm = elm1;
							// With AutoLookup, parameters flagged for auto-lookup are skipped.
							if (! AutoLookup || ! elm.AutoLookup)
							{
								if (elm.TblIdx == Parent.MstTblIndex)
								{
									string Code = Parent.IMDB.FldCode(elm.TblIdx, elm.FldIdx);
									elm.TblIdx = -1;
									for (int x = 0; x < Parent.UMaster(); x++)
									{
										if (Parent.bMaster(x).Code.Equals(Code))
										{
											elm.MstField = Parent.bMaster(x);
											break;
										}
									}
								}
								if (elm.PropIdx == -1 && elm.PropName.Length > 0) 
								{
									elm.PropIdx = Document.GetPropIndex(elm.PropName);
									if (elm.PropIdx < 1) elm.PropIdx = Document.GetPropertyIndex(elm.PropName);
									elm.PropName = "";
								}
								IDVariant fVal;
								if (elm.MstField != null)
								{
									fVal = elm.MstField.bValues(nRow).Value;
								}
								else if (elm.Value != null)
								{
									fVal = elm.Value;
								}
								else
								{
									fVal = Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0);
								}
								if (elm.PropIdx > 0)
								{
									Document.SetPropByIndex(elm.PropIdx, fVal);
								}
							}
						}
						try
						{
							Document.LoadValueSource(RS, VisibleColumns);
						}
						catch (Exception)
						{}
					}
				}
			}
			else
			{
				// A different parameter count, or any value that differs from the last execution,
				// triggers a new query; in QBE, master fields that are not auto-lookup compare
				// their text.
				if (LookupParams.Count != RSParam.Count) flReQbe = true;
				if (! flReQbe)
				{
					IEnumerator pe = RSParam.GetEnumerator();
					foreach (PLookupParam elm1 in LookupParams)
					{
						if (flReQbe) break;
						pe.MoveNext();
						IDVariant v = (IDVariant) pe.Current;
						elm = elm1;
						if (elm.MstField == null)
						{
							flReQbe |= ! (v.Equals(Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0)));
						}
						else
						{
							if (Parent.Status() == Glb.PS_QBE && (elm.MstField.Flags & Glb.FLD_AUTOLOOKUP) == 0)
								flReQbe |= ! (v.Equals(new IDVariant(elm.MstField.bValues(nRow).Text)));
							else
								flReQbe |= ! (v.Equals(elm.MstField.bValues(nRow).Value));
						}
					}
				}

				if (flReQbe)
				{
					//si computa la nuova query e si popola RS
					RSParam.Clear();

					string RSBak = RS.getCommand();
					string RSNew = Parent.MainFrm.HandleTableSubst(RSBak, IDT.TBLSUBST_QUERY_VSOURCE);
					if (! RSNew.Equals(RSBak)) RS.setCommand(RSNew);

					try
					{
						foreach (PLookupParam elm1 in LookupParams)
						{
							elm = elm1;
							if (elm.MstField == null) 
							{
								RSParam.Add(Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0));
							}
							else
							{
								if (Parent.Status() == Glb.PS_QBE && (elm.MstField.Flags & Glb.FLD_AUTOLOOKUP) == 0)
									RSParam.Add(new IDVariant(elm.MstField.bValues(nRow).Text));
								else
									RSParam.Add(elm.MstField.bValues(nRow).Value);
							}
						}

						w.DTTObj.AddQuery(iGuid, Parent.GetDTTCaption() + " - Get value source", "Value Source Query", DTTEngine.DT_APPEND | DTTEngine.DT_QUERY_FIND, RS.getCommand());
						int x = 1;
						foreach (IDVariant v in RSParam)
						{
							w.DTTObj.AddParameter(iGuid, Parent.Code, "Param " + x++, v);
						}
						InitConnection();
						RS.execute(RSParam, DB);
						if (! RS.EOF()) RS.MoveNext();
						w.DTTObj.AddDBDataSource(RS, new StringBuilder(RS.getCommand()));
						w.DTTObj.EndQuery(iGuid);
					}
					catch (Exception e)
					{
						w.DTTObj.AddMsg(DTTEngine.MSG_ERROR, "", 159, "PQuery.GetValueSource", "Panel " + Parent.GetDTTCaption() + " - Error: " + e.Message);
						w.DTTObj.AddParameter("", "", "SQL", new IDVariant(RS.getCommand()));
					}
					finally
					{
						if (!RSNew.Equals(RSBak)) RS.setCommand(RSBak);						
					}
				}
			}
			
			if ((! flCheckOnly) && RS.IsOpen())
			{
				try
				{
					// ROffs is the description column: DecodeColumn, or the last column when it is
					// 0.
					int ROffs = DecodeColumn > 0 ? DecodeColumn : RS.GetNumFields();
					bool flFound = false;
					// RD3 output: hdr lists the headers of the visible columns found in the
					// result, joined by "|", and dcc gives the 1-based place of the description
					// column among VisibleColumns.
					if (rd3node != null && HeaderColumns != null && VisibleColumns != null)
					{
						string headers = "";
						foreach (string s in VisibleColumns)
						{
							if (RS.findColumn(s) != -1)
								headers = headers + (headers.Length > 0 ? "|" : "") + HeaderColumns[s];
							else
							{
								w.DTTObj.AddMsg(DTTEngine.MSG_WARNING, "", 159, "PQuery.GetValueSource", "Panel " + Parent.GetDTTCaption() + " - Column " + s + " is not in the query's select list" );
								w.DTTObj.AddParameter("", "", "SQL", new IDVariant(RS.getCommand()));
							}
						}
						rd3node.SetAttribute("hdr", headers);

						string dcol = RS.GetName(ROffs);
						for (int j = 0; j < VisibleColumns.Count; j++)
						{
							if (String.Compare((string) VisibleColumns[j], dcol, true) == 0)
							{
								rd3node.SetAttribute("dcc", (j + 1).ToString());
								break;
							}
						}
					}
					
					// Optional combos start with an empty choice.
					if (Parent.bFields(FieldIndex).IsComboOptional(nRow))
					{
						if (rd3node == null)
						{
							w.WriteStr("<option value=\"\">");
						}
						else
						{
							XMLNode vli = rd3node.AddNewElement("vli");
							vli.SetAttribute("txt", "");
							vli.SetAttribute("val", "");
						}
					}
					while (! RS.EOF())
					{
						if (rd3node == null)
						{
							w.WriteStr("<option value=\"" + Glb.HTMLEncode(RS.Get(1).stringValue()) + "\"");
							if (! flFound)
							{
								// Partial matching selects the first code that starts with the
								// value, ignoring case: value "ab" selects "ABC". Only the first
								// match is selected.
								if (flPartial && ! AutoLookup)
								{
									string ts = RS.Get(1).stringValue();
									int l1 = ts.Length;
									int l2 = Value.stringValue().Length;
									if ((l2 < l1)) l1 = l2;
									if (ts.Substring(0, l1).ToUpper().Equals(Value.stringValue().ToUpper()))
									{
										w.WriteStr(" selected");
										flFound = true;
									}
								}
								else if (RS.Get(1).Equals(Value))
								{
									w.WriteStr(" selected");
									flFound = true;
								}
							}
							w.WriteStr(">" + Glb.HTMLEncode(RS.Get(ROffs).stringValue()));
						}
						else
						{
							// Each element carries txt (visible columns joined by "|", or the
							// description) and val from column 1. When the columns exist it also
							// gets ena "0" for a false ENABLED, img from ICON and gru from
							// GROUPID.
							XMLNode vli = rd3node.AddNewElement("vli");
							if (VisibleColumns != null)
							{
								string txt = "";
								foreach (string s in VisibleColumns)
								{
									if (RS.findColumn(s) != -1)
										txt = txt + (txt.Length > 0 ? "|" : "") + RS.Get(s).stringValue();
								}
								vli.SetAttribute("txt", txt);
							}
							else
								vli.SetAttribute("txt", RS.Get(ROffs).stringValue());
							vli.SetAttribute("val", RS.Get(1).stringValue());
							IDVariant ena = new IDVariant(true);
							IDVariant ico = new IDVariant("");
							IDVariant gru = new IDVariant("");
							if (RS.findColumn("ENABLED") != -1)
								ena = RS.Get("ENABLED");
							if (RS.findColumn("ICON") != -1)
								ico = RS.Get("ICON");
							if (RS.findColumn("GROUPID") != -1)
								gru = RS.Get("GROUPID");
							if (ena.Type != IDVariant.IDT_NULL && ! ena.booleanValue())
								vli.SetAttribute("ena", ena.booleanValue() ? "-1" : "0");
							if (ico.Type != IDVariant.IDT_NULL && ! ico.stringValue().Equals(""))
								vli.SetAttribute("img", ico.stringValue());
							if (gru.Type != IDVariant.IDT_NULL && ! gru.stringValue().Equals(""))
								vli.SetAttribute("gru", gru.stringValue());
						}
						RS.MoveNext();
					}
					// The result is rewound so callers such as GetValueSourceValue can scan it
					// again.
					if (RS.RecordCount() > 0) RS.MoveFirst();
				}
				catch (Exception e)
				{
					w.DTTObj.AddMsg(DTTEngine.MSG_ERROR, "", 159, "PQuery.GetValueSource", "Panel " + Parent.GetDTTCaption() + " - Error while filling the ComboBox: " + e.Message);
					w.DTTObj.AddParameter("", "", "SQL", new IDVariant(RS.getCommand()));
				}
			}
			return flReQbe;
		}

		/// <summary>
		/// Scans the last value-source result from its current row for the first code in column 1
		/// equal to Value, or equal after trimming when the code is a string. Returns that row's
		/// description column (DecodeColumn or the last) and rewinds. Returns a new empty variant
		/// when nothing matches or RS is closed.
		/// </summary>
		public IDVariant GetValueSourceValue(IDVariant Value)
		{
			bool xs = false;
			IDVariant ret = new IDVariant();
			if (RS.IsOpen())
			{
				while (! RS.EOF())
				{
					if (RS.Get(1).equals(Value))
					{
						xs = true;
					}
					else if (RS.Get(1).Type == IDVariant.IDT_STRING && Value.Type != IDVariant.IDT_NULL && RS.Get(1).stringValue().Trim() == Value.stringValue().Trim())
					{
						xs = true;
					}
					if (xs) {
						ret = RS.Get(DecodeColumn > 0 ? DecodeColumn : RS.GetNumFields());
						break;
					}
					RS.MoveNext();
				}
				if (RS.RecordCount() > 0) RS.MoveFirst();
			}
			return ret;
		}

		/// <summary>
		/// Runs UpdateLookup on each lookup query from index 1 on that has no field or serves an
		/// auto-lookup field; DisableLookups skips them all.
		/// </summary>
		internal void DoUpdateLookups(int riga, WebEntryPoint w)
		{
			if (Parent.DisableLookups)
				return;
			for (int i = 1; i < Parent.UQueries(); i++)
			{
				if (Parent.bQueries(i).FieldIndex == -1)
					Parent.bQueries(i).UpdateLookup(riga, w);
				else
					if ((Parent.bFields(Parent.bQueries(i).FieldIndex).Flags & Glb.FLD_AUTOLOOKUP) != 0)
						Parent.bQueries(i).UpdateLookup(riga, w);
			}
		}

		/// <summary>
		/// Sorts the result by the panel's sort fields. Documents sort by property index times
		/// SortMode, so the sign carries the direction; a field without a property index clears the
		/// sort and returns false. In-memory tables and RS sort ascending when SortMode is 1, and
		/// RS gets a new LookupRows permutation.
		/// </summary>
		internal bool EnableSorting(ArrayList SortingList)
		{
			bool Ret = true;
			if (IsDO)
			{
				if (IDColl != null)
				{
					IDColl.ClearSort();
					foreach (PField Fld in SortingList)
					{	
						int idx = Fld.GetDOIdx(null);
						if (idx < 0)
						{
							IDColl.ClearSort();
							return false;
						}
						IDColl.SortBy(idx * Fld.SortMode);
					}
					IDColl.EnableSort();
				}				
				return Ret;
			}
			if (IMDBDataSource > -1)
			{
				Parent.IMDB.TblInitSort(IMDBDataSource);
			}
			else
			{
				InitSort();
			}
			foreach (PField Fld in SortingList)
			{	
				if (IMDBDataSource > -1)
				{
					Parent.IMDB.TblSortBy(IMDBDataSource, Fld.GetRSIMDBIdx(IMDBDataSource), Fld.SortMode == 1);
				}
				else
				{
					SortBy(Fld.GetRSIdx(RS), Fld.SortMode == 1);
				}
			}
			if (IMDBDataSource > -1)
			{
				Parent.IMDB.TblStartSort(IMDBDataSource);
			}
			else
			{
				StartSort();
			}
			return Ret;
		}

		/// <summary>
		/// Stores the first posted file into the blob of entry BlobNum, refusing files over
		/// MaxUploadSize. The file is saved in the temp folder under a free name, with a ".$$$"
		/// marker beside it during processing. BeforeBlobUpdate may cancel. On success the blob is
		/// loaded into the source and the file renamed to a random name registered for cleanup.
		/// Returns true only on success.
		/// </summary>
		internal bool UploadBlob(int BlobNum, WebEntryPoint w, int MaxUploadSize)
		{
			bool CloneOk = false;
			PBlobCache b = GetBlobData(-1, BlobNum);
			
			if (b != null)
			{
				try
				{
					HttpPostedFile hp = w.Request.Files[0]; 
					string origFileName = (new FileInfo(hp.FileName)).Name;
					string contentType = hp.ContentType;
			
					if (hp.ContentLength > MaxUploadSize) throw new Exception("Uploaded file size (" + hp.ContentLength + " bytes) exceeds upload limit of " + MaxUploadSize + " bytes");
				
					IDVariant Extension = new IDVariant();
					string Root = "";
					
					int lastIndex = origFileName.LastIndexOf('.');
					if (lastIndex > -1)
					{
						Extension = new IDVariant((new FileInfo(origFileName).Extension).Substring(1));
						Root = origFileName.Substring(0, lastIndex);
					}
					else
						Root = origFileName;
					int counter = 1; bool exists = true;
					
					// A name counts as taken only when both the file and its marker exist; then
					// _1, _2 and so on go before the extension, so "a.pdf" becomes "a_1.pdf".
					while (exists)
					{
						FileInfo fi = new FileInfo(w.TempPath() + Path.DirectorySeparatorChar + origFileName);
						if (fi.Exists && File.Exists(fi.FullName + ".$$$"))
						{
							origFileName = Root + "_" + counter;
							if (Extension.stringValue().Length > 0) origFileName = origFileName + "." + Extension.stringValue();
							counter++;
						}
						else
							exists = false;
					}
					
					string OldName = b.FileName;

					b.FileName = w.TempPath() + Path.DirectorySeparatorChar + origFileName;
					hp.SaveAs(b.FileName);
		
					FileInfo flag = new FileInfo(b.FileName + ".$$$");
					flag.Create().Close();

					try
					{
						IDVariant Handled = new IDVariant();
						
						w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, Parent.iGuid, 48, "PQuery.UploadBlob", "Panel " + Parent.GetDTTCaption() + ": Fire BeforeBlobUpdate Event");
						
						Parent.Parent.BeforeBlobUpdate(Parent, Handled, new IDVariant((long) b.FldIndex), new IDVariant((long) hp.ContentLength), Extension, new IDVariant(origFileName));
						if (Handled.isFalse())
						{
							if (IsDO)
							{
								if (b.RSIndex < 1)
								{
									if (Parent.Fields[b.FldIndex].IsNamed)
									{
										((IDDocument) b.BookMark).SetNamedPropertyValue(Parent.Fields[b.FldIndex].Code, Glb.LoadBlob(Parent.MainFrm, new IDVariant(b.FileName)));
									}
								}
								else
									((IDDocument) b.BookMark).SetPropByIndex(b.RSIndex, Glb.LoadBlob(Parent.MainFrm, new IDVariant(b.FileName)));
							}
							else if (IMDBDataSource > -1)
							{
								Parent.IMDB.TblGoToAbsoluteRow(IMDBDataSource, IMDBTable.ATT_DB, (int) b.BookMark);
								Parent.IMDB.set_Value(IMDBDataSource, b.RSIndex, IMDBTable.ATT_DB, Glb.LoadBlob(Parent.MainFrm, new IDVariant(b.FileName)));
							}
							else
							{
								InitConnection();
								RS.absolute((int)b.BookMark);
								RS.setTableName(DB.ApplySubstitutions(MstTableName));
								Glb.LoadBlob(w, RS, b.RSIndex, b.FileName, DB);
							}
							b.IsValid = 1;
							b.MimeType = w.GetMimeType(Extension.stringValue());
							// The size counts 16 extra bytes when blobs are not native.
							b.Size = hp.ContentLength + (Parent.Parent.MainFrm.ParamsObj().NativeBlob ? 0 : 16);
							b.Extension = Extension.stringValue();
							// The uploaded blob shows automatically when it is below the field's
							// MaxAutoShowSize.
							b.ToDownload = (b.Size < Parent.Fields[b.FldIndex].MaxAutoShowSize);
			
							w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, Parent.iGuid, 53, "PQuery.UploadBlob", "Panel " + Parent.GetDTTCaption() + ": Fire AfterBlobUpdate Event");
							
							Parent.Parent.AfterBlobUpdate(Parent, new IDVariant((long) b.FldIndex), new IDVariant((long) hp.ContentLength), Extension);
							
							w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, Parent.iGuid, 84, "PQuery.UploadBlob", "Panel " + Parent.GetDTTCaption() + ": blob successfully uploaded");
							CloneOk = true;
							Parent.SetInfoMessage(w.RTCObj.GetConst("C3B4AFB6-764C-4D37-8783-F058E9718E88", "Il file è stato caricato."));
							// The kept file moves to a random "BLOB" plus number name that is not
							// yet present, keeping the extension; a rename error leaves it where
							// it is.
							try
							{
								if (File.Exists(b.FileName))
								{
									do
									{
										origFileName = "BLOB" + (int) (Glb.Random.NextDouble() * int.MaxValue);
										if (Extension.stringValue().Length > 0) origFileName = origFileName + "." + Extension.stringValue();
									} while (File.Exists(w.TempPath() + Path.DirectorySeparatorChar + origFileName));

									File.Move(b.FileName, w.TempPath() + Path.DirectorySeparatorChar + origFileName);
									b.FileName = w.TempPath() + Path.DirectorySeparatorChar + origFileName;
									w.TempFiles.Add(b.FileName);	
								}
							}
							catch (Exception e1)
							{}
							b.FileName = Glb.ToRelativeUrl(Parent.MainFrm, b.FileName);
						}
						else
						{
							// A cancelled upload leaves the saved file to temp cleanup and
							// restores the previous name.
							w.DTTObj.AddMsg(DTTEngine.MSG_DEBUG, "", 102, "PQuery.UploadBlob", "Panel " + Parent.GetDTTCaption() + ": blob upload canceled");
							w.TempFiles.Add(b.FileName);
							b.FileName = OldName;
						}
					}
					finally
					{
						// The marker is removed whatever happened.
						try {
							flag.Delete();
						} catch (Exception e1) {}
					}
					
				}
				
				catch (Exception e)
				{
					w.DTTObj.AddMsg(DTTEngine.MSG_ERROR, Parent.iGuid, 84, "PQuery.UploadBlob", "Panel " + Parent.GetDTTCaption() + ": blob not uploaded (Error = " + e.Message + ")");
					Parent.SetInfoMessage(3, w.RTCObj.GetConst("93D4A2C8-F406-4B9C-9D48-3B54247F2412", "Il file NON è stato caricato."), 0);
				}
			}
			return CloneOk;
		}
		
		/// <summary>
		/// Replaces each ? outside single or double quotes in LastWhereClause with the literal of
		/// its RS parameter. Parameters are positional, so the unquoted ? marks in slots 0 and 1
		/// are counted first to skip their values: with one there, "where a = ? and b = ?" uses the
		/// second and third values. Nulls become NULL. Any error leaves the clause as far as it
		/// got.
		/// </summary>
		internal void PrepareLastWhereClause()
		{
			int i;
			int checkedQM = 0;
			bool InQuote = false;
			bool InDoubleQuote = false;

			try
			{
				string params1 = Text[0] + Text[1];
				object[] st = RS.getParams();
				
				for (i = 0; i < params1.Length; i++)
				{
					if (! InDoubleQuote && params1[i] == '\'') InQuote = ! InQuote;
					if (! InQuote && params1[i] == '\"') InDoubleQuote = ! InDoubleQuote;
					if (! InQuote && ! InDoubleQuote && params1[i] == '?')	checkedQM++;
				}
				InQuote = false;
				InDoubleQuote = false;
				// After a replacement, i stays at the inserted literal, which is scanned with
				// quote tracking rather than read as a marker.
				for (i = 0; i < LastWhereClause.Length; )
				{
					if (! InDoubleQuote && LastWhereClause[i] == '\'') InQuote = ! InQuote;
					if (! InQuote && LastWhereClause[i] == '\"') InDoubleQuote = ! InDoubleQuote;
					if (! InQuote && ! InDoubleQuote)
					{
						if (LastWhereClause[i] == '?')
						{
							IDVariant v = IDVariant.convertObject(st[checkedQM]);
							checkedQM++;
							if (v == null)
								LastWhereClause = LastWhereClause.Substring(0, i) + "NULL" + LastWhereClause.Substring(i+1);
							else
							{
								int nt = 1;
								switch (v.Type)
								{
									case IDVariant.IDT_STRING:
										nt = 0;
										break;
									case IDVariant.IDT_DATE:
										if (Glb.ClassDB(DBType) == 65)
											nt = 2;
										else if (Glb.ClassDB(DBType) == 3590 || Glb.ClassDB(DBType) == 16384)
											nt = 4;
										else if (Glb.ClassDB(DBType) == 65536)
											nt = 6;
										else if (DBType == 4096 && DB.UseAS400Date)
											nt = 7;
										else
											nt = 3;
										break;
								}
								LastWhereClause = LastWhereClause.Substring(0, i) + IDL.CSql(v, nt, DB) + LastWhereClause.Substring(i+1);
							}
						}
						else
							i++;
					}
					else
						i++;
				}
			}
			catch (System.Exception e)
			{}
		}	

		/// <summary>
		/// Moves the in-memory source to 1-based record n by rewinding and stepping. A record past
		/// the end leaves it on the last row and returns false, as with n 4 of 3 rows.
		/// </summary>
		private bool IMDBAbsolutePosition(int n)
		{
			n--;
			if (IMDBDataSource == -1) return false;
			if (Parent.IMDB.TblNumRows(IMDBDataSource) <= n)
			{
				Parent.IMDB.TblMoveLast(IMDBDataSource, IMDBTable.ATT_DB);
				return false;
			}
			Parent.IMDB.TblMoveFirst(IMDBDataSource, IMDBTable.ATT_DB);
			for (int i = 0; i < n; i++)
			{
				Parent.IMDB.TblMoveNext(IMDBDataSource, IMDBTable.ATT_DB);
			}
			return true;
		}
		
		/// <summary>
		/// True when an in-memory table that feeds a lookup parameter was modified for queries.
		/// </summary>
		internal bool CheckIMDBLookupParam()
		{
			foreach (PLookupParam elm in LookupParams)
			{
				if (elm.MstField == null && elm.TblIdx > -1 && Parent.IMDB.TblModified(elm.TblIdx, IMDBTable.ATT_QUERY))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Opens the connection through the main form when it is closed; called before every
		/// execute and save.
		/// </summary>
		private void InitConnection()
		{
			if (! DB.IsOpen()) 
				Parent.MainFrm.OpenConnection(DB);
		}

		/// <summary>
		/// Moves RS to displayed position r, through LookupRows when r lies within it and directly
		/// to record r otherwise. CursorPos becomes r in both cases.
		/// </summary>
		internal void GotoAbsolute(int r)
		{
			if (LookupRows == null || LookupRows.Length < r)
				RS.absolute(r);
			else
				RS.absolute(LookupRows[r - 1]);
			CursorPos =r;
		}
		
		/// <summary>
		/// With a permutation, moves to the next sorted record; past the last one, RS stays put and
		/// RSEOF turns true. {3,1,2} at position 3 moves to 4 and ends.
		/// </summary>
		internal void GotoNext()
		{
			if (LookupRows == null)
			{
				RS.MoveNext();
				return;
			}
			CursorPos++;
			if (CursorPos <= LookupRows.Length)
				RS.absolute(LookupRows[CursorPos - 1]);
		}
		
		internal void GotoFirst()
		{
			if (LookupRows == null)
			{
				RS.MoveFirst();
				return;
			}
			GotoAbsolute(1);
		}
		
		internal void GotoLast()
		{
			if (LookupRows == null)
			{
				RS.MoveLast();
				return;
			}
			GotoAbsolute(LookupRows.Length);
		}
		
		/// <summary>
		/// For the sorted view, end of data means CursorPos is past the permutation.
		/// </summary>
		internal bool RSEOF()
		{
			if (LookupRows == null)
				return RS.EOF();
			return (CursorPos > LookupRows.Length);
		}

		/// <summary>
		/// Drops the permutation and the sort keys; SortBy then adds keys and StartSort applies
		/// them.
		/// </summary>
		internal void InitSort()
		{
			LookupRows = null;
			NumSort = 0;
			CursorPos = 1;
		}

		/// <summary>
		/// The arrays are sized to IDConnection.MAX_COLUMNS on first use and reused afterwards.
		/// </summary>
		internal void SortBy(int ColIdx, bool Ascending)
		{
			if (SortColumns == null)
			{
				SortColumns = new int[IDConnection.MAX_COLUMNS];
				SortAscending = new bool[IDConnection.MAX_COLUMNS];
			}
			SortColumns[NumSort] = ColIdx;
			SortAscending[NumSort] = Ascending;
			NumSort++;
		}

		/// <summary>
		/// Sorts the record numbers 1..size with SortRS over the current keys and stores them as
		/// LookupRows; no keys or no rows leave the current order.
		/// </summary>
		internal void StartSort()
		{
			if (NumSort == 0 || RS.size() == 0) return;
			
			int[] Idx = new int[RS.size()];
			for (int i = 0; i < Idx.Length; i++)
			{
				Idx[i] = i + 1;
			}
			
			IComparer MyComparer = new com.obrivia.idre.SortRS(SortColumns, SortAscending, NumSort, RS);
			Array.Sort(Idx, MyComparer);
			LookupRows = new int[RS.size()];
			for (int i = 0; i < Idx.Length; i++)
			{
				LookupRows[i] = Idx[i];
			}
		}

		/// <summary>
		/// Stores a field value into the record of panel row nRow (ActualPosition + nRow) without a
		/// database save. RS applies it with updateRow and then takes the row as its original,
		/// while in-memory sources get it directly. Returns false on any error.
		/// </summary>
		internal bool WriteUnboundValue(int nRow, PField Fld)
		{
			bool flRetval = true;
			try
			{
				if (IMDBDataSource > -1) this.IMDBAbsolutePosition(ActualPosition + nRow);
				else GotoAbsolute(ActualPosition + nRow);
				if (IMDBDataSource == -1)
				{
					RS.Set(Fld.GetRSIdx(RS), Fld.bValues(nRow).Value);
				}
				else
				{
					Parent.IMDB.set_Value(IMDBDataSource, Fld.GetRSIdx(null), IMDBTable.ATT_DB, Fld.bValues(nRow).Value);
				}
				if (IMDBDataSource == -1)
				{
					RS.updateRow();
					RS.setOriginalRow();
				}
			}
			catch (System.Exception e)
			{
				flRetval = false;
			}
			return flRetval;
		}

		public void ClearUnboundData()
		{
			UnboundData.Clear();
		}

		/// <summary>
		/// PropIdx is resolved from PropName the first time a document lookup uses the parameter.
		/// </summary>
		public void AddLookupParam(int TblIdx, int FldIdx, string PropName, bool AutoLookup)
		{
			PLookupParam s = new PLookupParam();
			s.TblIdx = TblIdx;
			s.FldIdx = FldIdx;
			s.PropName = PropName;
			s.AutoLookup = AutoLookup;
			LookupParams.Add(s);
		}
		
		/// <summary>
		/// A fixed-value parameter: always written to the lookup document and never read from a
		/// field.
		/// </summary>
		public void AddLookupValue(string PropName, IDVariant Value)
		{
			PLookupParam s = new PLookupParam();
			s.PropName = PropName;
			s.Value = Value;
			LookupParams.Add(s);
		}
		
		/// <summary>
		/// PropName here is the result column that ActivateLKE copies into field FldIdx.
		/// </summary>
		internal void AddLKEParam(int FldIdx, string DBCode)
		{
			if (LKEParams == null)
			{
				LKEParams = new ArrayList();
				LKERows = new ArrayList();
			}
			PLookupParam p = new PLookupParam();
			p.FldIdx = FldIdx;
			p.PropName = DBCode;
			LKEParams.Add(p);
		}
		
		internal void AddVisibleColumn(string DBCode)
		{
			if (VisibleColumns == null)
			{
				VisibleColumns = new ArrayList();
			}
			VisibleColumns.Add(DBCode);
		}
		
		/// <summary>
		/// A repeated code updates its header but is appended to OrderColumns again.
		/// </summary>
		internal void AddHeaderColumn(string DBCode, string Header)
		{
			if (HeaderColumns == null)
			{
				HeaderColumns = new Hashtable();
				OrderColumns = new ArrayList();
			}
			HeaderColumns[DBCode] = Header;
			OrderColumns.Add(DBCode);
		}
		
		internal void SetDecodeColumn(int ColumnIndex)
		{
			DecodeColumn = ColumnIndex;
		}
		
		/// <summary>
		/// Rows already pending are not added twice.
		/// </summary>
		internal void AddLKERow(int r)
		{
			int r1 = r;
			if (! LKERows.Contains(r1))
				LKERows.Add(r1);
		}

		/// <summary>
		/// Runs the pending LKE searches, by document or by SQL as the query is, then clears the
		/// list; returns true when any field text changed.
		/// </summary>
		internal bool UpdateLKE(WebEntryPoint w)
		{
			if (LKEParams == null) 
				return false;
			bool retval = false;
			foreach (int rnum in LKERows)
			{
				if (IsDO)
					retval |= UpdateDoLKE(w, rnum);
				else
					retval |= UpdateLKERow(w, rnum);
			}
			LKERows.Clear();
			return retval;
		}

		/// <summary>
		/// Document form of an LKE search for row nRow. The lookup document is filled from fixed
		/// values, other tables, master fields that are not LKE targets and the changed fields of
		/// this query; GetLKE then fills RS. A failure blanks the fields, and no rows outside
		/// multi-select restores the originals. Exactly one row, when no auto-lookup field is
		/// involved under RD3, is applied at once; otherwise RS becomes the active field's choice
		/// list.
		/// </summary>
		internal bool UpdateDoLKE(WebEntryPoint w, int nRow)
		{
			if (Document != null)
			{
				bool flNoRow = false, flFail = false;
				try
				{
					Document.Clear();
					ArrayList pidxs = new ArrayList();
					
					foreach (PLookupParam elm in LookupParams)
					{
						if (elm.PropIdx == -1 && elm.PropName.Length > 0) 
						{
							elm.PropIdx = Document.GetPropIndex(elm.PropName);
							if (elm.PropIdx < 1) elm.PropIdx = Document.GetPropertyIndex(elm.PropName);
							elm.PropName = "";
						}
						if (elm.Value != null)
						{
							if (elm.PropIdx > 0)
							{
								Document.SetPropByIndex(elm.PropIdx, elm.Value);
								pidxs.Add(elm.PropIdx);
							}
						}
						else
						{
							// Parameters on the panel's own master table are not read from the
							// table here.
							if (elm.TblIdx != Parent.mMstTblIndex && elm.TblIdx > -1 && elm.FldIdx > -1 && elm.PropIdx > 0)
							{
								IDVariant v = Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0);
								Document.SetPropByIndex(elm.PropIdx, v);
								pidxs.Add(elm.PropIdx);
							}
							if (elm.MstField != null)
							{
								bool flKeyDown = false;
								// A master field that this LKE writes (flKeyDown) is not passed as
								// a criterion.
								foreach (PLookupParam el in LKEParams)
								{
									if (el.FldIdx == elm.MstField.Index)
									{
										flKeyDown = true;
										break;
									}
								}
								if (! flKeyDown && elm.PropIdx > 0)
								{
									IDVariant v;
									// Combo QBE uses the field's last QBE text, QBE status uses
									// the typed text, and otherwise the value is used.
									if (QBEComboQuery)
										v = new IDVariant(elm.MstField.LastQBE);
									else if (Parent.Status() == Glb.PS_QBE)
										v = new IDVariant(elm.MstField.bValues(nRow).Text);
									else
										v = elm.MstField.bValues(nRow).Value;
									Document.SetPropByIndex(elm.PropIdx, v);
									pidxs.Add(elm.PropIdx);
								}
								if (elm.MstField.IsExtended && elm.MstField.IDLista.Length > 0)
								{
									int propIndex = Document.GetPropertyIndex("DO_LISTID", true, true, true, true);
									if (propIndex > 0)
									{
										Document.SetPropByIndex(propIndex, new IDVariant(elm.MstField.IDLista));
										pidxs.Add(propIndex);
									}
								}
							}
						}
					}
					for (int i = 0; i < Parent.UFields(); i++)
					{
						// Fields of this query whose value differs from the original are written
						// to their property, or, in an extended lookup, to every DescribeRow
						// property.
						if (Parent.bFields(i).IdxPanel == Index && ! Parent.bFields(i).bValues(nRow).Value.Equals(Parent.bFields(i).bValues(nRow).OrgValue))
						{
							if (PreviuosDocument != null)
							{
								DOMDObj mdd = Document.GetMD();
								for (int ii = 1; ii <= mdd.GetNumProp(); ii++)
								{
									if (mdd.GetProp(ii).DescribeRow)
										Document.SetPropByIndex(ii, Parent.bFields(i).bValues(nRow).Value);
								}
							}
							else if (Parent.bFields(i).GetDOIdx(Document) > 0)
								Document.SetPropByIndex(Parent.bFields(i).GetDOIdx(Document), Parent.bFields(i).bValues(nRow).Value);
						}
					}
					flFail = false;
					flNoRow = true;
					IDVariant flRecordVar = new IDVariant(flFail);
					IDDocument Mst = Parent.GetDocument(nRow);
					// The row's master document, or the last master document when the row has
					// none, is passed to GetLKE.
					if (Mst == null) Mst = Parent.LastMasterDocument;
					LastLKETry = Document.GetLKE(RS, flRecordVar, pidxs, Mst);
					flFail = flRecordVar.isTrue();
					if (RS.RecordCount() > 0) flNoRow = false;
				}
				catch (Exception e)
				{
					flNoRow = true;
				}
				// PanelInvalidLkeToNull turns an empty result into a failure, so the fields are
				// blanked instead of restored.
				if (flNoRow && w.ParamsObj().PanelInvalidLkeToNull)
				{
					flNoRow = false;
					flFail = true;
				}
				try
				{
					bool flMulti = false;
					if (LkeMS != null && LkeMS.RecordCount() > 0) 
						flMulti = true;
					if (flFail && ! QBEComboQuery)
					{
						for (int i = 0; i < Parent.UFields(); i++)
						{
							if (Parent.bFields(i).IdxPanel == Index)
							{
								Parent.bFields(i).bValues(nRow).SetValue(new IDVariant(""));
								Parent.bFields(i).bValues(nRow).RDField = true;
							}
						}
						return ActivateLKE(nRow, true);
					}
					if (!flMulti && flNoRow && ! QBEComboQuery)
					{
						for (int i = 0; i < Parent.UFields(); i++)
						{
							if (Parent.bFields(i).IdxPanel == Index)
							{
								Parent.bFields(i).bValues(nRow).SetValue(Parent.bFields(i).bValues(nRow).OrgValue);
								Parent.bFields(i).bValues(nRow).RDField = true;
							}
						}
						return false;
					}
					bool flProt = false;
					if (w.ParamsObj().UseRD3)
					{
						for (int i = 0; i < Parent.UFields(); i++)
						{
							if (Parent.bFields(i).IdxPanel == Index)
								flProt |= (Parent.bFields(i).Flags & Glb.FLD_AUTOLOOKUP) != 0;
						}
					}
					if (!flMulti && RS.RecordCount() == 1 && !flProt && ! QBEComboQuery)
					{
						RS.MoveFirst();
						bool flChanged = ActivateLKE(nRow, false);
						for (int i = 0; i < Parent.UFields(); i++)
						{
							if (Parent.bFields(i).IdxPanel == Index)
							{
								// A field left at "*" keeps RS as its choice list and counts as
								// unchanged.
								if (Parent.bFields(i).bValues(nRow).Value.stringValue().Equals("*"))
								{
									Parent.bFields(i).bValues(nRow).SetLkeRS(RS);
									return false;
								}
								else
								{
									// Without a change the original value is put back, and the
									// choice list is dropped.
									if (! flChanged) Parent.bFields(i).bValues(nRow).SetValue(Parent.bFields(i).bValues(nRow).OrgValue);
									Parent.bFields(i).bValues(nRow).SetLkeRS(null);
								}
							}
						}
						return flChanged;
					}
					else
					{
						Parent.bFields(Parent.Parent.IdxFieldActived).bValues(nRow).SetLkeRS(RS);
					}
				}
				catch (Exception e)
				{ }
			}
			return false;
		}

		/// <summary>
		/// SQL form of an LKE search. It tries up to five widening conditions from AddLKEQBE and
		/// stops at the first that returns rows: "ros" gives = 'ros', then like 'ros%', then like
		/// '%ros%'. FireGetLKE may supply rows, fail or stop the search, and the query runs only
		/// when the handler leaves CloneOk false. Rows are limited to maxrows + 1, so an extra row
		/// shows there are more. The outcome follows the same rules as UpdateDoLKE.
		/// </summary>
		private bool UpdateLKERow(WebEntryPoint w, int nRow)
		{
			if (! QueryOK || LastPreparedQueryIndex != 1) PrepareLookup(1);
			RSParam.Clear();
			
			foreach (PLookupParam elm in LookupParams)
			{
				if (elm.MstField == null)
				{
					RSParam.Add(Parent.IMDB.Value(elm.TblIdx, elm.FldIdx, 0));
				}
				else
				{
					if (QBEComboQuery)
						RSParam.Add(new IDVariant(elm.MstField.LastQBE));
					else if (Parent.Status() == Glb.PS_QBE)
						RSParam.Add(new IDVariant(elm.MstField.bValues(nRow).Text));
					else
						RSParam.Add(elm.MstField.bValues(nRow).Value);
				}
			}
			int tt = 0;
			string rsBak = RS.getCommand();
			string rs = rsBak;
			string rsnew = Parent.MainFrm.HandleTableSubst(rsBak, IDT.TBLSUBST_QUERY_LKE);
			if (! rsnew.Equals(rs))
			{
				RS.setCommand(rsnew);
				rs = rsnew;
			}
			bool flExc = false, flFail = false;
			int fidx = -1;
			// The row limit comes from the first field fed by this query, falling back to
			// MaxLookupRows.
			int maxrows = w.ParamsObj().MaxLookupRows;
			for (int i = 0; i < Parent.UFields(); i++)
				if (Parent.bFields(i).IdxPanel == Index)
				{
					fidx = Parent.bFields(i).Index;
					maxrows = Parent.bFields(i).maxLKERows;
					break;
				}
			try
			{
				do
				{
					// Each attempt starts from the unwidened command.
					RS.setCommand(DB.ApplySubstitutions(rs));
					// No field of this query with changed text means there is nothing to search,
					// which counts as a failure.
					if (! AddLKEQBE(tt, nRow))
					{
						flFail = true;
						break;
					}
					string newClause = "";
					if (! newClause.Equals(RS.getCommand()))
					{
						newClause = RS.getCommand();
												
						if (RS.IsOpen()) RS.Close();
						IDVariant CloneOk = new IDVariant();
						IDVariant forceReset = new IDVariant();
						IDVariant Fail = new IDVariant();
						Parent.FireGetLKE(RS, new IDVariant((long) tt), Fail, CloneOk, forceReset, new IDVariant((long) fidx));
						LkeRSLimitedBySystem = w.ParamsObj().PanelLimitOnGetSmartLookup;

						// Stops on forceReset or on rows supplied by the handler; Fail ends the
						// search as a failure.
						if (forceReset.isTrue() || RS.RecordCount() > 0) break;
						if (Fail.isTrue())
						{
							flFail = true;
							break;
						}
					
						if (CloneOk.isFalse())
						{
							w.DTTObj.AddQuery(iGuid, Parent.GetDTTCaption() + " - Update LKE", "Editable Lookup Query", DTTEngine.DT_APPEND | DTTEngine.DT_QUERY_FIND, newClause);
							int x = 1;
							foreach (IDVariant v in RSParam)
							{
								w.DTTObj.AddParameter(iGuid, Parent.Code, "Param " + x++, v);
							}
							
							RS.setMaxRows(maxrows + 1);
							LkeRSLimitedBySystem = true;
	
							InitConnection();
							RS.execute(RSParam, DB);
							w.DTTObj.AddDBDataSource(RS, new StringBuilder(newClause));
							w.DTTObj.EndQuery(iGuid);
						
							LastLKERow = nRow;
							LastLKETry = tt;
						}
					}
					tt++;
				}
				while (RS.RecordCount() == 0 && tt < 5);
				if (RS.RecordCount() == 0) flExc = true;
			}
			catch (Exception e)
			{
				// Errors from attempt 4 on are reported only as warnings.
				w.DTTObj.AddMsg(tt > 3 ? DTTEngine.MSG_WARNING : DTTEngine.MSG_ERROR, "", 173, "PQuery.UpdateLKE", "Panel " + Parent.GetDTTCaption() + ": Update LKE error (" + e.Message + ")");
				flExc = true;
			}
			finally
			{
				if (!rsnew.Equals(rsBak))
					rs = rsBak;
			}
			if (flExc && w.ParamsObj().PanelInvalidLkeToNull)
			{
				flExc = false;
				flFail = true;
			}
			try
			{
				// The unwidened command is restored in RS.
				RS.setCommand(DB.ApplySubstitutions(rs));
			}
			catch (Exception e)
			{}
			
			bool flMulti = false;
			if (LkeMS != null && LkeMS.RecordCount() > 0) 
				flMulti = true;

			if (flFail && ! QBEComboQuery)
			{
				for (int i = 0; i < Parent.UFields(); i++)
				{
					if (Parent.bFields(i).IdxPanel == Index)
					{
						Parent.bFields(i).bValues(nRow).SetValue(new IDVariant(""));
						Parent.bFields(i).bValues(nRow).RDField = true;
					}
				}
				return ActivateLKE(nRow, true);
			}
			if (!flMulti && flExc && ! QBEComboQuery)
			{
				for (int i = 0; i < Parent.Fields.Length; i++)
				{
					if (Parent.bFields(i).IdxPanel == Index)
					{
						Parent.bFields(i).bValues(nRow).SetValue(Parent.bFields(i).bValues(nRow).OrgValue);
						Parent.bFields(i).bValues(nRow).RDField = true;
					}
				}
				return false;
			}
			bool flProt = false;
			if (w.ParamsObj().UseRD3)
			{
				for (int i = 0; i < Parent.UFields(); i++)
				{
					if (Parent.bFields(i).IdxPanel == Index)
						flProt |= (Parent.bFields(i).Flags & Glb.FLD_AUTOLOOKUP) != 0;
				}
			}
			if (!flMulti && RS.RecordCount() == 1 && !flProt && ! QBEComboQuery)
			{
				RS.MoveFirst();
				bool flChanged = ActivateLKE(nRow, false);
				for (int i = 0; i < Parent.UFields(); i++)
				{
					if (Parent.bFields(i).IdxPanel == Index)
					{
						if (Parent.bFields(i).bValues(nRow).Value.stringValue().Equals("*"))
						{
							Parent.bFields(i).bValues(nRow).SetLkeRS(RS);
							return false;
						}
						else
						{
							if (! flChanged) Parent.bFields(i).bValues(nRow).SetValue(Parent.bFields(i).bValues(nRow).OrgValue);
							Parent.bFields(i).bValues(nRow).SetLkeRS(null);
						}
					}
				}
				return flChanged;
			}
			else
			{
				Parent.bFields(Parent.Parent.IdxFieldActived).bValues(nRow).SetLkeRS(RS);
			}
			return false;
		}

		private bool ActivateLKE(int nRow, bool nullv)
		{
			return ActivateLKE(nRow, nullv, -1);
		}

		/// <summary>
		/// Copies the current RS row into each LKE target field, reading column PropName, or blanks
		/// the fields when nullv is set. Text is set through SetNewText, which is told it is a real
		/// change outside QBE. With giro above 0, the value is appended after the QBE separator,
		/// LastValue is restored and the field is marked multi-criteria. Resets
		/// LastPreparedQueryIndex because RS now holds LKE data. Returns true when any SetNewText
		/// returned true.
		/// </summary>
		private bool ActivateLKE(int nRow, bool nullv, int giro)
		{
			LastPreparedQueryIndex = -1;
			bool flRetval = false;
			
			foreach (PLookupParam elm in LKEParams)
			{
				try 
				{
					PField fld = Parent.bFields(elm.FldIdx);
					fld.iMultiCriteria = false;
					if (nullv)
						flRetval |= fld.bValues(nRow).SetNewText("", (Parent.Status () != Glb.PS_QBE));
					else
					{
						IDVariant lasto = fld.bValues(nRow).LastValue;
						string o;
						// The first value of an auto-lookup field starts from its stored code; the
						// others start from the text.
						if (giro <= 0 && ((fld.Flags & Glb.FLD_AUTOLOOKUP) != 0))
							o = fld.bValues(nRow).Value.stringValue();
						else
							o = fld.bValues(nRow).Text;
						string v = (giro > 0 ? o + fld.GetQBESep() : "") + RS.Get(elm.PropName).stringValue();
						flRetval |= fld.bValues(nRow).SetNewText(v, (Parent.Status () != Glb.PS_QBE));
						if (giro > 0)
						{
							fld.bValues(nRow).LastValue = new IDVariant(lasto);
							fld.iMultiCriteria = true;
						}
					}
				}
				catch (Exception e)
				{ }
			}
			return flRetval;
		}
		
		/// <summary>
		/// Appends the LKE condition for attempt ntry to the command in RS and returns whether any
		/// condition was added. Only fields of this query with non-empty text that differs from the
		/// original contribute. Text with no * at either end is matched exactly on attempt 0, with
		/// a trailing wildcard on 1 and with both on 2 and later. Text already holding * is always
		/// a LIKE pattern.
		/// </summary>
		private bool AddLKEQBE(int ntry, int nRow)
		{
			bool flExpand = false;
			try
			{
				StringBuilder ClauseLKE = new StringBuilder();
				StringBuilder ClauseLKES = new StringBuilder();
				for (int i = 0; i < Parent.Fields.Length; i++)
				{
					if (Parent.bFields(i).IdxPanel == Index)
					{
						string v = Parent.bFields(i).bValues(nRow).Text;
						if (v.Length > 0 && ! Parent.bFields(i).bValues(nRow).Value.Equals(Parent.bFields(i).bValues(nRow).OrgValue))
						{
							bool flStartWith = false;
							flExpand = true;
							ClauseLKES = new StringBuilder();

							v = v.Replace('%', '*');
							if (v[0] != '*' && v[v.Length-1] != '*')
							{
								if (ntry == 0) 
									flStartWith = true;
								else if (ntry == 1) 
									v = v + '*';
								else 
									v = '*' + v + '*';
							}
							// The exact match uses a literal in the style of the field's data
							// class.
							if (flStartWith)
							{
								switch (Glb.ClassDT(Parent.bFields(i).DataType))
								{
									case Glb.DT_STRING:
										ClauseLKES.Append(IDL.CSql(new IDVariant(v), 0, DB));
										break;
									case Glb.DT_DATETIME:
										int nt = 3;
										if (Glb.ClassDB(DBType) == 65)
											nt = 2;
										else if (Glb.ClassDB(DBType) == 3590 || Glb.ClassDB(DBType) == 16384)
											nt = 4;
										else if (Glb.ClassDB(DBType) == 65536)
											nt = 6;
										else if (DBType == 4096 && DB.UseAS400Date)
											nt = (Parent.bFields(i).DataType == 8 ? 8 : 7);
										ClauseLKES.Append(IDL.CSql(new IDVariant(v), nt, DB));
										break;
									case Glb.DT_NUMERIC:
										ClauseLKES.Append(IDL.CSql(new IDVariant(v), 1, DB));
										break;
								}
								ClauseLKES = new StringBuilder(Parent.bFields(i).Expr + " = " + ClauseLKES.ToString());
							}
							else
							{
								// LIKE side: a visual mask of > or < fixes the case of the
								// pattern; otherwise a database-specific lower-case conversion
								// wraps the column.
								string msk = Parent.VS.Mask(Parent.bFields(i).VisualStyle);
								if (msk.Equals(">"))
								{
									ClauseLKES.Append("((");
									v = v.ToUpper();
								}
								else if (msk.Equals("<"))
								{
									ClauseLKES.Append("((");
									v = v.ToLower();
								}
								else if (Glb.ClassDB(DBType) == 65)
								{
									ClauseLKES.Append("lcase(cstr('' & ");
									v = v.ToLower();
								}
								else if (Glb.ClassDB(DBType) == 16384 || Glb.ClassDB(DBType) == 32768 || Glb.ClassDB(DBType) == 65536)
								{
									ClauseLKES.Append("lower((");
									v = v.ToLower();
								}
								else if (Glb.ClassDB(DBType) == 12288)
								{
									ClauseLKES.Append("lower(char(");
									v = v.ToLower();
								}
								else if (Glb.ClassDB(DBType) == 408)
								{
									ClauseLKES.Append("lower(convert(" + (DB.Unicode ? "nvarchar(4000)" : "varchar(8000)") + ", ");
									v = v.ToLower();
								}
								else if (Glb.ClassDB(DBType) == 3590)
								{
									ClauseLKES.Append("lower(to_char(");
									v = v.ToLower();
								}
								else
									ClauseLKES.Append("((");
								IDVariant LikeValue = new IDVariant(v);
								IDVariant LikeEscape = new IDVariant();
								IDL.LikeEscape(DBType, LikeValue, LikeEscape);
								LikeValue = new IDVariant(LikeValue.stringValue().Replace('*', '%'));
								ClauseLKES.Append(Parent.bFields(i).Expr + ")) like " + IDL.CSql(LikeValue, 0, DB) + LikeEscape.stringValue());
							}
							// Field conditions are joined with and up to attempt 2, and with or
							// from attempt 3.
							if (ClauseLKE.Length > 0)
							{
								if (ntry > 2)
									ClauseLKE.Append(" or ");
								else
									ClauseLKE.Append(" and " );
							}
							ClauseLKE.Append(ClauseLKES.ToString());
						}
					}
				}
				// Attempt 4 also searches the typed text in every other displayable result column;
				// the base query runs first when RS is closed, to learn its columns.
				if (ntry > 3)
				{
					if (! RS.IsOpen())
					{
						InitConnection();
						RS.execute(RSParam, DB);
					}
					for (int i = 1; i <= RS.GetNumFields(); i++)
					{
						bool flVisibleColumn = false;
						if (VisibleColumns != null)
						{
							for (int j = 0; j < VisibleColumns.Count; j++)
							{
								if (String.Compare((string)VisibleColumns[j], RS.GetName(i), true) == 0)
								{
									flVisibleColumn = true;
									break;
								}
							}
						}
						// In mode 0, columns not read by an LKE parameter count as visible.
						if (! flVisibleColumn && VisibilityColumnsMode == 0)
						{
							flVisibleColumn = true;
							foreach (PLookupParam elm in LKEParams)
							{
								if (String.Compare(elm.PropName, RS.GetName(i), true) == 0)
								{
									flVisibleColumn = false;
									break;
								}
							}
						}
						if (flVisibleColumn)
						{
							// Columns named after a field with changed text are skipped, since
							// they are already searched.
							for (int j = 0; j < Parent.Fields.Length; j++)
							{
								if (Parent.bFields(j).IdxPanel == Index)
								{
									string v = Parent.bFields(j).bValues(nRow).Text;
									if (v.Length > 0 && ! Parent.bFields(j).bValues(nRow).Value.Equals(Parent.bFields(j).bValues(nRow).OrgValue) && string.Compare(Parent.bFields(j).Code, RS.GetName(i), true) == 0)
									{
										flVisibleColumn = false;
										break;
									}
								}
							}
						}
						if (flVisibleColumn)
						{
							for (int j = 0; j < Parent.Fields.Length; j++)
							{
								if (Parent.bFields(j).IdxPanel == Index)
								{
									string v = Parent.bFields(j).bValues(nRow).Text;
									if (v.Length > 0 && ! Parent.bFields(j).bValues(nRow).Value.Equals(Parent.bFields(j).bValues(nRow).OrgValue))
									{
										flExpand = true;
										ClauseLKES = new StringBuilder();
										v = v.Replace('%', '*');
										if (v[0] != '*' && v[v.Length-1] != '*')
										{
											v = '*' + v + '*';
										}
										string msk = Parent.VS.Mask(Parent.bFields(j).VisualStyle);
										if (msk.Equals(">"))
										{
											ClauseLKES.Append("((");
											v = v.ToUpper();
										}
										else if (msk.Equals("<"))
										{
											ClauseLKES.Append("((");
											v = v.ToLower();
										}
										else if (Glb.ClassDB(DBType) == 65)
										{
											ClauseLKES.Append("lcase(cstr('' & ");
											v = v.ToLower();
										}
										else if (Glb.ClassDB(DBType) == 16384 || Glb.ClassDB(DBType) == 32768 || Glb.ClassDB(DBType) == 65536)
										{
											ClauseLKES.Append("lower((");
											v = v.ToLower();
										}
										else if (Glb.ClassDB(DBType) == 12288)
										{
											ClauseLKES.Append("lower(char(");
											v = v.ToLower();
										}
										else if (Glb.ClassDB(DBType) == 408)
										{
											ClauseLKES.Append("lower(convert(" + (DB.Unicode ? "nvarchar(4000)" : "varchar(8000)") + ", ");
											v = v.ToLower();
										}
										else if (Glb.ClassDB(DBType) == 3590)
										{
											ClauseLKES.Append("lower(to_char(");
											v = v.ToLower();
										}
										else
											ClauseLKES.Append("((");
										IDVariant LikeValue = new IDVariant(v);
										IDVariant LikeEscape = new IDVariant();
										IDL.LikeEscape(DBType, LikeValue, LikeEscape);
										LikeValue = new IDVariant(LikeValue.stringValue().Replace('*', '%'));
										ClauseLKES.Append(RS.GetAlias(i) + RS.GetName(i) + ")) like " + IDL.CSql(LikeValue, 0, DB) + LikeEscape.stringValue());
										if (ClauseLKE.Length > 0)
										{
											ClauseLKE.Append(" or " );
										}
										ClauseLKE.Append(ClauseLKES.ToString());
									}
								}
							}
						}
					}
				}
				// The condition goes before the first "order by" or "group by". It is joined with
				// and (...) when the command contains "where ", and starts a new where otherwise;
				// for example, "select a from t order by a" gets " where cond " before "order by".
				if (flExpand)
				{
					string whereClause = RS.getCommand();
					int orderClause = whereClause.IndexOf("order by");
					int groupClause = whereClause.IndexOf("group by");
					int where = whereClause.IndexOf("where ");
					if (where > 0)
						ClauseLKE = new StringBuilder(" and (" + ClauseLKE.ToString() + ")");
					else
						ClauseLKE = new StringBuilder(" where " + ClauseLKE.ToString());
					int firstClause = 32767;
					if (orderClause > 0 && orderClause < firstClause) firstClause = orderClause;
					if (groupClause > 0 && groupClause < firstClause) firstClause = groupClause;
					if (firstClause >= whereClause.Length) firstClause = whereClause.Length - 1;
					whereClause = whereClause.Substring(0, firstClause) + " " + ClauseLKE.ToString() + " " + whereClause.Substring(firstClause);
					RS.setCommand(DB.ApplySubstitutions(whereClause));
				}
			}
			catch (Exception e)
			{}
			return flExpand;
		}

		internal void GetLKEValues(WebEntryPoint w, bool flMore, PValue value, XMLNode rd3node)
		{
			GetLKEValues(w, flMore, value, rd3node, false);
		}
	
		/// <summary>
		/// Writes the LKE choice list for a field value, as HTML options when rd3node is null and
		/// as vli elements otherwise. Earlier multi-select choices from LkeMS come first, then
		/// result rows as "LKE" plus bookmark, an optional "more values" entry, the LKENULL and
		/// LKEPREC entries unless sendRealValue is set, and LKEMORE when flMore is set. Errors end
		/// the list silently.
		/// </summary>
		internal void GetLKEValues(WebEntryPoint w, bool flMore, PValue value, XMLNode rd3node, bool sendRealValue)
		{
			try
			{
				int maxrows = w.ParamsObj().MaxLookupRows;
				for (int i = 0; i < Parent.UFields(); i++)
					if (Parent.bFields(i).IdxPanel == Index)
					{
						maxrows = Parent.bFields(i).maxLKERows;
						break;
					}
				IDVariant vorg = value.OrgValue;
				string s = value.Text.ToLower();

				IDCachedRowSet rs = value.GetLkeRS();
				IDCachedRowSet rsl = rs;
				// A closed result falls back to LkeMS for column metadata; outside QBE, earlier
				// multi-select choices are dropped.
				if (! rs.IsOpen() && LkeMS != null) 
					rsl = LkeMS;
				if (LkeMS != null && Parent.Status() != Glb.PS_QBE)
					LkeMS.RemoveAllRows();
	
				int cnt;
				ArrayList shownCols = new ArrayList();
				// VisibleColumns are always shown. In mode 0, other columns not read by an LKE
				// parameter appear on attempt 4, or when they are the code of an auto-lookup
				// field. Columns shown only for attempt 4 need a row within the limit that
				// contains the typed text, and none of them show when the text is "*".
				for (int i = 1; i <= rsl.GetNumFields(); i++)
				{
					bool flVisibleColumn = false, flCheckVal = true;
					if (VisibleColumns != null)
					{
						for (int j = 0; j < VisibleColumns.Count; j++)
						{
							if (String.Compare((string)VisibleColumns[j], rsl.GetName(i), true) == 0)
							{
								flVisibleColumn = true;
								flCheckVal = false;
								break;
							}
						}
					}
					if (! flVisibleColumn && VisibilityColumnsMode == 0)
					{
						flVisibleColumn = true;
						foreach (PLookupParam elm in LKEParams)
						{
							if (String.Compare(elm.PropName, rsl.GetName(i), true) == 0)
							{
								flVisibleColumn = false;
								break;
							}
						}
						if (flVisibleColumn)
						{
							flVisibleColumn = LastLKETry >= 4;
							for (int j = 0; j < Parent.Fields.Length; j++)
							{
								PField f = Parent.bFields(j);
								if (f.IdxPanel > -1 && ((f.Flags & Glb.FLD_AUTOLOOKUP) != 0) && string.Compare(f.Code, rsl.GetName(i), true) == 0)
								{
									flVisibleColumn = true;
									flCheckVal = false;
									break;
								}
							}
						}
					}
					if (flCheckVal && s == "*") flVisibleColumn = false;
					if (flVisibleColumn)
					{
						if (! flCheckVal)
						{
							shownCols.Add(i);
						}
						else
						{
							if (rs.IsOpen())
							{
								cnt = 1;
								rs.MoveFirst();
								while (! rs.EOF() && (! LkeRSLimitedBySystem || cnt <= maxrows))
								{
									string v2 = rs.Get(i).stringValue().ToLower();
									if (v2.IndexOf(s) > -1)
									{
										shownCols.Add(i);
										break;
									}
									rs.MoveNext();
									cnt++;
								}
							}
						}
					}
				}
				// OrderColumns reorders the chosen columns and drops those it does not list.
				if (OrderColumns != null)
				{
					ArrayList tc = shownCols;
					shownCols = new ArrayList();
					for (int i = 0; i < OrderColumns.Count; i++)
					{
						int ii = rsl.findColumn((string)OrderColumns[i]);
						if (ii > 0 && tc.IndexOf(ii) != -1)
							shownCols.Add(ii);
					}
				}
				if (rd3node != null)
				{
					// Headers, written when VisibleColumns is set or at least two columns are
					// shown, come from HeaderColumns matched ignoring case, else from the UIName
					// of the document property with that tag; dcc marks the field's own column.
					if (VisibleColumns != null || shownCols.Count >= 2)
					{
						string headers = "";
						for (int i = 0; i < shownCols.Count; i++)
						{
							string dbCode = rsl.GetName((int)shownCols[i]);
							string hd = "";
							if (HeaderColumns != null)
							{
							    IEnumerator hE = HeaderColumns.Keys.GetEnumerator();
								while (hE.MoveNext())
								{
									string code = (string) hE.Current;
									if (String.Compare(code, dbCode, true) == 0)
									{
										hd = (string)HeaderColumns[code];
										break;
									}
								}
							}
							if (hd.Length == 0)
								if (Document != null)
								{
									DOMDObj mapDO = Document.GetMD();
									for (int l = 1; l <= mapDO.GetNumProp(); l++)
									{
										DOMDProp mapDP = mapDO.GetProp(l);
										if (String.Compare(mapDP.ObjTag, dbCode, true) == 0)
										{
											hd = mapDP.UIName;
											break;
										}
									}
								}
							headers = headers + (headers.Length > 0 ? "|" : "") + hd;
						}
						rd3node.SetAttribute("hdr", headers);

						int dcol = value.Parent.GetRSIdx(rs);
						for (int j = 0; j < shownCols.Count; j++)
						{
							if ((int)shownCols[j] == dcol)
							{
								rd3node.SetAttribute("dcc", (j + 1).ToString());
								break;
							}
						}
					}
				}
				// Earlier choices are listed first, with val "LKE" plus LKE_OLDSEL_OFFSET plus
				// bookmark, so GetLKERow can tell them apart.
				if (rd3node != null && LkeMS != null && LkeMS.RecordCount() > 0)
				{
					 LkeMS.MoveFirst();
					 while (! LkeMS.EOF())
					 {
						XMLNode vli1 = rd3node.AddNewElement("vli");
						string txt1 = "";
						for (int j = 0; j < shownCols.Count; j++)
						{
							txt1 = txt1 + (j > 0 ? "|" : "") + LkeMS.Get(rs.GetName((int)shownCols[j])).stringValue();
						}
						vli1.SetAttribute("txt", txt1);
						vli1.SetAttribute("val", "LKE" + (LKE_OLDSEL_OFFSET + LkeMS.BookMark()));
						IDVariant ico1 = new IDVariant("");
						if (LkeMS.findColumn("ICON") != -1)
							ico1 = LkeMS.Get("ICON");
						if (ico1.Type != IDVariant.IDT_NULL && ! ico1.stringValue().Equals(""))
							vli1.SetAttribute("img", ico1.stringValue());
						// sendRealValue adds rval: each target field's RD3 identifier and value,
						// joined with the RD3IDENT separators.
						if (sendRealValue)
						{
							string rvals = "";
							foreach (PLookupParam elm in LKEParams)
							{
								PField fld = Parent.bFields(elm.FldIdx);
								string rv = LkeMS.Get(elm.PropName).stringValue();
								
								rvals = rvals + (rvals.Length > 0 ? PField.RD3IDENT_SEPARATOR : "") + 
									fld.GetRD3Ident() + PField.RD3IDENT_SEPARATOR_VALUE + rv;
							}
							vli1.SetAttribute("rval", rvals);
						}
						LkeMS.MoveNext();
					 }
				}
				cnt = 1;
				if (rs.IsOpen() && rs.RecordCount() > 0) rs.MoveFirst();
				// Rows stop at maxrows only when the search was limited.
				while (rs.IsOpen() && ! rs.EOF() && (! LkeRSLimitedBySystem || cnt <= maxrows))
				{
					StringBuilder txt = new StringBuilder(LKE_OLDSEL_OFFSET);
					// Plain text joins non-null columns with " : ", while RD3 tables join all
					// chosen columns with "|".
					if (rd3node == null || (VisibleColumns == null && shownCols.Count < 2))
					{
						foreach (int i in shownCols)
						{
							IDVariant va = rs.Get(i);
							if (va.Type != IDVariant.IDT_NULL)
							{
								if (txt.Length > 0) txt.Append(" : ");
								txt.Append(va.stringValue());
							}
						}
					}
					else
					{
						for (int i = 0; i < shownCols.Count; i++)
						{
							string tt = rs.Get((int)shownCols[i]).stringValue();
							if (i > 0) txt.Append("|");
							txt.Append(tt);
						}
					}
					if (rd3node == null)
					{
						w.WriteStr("<option value=\"LKE" + rs.BookMark() + "\">");
						w.WriteStr(Glb.HTMLEncode(txt.ToString()));
					}
					else
					{
						// A row equal, column by column, to one already in LkeMS is not listed
						// again.
						bool flAddMultiple = false;
						if (LkeMS != null)
						{
						 LkeMS.MoveFirst();
						 while (! LkeMS.EOF())
						 {
							bool same = true;
							for (int ii = 0; ii < rs.GetNumFields(); ii++)
							{
								string fieldName = rs.GetName(ii + 1);
								if (! (LkeMS.Get(fieldName).Equals(rs.Get(fieldName))))
								{
									same = false;
									break;	
								}
							}
							if (same)
							{
								flAddMultiple = true;
								break;	
							}
							LkeMS.MoveNext();
						 }
						}
						if (! flAddMultiple)
						{
							XMLNode vli1 = rd3node.AddNewElement("vli");
							vli1.SetAttribute("txt", txt.ToString());
							vli1.SetAttribute("val", "LKE" + rs.BookMark());
							IDVariant ena = new IDVariant(true);
							IDVariant ico = new IDVariant("");
							IDVariant gru = new IDVariant("");
							if (rs.findColumn("ENABLED") != -1)
								ena = rs.Get("ENABLED");
							if (rs.findColumn("ICON") != -1)
								ico = rs.Get("ICON");
							if (rs.findColumn("GROUPID") != -1)
								gru = rs.Get("GROUPID");
							if (ena.Type != IDVariant.IDT_NULL && ! ena.booleanValue())
								vli1.SetAttribute("ena", ena.booleanValue() ? "-1" : "0");
							if (ico.Type != IDVariant.IDT_NULL && ! ico.stringValue().Equals(""))
								vli1.SetAttribute("img", ico.stringValue());
							if (gru.Type != IDVariant.IDT_NULL && ! gru.stringValue().Equals(""))
								vli1.SetAttribute("gru", gru.stringValue());
							// Without sendRealValue, lkes "-1" marks the row whose LKE values all
							// equal the active row's current values.
							if (LKEParams != null && LKEParams.Count > 0)
							{
								string rvals = "";
								bool flLksMatch = true;
								foreach (PLookupParam elm in LKEParams)
								{
									PField fld = Parent.bFields(elm.FldIdx);
									IDVariant v = rs.Get(elm.PropName);

									if (sendRealValue)
									{
										string rv = v.stringValue();
										rvals = rvals + (rvals.Length > 0 ? PField.RD3IDENT_SEPARATOR : "") + 
									        fld.GetRD3Ident() + PField.RD3IDENT_SEPARATOR_VALUE + rv;
									}
									else
									{
										PValue v1 = fld.bValues(fld.Parent.AttR);
										if (! v.Equals(v1.Value))
										{
											flLksMatch = false;
											break;
										}
									}
								}
								if (sendRealValue)
									vli1.SetAttribute("rval", rvals);
								else if (flLksMatch)
									vli1.SetAttribute("lkes", "-1");
							}
						}
					}
					rs.MoveNext();
					cnt++;
				}
				// When the limit was reached with rows left, a disabled "more values" entry is
				// shown.
				if (LkeRSLimitedBySystem && cnt == maxrows + 1 && ! rs.EOF())
				{
					string lmm = w.RTCObj.GetConst("9618341E-082A-41a8-B0E8-7A28BA7EF2BD", "(altri valori...)");
	
					if (rd3node == null)
					{
						w.WriteStr("<option value=\"LKEPLUS\" disabled>" + lmm + "</option>");
					}
					else
					{
						XMLNode vli1 = rd3node.AddNewElement("vli");
						vli1.SetAttribute("txt", lmm);
						vli1.SetAttribute("val", "LKEPLUS");
						vli1.SetAttribute("ena", "0");
					}
				}
				if (! sendRealValue)
				{
					if (rd3node == null)
					{
						w.WriteStr("<option value=\"LKENULL\">-");
					}
					else
					{
						XMLNode vli0 = rd3node.AddNewElement("vli");
						vli0.SetAttribute("txt", "-");
						vli0.SetAttribute("val", "LKENULL");
					}
					// LKEPREC offers the original value, except for RD3 multi-select in QBE.
					if (vorg.Type != IDVariant.IDT_NULL)
					{
						if (rd3node == null)
						{
							w.WriteStr("<option value=\"LKEPREC\">(" + Glb.HTMLEncode(vorg.ToString()) + ")");
						}
						else if (!IsMultiSelect() || Parent.Status() != Glb.PS_QBE)
						{
							XMLNode vli0 = rd3node.AddNewElement("vli");
							vli0.SetAttribute("txt", "(" + vorg + ")");
							vli0.SetAttribute("val", "LKEPREC");
						}
					}
				}
				if (flMore)
				{
					if (rd3node == null)
					{
						w.WriteStr("<option value=\"LKEMORE\">...");
					}
					else
					{
						XMLNode vli0 = rd3node.AddNewElement("vli");
						vli0.SetAttribute("txt", "...");
						vli0.SetAttribute("val", "LKEMORE");
					}
				}
			}
			catch (Exception e)
			{}
		}

		/// <summary>
		/// Applies choice r: up to LKE_OLDSEL_OFFSET it is a row of the current result RSV, and
		/// above that it is row r - 1000 of LkeMS, so 1003 is LkeMS row 3. The chosen set is copied
		/// into RS and positioned before ActivateLKE; a bad position is ignored.
		/// </summary>
		internal bool GetLKERow(int r, int nRow, bool nullv, IDCachedRowSet RSV, int giro)
		{
			if (r <= LKE_OLDSEL_OFFSET)
				RS.CopyFrom(RSV);
			else
			{
				RS.CopyFrom(LkeMS);
				r -= LKE_OLDSEL_OFFSET;
			}

			try
			{
				RS.absolute(r);
			}
			catch (Exception e)
			{ }

			return ActivateLKE(nRow, nullv, giro);
		}
	
		internal void ValidateLookup(int r)
		{
			ValidateLookup(r, null);
		}
		
		/// <summary>
		/// Checks row r after a lookup and raises an error when its codes matched nothing. The
		/// check runs when every master-field parameter has a value, or when only hidden
		/// non-description ones are null, and no field fed by this query received a value. A
		/// document main query with no visible parameter field is exempt. The message depends on
		/// how many visible parameter fields there are (none, one or several) and names their
		/// headers.
		/// </summary>
		internal void ValidateLookup(int r, IDDocument Doc)
		{
			if (FieldIndex > -1) return; //per il caso Document memorizzato in maschera
			PField Fld = GetMstField();
			// Extended fields with no list id are not checked.
			if (Fld != null && Fld.IsExtended && Fld.IDLista.Length == 0)	return;
			bool flNull = false, flVisible = false, flHidden = false;
			IEnumerator e = LookupParams.GetEnumerator();
			int psr = 0;
			PField pf0 = null;
			string prot = null;
			while (e.MoveNext())
			{
				PLookupParam elm = (PLookupParam) e.Current;
				if (elm.MstField != null)
				{
					if (elm.MstField.bValues(r).Value.Type == IDVariant.IDT_NULL)
					{
						flNull = true;
						if (elm.MstField.IsVisible(r))
							flVisible = true;
						else if ((elm.MstField.Flags & Glb.FLD_ISDESCR) == 0)
		    				flHidden = true;
					}
					if (elm.MstField.IsVisible(r))
					{
						pf0 = elm.MstField;
						psr++;
						prot = (prot == null ? "" : prot + ", ") + elm.MstField.Header;
					}
				}
			}
			if (! flNull || (! flVisible && flHidden))
			{
				bool flPWO = false;
				for (int i = 0; i < Parent.Fields.Length; i++)
					if (Parent.bFields(i).IdxPanel == Index && Parent.bFields(i).bValues(r).Value.Type != IDVariant.IDT_NULL)
					{
						flPWO = true;
						break;
					}
				if (! flPWO && psr == 0 && Parent.bQueries(0).IsDO)
					flPWO = true;
				if (! flPWO)
				{
					for (int i = 0; i < Parent.Fields.Length; i++)
						if (Parent.bFields(i).IdxPanel == Index && (Parent.bFields(i).Flags & Glb.FLD_ISDESCR) == 0 && Parent.bFields(i).bValues(r).Value.Type == IDVariant.IDT_NULL)
						{
							string v;
							int hR = psr;
							switch (hR)
							{
								case 0:
									v = Parent.MainFrm.RTCObj.GetConst("A61E8784-7812-44E2-9001-937ED881302F", "E' necessario inserire un valore");
									break;
								case 1:
									v = IDL.FormatMessage(new IDVariant(Parent.MainFrm.RTCObj.GetConst("4431C58E-5256-4339-9F77-905513EC5117", "Il codice inserito nel campo |1 non esiste")), new IDVariant(prot)).stringValue();
									break;
								default:
									v = IDL.FormatMessage(new IDVariant(Parent.MainFrm.RTCObj.GetConst("8093940E-606E-4A4F-BB7F-65137D090C1B", "I codici inseriti nei campi |1 non corrispondono")), new IDVariant(prot)).stringValue();
									break;
							}
							// With a document, the error goes on the property of the first LKE
							// field, or on the document itself when that index is 0.
							if (Doc != null)
							{
								ArrayList vf = new ArrayList();
								GetRelevantDocProp(vf, Doc);
								int docPrp = (int) vf[0];
								if (docPrp == 0)
									Doc.AddDocError(v);
								else if (Doc.GetPropError(docPrp) == null)
									Doc.SetPropError(docPrp, v);
							}
							else
							{
								// Without a document, the error shows on the last visible
								// parameter field, or on this field, and may move the focus there.
								if (pf0 == null) pf0 = Parent.bFields(i);
								if (Parent.CanAddErrMsg(r, 2))
									pf0.Values[r].SetError(v, DTTEngine.MSG_ERROR);
								if (Parent.CanAddErrMsg(r, 1))
								{
									Parent.Parent.SetMessage(pf0, 3, pf0.Values[r].GetErrorText(), "", "VAL", Parent.NumRows > 1 ? r + 1 : 0, false);
									if (Parent.Parent.FocusPriority == (int) EFocusPriority.PRIO_SET)
										Parent.SetInput(r, pf0.Index, (int) EFocusPriority.PRIO_FORCE, false);
								}
								Parent.MainFrm.DTTObj.AddMsg (DTTEngine.MSG_WARNING, Parent.bFields(i).iGuid, 180, "PQuery.ValidateLookup", "Panel " + Parent.GetDTTCaption() + ": error for field " + Parent.bFields(i).GetDTTCaption() + " at row " + (r+1) + " - " + pf0.Values[r].GetErrorText());								
							}
						}
				}
			}
		}

		/// <summary>
		/// True when the collection changed since the last fill or close.
		/// </summary>
		internal bool CollIsModified()
		{
			if (IDColl != null && CollUpdCount != IDColl.UpdateCount())
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Master field of the first lookup parameter, or null.
		/// </summary>
		public PField GetMstField()
		{
			if (LookupParams.Count <= 0) return null;
			return ((PLookupParam) LookupParams[0]).MstField;
		}
		
		/// <summary>
		/// Fills c with the document property index of each LKE target field.
		/// </summary>
		public void GetRelevantDocProp(ArrayList c, IDDocument d)
		{
			c.Clear();
			if (LKEParams != null)
			{
				IEnumerator en = LKEParams.GetEnumerator();
				while (en.MoveNext())
				{
					PLookupParam elm = (PLookupParam) en.Current;
					if (elm.FldIdx >= 0)
						c.Add(Parent.bFields(elm.FldIdx).GetDOIdx(d));
				}
			}
		}
		
		public void AddDOSortCriteria(int idx)
		{
			if (DOSortCriteria == null) DOSortCriteria = new ArrayList();
			DOSortCriteria.Add(idx);
		}
		
		/// <summary>
		/// Switches the lookup to a linked document and back. With ld, the first lookup and LKE
		/// parameters and the document are saved, and one parameter binds the same source to the
		/// link's first destination property. A document of the linked class becomes Document, its
		/// destination tag becomes the master field's LKE column, and all rows are decoded again.
		/// Null restores the saved state and clears the cache; a second link while extended is
		/// ignored.
		/// </summary>
		public void ExtendLookup(DOMDLinkedDoc ld)
		{
			if (ld != null)
			{
				if (PreviuosDocument == null)
				{
					if (LKEParams.Count > 0) PreviousLkeParam = (PLookupParam) LKEParams[0];
					PreviousLookupParam = (PLookupParam) LookupParams[0];
					PreviuosDocument = Document;
					LookupParams.Clear();
					LKEParams.Clear();
					PLookupParam s = new PLookupParam();
					s.TblIdx = PreviousLookupParam.TblIdx;
					s.FldIdx = PreviousLookupParam.FldIdx;
					s.MstField = PreviousLookupParam.MstField;
					s.PropName = "";
					s.PropIdx = ld.GetDstProp(0);
					s.AutoLookup = false;
					LookupParams.Add(s);
					Document = Document.CreateDocument(ld.GetDocumentClass());
					DOMDObj mdd = Document.GetMD();
					DOMDProp dst = mdd.GetProp(ld.GetDstProp(0));
					AddLKEParam(GetMstField().Index, dst.ObjTag);
					LookupValues.Clear();
					UpdateLookup(-1, Parent.MainFrm);
				}
			}
			else
			{
				if (PreviousLookupParam != null)
				{
					LookupParams.Clear();
					LookupParams.Add(PreviousLookupParam);
					PreviousLookupParam = null;
					Document = PreviuosDocument;
					PreviuosDocument = null;
					LKEParams.Clear();
					if (PreviousLkeParam != null) LKEParams.Add(PreviousLkeParam);
					PreviousLkeParam = null;
					LookupValues.Clear();
				}
			}
		}
		
		/// <summary>
		/// Translates a 0-based record index into its sorted position before notifying the panel:
		/// with {3,1,2}, row 0 (record 1) becomes 1.
		/// </summary>
		internal void OnValueChange(int row, int colidx, IDVariant NewValue)
		{
			if (Parent != null)
			{
				if (LookupRows != null && row < LookupRows.Length)
				{
					for (int i = 0; i < LookupRows.Length; i++)
					{
						if (LookupRows[i] - 1 == row)
						{
							row = i;
							break;
						}
					}
				}
				Parent.OnValueChange(row, colidx, NewValue);
			}
		}
		
		internal void SetDataSource(ref DataSet ds)
		{
			SkipRSSave = true; //in questo caso le modifiche non potranno essere salvate su db
			RS.SetIntDS(ref ds);
		}
		
		/// <summary>
		/// Saves through UpdateRecords, using the main form as entry point.
		/// </summary>
		public void UpdateDataSource()
		{
			UpdateRecords(Parent.MainFrm);
		}
		
		/// <summary>
		/// True when RD3 is on, the query has LKE parameters and a field it feeds is a
		/// multi-selection combo. The cache is set to 0 before the checks, so an early false is
		/// final.
		/// </summary>
		internal bool IsMultiSelect()
		{
			if (iIsMultiSelect != -2) return iIsMultiSelect == -1;
			iIsMultiSelect = 0;
			if (LKEParams == null) return false;
			if (! Parent.MainFrm.ParamsObj().UseRD3) return false;
			for (int i = 0; i < Parent.UFields(); i++)
			{
				if (Parent.bFields(i).IdxPanel == Index)
				{
					if (Parent.bFields(i).MultiSelectionComboBox())
					{
						iIsMultiSelect = -1;
						return true;
					}
				}
			}
			return false;
		}
	}
}
