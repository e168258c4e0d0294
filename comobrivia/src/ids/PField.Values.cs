using System;
using System.Text.RegularExpressions;

using com.obrivia.doc;


namespace com.obrivia.ids {
///<summary>
///PField:
///Field.
///</summary>
public sealed partial class PField {
	#region Methods Definition

	///<summary>
	///method ProcessRowChange of class PField:
	///Applies the value received from the client to the specified row.
	///If the field belongs to a lookup panel the lookup commands (NULL, MORE, PREC
	///and the selected row ids) are handled.
	///In QBE status it detects if the value contains multiple criteria.
	///The change is traced and, for unbound fields, written through the handler.
	///The method returns true if the value has been changed.
	///</summary>
	///<param name="w">
	///<code>WebEntryPoint</code> instance it belongs to.
	///</param>
	///<param name="s">
	///Value to be inserted.
	///</param>
	///<param name="i">
	///Row to which to add the value.
	///</param>
	///<returns>
	///boolean value: true if it succeds.
	///</returns>
	internal bool ProcessRowChange(WebEntryPoint w, string s, int i) {
		// Blank strings for TextBoxes are trimmed ..
		if (DataType==5 && s.Trim().Length==0) { s = s.Trim(); }

		bool flChanged = false;
		string OrgS = s;

		// flbs records whether the value arrived empty, before the asterisk mask below can blank
		// it, so a value the user really cleared can still be told apart from one that only held
		// mask characters.
		bool flbs = (s.Length==0);
		if (Parent.Status()==1) {
			if (flbs || (s[0]=='=' && !HasConcept("DO_ID"))) {
				iMultiCriteria = false;
			} else {
				iMultiCriteria = (s.IndexOf(GetQBESep())>0);
			}
		}
		// Both flag bits 8388608 and 4096 must be set together to block the change; with only one
		// of them, or when the main form uses RD3, the value is processed as long as the row is
		// enabled.
		if (IsEnabled(i) && ((Flags&(8388608 | 4096))!=(8388608 | 4096)
			|| Parent.MainFrm.ParamsObj().UseRD3)) {

			bool flEmpty;
			flEmpty = ((Parent.VS.Flags(GetVisualStyle(i)) & 65536)!=0);
			// When the visual style has flag 65536, a value made only of '*' characters is treated
			// as empty, so a masked placeholder sent back unchanged never overwrites the stored
			// value. An empty string also passes the loop and stays empty.
			if (flEmpty) {
				bool flAst = true;
				for (int k = 0; k<s.Length && flAst!=false; k++) {
					if (s[k]!='*') { flAst = false; }
				}
				if (flAst) { s = ""; }
			}

			// Evaluate to accept this change
			if (IdxPanel>0 && Parent.Queries[IdxPanel].LKEParams!=null
				&& s.Length>3 && s.Substring(0,3).Equals("LKE")) {
				// It's a RD3 Linked Query
				Values[i].RDField = true;
				// The "LKE" prefix is stripped here and put back before the split below, so every
				// entry of a multi-row selection such as "LKE12;LKE15" keeps its own prefix.
				s = s.Substring(3);
				if (s.Equals("NULL") == true) {
					// close the lookup
					IDCachedRowSet o = Values[i].GetLkeRS();
					if (o != null) {
						flChanged = Parent.bQueries(IdxPanel).GetLKERow(-1,i,true,o,-1);
						Values[i].SetLkeRS(null);
						if (!flChanged) {
							Values[i].SetValue(Values[i].OrgValue);
							Values[i].RD3Change(0);
						}
					}
					// Setting s to null after a lookup command skips the regular change path
					// further down, so the command text is never stored as the field value.
					s = null;
				} else if (s.Equals("MORE") == true) {
					// Reopen the query
					Activate(i);
					Values[i].SetLkeRS(null);
					Values[i].RD3Change(0);
					s = null;
				} else if (s.Equals("PREC") == true) {
					// reset value and reopen old query
					Values[i].SetValue(Values[i].OrgValue);
					Values[i].RD3Change(0);
					Values[i].SetLkeRS(null);
					s = null;
				} else {
					// it's a lookup of kind LKEn where n is the rowid
					string[] arr = ("LKE"+s).Split(';');

					// Entries are handled in order and k is passed to GetLKERow as the position in
					// the selection. The first entry without the "LKE" prefix refreshes the lookup
					// and stops the loop.
					for (int k=0; k<arr.Length; k++) {
						s = arr[k];
						if (!s.StartsWith("LKE")) {
							Parent.Queries[IdxPanel].UpdateLookup(0,w);
							break;
						}
						try {
							// An id that is not a number throws FormatException, which is
							// swallowed. That entry is skipped, and if it is the last one, s keeps
							// its text and falls through to the regular change below.
							int RowID = int.Parse(s.Substring(3));
						
							// Zero or negative ids do not select a row and leave s unchanged.
							if (RowID>0) {
								IDCachedRowSet o = Values[i].GetLkeRS();
								if (o != null) {
									flChanged  = Parent.Queries[IdxPanel].GetLKERow(RowID, i, false, o, k);
									if (!flChanged) {
										Values[i].SetValue(Values[i].OrgValue);
										Values[i].RD3Change(0);
									}
								}
								s = null;
							}
						} catch (FormatException) { }
					}
					// The cached lookup row set is released once every entry has been applied,
					// whether or not any row matched.
					Values[i].SetLkeRS(null);
				}
			}

			// regular change
			if (s != null) {
				// A field whose empty-mask flag is set skips an empty value unless the client
				// really sent an empty string. This keeps a blanked "***" from clearing the value,
				// while an explicit clear still goes through.
				bool flCheck = (!flEmpty || (s.Length>0) || flbs);
				if (flCheck) {
					// Modified is read before the change so the trace below fires only on the
					// first edit of the value, not on every later request.
					bool b = Values[i].Modified;
					if (CtrlType(i)==4) {
						// Configurazione per compatibilita' con Netscape 4
						bool flWaNS = (((Parent.MainFrm.BrowserInfo(false)==1) && (Parent.MainFrm.BrowserInfo(true) < 10)) || 
								((Parent.MainFrm.BrowserInfo(false)==3) && (Parent.MainFrm.BrowserInfo(true) < 6)));
						// In QBE status, "---" or an empty value from the listed older browsers
						// clears the checkbox to a null criterion instead of setting a check
						// value.
						if (Parent.Status()==1 && (s.Equals("---") || (s.Length==0 && flWaNS))) {
							flChanged = Values[i].SetNewValue(new IDVariant());
						} else if (Parent.Status()!=2 || s.Length!=0 || !IDL.IsNull(Values[i].Value)) {
							flChanged = Values[i].SetCheck(s,!(Parent.Status()==1));
						}
					} else {
						// Autolookup fields resolve typed text through the lookup, except in QBE
						// status with several criteria, where the raw text is kept as a query
						// expression.
						if ((Flags&8388608) > 0 && (Parent.Status()!=1 || iMultiCriteria==false)) {
							flChanged = Values[i].SetNewAutoLookupValue(s);
						} else {
							flChanged = Values[i].SetNewText(s,!(Parent.Status()==1));
						}
					}
					if (!b && IdxPanel==0 && !Values[i].Value.Equals(Values[i].LastValue)) {
						bool flTrace = true;
						// Two string values that differ only in leading or trailing blanks are not
						// traced as a change.
						if (Values[i].Value.Type==5 && Values[i].LastValue.Type==5) {
							if (Values[i].Value.stringValue().Trim().Equals(Values[i].LastValue.stringValue().Trim())) {
								flTrace = false;
							}
						}
						// A checkbox going from a null value to 0 is not traced, because rendering
						// an unset checkbox already produces that value.
						if (ValueList.Count>0 && CtrlType(i)==4 && Values[i].LastValue.Type==0
							&& Values[i].Value.intValue()==0) { flTrace = false; }
						if (flTrace) {
							w.DTTObj.AddMsg(3, "", 104,
								"PField.ProcessRequest", "Row "+(Parent.AttR+1)+" Field "+Parent.GetDTTCaption()+"."+GetDTTCaption()
								+": value changed from "+ Glb.HTMLEncode(Values[i].LastValue.ToString(),true,false)
								+" to "+Glb.HTMLEncode(Values[i].Value.ToString(),true,false)
								+" for row "+(i+1) + (Unbound?" (UNBOUND)":"")
								);
							w.DTTObj.SetRequestName("Panel Modified","Panel "+Parent.GetDTTCaption()+" modified"
								,30);
							w.DTTObj.AddTestItem(iGuid,40,"Field "+GetDTTCaption()+ " value changed"
								,OrgS,i);
							if ((Flags & 8388608) > 0) {
								// The value source query is looked up only to build the help text
								// and is cleared again straight after, so it does not stay set as
								// the activation query.
								if (QueryValueSource==null) {
									for (int x=0; x<Parent.UQueries(); x++) {
										if (Parent.bQueries(x).FieldIndex==Index) {
											QueryValueSource = Parent.bQueries(x);
											break;
										}
									}
								}
								w.DTTObj.AddHelpItem(0,0,0,0,
										"Cambia il valore del campo "+GetDTTCaption()
										+((Tooltip!=null && Tooltip.Length>0)?(" ("+Tooltip+")"):"")+" sulla la riga "+(i+1)
										+" in "+QueryValueSource.GetValueSourceValue(Values[i].Value)
										);
								QueryValueSource = null;
							} else if (ValueList.Count>0 && Values[i].ValueListIndexes.Length>0) {
								if (CtrlType(i)==4) {
									w.DTTObj.AddHelpItem(0,0,0,0,
										((Values[i].ValueListIndexes[0]==ValueList[0])?"Attiva":"Disattiva")
										+" il checkbox nel campo "+GetDTTCaption()
										+((Tooltip!=null && Tooltip.Length>0)?(" ("+Tooltip+")"):"")+" sulla la riga "+(i+1));
								} else {
									w.DTTObj.AddHelpItem(0,0,0,0,
										"Cambia il valore del campo "+GetDTTCaption()
										+((Tooltip!=null && Tooltip.Length>0)?(" ("+Tooltip+")"):"")
										+" sulla la riga "+(i+1)+" in "+Values[i].GetComboName());
								}
							} else {
								w.DTTObj.AddHelpItem(0,0,0,0,
										"Cambia il valore del campo "+GetDTTCaption()
										+((Tooltip!=null && Tooltip.Length>0)?(" ("+Tooltip+")"):"")+" sulla la riga "+(i+1)+" in "+Values[i].Text);
							}
						}
					}
					// Unbound values are written through the handler only outside QBE status,
					// because QBE values are criteria, not data.
					if (Unbound && Values[i].Modified && Parent.Status()!=1) {
						Parent.Queries[0].WriteUnboundValue(i,this);
					}
					// When the field does not cause validation, the change is accepted at once:
					// Modified is cleared and the method reports no change, so no validation round
					// runs for it.
					if (!CauseValidation && Values[i].Modified && Parent.Status()!=1) {
						Values[i].LastRDText = GetRD2Text(i);
						Values[i].Modified = false;
						flChanged = false;
					}
					
					// Lookup-panel fields pass each change to their lookup query straight away and
					// report no change to the caller. The change has already been handled here.
					if (IdxPanel>0) {
						if (flChanged) {
							Parent.Queries[IdxPanel].AddLKERow(i);
							Values[i].LastRDText = GetRD2Text(i);
							Values[i].Modified = false;
							flChanged = false;
						}
					}
				}
			}
		}
		// Only a change that is still pending selects the row and records the text last sent to
		// the client.
		if (flChanged) {
			Parent.SetRDRowSel(i,true);
			Values[i].LastRDText = GetRD2Text(i);
		}
		return flChanged;
	}

