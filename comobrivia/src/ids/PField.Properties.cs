/*
 * Holds the display, QBE, upload, editor and change-tracking state of a PField, together with the
 * methods that change that state. The setters for colors, font modifiers, mask, alignment and
 * badge follow one pattern. When a row is being validated and the field has a panel index, the
 * value goes to that row's PValue. Otherwise the field-wide value is updated and RD3Change is
 * called with a property number. GetSubForm and SetSubFrame share the CellSubForms table, which is
 * keyed by each PValue's RD3 ident. GetGroupLabel first checks the intervals added through
 * AddGroupInterval and then falls back to automatic labels chosen by DataType. The editor list
 * methods change the lists built by setFieldEditor, and only when EditorType is 1 and UseIDEditor
 * is on.
 */
using System;
using System.Collections;

namespace com.obrivia.ids
{
  public sealed partial class PField
  {
    internal int DesignFlags = -1;
    internal int RoleFlags = -1;
    internal String Image = "";
    internal int ImageResMode = 1;
    internal String Header = "";
    internal String AbbrHeaderList = "";
    internal String AbbrHeaderForm = "";
    internal String Tooltip = "";
    internal int IdxPanel = -1;
    internal String Code = "";
    internal ArrayList ValueList = new ArrayList();
    internal int SortFld = -1;
    internal String LastQBE = "";
    /// <summary>
    /// Starts as an empty array rather than null.
    /// </summary>
    internal PVLItem[] LastQBEPos = new PVLItem[0];
    internal bool QBEEnabled = true;
    /// <summary>
    /// 50 * 1024 is 51200 and 10 * 1024 * 1024 is 10485760.
    /// </summary>
    internal int MaxAutoShowSize = 50 * 1024; // 50K
    internal int MaxUploadSize = 10 * 1024 * 1024; // 10M
    internal bool BlobNewWindow = true;
    internal String UploadExtensions = "";
    internal String UploadDescription = "";
    internal int[] HResMode = new int[2];
    internal int[] VResMode = new int[2];
    internal int[] HeaderSize = new int[2];
    internal PValue[] Values = new PValue[0];
    internal int RSIdx = -1;
    internal int ImdbIdx = -2;
    internal int PriIdx = -1;
    internal int HadCombo = -1;
    internal bool CauseValidation = true;
    internal String IDLista = "";
    internal int ActWidth = -9999;
    internal String TrFormat = "";
    public bool QBELike = true;
    internal bool iShowEditorToolbar = true;
    internal int iToolCommandEnabled = -1;
    internal String iDefaultFormatting = "";

    internal bool iMultiSelectionComboBox = true;

    // Intervals for the group label
    internal ArrayList GroupIntervals = new ArrayList();

    // These variables hold the current value of a property
    // to send to the client the difference beetween the current value and the last
    // sent value.
    internal int ForeColor = -2;
    /// <summary>
    /// Starts at -2, like ForeColor, so the first SetBackgroundColor call with any other value
    /// counts as a change and calls RD3Change.
    /// </summary>
    internal int BackColor = -2;
    internal String FontMod = "";
    internal String Mask = "";
    /// <summary>
    /// Allocated in the constructor with 81 bits, indices 0 through 80; the property numbers passed
    /// to RD3Change in this class run up to 80.
    /// </summary>
    private BitArray RD3PropChg;
    internal int Alignment = -1;
    /// <summary>
    /// SetMask sets this to true both on the per-row path and on the field-wide path.
    /// </summary>
    internal bool CalculateMask = true;
    // Events
    public int ClickEventDef = 7;
    public int ChangeEventDef = 3;

    // numeric aggregate function
    internal int AggregateOfField = -1;
    internal int AggregateFunction = 1;
    
    public int GroupVS = -1; //Visual state index for computing the value changed state bp1#5206

    /// <summary>
    /// Both stay -1 until set_TextSelection stores a range.
    /// </summary>
    internal int selStart = -1;
    internal int selEnd = -1;
    internal String iWaterMark = "";
    public String iBadge = "";
    
    internal int maxLKERows = 30;

