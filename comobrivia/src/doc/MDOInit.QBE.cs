/*
 * Builds and runs query-by-example loads of document collections, and checks or resets a
 * document's state. LoadCollectionBE tries a remote web service first, then a service connector,
 * then a BeforeLoadCollection hook. Failing those, it builds SQL from the document's own property
 * values, using GetQBEFilter for each property, adds extra where text, runs the query and creates
 * one new document per row. GetQBEClauses builds the same where and order clauses without running
 * anything and hands them back through IDVariant parameters. IsModified, DocIsDeleted and Clear
 * walk or reset a document and its child collections.
 */
using System;
using System.Xml.XPath;
using System.Text;
using System.Collections;
using com.obrivia.ws;
using com.obrivia.ids;

namespace com.obrivia.doc
{
	public partial class MDOInit
	{
		/// <summary>
		/// Load a collection by example of a certain type of objects from a database.
		/// Use ChildLevel to specify the number of falls to go down the composition hierarchy, or use 0 for no children.
		/// WC will be added to the where clause using an and. Does not clear the collection first.
		/// </summary>
		public static int LoadCollectionBE(IDDocument Doc, IDCollection Coll,bool UseQBE, int ChildLevel, string WC, bool PreCount)
		{
			DOMDObj MD=Doc.GetMD();

			com.obrivia.ws.IDWebService r=Doc.GetRemote();
			// Remote path: the document and the collection are serialised to XML and sent to the
			// server, which runs the same operation and returns the loaded collection as XML. WC
			// is sent as an empty string when null, and PreCount is not forwarded.
			if (r!=null)
			{
				string doc=SaveToXML(Doc,false,"",0,null,null,true);
				string Type=MD.RemoteType.Substring(0,MD.RemoteType.IndexOf("."));
				// RemoteType is split at its first dot, and the part after the dot names the
				// remote type passed to ID_DOExecute.
				string RType=MD.RemoteType.Substring(MD.RemoteType.IndexOf(".")+1);
				string QBEDoc=Doc.SaveCollectionToXML(Coll,false,"",ChildLevel);
				IDVariant res=new IDVariant("");		
				r.ID_DOExecute(doc,"LoadCollectionBE",RType, new object[] {QBEDoc, UseQBE, ChildLevel, WC==null?"":WC}, true,res);
				
				// The result is loaded into Coll without clearing it, so the returned count
				// includes any elements that were already there.
				Doc.LoadCollectionFromXML(Coll,res.stringValue(),false);
				return Coll.Count();
			}
			// Only UseQBE and ChildLevel reach the connector; WC and PreCount are not passed on
			// this path.
			IOTConnector c = Doc.GetServiceConnector();
			if (c!=null)
				return c.LoadCollectionBE(Doc,Coll,UseQBE,ChildLevel);			

			// The main form and IMDB are set on the collection before the hook runs, so handlers
			// can rely on them.
			Coll.set_MainFrm(Doc.GetMainFrm());
			Coll.set_imdb(Doc.GetIMDB());

			IDVariant Exec=new IDVariant();
			Doc.BeforeLoadCollection(null, Coll, Exec);
			// A handler that sets Exec to true has done the load itself, and no SQL is built.
			if (Exec.isTrue())
				return Coll.Count();

			// The connection defined in the class metadata takes precedence over the document's
			// own connection.
			IDConnection DBO = MD.DBObj;
			if (DBO==null) DBO=Doc.GetDBObj();

			System.Collections.ArrayList DesignIXD = MDOInit.GetDOBase(MD);

			ArrayList QBEWhere=new ArrayList();

			string LTablePrefix="";
			IDVariant Prefix=new IDVariant();
			// GetMasterQuery fills these six slots when the class has a master query. Slot 0 is
			// the select part, slot 2 the where part, and slot 5 the order part, which is kept
			// apart and only used as a fallback sort.
			string[] QueryParts=new String[6];
			StringBuilder AllClauses=new StringBuilder();
			int i;
			for (i=0;i<6;i++) QueryParts[i]="";
			Doc.GetMasterQuery(QueryParts, Prefix, QBEWhere);
			// A prefix such as "T" becomes "T." so that sort columns can be qualified.
			if (Prefix.stringValue().Length>0) LTablePrefix = Prefix.stringValue() + ".";
      
			// The collection's own sort wins over the master query's order part; an empty result
			// means a fallback is chosen later.
			String OrderClause = GetCollSort(Doc,Coll,MD.GetDBType(),MD,LTablePrefix);
			string bl="";
      		
			// Properties are 1-based. Each one with a non-empty SQL expression can add a clause,
			// and bl starts empty so that only the second and later clauses get a leading " and ".
			for(int i1=1;i1<=MD.GetNumProp();i1++) 
			{
				DOMDProp PROPd=MD.GetProp(i1);
				String expr=GetPropExpr(PROPd, Doc, DesignIXD);
					
				if(expr.Length!=0) 
				{
					IDVariant Val = Doc.GetPropByIndex(i1);
					if (UseQBE) 
					{
						String filter = "";
						// Properties with the DO_ID concept use their own syntax. "." means not
						// null and "!" means null. "#", ">" or ":" followed by 20 characters gives
						// <>, > or >=. A single token gives equality, and space-separated tokens
						// give an IN list; for example "a b" gives (expr IN (a,b)), with each
						// value rendered by Glb.ToSql.
						if ("DO_ID".Equals(PROPd.Concept)) 
						{
							if (Val.stringValue().Length!=0) 
							{
								String s = Val.stringValue();
								// A leading character with code 167 is removed before the value is
								// parsed.
								if (s.Length>0 && s[0]==167) s=s.Substring(1);
								if (s.Equals(".")) filter="(not "+expr+" is null)";
								else if (s.Equals("!")) filter="("+expr+" is null)";
								else if (s[0]=='#' && s.Length==21) filter = "(" + expr + " <> " + Glb.ToSql(new IDVariant(s.Substring(1)),MD.GetDBType(),DBO,PROPd.IsUnicode) + ")";
								else if (s[0]=='>' && s.Length==21) filter = "(" + expr + " > " + Glb.ToSql(new IDVariant(s.Substring(1)),MD.GetDBType(),DBO,PROPd.IsUnicode) + ")";
								else if (s[0]==':' && s.Length==21) filter = "(" + expr + " >= " + Glb.ToSql(new IDVariant(s.Substring(1)),MD.GetDBType(),DBO,PROPd.IsUnicode) + ")";
								else if (s.IndexOf(' ')==-1) filter = "(" + expr + "=" + Glb.ToSql(new IDVariant(s),MD.GetDBType(),DBO,PROPd.IsUnicode) + ")";
								else 
								{
									string[] keys=s.Split(new char[] {' '});
									filter = "(" + expr + " IN (";
									for (int i2=0; i2<keys.Length; i2++) 
									{
										filter+=(i2>0?",":"") + Glb.ToSql(new IDVariant(keys[i2]),MD.GetDBType(),DBO,PROPd.IsUnicode);
									}
									filter+="))";
								}
							}
						} 
						else 
						{
							// All other properties go through GetQBEFilter. When the main form is
							// not a WebEntryPoint it receives null and falls back to its defaults.
							filter = GetQBEFilter(expr,PROPd.DataType,PROPd.MaxLength,MD.GetDBType(),Val.stringValue(),PROPd.Mask,PROPd.IsUnicode,DBO, Doc.GetMainFrm() as com.obrivia.ids.WebEntryPoint);
						}
						if (filter.Length>0) 
						{
							AllClauses.Append(bl+"("+filter+")");
							bl=" and ";
							filter="";
						}
					} 
					else 
					{
						//Search for non null values, not just empty strings
						if (Val.Type != 0) 
						{
							// Without QBE, every property whose value Type is non-zero adds an
							// exact-match clause, while Type 0 is treated as unset and skipped.
							AllClauses.Append(bl+"("+expr+"="+Glb.ToSql(Val,MD.GetDBType(),DBO,PROPd.IsUnicode)+")");
							bl=" and ";
						}
					}
				}
			}

			bool HasWhere=false;
			StringBuilder SQL;
			// Master query path: slots 0 to 4 are concatenated, and slot 0 becomes "select
			// count(*) " when PreCount is set. The property clauses follow slot 2, starting with "
			// where " if slot 2 is empty and " and " otherwise. Slot 5 becomes the order clause
			// only if the collection gave none and this is not a count.
			if (QueryParts[0].Length > 0) 
			{
				// handle master querys
				SQL=new StringBuilder();
				for (i=0;i<6;i++) 
				{
					if (PreCount && i==0) SQL.Append("select count(*) ");
					else if (i!=5) SQL.Append(QueryParts[i]);
					if (i==5 && OrderClause.Length==0 && !PreCount) OrderClause=QueryParts[i];
					if (i==2) 
					{
						if (AllClauses.Length>0) 
						{
							if (QueryParts[i].Length==0) SQL.Append(" where ");
							else SQL.Append(" and ");
							SQL.Append(AllClauses);
						}
						if (AllClauses.Length>0 || QueryParts[i].Length>0) HasWhere=true;
					}
				}
			}
			else 
			{
				// Without a master query the select list is built from every property that has a
				// DBCode and is not excluded by UseRecord.
				SQL=new StringBuilder("select ");
				if (PreCount) 
				{
					SQL.Append("count(*) ");
				}
				else 
				{
					int NumFields=0;
					for (int i1=1;i1<=MD.GetNumProp();i1++) 
					{
						DOMDProp PROPd=MD.GetProp(i1);
						if (PROPd.DBCode!=null && PROPd.DBCode.Length>0 && !UseRecord(PROPd)) 
						{
							if (NumFields>0) SQL.Append(", ");
							NumFields++;
							SQL.Append(GetPropExpr(PROPd, Doc, DesignIXD, false));
						}
					}
				}
				// The text returned by GetFromList goes ahead of the property clauses, joined by "
				// and ".
				string FromWhere=GetFromList(Doc.GetMainFrm(), DesignIXD, SQL, 0);
				if (FromWhere.Length>0) 
				{
					if (AllClauses.Length==0) AllClauses.Append(FromWhere);
					else 
					{
						FromWhere+=" and ";
						AllClauses.Insert(0, FromWhere);
					}
				}
				// Service filters are combined with everything built so far. If the clauses so far
				// are "A and B" and the filter is F, the result is "(A and B) and F".
				bl=HandleServiceFilters(Doc);
				if (bl.Length>0) 
				{
					if (AllClauses.Length==0) AllClauses.Append(bl);
					else 
					{
						AllClauses.Insert(0, "(");
						AllClauses.Append(") and " + bl);
					}
				}
				if (AllClauses.Length>0) 
				{
					SQL.Append(" where " + AllClauses.ToString());
					HasWhere=true;
				}
			}

			// The caller's WC is inserted before the first "group by" so that it stays in the
			// where part; otherwise it is appended. The search is case-sensitive, so "GROUP BY" is
			// not found.
			if (WC!=null && WC.Length>0) 
			{
				if (!HasWhere) WC=" where " + WC + " ";
				else WC=" and " + WC + " ";
				int GroupPos=SQL.ToString().IndexOf("group by");
				if (GroupPos!=-1) SQL.Insert(GroupPos, WC);
				else SQL.Append(WC);
				SQL.Append(" ");
				HasWhere=true;
			}

			IDVariant Custom=new IDVariant();
			// OnSQLQuery gets the SQL with code 3 and may return an extra condition in Custom,
			// which is placed the same way as WC.
			Doc.OnSQLQuery(new IDVariant(SQL.ToString()), new IDVariant(3L), Custom);
			if (Custom.stringValue().Length>0) 
			{
				string CustomWC = (!HasWhere ? " where " : " and ") + Custom.stringValue() + " ";
				int GroupPos=SQL.ToString().IndexOf("group by");
				if (GroupPos!=-1) SQL.Insert(GroupPos, CustomWC);
				else SQL.Append(CustomWC);
			}

			// An order clause is added only when the SQL holds no "order by" yet and this is not a
			// count. The natural sort is used when no other sort is known.
			if (SQL.ToString().IndexOf("order by")==-1 && !PreCount) 
			{
				if (OrderClause.Length==0) SQL.Append(GetNaturalSort(Doc,LTablePrefix));
				else SQL.Append(OrderClause);
			}

			if (DBO!=null) 
			{
				// One row more than MaxRows is requested, so a returned count above MaxRows shows
				// that more rows exist. For example, with MaxRows 50 up to 51 rows come back, the
				// loop stops at 50, and HasMoreElements becomes true.
				if (Coll.MaxRows>0) DBO.MaxRows=Coll.MaxRows+1;
				if (GetDTT(Doc)!=null)
					GetDTT(Doc).AddQuery("DODB", Doc.TypeName() + ": Loading Collection By Example ", "DO.LoadCollectionBE", 1536, SQL.ToString());
				IDCachedRowSet rs;
				try 
				{
					rs=DBO.OpenRS(SQL);
					if (GetDTT(Doc)!=null) GetDTT(Doc).AddDBDataSource(rs, SQL);
					if (GetDTT(Doc)!=null) GetDTT(Doc).EndQuery("DODB");
					// AfterSQLQuery runs on success with the rowset and on failure with a null
					// rowset and the error message. The exception is then rethrown after logging.
					Doc.AfterSQLQuery(new IDVariant(SQL.ToString()), new IDVariant(3L), rs, new IDVariant());
				}
				catch (Exception ex) 
				{
					Doc.AfterSQLQuery(new IDVariant(SQL.ToString()), new IDVariant(3L), null, new IDVariant(ex.Message));
					if (GetDTT(Doc)!=null)
						GetDTT(Doc).AddMsg(1, "", 201, "DO.LoadCollectionBE", Doc.TypeName() + ": DB error while loading collection: " + ex);
					throw ex;
				}
				// In count mode the value returned is the first column of the first row, or 0 when
				// there are no rows.
				if (PreCount) 
				{
					if (!rs.EOF()) 
					{
						rs.MoveFirst();
						return rs.Get(1).intValue();
					}
					return 0;
				}
				int Count=0;
				// Capacity is reserved at 110% of the record count, to cover the rows about to be
				// added.
				Coll.EnsureCapacity((int)(rs.RecordCount()*1.1));
				if (!rs.EOF()) rs.MoveFirst();
				try 
				{
					while (!rs.EOF()) 
					{
						// Each row becomes a new document with events stopped while it is filled.
						// SetOriginal marks the loaded values as the baseline, and children are
						// loaded ChildLevel-1 levels deep. AfterLoad and MarkAsChanged run before
						// events are restarted.
						IDDocument NewDoc=Doc.CreateDocument(Doc.TypeName());
						NewDoc.StopEvents();
						Coll.Add(NewDoc);
						LoadDocProp(NewDoc, QBEWhere, rs);
						NewDoc.SetOriginal();
						NewDoc.LoadChildrenFromDB(ChildLevel-1);
						NewDoc.set_Loaded(true);
						NewDoc.AfterLoad(IDVariant.FALSE);
						NewDoc.MarkAsChanged();
						NewDoc.StartEvents();
						rs.MoveNext();
						Count++;
						// When MaxRows is 0, Count never equals it, so all rows are read.
						if (Count==Coll.MaxRows) break;
					}
					Coll.set_Loaded(true);
					Coll.HasMoreElements = rs.RecordCount()>Coll.MaxRows && Coll.MaxRows>0;
				}
				catch (Exception ex) 
				{
					if (GetDTT(Doc)!=null)
						GetDTT(Doc).AddException("", "DO.LoadCollectionBE", Doc.TypeName() + ": Exception while loading a collection BE", ex);
					throw ex;
				}
			}
			else 
			{
				// Without a connection the collection is still marked as loaded, with no more
				// elements, and a message is logged.
				if (GetDTT(Doc)!=null)
					GetDTT(Doc).AddMsg(3, "", 210, "DO.LoadCollectionBE", Doc.GetName(1) + " (" + MD.ObjTag + "): collection not loaded because the class is not linked to a DB table");
				Coll.set_Loaded(true);
				Coll.HasMoreElements=false;
			}
			// Returns the total size of Coll, including elements that were present before the
			// call.
			return Coll.Count();
		}