	///<summary>
	///method ClearBuffer of class PField:
	///Clears the buffer of the values.
	///</summary>
	///<param name="flLKE">
	///Flag passed to the Clear method of each value.
	///</param>
	internal void ClearBuffer(bool flLKE) {
		// ValidatingRow is pointed at each row while it is cleared, so code called from Clear sees
		// that row, and it is restored at the end even when there are no rows.
		int i, tmpRow = Parent.ValidatingRow;
		for (i=0; i<Values.Length; i++) {
			Parent.ValidatingRow = i;
			Values[i].Clear(flLKE);
		}
		Parent.ValidatingRow = tmpRow;
	}
	
	///<summary>
	///method SetBuffer of class PField:
	///Sets the value of the field from the passed ColumnSet.
	///</summary>
	///<param name="riga">
	///Index of the row to update.
	///</param>
	///<param name="RS">
	///ColumnSet to bring the data from.
	///</param>
	///<param name="q">
	///PQuery object it belongs to.
	///</param>
	internal void SetBuffer(int riga, IDCachedRowSet RS, PQuery q) {
		// The first call gives GetRSIdx the row set so it can find and cache the column. Later
		// calls pass null and read the cached index.
		GetRSIdx(RS);
		if (DataType == 10) {
			Values[riga].SetValue(new IDVariant(q.GetBlobFromCache(Index,GetRSIdx(null),MaxAutoShowSize)));
			Values[riga].SetOriginal();
		} else {
			// A value that cannot be read or converted is ignored, and the row keeps its previous
			// value.
			try {
				Values[riga].SetValue(Glb.GetTD(RS.Get(GetRSIdx(null)), Transformation, TrFormat, TrOffset, MaxLength));
			} catch (Exception) { }
			// MaxLength only grows, never shrinks. For numeric types, a leading minus and the
			// decimal point are not counted: "-123.45" has 7 characters but counts as 5.
			if (Values[riga].Text.Length > MaxLength) {
				if (Glb.ClassDT(DataType)==1) {
					int newlength = Values[riga].Text.Length;
					if (Values[riga].Text.Substring(0,1).Equals("-")) { newlength--; }
					if (Values[riga].Text.IndexOf(".") != -1) { newlength--; }
					if (newlength > MaxLength) {
						MaxLength = newlength;
						RD3Change(13);
					}
				}  else {
					MaxLength = Values[riga].Text.Length;
					RD3Change(13);
				}
			}
			Values[riga].SetOriginal();
		}
		// Decimal values are rounded to the field scale after loading, so with vScale 2, 1.005 is
		// stored rounded to two decimals. The value stays marked as original, so rounding alone
		// does not set Modified.
		if (Values[riga].Value.Type == 4 && vScale>0) {
			Values[riga].Value.Value = (decimal)Decimal.Round((decimal)Values[riga].Value.Value,vScale);
		}
	}
	