    /// <summary>
    /// The 81 bits cover index 80, the number that set_RowBreakBefore passes to RD3Change.
    /// </summary>
    public PField() {
      // The number of ALL the possible modified property is 80.
      RD3PropChg = new BitArray(81);
    }

    /// <summary>
    /// One inclusive Min..Max range with its label; GetGroupLabel tests these in the order they
    /// were added.
    /// </summary>
    public class GroupInterval
    {
      public IDVariant Min;
      public IDVariant Max;
      public IDVariant Label;
      public GroupInterval(IDVariant min, IDVariant max, IDVariant label)
      {
        this.Min = min;
        this.Max = max;
        this.Label = label;
      }
    }

    /**
    Interfaccia WebForm alla SubForm del campo, statica o della riga indicata.
    */
    public WebForm GetSubForm(bool IsStatic, int RowNumber)
    {
      //Errore
      if (IsStatic != (this.IdxPanel == -1))
      {
        // Reached when IsStatic disagrees with whether IdxPanel is -1. A static request on a field
        // with a panel index logs the first message, a per-row request on a field whose IdxPanel
        // is -1 logs the second, and both return null.
        if (this.IdxPanel != -1)
          this.Parent.MainFrm.DTTObj.AddMsg(2, iGuid, 78, "PField.SetSubForm" , "Field " + this.Parent.GetDTTCaption() + "." + this.GetDTTCaption() + ": can't add a sub-form inside a non-static field. Use the GetValueSubForm method instead");
        else
         this.Parent.MainFrm.DTTObj.AddMsg(2, iGuid, 78, "PField.SetSubForm" , "Field " + this.Parent.GetDTTCaption() + "." + this.GetDTTCaption() + ": can't add a sub-form inside a static field. Use the GetLabelSubForm method instead");
        return null;
      }
      //Settaggio default parametro RowNumber
      if (!IsStatic && RowNumber == -1)
      {
        // The default row is 1-based: AttR + 1, or ValidatingRow + 1 while a row is being
        // validated. For example, ValidatingRow 4 gives row 5, which later reads Values[4].
        RowNumber = this.Parent.AttR + 1;
        if (this.Parent.ValidatingRow > -1) //bp1#731
          RowNumber = this.Parent.ValidatingRow + 1;  
      }
      
      AFrame f = null;
      if (IsStatic)
      {
        // A SubFrame of 0 returns null; any other value indexes Parent.Parent.Frames directly.
        if (this.SubFrame == 0)
          return null;
        f = this.Parent.Parent.Frames[this.SubFrame];
      }
      else
      {
        // Rows outside 1..NumRows, or a field with no cell table yet, yield null.
        if (RowNumber < 1 || RowNumber > this.Parent.NumRows)
          return null;
        if (this.CellSubForms == null)
          return null;
        PValue p = this.Values[RowNumber - 1];
        // The table is filled by SetSubFrame under the row PValue's RD3 ident; a row with no entry
        // returns null.
        ASubForm S = (ASubForm)(this.CellSubForms[p.GetRD3Ident()]);
        if (S == null)
          return null;

        //bp1#60 BEG
        this.SetCustomContentCls("", "CustomElementSubForm"); //bp8#19 NOT #10401
        IDVariant var = (IDVariant)p.iCustomElement.Property("SubForm");
        if (var == null || var.stringValue().Equals(S.GetRD3Ident()) == false)
          p.iCustomElement.set_Property("SubForm", new IDVariant(S.GetRD3Ident()));
        //bp1#60 END
      
        f = this.Parent.Parent.Frames[S.FrIndex];
      }            
      // Only a frame whose Content is an ASubForm yields a WebForm; any other content returns
      // null.
      if (f != null && f.Content is ASubForm)
        return ((ASubForm)f.Content).GetIntForm();
      return null;
    }
    /**
    Imposta la subform associata ad una cella di una tabella
    */
    public void SetSubFrame(int RowNumber, ASubForm SubForm)
    {
      this.SetCustomContentCls("", "CustomElementSubForm"); //bp8#19 NOT #10401
      // RowNumber is 1-based and is not range-checked here, so it must lie between 1 and the
      // length of Values.
      PValue p = this.Values[RowNumber - 1];
      // A null SubForm stores an empty IDVariant in the SubForm property.
      if (SubForm != null)
        p.iCustomElement.set_Property("SubForm", new IDVariant(SubForm.GetRD3Ident()));
      else
        p.iCustomElement.set_Property("SubForm", new IDVariant());
        
      // The table is created lazily on the first non-null sub-form. Passing null removes the row's
      // entry, after which GetSubForm returns null for that row.
      if (SubForm != null)
      {
        if (this.CellSubForms == null)
          this.CellSubForms = new Hashtable();
        this.CellSubForms[p.GetRD3Ident()] = SubForm;
      }
      else
      {
        if (this.CellSubForms != null)
          this.CellSubForms.Remove(p.GetRD3Ident());
      }
    }

