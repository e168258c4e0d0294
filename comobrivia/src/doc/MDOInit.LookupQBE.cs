/*
 * Static helpers that carry out the behaviour of IDDocument objects, driven by each document's
 * metadata (DOMDObj/DOMDProp, with properties and collections indexed from 1). GetLKEQbe turns the
 * values typed into a document into a lookup select statement, and the wildcard level it uses
 * depends on the attempt number ntry. InternalValidate checks property values against the metadata
 * and records errors on the document, in its panel and in the debug tracer. The remaining methods
 * handle document identity (GetNewDocID, GetDocID), setup (Initialize, Init), naming, copying,
 * loading and drag-and-drop between collections, and lookup of properties and extended schemas.
 * Every method passes its result through the document's On... hooks where one exists, so the
 * document can change the final value.
 */
using System;
using System.Collections;
using System.Text;

using com.obrivia.ids;

namespace com.obrivia.doc
{
	public partial class MDOInit
	{
		/// <summary>
		/// Builds the lookup query; ntry sets how values are matched: 0 gives exact equality for
		/// values with no wildcard at either end, 1 appends a trailing wildcard, higher values wrap
		/// the value in wildcards, above 2 conditions are joined by or, and above 3 each value is
		/// also searched in other columns. Returns "" when no condition results, or when a fixed
		/// property that has a value has no DBCode. On return nullv is FALSE if any property value
		/// was used.
		/// </summary>
		static private String GetLKEQbe(IDDocument Doc, int ntry, IDVariant nullv, int DBType, ArrayList FixedProp, IDConnection DBO, PQuery pQuery)
		{
			// Header columns restrict both the select list and the filtered properties, but only
			// when the LKEDOAllProperties parameter is off.
			Hashtable headerColumns = null;
			if ((null != pQuery) && !pQuery.Parent.MainFrm.ParamsObj().LKEDOAllProperties)
			{
				headerColumns = pQuery.HeaderColumns;
			}
			ArrayList visibleColumns = null;
			if (null != pQuery)
			{
				visibleColumns = pQuery.VisibleColumns;
			}
			DOMDObj md = Doc.GetMD();
			StringBuilder qbe = new StringBuilder("select ");
			String lprop="";
			int k=0;

			ArrayList doObjects = MDOInit.GetDOBase(md);
			
			// Select list: properties with a DBCode and a DataType other than 10. With header
			// columns, a property that is neither PK nor DO_CODE is dropped unless its ObjTag
			// matches a header column ignoring case, so keys are always selected.
			for (int i=1;i <= md.GetNumProp() ; i++)
			{
				DOMDProp mdProp = md.GetProp(i);
				if ( null != mdProp.DBCode && mdProp.DBCode.Length > 0 && mdProp.DataType != 10 )
				{
					bool found = false;
					if (null != headerColumns)
					{
						if (!mdProp.PK && !"DO_CODE".Equals(mdProp.Concept))
						{
							found = true;
							foreach (String columnname in headerColumns.Keys)
							{
								if (0 == String.Compare(columnname, mdProp.ObjTag, true))
								{
									found = false;
									break;
								}
							}
						}
					}
					if (!found)
					{
						// k counts columns already written, so a comma goes before every column
						// except the first.
						if (k > 0)
						{
							qbe.Append(", ");
						}
						k++;
						qbe.Append(GetPropExpr(mdProp, Doc, doObjects));
						// The alias is added only when DBCode differs from ObjTag ignoring case,
						// so every result column can be read by ObjTag.
						if (0 != String.Compare(mdProp.DBCode, mdProp.ObjTag, true))
						{
							qbe.Append(" as " + mdProp.ObjTag);
						}
					}
				}
			}
			String order_by = "";
			ArrayList colls=new ArrayList();
			IDVariant join_type=new IDVariant();
			// GetMasterQuery fills six slots. A non-empty slot 0 means a master query is used:
			// slots 1-4 are appended as they are, slot 5 is kept aside as the order by, and a
			// non-empty slot 2 means a where clause already exists.
			String[] masterquery = new String[6];
			int j;
			for (j=0 ; j < 6 ; j++)
			{
				masterquery[j]="";
			}
			Doc.GetMasterQuery(masterquery, join_type, colls);
			if (masterquery[0].Length > 0)
			{
				qbe.Append(" ");
				bool haswhere = false;
				for (j=1 ; j < 6 ; j++)
				{
					if (j==5)
					{
						order_by = masterquery[j];
					}
					else
					{
						qbe.Append(masterquery[j]);
					}
					if (j==2 && masterquery[j].Length > 0)
					{
						haswhere = true;
					}
				}
				// The text always ends with " where " or " and ", so later conditions can be
				// appended with no connector.
				qbe.Append(!haswhere ? " where " : " and ");
			}
			else
			{
				String where = "";
				where=GetFromList(Doc.GetMainFrm(), doObjects, qbe, 3);
				qbe.Append(" where ");
				if (where.Length > 0)
				{
					qbe.Append(where);
					qbe.Append(" and ");
				}
			}

			// Starts TRUE and is set FALSE as soon as a non-empty value takes part in the search,
			// including values dropped for lack of a DBCode.
			nullv.set(IDVariant.TRUE);

			// Fixed properties always become equality conditions joined by and, wrapped in one
			// parenthesis, whatever ntry is.
			if (FixedProp != null)
			{
				lprop = "";
				foreach (int o in  FixedProp)
				{
					DOMDProp model = md.GetProp(o);
					String value = Doc.GetPropByIndex(o).stringValue();
					if (value.Length > 0)
					{
						if (model.DBCode.Length == 0)
						{
							return "";
						}
						String query = "";
						// The data type class chooses the CSql literal style. For dates, the
						// database class (and, on the AS400 path, the mandatory flag) chooses the
						// date format code.
						switch(Glb.ClassDT(model.DataType))
						{
							case Glb.DT_STR:
								query = IDL.CSql(new IDVariant(value), 0, DBO, model.IsUnicode);
								break;
							case Glb.DTC_DATE:
								int type= 3;
								if ( Glb.ClassDB(DBType) == 65 )
									type = 2;
								else if ( Glb.ClassDB(DBType) == 3590 || Glb.ClassDB(DBType) == 16384 )
									type = 4;
								else if ( Glb.ClassDB(DBType) == 65536 )
									type = 6;
								else if ( DBType == 4096 && DBO.UseAS400Date )
								{
									//On the AS400 you can't insert a null date in a not null field unless you use a special marker = or < or >
									type = (model.DataType == Glb.IDT_DATE_MANDATORY) ? 8 : 7;
								}
								query = IDL.CSql(new IDVariant(value), type, DBO, model.IsUnicode);
								break;
							case 1:
								query = IDL.CSql(new IDVariant(value), 1, DBO, model.IsUnicode);
								break;
						}
						// Each condition compares the property's SQL expression from GetPropExpr,
						// not the raw DBCode.
						query = GetPropExpr(model, Doc, doObjects) + " = " + query;
						if (lprop.Length > 0)
						{
							lprop += " and ";
						}
						lprop += query;
					}
				}
				if (lprop.Length > 0)
				{
					qbe.Append("(" + lprop + ") and ");
					lprop="";
				}
			}

			// Second pass: one condition for each property that has a value; header columns, if
			// any, limit this to matching ObjTags (PK included only if it matches).
			for (int i=1;i <= md.GetNumProp() ; i++)
			{
				String mdValue = Doc.GetPropByIndex(i).stringValue();
				
				DOMDProp mdProp = md.GetProp(i);
				bool excludefromlike = false;
				if (null != headerColumns)
				{
					excludefromlike = true;
					foreach (String columnname in headerColumns.Keys)
					{
						if (0 == String.Compare(columnname, mdProp.ObjTag, true))
						{
							excludefromlike = false;
							break;
						}
					}
				}
				if (!excludefromlike)
				{
					// Fixed properties were already filtered above, so their value is cleared to
					// keep them from being matched twice. FixedProp may be null here.
					if (FixedProp != null)
					foreach (int o in  FixedProp)
					{
						if (o == i)
						{
							mdValue="";
							break;
						}
					}
					// A value on a property with no DB column cannot be filtered, so it is
					// discarded, but nullv still marks the search as non-empty.
					if (mdProp.DBCode.Length == 0 && mdValue.Length > 0)
					{
						mdValue = "";
						nullv.set(IDVariant.FALSE);
					}
					if (mdValue.Length > 0)
					{
						Boolean islke=false;
						nullv.set(IDVariant.FALSE);
						// '%' is turned into '*' so both wildcard notations are handled alike; '*'
						// becomes '%' again only after LikeEscape. Example: "ross" with ntry 1
						// becomes "ross*" and then the literal 'ross%'.
						mdValue=mdValue.Replace('%', '*');
						// Only the first and last characters are checked, so a value that already
						// starts or ends with a wildcard is used as typed under any ntry.
						if (mdValue[0] != '*' && mdValue[mdValue.Length - 1] != '*')
						{
							// ntry 0 with no wildcard gives a typed equality (value = literal)
							// rather than a like.
							if (ntry == 0)
							{
								islke=true;
							}
							else if (ntry == 1)
							{
								mdValue += "*";
							}
							else
							{
								mdValue = "*" + mdValue + "*";
							}
						}
						String like=null;
						if (islke)
						{
							switch (Glb.ClassDT(mdProp.DataType))
							{
								case Glb.DT_STR:
									like=IDL.CSql(new IDVariant(mdValue), 0, DBO, mdProp.IsUnicode);
									break;
								case Glb.DTC_DATE:
									int type= 3;
									if ( Glb.ClassDB(DBType) == 65 )
										type = 2;
									else if ( Glb.ClassDB(DBType) == 3590 || Glb.ClassDB(DBType) == 16384 )
										type = 4;
									else if ( Glb.ClassDB(DBType) == 65536 )
										type = 6;
									else if ( DBType == 4096 && DBO.UseAS400Date )
									{
										//On the AS400 you can't insert a null date in a not null field unless you use a special marker = or < or >
										type = (mdProp.DataType == Glb.IDT_DATE_MANDATORY) ? 8 : 7;
									}
									like=IDL.CSql(new IDVariant(mdValue), type, DBO, mdProp.IsUnicode);
									break;
								case 1:
									like=IDL.CSql(new IDVariant(mdValue), 1, DBO, mdProp.IsUnicode);
									break;
							}
							like = GetPropExpr(mdProp, Doc, doObjects) + " = " + like;
						}
						else
						{
							IDVariant val;
							String funct;
							// Mask ">" or "<" means stored values already have a fixed case, so
							// only the value is upper- or lower-cased. Otherwise the value is
							// lowered and the column is wrapped in the database's lower/convert
							// function. The default branch keeps the value's case and adds no
							// function. Each funct opens two parentheses that "))" closes.
							if ( mdProp.Mask != null && mdProp.Mask.Equals(">") )
							{
								val=new IDVariant(mdValue.ToUpper());
								funct = "((";
							}
							else if ( mdProp.Mask != null && mdProp.Mask.Equals("<") )
							{
								val=new IDVariant(mdValue.ToLower());
								funct = "((";
							}
							else
							{
								val=new IDVariant(mdValue.ToLower());
								switch (Glb.ClassDB(DBType))
								{
									case 65:
										funct = "lcase(cstr('' & ";
										break;
									case 16384:
									case 32768:
									case 65536:
										funct = "lower((";
										break;
									case 12288:
										funct = "lower(char(";
										break;
									case 408:
										if (DBO.Unicode)
											funct = "lower(convert(" + "nvarchar(4000)" + ", ";
										else
											funct = "lower(convert(" + "varchar(8000)" + ", ";
										
										break;
									case 3590:
										funct = "lower(to_char(";
										break;
									default:
										funct = "((";
										val = new IDVariant(mdValue);
										break;
								}
							}
							IDVariant escape = new IDVariant();
							// LikeEscape may rewrite val and returns the escape clause that is
							// appended after the literal.
							IDL.LikeEscape(DBType, val, escape);
							val=new IDVariant(val.stringValue().Replace('*', '%')); //come si fa per tutti gli altri like!!!
							like = funct + GetPropExpr(mdProp, Doc, doObjects) + ")) like " + IDL.CSql(val, 0, DBO, mdProp.IsUnicode) + escape.stringValue();
						}
						// Conditions after the first are joined by or when ntry is above 2 and by
						// and otherwise.
						if (lprop.Length > 0)
						{
							if (ntry > 2)
							{
								lprop += " or ";
							}
							else
							{
								lprop += " and ";
							}
						}
						lprop += like;
					}
				}
			}
			// Cross search: each eligible property with an empty value and a DB column is matched
			// against every non-fixed value typed in any property, always wrapped as *value*.
			if (ntry > 3)
			{
				for (int i=1;i <= md.GetNumProp() ; i++)
				{
					DOMDProp mdProp = md.GetProp(i);
					bool includeinlike=false;
					if (null != visibleColumns)
					{
						for (int col=0;col<visibleColumns.Count;col++)
						{
							if (0 == String.Compare((String)visibleColumns[col], mdProp.ObjTag, true))
							{
								includeinlike=true;
								break;
							}
						}
					}
					// When a property is not among the visible columns and VisibilityColumnsMode
					// is 0, a non-fixed property is eligible if it matches a header column; with
					// no header columns, it must be a non-key string longer than 4 characters.
					if (!includeinlike && pQuery != null && pQuery.VisibilityColumnsMode == 0)
					{
						includeinlike=true;
						if (FixedProp != null)
						foreach (int o in  FixedProp)
						{
							if (o == i)
							{
								includeinlike=false;
								break;
							}
						}
						if (includeinlike)
						{
							if (null != headerColumns)
							{
								includeinlike=false;
								foreach (String columnname in headerColumns.Keys)
								{
									if (0 == String.Compare(columnname, mdProp.ObjTag, true))
									{
										includeinlike=true;
										break;
									}
								}
							}
							else
							{
								includeinlike = 
									Glb.ClassDT(mdProp.DataType) == Glb.DT_STR &&
									mdProp.MaxLength > 4 &&
									!mdProp.PK &&
									!mdProp.FK;
							}
						}
					}
					// A property that has its own value was already filtered in the second pass,
					// so it is not cross-searched.
					if (includeinlike && Doc.GetPropByIndex(i).stringValue().Length > 0)
					{
						includeinlike=false;
					}
					if (includeinlike && mdProp.DBCode.Length == 0)
					{
						includeinlike=false;
					}
					if (includeinlike)
					{
						for (int idx=1;idx <= md.GetNumProp();idx++)
						{
							String mdValue = Doc.GetPropByIndex(idx).stringValue();
							DOMDProp mdProp_temp = md.GetProp(idx);
							
							if (FixedProp != null)
							foreach (int o in  FixedProp)
							{
								if (o == idx)
								{
									mdValue="";
									break;
								}
							}
							
							if (mdValue.Length > 0)
							{
								nullv.set(IDVariant.FALSE);
								mdValue=mdValue.Replace('%', '*');
								if (mdValue[0] != '*' && mdValue[mdValue.Length - 1] != '*')
								{
									mdValue = "*" + mdValue + "*";
								}
								IDVariant val;
								String funct;
								// The case handling follows the mask of the property that holds
								// the value, while the column expression and CSql use the eligible
								// property.
								if ( mdProp_temp.Mask != null && mdProp_temp.Mask.Equals(">") )
								{
									val=new IDVariant(mdValue.ToUpper());
									funct = "((";
								}
								else if ( mdProp_temp.Mask != null && mdProp_temp.Mask.Equals("<") )
								{
									val=new IDVariant(mdValue.ToLower());
									funct = "((";
								}
								else
								{
									val=new IDVariant(mdValue.ToLower());
									switch (Glb.ClassDB(DBType))
									{
										case 65:
											funct = "lcase(cstr('' & ";
											break;
										case 16384:
										case 32768:
										case 65536:
											funct = "lower((";
											break;
										case 12288:
											funct = "lower(char(";
											break;
										case 408:
											if (DBO.Unicode)
												funct = "lower(convert(" + "nvarchar(4000)" + ", ";
											else
												funct = "lower(convert(" + "varchar(8000)" + ", ";
											break;
										case 3590:
											funct = "lower(to_char(";
											break;
										default:
											funct = "((";
											val = new IDVariant(mdValue);
											break;
									}
								}
								IDVariant escape = new IDVariant();
								IDL.LikeEscape(DBType, val, escape);
								val=new IDVariant(val.stringValue().Replace('*', '%'));
								String like = funct + GetPropExpr(mdProp, Doc, doObjects) + ")) like " + IDL.CSql(val, 0, DBO, mdProp.IsUnicode) + escape.stringValue();
								if (lprop.Length > 0)
								{
									if (ntry > 2)
									{
										lprop += " or ";
									}
									else
									{
										lprop += " and ";
									}
								}
								lprop += like;
							}
						}
					}
				}
			}
			// An empty condition list means there is nothing to search on, and callers get "".
			if (lprop.Length == 0)
			{
				return ""; //error
			}
			qbe.Append("(" + lprop + ")");
			if (masterquery[0].Length==0)
			{
				// Service filters are added only to queries built from the from list, not to
				// master queries.
				String whereext=HandleServiceFilters(Doc);
				if ( whereext.Length > 0 )
				{
					qbe.Append(" and " + whereext);
				}
			}

			
			IDVariant whereext1=new IDVariant();
			// The OnSQLQuery hook, called with reason 8, can return one more condition, which is
			// joined with and.
			Doc.OnSQLQuery(new IDVariant(qbe.ToString()), new IDVariant(8), whereext1);
			if (whereext1.stringValue().Length > 0)
			{
				qbe.Append(" and ");
				qbe.Append(whereext1);
				qbe.Append(" ");
			}

			// The check is a plain text search for "order by" anywhere in the statement. The
			// master query's order by is preferred, otherwise the natural sort.
			if (qbe.ToString().IndexOf("order by") == -1)
			{
				if (order_by.Length > 0)
				{
					qbe.Append(order_by);
				}
				else
				{
					qbe.Append(GetNaturalSort(Doc, ""));
				}
			}
			return qbe.ToString();
		}