	///<summary>
	///method SetIMDBBuffer of class PField:
	///Sets the value of the field from the queried table in the IMDB.
	///</summary>
	///<param name="riga">
	///Index of the row to update.
	///</param>
	///<param name="IMDBDataSource">
	///Index of the DataSource in the IMDB to bring the data from.
	///</param>
	///<param name="q">
	///PQuery object it belongs to.
	///</param>
	internal void SetIMDBBuffer(int riga, int IMDBDataSource, PQuery q) {
		GetRSIMDBIdx(IMDBDataSource);
		if (DataType == 10) {
			Values[riga].SetValue(new IDVariant(q.GetBlobFromCache(Index,GetRSIdx(null),MaxAutoShowSize)));
			Values[riga].SetOriginal();
			// Blob values return early, so MaxLength is never widened for them.
			return;
		} else {
			Values[riga].SetValue(Parent.IMDB.Value(IMDBDataSource,GetRSIdx(null),10));
			Values[riga].SetOriginal();
		}
		if (Values[riga].Text.Length > MaxLength) {
			if (Glb.ClassDT(DataType)==1) {
				int newlength = Values[riga].Text.Length;
				if (Values[riga].Text.Substring(0,1).Equals("-")) { newlength--; }
				if (Values[riga].Text.IndexOf(".") != -1) { newlength--; }
				if (newlength > MaxLength) {
					MaxLength = newlength;
					RD3Change(13);
				}
			}  else {
				MaxLength = Values[riga].Text.Length;
				RD3Change(13);
			}
		}
	}
	
	///<overload>
	/// Sets the value of the field from the current document.
	///</overload>
	///<param name="riga">
	///Index of the row to update.
	///</param>
	///<param name="Document">
	///Document to bring the data from.
	///</param>
	///<param name="q">
	///PQuery object it belongs to.
	///</param>
	public void SetDOBuffer(int riga, IDDocument Document, PQuery q) {
		SetDOBuffer(riga,Document,q,-1);
	}
	
