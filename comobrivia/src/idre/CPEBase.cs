/*
 * Base rendering engine that lays a report page out for an output device. PrintPage stores the
 * page, and RenderPage walks its master boxes, their sections and the boxes inside them, calling
 * the virtual PrintBox and PrintBoxEnd hooks that subclasses can override. With AbsPosition set,
 * box coordinates are shifted into page space just before printing and shifted back afterwards, so
 * stored positions stay relative. PrepareDivList cuts a box's span text into positioned span divs,
 * wrapping words to the box width and applying horizontal, justified and vertical alignment
 * through ProcessLine. Unit conversion, image stretch fitting and RD3 page-difference rendering
 * with an optional multi-page cache are also provided here.
 */
using System;
using System.Collections;

namespace com.obrivia.idre
{

    [Serializable()]
    public class CPEBase
    {
        /// <summary>
        /// Bit masks tested with GetFlag on boxes, sections and spans to decide what gets skipped.
        /// </summary>
        private const int BOX_NONEMPTY = 65536;
        private const int SECT_NONEMPTY = 65536;
        private const int SECT_MUST_CONTINUE = 16777216;
        private const int SPAN_NONEMPTY = 268435456;

        /// <summary>
        /// Horizontal alignment codes read from styles and boxes; PrepareDivList turns DEFAULT into
        /// LEFT or RIGHT.
        /// </summary>
        private const int ALIGNMENT_DEFAULT = 1;
        private const int ALIGNMENT_LEFT = 2;
        private const int ALIGNMENT_CENTER = 3;
        private const int ALIGNMENT_RIGHT = 4;
        private const int ALIGNMENT_JUSTIFY = 5;

        /// <summary>
        /// Vertical alignment codes compared with Box.VAlignment at the end of PrepareDivList.
        /// </summary>
        private const int VALIGNMENT_TOP = 1;
        private const int VALIGNMENT_CENTER = 2;
        private const int VALIGNMENT_BOTTOM = 3;

        /// <summary>
        /// Codes of Parent.UM. The conversion methods show that physical values are hundredths of a
        /// millimetre in millimetre mode and thousandths of an inch otherwise.
        /// </summary>
        private const int UM_MILLIMETERS = 1;
        private const int UM_INCHES = 2;

        private const int DEVICE_SERVLET = 3;
        private const int BOXVRESIZE_SCREEN = 3;
        private const int BROWSERCLASS_IE = 2;

        /// <summary>
        /// Stretch modes handled by HandleStretch; any other value leaves the image rectangle
        /// unchanged.
        /// </summary>
        private const int STRETCH_BOX_HTML = 2;
        private const int STRETCH_DONT = 3;
        private const int STRETCH_ENLARGE = 4;
        private const int STRETCH_REDUCE = 5;

        /// <summary>
        /// Zoom percentage, 100 by default; SetZoomLevel replaces it.
        /// </summary>
        internal int ZoomLevel;
        /// <summary>
        /// Output device code; PrepareDivList compares it with DEVICE_SERVLET to decide whether to
        /// resolve file-backed span content.
        /// </summary>
        internal int Device;
        internal bool BlobInFile; //true se il blob è già stato salvato su file 

        internal CBook Parent;
        internal APage PrintingPage;    //Puntatore alla pagina che si è appena stampata o si sta per stampare
        internal bool RefreshSpanDiv;	//Notify the Refresh to Redraw SpanDiv!
        /// <summary>
        /// Passed to each box's CreateAllSpanDiv and cleared by DeleteAllSpanDiv.
        /// </summary>
        internal Hashtable SpanDivMap;		// Memento Table <ObjectT,ArrayList(of span div)>
        internal bool CanScroll; // se l'emulatore supporta lo scroll della pagina renderizzata, per default a false
        /// <summary>
        /// When true, RenderPage and PrintBox add the master and section offsets to box positions
        /// for the duration of printing.
        /// </summary>
        internal bool AbsPosition; // se di default si lavora con le coordinate assolute della pagina (vero) o con quelle relative del box
        /// <summary>
        /// With CacheSize 1, RD3RenderDifference compares against LastRD3Page alone. Larger values
        /// use LastRD3MultiPages as a cache of that many pages.
        /// </summary>
        internal APage LastRD3Page; // pagina renderizzata nel giro di RD3 precedente, per differenze in RenderPage
        internal APage[] LastRD3MultiPages; // pagina renderizzata nel giro di RD3 precedente (per gestione multipagina)
        internal int CacheSize = 1;

        public CPEBase()
        {
            Parent = null;
            Device = 0;
            PrintingPage = null;
            ZoomLevel = 100;
            BlobInFile = false;
            RefreshSpanDiv = false;
            SpanDivMap = new Hashtable();
            CanScroll = false;
            AbsPosition = true;
        }

        //Metodo chiamato ogni volta che viene renderizzata una pagina con PrintPage presa
        //da XPortBridge e destinata ad una stampante o ad un PDF
        public virtual bool StartDocument()
        {
            return true;
        }

        //Metodo chiamato alla fine dell'ultima pagina con PrintPage presa
        //da XPortBridge e destinata ad una stampante o ad un PDF
        public virtual bool EndDocument()
        {
            return true;
        }

        /// <summary>
        /// Only records the page; RenderPage, the span-div methods and the RD3 methods read
        /// PrintingPage afterwards.
        /// </summary>
        public virtual void PrintPage(APage Pg)
        {
            PrintingPage = Pg;
        }

        /// <summary>
        /// Clears the shared map and tells every master box and every section box of the current
        /// page to drop its divs, with no empty-flag test.
        /// </summary>
        public virtual void DeleteAllSpanDiv()
        {
            // The map is cleared even when no page is set, so divs from an earlier page are
            // dropped.
            SpanDivMap.Clear();

            //Recupero la Pagina da renderizzare
            if (PrintingPage != null)
            {
                int i;
                // Mastro
                for (i = 0; i < PrintingPage.MastroBoxes.Count; i++)
                    ((ARptBox)PrintingPage.MastroBoxes[i]).DeleteAllSpanDiv();

                // Contenuti
                IEnumerator EN2 = PrintingPage.Sections.GetEnumerator();
                while (EN2.MoveNext())
                {
                    ASection ss = (ASection)EN2.Current;
                    for (int j = 0; j < ss.BoxList.Count; j++)
                        ((ARptBox)ss.BoxList[j]).DeleteAllSpanDiv();
                }
            }
        }

        public virtual void CreateAllSpanDiv()
        {
            // Expects PrintingPage to have been set by PrintPage; starting from an empty map means
            // each call rebuilds the whole set.
            DeleteAllSpanDiv();

            int i;
            // Mastro
            for (i = 0; i < PrintingPage.MastroBoxes.Count; i++)
            {
                ((ARptBox)PrintingPage.MastroBoxes[i]).CreateAllSpanDiv(this, SpanDivMap);
            }

            // Contenuti
            IEnumerator EN2 = PrintingPage.Sections.GetEnumerator();
            while (EN2.MoveNext())
            {
                ASection ss = (ASection)EN2.Current;
                // Only sections flagged non-empty get span divs, while every master box does.
                if (ss.GetFlag(SECT_NONEMPTY))
                {
                    for (int j = 0; j < ss.BoxList.Count; j++)
                        ((ARptBox)ss.BoxList[j]).CreateAllSpanDiv(this, SpanDivMap);
                }
            }
        }

