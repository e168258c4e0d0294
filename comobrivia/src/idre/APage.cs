/*
 * Builds a runtime page from a CMastro template page. It copies the template's size, unit,
 * orientation and fit mode, and builds an ARptBox for each template box that is visible and shown
 * in the book's current print or preview mode. Arrange uses CBoxArranger to spread any size
 * difference between this page and its template over those boxes, and RotateSections lays flagged
 * sections out in columns. RD3RenderDifference writes the page, its boxes and its sections into an
 * XML tree, either in full or as changes against an earlier page. It keeps identifiers in
 * RD3ObjMap, which the RD3Find methods also search.
 */
namespace com.obrivia.idre {
using System;
using System.Collections;

/// <summary>   
/// Report instance page
/// </summary>  
[Serializable] public sealed class APage
{
    internal int  PageNum;
    internal int  PageType;
    internal int  Width;
    internal int  Height;
    internal int  UM;
    internal int  Orientation;
    internal int  FitMode;
    /// <summary>
    /// Searched by GetState, which matches each entry's ParentReport.
    /// </summary>
    internal ArrayList  ReportStates = new ArrayList(); // TAReportState
    internal ArrayList Sections = new ArrayList();
    internal CMastro ParentMastro;
    internal ArrayList MastroBoxes = new ArrayList(); // ARptBox
    /// <summary>
    /// Identifier-to-object map filled while rendering. When present, the RD3Find methods use it
    /// instead of walking boxes and sections.
    /// </summary>
    internal Hashtable RD3ObjMap;
    internal Hashtable RD3ChangedObjects;

    /* constructors */

    public APage(CMastro TemplPage)
    {
        ParentMastro = TemplPage;
        PageType = TemplPage.PageType;
        Width = TemplPage.Width;
        Height = TemplPage.Height;
        UM = TemplPage.UM;
        Orientation = TemplPage.Orientation;
        FitMode = TemplPage.FitMode;

        CBook Book = this.ParentMastro.Parent;
        int BoxesUsed = 0;
        // We do not copy invisible or not printed/printable boxes
        IDREGlb.SetArraySize(MastroBoxes, TemplPage.BoxList.Count);
        for(int iIdx=0; iIdx<TemplPage.BoxList.Count; iIdx++) {
            CRptBox Box = (CRptBox) TemplPage.BoxList[iIdx];
            bool takeit = true;
            // All three checks run for every box, so a single rejected box can log up to three
            // messages, and only when MsgLevel is at least 4.
            if (!Box.GetFlag(65536)) {
                if (Book.DTTObj.MsgLevel >= 4) 
                    Book.AddVerboseMsg(Book.Parent.GetRTCGuid(Box.BoxID), 481, "APage.<constructor>", "Box " + Book.Parent.GetObjName(Box.BoxID) + ": Not used because it's invisible by design");
                takeit = false;
            }
            // Flag 262144 is tested only while the book is printing, and flag 131072 only in
            // preview, so each box meets just one of these two tests.
            if (Book.IsPrinting && !Box.GetFlag(262144))
            {       
                if (Book.DTTObj.MsgLevel >= 4) 
                    Book.AddVerboseMsg(Book.Parent.GetRTCGuid(Box.BoxID), 482, "APage.<constructor>", "Box " + Book.Parent.GetObjName(Box.BoxID) + ": Not used because the flag ShowWhenPrinted is disabled and the book is printing");
                takeit = false;
            }
            if (!Book.IsPrinting && !Box.GetFlag(131072))
            {       
                if (Book.DTTObj.MsgLevel >= 4)
                    Book.AddVerboseMsg(Book.Parent.GetRTCGuid(Box.BoxID), 483, "APage.<constructor>", "Box " + Book.Parent.GetObjName(Box.BoxID) + ": Not used because the flag ShowWhenPreviewed is disabled and the book is shown in preview");
                takeit = false;
            }
            if (takeit) {
                // Each accepted box gets a new ARptBox whose ParentPage points back to this page.
                ARptBox mbox = Box.GetARptBox(null);
                mbox.ParentPage = this;
                MastroBoxes[BoxesUsed++] = mbox;
            }
       }
       IDREGlb.SetArraySize(MastroBoxes, BoxesUsed);
    }

    /* methods */
    /// <summary>
    /// Gets a report rectangle
    /// </summary>
    /// <param name="RectIdx">.</param>
    /// <returns>the value selected.</returns>
    public double GetRect(int RectIdx)
    {
        CBook env = this.ParentMastro.Parent;
        switch (RectIdx)
        {
            // Only indexes 3 (width) and 4 (height) are handled. The stored Width or Height is
            // converted as is, with no swap for orientation; any other index returns 0.
            case 3 : return env.ConvertFromInternalValue((int) Width);
            case 4 : return env.ConvertFromInternalValue((int) Height);
        }
        return 0;
    }

    /// <summary>
    /// Sets a report rectangle
    /// </summary>
    /// <param name="RectIdx">.</param>
    /// <param name="newVal">new value of the property</param>
    public void SetRect(int RectIdx, double newVal)
    {
        CBook env = this.ParentMastro.Parent;
        switch (RectIdx)
        {
            // The value is converted to internal units before it is stored; indexes other than 3
            // and 4 are ignored.
            case 3 : Width = env.ConvertToInternalValue(newVal); break;
            case 4 : Height = env.ConvertToInternalValue(newVal); break;
        }
    }

    public AReportState GetState(CReport Rep) {
        foreach (AReportState State in ReportStates)
            if (State.ParentReport == Rep)
                return State;
        return null;
    }

    public ARptBox GetMastroBox(CRptBox MastroBox) {
        for (int i=0; i<MastroBoxes.Count; i++) {
            ARptBox box = (ARptBox)MastroBoxes[i];
            if (box.ParentRptBox == MastroBox)
                return box;
        }
        return null;
    }

    /// <summary>
    /// Función que devuelve el objeto asociado a cualquier objeto CRT del report
    /// </summary>
    /// <param name="Cobj"></param>
    /// <returns></returns>
    public object FindObject(object Cobj)
    {
        // The template page maps to this page. Otherwise the first box whose template box matches
        // wins, and then the first span of that box whose template span matches.
        if (ParentMastro == Cobj)
            return this;
        for (int i=0; i<MastroBoxes.Count; i++) {
            ARptBox box = (ARptBox)MastroBoxes[i];
            if (box != null && box.ParentRptBox == Cobj)
                return box;
            for (int j=0; j<box.Spans.Count; j++) {
                ARptSpan span = (ARptSpan)box.Spans[j];
                if (span.ParentRptSpan == Cobj)
                    return span;
            }
        }
        return null;
    }

    public void Arrange() {
        if (MastroBoxes.Count == 0) return;
        // Orientation 1 keeps Width as the horizontal size; any other value swaps the two. The
        // same rule is applied to the template, so both pages are compared in the same frame.
        int inWidth = Orientation == 1 ? Width : Height;
        int inHeight = Orientation == 1 ? Height : Width;
        int outWidth = ParentMastro.Orientation == 1 ? ParentMastro.Width : ParentMastro.Height;
        int outHeight = ParentMastro.Orientation == 1 ? ParentMastro.Height : ParentMastro.Width;
        // The delta is template size minus page size. For example, a template width of 2100
        // against a page width of 2970 gives deltaWidth = -870.
        int deltaWidth = outWidth - inWidth;
        int deltaHeight = outHeight - inHeight;
        // FitMode 1 zeroes both deltas, so nothing is arranged. FitMode 2 zeroes only deltaHeight,
        // so only deltaWidth is passed on.
        if (FitMode == 1) // Does all magic from the constructor
            deltaWidth = deltaHeight = 0;
        else if (FitMode == 2) // Only does vertical adjustment
            deltaHeight = 0;
        if (deltaWidth != 0 || deltaHeight != 0) {
            if (ParentMastro.Parent.DTTObj.MsgLevel >= 4)
                ParentMastro.Parent.AddVerboseMsg(ParentMastro.Parent.Parent.GetRTCGuid(ParentMastro.MastroID), 484, "APage.<constructor>", "Page " + ParentMastro.Parent.Parent.GetObjName(ParentMastro.MastroID) + ": Adapting page content to new page dimensions -> DeltaWidth = " + ParentMastro.Parent.InternalUnitToString(deltaWidth) + ", DeltaHeight = " + ParentMastro.Parent.InternalUnitToString(deltaHeight));
            ArrayList list = new ArrayList();
            for(int iIdx=0; iIdx<MastroBoxes.Count; iIdx++)
                list.Add(MastroBoxes[iIdx]);
            CBoxArranger arranger = new CBoxArranger();
            arranger.BookObj = ParentMastro.Parent;
            // The arranger works on a copy of the box list and gets this page's own size as the
            // bounding rectangle.
            arranger.Init(list, deltaWidth, deltaHeight, new CRect(0, 0, inWidth, inHeight));
            var defaultMarginViolationPenalty = 100;
            // The penalty is 254 when the book's UM is 2, and 100 otherwise.
            if (ParentMastro.Parent.UM == 2)
                defaultMarginViolationPenalty = 254;
            arranger.Arrange(defaultMarginViolationPenalty);
            arranger.Apply(true);
        }
    }

    // Rotate sections between columns
    public void RotateSections(ARptBox Container) {
        // With no container, the page's top-level sections are processed; otherwise the box's
        // SubSections are.
        ArrayList list = null;
        if (Container == null)
            list = Sections;
        else
            list = Container.SubSections;
        ASection Section = null, SectionRef = null;
        int fromList = -1;
        for (int i=0; i<list.Count; i++) {
            int previous = i;
            Section = (ASection)list[i];
            // Nested containers are handled first, through recursion, before this level's run
            // detection.
            for (int j=0; j<Section.BoxList.Count; j++)
                if (((ARptBox)Section.BoxList[j]).SubSections != null)
                    RotateSections((ARptBox)Section.BoxList[j]);
            // A run starts at the first section with flag 4194304, and once a reference exists
            // every later section is checked for the end of the run.
            if (SectionRef != null || Section.GetFlag(4194304)) {
                if (SectionRef == null) {
                    fromList = i;
                    SectionRef = Section;
                }
                // A run ends when the box or the column count changes, at the last section, or at
                // a section without the flag.
                if (Section.MastroBox != SectionRef.MastroBox || Section.NumCol != SectionRef.NumCol || i == list.Count - 1 || ! Section.GetFlag(4194304) ) {
                    int height;
                    // When the box changes, the run is bounded by the old box's height, and
                    // previous stays at i. The ending section still falls in the range but is
                    // filtered out below by the box check.
                    if (Section.MastroBox != SectionRef.MastroBox)
                        height = SectionRef.MastroBox.Height;
                    else {
                        height = Section.YPos;
                        // If the last section still matches, it belongs to the run and its height
                        // extends the bound; otherwise the ending section is left out of the
                        // range.
                        if (Section.NumCol == SectionRef.NumCol && i == list.Count - 1)
                            height = height + Section.Height;
                        else
                            previous = i - 1;
                    }
                    if (SectionRef.NumCol > 1 && SectionRef.GetFlag(4194304)) {
                        ArrayList subsections = new ArrayList();
                        for (int j=fromList; j<=previous; j++) {
                            ASection s = (ASection)list[j];
                            if (s.ParentSection == SectionRef.ParentSection && s.MastroBox == SectionRef.MastroBox) {
                                // Only sections sharing the reference's parent section and box are
                                // gathered, and gathering stops at the first one with a different
                                // column count.
                                if (s.NumCol != SectionRef.NumCol)
                                    break;
                                subsections.Add(s);
                            }
                        }
                        // Sections are placed only when there are more sections than columns. They
                        // fill each column top to bottom before moving on. For example, 5 sections
                        // with NumCol 2 give 3 rows, so 3 sections go in column 0 and 2 in column
                        // 1. With a box width of 1000 and ColSpace 100, colwidth is 450 and column
                        // 1 starts at XPos 550.
                        if (subsections.Count > SectionRef.NumCol) {
                            int rows = subsections.Count / SectionRef.NumCol;
                            if (subsections.Count % SectionRef.NumCol != 0) rows++;
                            int rowheight = (height - SectionRef.YPos) / rows;
                            int colwidth = (SectionRef.MastroBox.Width - (SectionRef.NumCol-1) * SectionRef.ColSpace) / SectionRef.NumCol;
                            int currentCol = 0;
                            int currentRow = 0;
                            int ypos = SectionRef.YPos;
                            System.Collections.IEnumerator enm = subsections.GetEnumerator();
                            while(enm.MoveNext()) {
                                ASection s = (ASection)enm.Current;
                                s.XPos = currentCol * (colwidth + SectionRef.ColSpace);
                                s.YPos = currentRow * rowheight + ypos;
                                s.Height = rowheight;
                                currentRow++;
                                if (currentRow == rows) {
                                    currentRow = 0;
                                    currentCol++;
                                }
                            }
                        }
                    }
                    // The section that ended the run becomes the new reference even without the
                    // flag, so checking goes on from it.
                    SectionRef = Section;
                    fromList = i;
                }
            }
        }
    }

    public String GetRD3Ident()
    {   
        // The id includes the page number so we can get an id to merge changes in the client side.
        // There will be only one page of each number, so there will be only one DOM element with this id.
        return "pag:" + PageNum + ":" + ParentMastro.Parent.FrIndex + ":" + ParentMastro.Parent.Parent.ParentS.Parent.FormIdx;
    }

    internal bool RD3RenderDifference(XMLNode pnode, bool fulltree, APage lastRD3Page) {
        if (RD3ObjMap == null) RD3ObjMap = new Hashtable();
        // The page registers under its own identifier. The deletion check below reads the previous
        // page's map and expects section, box and span keys there.
        RD3ObjMap[GetRD3Ident()] = this;
        System.Collections.BitArray RD3PropChg = fulltree ? null : new System.Collections.BitArray(5);
        bool change = fulltree || this.CalcRD3Difference(lastRD3Page, RD3PropChg);

        XMLNode n = null;
        // A full render always makes a "pag" element. A change render makes a "chg" element only
        // when a page property changed; with no change, n stays null.
        if (fulltree)
            n = pnode.AddNewElement("pag");
        if (n == null && change)
            n = pnode.AddNewElement("chg");
        
        if (n != null)
            n.SetAttribute("id", GetRD3Ident());

        if (fulltree || change) 
        {
            for(int iIdx=0; iIdx<5; iIdx++)
                if (fulltree || RD3PropChg[iIdx])
                    this.SetRD3Property(iIdx, n, fulltree);
        }
        // In change mode, child output is added to pnode, not to the "chg" element.
        XMLNode pare = fulltree ? n : pnode;
        bool onechange = change;
        // Output/Merge data
        for(int iIdx=0; iIdx<MastroBoxes.Count; iIdx++) {
            ARptBox Box = (ARptBox)MastroBoxes[iIdx];
            // The result is true if the page or any box or section reported a change.
            onechange |= Box.RD3RenderDifference(pare, fulltree, lastRD3Page);
        }
        for(int iIdx=0; iIdx<Sections.Count; iIdx++) {
            ASection Section = (ASection)Sections[iIdx];
            onechange |= Section.RD3RenderDifference(pare, fulltree, lastRD3Page);
        }
        // Now check for deleted objects
        if (!fulltree && lastRD3Page != null && lastRD3Page.RD3ObjMap != null) {
            foreach (System.Collections.DictionaryEntry de in lastRD3Page.RD3ObjMap) {
                Object o = RD3ObjMap[de.Key];
                if (o == null) {
                    // An item was deleted
                    string delid = null;
                    if (((string)de.Key).Substring(0,3) == "sec") 
                        delid = ((ASection)de.Value).GetRD3Ident();
                    if (((string)de.Key).Substring(0,3) == "box") 
                        delid = ((ARptBox)de.Value).GetRD3Ident();
                    if (((string)de.Key).Substring(0,3) == "spn") 
                        delid = ((ARptSpan)de.Value).GetRD3Ident();
                    if (delid != null) {
                        XMLNode dn = pare.AddNewElement("del");
                        dn.SetAttribute("id", delid);
                    }
                }
            }
        }
        RD3ChangedObjects = null;
        return onechange;
    }

    private bool CalcRD3Difference(APage lastRD3Page, System.Collections.BitArray RD3PropChg) {
        // With no previous page, every bit is false, so a change render of the page itself reports
        // nothing.
        RD3PropChg[0] = lastRD3Page != null && lastRD3Page.PageNum != PageNum;
        RD3PropChg[1] = lastRD3Page != null && lastRD3Page.UM != UM;
        // A change of orientation marks both width and height, because SetRD3Property writes the
        // orientation-adjusted values.
        RD3PropChg[2] = lastRD3Page != null && (lastRD3Page.Width != Width || lastRD3Page.Orientation != Orientation);
        RD3PropChg[3] = lastRD3Page != null && (lastRD3Page.Height != Height || lastRD3Page.Orientation != Orientation);
        RD3PropChg[4] = lastRD3Page != null && lastRD3Page.FitMode != FitMode;
        for(int iIdx=0; iIdx<5; iIdx++)
            if (RD3PropChg[iIdx])
                return true;
        return false;
    }

    private void SetRD3Property(int idx, XMLNode t, bool nodef) {
        switch (idx) {
            case 0: // "pagenum"
                t.SetAttribute("num", PageNum.ToString()); 
                break;
            case 2: // "pagewidth">
            {
                int val = Orientation == 1 ? Width : Height;
                t.SetAttribute("wid", val.ToString()); 
                break;
            }
            case 3: // "pageheight">
            {
                int val = Orientation == 1 ? Height : Width;
                t.SetAttribute("hei", val.ToString()); 
                break;
            }

            case 1: // "pageum">
                // In a full render the defaults are left out: UM 1 ("mm") and FitMode 1. In a
                // change render they are always written, and any UM other than 1 is written as
                // "in".
                if (UM != 1 || !nodef)
                    t.SetAttribute("um", UM == 1 ? "mm" : "in"); 
                break; 
            case 4: // "pagefit">
                if (FitMode != 1 || !nodef)
                    t.SetAttribute("fit", FitMode.ToString());
                break;
        }       
    }

    internal ARptSpan RD3FindSpan(String spanid) 
    {   // spanid es el tipo "spn:SPxxxBxxx"
        // When the map exists, its result is returned directly, so an unknown id gives null with
        // no fallback search.
        if (RD3ObjMap != null)
            return (ARptSpan)RD3ObjMap[spanid];

        // spanid es el tipo "spn:SPBx" o "spn:SPBxLy" 
        String boxid = spanid.IndexOf("B") != -1 ? "box:" + spanid.Substring(spanid.IndexOf("B")) : "";
        ARptBox box = RD3FindBox(boxid);
        if (box != null) {
            for(int iIdx=0; iIdx<box.Spans.Count; iIdx++) {
                ARptSpan Span = (ARptSpan) box.Spans[iIdx];
                // A span matches only when its identifier is equal and flag 536870912 is set.
                if (Span.GetRD3Ident() == spanid && Span.GetFlag(536870912))
                    return Span;
            }
        }
        return null;
    }
        
    internal ARptBox RD3FindBox(String boxid) {
        if (RD3ObjMap != null)
            return (ARptBox) RD3ObjMap[boxid];

        // Poco eficiente, realmente es una búsqueda multisecciones...
        ARptBox res = null;
        // Page-level boxes are searched first, then each section's boxes through
        // ASection.RD3FindBox.
        for(int iIdx=0; iIdx<MastroBoxes.Count; iIdx++) {
            ARptBox Box = (ARptBox)MastroBoxes[iIdx];
            if (Box.GetRD3Ident() == boxid)
                return Box;
        }
        for(int iIdx=0; iIdx<Sections.Count; iIdx++) {
            ASection Section = (ASection)Sections[iIdx];
            res = Section.RD3FindBox(boxid);
            if (res != null)
                return res;
        }
        return null;
    }

    public void GetBoxesList(System.Collections.Generic.List<ARptBox> boxes) {
        // Boxes are gathered only by delegating to each section in order; this method does not
        // visit MastroBoxes itself.
        foreach (ASection sec in Sections)
            sec.GetBoxesList(boxes);
    }
}
}