    // Adds an interval to the list. This list, plus the field data type, determines the behaviour of the GetGroupLabel function.
    internal void AddGroupInterval(IDVariant min, IDVariant max, IDVariant label)
    {
      // Intervals keep their insertion order, and the first matching one wins in GetGroupLabel.
      GroupInterval gi = new GroupInterval(min, max, label);
      GroupIntervals.Add(gi);
    }

    internal void ResetGroupIntervals()
    {
      GroupIntervals.Clear();
    }

    // Calculates a group label for a given field value.
    public IDVariant GetGroupLabel(IDVariant value, bool lookup, PListGroup actGroup, bool LastField)
    {
      // First, check the GroupIntervals list
      for (int i = 0; i < GroupIntervals.Count; i++)
      {
        // Both bounds are inclusive, and overlapping intervals are resolved by order. With [0,10]
        // labelled A added before [5,20] labelled B, the value 7 gets A.
        GroupInterval gi = (GroupInterval)GroupIntervals[i];
        if (value.compareTo(gi.Min) >= 0 && value.compareTo(gi.Max) <= 0)
          return gi.Label;
      }

      // Without automatic labels, or when LastField is false, an unmatched value is its own label.
      if (UseAutomaticLabels() == false || LastField == false)
        return value;

      // Then, calculate default labels
      if (DataType == 6 || DataType == 8)
      {
        // Only values whose Type is 3 get date labels. The checks run as today, yesterday,
        // tomorrow, then year, month and week differences, each label text coming from
        // RTCObj.GetConst.
        if (value.Type == 3)
        {
          // Compute the default label for this date
          if (IDL.GetDate(value).equals(IDL.Today()) == true)
            return new IDVariant(Parent.MainFrm.RTCObj.GetConst("982BE4E3-A288-4AD4-A4D6-426F4E62BEDB", "Oggi", false));
          if (IDL.GetDate(value).equals(IDL.DateAdd(new IDVariant("d"), new IDVariant(-1L), IDL.Today())) == true)
            return new IDVariant(Parent.MainFrm.RTCObj.GetConst("8052BA86-1C6A-4268-BABA-28CA9E6F94E7", "Ieri", false));
          if (IDL.GetDate(value).equals(IDL.DateAdd(new IDVariant("d"), new IDVariant(1L), IDL.Today())) == true)
            return new IDVariant(Parent.MainFrm.RTCObj.GetConst("A4E7F53D-043D-435F-8089-E1C6495A13B0", "Domani", false));

          // A different year gives ldif = current year minus value year. If ldif is 2, the label
          // is "2" followed by the plural past suffix; if ldif is -1, it becomes the future
          // prefix, then 1, then the singular suffix.
          if (IDL.Year(value).equals(IDL.Year(IDL.Today())) == false)
          {
            int ldif = IDL.Year(IDL.Today()).intValue() - IDL.Year(value).intValue();
            if (ldif > 0)
              return new IDVariant(ldif.ToString() + (ldif == 1 ? Parent.MainFrm.RTCObj.GetConst("3E2037C7-3712-42C7-975A-12EC4F99C15F", " anno fa", false) : Parent.MainFrm.RTCObj.GetConst("1DFEBB1D-F287-4720-9919-EA6F53B67F4D", " anni fa", false)));
            else
            {
              ldif = System.Math.Abs(ldif);
              return new IDVariant(Parent.MainFrm.RTCObj.GetConst("794F8147-A11A-45BA-BA8E-BD91023786B1","Fra ", false) + ldif.ToString() + (ldif == 1 ? Parent.MainFrm.RTCObj.GetConst("1EB8E8FD-6881-4748-86A7-B9445B654575", " anno", false) : Parent.MainFrm.RTCObj.GetConst("585A5B58-FF3B-460D-ADDF-5509B131314E", " anni", false)));
            }
          }

          // Reached only within the current year. Months are compared as calendar numbers, so
          // month 1 against current month 3 gives 2 whatever the days.
          if (IDL.Month(value).equals(IDL.Month(IDL.Today())) == false)
          {
            int ldif = IDL.Month(IDL.Today()).intValue() - IDL.Month(value).intValue();
            if (ldif > 0)
              return new IDVariant(ldif.ToString() + (ldif == 1 ? Parent.MainFrm.RTCObj.GetConst("7E17BDA7-3102-4781-9B37-60B94EFE8DE5", " mese fa", false) : Parent.MainFrm.RTCObj.GetConst("D354B2CC-3B66-4AA6-AEBA-3BB5A90C16C6", " mesi fa", false)));
            else
            {
              ldif = System.Math.Abs(ldif);
              return new IDVariant(Parent.MainFrm.RTCObj.GetConst("794F8147-A11A-45BA-BA8E-BD91023786B1", "Fra ", false) + ldif.ToString() + (ldif == 1 ? Parent.MainFrm.RTCObj.GetConst("4EA2817C-F2F0-45AC-992F-466A670C5920", " mese", false) : Parent.MainFrm.RTCObj.GetConst("A1B47221-170D-4F68-85BF-E62D129F9D41"," mesi", false)));
            }
          }

          // Within the same month, IDL.Week numbers are compared. A date in the current week that
          // is not today, yesterday or tomorrow gets no label here and, since 6 and 8 match no
          // later branch, returns the value itself.
          if (IDL.Week(value).equals(IDL.Week(IDL.Today())) == false)
          {
            int ldif = IDL.Week(IDL.Today()).intValue() - IDL.Week(value).intValue();
            if (ldif > 0)
              return new IDVariant(ldif.ToString() + (ldif == 1 ? Parent.MainFrm.RTCObj.GetConst("D6B70782-C74E-4F3A-B0DB-FCFFF3B198F7", " settimana fa", false) : Parent.MainFrm.RTCObj.GetConst("2D3E27ED-49E1-49FD-B088-2240F7D06260"," settimane fa", false)));
            else
            {
              ldif = System.Math.Abs(ldif);
              return new IDVariant(Parent.MainFrm.RTCObj.GetConst("794F8147-A11A-45BA-BA8E-BD91023786B1", "Fra ", false) + ldif.ToString() + (ldif == 1 ? Parent.MainFrm.RTCObj.GetConst("58F52C18-8170-4126-9607-F7CE9B8BF763", " settimana", false) : Parent.MainFrm.RTCObj.GetConst("B6AC70E1-6090-44C6-9C14-CD4284590EB7", " settimane", false)));
            }
          }

          
        }
      }

      // For non-lookup strings the label is the upper-cased first character, so "apple" gives "A".
      // An empty string gives the GetConst text wrapped in parentheses.
      if (DataType == 5 || DataType == 12)
      {
        if (!lookup)
          return new IDVariant(value.stringValue().Length > 0 ? value.stringValue().Substring(0, 1).ToUpper() : "(" + Parent.MainFrm.RTCObj.GetConst("5C9238CA-6E6E-4844-843D-7C49454664A1", "vuoto", true) + ")");
      }

      // Numeric non-lookup values get numbered labels "GRPLB:n". With no current group the result
      // is GRPLB:1. A value equal to the group's Last keeps its label; otherwise the number grows
      // by one once the group has at least threshold members.
      if (DataType == 3 || DataType == 2 || DataType == 1 || DataType == 4)
      {
        if (!lookup)
        {
          if (actGroup == null)
            return new IDVariant("GRPLB:1");
          else
          {
            // threshold is floor(rows / 10): 95 rows give 9. With fewer than 10 rows it is 0, so
            // every new distinct value starts a new label.
            double threshold = System.Math.Floor(this.Parent.GetNumRows() / 10d);
            if (value.equals(actGroup.Last))
              return actGroup.iLabel;
            else
              if (actGroup.Count() >= threshold)
              {
                try
                {
                  // Skips the 6 characters of "GRPLB:", so GRPLB:3 becomes GRPLB:4. A label that
                  // does not parse keeps the current group's label.
                  int last = int.Parse(actGroup.iLabel.stringValue().Substring(6));
                  return new IDVariant("GRPLB:" + ((last)+1));
                }
                catch (Exception)
                {
                  return actGroup.iLabel;
                }
              }
              else
                return actGroup.iLabel;
          }
        }
      }
      // Lookup fields and unhandled data types return the value unchanged.
      return value;
    }