		/// <summary>
		/// Produces the same where and order clauses as LoadCollectionBE without running a query.
		/// AL gives the default table prefix on input and holds the prefix actually used on output.
		/// Coll may be null, in which case no collection sort is used. The DO_ID syntax here has no
		/// "&gt;" or ":" forms.
		/// </summary>
		public static void GetQBEClauses(IDDocument Doc, IDCollection Coll, bool UseQBE, IDVariant WC, IDVariant OC, IDVariant AL)
		{
			string OrderClause="";
			StringBuilder AllClauses=new StringBuilder();
			string LTablePrefix=AL.stringValue();
			DOMDObj MD=Doc.GetMD();
			IDConnection DBO = MD.DBObj;
			if (DBO==null) DBO=Doc.GetDBObj(false);

			System.Collections.ArrayList DesignIXD = MDOInit.GetDOBase(MD);
			ArrayList QBEWhere=new ArrayList();
			IDVariant Prefix=new IDVariant();
			string[] QueryParts=new String[6];
			for (int i=0;i<6;i++) QueryParts[i]="";
			Doc.GetMasterQuery(QueryParts, Prefix, QBEWhere);
			if (Prefix.stringValue().Length>0) LTablePrefix = Prefix.stringValue() + ".";
			if (Coll!=null) OrderClause = GetCollSort(Doc,Coll,MD.GetDBType(),MD,LTablePrefix);

			string bl="";
			for(int i1=1;i1<=MD.GetNumProp();i1++) 
			{
				DOMDProp PROPd=MD.GetProp(i1);
				String expr=GetPropExpr(PROPd, Doc, DesignIXD);
				if(expr.Length!=0) 
				{
					IDVariant Val = Doc.GetPropByIndex(i1);
					if (UseQBE) 
					{
						String filter = "";
						if ("DO_ID".Equals(PROPd.Concept)) 
						{
							if (Val.stringValue().Length!=0) 
							{
								String s = Val.stringValue();
								if (s.Length>0 && s[0]==167) s=s.Substring(1);
								if (s.Equals(".")) filter="(not "+expr+" is null)";
								else if (s.Equals("!")) filter="("+expr+" is null)";
								else if (s[0]=='#' && s.Length==21) filter = "(" + expr + " <> " + Glb.ToSql(new IDVariant(s.Substring(1)),MD.GetDBType(),DBO,PROPd.IsUnicode) + ")";
								else if (s.IndexOf(' ')==-1) filter = "(" + expr + "=" + Glb.ToSql(new IDVariant(s),MD.GetDBType(),DBO,PROPd.IsUnicode) + ")";
								else 
								{
									string[] keys=s.Split(new char[] {' '});
									filter = "(" + expr + " IN (";
									for (int i2=0; i2<keys.Length; i2++) 
									{
										filter+=(i2>0?",":"") + Glb.ToSql(new IDVariant(keys[i2]),MD.GetDBType(),DBO,PROPd.IsUnicode);
									}
									filter+="))";
								}
							}
						} 
						else 
						{
							filter = GetQBEFilter(expr,PROPd.DataType,PROPd.MaxLength,MD.GetDBType(),Val.stringValue(),PROPd.Mask,PROPd.IsUnicode,DBO, Doc.GetMainFrm() as com.obrivia.ids.WebEntryPoint);
						}
						if (filter.Length>0) 
						{
							AllClauses.Append(bl+"("+filter+")");
							bl=" and ";
							filter="";
						}
					} 
					else 
					{
						//Search for non null values, not just empty strings
						if (Val.Type != 0) 
						{
							AllClauses.Append(bl+"("+expr+"="+Glb.ToSql(Val,MD.GetDBType(),DBO,PROPd.IsUnicode)+")");
							bl=" and ";
						}
					}
				}
			}
			// handle master querys
			if (QueryParts[2].Length > 0) 
			{
				// The master query's where part is appended after its first six characters are
				// dropped, so only the condition after the keyword is kept.
				if (AllClauses.Length>0) AllClauses.Append(" and ");
				AllClauses.Append(QueryParts[2].Substring(6));
			}
			//Final WC
			WC.set(new IDVariant(AllClauses.ToString()));
      
			//Handle Ordering
			if (QueryParts[5].Length > 0) OrderClause = QueryParts[5];
			else if (OrderClause.Length==0) OrderClause=GetNaturalSort(Doc,LTablePrefix);			
			// Here the master query's order part wins over the collection sort, which is the
			// reverse of LoadCollectionBE. The natural sort is used when neither exists.
			OC.set(new IDVariant(OrderClause));
			AL.set(new IDVariant(LTablePrefix));
		}

		
		/// <summary>
		/// GetQBEFilter
		/// </summary>
		internal static string GetQBEFilter(string FldCode, int DataType, int MaxLength, int DBType, String Text, String Mask, int IsUnicode, IDConnection DBO, com.obrivia.ids.WebEntryPoint w)
		{
			string Res="";
			string Clause;
			int last=-1;
			int first=-1;
			bool AllowLike=true;
			if (Text.Length > 0 && Text[0] == 167) 
			{
				Text = Text.Substring(1);
				AllowLike = false;
			}
			if (Text.Length==0) return "";

			// Without a WebEntryPoint, ">" and "<" are inclusive and LikeMode is 1.
			bool TrueLT = w!=null ? w.ParamsObj().QBETrueLessThan : false;
			int LikeMode = w!=null ? w.ParamsObj().PanelsLikeMode : 1;
			do
			{
				// Text that starts with "=" is never split, so last stays -1 and the whole text is
				// one clause. Otherwise "a;b" gives the clauses "a" and "b".
				if (Text[0]!='=') last = Text.IndexOf(";",last+1);
				if (last>=0) Clause = Text.Substring(first+1,last-(first+1));
				else Clause = Text.Substring(first+1);
				string Sql="";
				string[] Values = {"", ""};
				if (Clause.Length > 0) 
				{

					// ">" gives >= by default, or > when QBETrueLessThan is set. For date types 8
					// and 6, a value that parses as a partial date is replaced by the parsed
					// bound, and the operator becomes >=.
					if (Clause.Length>1 && Clause[0]=='>') 
					{
						if (TrueLT) Sql = FldCode + " > ?";
						else Sql = FldCode + " >= ?";
						Values[0] = Clause.Substring(1);
						if (DataType==8 || DataType==6) 
						{
							IDVariant PartialDate = IDL.ParsePartialDate(w, Values[0], TrueLT ? 1 : 0);
							if (PartialDate.Type != 0) 
							{
								Sql = FldCode + " >= ?";
								Values[0] = PartialDate.stringValue();
							}
						}
					}
					// "<" mirrors ">": it gives <= or <, and a partial date gives a strict <
					// against the parsed bound.
					if (Clause.Length>1 && Clause[0]=='<') 
					{
						if (TrueLT) Sql = FldCode + " < ?";
						else Sql = FldCode + " <= ?";
						Values[0] = Clause.Substring(1);
						if (DataType==8 || DataType==6) 
						{
							IDVariant PartialDate = IDL.ParsePartialDate(w, Values[0], TrueLT ? 0 : 1);
							if (PartialDate.Type != 0) 
							{
								Sql = FldCode + " < ?";
								Values[0] = PartialDate.stringValue();
							}
						}
					}
					if (Clause.Length==1 && Clause[0]=='.') Sql = FldCode + " is not null";
					if (Clause.Length==1 && Clause[0]=='!')Sql = FldCode + " is null";

          
					// "#" negates the rest of the clause. Strings become NOT LIKE, other types
					// become <>, and a partial date becomes a test outside the half-open range
					// [min, max).
					if (Clause.Length>1 && Clause[0]=='#') 
					{
						Clause = Clause.Substring(1);
						if (AllowLike && Glb.ClassDT(DataType)==3) 
						{ 
							// Handle LIKE operator for %
							Clause = Clause.Replace('%','*');
							// Any "%" has already become "*". Without a wildcard, "*" is appended,
							// and LikeMode 2 also puts one in front, so "abc" becomes "abc*" or
							// "*abc*".
							if (Clause.IndexOf("*")==-1) Clause = (LikeMode==2?"*":"") + Clause + "*";
							int StrConvLen = 0;
							// Mask ">" or "<" only changes the case of the value. With no such
							// mask, the DB class decides whether the column is wrapped in a
							// lowercasing function.
							if (Mask!=null && Mask.Equals(">")) 
							{
								Sql = "(";
								Values[0] = Clause.ToUpper();
							}
							else if (Mask!=null && Mask.Equals("<")) 
							{
								Sql = "(";
								Values[0] = Clause.ToLower();
							} 
							else 
							{ // This is used for proper SQl when a DBMS is case-sensitive
								switch (Glb.ClassDB(DBType)) 
								{ 
									case 65: 
										Sql = "lcase(";
										Values[0] = Clause.ToLower();
										break;
									case 408:
									case 12288:
									case 16384:
									case 32768:
									case 65536:
										Sql = "lower(";
										Values[0] = Clause.ToLower();
										StrConvLen = (DBO.Unicode ? 4000 : 8000); 
										break;
									case 3590:
										Sql = "lower(";
										Values[0] = Clause.ToLower();
										StrConvLen = 2000; 
										break;
									default:
										Sql = "(";
										Values[0] = Clause;
										break;
								}
								// Columns longer than the conversion limit for their DB class are
								// compared without lowercasing.
								if (StrConvLen>0 && MaxLength>StrConvLen) {
									Sql = "(";
									Values[0] = Clause;
								}
							}
							IDVariant Esc = new IDVariant(Values[0]);
							IDVariant EscClause = new IDVariant();
							// The value is escaped while its wildcards are still "*", and only
							// then turned into "%". This keeps the wildcards from being escaped as
							// literals.
							IDL.LikeEscape(DBType, Esc, EscClause);
							Values[0] = Esc.stringValue().Replace('*','%');
							Sql = Sql + FldCode + ") not like ?" + EscClause.stringValue();
						} 
						else 
						{
							Sql = FldCode + " <> ?";
							Values[0] = Clause;
							if (DataType==8 || DataType==6) 
							{
								IDVariant MinPartialDate = IDL.ParsePartialDate(w, Values[0], 0);
								IDVariant MaxPartialDate = IDL.ParsePartialDate(w, Values[0], 1);
								if (MinPartialDate.Type != 0) 
								{
									Sql = FldCode + " < ? or " + FldCode + " >= ?";
									Values[0] = MinPartialDate.stringValue();
									Values[1] = MaxPartialDate.stringValue();
								}
							}
						}
					}
					// "=" forces exact equality on the rest of the clause.
					if (Clause.Length>1 && Clause[0]=='=') 
					{
						Sql = FldCode + " = ?";
						Values[0] = Clause.Substring(1);
					} 
					else if(Glb.ClassDT(DataType)==3 && Clause.Length>1 && Clause[Clause.Length-1]=='&')
					{
						// A trailing "&" on a string requests a soundex match. For DB classes 65,
						// SERV_USERINFO and 16384 the "&" instead becomes "*", so the clause falls
						// through to the LIKE branch below.
						if (Glb.ClassDB(DBType)!=65 && Glb.ClassDB(DBType)!=SERV_USERINFO && Glb.ClassDB(DBType)!=16384) 
						{
							Sql = "soundex(" + FldCode + ") = soundex(?)";
							Values[0] = Clause.Substring(0,Clause.Length-1);
						} 
						else 
						{
							Clause = Clause.Substring(0,Clause.Length-1)+"*";
						}
					}
					// Range syntax for clauses still without SQL: "2:5" gives between 2 and 5,
					// "2:" gives >= 2, and ":5" gives <= 5.
					if (Sql.Length==0) 
					{
						//Handle formats 2:5 [a:b means a>=:b]
						int Sep = Clause.IndexOf(":");
						if (Sep>=0) 
						{
							bool bdt=false;
							// Date values may hold times, which also contain ":".
							if (Glb.ClassDT(DataType)==2)  
							{
								bdt = true;
								IDVariant MinD = IDL.ParsePartialDate(w, Clause.Substring(0,Sep), 0);
								IDVariant MaxD = IDL.ParsePartialDate(w, Clause.Substring(Sep+1), 1);
								bool IsRangeDate = MinD.Type!=0 || MaxD.Type!=0;
								if (Clause.IndexOfAny(new char[]{'/','-'})!=-1 || IsRangeDate)  
								{
									// Sep moves to the last colon before the second date begins.
									// For "1/1/20 10:30:2/1/20" this gives Min "1/1/20 10:30" and
									// Max "2/1/20".
									int prev=Sep+1;
									while (prev<Clause.Length) 
									{
										if (Clause[prev]==':') Sep=prev;
										else if (Clause[prev]=='/' || Clause[prev]=='-') break;
										prev++;
									}
									if (prev<=Clause.Length) 
									{
										string Min = Clause.Substring(0,Sep);
										string Max = Clause.Substring(Sep+1);
										if (Min.Length>0 && Max.Length>0) 
										{
											// Partial-date bounds produce >= for the start and a
											// strict < for the end instead of between.
											if (MinD.Type==0 && MaxD.Type==0) 
											{
												Sql = FldCode + " between ? and ?";
												Values[0] = Min;
												Values[1] = Max;
											} 
											else 
											{
												Sql = FldCode + " >= ?";
												if (MinD.Type==0) Values[0] = Min; else Values[0] = MinD.stringValue();
												if (MaxD.Type==0) 
												{ 
													Sql = Sql + " and " + FldCode + " <= ?"; 
													Values[1] = Max; 
												} 
												else 
												{ 
													Sql = Sql + " and " + FldCode + " < ?"; 
													Values[1] = MaxD.stringValue(); 
												}
											}
										} 
										else if (Min.Length>0) 
										{
											Sql = FldCode + " >= ?";
											if (MinD.Type==0) Values[0] = Min; else Values[0] = MinD.stringValue();
										} 
										else if (Max.Length>0) 
										{
											if (MaxD.Type==0) Sql = FldCode + " <= ?"; else Sql = FldCode + " < ?";
											if (MaxD.Type==0) Values[0] = Max; else Values[0] = MaxD.stringValue();
										}
									}
								} 
								else 
								{
									//Handle more than 2 values
									ArrayList SepPos = new ArrayList();
									// With no date separators, only an odd count of colons above
									// two is split, and the middle colon is used. "10:00:11:00"
									// becomes "10:00" and "11:00". Any other count leaves Sql
									// empty for the fallback below.
									for (int i=0; i<Clause.Length;i++) if (Clause[i]==':') SepPos.Add(i);
									if (SepPos.Count>2 && SepPos.Count%2==1) 
									{
										Sep=(int)SepPos[(SepPos.Count-1)/2];
										string Min = Clause.Substring(0,Sep);
										string Max = Clause.Substring(Sep+1);
										if (Min.Length>0 && Max.Length>0) 
										{
											Sql = FldCode + " between ? and ?";
											Values[0] = Min;
											Values[1] = Max;
										} 
										else if (Min.Length>0) 
										{
											Sql = FldCode + " >= ?";
											Values[0] = Min;
										} 
										else if (Max.Length>0) 
										{
											Sql = FldCode + " <= ?";
											Values[0] = Max;
										}
									}
								}
							}
							// Non-date types split at the first colon.
							if (!bdt) 
							{
								string Min = Clause.Substring(0,Sep);
								string Max = Clause.Substring(Sep+1);
								if (Min.Length>0 && Max.Length>0) 
								{
									Sql = FldCode + " between ? and ?";
									Values[0] = Min;
									Values[1] = Max;
								} 
								else if (Min.Length>0) 
								{
									Sql = FldCode + " >= ?";
									Values[0] = Min;
								} 
								else if (Max.Length>0) 
								{
									Sql = FldCode + " <= ?";
									Values[0] = Max;
								}
							}
						}
					}
					// The default for a clause with no operator: a date that parses as partial
					// becomes a half-open range, and strings become LIKE. Everything else becomes
					// equality.
					if (Sql.Length==0) 
					{
						// A space together with ":" or "." is taken to mean that the clause
						// includes a time part.
						bool tmpdate = Clause.IndexOf(" ")>=0 && (Clause.IndexOf(":")>=0 || Clause.IndexOf(".")>=0); 
              
						IDVariant FullDate = IDL.ParsePartialDate(w, Clause, 0);
						IDVariant FullDate2 = IDL.ParsePartialDate(w, Clause, 1);
						if ((DataType==8 || DataType==6) && FullDate.Type != 0) 
						{
							Sql = FldCode + " >= ? and " + FldCode + " < ?";
							Values[0] = FullDate.stringValue();
							Values[1] = FullDate2.stringValue();
						}
						else if ((DataType==8 && !tmpdate) 
							|| (Glb.ClassDB(DBType)==65536 && DataType==6)) 
						{
							// For type 8 without a time part, a clause that parses as a date
							// covers the whole day, up to 23:59:59.
							FullDate = new IDVariant(Clause, 3);
							if (FullDate.Type!=0) 
							{
								Sql = FldCode + " between ? and ?";
								Values[0] = Clause;
								Values[1] = Clause + " 23:59:59";
							} 
							else 
							{
								Sql = FldCode + " = ?";
								Values[0] = Clause;
							}
						}
						else if (AllowLike && Glb.ClassDT(DataType)==3) 
						{
							Clause = Clause.Replace('%','*');
							if (Clause.IndexOf("*")==-1) Clause = (LikeMode==2?"*":"") + Clause + "*";
							int StrConvLen = 0;
							if (Mask!=null && Mask.Equals(">")) 
							{
								Sql = "(";
								Values[0] = Clause.ToUpper();
							}
							else if (Mask!=null && Mask.Equals("<")) 
							{
								Sql = "(";
								Values[0] = Clause.ToLower();
							} 
							else 
							{ 
								// This is used for proper SQl when a DBMS is case-sensitive
								switch (Glb.ClassDB(DBType)) 
								{ 
									case 65:
										Sql = "lcase(";
										Values[0] = Clause.ToLower();
										break;
									case 408:
									case 12288:
									case 16384:
									case 32768:
									case 65536:
										Sql = "lower(";
										Values[0] = Clause.ToLower();
										StrConvLen = (DBO.Unicode ? 4000 : 8000); 
										break;
									case 3590:
										Sql = "lower(";
										Values[0] = Clause.ToLower();
										StrConvLen = 2000; 
										break;
									default:
										Sql = "(";
										Values[0] = Clause;
										break;
								}
								if (StrConvLen>0 && MaxLength>StrConvLen) 
								{
									Sql = "(";
									Values[0] = Clause;
								}
							}
							IDVariant Esc = new IDVariant(Values[0]);
							IDVariant EscClause = new IDVariant();
							IDL.LikeEscape(DBType, Esc, EscClause);
							Values[0] = Esc.stringValue().Replace('*','%');
							Sql = Sql + FldCode + ") like ?" + EscClause.stringValue();
						} 
						else
						{
							Sql = FldCode + " = ?";
							Values[0] = Clause;
						}
					}
					// Each "?" is replaced in order by a value converted with CSql. The conversion
					// mode depends on the data class and, for dates, on the DB class. spos moves
					// past each inserted value, so a "?" inside a value is not replaced. The loop
					// stops once no placeholder is left.
					int spos = 0;
					for (int j=0;j<Values.Length;j++) 
					{
						switch (Glb.ClassDT(DataType)) 
					{
						case 1:
							Values[j] = IDL.CSql(new IDVariant(Values[j]), 1, DBO, IsUnicode);
							break;
						case 2:
							switch (Glb.ClassDB(DBType)) 
							{
								case 65:
									Values[j] = IDL.CSql(new IDVariant(Values[j]), 2, DBO, IsUnicode);
									break;
								case 3590:
								case 16384:
									Values[j] = IDL.CSql(new IDVariant(Values[j]), 4, DBO, IsUnicode);
									break;
								case 65536:
									Values[j] = IDL.CSql(new IDVariant(Values[j]), 6, DBO, IsUnicode);
									break;
								case 12288:
									if (DBType==4096 && DBO.UseAS400Date) Values[j] = IDL.CSql(new IDVariant(Values[j]), DataType==8 ? 8 : 7, DBO, IsUnicode);
									else Values[j] = IDL.CSql(new IDVariant(Values[j]), 3, DBO, IsUnicode);
									break;
								default:
									Values[j] = IDL.CSql(new IDVariant(Values[j]), 3, DBO, IsUnicode);
									break;
							}
							break;
						case 3:
							Values[j] = IDL.CSql(new IDVariant(Values[j]), 0, DBO, IsUnicode);
							break;
						}
						spos = Sql.IndexOf("?",spos);
						if (spos==-1) break;
						Sql = Sql.Substring(0,spos) + Values[j] + Sql.Substring(spos+1);
						spos+=Values[j].Length;
					}
					// Each non-empty clause is wrapped in parentheses and joined to the earlier
					// ones with " or ".
					if (Sql.Length>0) 
					{
						if (Res.Length>0) Res = Res + " or ";
						Res = Res + "(" + Sql + ")";
					}
				}
				// The next clause starts after the semicolon just found.
				first = last;
			} while (last>=0);
			return Res;
		}