        /// <summary>
        /// When no page is set, RenderEmptyPage is called instead; the method returns true in every
        /// case.
        /// </summary>
        public virtual bool RenderPage()
        {
            //Recupero la Pagina da renderizzare
            if (PrintingPage != null)
            {
                //Mastro
                for (int Index = 0; Index < PrintingPage.MastroBoxes.Count; Index++)
                {
                    ARptBox bx = (ARptBox)PrintingPage.MastroBoxes[Index];
                    // An empty master box is skipped together with everything in it; a printed
                    // master box is closed by PrintBoxEnd after its sections.
                    if (bx.GetFlag(BOX_NONEMPTY))
                    {
                        PrintBox(bx);

                        ARptBox SectBox = null;

                        IEnumerator EN1 = PrintingPage.Sections.GetEnumerator();
                        while (EN1.MoveNext())
                        {
                            ASection ss = (ASection)EN1.Current;
                            // Sections are matched to the master box by reference, so each section
                            // is printed only under the master box it names.
                            if (ss.MastroBox == bx && ss.GetFlag(SECT_NONEMPTY)) //la sezione appartiene al mastro box
                            {
                                ARptBox STBox = ss.GetAsARptBox(); //Nella lista dei subsectionbox ce ne è uno solo
                                if (AbsPosition)
                                {
                                    // Moves the section box into page space by the master box's
                                    // offset.
                                    STBox.XPos += ss.MastroBox.XPos;
                                    STBox.YPos += ss.MastroBox.YPos;
                                }

                                // Consecutive must-continue sections share one section box. The
                                // first one is printed and left open in SectBox, later ones print
                                // no box of their own, and a non-continuing section or the end of
                                // the master closes it. Example with flags C, C, N: PrintBox(S1),
                                // nothing for S2, PrintBoxEnd(S1), then PrintBox(S3) and
                                // PrintBoxEnd(S3).
                                bool PrintMustContinue = true;
                                if (ss.GetFlag(SECT_MUST_CONTINUE))
                                {
                                    if (SectBox == null)
                                    {
                                        SectBox = STBox;
                                    }
                                    else
                                    {
                                        PrintMustContinue = false;
                                    }
                                }
                                else
                                {
                                    if (SectBox != null)
                                    {
                                        PrintBoxEnd(SectBox);
                                        SectBox = null;
                                    }
                                }
                                if (PrintMustContinue)
                                {
                                    PrintBox(STBox);
                                }

                                for (int Index2 = 0; Index2 < ss.BoxList.Count; Index2++)
                                {
                                    ARptBox b2 = (ARptBox)ss.BoxList[Index2];
                                    if (b2.GetFlag(BOX_NONEMPTY))
                                    {
                                        if (AbsPosition)
                                        {
                                            // A box position is relative to its section, which is
                                            // relative to the master, so both offsets are added.
                                            // Example: master X 1000, section X 200 and box X 300
                                            // give 1500 on the page.
                                            b2.XPos += ss.MastroBox.XPos + ss.XPos;
                                            b2.YPos += ss.MastroBox.YPos + ss.YPos;
                                            // box non in rotazione
                                            // oppure arriva bassabassa e non devo stamparlo (congelare))
                                            if (b2.Rotation == 0 &&
                                                (b2.XPos < 0 || b2.XPos > ss.MastroBox.XPos + ss.XPos + ss.MastroBox.Width ||
                                                b2.YPos < 0 || b2.YPos > ss.MastroBox.YPos + ss.YPos + ss.MastroBox.Height))
                                            {
                                                // An unrotated box that lands left of or above zero,
                                                // or beyond the section origin plus the master size,
                                                // is shifted back to relative coordinates and not
                                                // printed. Example: master X 1000, section X 200 and
                                                // master width 5000 allow X up to 6200, so a box at
                                                // relative 6000 lands at 7200 and is skipped.
                                                // Rotated boxes skip this test.
                                                b2.XPos -= ss.MastroBox.XPos + ss.XPos;
                                                b2.YPos -= ss.MastroBox.YPos + ss.YPos;
                                                continue;
                                            }
                                        }
                                        else if (b2.Rotation == 0 &&
                                                (b2.XPos < 0 || b2.XPos > ss.MastroBox.Width ||
                                                b2.YPos < 0 || b2.YPos > ss.MastroBox.Height))
                                        {
                                            // non dentro il box -> skip
                                            continue;
                                        }

                                        // Each nested box is opened and closed at once. In
                                        // relative mode the bounds test above compares raw
                                        // positions with the master size alone.
                                        PrintBox(b2);
                                        PrintBoxEnd(b2);

                                        if (AbsPosition)
                                        {
                                            // Restores the relative coordinates so repeated
                                            // renders do not pile up offsets.
                                            b2.XPos -= ss.MastroBox.XPos + ss.XPos;
                                            b2.YPos -= ss.MastroBox.YPos + ss.YPos;
                                        }
                                    }
                                }
                                // A section box is closed here only when it was printed and is not
                                // being held open for following must-continue sections.
                                if (PrintMustContinue && SectBox == null)
                                    PrintBoxEnd(STBox);
                                STBox = null;
                            }
                        } //fine IF per la sezione

                        // A must-continue run still open at the end of the master is closed before
                        // the master itself.
                        if (SectBox != null)
                        {
                            PrintBoxEnd(SectBox);
                            SectBox = null;
                        }

                        PrintBoxEnd(bx);
                    }
                }
            }
            else
                RenderEmptyPage();
            return true;
        }

        public virtual void Reset()
        {
            PrintingPage = null;
        }

        public virtual void RenderEmptyPage()
        {
            //Do nothing
        }

