using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Globalization;

namespace com.obrivia.idre.pdf
{
    /// <summary>
    /// <p><code>PdfDocument</code> implements all the methods to produce a PDF document.<br/>
    /// Class users will mainly interact with this class to add text, images, and other graphics.
    /// Below an example for the creation of a PDF document with this library:</p>
    /// <code>
    /// // creates a PDF document<br/>
    /// PdfDocument PdfDoc = new PdfDocument();<br/>
    /// <br/>
    /// // sets Author info<br/>
    /// PdfDoc.SetDocumentInfo(PdfDocument.DI_AUTHOR, "Author Name")<br/>
    /// <br/>
    /// // adds a page in the PDF<br/>
    /// PdfDoc.AddPage(612, 792);<br/>
    /// <br/>
    /// // adds a standard font to the PDF<br/>
    /// PdfDoc.AddFont("Times-Roman");<br/>
    /// <br/>
    /// // sets the currently active font<br/>
    /// PdfDoc.SetTextFont(PdfDoc.CurrFont, 24D);<br/>
    /// <br/>
    /// // sets the position of text (from left border, and from bottom border)<br/>
    /// PdfDoc.SetTextPosition(144D, 600D);<br/>
    /// <br/>
    /// // writes the text on the graphic state<br/>
    /// PdfDoc.AddText("Hello World !");<br/>
    /// <br/>
    /// // saves the document on c:/test.pdf<br/>
    /// PdfDoc.Save("c:/test.pdf");
    /// </code>
    /// </summary>
	[Serializable]
    public sealed class PdfDocument
	{
		// page sizes in pixel at 72 dpi
        /// <summary>
        /// US Letter Paper (8.5 x 11 in, or 215.9 x 279.4 mm)
        /// </summary>
        public static readonly CDblSize PAGE_LETTER = new CDblSize(612, 792);
		/// <summary>
		/// US Legal Paper (8.5 x 14 in, or 215.9 x 355.6 mm)
		/// </summary>
        public static readonly CDblSize PAGE_LEGAL  = new CDblSize(612, 1008);
		/// <summary>
		/// A0 Paper (841 x 1189 mm, 33.10 x 46.81 in)
		/// </summary>
        public static readonly CDblSize PAGE_A0 = new CDblSize(2380, 3368);
		/// <summary>
		/// A1 Paper (594 x 841 mm, 23.39 x 33.10 in)
		/// </summary>
        public static readonly CDblSize PAGE_A1 = new CDblSize(1684, 2380);
		/// <summary>
		/// A2 Paper (420 x 594 mm, 16.54 x 23.39 in)
		/// </summary>
        public static readonly CDblSize PAGE_A2 = new CDblSize(1190, 1684);
		/// <summary>
		/// A3 Paper (297 x 420 mm, 11.69 x 16.54 in)
		/// </summary>
        public static readonly CDblSize PAGE_A3 = new CDblSize(842, 1190);
		/// <summary>
		/// A4 Paper (210 x 297 mm, 8.27 x 11.69 in)
		/// </summary>
        public static readonly CDblSize PAGE_A4 = new CDblSize(595, 842);
		/// <summary>
		/// A5 Paper (148 x 210 mm, 5.83 x 8.27 in)
		/// </summary>
        public static readonly CDblSize PAGE_A5 = new CDblSize(421, 595);
		/// <summary>
		/// B0 Paper (1000 x 1414 mm, 39.37 x 55.67 in)
		/// </summary>
        public static readonly CDblSize PAGE_B0 = new CDblSize(2836, 4008);
		/// <summary>
		/// B1 Paper (707 x 1000 mm, 27.83 x 39.37 in)
		/// </summary>
        public static readonly CDblSize PAGE_B1 = new CDblSize(2004, 2836);
		/// <summary>
		/// B2 Paper (500 x 707 mm, 19.69 x 27.83 in)
		/// </summary>
        public static readonly CDblSize PAGE_B2 = new CDblSize(1418, 2004);
		/// <summary>
		/// B3 Paper (353 x 500 mm, 13.90 x 19.69 in)
		/// </summary>
        public static readonly CDblSize PAGE_B3 = new CDblSize(1002, 1418);
		/// <summary>
		/// B4 Paper (250 x 353 mm, 9.84 x 13.90 in)
		/// </summary>
        public static readonly CDblSize PAGE_B4 = new CDblSize(709, 1002);
		/// <summary>
		/// B5 Paper (176 x 250 mm, 6.93 x 9.84 in)
		/// </summary>
        public static readonly CDblSize PAGE_B5 = new CDblSize(501, 709);
		/// <summary>
		/// Tabloid (11 x 17 in, or 279.4 x 431.8 mm)
		/// </summary>
        public static readonly CDblSize PAGE_11X17 = new CDblSize(792, 1224);

        /// <summary>
        /// Toggles the dplaying of the toolbar
        /// </summary>
        public const string VP_HIDETOOLBAR = "/HideToolbar";
        /// <summary>
        /// Toggles the displaying of the menubar
        /// </summary>
        public const string VP_HIDEMENUBAR = "/HideMenubar";
        /// <summary>
        /// Toggles the window fitting
        /// </summary>
        public const string VP_FITWINDOW = "/FitWindow";
        /// <summary>
        /// Toggles the window centering
        /// </summary>
        public const string VP_CENTERWINDOW = "/CenterWindow";
        /// <summary>
        /// Document Title
        /// </summary>
        public const string DI_TITLE = "/Title";
        /// <summary>
        /// Document Author
        /// </summary>
        public const string DI_AUTHOR = "/Author";
        /// <summary>
        /// Document Subject
        /// </summary>
        public const string DI_SUBJECT = "/Subject";
        /// <summary>
        /// Description of Document Contents (Keywords)
        /// </summary>
        public const string DI_KEYWORDS = "/Keywords";
        /// <summary>
        /// Document Creator
        /// </summary>
        public const string DI_CREATOR = "/Creator";
        /// <summary>
        /// Document Producer
        /// </summary>
        public const string DI_PRODUCER = "/Producer";

        /// <summary>
        /// Carriage return chars (used for size calculation)
        /// </summary>
        public static readonly int CR_LEN = CR.Length;
        /// <summary>
        /// Carriage return char used for graphic commands (parsed by JPDF conversion routines)
        /// </summary>
		public const string		CR = "\n";

        /// <summary>
        /// Changes page dimensions to landscape
        /// </summary>
        /// <param name="Src">Values in portrait</param>
        /// <returns>Values in landscape</returns>
        public static CDblSize LANDSCAPE(CDblSize Src)
        {
            // Swaps width and height on the value passed in, so a portrait size such as 612 x 792
            // comes back as 792 x 612.
            double tmp = Src.cx;
            Src.cx = Src.cy;
            Src.cy = tmp;

            return Src;
        }
		
		/// <summary>
        /// Stores the current page that is being worked on
        /// </summary>
		public PdfDictionary	CurrPage;
        /// <summary>
        /// Stores the font of text that is currently being added to a page
        /// </summary>
		public PdfFont			CurrFont;
        /// <summary>
        /// Stores the height of the font that is currently being displayed
        /// </summary>
		public double				CurrFontHeight;
        /// <summary>
        /// Stores the information for a graphic state
        /// </summary>
		public PdfGraphics		CurrGraphState;

		/// <summary>
		/// Stores the catalog dictionary that contains references to other objects defining the document's content
		/// </summary>
		public PdfDictionary	DocCatalog;
		/// <summary>
		/// Stores the outline dictionary that display the document's contents on the screen
		/// </summary>
		public PdfDictionary	DocOutlines;
		/// <summary>
		/// Stores the last outline object entered on the outlines dictionary
		/// </summary>
		private PdfDictionary	LastOutlineObj;
		/// <summary>
		/// Stores all of the document info such as Author, Title, Subject, Creation Date, ...
		/// </summary>
		public PdfDictionary	DocInfo;

		/// <summary>
		/// Stores the hierarchy of the pages in the document
		/// </summary>
		public PdfDictionary	DocPages;
		/// <summary>
		/// Stores a list of all of the extended graphics states in the PDF
		/// </summary>
        internal ArrayList      ExtGRStates = new ArrayList();

        /// <summary>
        /// Stores references to the root of the object structure, encryption info, etc.
        /// </summary>
        public PdfDictionary    Trailer = new PdfDictionary();

		/// <summary>
		/// Stores the version of the PDF file
		/// </summary>
		public float			Version;
		/// <summary>
		/// Stores the last XREF position in the PDF file
		/// </summary>
		private long				LastXREFPos;	// Last position of xref table in the file
		/// <summary>
		/// Stores a list of all the objects contained in the file
		/// </summary>
		private ArrayList		Children = new ArrayList();
		/// <summary>
		/// Stores the images already loaded from file, by path
		/// </summary>
		private Hashtable		AddedImages = new Hashtable();
		/// <summary>
		/// Stores the id of the last object added to the PDF file
		/// </summary>
		private int				LastID;