		/// <summary>
		/// Marks invalid properties with SetPropError and sets bError TRUE; bError is never reset,
		/// so callers pass it in FALSE. Properties already holding an internal error are skipped.
		/// Lookup queries in the owning panel are re-validated at the end.
		/// </summary>
		public static void InternalValidate(IDDocument Doc, int Reason, IDVariant bError)
		{
			DOMDObj md = Doc.GetMD();
			String sMessage=null;
			if (Doc.Deleted())
			{
				return ; //Noting to validate;
			}
			for (int i=1;i <= md.GetNumProp() ; i++)
			{
				DOError lDOError = Doc.GetPropDOError(i);
				if(lDOError == null || lDOError.ErrType != DOError.ERR_INTERNAL)
				{
					DOMDProp mdProp = md.GetProp(i);
					IDVariant val = Doc.GetPropByIndex(i);
					// Empty values fail only on non-nullable, non-counter properties, and only if
					// no ancestor supplies the value.
					if (val.Type == IDVariant.EMPTY)
					{
						if (!mdProp.Nullable && !mdProp.Counter)
						{
							//check up the tree if this is taken care of further up the tree
							bool belong = true;

							IDDocument parentDoc = Doc.Parent();
							IDCollection parentColl = Doc.ParentCollection();
							// The walk follows FK-to-PK pairs up the tree. Example: a child's
							// ORDER_ID matches FK ORDER_ID of a collection whose parent PK ID is a
							// counter, so belong becomes false and no error is raised, because the
							// counter supplies the value. The walk stops at the first level with
							// no matching FK.
							String pkColl = mdProp.ObjTag;//pk in parent coll
							//Loop on parent 
							while (null != parentDoc && (null != parentColl) && (belong) && (parentColl.Parent() == parentDoc) && (parentColl.Index > 0)) 
							{
								//Check if parentcoll is master coll or pk is a property of doc that own the collection
								DOMDObj parentMd = parentDoc.GetMD();
								
								//grand collection of parent document
								DOMDColl parentCollX = parentMd.GetColl(parentColl.Index);
								bool pkFound = false;
								for (int idx = 0; idx < parentCollX.PKColl.Count; idx++)
								{
									String fk = (String)parentCollX.FKColl[idx];
									String pk = (String)parentCollX.PKColl[idx];
									if(fk == pkColl)
									{
										pkFound = true;
										int pk2 = parentMd.GetPropIndex(pk);
										DOMDProp gpcPk = parentMd.GetProp(pk2);
										if (gpcPk.Counter)
										{
											belong = false;
										}
										parentColl = parentDoc.ParentCollection();
										parentDoc = parentDoc.Parent();
										pkColl = pk;
										break;
									}
								}
								if(!pkFound) break;
							}
							if(belong)
							{
								bError.set(IDVariant.TRUE);
								// Default message text, replaced by the localized RTC constant
								// when a runtime engine is present.
								sMessage = "E' necessario inserire un valore";
                                RTCEngine dtt0 = GetRTC(Doc);
                                if (dtt0 != null)
                                {
                                    sMessage = dtt0.GetConst("A61E8784-7812-44E2-9001-937ED881302F", sMessage);
                                }
                                if (GetDTT(Doc) != null) GetDTT(Doc).AddMsg(IDIError.MSG_WARNING, "", IDIError.ERR_INVALID_INSERT, "DO.InternalValidate", Doc.GetName(IDDocument.NAME_TYPE_STANDARD) + ": " + mdProp.UIName + " cannot be null");
								Doc.SetPropError(i, sMessage);
							}
						}
					}
					else
					{
						switch (Glb.ClassDT(mdProp.DataType))
						{
							case Glb.DT_STR:
								if ( val.stringValue().Length > mdProp.MaxLength )
								{
									bError.set(IDVariant.TRUE);
									sMessage = "[|1] è troppo lungo; sono consentiti al massimo |2 caratteri";
									String val0 = val.stringValue();
									// Long values are cut to 37 characters plus "...", 40 in all,
									// before being placed in the message.
									if (val0.Length > 40)
										val0 = val0.Substring(0, 37) + "...";
                                    RTCEngine dtt0 = GetRTC(Doc);
                                    if (dtt0 != null)
                                    {
                                        sMessage = dtt0.GetConst("0A52C2C4-2943-43C0-8254-7706B8E7E090", sMessage);
                                    }
                                    // FormatMessage fills |1 with the shortened value and |2 with
                                    // MaxLength.
                                    sMessage = IDL.FormatMessage(new IDVariant(sMessage), new IDVariant(val0), new IDVariant(mdProp.MaxLength)).stringValue();
									if (GetDTT(Doc) != null) GetDTT(Doc).AddMsg(IDIError.MSG_WARNING, "", IDIError.ERR_INVALID_INSERT, "DO.InternalValidate", Doc.GetName(IDDocument.NAME_TYPE_STANDARD) + ": " + mdProp.UIName + " is too long");
									Doc.SetPropError(i, sMessage);
								}
								else if (mdProp.DataType == Glb.IDT_STR_FIXED && val.stringValue().Length < mdProp.MaxLength)
								{
									// Fixed-length strings shorter than MaxLength are padded with
									// spaces to exactly MaxLength, with no error raised.
									Doc.SetPropDirect(i, IDL.FillLR(val, new IDVariant(mdProp.MaxLength), new IDVariant(" "), false));
								}
								break;
							case Glb.DTC_DATE:
								if (!IDL.IsDate(val))
								{
									bError.set(IDVariant.TRUE);
									sMessage = "[|1] non è una data";
									String val0 = val.stringValue();
									if (val0.Length > 40)
										val0 = val0.Substring(0, 37) + "...";
                                    RTCEngine dtt0 = GetRTC(Doc);
                                    if (dtt0 != null)
                                    {
                                        sMessage = dtt0.GetConst("D93EF94D-866A-4CC5-AE35-020FDD80C7D5", sMessage);
                                    }
                                    sMessage = IDL.FormatMessage(new IDVariant(sMessage), new IDVariant(val0)).stringValue();
									if (GetDTT(Doc) != null) GetDTT(Doc).AddMsg(IDIError.MSG_WARNING, "", IDIError.ERR_INVALID_INSERT, "DO.InternalValidate", Doc.GetName(IDDocument.NAME_TYPE_STANDARD) + ": " + mdProp.UIName + " is not a date value");
									Doc.SetPropError(i, sMessage);
								}
								break;
							case Glb.DT_INT:
								if (!IDL.IsNumber(val))
								{
									bError.set(IDVariant.TRUE);
									sMessage = "[|1] non è un numero";
									String val0 = val.stringValue();
									if (val0.Length > 40)
										val0 = val0.Substring(0, 37) + "...";
                                    RTCEngine dtt0 = GetRTC(Doc);
                                    if (dtt0 != null)
                                    {
                                        sMessage = dtt0.GetConst("D435495C-D17A-46F0-A73E-FD231C22A9B4", sMessage);
                                    }
                                    sMessage = IDL.FormatMessage(new IDVariant(sMessage), new IDVariant(val0)).stringValue();
									if (GetDTT(Doc) != null) GetDTT(Doc).AddMsg(IDIError.MSG_WARNING, "", IDIError.ERR_INVALID_INSERT, "DO.InternalValidate", Doc.GetName(IDDocument.NAME_TYPE_STANDARD) + ": " + mdProp.UIName + " is not a number value");
									Doc.SetPropError(i, sMessage);
								}
								break;
						}
					}
				}
			}
			// The document's own panel is used first, then its parent collection's panel.
			Object panel = Doc.UIPanel;
			if (panel == null && Doc.ParentCollection() != null)
			{
				panel = Doc.ParentCollection().UIPanel;
			}
			if (panel != null)
			{
				IDPanel ipanel = (IDPanel)panel;
				// irow is the document's position in query 0's collection minus the attached
				// record number, so it is the visible row. Lookups are re-validated only for rows
				// shown in the panel, for queries 1 onward.
				int irow = ipanel.bQueries(0).IDColl != null ? ipanel.bQueries(0).IDColl.FindDoc(Doc) - ipanel.bQueries(0).GetAttRecNumber() : 0;
				if ((irow >= 0) && (irow < ipanel.NumRows))
				{
					for (int iq = 1; iq < ipanel.UQueries(); iq++)
					{
						ipanel.bQueries(iq).ValidateLookup(irow, Doc);
					}
				}
			}
		}