        /// <summary>
        /// Recursive form of the section walk in RenderPage for a box that owns subsections. Each
        /// matching non-empty subsection box is printed, its visible nested boxes go through
        /// PrintBox, and then the subsection is closed. There is no must-continue handling, and
        /// nothing happens when SubSections is null.
        /// </summary>
        public virtual void PrintBox(ARptBox Box)
        {
            if (Box.SubSections != null)
            {
                IEnumerator EN1 = Box.SubSections.GetEnumerator();
                while (EN1.MoveNext())
                {
                    ASection ss = (ASection)EN1.Current;
                    if (ss.MastroBox == Box && ss.GetFlag(SECT_NONEMPTY)) //la sezione appartiene al mastro box
                    {
                        ARptBox STBox = ss.GetAsARptBox(); //Nella lista dei subsectionbox ce ne è uno solo
                        if (AbsPosition)
                        {
                            STBox.XPos += ss.MastroBox.XPos;
                            STBox.YPos += ss.MastroBox.YPos;
                        }
                        // Going through PrintBox lets nested boxes with their own subsections be
                        // expanded the same way.
                        PrintBox(STBox);

                        for (int Index2 = 0; Index2 < ss.BoxList.Count; Index2++)
                        {
                            ARptBox b2 = (ARptBox)ss.BoxList[Index2];
                            if (b2.GetFlag(BOX_NONEMPTY))
                            {
                                if (AbsPosition)
                                {
                                    b2.XPos += ss.MastroBox.XPos + ss.XPos;
                                    b2.YPos += ss.MastroBox.YPos + ss.YPos;
                                    if (b2.Rotation == 0 &&
                                        (b2.XPos < 0 || b2.XPos > ss.MastroBox.XPos + ss.XPos + ss.MastroBox.Width ||
                                        b2.YPos < 0 || b2.YPos > ss.MastroBox.YPos + ss.YPos + ss.MastroBox.Height))
                                    {
                                        // As in RenderPage, a skipped box is shifted back to
                                        // relative coordinates.
                                        b2.XPos -= ss.MastroBox.XPos + ss.XPos;
                                        b2.YPos -= ss.MastroBox.YPos + ss.YPos;
                                        continue;
                                    }
                                }
                                else if (b2.Rotation == 0 &&
                                        (b2.XPos < 0 || b2.XPos > ss.MastroBox.Width ||
                                        b2.YPos < 0 || b2.YPos > ss.MastroBox.Height))
                                {
                                    // non dentro il box -> skip
                                    continue;
                                }

                                PrintBox(b2);
                                PrintBoxEnd(b2);

                                if (AbsPosition)
                                {
                                    b2.XPos -= ss.MastroBox.XPos + ss.XPos;
                                    b2.YPos -= ss.MastroBox.YPos + ss.YPos;
                                }
                            }
                        }
                        PrintBoxEnd(STBox);
                        STBox = null;
                    }

                }
            }
        }

        /// <summary>
        /// Base hook that does nothing; RenderPage and PrintBox call it to close a box they
        /// printed.
        /// </summary>
        public virtual void PrintBoxEnd(ARptBox Box)
        {
            //Do nothing?
        }

        public virtual void SetZoomLevel(int newZoomLevel)
        {
            ZoomLevel = newZoomLevel;
        }

        public virtual Boolean ProcessRequest(com.obrivia.ids.WebEntryPoint w, Boolean flData)
        {
            return true;
        }


        public virtual System.Drawing.Size GetPageSize()
        {
            return new System.Drawing.Size();
        }

        internal virtual float GetBorderSize()
        {
            return 3.0f;
        }