	///<param name="giro">
	///If greater than zero the value is appended to the current text
	///using the combo name separator.
	///</param>
	public void SetDOBuffer(int riga, IDDocument Document, PQuery q, int giro) {
		// GetDOIdx can change DataType to the named property's type, so it has to run before the
		// blob test below.
		int idx = GetDOIdx(Document);
		IDVariant v= null;
		if (DataType == 10) {
			Values[riga].SetValue(new IDVariant(q.GetBlobFromCache(Index,GetRSIdx(null),MaxAutoShowSize)));
			Values[riga].RD3Change(0);
			Values[riga].SetOriginal();
			return;
		}
		// An index below 1 means the document has no plain property with this code. The value then
		// comes from a named property, or else the code itself is used as a constant value.
		if (idx<1) {
			if (IsNamed) {
				v = Document.GetNamedPropertyValue(Code);
			} else {
				v = new IDVariant(Code);
			}
		} else {
			v = Document.GetPropByIndex(idx);
		}
		// With giro above zero, successive calls build one text such as "A" + separator + "B"
		// instead of replacing the value.
		if (giro>0) {
			v = new IDVariant(Values[riga].Text+Parent.MainFrm.ComboNameSep+v.stringValue());
			}
		Values[riga].SetValue(v);
		Values[riga].SetOriginal();
		if (Values[riga].Text.Length > MaxLength) {
			if (Glb.ClassDT(DataType)==1) {
				int newlength = Values[riga].Text.Length;
				if (Values[riga].Text.Substring(0,1).Equals("-")) { newlength--; }
				if (Values[riga].Text.IndexOf(".") != -1) { newlength--; }
				if (newlength > MaxLength) {
					MaxLength = newlength;
					RD3Change(13);
				}
			}  else {
				MaxLength = Values[riga].Text.Length;
				RD3Change(13);
			}
		}
	}
	
	///<summary>
	///method GetRSIdx of class PField:
	///Returns the column index if it has already found it else
	///finds it and stores it for subsequent calls.
	///It also marks the column in the columnset according to the Unbound flag.
	///</summary>
	internal int GetRSIdx(IDCachedRowSet RS) {
		string nm;
		// For transformations 3 and 6 the column name is taken from TrFormat, not from the field
		// code.
		if (Transformation == 3 || Transformation == 6) {
			nm = TrFormat;
		} else {
			nm = Code;
		}
		// The exact name is tried first, then the upper-case name. A lookup that fails or throws
		// leaves RSIdx at -1, so the search is tried again on the next call that passes a row set.
		if (RS != null && RSIdx == -1) {
			try { RSIdx = RS.findColumn(nm); } catch (Exception) { }
		}
		if (RS != null && RSIdx == -1) {
			try { RSIdx = RS.findColumn(nm.ToUpper()); } catch (Exception) { }
		}
		if (RS != null && RSIdx!=-1) {
			RS.setColUnbound(RSIdx,Unbound);
		}
		return RSIdx;
	}

	///<summary>
	///method GetRSIMDBIdx of class PField:
	///Returns the column index of the IMDB if it has already found it else
	///finds it and stores it for subsequent calls.
	///</summary>
	internal int GetRSIMDBIdx(int IMDBDataSource) {
		// RSIdx is shared with the record-set and document lookups. Once any of them has set it,
		// that value is returned here without a new search.
		if (RSIdx == -1) {
			RSIdx = Parent.IMDB.FldByCode(IMDBDataSource,Code);
		}
		return RSIdx;
	}

	///<summary>
	///method bValues of class PField:
	///Returns the PValue instance at index i.
	///</summary>
	internal PValue bValues(int i) { return Values[i]; }

	///<summary>
	///method UValues of class PField:
	///Returns the length of the Values collection.
	///</summary>
	internal int UValues() { return Values.Length; }
	
	///<summary>
	///method GetIMDBIdx of class PField:
	///Returns the column index if it has already found it else
	///finds it using the master table in the IMDB and stores it for subsequent calls.
	///</summary>
	internal int GetIMDBIdx() {
		// -2 means "not computed yet" and -1 means "no master table or column", so a failed search
		// is cached and not repeated.
		if (ImdbIdx==-2) {
			if (Parent.MstTblIndex > -1) {
				ImdbIdx = Parent.IMDB.FldByCode(Parent.MstTblIndex, Code);
			} else {
				ImdbIdx = -1;
			}
		}
		return ImdbIdx;
	}
	
	///<summary>
	///method GetDOIdx of class PField:
	///Returns the index of the value in the document. If the property is not found
	///it looks for a named property and updates the field definition with it.
	///</summary>
	///<param name="Document">
	///Document instance to search for the property definition.
	///</param>
	public int GetDOIdx(IDDocument Document) {
		// Once a property index is found it is cached in RSIdx and the named-property metadata is
		// not read again.
		if (RSIdx==-1) { // fld does not exist
			if (Document!=null) {
				RSIdx = Document.GetPropIndex(Code);
				if (RSIdx<1) {
					RSIdx = Document.GetPropertyIndex(Code);
				}
				if (RSIdx<1) { // prop is a custom property
					DOMDProp d = Document.GetNamedPropertyDefinition(Code);
					// A named property with DataType 0 counts as not found. The field definition
					// is left as it is and the index stays below 1.
					if (d.DataType != 0) {
						IsNamed = true;
						DataType = d.DataType;
						RD3Change(12);
						if (d.MaxLength!=0) {
							MaxLength = d.MaxLength;
							vScale = d.vScale;
							RD3Change(13);
							RD3Change(47);
						}
						if (d.UIName != null && d.UIName.Length > 0) {
							Header = d.UIName;
							AbbrHeaderForm = d.UIName;
							AbbrHeaderList = d.UIName;
							RD3Change(8);
							RD3Change(28);
							RD3Change(16);
						}
					}
				}
			}
		}
		return RSIdx;
	}
	