		/// <summary>
		/// Encodes a new GUID in Ascii85 and tries again until the text contains no backslash.
		/// </summary>
		public static IDVariant GetNewDocID()
		{
			String str = new GUID().toAscii85();
			if(str.Contains("\\"))
			{
				return GetNewDocID();
			}
			return new IDVariant(str);
		}

		/// <summary>
		/// Uses the DocID property of the first metadata level, walking up BaseMD, that defines
		/// one. Otherwise builds TypeName followed by ":value" for each PK property in order, for
		/// example "Order:12:3".
		/// </summary>
		public static IDVariant GetDocID(IDDocument Doc)
		{
			DOMDObj md = Doc.GetMD();
			while (md != null)
			{
				if (md.DocIDIdx > 0)
				{
					return Doc.GetPropByIndex(md.DocIDIdx);
				}
				md = md.BaseMD;
			}
			md = Doc.GetMD();
			StringBuilder r = new StringBuilder(Doc.TypeName());
			for (int i = 1; i <= md.GetNumProp() ; i++)
			{
				if (md.GetProp(i).PK)
				{
					r.Append(":");
					r.Append(Doc.GetPropByIndex(i));
				}
			}
			return new IDVariant(r.ToString());
		}

		/// <summary>
		/// Gives every metadata level that has a DocID a fresh ID and, for domain services in a web
		/// entry point, the company and domain of the current role.
		/// </summary>
		public static void Init(IDDocument Doc)
		{
			IWebEntryPoint wep = null;
			if (Doc.GetMainFrm() is IWebEntryPoint)
			{
				wep = (IWebEntryPoint)Doc.GetMainFrm();
			}
			DOMDObj md = Doc.GetMD();
			while (md != null)
			{
				if (md.DocIDIdx > 0)
				{
					Doc.SetPropDirect(md.DocIDIdx, GetNewDocID());
				}
				if ((md.Services & SERV_DOMAIN) != 0 && wep != null)
				{
                    int idxcomp = Doc.GetPropertyIndex("DO_COMPANY", false, true);
                    int idxdom = Doc.GetPropertyIndex("DO_DOMAIN", false, true);
					if (idxcomp < 1 || idxdom < 1)
					{
						// Domain services need both DO_COMPANY and DO_DOMAIN properties; missing
						// either one aborts initialization.
						throw new Exception("ERR " + DOERR_BADDOM + ": Cannot find domain properties");
					}
					Doc.SetPropDirect(idxcomp, new IDVariant(wep.getRolObj().glbCompanyID));
					Doc.SetPropDirect(idxdom, new IDVariant(wep.getRolObj().glbDomainID));
				}
				md = md.BaseMD;
			}
			// SetOriginal runs after the defaults are set, so they count as the baseline; the
			// document is then flagged as inserted before the OnInit hook runs.
			Doc.SetOriginal();
			Doc.set_Inserted(true);
			Doc.OnInit();
		}