        //Chiamare SOLO per le builtin funcs
        //Prepara e Ritorna una ArrayList di SpanDiv
        public virtual ArrayList PrepareDivList(ARptBox Box)
        {
            //Nessun testo da costruire!
            if (!Box.GetFlag(BOX_NONEMPTY))
                return null;

            //Non e' gestibile con Span
            if (Box.Spans.Count == 0)
                return null;

            //Nuove SpanDiv Andranno Inserite qui
            ArrayList jString = new ArrayList();

            //Dimensioni del Box al netto del Margine
            CRect MarginRect = Box.GetRect();
            // Paddings stay zero when the box shows an image (ImageIdx not 0), so its text uses
            // the whole box rectangle.
            IDVariant ResLeftMargin = new IDVariant(0L);
            IDVariant ResTopMargin = new IDVariant(0L);
            IDVariant ResRightMargin = new IDVariant(0L);
            IDVariant ResBottomMargin = new IDVariant(0L);
            if (Box.ImageIdx == 0)
            {
                Box.GetPaddings(ResLeftMargin, ResTopMargin, ResRightMargin, ResBottomMargin);
            }
            // Deflate takes top, left, bottom and right in that order; the resulting width and
            // height bound every later wrap and vertical offset.
            MarginRect.Deflate(ResTopMargin.intValue(), ResLeftMargin.intValue(),
                    ResBottomMargin.intValue(), ResRightMargin.intValue());

            // This style alignment is only a starting value. Value lists, the single-span rule
            // after the loop and a non-default Box.Alignment can each replace it.
            int Align = Parent.VisualStyleList.Alignment(Box.VisAttrIdx, 1);

            // In the first pass every text span is cut into CSpanDiv pieces, each with an X offset
            // j on line Riga. Both carry over from span to span, so consecutive spans flow on the
            // same line. In the second pass ProcessLine fixes each line's Y and alignment.
            int j = 0; //Pos x corrente
            int Riga = 0; //Riga Corrente
            #region Sizing Dei Singoli Span per l'Allineamento
            //Attenzione: Dispendioso!
            //Cicla su tutti gli span del box
            for (int i = 0; i < Box.Spans.Count; i++)
            {
                ARptSpan ParSpan = (ARptSpan)Box.Spans[i];
                if (ParSpan == null)
                    continue;

                //Ignoriamo Span in cui ci sono immagini!
                if (!(ParSpan.Image == null || ParSpan.Image.IsEmpty()))
                    continue;

                if (!ParSpan.GetFlag(SPAN_NONEMPTY)) //no text to add!!
                    continue;


                #region Estimate Alignment Left - Converto in Offset spostando i singoli div!
                //Dapprincipio, recupero le Liste di Riga:
                //Per ogni Span: esse comprendono l'intero set di valori da stampare
                ArrayList VLs = ParSpan.ValueList;
                // Falls back to the parent span's value lists, so ParentRptSpan must exist
                // whenever the span's own list is null.
                if (VLs == null)
                {
                    if (ParSpan.ParentRptSpan.ValueList != null)
                        VLs = ParSpan.ParentRptSpan.ValueList;
                }

                //Ho delle Liste?
                if (VLs != null && VLs.Count > 0)
                {
                    //Allineamento di default -> sinistra
                    if (Align == ALIGNMENT_DEFAULT)
                        Align = ALIGNMENT_LEFT;
                }
                #endregion Estimate Alignment
                #region Calcolo Porzione Immagine

                // With a value source and this style flag set, j moves past an image from the
                // value list before any text is placed; VLs must hold that index. mPunti is 1 mm
                // in hundredths, or 254 thousandths of an inch. Example in millimetre mode: a
                // 96-pixel-wide image is 72 points, which is 2540 units, so j grows by 2640.
                if (!(ParSpan.ValueSourceIdx == -1))
                    if ((Parent.VisualStyleList.Flags(ParSpan.VisAttrIdx) & 0x00080000) > 0)
                    {
                        //Otteniamo gli estremi da considerare:
                        CRptSpanValItem it = (CRptSpanValItem)VLs[(int)ParSpan.ValueSourceIdx];

                        //Ridimensionamento: 1mm è + o - 3 punti
                        int mPunti = 100;
                        if (Parent.UM == UM_INCHES)
                            mPunti = 254;

                        //Carichiamo l'immagine se serve
                        if (it != null && it.ImagePath.Length > 0 && Parent.Parent.IsServlet && it.Image.ServletImage() == null)
                            it.Image.LoadServletImage(com.obrivia.ids.Glb.ToAbsolutePath((IWebEntryPoint)Parent.MainFrm, CBook.AdaptWebFileName(it.ImagePath)));

                        //Spostamento pari alla larghezza dell'immagine
                        j += FromPointsToPhysical((System.Single)it.Image.width() / 96f * 72f) + mPunti;
                    }
                // On the servlet device, a field span with DataType 10 and a MIME type holds a
                // file path in Text. An image file is loaded into the span, and the span is then
                // left out of text layout. A text file replaces Text with its content, and
                // MimeType is cleared so the file is not read again.
                if (Device == DEVICE_SERVLET)
                {
                    if (ParSpan.Text.Length > 0 &&
                        ParSpan.ParentRptSpan.FldIdx != -1 && ParSpan.ParentRptSpan.DataType == 10
                        && ParSpan.MimeType.Length > 0)
                    {
                        // Only the part before '/' is compared, so "image/png" becomes "image".
                        String r = ParSpan.MimeType;
                        if (r.IndexOf('/') != -1)
                            r = r.Substring(0, r.IndexOf('/'));

                        //Spit allow image from files
                        if (r == "image" && ParSpan.Image.IsEmpty())
                        {
                            ParSpan.Image.LoadServletImage(com.obrivia.ids.Glb.ToAbsolutePath((IWebEntryPoint)Parent.MainFrm, ParSpan.Text));
                            continue;
                        }

                        //Puo` leggere solo file di testo. Html vuoto per immagini fuori standard
                        if (r == "text")
                        {
                            //anche con readline da problemi se il file viene stampato da tomcat
                            try
                            {
                                // A read failure is swallowed and Text keeps the path, which is
                                // then laid out as ordinary text.
                                System.IO.StreamReader st = new System.IO.StreamReader(com.obrivia.ids.Glb.ToAbsolutePath((IWebEntryPoint)Parent.MainFrm, ParSpan.Text), System.Text.Encoding.Default);
                                ParSpan.Text = st.ReadToEnd();
                                st.Close();
                                ParSpan.MimeType = "";
                            }
                            catch (System.Exception)
                            { }
                        }
                    }
                }
                #endregion Porzione Immagine

                #region Build Auxiliary Data
                //Rientrando nel flusso precedente,
                //Carichiamo Font & v
                MyFont FT1 = (MyFont)Parent.VisualStyleList.Font((int)ParSpan.VisAttrIdx, 1, ParSpan.FontMod, (object)(Parent.MultiplePE) == (object)(this) ? 2 : 1);
                // Font metrics in points, converted to physical units once per span; every div of
                // the span shares them.
                int TextHeight = FromPointsToPhysical((System.Single)FT1.Height);
                int TextAscent = FromPointsToPhysical((System.Single)FT1.Ascent);
                int TextLineGap = FromPointsToPhysical((System.Single)FT1.LineGap);

                // Remembers the div count so that a span which produced no div can get a
                // placeholder further down.
                int StartDivs = jString.Count; //Numero spandiv prima di elaborare gli spans
                #region Consideriamo Lo Span Come Una Grande Stringa senza EOL
                //s e' la stringa da Spezzare!
                String s = ParSpan.Text;
                //Normalizziamo gli rn in n
                s = s.Replace("\r\n", "\n");
                // CRLF is folded first so it counts as one break, then a lone CR becomes LF.
                s = s.Replace('\r', '\n');

                //Cicla su N \n all' interno della stessa stringa
                while (s.Length > 0)
                {
                    // Each pass takes the text up to and including the next LF. The LF stays in
                    // the piece so ProcessLine can recognise a paragraph's last line when
                    // justifying.
                    int EOLpos = s.IndexOf('\n');

                    //Aggiunta di un blank per mandare a capo (avanzare riga
                    // a 0 pixel, se necessario) quando incontra simbolo 'A Capo'
                    String TexToManage = s;
                    if (EOLpos != -1)
                    {
                        //Consideriamo quando la stringa sorgente è del tipo \n\n
                        if (EOLpos == 0)
                        {
                            // A leading LF is a blank line: the piece becomes empty and one
                            // character is consumed.
                            TexToManage = "";
                            s = s.Substring(1);
                        }
                        else
                        {
                            TexToManage = s.Substring(0, EOLpos + 1);
                            s = s.Substring(EOLpos + 1);
                        }
                    }
                    else
                        s = ""; //Si esce
                    //Riga vuota dopo altro testo: si aggiunge un div vuoto
                    //con l'altezza del div precedente e si va a capo
                    if ((String.CompareOrdinal(TexToManage, "") == 0) && (EOLpos != -1)
                        && jString.Count > 0)
                    {
                        // A blank line after earlier divs becomes an empty div with the previous
                        // div's metrics, which ProcessLine uses for that line's height, and layout
                        // moves to a new line. A blank line before any div goes to the else branch
                        // instead, which adds nothing and starts a new line only if j is not zero.
                        CSpanDiv nsd = new CSpanDiv();
                        nsd.Span = ParSpan;
                        nsd.Point = new System.Drawing.Point(0, 0);
                        nsd.Riga = (System.Int16)Riga;
                        nsd.Text = "";
                        CSpanDiv tsd = (CSpanDiv)jString[jString.Count - 1];
                        nsd.TextHeight = tsd.TextHeight;
                        nsd.TextAscent = tsd.TextAscent;
                        nsd.TextLineGap = tsd.TextLineGap;
                        jString.Add(nsd);

                        Riga++;
                        j = 0;
                        continue;
                    }
                    else
                    {
                        while (TexToManage.Length > 0)
                        {
                            CSpanDiv sd = new CSpanDiv();
                            sd.Span = ParSpan;
                            System.Drawing.Graphics G = null; //Se sia a NULL, utilizza la misura sul Font del Form
                            FT1.GetCharacterPlacement(TexToManage, TexToManage.Length, sd.CharPos, G, this);

                            //Troncamenti Iterati
                            int StepChars;
                            // Finds how many characters fit in the remaining width,
                            // MarginRect.width - j. Example: width 1000, j 0, "ab cd" at 300 per
                            // character overflows at c (1200), so the piece breaks after the space
                            // and emits "ab " of width 900. Next, "cd" overflows at j 900 and
                            // moves to a new line.
                            int xx = -1;
                            bool AllFits = false;
                            while (true)
                            {
                                int jx = 0;
                                // CR and LF count as zero width, so a trailing LF never forces a
                                // wrap.
                                for (StepChars = 0; StepChars < TexToManage.Length; StepChars++)
                                {
                                    if (TexToManage[StepChars] != '\r' && TexToManage[StepChars] != '\n')
                                        jx += (int)sd.CharPos[StepChars];

                                    //Stop Qui
                                    if (jx > MarginRect.width - j)
                                        break;
                                }

                                //Tutto ci sta - esco
                                if (StepChars >= TexToManage.Length)
                                {
                                    AllFits = true;
                                    break;
                                }

                                //Cerca il troncamento su uno spazio
                                xx = StepChars - 1; //Qualora, spazio precedente!
                                for (; xx >= 0; xx--)
                                    if (IsWordBreak(TexToManage[xx]))
                                        break;

                                if (xx >= 0) break; //Troncamento pulito
                                if (j == 0) //Troncamento sporco
                                {
                                    // At line start with no break point, the piece is cut before
                                    // the overflowing character. If even the first character
                                    // overflows this gives 0, which is raised to 1 below so every
                                    // pass consumes text.
                                    xx = StepChars - 1;
                                    break;
                                }

                                // With text already on the line and no break point, the whole
                                // piece starts again on a fresh line with the full width instead
                                // of being cut mid-word.
                                Riga++; //a capo e si riprova
                                j = 0;
                            }
                            //Iterazione/inclusione fino a LastIs.

                            if (!AllFits)
                                StepChars = xx + 1; //E passo al successivo!

                            //Aggiunta di una nuova serie di [DIV]
                            if (StepChars == 0) StepChars = 1;

                            sd.Point = new System.Drawing.Point(j, 0);
                            sd.Riga = (System.Int16)Riga;
                            sd.Text = TexToManage.Substring(0, StepChars);
                            sd.TextHeight = (System.Int16)TextHeight;
                            sd.TextAscent = (System.Int16)TextAscent;
                            sd.TextLineGap = (System.Int16)TextLineGap;
                            if (TexToManage.Length > 0)
                            {
                                TexToManage = TexToManage.Substring(StepChars);
                            }
                            // TrimStart with an empty array removes leading white space, so the
                            // break space stays at the end of this div and the next div starts
                            // with a word; CharPos is measured again for the shorter piece on the
                            // next pass.
                            TexToManage = TexToManage.TrimStart(new char[]{});
                            //sd.TextWidth e' lunghezza in pixel di sd.Text
                            sd.TextWidth = 0;
                            // The width counts only the characters taken, skipping CR and LF.
                            // Adding it to j makes the next div start where this one ends.
                            for (int jyi = 0; jyi < StepChars; jyi++)
                            {
                                if (sd.Text[jyi] == '\r' || sd.Text[jyi] == '\n')
                                    continue;
                                sd.TextWidth += (int)sd.CharPos[jyi];
                            }
                            j += sd.TextWidth;
                            jString.Add(sd);
                        }

                        //Fine riga: si va a capo
                        if (EOLpos != -1 && j != 0)
                        {
                            // After an LF the next piece starts on a new line. When j is 0,
                            // nothing is on the current line yet, so no empty line is added.
                            j = 0;
                            Riga++;
                        }
                    }
                } //Cicla su \n
                #endregion
                // A span with a value source that produced no text still gets one empty div so it
                // keeps a position. Its heights come from the previous div, else from the parent
                // box's font height, else from the box height.
                if ((jString.Count == StartDivs) && ParSpan.ValueSourceIdx != -1)
                {
                    //Aggiunta
                    CSpanDiv nsd = new CSpanDiv();
                    nsd.Span = ParSpan;
                    nsd.Point = new System.Drawing.Point(0, 0);
                    nsd.Riga = (System.Int16)Riga;
                    nsd.Text = "";
                    if (jString.Count > 0)
                    {
                        CSpanDiv tsd = (CSpanDiv)jString[jString.Count - 1];
                        nsd.TextHeight = tsd.TextHeight;
                        nsd.TextAscent = tsd.TextAscent;
                        nsd.TextLineGap = tsd.TextLineGap;
                    }
                    else if (ParSpan.Parent != null && ParSpan.Parent.ParentRptBox != null)
                    {
                        nsd.TextHeight = ParSpan.Parent.ParentRptBox.FontHeight;
                        nsd.TextAscent = ParSpan.Parent.ParentRptBox.FontHeight;
                        nsd.TextLineGap = 0;
                    }
                    else
                    {
                        nsd.TextHeight = (short)Box.Height;
                        nsd.TextAscent = (short)Box.Height;
                        nsd.TextLineGap = 0;
                    }
                    jString.Add(nsd);
                }

                #endregion Build Auxiliary Data
            } //Cicla su Span		
            #endregion Alignment Dei Singoli Span
            #region last line minipar
            //La variabile Align serve nei Nesting: se una variabile
            //e' un MiniPar allora cio' che succede all'align e' tal quale ad
            //un campo tradizionale!
            ARptSpan lsp;
            // Alignment that is still default becomes left. A lone span whose data class is 1 and
            // that has no value lists is right-aligned instead, and a non-default Box.Alignment
            // then overrides all of this.
            if (Align == ALIGNMENT_DEFAULT)
            {
                Align = ALIGNMENT_LEFT;
                //Se si tratta di un singolo span a tal unico span e'
                //associata una linestring InLine
                if (Box.Spans.Count == 1 && Box.Spans[0] != null
                    && IDREGlb.ClassDT(((ARptSpan)(Box.Spans[0])).ParentRptSpan.DataType) == 1)
                {
                    Align = ALIGNMENT_RIGHT;
                    lsp = (ARptSpan)Box.Spans[0];
                    //Per il giro del nesting few
                    //C'e' del testo headly matto, quindi alignment NORMALE
                    if ((lsp.ValueList != null && lsp.ValueList.Count > 0)
                        || (lsp.ParentRptSpan.ValueList != null && lsp.ParentRptSpan.ValueList.Count > 0))
                    {
                        Align = ALIGNMENT_LEFT;
                    }
                }
            }
            //Sovrascrive...sempre nel caso del minipar
            if (Box.Alignment != ALIGNMENT_DEFAULT)
            {
                Align = Box.Alignment;
            }
            #endregion last line minipar
            #region Calculation And Alignment
            //Conversione mm/100 inch nuova!
            int Interlinea = (Int32)((float)Box.Interline * 25.4 * 100D / 72D);
            if (Parent.UM == UM_INCHES)
            {
                Interlinea = (Int32)(Interlinea / 2.54);
            }

            int CurrRiga = 0;
            //Per mezzo delle referenze
            IDVariant ptr_j = new IDVariant(0L);

            IEnumerator EN1 = jString.GetEnumerator(); //Cerca Un
            while (EN1.MoveNext())
            {
                CSpanDiv sd = (CSpanDiv)EN1.Current;
                // Riga values only grow in list order, so a change marks the end of a line; the
                // last line is processed after the loop.
                if (sd.Riga != CurrRiga)
                {
                    ProcessLine(jString, MarginRect.width, CurrRiga, ptr_j, Align, Interlinea);
                    CurrRiga = sd.Riga;
                }
            }

            ProcessLine(jString, MarginRect.width, CurrRiga, ptr_j, Align, Interlinea);

            #endregion Calculation And Alignment

            //Non si sa che decisione prendere al caso qui. Forziamo il testo a scendere in 
            //fondo (ignorando l'alignment), potrebbe avanzare spazio vuoto
            //o mancare testo alla fine - noi non ci interessiamo
            EN1 = jString.GetEnumerator(); //Cerca un CSpanDiv

            while (EN1.MoveNext())
            {
                CSpanDiv sd = (CSpanDiv)EN1.Current;
                if (sd.Riga == 1 && sd.Point.Y + sd.TextHeight - sd.TextAscent > Box.Height
                    && Box.VRsz != BOXVRESIZE_SCREEN)
                {
                    //Ricalculation
                    int jxo = -999; //Tracker Per l'x
                    EN1 = jString.GetEnumerator();
                    while (EN1.MoveNext())
                    {
                        sd = (CSpanDiv)EN1.Current;
                        sd.Riga = 0; //Cambia riga
                        if (jxo == -999)
                        {
                            jxo = sd.Point.X;
                        }
                        else
                        {
                            sd.Point.X = jxo;
                        }

                        sd.JustSpace = 0;
                        if (sd.DelSpaces != 0)
                        {
                            // Puts back the blanks ProcessLine trimmed, so text and width match
                            // the unwrapped piece again.
                            for (int kkk = 0; kkk < sd.DelSpaces; kkk++)
                                sd.Text += " ";
                            sd.TextWidth += sd.DelSpacesWidth;
                        }
                        jxo += sd.TextWidth;
                    }

                    ptr_j.@set(new IDVariant(0L));

                    CurrRiga = 0;
                    ProcessLine(jString, MarginRect.width, CurrRiga, ptr_j, Align, Interlinea);
                    break;
                }
            }

            // In justify mode, a div on the last processed line that ends a paragraph loses its
            // justify gap: every div to its right on that line moves back by it.
            if (Align == ALIGNMENT_JUSTIFY)
            {
                EN1 = jString.GetEnumerator(); //Cerca un CSpanDiv
                while (EN1.MoveNext())
                {
                    CSpanDiv sd = (CSpanDiv)EN1.Current;
                    if (sd.Riga == CurrRiga && sd.Span.IsLastLineOfParagraph())
                    {
                        IEnumerator EN2 = jString.GetEnumerator();
                        while (EN2.MoveNext())
                        {
                            CSpanDiv sd2 = (CSpanDiv)EN2.Current;
                            if (sd2.Riga == CurrRiga)
                            {
                                if (sd2.Point.X > sd.Point.X)
                                {
                                    sd2.Point.X = sd2.Point.X - sd.JustSpace;
                                }
                            }
                        } //EN2
                        sd.JustSpace = 0;
                    }
                }
            }

            int Valign = Box.VAlignment;
            if (Valign != VALIGNMENT_TOP && jString.Count != 0)
            {
                CSpanDiv sd = (CSpanDiv)jString[0];
                CSpanDiv sd2 = (CSpanDiv)jString[jString.Count - 1];
                // The text block runs from the first div's top (Y minus ascent) to the last div's
                // bottom.
                int TextHeight = sd2.Point.Y - sd2.TextAscent + sd2.TextHeight -
                        (sd.Point.Y - sd.TextAscent);
                int offset = 0;
                if (Valign == VALIGNMENT_CENTER)
                {
                    //centered
                    offset = (MarginRect.height - TextHeight) / 2;
                }
                else if (Valign == VALIGNMENT_BOTTOM)
                {
                    //bottom
                    offset = MarginRect.height - TextHeight;
                }
                // Only a positive offset is applied, so text taller than the box stays
                // top-aligned.
                if (offset > 0)
                {
                    EN1 = jString.GetEnumerator(); //Cerca un CSpanDiv
                    while (EN1.MoveNext())
                    {
                        sd = (CSpanDiv)EN1.Current;
                        sd.Point.Y += offset;
                    }
                }
            }

            return jString;
        }