    // Returns true when this field should use automatic group labels
    public bool UseAutomaticLabels()
    {
      // the bit with value 2 of VISUALFLAGS variable states whether auto labels are to be used or not
      return (iVisualFlags & 2) > 0;
    }

    // Colors and Modifiers methods

    // Set the current background for each active row
    internal void SetBackgroundColor(int NewColor)
    {
      // On the per-row path, ValidatingRow is used as a 0-based index into Values, and the method
      // returns without calling RD3Change. The field-wide path calls RD3Change(59) only when the
      // color really changes.
      if (this.Parent.ValidatingRow != -1 && this.IdxPanel != -1)
      {
        Values[this.Parent.ValidatingRow].BackColor = NewColor;
        return;
      }
      if (BackColor != NewColor)
      {
        BackColor = NewColor;
        RD3Change(59);
      }
    }

    // Set the current foreground for each active row
    internal void SetForegroundColor(int NewColor)
    {
      // Same pattern as SetBackgroundColor, with property 60.
      if (this.Parent.ValidatingRow != -1 && this.IdxPanel != -1)
      {
        Values[this.Parent.ValidatingRow].ForeColor = NewColor;
        return;
      }
      if (ForeColor != NewColor)
      {
        ForeColor = NewColor;
        RD3Change(60);
      }
    }