		/// <summary>
		/// A document counts as modified if it is updated, inserted or deleted. Otherwise, with
		/// ChildLevel above 0, each document in each child collection is checked one level
		/// shallower. ChildLevel 0 checks only the document itself.
		/// </summary>
		public static bool IsModified(IDDocument Doc, int ChildLevel) 
		{
			if (Doc.Updated() || Doc.Inserted() || Doc.Deleted()) return true;
			DOMDObj md=Doc.GetMD();
			if (ChildLevel>0) 
			{
				for (int i=1;i<=md.GetNumColl();i++) 
				{
					IDCollection Coll=Doc.GetCollByIndex(i);
					ArrayList rs=Coll.GetCollection();
					IEnumerator ri = rs.GetEnumerator( );
					while ( ri.MoveNext( ) )
					{
						IDDocument intDoc;
						intDoc = ( IDDocument  )ri.Current; 
						
						if (intDoc.IsModified(ChildLevel-1)) return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Check whether the document or any of its parents are deleted.
		/// </summary>
		/// <returns></returns>
		public static bool DocIsDeleted(IDDocument Doc)
		{
			if (Doc.Deleted()) return true;
			// Walks up the parent chain until it finds a deleted document or reaches the top.
			if (Doc.Parent() == null) return false;
			else return Doc.Parent().DocIsDeleted();
		}

		/// <summary>
		/// Resets every property and child collection. SetOriginal then makes the empty state the
		/// baseline, so the cleared values do not count as changes. The state flags and errors are
		/// reset, and OnClear runs last, after the document is fully cleared.
		/// </summary>
		public static void Clear(IDDocument Doc)
		{
			DOMDObj md=Doc.GetMD();
			for (int i=1;i<=md.GetNumProp();i++) 
			{
				Doc.SetPropDirect(i,new IDVariant());
			}
			for (int i=1;i<=md.GetNumColl();i++) 
			{
				Doc.GetCollByIndex(i).Clear();
			}
			Doc.SetOriginal();
			Doc.set_Loaded(false);
			Doc.set_Inserted(false);
			Doc.set_Deleted(false);
			Doc.set_Updated(false);
			Doc.ClearErrors();
			Doc.OnClear();
		}
	}
}