        /// <summary>
        /// Lays out line riga. It takes the line's tallest height, largest ascent and total width,
        /// trims trailing blanks from its last div and spreads the divs when justifying. It then
        /// advances ypos by the interline, or else by the ascent for the first line and the height
        /// for later lines, sets every div's Y to that baseline and adds the alignment offset to X.
        /// Example: BoxWidth 1000, line width 600, centred gives offset 200.
        /// </summary>
        private void ProcessLine(ArrayList TheList, int BoxWidth, int riga, IDVariant ypos, System.Int32 BoxAlign, System.Int32 Interlinea)
        {
            //Calculation And Alignment
            int TotHeight = 0;
            int TotAscent = 0;
            int TotLineWidth = 0;
            CSpanDiv LastSpace = null;

            IEnumerator EN1 = TheList.GetEnumerator(); //Cerca Un CSpanDiv
            while (EN1.MoveNext())
            {
                CSpanDiv sd = (CSpanDiv)EN1.Current;
                if (sd.Riga == riga)
                {
                    TotHeight = System.Math.Max(TotHeight, (System.Int32)sd.TextHeight);
                    TotAscent = System.Math.Max(TotAscent, (System.Int32)sd.TextAscent);
                    TotLineWidth += sd.TextWidth;
                    LastSpace = sd;
                }
            }

            //delete extra blanks at the end of the line
            if (LastSpace != null && LastSpace.Text.Length > 0 && LastSpace.Text[LastSpace.Text.Length - 1] == ' ')
            {
                // Trailing blanks are cut from the line's last div and its width is measured
                // again. DelSpaces and DelSpacesWidth record what was removed so PrepareDivList
                // can restore it.
                int xi = LastSpace.Text.Length;
                LastSpace.Text = LastSpace.Text.TrimEnd(new char[]{});
                int xii = LastSpace.TextWidth;
                LastSpace.TextWidth = 0;
                for (int jyi = 0; jyi < LastSpace.Text.Length; jyi++)
                {
                    if (LastSpace.Text[jyi] == '\r' || LastSpace.Text[jyi] == '\n')
                        continue;
                    LastSpace.TextWidth += (int)LastSpace.CharPos[jyi];
                }
                TotLineWidth -= xii - LastSpace.TextWidth;
                LastSpace.DelSpaces = (short)(xi - LastSpace.Text.Length);
                LastSpace.DelSpacesWidth = (short)(xii - LastSpace.TextWidth);
            }

            //l'ultima linea di paragrafo va sempre allineata a sinistra
            if ((BoxAlign == ALIGNMENT_JUSTIFY) && (LastSpace != null) &&
                    (LastSpace.Text.Length > 0) && LastSpace.Text[
                    LastSpace.Text.Length - 1] == '\n')
            {
                BoxAlign = ALIGNMENT_LEFT;
            }

            //Caso in cui effettivamente giustifico
            if ((BoxAlign == ALIGNMENT_JUSTIFY) && (TotLineWidth > 0))
            {
                EN1 = TheList.GetEnumerator();
                while (EN1.MoveNext())
                {
                    CSpanDiv sd2 = (CSpanDiv)EN1.Current;
                    if (sd2.Riga == riga)
                    {
                        // A div's gap is its share of the box width in proportion to its text
                        // width, minus its own character widths; every div further right on the
                        // line moves by that gap. Example: BoxWidth 1000 with divs of 300 and 200
                        // gives the first a gap of 300, so the second moves from X 300 to 600.
                        sd2.JustSpace = (System.Int16)(BoxWidth * sd2.TextWidth / TotLineWidth);
                        for (int jn = sd2.Text.Length - 1; jn >= 0; jn--)
                        {
                            if (sd2.Text[jn] == '\r' || sd2.Text[jn] == '\n')
                                continue;
                            sd2.JustSpace -= (System.Int16)sd2.CharPos[jn];
                        }

                        IEnumerator EN2 = TheList.GetEnumerator();
                        while (EN2.MoveNext())
                        {
                            CSpanDiv sd = (CSpanDiv)EN2.Current;
                            if (sd.Riga == riga)
                            {
                                if (sd.Point.X > sd2.Point.X)
                                {
                                    sd.Point.X = sd.Point.X + sd2.JustSpace;
                                }
                            }
                        } //EN2
                    }
                } //EN1
            }

            //now calculate the next Y value
            if (Interlinea > 0)
                //use Interlinea mm
                ypos.@set(new IDVariant((long)(ypos.intValue() + Interlinea)));
            else
                //use the largest height
                ypos.@set(new IDVariant((long)(ypos.intValue() + ((riga == 0) ? TotAscent : TotHeight))));

            // The offset is clamped at 0, so a line wider than the box stays left-aligned.
            int offset = GetOffsetAlign(BoxWidth, BoxAlign, TotLineWidth);

            if (offset < 0)
                offset = 0;
            EN1 = TheList.GetEnumerator();
            while (EN1.MoveNext())
            {
                CSpanDiv sd = (CSpanDiv)EN1.Current;
                if (sd.Riga == riga)
                {
                    sd.Point.Y = ypos.intValue();
                    sd.Point.X += offset;
                }
            }
        }