		/// <summary>
		/// Links every child collection to this document with its 1-based index, visibility from
		/// metadata and MaxRows 0, then resets every property to an empty variant.
		/// </summary>
		public static void Initialize(IDDocument Doc)
		{
			DOMDObj md = Doc.GetMD();
			for (int i = 1; i <= md.GetNumColl() ; i++)
			{
				IDCollection coll = Doc.GetCollByIndex(i);
				coll.set_Parent(Doc);
				coll.Index = i;
				coll.set_Visible(md.GetColl(i).Visible);
				coll.MaxRows = 0;
			}
			for (int i = 1; i <= md.GetNumProp() ; i++)
			{
				Doc.SetPropDirect(i, new IDVariant());
			}
		}

		/// <summary>
		/// Releases the document's locks with level 9999; any exception is discarded so termination
		/// always completes.
		/// </summary>
		public static void Terminate(IDDocument Doc)
		{
			try
			{
				ReleaseLock(Doc, 9999);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Starts from the auto-lookup description; the standard type prefixes the object's UIName,
		/// and the form type also wraps the description in a span with class DO. OnGetName can
		/// replace the result.
		/// </summary>
		public static String GetName(IDDocument Doc, int NameType, IDCollection CallerCollection, int FormIndex, int FrameIndex)
		{
			IDVariant name = new IDVariant();
			name = GetAutoLookupDescription(Doc);
			if (NameType == IDDocument.NAME_TYPE_STANDARD) //Standard name 
			{
				DOMDObj md = Doc.GetMD();
				name.set(new IDVariant(md.UIName + " " + name));
			}
			if (NameType == IDDocument.NAME_TYPE_FORM) //Standard name with concept formatting
			{
				DOMDObj md = Doc.GetMD();
				name.set(new IDVariant(md.UIName + " <span class=\"DO\">" + name + "</span>"));
			}
			Doc.OnGetName(name, new IDVariant(NameType), CallerCollection, new IDVariant(FormIndex), new IDVariant(FrameIndex));
			return name.stringValue();
		}

		public static String GetTooltip(IDDocument Doc, int TipType, IDCollection CallerCollection, int FormIndex, int FrameIndex)
		{
			IDVariant tip = new IDVariant();
			Doc.OnGetTooltip(tip, new IDVariant(TipType), CallerCollection, new IDVariant(FormIndex), new IDVariant(FrameIndex));
			return tip.stringValue();
		}

		public static String GetIcon(IDDocument Doc, int IconType, IDCollection CallerCollection, int FormIndex, int FrameIndex)
		{
			DOMDObj md = Doc.GetMD();
			IDVariant val = new IDVariant(md.ObjIcon);
			Doc.OnGetIcon(val, new IDVariant(IconType), CallerCollection, new IDVariant(FormIndex), new IDVariant(FrameIndex));
			return val.stringValue();
		}

		/// <summary>
		/// True if any visible collection has documents, or may have some not yet loaded (document
		/// not newly inserted and collection not loaded). OnMayHaveChildren can override.
		/// </summary>
		public static bool MayHaveChildren(IDDocument Doc)
		{
			IDVariant mayHave = new IDVariant();
			DOMDObj md = Doc.GetMD();
			for (int i = 1; i <= md.GetNumColl() ; i++)
			{
				IDCollection coll = Doc.GetCollByIndex(i);
				if (coll.Count() > 0 || (!Doc.Inserted() && !coll.Loaded()))
				{
					if (coll.Visible())
					{
						mayHave.set(true);
						break;
					}
				}
			}
			Doc.OnMayHaveChildren(mayHave);
			return mayHave.isTrue();
		}

		/// <summary>
		/// With MasterDoc, a new document is created, copied to ChildLevel, and added to ParentColl
		/// right after the original; from then on Doc is the copy and doc2 the original. Without
		/// MasterDoc, Doc itself is changed in place and doc2 stays null.
		/// </summary>
		public static IDDocument Duplicate(IDDocument Doc, int ChildLevel, IDCollection ParentColl, bool MasterDoc, bool flAddCopy)
		{
			DOMDObj md = Doc.GetMD();
			IDDocument doc2 = null;
			if (MasterDoc)
			{
				IDDocument newdoc = Doc.CreateDocument(md.ObjTag);
				newdoc.SetMainFrm(Doc.GetMainFrm(), Doc.GetIMDB());
				CopyFrom(newdoc, Doc, ChildLevel);
				if (ParentColl != null)
				{
					try
					{
						ParentColl.Add(newdoc, Doc);
					}
					catch (Exception)
					{
					}
					if (Doc.Parent() != null)
					{
						Doc.Parent().ReconnectChildren(9999);
					}
				}
				doc2 = Doc;
				Doc = newdoc;
				if (flAddCopy)
				{
					/* Aggiungi le parole "(copia)" alla colonna del padre scelta come "colonna con id sufficientemente lunga" */
					int iDescribeRow = -1;
					int imax = -1;
					for (int i = 1; i <= md.GetNumProp() ; i++)
					{
						if (md.GetProp(i).DescribeRow)
						{
							if (md.GetProp(i).MaxLength > imax)
								if (md.GetProp(i).MaxLength >= Doc.GetPropByIndex(i).stringValue().Length + 8)
								{
									iDescribeRow = i;
									imax = md.GetProp(i).MaxLength;
								}
						}
					}
					if (iDescribeRow > 0)
						Doc.SetPropByIndex(iDescribeRow, IDL.Add(Doc.GetPropByIndex(iDescribeRow), new IDVariant(" (copia)")));
				}
			}
			// The copy is flagged as inserted and every metadata level's DocID is regenerated, so
			// it is never saved over the original.
			Doc.set_Inserted(true);
			while (md != null)
			{
				if (md.DocIDIdx > 0)
				{
					Doc.SetPropByIndex(md.DocIDIdx, GetNewDocID());
				}
				md = md.BaseMD;
			}
			md = Doc.GetMD();
			Doc.OnDuplicate(doc2);
			for (int i = 1; i <= md.GetNumColl() ; i++)
			{
				DOMDColl mdChildColl = md.GetColl(i);
				IDCollection collChildColl = Doc.GetCollByIndex(i);
				// Children, already copied by CopyFrom, are processed in place with one level
				// less, so they also become inserted with new IDs.
				for(IEnumerator e = collChildColl.GetCollection().GetEnumerator(); e.MoveNext();)
				{
					IDDocument childDoc = (IDDocument) e.Current;
					if (ChildLevel > 0)
					{
						Duplicate(childDoc, ChildLevel - 1, null, false, false);
					}
				}
			}
			return Doc;
		}

		public static void LoadChildren(IDDocument Doc, IDCollection coll)
		{
			LoadChildren(Doc, coll, "", 9999);
		}

		public static void LoadChildren(IDDocument Doc, IDCollection coll, String ChildrenType)
		{
			LoadChildren(Doc, coll, ChildrenType, 9999);
		}

		/// <summary>
		/// Adds Doc to coll when ChildrenType is empty or equal to its type name, then recurses
		/// through every child collection while ChildLevel is above 0. Errors from Add are ignored.
		/// </summary>
		public static void LoadChildren(IDDocument Doc, IDCollection coll, String ChildrenType, int ChildLevel)
		{
			DOMDObj md=null;
			if (ChildrenType.Length == 0 || ChildrenType.Equals(Doc.TypeName()))
			{
				try
				{
					coll.Add(Doc, (IDDocument)null, true, false);
				}
				catch (Exception)
				{
				}
			}
			if (ChildLevel > 0)
			{
				md = Doc.GetMD();
				for (int i = 1; i <= md.GetNumColl() ; i++)
				{
					Doc.GetCollByIndex(i).LoadChildren(coll, ChildrenType, ChildLevel - 1);
				}
			}
		}

		public static IDDocument StandardDrop(IDDocument SrcDoc, IDDocument DestDoc, bool ShiftKey, bool AltKey, bool ControlKey)
		{
			// Dropping a document onto one of its own descendants would create a cycle, so nothing
			// is done.
			if (DestDoc.IsChildOf(SrcDoc))
			{
				// Circular reference
				return null;
			}
			bool destDocAccepts = CanAdopt(DestDoc, SrcDoc) != null;
			bool destParentAccepts = false;
			IDDocument afterThis = null;
			if (DestDoc.Parent() != null)
			{
				destParentAccepts = CanAdopt(DestDoc.Parent(), SrcDoc) != null;
			}
			if (!destDocAccepts && !destParentAccepts)
			{
				// Cannot be dropped here
				return null;
			}
			IDDocument destination;
			// The parent receives the document, placed right after DestDoc, when Shift is held or
			// when DestDoc itself cannot adopt it; otherwise DestDoc adopts it.
			if (destParentAccepts && (ShiftKey || !destDocAccepts))
			{
				/* Drop in the current paren, just after Doc */
				destination = DestDoc.Parent();
				afterThis = DestDoc;
			}
			else
			{
				/* Adopt the new child of the current document */
				destination = DestDoc;
			}
			IDDocument actSrcDoc;
			// With Control the source is copied and the copy is dropped, leaving the original in
			// place.
			if(ControlKey)
			{
				actSrcDoc = SrcDoc.Duplicate();
			}
			else
			{
				actSrcDoc = SrcDoc;
			}
			IDCollection destColl = CanAdopt(destination, actSrcDoc);
			if(destColl != null)
			{
				try
				{
					destColl.Add(actSrcDoc, afterThis, (afterThis == null));
				}
				catch(Exception)
				{
				}
			}
			// The dropped document is returned even if no collection accepted it or Add failed.
			return actSrcDoc;
		}

		/// <summary>
		/// Returns the first child collection whose ChildrenName equals the new child's type name,
		/// or null.
		/// </summary>
		public static IDCollection CanAdopt(IDDocument Doc, IDDocument NewChild)
		{
			DOMDObj md = Doc.GetMD();
			for (int i = 1; i <= md.GetNumColl() ; i++)
			{
				DOMDColl mdChildColl = md.GetColl(i);
				if (mdChildColl.ChildrenName.Equals(NewChild.TypeName()))
				{
					return Doc.GetCollByIndex(i);
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the 1-based index of the first property matching Name. GUID is always compared;
		/// the other keys are compared only if their flags are set, checked in this order. Returns
		/// 0 when nothing matches.
		/// </summary>
		public static int GetPropertyIndex(IDDocument Doc, String Name, bool ByName, bool ByConcept, bool ByDBCode, bool ByCode, bool ByIOTCode)
		{
			DOMDObj md = Doc.GetMD();
			for (int i = 1; i <= md.GetNumProp() ; i++)
			{
				DOMDProp mdProp = md.GetProp(i);
				if (Name.Equals(mdProp.GUID))
				{
					return i;
				}
				if (ByName && Name.Equals(mdProp.Name))
				{
					return i;
				}
				if (ByConcept && Name.Equals(mdProp.Concept))
				{
					return i;
				}
				if (ByCode && Name.Equals(mdProp.ObjTag))
				{
					return i;
				}
				if (ByDBCode && Name.Equals(mdProp.DBCode))
				{
					return i;
				}
				if(ByIOTCode && Name.Equals(mdProp.IOTCode))
				{
					return i;
				}
				// With the extended-property service, the property's extended schema entry is
				// checked too; a failed lookup is logged and the base match result stands.
				if (mdProp.ExtPropIdx > 0 && (md.Services & DOMDObj.SERV_EXTPROP) != 0)
				{
					try
					{
						mdProp = Doc.GetExtProp(mdProp.ExtPropIdx);
					}
					catch(Exception e)
					{
						if (GetDTT(Doc) != null) GetDTT(Doc).AddException("", "DO.GetPropertyIndex", Doc.TypeName() + ": Exception while getting the extended property schema for property " + mdProp.ExtPropIdx, e);
					}
					if(mdProp != null)
					{
						if (Name.Equals(mdProp.GUID))
						{
							return i;
						}
						if (ByName && Name.Equals(mdProp.Name))
						{
							return i;
						}
						if (ByConcept && Name.Equals(mdProp.Concept))
						{
							return i;
						}
						if (ByCode && Name.Equals(mdProp.ObjTag))
						{
							return i;
						}
						if (ByDBCode && Name.Equals(mdProp.DBCode))
						{
							return i;
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns null when there is no extended schema or the index is outside 1..property count.
		/// </summary>
		public static DOMDProp GetExtProp(IDDocument Doc, int ExtPropIdx)
		{
			DOMDObj extMD = Doc.GetExtSchema();
			if (extMD != null && ExtPropIdx > 0 && ExtPropIdx <= extMD.GetNumProp())
			{
				return extMD.GetProp(ExtPropIdx);
			}
			return null;
		}

		/// <summary>
		/// The schema name defaults to the object's ObjTag, and GetSchemaName may change it. Each
		/// name is loaded once per cache, and a null result is cached too, so it is not loaded
		/// again.
		/// </summary>
		public static DOMDObj GetExtSchema(IDDocument Doc)
		{
			DOMDObj md = Doc.GetMD();
			IDVariant schemaName = new IDVariant(md.ObjTag);
			Doc.GetSchemaName(schemaName);
			DOMDObj extMD = null;
			String key = schemaName.stringValue();
            Hashtable extSchemaCache = Doc.GetSchemaCache();
			if (extSchemaCache.ContainsKey(key))
			{
				extMD = (DOMDObj) extSchemaCache[key];
			}
			else
			{
				extMD = LoadSchema(Doc, schemaName);
				extSchemaCache[key] = extMD;
			}
			return extMD;
		}
    }
}