	///<summary>
	///method UpdateField of class PField:
	///Updates the field with the value of the metadata.
	///</summary>
	internal bool UpdateField() {
		return UpdateField((IDVariant)null);
	}
	
	///<summary>
	///method UpdateField of class PField:
	///Updates the field with the specified new value.
	///</summary>
	///<param name="NewValue">
	///IDVariant instance to use to update the value at row Parent.AttR.
	///</param>
	internal bool UpdateField(IDVariant NewValue) {
		return UpdateField(NewValue,Parent.AttR);
	}
	
	///<summary>
	///method UpdateField of class PField:
	///Updates the field with the value of the metadata at specified row.
	///</summary>
	///<param name="r">
	///Row index to update.
	///</param>
	internal bool UpdateField(int r) {
		return UpdateField(null,r);
	}
	
	///<overload>
	///<summary>
	///method UpdateField of class PField:
	///Sets the value to the specified value at specified row.
	///If the field is an autolookup it updates the lookup too.
	///If the new value is different from the current one it traces the change.
	///If the field is unbound it will write the value of the field using the handler.
	///It returns true if the value is changed.
	///</summary>
	///<param name="NewValue">
	///New value to put in the field.
	///</param>
	///<param name="AttR">
	///Row index to update.
	///</param>
	///</overload>
	public bool UpdateField(IDVariant NewValue, int AttR) {
		// A row outside the range of the value buffer is ignored and reported as no change.
		if (AttR < 0 || AttR >= Values.Length) return false;
		IDVariant Vo;
		if (NewValue == null) {
			// With no explicit value, the value is read from the master table in the IMDB. If that
			// table or column is missing, nothing changes.
			GetIMDBIdx();
			if (ImdbIdx < 0) return false;
			Vo = Parent.IMDB.Value(Parent.MstTblIndex,ImdbIdx, 0);
		} else {
			Vo = NewValue;
		}
		IDVariant Vn = Values[AttR].Value;
		if (!Vo.Equals(Vn)) {
			bool b = Values[AttR].SetNewValue(Vo);
			// For an autolookup field, the lookup query bound to this field is refreshed for that
			// row so the shown description follows the new value.
			if ((Flags & 8388608) != 0) {
				for (int x=0; x<Parent.UQueries(); x++) {
					if (Parent.bQueries(x).FieldIndex==Index) {
						Parent.bQueries(x).UpdateLookup(AttR,Parent.MainFrm);
						break;
					}
				}
			}
			if (Parent.MainFrm!=null) {
				Parent.MainFrm.DTTObj.AddMsg(3,"",103
					,"PField.UpdateField","Row "+(AttR+1)+" Field "+Parent.GetDTTCaption()+"."+GetDTTCaption()
					+": value changed from "+Vn.ToString()
					+" to "+Vo.ToString());
			}
			// Same write-through and immediate-accept rules as in ProcessRowChange, so
			// programmatic changes follow the same rules as user edits.
			if (Unbound && Values[AttR].Modified && Parent.Status()!=1) {
				Parent.Queries[0].WriteUnboundValue(AttR,this);
			}
			if (!CauseValidation && Values[AttR].Modified && Parent.Status()!=1) {
				Values[AttR].Modified = false;
				b = false;
			}
			return (b);
		}
		return false;
	}
	
	///<summary>
	///method DeleteBlob of class PField:
	///Deletes the blob stored at the row AttR in the main table.
	///</summary>
	///<param name="w">
	///WebEntryPoint instance to use for the PBlobCache usage.
	///</param>
	internal void DeleteBlob(WebEntryPoint w) {
		PBlobCache bc = Parent.bQueries(0).GetBlobData(Index,Values[Parent.AttR].Value.intValue());
		if (bc != null) {
			Parent.bQueries(0).DeleteBlob(w,bc);
			Values[Parent.AttR].RD3Change(0);
		}
	}