    // Set the current Font Modifier Mask for each active row
    internal void SetFontModifiers(String NewValue)
    {
      // Same pattern, with property 61 and a string comparison.
      if (this.Parent.ValidatingRow != -1 && this.IdxPanel != -1)
      {
        Values[this.Parent.ValidatingRow].FontMod = NewValue;
        return;
      }
      if (!FontMod.Equals(NewValue))
      {
        FontMod = NewValue;
        RD3Change(61);
      }
    }

    // Set the current format Mask for each active row
    internal void SetMask(String NewValue)
    {
      if (this.Parent.ValidatingRow != -1 && this.IdxPanel != -1)
      {
        // The per-row path stores DynMask and still sets CalculateMask, but calls no RD3Change.
        Values[this.Parent.ValidatingRow].DynMask = NewValue;
        CalculateMask = true;
        return;
      }
      if (!Mask.Equals(NewValue))
      {
        Mask = NewValue;
        // When Parent.Status() is above 0, the parent's RD3 cache is reset before property 62 is
        // marked.
        if (this.Parent.Status() > 0)
          this.Parent.ResetRD3Cache();
        RD3Change(62);
        CalculateMask = true;
      }
    }

    // Set the current Alignment for each active row
    internal void SetAlignment(int NewValue)
    {
      // Same pattern, with property 63.
      if (this.Parent.ValidatingRow != -1 && this.IdxPanel != -1)
      {
        Values[this.Parent.ValidatingRow].Alignment = NewValue;
        return;
      }
      if (Alignment != NewValue)
      {
        Alignment = NewValue;
        RD3Change(63);
      }
    }

