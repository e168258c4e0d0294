/*
 * Exports the panel's rows to a CSV file, builds HTML record tips for the scrollbar, and turns the
 * panel's query-by-example criteria into readable sentences. Record lookups are also here, along
 * with range-checked field accessors. Several routines walk the records by moving the panel's
 * current position with set_ActualPosition and reading each field's bValues(AttR). While they
 * walk, they turn off DisableNotification and sometimes lookups or FocusPriority. Afterwards they
 * put the earlier position back in two steps: first ActualPosition minus AttR, then the old
 * position with FocusPriority at 0.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using com.obrivia.doc;

namespace com.obrivia.ids
{
public sealed partial class IDPanel : WebFrame
{
//--------------------------------------------------------------------
public String ExportData(bool flOpen, bool flUser, String encoding)
  { IDVariant r;
    // When flUser is false, the OnPanelCommand event is raised with command code 131072 before
    // anything is written. A handler that sets r to true cancels the export, and the method then
    // returns an empty string.
    if (!flUser)
       { r = new IDVariant();
      if (MainFrm!=null)
           MainFrm.DTTObj.AddMsg(3, this.iGuid, 63, "IDPanel.OnPanelCommand", "Panel " + GetDTTCaption() + ": received command " + DecodeCommand(131072) + "; fire OnPanelCommand event" + (flUser ? " (USER operation)" : ""));
           Parent.OnPanelCommand(this, new IDVariant(131072L), r, new IDVariant(flUser));
           if (r.isTrue())
              { if (MainFrm!=null)
                   MainFrm.DTTObj.AddMsg(3, this.iGuid, 77, "IDPanel.OnPanelCommand", "Panel " + GetDTTCaption() + ": command canceled");
                return "";
              }
       }

    // The tokenizer joins each line's cells with SepR. Header and data rows pass the same field
    // filter, so the columns stay aligned.
    StringTokenizer s = new StringTokenizer();
    s.UseDecimalDot=Parent.MainFrm.ParamsObj().UseDecimalDot;
    // The cell separator is a comma when the decimal separator is a dot, and a semicolon
    // otherwise, so it never clashes with the decimal mark in numbers.
    IDVariant SepR = new IDVariant(s.UseDecimalDot? "," : ";");
    try
    { if (MainFrm!=null)
        { int actpo=ActualPosition();
          // The position and AttR are saved here because the row loop below moves the current
          // record. They are used at the end to restore it.
          int attro=AttR;
          // The file gets a fresh unique name in the application's temp folder. The bare name fn
          // is kept as well for the redirect URL.
          String fn = GUID.DocID2GUID(MDOInit.GetNewDocID().stringValue()) + ".csv";
          String filename=this.MainFrm.TempPath()+System.IO.Path.DirectorySeparatorChar +fn;

          Encoding enc;
          // A null or empty encoding falls back to the application setting: UTF-8 when ExportUTF8
          // is on, otherwise code page 1252.
          if (encoding == null || encoding == "")
             enc = MainFrm.ParamsObj().ExportUTF8 ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(1252);
          else
             enc = System.Text.Encoding.GetEncoding(encoding);

          var w = new System.IO.StreamWriter(new FileStream(filename, FileMode.Create), enc);
          // With no ExportLabel, the first line holds the caption, an empty cell and QBETipText. A
          // non-null but empty label writes no title line at all.
          if (IDL.IsNull(ExportLabel))
              w.WriteLine(GetDTTCaption() + SepR.stringValue() + SepR.stringValue() + QBETipText);
          else if (!ExportLabel.stringValue().Equals(""))
              w.WriteLine(ExportLabel.stringValue());

          s.setString(new IDVariant(), SepR);
          int i;
          int fldidx;
          for(i=0;i<Fields.Length;i++)
          { fldidx=GetTabOrderFieldIdx(i,this.PanelMode);
            // A column is exported only if it belongs to a panel query (IdxPanel >= 0), has a data
            // type and is visible. It must also not be hidden by list visibility control (visual
            // flag 8192), and its visual style must not carry flag 0x00800000.
            if (Fields[fldidx].IdxPanel>=0&&Fields[fldidx].DataType!=Glb.DT_UNSPEC
                  &&Fields[fldidx].IsVisible(AttR,false))
                if (HasListVisibilityControl()==false||Fields[fldidx].VisualFlag(8192)==false)
                   if ((VS.Flags(Fields[fldidx].VisualStyle)&0x00800000)==0)
                      s.addToken(new IDVariant(Fields[fldidx].Header));
          }
          w.WriteLine(s.getString());

          // Notifications stay off while the loop moves the current record. Every row is read
          // through set_ActualPosition and the field values at AttR.
          DisableNotification=true;
          int opos;
          // Positions run from 1 to RecordCount. When multiple selection is both enabled and
          // shown, only the selected rows are written.
          for(opos=1;opos<=Queries[0].RecordCount();opos++)
          { if ((!EnableMultipleSel())||(!ShowMultipleSel())||IsRowSelected(opos))
             { s.setString(new IDVariant(), SepR);
               set_ActualPosition(opos);
               for (i = 0; i < Fields.Length; i++)
               { fldidx=GetTabOrderFieldIdx(i,this.PanelMode);
                 if (Fields[fldidx].IdxPanel>=0&&Fields[fldidx].DataType!=Glb.DT_UNSPEC
                     &&Fields[fldidx].IsVisible(AttR,false))
                  { if (HasListVisibilityControl()==false
                            ||Fields[fldidx].VisualFlag(8192)==false)
                       if ((VS.Flags(Fields[fldidx].VisualStyle)&0x00800000)==0)
                          { IDVariant v; if ((Fields[fldidx].Flags & 0x40) == 0)
                              { PValue val = Fields[fldidx].bValues(AttR);
                                // Fields with flag 0x40 skip all formatting and export their Text
                                // (see the else branch). Other fields start from the raw value.
                                v = val.Value;
                                bool rawOK = true;
                                String visMask = VS.Mask(Fields[fldidx].VisualStyle);
                                // A field-level Mask overrides the visual style's mask. It also
                                // clears rawOK, which is passed on to GetClientMask.
                                if (Fields[fldidx].Mask.Equals("")==false)
                                   { visMask = Fields[fldidx].Mask;
                                     rawOK = false;
                                   }
                                // A mask of "=" or editor type 2 leaves the raw value unformatted.
                                // Otherwise the client-formatted value (cdv) is exported.
                                if (visMask.Equals("=") == false &&
                                     Fields[fldidx].EditorType != 2
                                   )
                                   { IDVariant cdv = new IDVariant();
                                     IDVariant cmv = new IDVariant();
                                     IDVariant nts = new IDVariant();
                                     Fields[fldidx].GetClientMask(cdv, cmv, val.Value, visMask, val.Text, nts, val.DynText, rawOK);
                                     v = cdv;
                                   }
                                // With visual flag 0x4000, the name of the first matched
                                // value-list entry is exported in place of the value.
                                if (Fields[fldidx].VisualFlag(0x4000) && val.ValueListIndexes.Length>0)
                                   v=new IDVariant(val.ValueListIndexes[0].Name);
                                // A character field whose exported text looks numeric gets a
                                // trailing tab, so the cell is no longer a bare number. This
                                // applies when the text is over 8 characters and above 100000000,
                                // or when it starts with '0' followed by a digit. For example,
                                // "00123" passes the check because "0123" is numeric, and it
                                // becomes "00123\t". "0.5" is left unchanged.
                                if (IDL.IsNumber(v) && Glb.ClassDT(Fields[fldidx].DataType)==Glb.DTC_CHAR && v.Type==IDVariant.STRING)
                                  { String nn=v.stringValue();
                                    bool fix=false;
                                    if (nn.Length>8&&v.longValue()>100000000)
                                       fix=true; // probably an int with leading zeros
                                    else if (nn.Length>1&&nn[0]=='0'&&nn[1]!='.'&&nn[1]!=','
                                             &&IDL.IsNumber(new IDVariant(nn.Substring(1))))
                                       fix=true; // real number with added leading zeros
                                    if (fix)
                                       v=new IDVariant(nn+"\t");
                                  }
                              }
                            else
                              v=new IDVariant(Fields[fldidx].bValues(AttR).Text);
                            // A cell starting with '=' is wrapped as ="..." so that it is written
                            // as a quoted formula string. For example, "=A1" becomes ="=A1".
                            if (v.stringValue().StartsWith("="))
                               v=new IDVariant("=\""+v+"\"");
                            s.addToken(v);
                          }
                  }
               }
               w.WriteLine(s.getString());
             }
          }
          // The writer is closed before the position is restored. Notifications are turned back on
          // here on success; the end of the method turns them back on after an exception.
          w.Close();
          this.DisableNotification=false;

          // The restore works in two steps. It first moves to the old position minus AttR, then to
          // the old position itself with FocusPriority 0. This puts back both the record and its
          // row offset, as FindRecord also does.
          set_ActualPosition(actpo - attro);
          this.Parent.FocusPriority=0;
          set_ActualPosition(actpo);

          // With flOpen, the file is added to TempFiles, and the client is redirected to "temp/"
          // plus the name in a new window. In both cases the full path is returned.
          if (flOpen)
            { MainFrm.TempFiles.Add(filename);
              MainFrm.set_RedirectTo(new IDVariant("temp/" + fn));
              MainFrm.set_RedirectNewWindow(true);
            }
          return filename;
	    }
      // An empty string is returned when MainFrm is null, when the export is cancelled, or after
      // an exception has been logged.
      return "";
    }
    catch (Exception e)
     {MainFrm.DTTObj.AddException(iGuid, "Panel.ExportData", "Can't Export data", e);
     }
    this.DisableNotification=false;
    return "";
  }
//--------------------------------------------------------------------
public void AddScrollTip(int Row,String Tip)
  { ScrollTip.Append(Row);
    // Each tip is appended as "row:encodedTip|", so entries are separated by '|'. The tip text is
    // HTML-encoded here, so callers pass raw markup. Setting RDScrolltips marks the tips for
    // resending.
    ScrollTip.Append(":");
    ScrollTip.Append(Glb.HTMLEncode(Tip,false,true));
    ScrollTip.Append("|");
    RDScrolltips=true;
  }
//------------------------------------------------------------------------------------------------
public void ClearScrollTips()
  { ScrollTip=new StringBuilder();
    // Replacing the builder drops every queued tip. The flag still marks the now-empty list for
    // resending.
    RDScrolltips=true;
  }
//--------------------------------------------------------------------
public void RefreshScrollTips()
  { if (this.MainFrm.ParamsObj().UseRD3)
       return;
    // Only panels with a record scrollbar build tips, and in form layout the update is postponed through
    // MustUpdateScrollTip.
    if ((Flags&Glb.PAN_SCROLLREC)!=0)
    { if (this.PanelMode==Glb.PANEL_FORM)
          this.MustUpdateScrollTip=true;
      else
       { this.MustUpdateScrollTip=false;
         // Existing tips are cleared only when ScrollTipRate is not zero. Tips are built only when
         // there is a sort order and more records than NumRows fit on screen.
         this.RDScrollbar=true;
         if (this.ScrollTipRate!=0)
            ClearScrollTips();
         if (this.ScrollTipRate!=0&&this.SortingList.Count>0&&Queries[0].RecordCount()>NumRows)
            { int scrolltiprate = this.ScrollTipRate;
              // A rate of -1 means automatic: one tip per page (NumRows - 1). When that gives over
              // 50 tips, the step becomes RecordCount/50, but never more than 50. Example: with
              // NumRows 11 and 2000 records the rate is 10; 2000/10 is over 50, so the rate
              // becomes 40, giving about 50 tips.
              if (scrolltiprate==-1)
                 { scrolltiprate = NumRows > 1 ? NumRows - 1 : 1;
                   if (Queries[0].RecordCount()/scrolltiprate>50)
                       { scrolltiprate = Queries[0].RecordCount()/50;
                         if (scrolltiprate>50)
                            scrolltiprate = 50;
                       }
                 }
              // The position, AttR and FocusPriority are saved and restored after the loop.
              // FocusPriority is set to 2 while the loop moves through the records.
              int tmpHp = ActualPosition();
              int tmpAttR = AttR;
              int tmpfp = Parent.FocusPriority;
              Parent.FocusPriority = 2;

              int tmpmax = Queries[0].RecordCount();
              // When a step covers a page or more, the last stop is the highest record that can
              // sit in the first row (RecordCount - NumRows + 1). Otherwise it is the last record.
              if (scrolltiprate >= NumRows-1)
                  tmpmax = Queries[0].RecordCount()-NumRows+1;

              bool forwardOK=false;
              // The loop runs until it has passed RecordCount and has also stopped once at tmpmax.
              // Example: 10 records, NumRows 5 and rate 4 give tmpmax 6. The stops are 1, 5 and
              // then 9, which is clamped to 6. Step 13 then ends the loop.
              for (int actp = 1; actp<=Queries[0].RecordCount()||forwardOK==false; actp+=scrolltiprate)
              {
                 if (actp>=tmpmax)  // return back?
                    { set_ActualPosition(tmpmax);
                      forwardOK=true;
                    }
                 else
                    set_ActualPosition(actp);
                 StringBuilder r = new StringBuilder();
                 foreach (Object item in SortingList)
                   { PField tmpfd = (PField)item;
                     String pVal = "";
                     String val = "";
                     // A sort field contributes a label and a value when it is visible or has a
                     // SortFld. Headers longer than 20 characters use AbbrHeaderList.
                     if (tmpfd.IsVisible(AttR,false)||tmpfd.SortFld!=-1)
                      { if (tmpfd.Header.Length > 20)
                           pVal = tmpfd.AbbrHeaderList;
                        else
                           pVal = tmpfd.Header;
                        if (tmpfd.bValues(AttR).ValueListIndexes.Length > 0)
                           val = tmpfd.bValues(AttR).ValueListIndexes[0].Name;
                        else
                           { String visMask = VS.Mask(tmpfd.VisualStyle);
                             val = tmpfd.bValues(AttR).Text;
                             if (visMask.Equals("=") == false)
                                { IDVariant cdv = new IDVariant(val);
                                  IDVariant cmv = new IDVariant(visMask);
                                  tmpfd.GetClientMask(cdv, cmv, tmpfd.bValues(AttR).Value, visMask, val, new IDVariant(), tmpfd.bValues(AttR).DynText,true);
                                  val = cdv.ToString();
                                }
                           }
                      }
                    // For each lookup query, the inner scan of SortingList stops at tmpfd. A query
                    // therefore counts only if every master field it uses comes at or before tmpfd
                    // in the sort order. Its visible fields are shown only when tmpfd is one of
                    // those master fields.
                    for (int j = 1; j < Queries.Length; j++)
                      { bool allLookupsSet = true;
                        bool showTip = false;
                        foreach (PLookupParam p in this.Queries[j].LookupParams)
                          { bool lkpSet = false;
                            if (p.MstField != null)
                              { foreach (PField f in this.SortingList)
                                    { if ((Object)p.MstField == (Object)f)
                                          { lkpSet = true;
                                            if ((Object)f == (Object)tmpfd)
                                                showTip = true;
                                          }
                                      if ((Object)f == (Object)tmpfd)
                                          break;
                                    }
                                // Parameters without a master field are ignored. A query whose
                                // parameters all lack one stays allLookupsSet, but showTip remains
                                // false, so it adds nothing.
                                allLookupsSet &= lkpSet;
                              }
                          }
                        if (allLookupsSet)
                            { if (showTip)
                                  { foreach (PField f in this.Fields)
                                      { if (f.IdxPanel == j && f.IsVisible(AttR,false))
                                         { if (pVal.Equals(""))
                                            { if (f.Header.Length > 20)
                                                  pVal = f.AbbrHeaderList;
                                              else
                                                  pVal = f.Header;
                                            }
                                              // Lookup field texts are joined to the sort value
                                              // with " - ". The label falls back to the lookup
                                              // field's header only when the sort field gave none.
                                              if (val.Equals("")==false)
                                                  val = val + " - ";
                                              if (f.bValues(AttR).ValueListIndexes.Length > 0)
                                                  val += f.bValues(AttR).ValueListIndexes[0].Name;
                                              else
                                                  val += f.bValues(AttR).Text;
                                          }
                                      }
                                    // Only the first query that matches adds its fields to this
                                    // sort field's tip.
                                    break;
                                  }
                            }
                      }
                     // Values longer than 60 characters are cut to 57 plus "...", and labels
                     // longer than 30 are cut to 27 plus "...". A sort field with an empty value
                     // adds nothing.
                     if (val.Equals("")==false)
                        { if (val.Length > 60)
                             val = val.Substring(0, 57) + "...";
                          if (pVal.Length > 30)
                             pVal = pVal.Substring(0, 27) + "...";
                          r.Append("<div><span class=PST1>");
                          r.Append(pVal);
                          r.Append("</span> <span class=PST2>");
                          r.Append(val);
                          r.Append("</span></div>");
                        }
                   }
                 // A tip is recorded only for stops where at least one sort field added a line. It
                 // is keyed by the current position, which may be tmpmax rather than actp.
                 if (r.Length > 0)
                     AddScrollTip(ActualPosition(), r.ToString());
               }

              // The scroll is restored with ScrollRecTo, followed by the exact record and the old
              // FocusPriority.
              ScrollRecTo(tmpHp - tmpAttR, MainFrm);
              this.DisableNotification = false;
              set_ActualPosition(tmpHp);
              Parent.FocusPriority = tmpfp;
            }
      }
    }
  }
//--------------------------------------------------------------------
internal String GetQBETips()
  { return GetQBETips(true);
  }
//--------------------------------------------------------------------
internal String GetQBETips(bool UseHTML)
  { StringBuilder res=new StringBuilder();
    // The criteria are described only while the panel is in QBE status. Each master field yields
    // one table row, or one "label : text." sentence when UseHTML is false.
    if (UseHTML)
      res.Append("<table>");
    if (Status()==Glb.PS_QBE)
    { for(int i=0;i<this.UMaster();i++)
      { PField fld=MasterFields[i];
        // LastQBE may hold several alternatives separated by the field's QBE separator. Each pass
        // of the while loop consumes one of them, and rstsep counts which one it is.
        String cri=fld.LastQBE;
        // Fields with the DO_ID concept skip every operator check. Their criterion is always
        // described as an equality.
        bool isWFId= fld.HasConcept("DO_ID");
        String value="";
        String campo="";
        // The label comes from the header when the field is visible. Otherwise it may be filled
        // later from a lookup field's header, and a field left with no label produces no output.
        if (fld.IsVisible(0))
        { if (fld.Header.Length>20)
              campo=fld.AbbrHeaderList;
          else
              campo=fld.Header;
        }
        int rstsep=0;
        while (cri.Length>0)
          { String c=cri;
            bool skipstart=false;
            bool skipnocase=false;
            // A leading '=' on the first alternative takes the whole rest of the string literally,
            // with no splitting, as an exact match. skipnocase then keeps range and "like"
            // readings out.
            if (cri[0]=='='&&cri.Length>1&&rstsep==0&&isWFId==false)
            { skipstart=true;skipnocase=true;
              c=cri.Remove(0,1);
              cri="";
            }
            else
            { int idxsep=cri.IndexOf(fld.GetQBESep());
              if (idxsep>=0)
              { c=cri.Substring(0,idxsep);
                cri=cri.Substring(idxsep+1);
              }
              else
              { c=cri;
                cri="";
              }
              // In later alternatives, a leading '=' marks only that piece as an exact match.
              if (rstsep>0&&c.Length>1&&c[0]=='=')
              { skipstart=true;skipnocase=true;
                c=c.Remove(0,1);
              }
            }

            // Alternatives after the first are joined with the localized "or" connector constant.
            if (value.Length>0)
                value+=" "+MainFrm.RTCObj.GetConst("A3A75694-D0CE-479D-B528-F07FDEC0C0F5","oppure")+" ";

            // skipstart starts as true and is cleared by any operator prefix that is recognised. A
            // true value left after these checks means plain equality or a range.
            if (c.Length>0&&skipstart==false&&isWFId==false)
            { skipstart=true;
              // The phrases for '>' and '<' are strict or inclusive depending on the
              // QBETrueLessThan parameter.
              if (c.Length>1&&c[0]=='>')
                    { skipstart=false;
                      if (this.MainFrm.ParamsObj().QBETrueLessThan)
                            value += MainFrm.RTCObj.GetConst("03626A3B-2AF0-4173-ACB8-C14B88D40941","è maggiore di");
                      else
                            value += MainFrm.RTCObj.GetConst("755EF020-4A09-4C36-8143-DB00D11D12E9","è maggiore o uguale a");
                      value+=(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c.Substring(1)))+"</span>" : " "+DecodeValueList(fld, c.Substring(1)));
                    }
              if (c.Length>1&&c[0]=='<')
                    { skipstart=false;
                      if (this.MainFrm.ParamsObj().QBETrueLessThan)
                          value+=MainFrm.RTCObj.GetConst("7E18E4CD-EEA8-45db-91B1-F15590AACCE8","è minore di");
                      else
                          value+=MainFrm.RTCObj.GetConst("255523FA-4C5A-4BA5-ABA1-6F2566681044","è minore o uguale a");
                      value+=(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c.Substring(1)))+"</span>" : " "+DecodeValueList(fld, c.Substring(1)));
                    }
              // '.' on its own and '!' on its own are described as "has a value" and "has no
              // value".
              if (c.Length==1&&c[0]=='.')
                    { skipstart=false;
                      value+=MainFrm.RTCObj.GetConst("E2A280F0-71A5-4FC8-8825-35C6CA4890F1","ha un valore");
                    }
              if (c.Length==1&&c[0]=='!')
                    { skipstart=false;
                      value+=MainFrm.RTCObj.GetConst("17A9DC7A-9763-49D8-98E5-0450C364ED11","non ha un valore");
                    }
              // '#' means not equal. For character fields with QBELike, '*' or '%' at the ends
              // select "does not end with" (leading), "does not begin with" (trailing) or "does
              // not contain" (both). Without wildcards, PanelsLikeMode 1 picks "does not begin
              // with" and other modes "does not contain". Example: "#*ab*" becomes "does not
              // contain ab".
              if (c.Length>1&&c[0]=='#')
                    { String str2add="";
                      skipstart=false;
                      str2add=MainFrm.RTCObj.GetConst("524DF288-90C3-45AE-9934-831D88F92FB1","è diverso da")
                                               + (UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c.Substring(1)))+"</span>" : " "+DecodeValueList(fld, c.Substring(1)));
                      if (Glb.ClassDT(fld.DataType)==Glb.DTC_CHAR && fld.QBELike)
                         { c=c.Substring(1);
                           if (MainFrm.ParamsObj().PanelsLikeMode==1)
                                  str2add=MainFrm.RTCObj.GetConst("28784B70-22BB-46CE-AA32-F9557EF5F31C","non comincia per")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c))+"</span>" : " "+DecodeValueList(fld, c));
                            else
                                  str2add=MainFrm.RTCObj.GetConst("5C7BF51B-0B50-40E5-83BA-BCBE1D0B0F6A","non contiene")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c))+"</span>" : " "+DecodeValueList(fld, c));
                           if (c.Length>0)
                              { bool starDone=false;
                                if (c[0]=='*' || c[0]=='%')
                                   { str2add=MainFrm.RTCObj.GetConst("20E397D4-07A3-4718-B95A-A518C6FF8C4E","non finisce per")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c.Substring(1)))+"</span>" : " "+DecodeValueList(fld, c.Substring(1)));
                                     starDone=true;
                                   }
                                if (c.Length>1)
                                 { if (c[c.Length-1]=='*' || c[c.Length-1]=='%')
                                      { if (starDone)
                                             str2add=MainFrm.RTCObj.GetConst("5C7BF51B-0B50-40E5-83BA-BCBE1D0B0F6A","non contiene")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c.Substring(1,c.Length-2)))+"</span>" : " "+DecodeValueList(fld, c.Substring(1,c.Length-2)));
                                         else
                                             str2add=MainFrm.RTCObj.GetConst("28784B70-22BB-46CE-AA32-F9557EF5F31C","non comincia per")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c.Substring(0, c.Length-1)))+"</span>" : " "+DecodeValueList(fld, c.Substring(0, c.Length-1)));
                                      }
                                 }
                              }
                         }
                      value+=str2add;
                    }
            }
            // A piece with exactly one ':' is read as a range. "10:20" is described as between 10
            // and 20, "10:" as at least 10, and ":20" as at most 20. A lone ':' adds nothing. Once
            // a range is read, the equality branch is skipped.
            if (skipstart && skipnocase==false)
            {
              int idxcolon=c.IndexOf(':');
              int lastcolon=c.IndexOf(':',idxcolon+1);
              if (idxcolon>=0 && lastcolon<0)
                { String first=c.Substring(0,idxcolon);
                  String second=c.Substring(idxcolon+1);
                  if (first.Length>0 && second.Length>0)
                  { value+=MainFrm.RTCObj.GetConst("601AE10A-5A84-47C7-866F-63D00A647A4C","è compreso fra");
                    value+=(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, first))+"</span>" : " "+DecodeValueList(fld, first));
                    value+=MainFrm.RTCObj.GetConst("9FC92BC2-DF56-44DB-B89E-727D25C6812D"," e");
                    value+=(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, second))+"</span>" : " "+DecodeValueList(fld, second));
                  }
                  else if (first.Length>0)
                  { value+=MainFrm.RTCObj.GetConst("755EF020-4A09-4C36-8143-DB00D11D12E9","è maggiore o uguale a");
                    value+=(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, first))+"</span>" : " "+DecodeValueList(fld, first));
                  }
                  else if (second.Length>0)
                  { value+=MainFrm.RTCObj.GetConst("255523FA-4C5A-4BA5-ABA1-6F2566681044","è minore o uguale a");
                    value+=(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, second))+"</span>" : " "+DecodeValueList(fld, second));
                  }
                  skipstart=false;
                }
            }

            // Equality uses the value-list name when the field has a value list. Fields with flag
            // 8388608 take their text from the query whose FieldIndex is this field.
            if (skipstart || isWFId)
            { if (fld.ValueList.Count>0)
                    value=value+MainFrm.RTCObj.GetConst("62D62032-E653-4712-A3E0-78DC03F01E95","è uguale a")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c))+"</span>" : " "+DecodeValueList(fld, c));
              else if ((fld.Flags&8388608)!=0)
              { PQuery TmpQr=null;
                for(int query=0;query<this.Queries.Length;query++)
                  if (Queries[query].FieldIndex==fld.Index)
                  { TmpQr=Queries[query];
                    break;
                  }
                    if (TmpQr!=null)
                            value=value+MainFrm.RTCObj.GetConst("62D62032-E653-4712-A3E0-78DC03F01E95","è uguale a")+(UseHTML ? " <span>"+Glb.HTMLEncode(TmpQr.GetValueSourceValue(new IDVariant(c)).ToString())+"</span>" : " "+TmpQr.GetValueSourceValue(new IDVariant(c)).ToString());
              }
              else
              {String tmpVal="";
                    tmpVal=MainFrm.RTCObj.GetConst("62D62032-E653-4712-A3E0-78DC03F01E95","è uguale a");
                          // The equality phrase gets the value only for visible, non-DO_ID fields.
                          // Visible fields of a lookup query whose master fields all come at or
                          // before this field are appended too, as in RefreshScrollTips but over
                          // MasterFields.
                          if (fld.IsVisible(0)&&isWFId==false)
                              tmpVal+=(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c))+"</span>" : " "+DecodeValueList(fld, c));
                    bool linkAValore = false;
                    for (int query = 1; query < Queries.Length; query++)
                      { bool inqrylookupset = true;
                        bool thisquisfld = false;
                        foreach (PLookupParam p in Queries[query].LookupParams)
                          { bool lkpset = false;
                            if (p.MstField != null)
                              { foreach (PField f in MasterFields)
                                    { if ((Object)p.MstField == (Object)f)
                                          { lkpset = true;
                                            if ((Object)f == (Object)fld)
                                                thisquisfld = true;
                                          }
                                      if ((Object)f == (Object)fld)
                                          break;
                                          }
                              inqrylookupset &= lkpset;
                              }
                          }
                        if (inqrylookupset)
                            { if (thisquisfld)
                               { bool sepNeeded = fld.IsVisible(0) && isWFId==false;
                                  foreach (PField f in Fields)
                                                 { if (f.IdxPanel == query && f.IsVisible(AttR,false))
                                            { tmpVal += (sepNeeded ? " - " : " ");
                                              if (campo.Length == 0)
                                                   { if (f.Header.Length > 20)
                                                       campo = f.AbbrHeaderList;
                                                     else
                                                       campo = f.Header;
                                                   }
                                               if (f.bValues(AttR).ValueListIndexes.Length > 0)
                                                  { String vlName = "";
                                                    foreach (PVLItem vli in f.bValues(AttR).ValueListIndexes)
                                                      { if (vli.Value.Equals((Object)f.bValues(AttR).Value))
                                                           vlName = vli.Name;
                                                      }
                                                    tmpVal += (UseHTML ? "<span>" + Glb.HTMLEncode(vlName) + "</span>" : vlName);
                                                  }
                                               else
                                                  { String txt = f.bValues(AttR).Text;
                                                    // For a multi-criteria field, the lookup text is
                                                    // split on ComboNameSep, and the piece for the
                                                    // current alternative is used. A missing piece gives
                                                    // an empty string.
                                                    if (fld.iMultiCriteria)
                                                      { String[] parts = txt.Split(new String[] { MainFrm.ComboNameSep }, StringSplitOptions.None);
                                                        txt = rstsep < parts.Length ? parts[rstsep] : "";
                                                      }
                                                    tmpVal += (UseHTML ? "<span>" + Glb.HTMLEncode(txt) + "</span>" : txt);
                                                  }
                                               sepNeeded = true;
                                               linkAValore = true;
                                            }
                                        }
                                    break;
                                }
                            }
                    }
                    // A character QBELike field gets "begins with" or "contains" in place of
                    // "equal to". This needs a non-empty criterion that is not exact ('=') and no
                    // lookup text. '*' or '%' at the start gives "ends with", at the end "begins
                    // with", and at both ends "contains". Example: "ab*" becomes "begins with ab".
                    if (linkAValore==false && skipnocase==false && Glb.ClassDT(fld.DataType)==Glb.DTC_CHAR && fld.QBELike && c.Length>0)
                       { if (MainFrm.ParamsObj().PanelsLikeMode==1)
                            tmpVal=MainFrm.RTCObj.GetConst("7AF4A3F7-0A4B-4FE1-A585-60370C8C2B6A","comincia per")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c))+"</span>" : " "+DecodeValueList(fld, c));
                         else
                            tmpVal=MainFrm.RTCObj.GetConst("550320A9-DFB1-4B60-B3C5-329E49D1DF3F","contiene")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c))+"</span>" : " "+DecodeValueList(fld, c));
                         bool starDone=false;
                         if (c[0]=='*' || c[0]=='%')
                            { tmpVal = MainFrm.RTCObj.GetConst("379B2DB2-4FCA-4AD6-978C-410DAF5CD89D","finisce per")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c.Substring(1)))+"</span>" : " "+DecodeValueList(fld, c.Substring(1)));
                              starDone=true;
                            }
                         if (c.Length>1)
                             { if (c[c.Length-1]=='*' || c[c.Length-1]=='%')
                                   { if (starDone)
                                       tmpVal=MainFrm.RTCObj.GetConst("550320A9-DFB1-4B60-B3C5-329E49D1DF3F","contiene")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c.Substring(1,c.Length-2)))+"</span>" : " "+DecodeValueList(fld, c.Substring(1,c.Length-2)));
                                     else
                                       tmpVal=MainFrm.RTCObj.GetConst("7AF4A3F7-0A4B-4FE1-A585-60370C8C2B6A","comincia per")+(UseHTML ? " <span>"+Glb.HTMLEncode(DecodeValueList(fld, c.Substring(0,c.Length-1)))+"</span>" : " "+DecodeValueList(fld, c.Substring(0,c.Length-1)));
                                   }
                             }
                       }
                    value+=tmpVal;
              }
            }
            rstsep++;
          }
        if (value.Length>0 && campo.Length>0)
          { if (UseHTML)
            { res.Append("<tr><td class=QBEF1>");
              res.Append(campo);
              res.Append("</td><td class=QBEF2>");
              res.Append(value);
              res.Append("</td></tr>");
            }
            else
            { res.Append(campo+" : ");
              res.Append(value+". ");
            }
          }
      }
    }
    // "<table>" is 7 characters long. With no rows added, the builder is cleared so the method
    // returns an empty string instead of an empty table.
    if (UseHTML)
       { if (res.Length>7)
            res.Append("</table>");
         else
            res.Remove(0,res.Length);
       }
    return res.ToString();
  }
//--------------------------------------------------------------------
private String DecodeValueList(PField f,String cri)
  { IEnumerator iter=f.ValueList.GetEnumerator();
    // The lookup compares the text of each item's Value with cri and returns the first matching
    // item's Name. When no item matches, cri comes back unchanged.
    while (iter.MoveNext())
     { PVLItem i = (PVLItem)iter.Current;
       if (i.Value.ToString().Equals(cri))//Lo fa se il VL era intero e il currentfield stringa
            return i.Name;
     }
    return cri;
  }
//--------------------------------------------------------------------
public String getDebugInfo(int detailLevel,String extra)
  { IDVariant ex=null;
    // Debug info is returned only when extra names a field whose index is above 0. In all other
    // cases the result is an empty string.
    int fldidx=FindField(extra);
    if (fldidx>0)
       ex=FieldValue(fldidx);
    if (ex!=null)
      return ex.getDebugInfo(0, "");
    return "";
  }
//--------------------------------------------------------------------
public int GetFieldPage(int FldIdx)
  { if (FldIdx>=0 && FldIdx<UFields())
       return bFields(FldIdx).Page;
    // Out-of-range indexes return -1 here and in GetFieldGroup and GetFieldDataType.
    // GetFieldIdxPanel returns -2 instead.
    return -1;
  }
//--------------------------------------------------------------------
public int GetFieldGroup(int FldIdx)
  { if (FldIdx>=0 && FldIdx<UFields())
       return bFields(FldIdx).Group;
    return -1;
  }
//--------------------------------------------------------------------
public int GetFieldIdxPanel(int FldIdx)
  { if (FldIdx>=0 && FldIdx<UFields())
       return bFields(FldIdx).IdxPanel;
    return -2;
  }
//--------------------------------------------------------------------
public int GetFieldDataType(int FldIdx)
  { if (FldIdx>=0 && FldIdx<UFields())
       return bFields(FldIdx).DataType;
    return -1;
  }
//--------------------------------------------------------------------
public void FindDocument(IDDocument d)
  { if (Queries[0].IDColl!=null)
     { bool oldshowhid = Queries[0].IDColl.ShowHid;
       // Hidden documents are excluded only for the duration of this search, and the previous
       // ShowHid setting is then put back. On a match, the 1-based position returned becomes
       // current and input is set.
       Queries[0].IDColl.ShowHid=false;
       int r = Queries[0].IDColl.FindDoc(d);
       Queries[0].IDColl.ShowHid=oldshowhid;
       if (r>0)
          { Parent.FocusPriority=0;  set_ActualPosition(r);
            SetInput();
          }
     }
  }

//--------------------------------------------------------------------
public IDVariant FindRecord(IDVariant c1, IDVariant v1)
  { return FindRecord(c1,v1,null,null,null,null,null,null,null,null);
  }
//--------------------------------------------------------------------
public IDVariant FindRecord(IDVariant c1, IDVariant v1, IDVariant c2, IDVariant v2)
  { return FindRecord(c1,v1,c2,v2,null,null,null,null,null,null);
  }
//--------------------------------------------------------------------
public IDVariant FindRecord(IDVariant c1, IDVariant v1, IDVariant c2, IDVariant v2, IDVariant c3, IDVariant v3)
  { return FindRecord(c1,v1,c2,v2,c3,v3,null,null,null,null);
  }
//--------------------------------------------------------------------
public IDVariant FindRecord(IDVariant c1, IDVariant v1, IDVariant c2, IDVariant v2, IDVariant c3, IDVariant v3,
                            IDVariant c4, IDVariant v4)
  { return FindRecord(c1,v1,c2,v2,c3,v3,c4,v4,null,null);
  }
//--------------------------------------------------------------------
public IDVariant FindRecord(IDVariant c1, IDVariant v1, IDVariant c2, IDVariant v2, IDVariant c3, IDVariant v3,
                            IDVariant c4, IDVariant v4, IDVariant c5, IDVariant v5)
  { int actpos=ActualPosition();
    // Each cN is a field index compared with vN at every record. The search stops at the first
    // null cN, so the unused trailing pairs that the shorter overloads pass as null are ignored.
    int attrow=AttR;
    bool isfound=false;
    // With grouping shown, the selected row is reset for the scan and set back to the saved AttR
    // afterwards.
    if (this.IsShowingGrouping()) set_SelectedRow(0);

    DisableNotification=true;
    // Lookups stay off during the scan unless a searched field belongs to a lookup query (IdxPanel
    // > 0). Such a field's value has to be loaded to be compared.
    DisableLookups=true;

    if (Fields[c1.intValue()].IdxPanel>0)
      DisableLookups=false;
    else
     if (c2!=null && Fields[c2.intValue()].IdxPanel>0)
      DisableLookups=false;
    else
     if (c3!=null && Fields[c3.intValue()].IdxPanel>0)
      DisableLookups=false;
    else
     if (c4!=null && Fields[c4.intValue()].IdxPanel>0)
      DisableLookups=false;
    else
     if (c5!=null && Fields[c5.intValue()].IdxPanel>0)
      DisableLookups=false;

    int opos;
    // The records are scanned in order from 1, and the first one where every given pair matches
    // wins.
    for(opos=1;opos<=Queries[0].RecordCount();opos++)
    { set_ActualPosition(opos);
      if (Fields[c1.intValue()].bValues(AttR).Value.equals(v1))
       { if (c2==null||(Fields[c2.intValue()].bValues(AttR).Value.equals(v2)
             && (c3==null ||( Fields[c3.intValue()].bValues(AttR).Value.equals(v3)
                 && (c4==null ||(Fields[c4.intValue()].bValues(AttR).Value.equals(v4)
                     &&(c5==null || Fields[c5.intValue()].bValues(AttR).Value.equals(v5))))))))
            { isfound=true;
              break;
            }
       }
    }
    // The original position is restored before the found record is selected. This way the move to
    // it goes through FocusPriority 0 and SetInput like any other navigation.
    set_ActualPosition(actpos - attrow);
    this.Parent.FocusPriority=0;
    set_ActualPosition(actpos);

    if (this.IsShowingGrouping()) set_SelectedRow(attrow);
    DisableNotification=false;
    DisableLookups=false;
    if (isfound)
    { this.Parent.FocusPriority=0;  set_ActualPosition(opos);
      if (this.IsShowingGrouping())
         { set_SelectedRow(0);
           ForceSendPosition=true;
         }
      SetInput();
      // The result is the 1-based position of the match, or 0 when no record matches.
      return new IDVariant((long)opos);
    }

    return new IDVariant(0L);
  }
//--------------------------------------------------------------------
public bool IsPanelFixActiveRowWhenScrolled()
  { if (this.MainFrm.ParamsObj().PanelFixActiveRowWhenScrolled == false)
       return false;
    // The setting is honoured only on layouts that are not mobile, Bootstrap, Ionic or fluid
    // panels; all of these return false.
    if (this.MainFrm.IsMobile()||this.MainFrm.IsBootstrap()||this.MainFrm.IsIonic()||this.IsFluidPanel())
       return false;
    return true;
  }
//-------------------------------------------------------------------------------------------------
internal void RD3Change(int idx)
  { RD3Change(idx,true);
  }
}

}