	///<summary>
	///method ValidateCell of class PField:
	///Validates the specified cell and sets an error if a required value is missing.
	///</summary>
	///<param name="nRow">
	///Index of the row to validate.
	///</param>
	internal void ValidateCell(int nRow) {
		// Cancel is handed to the validation event but not read afterwards.
		IDVariant Cancel = new IDVariant();

		if (IdxPanel!=0) { return; }
		
		// Both flags are read before ClearError resets the error state, so a cell that was in
		// error is validated again even when it was not modified.
		bool flNotV = Values[nRow].NotValidated;
		bool flError = Values[nRow].IsError();
		Values[nRow].ClearError();
		int lastRec = Parent.bQueries(0).RecordCount();
		// cRec is the absolute record number of the row. A value greater than RecordCount means
		// the row is a new, not yet inserted record.
		int cRec = Parent.bQueries(0).GetAttRecNumber() + nRow;

		if (Values[nRow].Modified || flNotV || flError || cRec > lastRec) {
			Parent.FireValidateCell(new IDVariant(Index),
					new IDVariant(Values[nRow].Modified),
					Cancel,
					new IDVariant(Values[nRow].LastModified),new IDVariant(true),
					new IDVariant((cRec > lastRec)));
		}

		// The required-value check skips fields with flag 16384, disabled cells and cells marked
		// as not to be validated.
		if ((Flags & 16384)==0
			&& IDL.IsNull(Values[nRow].Value) && IsEnabled(nRow) && !flNotV) {
			// In document panels, only extended properties are checked here.
			if (!Parent.bQueries(0).IsDO || IsExtended) {
				if (Parent.CanAddErrMsg(nRow,2)) {
					Values[nRow].SetError(Parent.MainFrm.RTCObj.GetConst("A61E8784-7812-44E2-9001-937ED881302F",
						"E' necessario inserire un valore"), 1);
				}
				if (Parent.CanAddErrMsg(nRow)) {
					Parent.Parent.SetMessage(this,3,Values[nRow].GetErrorText(),"","VAL",
						((Parent.NumRows>1)?(nRow+1):0),false);
					// Focus moves to the first failing visible field only while no other message
					// has claimed focus priority.
					if (IsPresent() && IsVisible(nRow) && (Parent.Parent.FocusPriority == 0)) {
						Parent.SetInput(nRow,Index,1,false);
					}
				}
				Parent.MainFrm.DTTObj.AddMsg(2,this.iGuid,181,"PField.ValidateCell",
					"Panel "+Parent.GetDTTCaption()+": error for field "+GetDTTCaption()+" at row "+(nRow+1)+" - "+Values[nRow].GetErrorText());
			}
		}
	}

	///<summary>
	///method GetVisualStyle of class PField:
	///Returns the visual style to apply on the row i.
	///</summary>
	///<param name="nRow">
	///Index of the row to check.
	///</param>
	internal int GetVisualStyle(int nRow) {
		// A row style of -1 means the row has no style of its own and uses the field style.
		if (Values[nRow].VisualStyle==-1) {
			return VisualStyle;
		} else {
			return Values[nRow].VisualStyle;
		}
	}

	///<overload>
	///<summary>
	///method IsVisible of class PField:
	///Tells if the field is visible (its page and group are visible, the field is visible
	///and the row value says it is visible at specified row number).
	///</summary>
	///<param name="nRow">
	///Row index to use to ask the panel.
	///</param>
	///</overload>
	public bool IsVisible(int nRow) {
		return IsVisible(nRow, true);
	}

	internal bool IsVisible(int nRow, bool CheckDP) {
		if ((Page!=-1) && ((Parent.bPages(Page).Flags & 2)==0)) return false;
		if ((Group!=-1) && ((Parent.bGroups(Group).Flags & 2)==0)) return false;
		if ((Flags & 2)==0) return false;
		// With CheckDP false, or when the row has no visibility of its own (-1), the field flag
		// decides. By then that flag is already known to be set, so the result is true.
		if (Values[nRow].Visible == -1 || !CheckDP) return ((Flags & 2)!=0);
		return (Values[nRow].Visible == 1);

	}
	
	///<overload>
	///<summary>
	///method IsEnabled of class PField:
	///Tells if the field is enabled on the specified row (the field is visible,
	///the panel allows editing or inserting the row, its page and group are enabled
	///and the row value says it is enabled).
	///In QBE status the field is enabled only on the first row if QBE is allowed.
	///</summary>
	///<param name="nRow">
	///Ask the panel if the field is enabled on the specified row.
	///</param>
	///</overload>
	public bool IsEnabled(int nRow) {
		return IsEnabled(nRow,false,false);
	}

	///<overload>
	///<summary>
	///method IsEnabled of class PField:
	///Tells if the field is enabled on the specified row, with the option
	///to bypass the checks on new and edited rows.
	///</summary>
	///<param name="nRow">
	///Row index to use to ask the panel.
	///</param>
	///<param name="FlColor">
	///If set to true bypasses the checks on new and edited rows,
	///blob and unbound fields.
	///</param>
	///</overload>
	internal bool IsEnabled(int nRow, bool FlColor) {
		return IsEnabled(nRow, FlColor, false);
	}

	///<summary>
	///method IsEnabled of class PField:
	///Tells if the field is enabled on the specified row, with the option
	///to bypass the checks on new and edited rows and on lookup fields.
	///</summary>
	///<param name="nRow">
	///Row index to use to ask the panel.
	///</param>
	///<param name="FlColor">
	///If set to true bypasses the checks on new and edited rows,
	///blob and unbound fields.
	///</param>
	///<param name="flLookup">
	///If set to true bypasses the checks on lookup fields.
	///</param>
	internal bool IsEnabled(int nRow, bool FlColor, bool flLookup) {
		// A negative panel index disables the field unless lookups are allowed. A lookup-panel
		// field is enabled only while its query has RD3 lookup parameters.
		if ((IdxPanel<0) && !flLookup) return false;
		if (IdxPanel>0 && !flLookup && Parent.Queries[IdxPanel].LKEParams==null) return false;
		if (!IsVisible(nRow)) return false;
		// In QBE status, only the first row takes input, and only when the panel allows QBE and
		// the field is QBE-enabled. The insert and edit checks below are skipped.
		if (Parent.Status()==1) {
			return ((Parent.Flags & 16777216) != 0
					&& (nRow == 0) && QBEEnabled);
		}

		int lastRec = Parent.bQueries(0).RecordCount();
		int cRec = Parent.bQueries(0).GetAttRecNumber() + nRow;

		// New rows need the panel insert flag and existing rows need the edit flag. FlColor skips
		// both, so a field can be drawn with its enabled colors even where it cannot be edited.
		if (cRec > lastRec && (Parent.Flags & 8388608)==0 && !FlColor) return false;
		if (cRec <= lastRec && (Parent.Flags & 2097152)==0 && !FlColor) {
			// A document panel without edit permission still allows editing of documents inserted
			// in this session, but only when inserting is allowed.
			if (!Parent.IsDO()) return false;
			else {
				if (Parent.GetDocument(nRow)!=null
					&& (!Parent.GetDocument(nRow).Inserted() || (Parent.Flags & 8388608) == 0))
					return false;
			}
		}
		// Blob fields are editable only on existing rows while the panel is in status 2.
		if (DataType == 10) {
			if (cRec > lastRec || Parent.iStatus!=2) {
				if (!FlColor) { return false; }
			}
		}
        if (Unbound && cRec > lastRec && !FlColor) return false;

		// A locked panel disables only the fields that cause validation.
		if (Parent.Locked() && CauseValidation) return false;

		if ((Page!=-1) && ((Parent.bPages(Page).Flags & 1) == 0))
			return false;
		if ((Group!=-1) && ((Parent.bGroups(Group).Flags & 1) == 0))
			return false;
		if ((Flags & 1) == 0) return false;
		if (Values[nRow].Enabled == -1)
			return ((Flags & 1) != 0);
		return (Values[nRow].Enabled == 1);
	}
	