		/// <summary>
		/// Creates a new PDF document
		/// </summary>
		public PdfDocument()
		{
			// The header writes this with one decimal, so 1.3 becomes "%PDF-1.3".
			Version = 1.3f;

			// resetting document state
			LastXREFPos		= -1;
            // -1 for the font height means no text has been placed yet; AddText with Height -1
            // passes this value on until a real height is given.
            CurrPage        = null;
			CurrFont		= null;
			CurrFontHeight	= -1;
			CurrGraphState	= null;
			LastID			= 0;
			DocOutlines		= null;
			LastOutlineObj	= null;

			// adding References to the various nodes in the document
			// default catalog
			DocCatalog = new PdfDictionary();
			// AddChild hands out IDs in call order, so the catalog gets object 1, the page tree 2
			// and the info dictionary 3; the xref table relies on that order.
			AddChild(DocCatalog);

			// default page root
			DocPages = new PdfDictionary();
			AddChild(DocPages);

			DocPages.Add("/Type", "/Pages");
			// The page tree starts with an empty kids array and a count of zero; AddPage
			// increments both.
			PdfArray kids = new PdfArray();
			kids.Doc = this;
			DocPages.Add("/Kids", kids);
			// adds an empty page tree
			DocPages.Add("/Count", 0);

			DocCatalog.Add("/Type", "/Catalog");
			// The flag makes the catalog store an indirect reference to the page tree rather than
			// a copy of its contents.
			DocCatalog.Add("/Pages", DocPages, true);
			// no display by default
			DocCatalog.Add("/PageMode", "/UseNone");

			// default document info
			DocInfo = new PdfDictionary();
			AddChild(DocInfo);
			// The trailer is not a numbered child; it only points to the info dictionary by
			// reference and is written after the xref table.
			Trailer.Add("/Info", DocInfo, true);
		}

		/// <summary>
		/// Adds a new child to the PdfDocument (should be used only by the PdfDocument class)
		/// </summary>
		/// <param name="NewObj">New Child Object</param>
		public void AddChild(PdfObject NewObj)
		{
			// IDs start at 1 and rise by one per call, so the position of an object in Children is
			// always its ID minus one; WriteXref writes entries in Children order and depends on
			// this.
			NewObj.ID = ++LastID;
			NewObj.Doc = this;
			Children.Add(NewObj);
		}

		/// <summary>
		/// Retrieves a PdfObject by ID (used by the parser)
		/// </summary>
		/// <param name="ID">The ID of the object to be retrieved</param>
		/// <return>The PdfObject in the collection with the matching ID, null if not found</return>
		public PdfObject GetObjectByID(int ID)
		{
			// Linear search through every object; returns null when no ID matches, including for 0
			// and negative IDs.
			IEnumerator Enum = Children.GetEnumerator();
			while (Enum.MoveNext()) 
			{
				PdfObject obj = (PdfObject) Enum.Current;

				if (obj.ID == ID)
					return obj;
			}

			return null;
		}

		/// <summary>
		/// Saves a PDF file
		/// </summary>
		/// <param name="FileName">File Path</param>
		/// <returns>0 if OK, 1 if IOException was thrown, 2 if any other type of exception was thrown</returns>
		public int Save(String FileName)
		{
			// The creation date is rebuilt on every save, so saving the same document twice gives
			// each file its own timestamp.
			String 
				TimeStr = DateTime.Now.ToString("'D:'yyyyMMddHHmmss"),
				Tm; // time zone string
			double
				off = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMilliseconds;
			// When daylight saving is active one hour is taken off the offset. For example, an
			// offset of +2 hours during daylight saving becomes 7200000 - 3600000 = 3600000 ms,
			// written as "+01'00".
			if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now)) // daylight saving time (DST)
				off -= (double) 60*60*1000;

			// removing decimal part from hours and minutes
			Tm = (off<=0?"-":"+") 
				+ (Math.Floor(Math.Abs(off/1000)/3600).ToString("00"))
				+ @"'"
				// taking the fractional part of hours (in minutes)
				+ ((Math.Abs(off/1000)%3600/60).ToString("00"));

			// Written as a literal string in parentheses; the value is overwritten by each Save
			// because Add is called on the same key.
			DocInfo.Add("/CreationDate", "("+TimeStr+Tm+")");

			// prepare the document for writing (empty temporary objects)
			if (DocOutlines != null && LastOutlineObj != null)
				DocOutlines.Add("/Last", LastOutlineObj, true);