        /// <summary>
        /// Justify and default codes get no offset here; justify spacing is handled in ProcessLine.
        /// </summary>
        private int GetOffsetAlign(int BoxWidth, System.Int32 BoxAlign, int TotLineWidth)
        {
            switch (BoxAlign)
            {
                case ALIGNMENT_LEFT:
                    return 0;
                case ALIGNMENT_CENTER:
                    return (BoxWidth - TotLineWidth) / 2;
                case ALIGNMENT_RIGHT:
                    return BoxWidth - TotLineWidth;
                default:
                    return 0;
            }
        }

        //Rileva fine parola
        private bool IsWordBreak(char ch)
        {
            if (ch == ' ')
                return true;

            if (ch == '-')
            {
                // A hyphen counts as a break point except when the main frame is a web entry point
                // reporting the IE browser class.
                if (Parent.MainFrm is com.obrivia.ids.WebEntryPoint &&
                    ((com.obrivia.ids.WebEntryPoint)Parent.MainFrm).BrowserClass == BROWSERCLASS_IE)
                {
                    return false;
                }
                return true;
            }

            return false;
        }




        public virtual float FromPhysicalToPoints(int mminch)
        {
            // Millimetre mode divides hundredths of a millimetre by 100 and by 25.4, inch mode
            // divides thousandths of an inch by 1000, and inches times 72 give points. Example:
            // 2540 in millimetre mode is 72 points.
            float result = (float)(this.Parent.UM == UM_MILLIMETERS ? mminch / 100f / 25.4 : (mminch / 1000f));
            return result * 72.0f;
        }
        public virtual int FromPointsToPhysical(float points)
        {
            // Inverse of FromPhysicalToPoints, truncating toward zero. Example: 36 points gives
            // 1270 in millimetre mode and 500 in inch mode.
            float result = (points / 72.0f);
            if (Parent.UM == UM_MILLIMETERS)
                return (int)(result * 25.4 * 100);
            else
                return (int)(result * 1000);
        }