	///<summary>
	///method IsEnabledButton of class PField:
	///Tells if the field is an enabled button: it returns false for lookup fields
	///and for disabled fields with the 16777216 flag set, otherwise it returns true
	///if the control type of the visual style is a button.
	///</summary>
	internal bool IsEnabledButton() {
		// Fields on a data or lookup panel never count as buttons here.
		if (IdxPanel>=0) return false;
		if ((Flags & 1)==0 && (Flags & 16777216)!=0) return false;
		return (Parent.VS.ControlType(VisualStyle)==6);
	}
	
	///<summary>
	///method ResetDynProp of class PField:
	///Resets the dynamic properties.
	///</summary>
	internal void ResetDynProp() {
		for (int i=0; i<Values.Length; i++) {
			Values[i].ClearDynProp();
		}
	}
	
	///<overload>
	///<summary>
	///method CanActivate of class PField:
	///Tells if the field can be activated.
	///</summary>
	///<param name="nRow">
	///Index of the row to be checked.
	///</param>
	///</overload>
	internal bool CanActivate(int nRow) {
		return CanActivate(nRow,true);
	}
	
	///<summary>
	///method CanActivate of class PField:
	///Checks if it can activate the selected row with the option to
	///check for a value source query bound to the field.
	///</summary>
	///<param name="flVS">
	///Parameter: if true it checks for a value source query.
	///</param>
	///<returns>
	///Boolean value: true if it can be activated.
	///</returns>
	internal bool CanActivate(int nRow, bool flVS) {
		bool flen = IsEnabled(nRow,false,true);
		// With flag 16777216, a disabled field cannot be activated at all, even when its style or
		// flag 4096 would allow it.
		if ((Flags & 16777216)!=0 && !flen) { return false; }
		// The style flag 2097152 and the field flag 4096 allow activation even on a disabled
		// field.
		if ((VisFlags(nRow) & 2097152) != 0) { return true; }
		if ((Flags & 4096) != 0) { return true; }

		if (flen) {
			// A value source query makes the field activatable only when the field is not an
			// autolookup.
			if (flVS) {
				for (int i=0; i<Parent.UQueries(); i++) {
					if (Parent.bQueries(i).FieldIndex==Index
						&& (Flags & 8388608)==0) return true;
				}
			}
		}
		return false;
	}
	
	///<summary>
	///method CouldActivate of class PField:
	///Checks if it could activate the selected row - regardless of the enabled state.
	///</summary>
	///<returns>
	///Boolean value: true if it could be activated.
	///</returns>
	internal bool CouldActivate(int nRow) {
		if ((VisFlags(nRow) & 2097152) != 0) { return true; }
		if ((Flags & 4096) != 0) { return true; }
		for (int i=0; i<Parent.UQueries(); i++) {
			if (Parent.bQueries(i).FieldIndex==Index
					&& (Flags & 8388608)==0) return true;
		}
		return false;
	}
	