			// The last bookmark is only known once all bookmarks have been added, so /Last is
			// attached here rather than in AddOutline.
			IEnumerator Enum;
			PdfObject obj;
			try
			{
				// Every object is formatted before the file is opened, so that each object's data
				// and size are final before positions on file are recorded during writing.
				Enum = Children.GetEnumerator();
				while (Enum.MoveNext()) 
				{
					obj = (PdfObject) Enum.Current;
					obj.FormatObject();
				}		

				// FileMode.Create truncates an existing file of the same name.
				FileStream ar = new FileStream(FileName, FileMode.Create);

				// Header, objects, xref and trailer must be written in this order: the xref
				// records each object's offset from the start of the file and the trailer records
				// where the xref begins.
				WriteHeader(ar);
       
				// saving objects
				Enum = Children.GetEnumerator();
				while (Enum.MoveNext())
				{			              
					obj = (PdfObject) Enum.Current;
					// Each object records its own position on file while saving; WriteXref reads
					// those positions back afterwards.
					obj.Save(ar);
				}

				// WriteXref must come before WriteTrailer because it sets LastXREFPos, which the
				// trailer writes after "startxref".
				WriteXref(ar);
				WriteTrailer(ar);

				ar.Close();
				ar = null;

				// document has been saved OK
				return 0;
			}
			catch (IOException e)
			{
				// Errors are reported through the return code and standard error instead of being
				// thrown; callers must check for 1 or 2.
				Console.Error.WriteLine("[PdfDocument::Save] File error: " + e.Message + "\n" + e.StackTrace);
				Console.Error.Flush();
				return 1;
			}
			catch (Exception e)
			{
				// Any non-IO failure, including one from FormatObject before the file is opened,
				// ends up here with return code 2.
				Console.Error.WriteLine("[PdfDocument::Save] Generic error: " + e.Message + "\n" + e.StackTrace);
				Console.Error.Flush();
				return 2;
			}
		}

		/// <summary>
		/// Writes the following fields:
		/// <ul>
		///		<li>PREAMBULE: % followed by ASCII characters &#226 &#227 &#207 &#211</li> 
		///		<li>SPECIFICATION VERSION OF PDF</li>
		/// </ul>
		/// </summary>
		/// <param name="ar">Output with which the PDF file is saved</param>
		public void WriteHeader(FileStream ar)
		{
			// header string
			NumberFormatInfo nfi = new NumberFormatInfo();
			// A fixed "." separator keeps the version readable on machines whose culture uses a
			// comma, e.g. "1.3" instead of "1,3".
			nfi.NumberDecimalSeparator = ".";
			String Str = "%PDF-" + Version.ToString(@"0.0", nfi) + CR;
			// The byte count is taken from the string length, which matches only while the header
			// stays plain ASCII.
			ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Str), 0, Str.Length);

			// comment that also allows to detect binary files (4 signal bytes >= 128)
			ar.WriteByte(0x25);		// "%"
			// These four bytes are all 128 or above, which marks the file as binary for tools that
			// inspect the start of the file.
			ar.WriteByte(0xE2);
			ar.WriteByte(0xE3);
			ar.WriteByte(0xCF);
			ar.WriteByte(0xD3);
			// The line is closed with the same single-character line end used elsewhere in the
			// file.
			ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(CR), 0, CR.Length);
		}

		/// <summary>
		/// Writes PDF X Reference Table
		/// </summary>
		/// <param name="ar">Output with wich the PDF file is saved</param>
		public void WriteXref(FileStream ar)
		{
			// flush output stream
			ar.Flush();

			// position of last xref .minus. 1
			LastXREFPos = ar.Position;

			// XREF string
			String Str = "xref" + CR;
			// LastXREFPos points to the start of this "xref" keyword, which is the offset the
			// trailer must report.
			ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Str), 0, Str.Length);

			// XREF item string
			Str = "0 " + (LastID+1) + CR;
			// One subsection starting at object 0 with LastID + 1 entries: entry 0 plus one entry
			// per numbered object. With 3 objects this writes "0 4".
			ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Str), 0, Str.Length);
	
			// empty item at index 0 marking the beginning of the free list
			Str = "0000000000 65535 f\r\n";
			// Each entry is exactly 20 bytes: 10 digits, space, 5 digits, space, one letter, then
			// CR LF. The CR LF ending here is required for that fixed width, unlike the "\n" used
			// elsewhere.
			ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Str), 0, Str.Length);

			IEnumerator Enum = Children.GetEnumerator();
			while (Enum.MoveNext())
			{			              
				// Entries are written in Children order, which equals ID order because AddChild
				// assigns IDs sequentially; reordering Children would break the table.
				PdfObject obj = (PdfObject) Enum.Current;

				// xref object string
				Str = obj.PosOnFile.ToString("0000000000") + " 00000 n\r\n";
				ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Str), 0, Str.Length);
			}
		}

		/// <summary>
		/// Writes PDF Trailer
		/// </summary>
		/// <param name="ar">Output with wich the PDF file is saved</param>
		public void WriteTrailer(FileStream ar)
		{	
			// formatting correct xref data
            Trailer.Add("/Size", (LastID+1));
			Trailer.Add("/Root", DocCatalog.GetIndirectRef());

			// "trailer" string
			String Str = "trailer" + CR;
			ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Str), 0, Str.Length);

            // formatting Trailer (correct references)
            Trailer.FormatObject();

			// trailer dictionary
            ar.Write(Trailer.Data, 0, Trailer.DataSize);

			// position of XREF table within the file
			Str = CR + "startxref" + CR + LastXREFPos + CR;
			ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Str), 0, Str.Length);

			// "%%EOF" string (end of document)
			Str = "%%EOF" + CR;
			ar.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(Str), 0, Str.Length);
		}

		/// <summary>
		/// Sets a viewer preference for the Pdf document (overload).
		/// </summary>
		/// <param name="PrefID">The ID of the viewer preference
		///		<ul>
		///			<li><b>VP_HIDETOOLBAR</b>: Toggles the dplaying of the toolbar</li>
		///			<li><b>VP_HIDEMENUBAR</b>: Toggles the displaying of the menubar</li>
		///			<li><b>VP_FITWINDOW</b>: Toggles the window fitting</li>
		///			<li><b>VP_CENTERWINDOW</b>: Toggles the window centering</li>
		///		</ul>
		/// </param>
		public void SetPreference(String PrefID)
		{
			// The single-argument form always turns the preference on.
			SetPreference(PrefID, true);
		}

		/// <summary>
		/// Sets a viewer preference for the Pdf document (overload).
		/// </summary>
		/// <param name="PrefID">The ID of the viewer preference. See SetPreference method.</param>
		/// <param name="Value">The value to which the preference is to be set</param>
		public void SetPreference(String PrefID, bool Value)
		{
			PdfDictionary Pref = null;

			// ensuring we have ViewerPreferences
			PdfCollectionElem VP = DocCatalog.Get("/ViewerPreferences");
			if (VP == null)
			{
				Pref = new PdfDictionary();
				Pref.Doc = this;
				VP = DocCatalog.Add("/ViewerPreferences", Pref);
			}
			else
			{
				Pref = (PdfDictionary) VP.Value;
			}

			// adding preference or replacing the old one
			VP = Pref.Get(PrefID);
			// An existing preference is overwritten in place, so setting the same preference twice
			// leaves one entry with the latest value.
			if (VP != null)
				VP.Value = (Value ? "true" : "false");
			else
				Pref.Add(PrefID, (Value ? "true" : "false"));
		}
		
		/// <summary>
		/// Sets the value of a document info element
		/// </summary>
		/// <param name="InfoID">The ID of the info element
		///		<ul>
		///			<li><b>DI_TITLE</b>: Document Title</li>
		///			<li><b>DI_AUTHOR</b>: Document Author</li>
		///			<li><b>DI_SUBJECT</b>: Document Subject</li>
		///			<li><b>DI_KEYWORDS</b>: Description of Document Contents (Keywords)</li>
		///			<li><b>DI_CREATOR</b>: Document Creator</li>
		///			<li><b>DI_PRODUCER</b>: Document Producer</li>
		///		</ul>
		/// </param>
		/// <param name="Value">The value to which the info element is set</param>
		public void SetDocumentInfo(String InfoID, String Value)
		{
			// The value is escaped and wrapped in parentheses as a PDF literal string before
			// storing; existing keys are replaced rather than duplicated.
			Value = "(" + PdfObject.AdaptString(Value) + ")";
			PdfCollectionElem EX = DocInfo.Get(InfoID);
			if (EX != null)
				EX.Value = Value;
			else
				DocInfo.Add(InfoID, Value);
		}

		/// <summary>
		/// Adds a PDF object to the specified resource dictionary for the specified page (overload)
		/// </summary>
		/// <param name="Page">The page to which the resource is to be added</param>
		/// <param name="DictName">The name of the dictionary to which the resource is to be added to</param>
		/// <param name="ResName">Resource Name</param>
		/// <returns>The newly added resource if it is a dictionary (i.e. for adding Images), null otherwise (i.e. for adding Fonts, Patterns)</returns>
		public PdfDictionary AddToResource(PdfDictionary Page, String DictName, String ResName)
		{
			return AddToResource(Page, DictName, ResName, null, true);
		}

		/// <summary>
		/// Adds a PDF object to the specified resource dictionary for the specified page (overload)
		/// </summary>
		/// <param name="Page">The page to which the resource is to be added</param>
		/// <param name="DictName">The name of the dictionary to which the resource is to be added to</param>
		/// <param name="ResName">Resource Name</param>
		/// <param name="ResObj">Resource Object</param>
		/// <returns>The newly added resource if it is a dictionary (i.e. for adding Images), null otherwise (i.e. for adding Fonts, Patterns)</returns>
		public PdfDictionary AddToResource(PdfDictionary Page, String DictName, String ResName, PdfObject ResObj)
		{
			return AddToResource(Page, DictName, ResName, ResObj, true);
		}

		/// <summary>
		/// Adds a PDF object to the specified resource dictionary for the specified page
		/// </summary>
		/// <param name="Page">The page to which the resource is to be added</param>
		/// <param name="DictName">The name of the dictionary to which the resource is to be added to</param>
		/// <param name="ResName">Resource Name</param>
		/// <param name="ResObj">Resource Object</param>
		/// <param name="flRef">Object reference flag: true -> the object is referenced as indirect object (i.e. object number + 0 R); false -> the value of the object is inserted directly</param>
		/// <returns>The newly added resource if it is a dictionary (i.e. for adding Images), null otherwise (i.e. for adding Fonts, Patterns)</returns>
		public PdfDictionary AddToResource(PdfDictionary Page, String DictName, String ResName, PdfObject ResObj, bool flRef)
		{
			// When ResObj is null the named entry is kept as an array of names (used for
			// /ProcSet); otherwise it is kept as a dictionary mapping ResName to ResObj.
			PdfDictionary resDict = null;
			PdfArray resArray = null;
			PdfDictionary newDict = null;

			// ensuring we have resources
			PdfCollectionElem Resources = Page.Get("/Resources");
			// The page's /Resources dictionary is created on first use and stored inline in the
			// page.
			if (Resources == null)
			{
				resDict = new PdfDictionary();
				resDict.Doc = this;
				Page.Add("/Resources", resDict);
			}
			else
			{
				resDict = (PdfDictionary) Resources.Value;
			}

			// ensuring dictionary for procedure sets
			PdfCollectionElem ResDict = resDict.Get(DictName);
			// The kind of container is fixed on first use: a later call with the other kind for
			// the same DictName would cast the stored value to the wrong type.
			if (ResDict == null)
			{
				if (ResObj != null)
				{
					newDict = new PdfDictionary();
					newDict.Doc = this;
					resDict.Add(DictName, newDict);
				}
				else
				{
					resArray = new PdfArray();
					resArray.Doc = this;
					resDict.Add(DictName, resArray);
				}
			}
			else if (ResObj != null)
			{
				newDict = (PdfDictionary) ResDict.Value;
			}
			else
			{
				resArray = (PdfArray) ResDict.Value;
			}

			// Adding to the array always appends, so calling this repeatedly with "/PDF" adds the
			// name again each time.
			if (ResObj != null)
				newDict.Add(ResName, ResObj, flRef);
			else
				resArray.Add(ResName);

			// Returns the page's whole resource dictionary, not the inner dictionary or array;
			// AddImage uses it to reach /XObject.
			return resDict;
		}

		/// <summary>
		/// Adds a page to the PDF document
		/// </summary>
		/// <param name="PageSize">The page width and height</param>
		/// <returns>The new page ID</returns>
        public int AddPage(CDblSize PageSize)
        {
            return AddPage(PageSize.cx, PageSize.cy);
        }

		/// <summary>
		/// Adds a page to the PDF document (overload)
		/// </summary>
		/// <param name="PageWidth">The page width</param>
		/// <param name="PageHeight">The pade height</param>
		/// <returns>The new page ID</returns>
        public int AddPage(double PageWidth, double PageHeight)
        {
		    // creates a page
		    CurrPage = new PdfDictionary();
		    // The page becomes a numbered child so it can be referenced from /Kids and from
		    // bookmarks.
		    AddChild(CurrPage);
		    CurrPage.Add("/Type", "/Page");
		    CurrPage.Add("/Parent", DocPages, true);

		    // adds the page coordinates
		    PdfArray MediaBox = new PdfArray();
            MediaBox.Doc = this;
		    // MediaBox is [0 0 width height], so the origin is the lower left corner and y grows
		    // upward.
		    MediaBox.Add(0, false);
		    MediaBox.Add(0, false);
            MediaBox.Add((float)PageWidth, false);
            MediaBox.Add((float)PageHeight, false);
		    CurrPage.Add("/MediaBox", MediaBox);

		    // links the page to document's page tree
		    PdfCollectionElem Kids = DocPages.Get("/Kids");
		    PdfCollectionElem NumPages = DocPages.Get("/Count");
		    // /Count and /Kids must stay in step: every page added here increments the count and
		    // appends one reference.
		    NumPages.Value = (int) NumPages.Value + 1;
		    ((PdfArray) Kids.Value).Add(CurrPage, true);
		    // Clearing the graphic state forces the next drawing call to create a fresh content
		    // stream attached to this new page, instead of writing into the previous page.
		    CurrGraphState = null;

		    // The returned value is the page's object ID, not a page index.
		    return CurrPage.ID;
        }

		/// <summary>
		/// Adds a Standard Font to the Document
		/// </summary>
		/// <param name="Font">The name of the font
		///		<ul>
		///			<li><b>Courier</b></li>
		///			<li><b>Courier-Bold</b></li>
		///			<li><b>Courier-BoldOblique</b></li>
		///			<li><b>Courier-Oblique</b></li>
		///			<li><b>Helvetica</b></li>
		///			<li><b>Helvetica-Bold</b></li>
		///			<li><b>Helvetica-BoldOblique</b></li>
		///			<li><b>Helvetica-Oblique</b></li>
		///			<li><b>Symbol</b></li>
		///			<li><b>Times-Bold</b></li>
		///			<li><b>Times-BoldItalic</b></li>
		///			<li><b>Times-Italic</b></li>
		///			<li><b>Times-Roman</b></li>
		///			<li><b>ZapfDingbats</b></li>
		///		</ul>
		/// </param>
		/// <returns>The new font ID</returns>
		public int AddFont(String Font)
		{
			// Fonts are looked up by base font name, so adding the same standard font twice reuses
			// the first object and returns its ID.
			PdfFont fnt =  GetFont(Font);
			if (fnt != null)
			{
				CurrFont = fnt;
			}
			else
			{
				fnt = new PdfFont();
				fnt.Init(Font);
				fnt.AddToDoc(this, false);
				CurrFont = fnt;
			}

			return CurrFont.ID;
		}

		/// <summary>
		/// Adds a TrueType Font to the Document
		/// </summary>
		/// <param name="FntPath">The path to the .ifp (raw font) file</param>
		/// <param name="Embedded">Font Embedding Flag: true to embed the font in the document, false to generate a reference to the font</param>
		/// <returns>The new font ID</returns>
		public int AddFont(String FntPath, bool Embedded) 
		{
			// The font file is read before the duplicate check, because the base font name to
			// compare comes from the file itself.
			PdfFont fnt = new PdfFont();
			fnt.Init(FntPath, Embedded);

			// If a font with the same base name is already in the document, the newly read font is
			// discarded and the existing one becomes current, whatever its embedding flag.
			PdfFont oldFnt = GetFont(fnt.BaseFont);
			if (oldFnt != null)
			{
				CurrFont = oldFnt;
			}
			else
			{
				fnt.AddToDoc(this, Embedded);
				CurrFont = fnt;
			}

			return CurrFont.ID;
		}

		/// <summary>
		/// Adds a Font to the Document
		/// </summary>
		/// <param name="Fnt">PdfFont description object</param>
		/// <param name="Embedded">Font Embedding Flag: true to embed the font in the document, false to generate a reference to the font</param>
		/// <returns>The new font ID</returns>
		public int AddFont(PdfFont Fnt, bool Embedded)
		{
			PdfFont fnt = GetFont(Fnt.BaseFont);
			if (fnt != null)
			{
				CurrFont = fnt;
			}
			else
			{
				Fnt.AddToDoc(this, Embedded);
				CurrFont = Fnt;
			}

			return CurrFont.ID;
		}

		/// <summary>
		/// Returns the PdfFont with the specified base font name
		/// </summary>
		/// <param name="vBaseFont">The base font name</param>
		/// <returns>The PdfFont with the specified base font name</returns>
		public PdfFont GetFont(String vBaseFont)
		{
			// Scans every object in the document; only PdfFont objects are compared, and null is
			// returned when none matches.
			IEnumerator Enum = Children.GetEnumerator();
			while (Enum.MoveNext()) 
			{
				PdfObject obj = (PdfObject) Enum.Current;

				if (obj is PdfFont 
					&& ((PdfFont) obj).IsSameFont(vBaseFont))
					return (PdfFont) obj;
			}

			return null;
		}

		/// <summary>
		/// Gets the object which describes extended graphic states with a specific alpha applied
		/// </summary>
		/// <param name="Alpha">Alpha0to1</param>
		/// <returns>PdfDictionary object that contains extended graphic page state info</returns>
		public PdfDictionary GetExtGS(double Alpha)
		{
			// Searches only states registered in ExtGRStates, matching on /Type /ExtGState and a
			// /ca value equal to Alpha.
			IEnumerator Enum = ExtGRStates.GetEnumerator();
			while (Enum.MoveNext()) 
			{
				PdfDictionary extGS = (PdfDictionary) Enum.Current;
				PdfCollectionElem type = extGS.Get("/Type");
				if (type != null 
					&& type.Type == (int) ElemTypes.VTName 
					&& type.stringValue().Equals("/ExtGState"))
				{
					PdfCollectionElem ca = extGS.Get("/ca");
					if (ca != null && ca.Type == (int) ElemTypes.VTNumber)
					{
						// Alpha is reduced to float before comparing because /ca is read back as a
						// float; comparing as doubles could miss values such as 0.1.
						float Fl = (float) Alpha;
						if (ca.floatValue() == Fl) return extGS;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Creates a new graphic state and adds it the to page where the current graphic state belongs
		/// </summary>
		/// <returns>The newly created graphics state object created</returns>
        public PdfGraphics NewGraphicState()
        {
		    // Without a current page there is nowhere to attach the content stream, so null is
		    // returned; callers that assign this to CurrGraphState keep it null.
		    if (CurrPage == null)
			    return null;

		    PdfGraphics graph = new PdfGraphics();
		    // Each graphic state is a numbered object and becomes its own content stream of the
		    // page.
		    AddChild(graph);
		    graph.ParentPage = CurrPage;

		    PdfArray Contents = null;
		    PdfCollectionElem C = CurrPage.Get("/Contents");

		    // /Contents is created on first use as an array, so a page can hold several content
		    // streams in the order they were created.
		    if (C == null)
		    {
			    Contents = new PdfArray();
			    Contents.Doc = this;
			    CurrPage.Add("/Contents", Contents);
		    }
		    else
		    {
			    Contents = (PdfArray) C.Value;
		    }

		    Contents.Add(graph, true);

		    // adds some info to the page
		    AddToResource(CurrPage, "/ProcSet", "/PDF");

		    return graph;
        }

		/// <summary>
		/// Adds an image to the Document (overload)
		/// </summary>
		/// <param name="ImgPath">The path to the image to be added (.gif .png .bmp .jpg .wmf .tif)</param>
		/// <param name="x">The x-coordinate of the image (from left)</param>
		/// <param name="y">The y-coordinate of the image (from the bottom)</param>
		/// <returns>The ID of the new image</returns>
		public int AddImage(String ImgPath, double x, double y)
		{
			// -1 for width and height means the size is taken from the image's pixel dimensions;
			// -9999 keeps the format's default parameter.
			return AddImage(ImgPath, x, y, -1, -1, -9999, null);
		}

		/// <summary>
		/// Adds an image to the Document (overload)
		/// </summary>
		/// <param name="ImgPath">The path to the image to be added (.gif .png .bmp .jpg .wmf .tif)</param>
		/// <param name="x">The x-coordinate of the image (from left)</param>
		/// <param name="y">The y-coordinate of the image (from the bottom)</param>
		/// <param name="w">Image width</param>
		/// <returns>The ID of the new image</returns>
		public int AddImage(String ImgPath, double x, double y, double w)
		{
			return AddImage(ImgPath, x, y, w, -1, -9999, null);
		}

		/// <summary>
		/// Adds an image to the Document (overload)
		/// </summary>
		/// <param name="ImgPath">The path to the image to be added (.gif .png .bmp .jpg .wmf .tif)</param>
		/// <param name="x">The x-coordinate of the image (from left)</param>
		/// <param name="y">The y-coordinate of the image (from the bottom)</param>
		/// <param name="w">Image width</param>
		/// <param name="h">Image height</param>
		/// <returns>The ID of the new image</returns>
		public int AddImage(String ImgPath, double x, double y, double w, double h)
		{
			return AddImage(ImgPath, x, y, w, h, -9999, null);
		}

		/// <summary>
		/// Adds an image to the Document (overload)
		/// </summary>
		/// <param name="ImgPath">The path to the image to be added (.gif .png .bmp .jpg .wmf .tif)</param>
		/// <param name="x">The x-coordinate of the image (from left)</param>
		/// <param name="y">The y-coordinate of the image (from the bottom)</param>
		/// <param name="w">Image width</param>
		/// <param name="h">Image height</param>
		/// <param name="Param">Image draw parameter (differs with image format), value of -9999 will force the graphic module to use the default image parameters</param>
		/// <returns>The ID of the new image</returns>
		public int AddImage(String ImgPath, double x, double y, double w, double h, int Param)
		{
			return AddImage(ImgPath, x, y, w, h, Param, null);
		}

		/// <summary>
		/// Adds an image to the Document
		/// </summary>
		/// <param name="ImgPath">The path to the image to be added (.gif .png .bmp .jpg .wmf .tif)</param>
		/// <param name="x">The x-coordinate of the image (from left)</param>
		/// <param name="y">The y-coordinate of the image (from the bottom)</param>
		/// <param name="w">Image width</param>
		/// <param name="h">Image height</param>
		/// <param name="Param">Image draw parameter (differs with image format), value of -9999 will force the graphic module to use the default image parameters</param>
		/// <param name="ClipRect">Clipping rectangle. Value of NULL will lead to no clipping - image will be drawn on the entire <code>ClipRect</code> rectangle. It will leave the original aspect of the image behind, in exchange for precisely specifying the dimensions of the image. Image will be clipped if it is lased than the clipping rectangle set.</param>
		/// <returns>The ID of the new image</returns>
		public int AddImage(String ImgPath, double x, double y, double w, double h, int Param, CFloatRect ClipRect)
		{
			// Images are cached by the exact path string, so the same file added again reuses the
			// same image object; a different spelling of the same path loads it again.
			com.obrivia.idre.pdf.images.PdfImage ImgData = (com.obrivia.idre.pdf.images.PdfImage) AddedImages[ImgPath];
			if (ImgData == null)
			{
				// reading the image file
				FileStream fs;
				try
				{
					try
					{
						// When the path cannot be opened as given, the same path is tried again
						// under an "Images/" folder relative to the working directory.
						fs = new FileStream(ImgPath, FileMode.Open, FileAccess.Read);
					}
					catch (Exception)
					{
						fs = new FileStream("Images/" + ImgPath, FileMode.Open, FileAccess.Read);
					}
				}
				catch (Exception)
				{
					// Returns -1 when neither location can be opened.
					Console.Error.WriteLine("[PdfDocument::AddImage] Exception while adding image " + ImgPath);
					Console.Error.Flush();
					return -1;
				}			

				try
				{
					BufferedStream bs = new BufferedStream(fs);
					
					// read all contents
					int  FileSize = (int) fs.Length;
					Byte[] Pxl = new Byte[FileSize];
					bs.Read(Pxl, 0, Pxl.Length);
					bs.Close();

					// add descriptor of the image
					ImgData = AddImage(Pxl, FileSize, Param);
					// Only successfully decoded images are cached, so a failed image is retried on
					// the next call with the same path.
					if (ImgData != null)
						AddedImages[ImgPath] = ImgData;
					else
					{
						Console.Error.WriteLine("[PdfDocument::AddImage] Image " + ImgPath + " not added");
						Console.Error.Flush();
					}
				}
				catch (IOException)
				{
					Console.Error.WriteLine("[PdfDocument::AddImage] Exception while reading image " + ImgPath);
					Console.Error.Flush();
				}
			}

			if (ImgData != null)
				return AddImage(ImgData, x, y, w, h, ClipRect);
			else
				return -1;
		}

		/// <summary>
		/// Adds an image to the Document
		/// </summary>
		/// <param name="DataPixels">Binary data of the image</param>
		/// <param name="DataPixelsSize">Size of the byte array of the image (may be different from the actual length of the array)</param>
		/// <returns>The newly created image descriptor</returns>
		public static com.obrivia.idre.pdf.images.PdfImage AddImage(byte[] DataPixels, int DataPixelsSize)
		{
			// Static helpers: they build an image descriptor without adding it to any document or
			// page.
			return AddImage(DataPixels, DataPixelsSize, -9999);
		}

		/// <summary>
		/// Adds an image to the Document
		/// </summary>
		/// <param name="DataPixels">Binary data of the image</param>
		/// <param name="DataPixelsSize">Size of the byte array of the image (may be different from the actual length of the array)</param>
		/// <param name="Param">Image draw parameter (differs with image format), value of -9999 will force the graphic module to use the default image parameters</param>
		/// <returns>The newly created image descriptor</returns>
		public static com.obrivia.idre.pdf.images.PdfImage AddImage(byte[] DataPixels, int DataPixelsSize, int Param)
		{
			// The format is chosen from the leading bytes of the data, not from the file
			// extension; at least four bytes are read, so shorter arrays throw.
			com.obrivia.idre.pdf.images.PdfImage ImgData = null;

			// checks the first bytes to detect image type
			if (DataPixels[0] == 0x47 && DataPixels[1] == 0x49 && DataPixels[2] == 0x46)
				ImgData = new com.obrivia.idre.pdf.images.Gif(); // GIF
			else if (DataPixels[0] == 0xFF && DataPixels[1] == 0xD8)
				ImgData = new com.obrivia.idre.pdf.images.Jpeg(); // JPEG
			else if (DataPixels[0] == 0x89 && DataPixels[1] == 0x50 && DataPixels[2] == 0x4E && DataPixels[3] == 0x47) 
			{
				// PNG
				try
				{
					MemoryStream png = new MemoryStream(DataPixels);
					MemoryStream pngBitmap = new MemoryStream();

					// PNG is not passed through as is: it is decoded with System.Drawing and
					// re-encoded as BMP, which the Bitmap handler then reads.
					Image I = Image.FromStream(png, true);

					// Images with an alpha channel are drawn onto a white background first, so
					// transparent areas come out white rather than with undefined colour after
					// conversion to BMP.
					if (Image.IsAlphaPixelFormat(I.PixelFormat))
					{
						Bitmap B = new Bitmap(I.Width, I.Height);
						B.SetResolution(I.HorizontalResolution, I.VerticalResolution);

						Graphics G = Graphics.FromImage(B);
						G.FillRectangle(new SolidBrush(Color.White), 0, 0, I.Width, I.Height);
						G.DrawImage(I, 0, 0);

						I = B;
					}

					I.Save(pngBitmap, System.Drawing.Imaging.ImageFormat.Bmp);

					DataPixels = pngBitmap.ToArray();
					// The size is replaced by the length of the converted BMP data; the original
					// PNG size no longer applies.
					DataPixelsSize = DataPixels.Length;

					ImgData = new com.obrivia.idre.pdf.images.Bitmap();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("[PdfDocument::AddImage] Exception while adding image: " + e.Message + "\n" + e.StackTrace);
					Console.Error.Flush();
					// If the System.Drawing conversion fails, the original PNG bytes are handed to
					// the Png handler instead.
					ImgData = new com.obrivia.idre.pdf.images.Png();
				}
			} else if (DataPixels[0] == 0xD7 && DataPixels[1] == 0xCD) 
				ImgData = new com.obrivia.idre.pdf.images.Wmf(); // WMF
			else if (DataPixels[0] == 0x42 && DataPixels[1] == 0x4D) 
				ImgData = new com.obrivia.idre.pdf.images.Bitmap(); // BMP
			else if (DataPixels[0] == 0x4D && DataPixels[1] == 0x4D && DataPixels[2] == 0x00 && DataPixels[3] == 0x2A 
				|| DataPixels[0] == 0x49 && DataPixels[1] == 0x49 && DataPixels[2] == 0x2A && DataPixels[3] == 0x00)
				ImgData = new com.obrivia.idre.pdf.images.Tiff(); // TIFF
			else if (DataPixels[0] == 0x9A && DataPixels[1] == 0xC6 && DataPixels[0] == 0xCD && DataPixels[1] == 0xD7) 
				ImgData = new com.obrivia.idre.pdf.images.Wmf(); // WMF with a placeable WMF header
			else
				return null; // nothing maches: return null

			// append the new image parameter, if passed
			if (Param != -9999) 
				ImgData.Param = Param;

			try
			{
				// Decoding failures are logged and turned into a null result rather than thrown.
				ImgData.Init(DataPixels, DataPixelsSize);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[PdfDocument::AddImage] Exception while adding image: " + e.Message + "\n" + e.StackTrace);
				Console.Error.Flush();
				ImgData = null;
			}

			return ImgData;
		}

		/// <summary>
		/// Adds an image to the Document (overload)
		/// </summary>
		/// <param name="ImgData">Image descriptor returned by the AddImage method</param>
		/// <param name="x">The x-coordinate of the image (from left)</param>
		/// <param name="y">The y-coordinate of the image (from the bottom)</param>
		/// <param name="w">Image width</param>
		/// <param name="h">Image height</param>
		/// <returns>The ID of the new image</returns>
		public int AddImage(com.obrivia.idre.pdf.images.PdfImage ImgData, double x, double y, double w, double h)
		{
			return AddImage(ImgData, x, y, w, h, null);
		}

		/// <summary>
		/// Adds an image to the Document
		/// </summary>
		/// <param name="ImgData">Image descriptor returned by the AddImage method</param>
		/// <param name="x">The x-coordinate of the image (from left)</param>
		/// <param name="y">The y-coordinate of the image (from the bottom)</param>
		/// <param name="w">Image width</param>
		/// <param name="h">Image height</param>
		/// <param name="ClipRect">Clipping rectangle</param>
		/// <returns>The ID of the new image</returns>
		public int AddImage(com.obrivia.idre.pdf.images.PdfImage ImgData, double x, double y, double w, double h, CFloatRect ClipRect)
		{
			// An ID of -1 marks a descriptor not yet added to this document, so a cached image
			// becomes a numbered object only once and is shared by every placement.
			if (ImgData.ID == -1) 
				AddChild(ImgData);

			// sets images as a content resource
			PdfArray Contents = null;
			// Assumes a current page; calling this before AddPage fails on CurrPage.
			PdfCollectionElem C = CurrPage.Get("/Contents");

			if (C == null) 
			{
				Contents = new PdfArray();
				Contents.Doc = this;
				CurrPage.Add("/Contents", Contents);
			}
			else
			{
				Contents = (PdfArray) C.Value;
			}

			// gets a graphic context (for repetitive images, only one graphic context is added)
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			// The current graphic state is appended to /Contents on every image call, so repeated
			// images add repeated references to the same stream.
			Contents.Add(CurrGraphState, true);

			// assigns resources to the page
			PdfDictionary resources = AddToResource(CurrPage, "/ProcSet", "/PDF");
			// The procedure set matches the colour space: bitmaps use /ImageB, RGB uses /ImageC,
			// and indexed images use /ImageI only when a palette exists, otherwise /ImageC.
			switch (ImgData.ColorSpace)
			{
				case (int) com.obrivia.idre.pdf.images.PdfImage.COLORSPACE.BITMAP: 
					AddToResource(CurrPage, "/ProcSet", "/ImageB");
					break;

				case (int) com.obrivia.idre.pdf.images.PdfImage.COLORSPACE.RGB: 
					AddToResource(CurrPage, "/ProcSet", "/ImageC");
					break;

				case (int) com.obrivia.idre.pdf.images.PdfImage.COLORSPACE.INDEXED: 
					if (ImgData.Palette != null)
						AddToResource(CurrPage, "/ProcSet", "/ImageI");
					else
						AddToResource(CurrPage, "/ProcSet", "/ImageC");
					break;
			}

			// The resource name is derived from the object ID, e.g. ID 12 gives "/Image12", so the
			// same image always has the same name on every page.
			String imName = "/Image" + ImgData.ID;
			PdfCollectionElem X = resources.Get("/XObject");
			// The /XObject dictionary is created on the first image of the page and reused after
			// that.
			if (X != null)
			{
				PdfObject Info = (PdfObject) X.Value;
				((PdfDictionary) Info).Add(imName, ImgData, true);
			}
			else
			{
				PdfDictionary tmpDict = new PdfDictionary();
				tmpDict.Add(imName, ImgData, true);
				resources.Add("/XObject", tmpDict);
			}

			// calculates the size based on the image size
			if (h == -1) 
				h = (ImgData.Height / 96d) * 72d;

			if (w == -1) 
				w = (ImgData.Width / 96d) * 72d;

			// calculates the cartesian coordinates with y = 0 at the top
			if (h < 0)
			{
				h = -h;
				y -= h;
			}

			CurrGraphState.AddImage(x, y, ImgData, w, h, ClipRect);
			// Returns the image object ID, the same for every placement of one image.
			return ImgData.ID;
		}

		/// <summary>
		/// Adds a bookmark on the left upper corner of the current page
		/// </summary>
		/// <param name="Title">The title of the bookmark</param>
		public void AddOutline(String Title)
		{
			// The outlines dictionary is created and linked from the catalog only when the first
			// bookmark is added.
			if (DocOutlines == null)
			{
				DocOutlines = new PdfDictionary();
				DocOutlines.Add("/Type", "/Outlines");
				AddChild(DocOutlines);
				DocCatalog.Add("/Outlines", DocOutlines, true);
			}

			PdfDictionary obj = new PdfDictionary();
			AddChild(obj);

			// Bookmarks form a flat singly linked list: the first is linked from /First and each
			// later one from the previous bookmark's /Next; /Last is added at save.
			if (LastOutlineObj == null)
				DocOutlines.Add("/First", obj, true);
			else
				LastOutlineObj.Add("/Next", obj, true);
			LastOutlineObj = obj;

			// DI_TITLE is used only as the "/Title" key; the title is escaped as a literal string.
			LastOutlineObj.Add(DI_TITLE, "(" + PdfObject.AdaptString(Title) + ")");
			LastOutlineObj.Add("/Parent", DocOutlines, true);
			// The destination is the current page with null position and zoom, which keeps the
			// viewer's current values; a current page must exist.
			LastOutlineObj.Add("/Dest", "[" + CurrPage.GetIndirectRef() + " /XYZ null null null]");
		}

		/// <summary>
		/// Sets the line width for line drawing
		/// </summary>
		/// <param name="w">The line width (in units)</param>
		public void SetLineWidth(double w)
		{
			// Each setter below creates a graphic state on demand, so settings apply to the stream
			// that is current at the time of the call.
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetLineWidth(w);
		}

		/// <summary>
		/// Sets the line cap style
		/// </summary>
		/// <param name="c">The line cap style
		///		<ul>
		///			<li><b>0</b>: The stroke is squared off at the endpoint of the path. There is no projection beyond the end of the path.</li>
		///			<li><b>1</b>: A semicircular arc with a diameter equal to the line width is drawn around the endpoint and filled in.</li>
		///			<li><b>2</b>: The stroke continues beyond the endpoint of the path for a distance equal to half the line width and is squared off.</li>
		///		</ul>
		/// </param>
		public void SetLineCap(int c)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetLineCap(c);
		}

		/// <summary>
		/// Sets the line join type
		/// </summary>
		/// <param name="lj">The line join type
		///		<ul>
		///			<li><b>0</b>: Miter join: The outer edges of the strokes for the two segments are extended until they meet at an angle, as in a picture frame.</li>
		///			<li><b>1</b>: Round join: An arc of a circle with a diameter equal to the line width is drawn around the point where the two segments meet.</li>
		///			<li><b>2</b>: Beveled join: The two segments are finished with butt caps and the resulting notch beyond the ends of the segments is filled with a triangle.</li>
		///		</ul>
		/// </param>
		public void SetLineJoin(int lj)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetLineJoin(lj);
		}

		/// <summary>
		/// Sets the miter limit
		/// </summary>
		/// <param name="ml">The miter limit</param>
		public void SetLineMiterLimit(double ml)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetLineMiterLimit(ml);
		}

		/// <summary>
		/// Sets the line dash pattern to a solid line (overload)
		/// </summary>
		/// <param name="phase">The point at which the dash pattern starts.</param>
		public void SetLineDashPattern(int phase)
		{
			// -1 for the mark and gap lengths is passed on to PdfGraphics as the "not given"
			// value.
			SetLineDashPattern(phase, -1, -1);
		}

		/// <summary>
		/// Sets the line dash pattern to a solid line (overload)
		/// </summary>
		/// <param name="phase">The point at which the dash pattern starts.</param>
		/// <param name="on">The length of the mark</param>
		public void SetLineDashPattern(int phase, double on)
		{
			SetLineDashPattern(phase, on, -1);
		}

		/// <summary>
		/// Sets the line dash pattern
		/// </summary>
		/// <param name="phase">The point at which the dash pattern starts.</param>
		/// <param name="on">The length of the mark</param>
		/// <param name="off">The length of the gap</param>
		public void SetLineDashPattern(int phase, double on, double off)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetLineDashPattern(phase, on, off);
		}

		/// <summary>
		/// Sets the line color (overload)
		/// </summary>
		/// <param name="r">Red intensity</param>
		/// <param name="g">Green intensity</param>
		/// <param name="b">Blue intensity</param>
		public void SetLineColor(int r, int g, int b)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetLineColor(r, g, b);
		}

		/// <summary>
		/// Sets the line color (overload)
		/// </summary>
		/// <param name="gr">Gray value (0-255)</param>
		public void SetLineColor(int gr)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetLineColor(gr);
		}

		/// <summary>
		/// Sets the fill color (overload)
		/// </summary>
		/// <param name="r">Red intensity</param>
		/// <param name="g">Green intensity</param>
		/// <param name="b">Blue intensity</param>
		public void SetFillColor(int r, int g, int b)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetFillColor(r, g, b);
		}

		/// <summary>
		/// Sets the fill color (overload)
		/// </summary>
		/// <param name="gr">Gray value (0-255)</param>
		public void SetFillColor(int gr)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetFillColor(gr);
		}

		/// <summary>
		/// Sets a fill gradient for the specified rectangle (overload)
		/// </summary>
		/// <param name="x0">The starting x-coordinate</param>
		/// <param name="y0">The stating y-coordinate</param>
		/// <param name="x1">The ending x-coordinate</param>
		/// <param name="y1">The ending y-coordinate</param>
		/// <param name="Start">The start gradient color</param>
		/// <param name="End">The end gradient color</param>
		public void SetFillGradient(double x0, double y0, double x1, double y1, int Start, int End)
		{
			// The packed colour is read as 0xBBGGRR: red in the low byte. For example 0x0000FF
			// gives red 255, green 0, blue 0.
			SetFillGradient(x0, y0, x1, y1, Start & 0xff, (Start >> 8) & 0xff, (Start >> 16) & 0xff, End & 0xff, (End >> 8) & 0xff, (End >> 16) & 0xff);
		}

		/// <summary>
		/// Sets a fill gradient for the specified rectangle
		/// </summary>
		/// <param name="x0">The starting x-coordinate</param>
		/// <param name="y0">The stating y-coordinate</param>
		/// <param name="x1">The ending x-coordinate</param>
		/// <param name="y1">The ending y-coordinate</param>
		/// <param name="r1">The red intensity (0-255) of the start gradient color</param>
		/// <param name="g1">The green intensity (0-255) of the start gradient color</param>
		/// <param name="b1">The blue intensity (0-255) of the start gradient color</param>
		/// <param name="r2">The red intensity (0-255) of the end gradient color</param>
		/// <param name="g2">The green intensity (0-255) of the end gradient color</param>
		/// <param name="b2">The blue intensity (0-255) of the end gradient color</param>
		public void SetFillGradient(double x0, double y0, double x1, double y1, int r1, int g1, int b1, int r2, int g2, int b2)
		{
			// sets the interpolation function
			PdfDictionary func = new PdfDictionary();
			AddChild(func);
			// Type 2 is exponential interpolation; with /N 1 and domain 0 to 1 it blends linearly
			// from C0 to C1.
			func.Add("/FunctionType", 2);
			PdfArray domain = new PdfArray();
			domain.Add(0);
			domain.Add(1);
			func.Add("/Domain", domain);
			PdfArray c0 = new PdfArray();
			// Colour components 0 to 255 are scaled to 0 to 1, e.g. 128 becomes about 0.502.
			c0.Add(r1 / 255f, false);	// c0 = Red, Green, Blue
			c0.Add(g1 / 255f, false);
			c0.Add(b1 / 255f, false);
			func.Add("/C0", c0);
			PdfArray c1 = new PdfArray();
			c1.Add(r2 / 255f, false);	// c1 = Red, Green, Blue
			c1.Add(g2 / 255f, false);
			c1.Add(b2 / 255f, false);
			func.Add("/C1", c1);
			func.Add("/N", 1f);

			// sets the gradient
			PdfDictionary shading = new PdfDictionary();
			AddChild(shading);
			// Type 2 is an axial shading along the line from (x0, y0) to (x1, y1).
			shading.Add("/ShadingType", 2);
			shading.Add("/ColorSpace", "/DeviceRGB");
			shading.Add("/Function", func, true);
			PdfArray coords = new PdfArray();
			coords.Add((float) x0, false);
			coords.Add((float) y0, false);
			coords.Add((float) x1, false);
			coords.Add((float) y1, false);
			shading.Add("/Coords", coords);

			// set pattern for the gradient
			PdfDictionary pattern = new PdfDictionary();
			// Function, shading and pattern are all numbered objects, so each gradient call adds
			// three objects to the document.
			AddChild(pattern);
			pattern.Add("/Type", "/Pattern");
			pattern.Add("/PatternType", 2);
			pattern.Add("/Shading", shading, true);

			// sets the fill pattern
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetFillPattern(pattern);
			// The start colour is stored packed as 0xBBGGRR, the same packing the int overload
			// reads.
			CurrGraphState.CurrState.FillColorRGB = (b1 << 16) | (g1 << 8) | r1;

			// registering gradient pattern in the resources
			String PatID = "/P" + pattern.ID;
			AddToResource(CurrPage, "/Pattern", PatID, pattern);
		}

		/// <summary>
		/// Closes the current fill gradient
		/// </summary>
		public void CloseFillGradient()
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.CloseFillPattern();
			// -1 marks that no gradient colour is active any more.
			CurrGraphState.CurrState.FillColorRGB = -1;
		}

		/// <summary>
		/// Sets the color (fill and line drawing) (overload)
		/// </summary>
		/// <param name="r">Red intensity</param>
		/// <param name="g">Green intensity</param>
		/// <param name="b">Blue intensity</param>
		public void SetColor(int r, int g, int b)
		{
			// Both colours go to the same graphic state because the first call creates it if
			// needed.
			SetLineColor(r, g, b);
			SetFillColor(r, g, b);
		}

		/// <summary>
		/// Sets the color (fill and line drawing) (overload)
		/// </summary>
		/// <param name="gr">Gray value (0-255)</param>
		public void SetColor(int gr)
		{
			SetLineColor(gr);
			SetFillColor(gr);
		}

		/// <summary>
		/// Sets the text rendering mode
		/// </summary>
		/// <param name="m">The text render mode
		///		<ul>
		///			<li><b>0</b>: Fill Text Draw text glyphs with the fill color</li>
		///			<li><b>1</b>: Gray Text Draw text glyphs with the stroke color. This is done by drawing lines along the edges of the letters, which gives a bolder appearance to the fonts. This can be useful for emphasis or to simulate larger point size fonts. Gray text would appear much heavier if the fill color is set to gray.</li>
		///			<li><b>2</b>: Bold Text Hybrid of fill and gray text - The letters are filled. Then lines are drawn along the borders of the letters. Gray stroke color achieves a bolder effect.</li>
		///			<li><b>3</b>: Invisible Text Draws and fills the glyphs with the stroke and fill colors. This produces light colors which are blended with the background colors. This provides a method by which non-blended letters may be drawn over an image or other text for the effect commonly used in PDF files generated507</li>
		///		</ul>
		/// </param>
		public void SetTextMode(int m)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetTextMode(m);
		}

		/// <summary>
		/// Sets the font and font size that are to be used for the specified graphic state
		/// </summary>
		/// <param name="Font">Font descriptor</param>
		/// <param name="FontHeight">Font height</param>
		public void SetTextFont(PdfFont Font, double FontHeight)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			// The font is applied to the current graphic state only; a new page starts with a new
			// state and needs the font set again.
			CurrGraphState.SetTextFont(Font, FontHeight);
		}

		/// <summary>
		/// Sets the position that text should appear at
		/// </summary>
		/// <param name="x">The horizontal position</param>
		/// <param name="y">The vertical position</param>
		public void SetTextPosition(double x, double y)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetTextPosition(x, y);
		}

		/// <summary>
		/// Sets the rotation for all objects in the current graphic state
		/// </summary>
		/// <param name="a">The angle at which objects are to be rotated</param>
		/// <param name="x">The horizontal position</param>
		/// <param name="y">The vertical position</param>
		public void SetRotation(double a, double x, double y)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.SetRotation(a, x, y);
		}

		/// <summary>
		/// Cancels rotation currently being applied in this graphic state
		/// </summary>
		public void UndoRotation()
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.UndoRotation();
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		public void AddText(String txt)
		{
			// -1 for position, size, mode and font means "not given"; 100 for alpha and horizontal
			// scale means fully opaque and unscaled, and 0 means no extra letter or word spacing.
			AddText(txt, -1, -1, -1, -1, -1, -1, false, false, -1, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		public void AddText(String txt, double X)
		{
			AddText(txt, X, -1, -1, -1, -1, -1, false, false, -1, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		public void AddText(String txt, double X, double Y)
		{
			AddText(txt, X, Y, -1, -1, -1, -1, false, false, -1, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		public void AddText(String txt, double X, double Y, double Width)
		{
			AddText(txt, X, Y, Width, -1, -1, -1, false, false, -1, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		public void AddText(String txt, double X, double Y, double Width, double Height)
		{
			AddText(txt, X, Y, Width, Height, -1, -1, false, false, -1, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		/// <param name="TextMode">The text render mode. See method SetTextMode for more information.</param>
		public void AddText(String txt, double X, double Y, double Width, double Height, int TextMode)
		{
			AddText(txt, X, Y, Width, Height, TextMode, -1, false, false, -1, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		/// <param name="TextMode">The text render mode. See method SetTextMode for more information.</param>
		/// <param name="FontID">The font ID</param>
		public void AddText(String txt, double X, double Y, double Width, double Height, int TextMode, int FontID)
		{
			AddText(txt, X, Y, Width, Height, TextMode, FontID, false, false, -1, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		/// <param name="TextMode">The text render mode. See method SetTextMode for more information.</param>
		/// <param name="FontID">The font ID</param>
		/// <param name="flForceBold">Force Text To Be Bold</param>
		public void AddText(String txt, double X, double Y, double Width, double Height, int TextMode, int FontID, bool flForceBold)
		{
			AddText(txt, X, Y, Width, Height, TextMode, FontID, flForceBold, false, -1, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		/// <param name="TextMode">The text render mode. See method SetTextMode for more information.</param>
		/// <param name="FontID">The font ID</param>
		/// <param name="flForceBold">Force Text To Be Bold</param>
		/// <param name="flForceItalic">Force Text To Be Italic</param>
		public void AddText(String txt, double X, double Y, double Width, double Height, int TextMode, int FontID, bool flForceBold, bool flForceItalic)
		{
			AddText(txt, X, Y, Width, Height, TextMode, FontID, flForceBold, flForceItalic, -1, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		/// <param name="TextMode">The text render mode. See method SetTextMode for more information.</param>
		/// <param name="FontID">The font ID</param>
		/// <param name="flForceBold">Force Text To Be Bold</param>
		/// <param name="flForceItalic">Force Text To Be Italic</param>
		/// <param name="EmptySpace">The height of empty space before text</param>
		public void AddText(String txt, double X, double Y, double Width, double Height, int TextMode, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace)
		{
			AddText(txt, X, Y, Width, Height, TextMode, FontID, flForceBold, flForceItalic, EmptySpace, 100, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		/// <param name="TextMode">The text render mode. See method SetTextMode for more information.</param>
		/// <param name="FontID">The font ID</param>
		/// <param name="flForceBold">Force Text To Be Bold</param>
		/// <param name="flForceItalic">Force Text To Be Italic</param>
		/// <param name="EmptySpace">The height of empty space before text</param>
		/// <param name="Alpha">The transparency level (0-100)</param>
		public void AddText(String txt, double X, double Y, double Width, double Height, int TextMode, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace, int Alpha)
		{
			AddText(txt, X, Y, Width, Height, TextMode, FontID, flForceBold, flForceItalic, EmptySpace, Alpha, 0, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		/// <param name="TextMode">The text render mode. See method SetTextMode for more information.</param>
		/// <param name="FontID">The font ID</param>
		/// <param name="flForceBold">Force Text To Be Bold</param>
		/// <param name="flForceItalic">Force Text To Be Italic</param>
		/// <param name="EmptySpace">The height of empty space before text</param>
		/// <param name="Alpha">The transparency level (0-100)</param>
		/// <param name="LettSpc">Letter Spacing (percentage between adjacent text character start points)</param>
		public void AddText(String txt, double X, double Y, double Width, double Height, int TextMode, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace, int Alpha, int LettSpc)
		{
			AddText(txt, X, Y, Width, Height, TextMode, FontID, flForceBold, flForceItalic, EmptySpace, Alpha, LettSpc, 0, 100);
		}

		/// <summary>
		/// Adds text to the document (overload)
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		/// <param name="TextMode">The text render mode. See method SetTextMode for more information.</param>
		/// <param name="FontID">The font ID</param>
		/// <param name="flForceBold">Force Text To Be Bold</param>
		/// <param name="flForceItalic">Force Text To Be Italic</param>
		/// <param name="EmptySpace">The height of empty space before text</param>
		/// <param name="Alpha">The transparency level (0-100)</param>
		/// <param name="LettSpc">Letter Spacing (percentage between adjacent text character start points)</param>
		/// <param name="WordSpc">Word Spacing  (percentage between adjacent words start points) for fonts 
		/// that use the SPACE as character see, for example, "http://www.adobe.com/support/techguides/print/postscript/controlops.html#wordspacing" </param>
		public void AddText(String txt, double X, double Y, double Width, double Height, int TextMode, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace, int Alpha, int LettSpc, int WordSpc)
		{
			AddText(txt, X, Y, Width, Height, TextMode, FontID, flForceBold, flForceItalic, EmptySpace, Alpha, LettSpc, WordSpc, 100);
		}

		/// <summary>
		/// Adds text to the document
		/// </summary>
		/// <param name="txt">The text to be added</param>
		/// <param name="X">The X position</param>
		/// <param name="Y">The Y position</param>
		/// <param name="Width">The width of the text</param>
		/// <param name="Height">The height of the text</param>
		/// <param name="TextMode">The text render mode. See method SetTextMode for more information.</param>
		/// <param name="FontID">The font ID</param>
		/// <param name="flForceBold">Force Text To Be Bold</param>
		/// <param name="flForceItalic">Force Text To Be Italic</param>
		/// <param name="EmptySpace">The height of empty space before text</param>
		/// <param name="Alpha">The transparency level (0-100)</param>
		/// <param name="LettSpc">Letter Spacing (percentage between adjacent text character start points)</param>
		/// <param name="WordSpc">Word Spacing  (percentage between adjacent words start points) for fonts 
		/// that use the SPACE as character see, for example, "http://www.adobe.com/support/techguides/print/postscript/controlops.html#wordspacing" </param>
		/// <param name="HorizScale">Horiz. scale (percentage)</param>
		public void AddText(String txt, double X, double Y, double Width, double Height, int TextMode, int FontID, bool flForceBold, bool flForceItalic, double EmptySpace, int Alpha, int LettSpc, int WordSpc, int HorizScale)
		{
			// height remains unchanged if it is not specified
			if (Height == -1)
				Height = CurrFontHeight;

			// if one doesn't end up with a graphic state
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();

			// leaves the remaining job to the PdfGraphics method
			CurrGraphState.AddText(txt, X, Y, Width, Height, TextMode, FontID, flForceBold, flForceItalic, EmptySpace, Alpha, LettSpc, WordSpc, HorizScale);

			// updates the current font height
			CurrFontHeight = Height;
		}

		/// <summary>
		/// Draws a rectangle (overload)
		/// </summary>
		/// <param name="x">The X coordinate of the lower left corner</param>
		/// <param name="y">The Y coordinate of the lower left corner</param>
		/// <param name="cx">The width of the rectangle</param>
		/// <param name="cy">The height of the rectangle</param>
		public void AddRectangle(double x, double y, double cx, double cy)
		{
			AddRectangle(x, y, cx, cy, false, 100);
		}

		/// <summary>
		/// Draws a rectangle (overload)
		/// </summary>
		/// <param name="x">The X coordinate of the lower left corner</param>
		/// <param name="y">The Y coordinate of the lower left corner</param>
		/// <param name="cx">The width of the rectangle</param>
		/// <param name="cy">The height of the rectangle</param>
		/// <param name="flFill">Set to true to fill the rectangle with the fill color</param>
		public void AddRectangle(double x, double y, double cx, double cy, bool flFill)
		{
			AddRectangle(x, y, cx, cy, flFill, 100);
		}

		/// <summary>
		/// Draws a rectangle
		/// </summary>
		/// <param name="x">The X coordinate of the lower left corner</param>
		/// <param name="y">The Y coordinate of the lower left corner</param>
		/// <param name="cx">The width of the rectangle</param>
		/// <param name="cy">The height of the rectangle</param>
		/// <param name="flFill">Set to true to fill the rectangle with the fill color</param>
		/// <param name="Alpha">The transparency level (0-100)</param>
		public void AddRectangle(double x, double y, double cx, double cy, bool flFill, int Alpha)
		{			
			// Alpha ranges 0 to 100, with 100 fully opaque.
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.AddRectangle(x, y, cx, cy, flFill, Alpha);
		}

		/// <summary>
		/// Draws a bezier curve (overload)
		/// </summary>
		/// <param name="x1">X of the first control point</param>
		/// <param name="y1">Y of the first control point</param>
		/// <param name="x2">X of the second control point</param>
		/// <param name="y2">Y of the second control point</param>
		/// <param name="x3">X of the third control point</param>
		/// <param name="y3">Y of the third control point</param>
		/// <param name="x4">X of the forth control point</param>
		/// <param name="y4">Y of the forth control point</param>
		public void AddBezier(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
		{
			AddBezier(x1, y1, x2, y2, x3, y3, x4, y4, false);	
		}

		/// <summary>
		/// Draws a bezier curve
		/// </summary>
		/// <param name="x1">X of the first control point</param>
		/// <param name="y1">Y of the first control point</param>
		/// <param name="x2">X of the second control point</param>
		/// <param name="y2">Y of the second control point</param>
		/// <param name="x3">X of the third control point</param>
		/// <param name="y3">Y of the third control point</param>
		/// <param name="x4">X of the forth control point</param>
		/// <param name="y4">Y of the forth control point</param>
		/// <param name="flFill">Closes the figure and paints it using the current fill color</param>
		public void AddBezier(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, bool flFill)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.AddBezier(x1,y1,x2,y2,x3,y3,x4,y4,flFill); 
		}

		/// <summary>
		/// Draws a circle (overload)
		/// </summary>
		/// <param name="x">The X position of the center of the circle</param>
		/// <param name="y">The Y position of the center of the circle</param>
		/// <param name="r">The radius of the circle</param>
		public void AddCircle(double x, double y, double r)
		{
			AddCircle(x, y, r, false);
		}

		/// <summary>
		/// Draws a circle
		/// </summary>
		/// <param name="x">The X position of the center of the circle</param>
		/// <param name="y">The Y position of the center of the circle</param>
		/// <param name="r">The radius of the circle</param>
		/// <param name="flFill">Fills the circle with the current fill color</param>
		public void AddCircle(double x, double y, double r, bool flFill)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.AddCircle(x,y, r, flFill);
		}
		
		/// <summary>
		/// Routing drawing method (draws a line from x1,y1 to x2,y2 using the current line properties)
		/// </summary>
		/// <param name="x1">The first x coordinate</param>
		/// <param name="y1">The first y coordinate</param>
		/// <param name="x2">The second x coordinate</param>
		/// <param name="y2">The second y coordinate</param>
		public void AddLine(double x1, double y1, double x2, double y2)
		{
			if (CurrGraphState == null)
				CurrGraphState = NewGraphicState();
			CurrGraphState.AddLine(x1,y1,x2,y2); 
		}

		/// <summary>
		/// Assigns a web link to the specified area
		/// </summary>
		/// <param name="X">Link area x-coordinate</param>
		/// <param name="Y">Link area y-coordinate</param>
		/// <param name="Width">Link area width</param>
		/// <param name="Height">Link area height</param>
		/// <param name="Url">Link Address (a web address)</param>
		public void AddLink(double X, double Y, double Width, double Height, String Url)
		{
			PdfDictionary obj = new PdfDictionary();
			AddChild(obj);
			obj.Add("/Type", "/Annot");
			obj.Add("/Subtype", "/Link");

			// A border width of 0 keeps the link area invisible.
			obj.Add("/BS", "<< /W 0 >>");

			PdfArray Rect = new PdfArray();
			obj.Add("/Rect", Rect);
			// The rectangle is stored as two corners: X = 100, Y = 200, Width = 50, Height = 20
			// gives [100 200 150 220].
			Rect.Add((float) X, false);
			Rect.Add((float) Y, false);
			Rect.Add((float) (X + Width), false);
			Rect.Add((float) (Y + Height), false);

			PdfDictionary URLDef = new PdfDictionary();
			// The URI action is stored inline in the annotation, not as a separate object.
			obj.Add("/A", URLDef);
			URLDef.Add("/Type", "/Action");
			URLDef.Add("/S", "/URI");
			URLDef.Add("/URI", "(" + PdfObject.AdaptString(Url) + ")");

			// links this object to the current page
			PdfArray Annots = null;
			// /Annots is created on the first link of the current page; each link adds one
			// reference, and a current page must exist.
			PdfCollectionElem A = CurrPage.Get("/Annots");
			if (A == null)
			{
				Annots = new PdfArray();
				Annots.Doc = this;
				CurrPage.Add("/Annots", Annots);
			}
			else
			{
				Annots = (PdfArray) A.Value;
			}

			Annots.Add(obj, true);
		}
	}
}