    //Methods for text selection
    public bool UseTextSelection() { return useTextSelection;}
    public void set_UseTextSelection(bool use) { useTextSelection = use; }
    public int SelStart() { return selStart; }
    public int SelEnd() { return selEnd; }
    /// <summary>
    /// Compares the active element with an id built as "F" + frame index + "C" + field index + "R"
    /// + AttR; frame 2, field 5, row 0 give "F2C5R0". When they differ it calls Parent.SetInput for
    /// this field before flagging the selection to be sent.
    /// </summary>
    public void set_TextSelection(int start, int end) 
    {
      selStart = start;
      selEnd = end;
      String activeEl = Parent.Parent.ActiveElement;
      if  (("F" + Parent.FrIndex.ToString() + "C" + this.Index.ToString() + "R" + Parent.AttR.ToString()).Equals(activeEl) == false)
        this.Parent.SetInput(-1, this.Index, 2, true, true);
      sendSelection = true;
    }

    public String WaterMark() { return iWaterMark; }
    /// <summary>
    /// Marks property 65 on every call, even when the value is unchanged; set_ClassName does the
    /// same with 75.
    /// </summary>
    public void set_WaterMark(String w) { iWaterMark = w; RD3Change(65);}

    public String ClassName() { return iClassName; }
    public void set_ClassName(String c) { iClassName = c; RD3Change(75);}

    public void SetBadge(String NewValue)
    {
      // Same per-row pattern as the color setters, with property 68.
      if (this.Parent.ValidatingRow != -1 && this.IdxPanel != -1)
      {
        Values[this.Parent.ValidatingRow].Badge = NewValue;
        return;
      }
      if (!iBadge.Equals(NewValue))
      {
        iBadge = NewValue;
        RD3Change(68);
      }
    }

    // methods to set a specialized editor on the field
    public void setFieldEditor()
    {
      /* Initialization of the default color for the color selector */
      ColorList = new System.Collections.ArrayList();
      // Replaces any earlier color list with 18 defaults, the last being "transparent".
      ColorList.Add("#FFFF00");
      ColorList.Add("#00FF00");
      ColorList.Add("#FF7200");
      ColorList.Add("#00FFFF");
      ColorList.Add("#FF00FF");
      ColorList.Add("#0000FF");
      ColorList.Add("#FF0000");
      ColorList.Add("#000080");
      ColorList.Add("#008080");
      ColorList.Add("#008000");
      ColorList.Add("#800080");
      ColorList.Add("#800000");
      ColorList.Add("#808000");
      ColorList.Add("#808080");
      ColorList.Add("#C0C0C0");
      ColorList.Add("#000000");
      ColorList.Add("#FFFFFF");
      ColorList.Add("transparent");

      /* Initialization of the default colore for the font selector */
      FontList = new System.Collections.ArrayList();
      // Eight default fonts, each with Name equal to its Value.
      PVLItem item = new PVLItem();
      item.Name = "Arial";
      item.Value = new IDVariant("Arial");
      FontList.Add(item);
      item = new PVLItem();
      item.Name = "Times New Roman";
      item.Value = new IDVariant("Times New Roman");
      FontList.Add(item);
      item = new PVLItem();
      item.Name = "Helvetica";
      item.Value = new IDVariant("Helvetica");
      FontList.Add(item);
      item = new PVLItem();
      item.Name = "Tahoma";
      item.Value = new IDVariant("Tahoma");
      FontList.Add(item);
      item = new PVLItem();
      item.Name = "Verdana";
      item.Value = new IDVariant("Verdana");
      FontList.Add(item);
      item = new PVLItem();
      item.Name = "Courier New";
      item.Value = new IDVariant("Courier New");
      FontList.Add(item);
      item = new PVLItem();
      item.Name = "Impact";
      item.Value = new IDVariant("Impact");
      FontList.Add(item);
      item = new PVLItem();
      item.Name = "Georgia";
      item.Value = new IDVariant("Georgia");
      FontList.Add(item);

      // The token list starts empty. Only properties 69 (colors) and 70 (fonts) are marked here.
      TokenList = new System.Collections.ArrayList();

      RD3Change(69);
      RD3Change(70);
    }

    public void AddColor(int col)
    {
      // The int color is converted by Glb.GetWebColor, then follows the string overload's rules.
      this.AddColor(com.obrivia.ids.Glb.GetWebColor(col));
    }

    public void AddColor(String col)
    {
      // Every list change is a no-op unless EditorType is 1 and the parameters enable UseIDEditor;
      // the same guard protects every Add and Clear method below.
      if (!(this.EditorType == 1 && this.Parent.MainFrm.ParamsObj().UseIDEditor))
        return;
      ColorList.Add(col);
      RD3Change(69);
    }