        public virtual String RemoveEOLandLF(String Text)
        {
            // CR is turned into LF first, so the loop removes both kinds. Example: a, CR, LF, b
            // becomes ab.
            Text = Text.Replace('\r', '\n');
            for (int i = Text.IndexOf("\n"); i != -1; i = Text.IndexOf("\n"))
            {
                Text = Text.Remove(i, 1);
            }
            return Text;
        }

        /// <summary>
        /// Fits an image into the box edges by changing the ImgLeft, ImgTop, ImgRight and ImgBottom
        /// references in place. Enlarge keeps the whole image inside the box and centres it on the
        /// short side. Reduce fills the box and centres the overflow, which gives negative
        /// half-offsets. Example (non-PDF): box 100 by 100 and image 200 by 100 give ratio 0.5;
        /// enlarge makes the height 50 and moves it down 25, reduce makes the width 200 and moves
        /// it left 50.
        /// </summary>
        public void HandleStretch(int Stretch, ARptBox Box, com.obrivia.idre.pdf.images.PdfImage Pict, string ImgPath, double BoxLeft, double BoxTop, double BoxRight, double BoxBottom, IDVariant ImgLeft, IDVariant ImgTop, IDVariant ImgRight, IDVariant ImgBottom)
        {
            if (Stretch == STRETCH_DONT)
                return;

            // For the HTML engine, box-HTML mode only sets right and bottom to -1 and needs no
            // image.
            if (Stretch == STRETCH_BOX_HTML && this is CPEHTML)
            {
                ImgRight.@set(new IDVariant((System.Int64)(-1)));
                ImgBottom.@set(new IDVariant((System.Int64)(-1)));
                return;
            }

            System.Boolean flush = false;
            // When no image object is given but a path is, the file is read whole and added as a
            // PDF image. A load failure is recorded against the book and leaves the rectangle
            // unchanged.
            if (Pict == null && ImgPath.Length > 0)
            {
                try //WATCHOUT - Image could not have been loaded
                {
                    System.IO.FileStream f = new System.IO.FileStream(ImgPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    System.IO.BufferedStream ff = new System.IO.BufferedStream(f);
                    int limit = (System.Int32)f.Length;
                    byte[] buffer = new byte[limit];
                    ff.Read(buffer, 0, buffer.Length);
                    ff.Close();
                    Pict = idre.pdf.PdfDocument.AddImage(buffer, buffer.Length);
                }
                catch (System.Exception ex)
                {
                    ((IWebEntryPoint)Parent.MainFrm).getDTTObj().AddException(
                        Parent.Parent.ParentS.iGuid, "CPEBase::HandleStretch", "Book " + Parent.Parent.GetObjName(0) +
                                   "': Error while loading image", ex);
                    //5.5: Error Management - wrong images

                    return;
                }
                flush = true;
            }

            if (Pict == null)
                return;

            int ImgWidth = Pict.Width;
            int ImgHeight = Pict.Height;

            // Height over width; both fitted sizes below come from it.
            float ratio = ((System.Single)ImgHeight / (System.Single)ImgWidth);

            if ((Stretch == STRETCH_BOX_HTML) && this is CPEPDF)
            {
                // For the PDF engine, box-HTML mode keeps the natural size: 96-dpi pixels become
                // points and the bottom is placed below the top with a negative extent. Example:
                // 192 by 96 pixels gives 144 by 72 points.
                ImgRight.@set(new IDVariant(ImgLeft.dblValue() + ImgWidth / 96.0 * 72.0));
                ImgBottom.@set(new IDVariant(ImgTop.dblValue() + ImgHeight / 96.0 * 72.0 * -1));
                return;
            }

            // scaleWidth is the height the image needs at the box width, and scaleHeight is the
            // width it needs at the box height. Box heights are negated for PDF, so BoxBottom -
            // BoxTop is expected to be negative there.
            System.Double scaleWidth = (BoxRight - BoxLeft) * ratio;
            System.Double scaleHeight = ((BoxBottom - BoxTop) / ratio) * (this is CPEPDF ? -1 : 1);

            // True when the image is relatively taller than the box.
            if (scaleWidth > ((BoxBottom - BoxTop) * (this is CPEPDF ? -1 : 1)))
            {
                if (Stretch == STRETCH_ENLARGE)
                {
                    ImgRight.@set(new IDVariant(ImgLeft.dblValue() + scaleHeight));
                    System.Double halfWidth = (BoxRight - BoxLeft - (ImgRight.dblValue() - ImgLeft.dblValue())) /
                                              2;
                    ImgLeft.@set(new IDVariant(ImgLeft.dblValue() + halfWidth));
                    ImgRight.@set(new IDVariant(ImgRight.dblValue() + halfWidth));
                }
                else if (Stretch == STRETCH_REDUCE)
                {
                    ImgBottom.@set(new IDVariant(ImgTop.dblValue() + scaleWidth));
                    System.Double halfHeight = (BoxBottom - BoxTop -
                                                (ImgBottom.dblValue() -
                                                             ImgTop.dblValue())) /
                                               2;
                    ImgTop.@set(new IDVariant(ImgTop.dblValue() + halfHeight));
                    ImgBottom.@set(new IDVariant(ImgBottom.dblValue() + halfHeight));
                }
            }
            else
            {
                if (Stretch == STRETCH_ENLARGE)
                {
                    ImgBottom.@set(new IDVariant(ImgTop.dblValue() + scaleWidth));
                    System.Double halfHeight = (BoxBottom - BoxTop -
                                                (ImgBottom.dblValue() -
                                                             ImgTop.dblValue())) /
                                               2;
                    ImgTop.@set(new IDVariant(ImgTop.dblValue() + halfHeight));
                    ImgBottom.@set(new IDVariant(ImgBottom.dblValue() + halfHeight));
                }
                else if (Stretch == STRETCH_REDUCE)
                {
                    ImgRight.@set(new IDVariant(ImgLeft.dblValue() + scaleHeight));
                    System.Double halfWidth = (BoxRight - BoxLeft - (ImgRight.dblValue() - ImgLeft.dblValue())) /
                                              2;
                    ImgLeft.@set(new IDVariant(ImgLeft.dblValue() + halfWidth));
                    ImgRight.@set(new IDVariant(ImgRight.dblValue() + halfWidth));
                }
            }
            if (flush)
            {
                //image is not owned by the Pdf of the page and there is no reference
                //after this method so I don't see the need to leave the copted image
                //to unload.
                Pict = null;
            }
        }

        /// <summary>
        /// Writes the RD3 rendering of the current page, or of its page range, into the given XML
        /// nodes and returns the OR of the page results.
        /// </summary>
        virtual internal bool RD3RenderDifference(XMLNode mynode, XMLNode pnode, bool fulltree)
        {
            bool rv = false;
            // With CacheSize 1, PrintingPage is diffed against the single LastRD3Page. Larger
            // sizes keep LastRD3MultiPages as a per-page cache, which expects that array to exist
            // already, as created by the empty-page branch below.
            if (CacheSize != 1)
            {
                //resettando la cache deletiamo PrintingPage
                if (PrintingPage != null)
                {
                    //stabilisco il range di pagine renderizzate
                    IDVariant fpage = new IDVariant(0L);
                    IDVariant lpage = new IDVariant(0L);
                    // GetPageIntervals gives the 1-based first and last page of the range. These
                    // become 0-based indexes with the last clamped to the page list, and the range
                    // must fit the cache array because slot i - first is written.
                    Parent.GetPageIntervals(PrintingPage.PageNum, fpage, lpage);

                    int first = fpage.intValue() - 1;
                    int last = lpage.intValue() - 1;

                    if (last >= Parent.PagesList.Count)
                        last = Parent.PagesList.Count - 1;

                    //resetto la cache col nuovo range
                    APage[] newLastRD3MultiPages = LastRD3MultiPages;
                    // The old array stays the lookup source for earlier renderings while a fresh
                    // array of the same length is filled.
                    LastRD3MultiPages = new APage[newLastRD3MultiPages.Length];

                    for (int i = first; i <= last; i++)
                    {
                        APage rp = (APage)Parent.PagesList[i];
                        if (rp != null)
                        {
                            LastRD3MultiPages[i - first] = rp;

                            // Pages already marked in RD3PageCache are not rendered again here.
                            if (!Parent.Parent.ParentS.RD3PageCache.ContainsKey(rp.PageNum))
                            {
                                //cerco la lastpage giusta in newLastRD3MultiPages
                                APage lastpage = null;
                                // With fulltree no earlier rendering is looked up, so each
                                // unmarked page in range gets a full render.
                                if (!fulltree)
                                    for (int j = 0; j < newLastRD3MultiPages.Length && lastpage == null; j++)
                                    {
                                        if (newLastRD3MultiPages[j] != null && newLastRD3MultiPages[j].PageNum == rp.PageNum)
                                            lastpage = newLastRD3MultiPages[j];
                                    }

                                if (lastpage == null)
                                {
                                    // A page with no earlier rendering is written in full under
                                    // mynode; otherwise only its difference from the earlier one
                                    // goes under pnode.
                                    if (rp.RD3RenderDifference(mynode, true, null))
                                        rv = true;
                                }
                                else
                                {
                                    rv |= rp.RD3RenderDifference(pnode, false, lastpage);
                                }
                                Parent.Parent.ParentS.RD3PageCache[rp.PageNum] = true;
                            }
                        }
                    }
                }
                else
                    LastRD3MultiPages = new APage[CacheSize];
            }
            else if (PrintingPage != null)
            {
                // Single-page mode: a full tree goes under mynode, and a difference against
                // LastRD3Page goes under pnode.
                XMLNode xnode = fulltree ? mynode : pnode;
                rv = PrintingPage.RD3RenderDifference(xnode, fulltree, LastRD3Page);
            }


            // Kept for the next call in both modes, and set to null when no page is set.
            LastRD3Page = PrintingPage;
            return rv;
        }

        internal ARptSpan RD3FindSpan(String spanid)
        {
            // Both lookups go through PrintingPage, so a page must be set.
            return PrintingPage.RD3FindSpan(spanid);
        }

        internal ARptBox RD3FindBox(String boxid)
        {
            return PrintingPage.RD3FindBox(boxid);
        }
    }
}