	///<summary>
	///method Activate of class PField:
	///If it has a value source query it prepares it to be shown (RD3 case).
	///Otherwise if the panel shows documents it sets the activated document and property
	///in the main form; if the extended property has a lookup the lookup is shown.
	///Then the CellActivated event is fired; if it is not handled and the visual style
	///is active and the value is a URL, the browser is redirected to it.
	///</summary>
	internal void Activate(int nRow) {
		IDDocument v=null;
		DOMDObj d=null, e=null;
		DOMDProp p=null;
		PField flp = null;
		int i;
		// An enabled field with a value source query only flags the row for the RD3 query and
		// returns, so no document activation or CellActivated event follows.
		if (IsEnabled(nRow,false) && (Flags & 4096)==0) {
			for (i=0; i<Parent.UQueries(); i++) {
				if (Parent.bQueries(i).FieldIndex==Index) {
					QueryValueSource = Parent.bQueries(i);
					Values[nRow].RD3Change(9);
					return;
				}
			}
		}
		// The activated document and properties are reset first so values from an earlier
		// activation do not remain when this field has no document.
		if (Parent.MainFrm!=null) {
			Parent.MainFrm.ActivedDocument = null;
			Parent.MainFrm.ActivedProperty = null;
			Parent.MainFrm.ActivedExtProperty = null;
		}
		v = Parent.GetDocument(nRow);
		if (v != null && Parent.MainFrm!=null && IdxPanel>=0) {
			Parent.MainFrm.ActivedDocument = v;
			d = v.GetMD();
			if (IdxPanel==0) {
				if (GetDOIdx(v)>0) {
					p = d.GetProp(GetDOIdx(v));
					Parent.MainFrm.ActivedProperty = p;
				}
			} else {
				flp = Parent.bQueries(IdxPanel).GetMstField();
				if (flp!=null && flp.GetDOIdx(v)>0) {
					p = d.GetProp(flp.GetDOIdx(v));
					Parent.MainFrm.ActivedProperty = p;
				}
			}
			if (p!=null && p.ExtPropIdx>0) {
				try {
					e = v.GetExtSchema();
				} catch (Exception ex) {
					Parent.MainFrm.DTTObj.AddException(iGuid,"PField.Activate","Can't get Extended Schema"
							,ex);
				}
				DOMDProp ep = null;
				if (e!=null) {
					ep = e.GetProp(p.ExtPropIdx);
					Parent.MainFrm.ActivedExtProperty = ep;
				}
				// When the extended property defines a lookup, that lookup is shown and the
				// CellActivated event is not fired.
				if (ep!=null && ep.Lookup!=null && ep.Lookup.Length>0) {
					Parent.MainFrm.Show(ep.Lookup,1,Parent.Parent);
					return;
				}
			}
		}
		IDVariant flag = new IDVariant();
		Parent.FireCellActivated(new IDVariant(Index),flag);
		// The redirect happens only when no handler set the flag and the style marks the field as
		// a link. The header is used for fields with panel index -1, the row text otherwise. Only
		// text containing "://" after its first character counts as a URL.
		if (flag.isFalse() && (VisFlags(nRow) & 2097152) != 0) {
			string s = "";
			if (IdxPanel==-1) { s = Header; } else { s = Values[nRow].Text; }
			if (s.IndexOf("://")>0) {
				Parent.MainFrm.set_RedirectTo(new IDVariant(s));
				Parent.MainFrm.set_RedirectNewWindow(Parent.Parent.MainFrm.ShiftKey());
			}
		}
	}

	private int Colors(int IdxColor, int nRow) {
		return Parent.VS.Color(GetVisualStyle(nRow),IdxColor);
	}

	///<summary>
	///method GradColor of class PField:
	///Returns the color of the gradient.
	///</summary>
	///<param name="IdxColor">
	///Style Color to check.
	///</param>
	///<param name="nRow">
	///Index of the row to use for the ask to the VSService.
	///</param>
	private int GradColor(int IdxColor, int nRow) {
		// A color of -1 means no color, so no gradient color is read for it.
		if (Colors(IdxColor, nRow)!=-1) {
			return Parent.VS.GradCol(GetVisualStyle(nRow),IdxColor);
		} else {
			return (-1);
		}
	}

	///<summary>
	///method GradDir of class PField:
	///Returns the gradient direction.
	///</summary>
	///<param name="IdxColor">
	///Style Color to check.
	///</param>
	///<param name="nRow">
	///Index of the row to use for the ask to the VSService.
	///</param>
	private int GradDir(int IdxColor, int nRow) {
		return Parent.VS.GradDir(GetVisualStyle(nRow),IdxColor);
	}

	///<summary>
	///method Opacity of class PField:
	///Returns the opacity of the specified Style Color.
	///</summary>
	///<param name="IdxColor">
	///Style Color to check.
	///</param>
	///<param name="nRow">
	///Index of the row to use for the ask to the VSService.
	///</param>
	private int Opacity(int IdxColor, int nRow) {
		return Parent.VS.Opacity(GetVisualStyle(nRow),IdxColor);
	}

	private string Fonts(int IdxColor, int nRow) {
		return Parent.VS.Font(GetVisualStyle(nRow),IdxColor);
	}

	///<summary>
	///method AutoAlign of class PField:
	///Returns if the visual style of the specified row is setted to align automatically.
	///</summary>
	///<param name="nRow">
	///Index of the row to use for the ask to the VSService.
	///</param>
	private bool AutoAlign(int nRow) {
		return (Parent.VS.Alignment(GetVisualStyle(nRow),1)==1);
	}

	///<summary>
	///method CtrlType of class PField:
	///Returns control type of the specified row.
	///</summary>
	///<param name="nRow">
	///Index of the row to use for the ask to the VSService.
	///</param>
	private int CtrlType(int nRow) {
		return Parent.VS.ControlType(GetVisualStyle(nRow));
	}

	///<summary>
	///method VisFlags of class PField:
	///Returns the visual flags associated to the visual style of the specified row.
	///</summary>
	///<param name="nRow">
	///Index of the row to use for the ask to the VSService.
	///</param>
	private int VisFlags(int nRow) {
		return Parent.VS.Flags(GetVisualStyle(nRow));
	}

	///<summary>
	///method HdrFormStyle of class PField:
	///Returns the border style of the caption part.
	///</summary>
	///<param name="nRow">
	///Index of the row to use for the ask to the VSService.
	///</param>
	private string HdrFormStyle(int nRow) {
		return Glb.WebBorderStyle(Parent.VS.BorderType(GetVisualStyle(nRow),4),false);
	}

	///<overload>
	///<summary>
	///method SelectBackColor of class PField:
	///Returns the selection back color of the specified row.
	///</summary>
	///<param name="flForm">
	///If it's true the method will work on Form style customizations else
	///it will work on grid style customizations.
	///</param>
	///</overload>
	private string SelectBackColor(int nRow, bool flForm) {
		return SelectBackColor(nRow,flForm,false);
	}
	#endregion

}


}