    public void ClearColors()
    {
      if (!(this.EditorType == 1 && this.Parent.MainFrm.ParamsObj().UseIDEditor))
        return;
      ColorList.Clear();
      RD3Change(69);
    }

    public void AddFont(String fnt)
    {
      // The font value doubles as its display name.
      this.AddFont(fnt, fnt);
    }

    public void AddFont(String fnt, String fntname)
    {
      if (!(this.EditorType == 1 && this.Parent.MainFrm.ParamsObj().UseIDEditor))
        return;
      // Fonts mark property 70, colors 69 and tokens 71.
      PVLItem item = new PVLItem();
      item.Name = fntname;
      item.Value = new IDVariant(fnt);
      FontList.Add(item);
      RD3Change(70);
    }

    public void ClearFonts()
    {
      if (!(this.EditorType == 1 && this.Parent.MainFrm.ParamsObj().UseIDEditor))
        return;
      FontList.Clear();
      RD3Change(70);
    }

    public void AddToken(String name, String value)
    {
      if (!(this.EditorType == 1 && this.Parent.MainFrm.ParamsObj().UseIDEditor))
        return;
      PVLItem item = new PVLItem();
      item.Name = name;
      item.Value = new IDVariant(value);
      TokenList.Add(item);
      RD3Change(71);
    }

    public void ClearTokens()
    {
      if (!(this.EditorType == 1 && this.Parent.MainFrm.ParamsObj().UseIDEditor))
        return;
      TokenList.Clear();
      RD3Change(71);
    }

    public bool ShowEditorToolbar() { return iShowEditorToolbar; }
    public void set_ShowEditorToolbar(bool show) { iShowEditorToolbar = show; RD3Change(72); }

    public void SendEditorCommand(String command)
    {
      // The shorter overloads pass an empty value and restoreSelection true.
      this.SendEditorCommand(command, "", true);
    }

    public void SendEditorCommand(String command, String value)
    {
      this.SendEditorCommand(command, value, true);
    }

    public void SendEditorCommand(String command, String value, bool restoreSelection)
    {
      // Each call adds an "edcmd" event for this field. RES is "-1" when the selection is restored
      // and "0" otherwise, and VAL is sent only for a non-empty value.
      RD3Event ev = Parent.MainFrm.RD3AddEvent("edcmd", this.GetRD3Ident());
      ev.SetAttribute("CMD", command);
      ev.SetAttribute("RES", restoreSelection == true ? "-1" : "0");
      if (value.Length > 0)
        ev.SetAttribute("VAL", value);
    }

    public void SetToolbarCommandEnabled(int cmd, bool st)
    {
      // cmd is a bit mask: its bits are cleared, then set again when st is true. Starting from -1,
      // with every command on, disabling cmd 4 leaves -5. RD3Change(73) is called only when the
      // mask really changes.
      int oldCmd = iToolCommandEnabled;
      iToolCommandEnabled &= ~cmd;
      iToolCommandEnabled |= (st ? cmd : 0);
      if (oldCmd != iToolCommandEnabled)
        RD3Change(73);

    }

    public bool IsToolbarCommandEnabled(int cmd)
    {
      // With a multi-bit cmd, any single enabled bit makes this true.
      return ((iToolCommandEnabled & cmd) != 0);
    }

    public String DefaultFormatting() { return iDefaultFormatting; }
    public void set_DefaultFormatting(String def) { iDefaultFormatting = def; RD3Change(74); }

    public void ExecuteLISTQBECombo(String filterValue, String popupId)
    {
      // Both values are stored as given and property 78 is marked, with no checks.
      QBEComboFilterValue = filterValue;
      QBEFilterPopup = popupId;
      RD3Change(78);
    }

    public bool RowBreakBefore(){ return iRowBreakBefore; }
    /// <summary>
    /// Marks property 80, the highest number used in this class.
    /// </summary>
    public void set_RowBreakBefore(bool val) { iRowBreakBefore = val; RD3Change(80); }
  }
}
