/*
 * Builds a report book in a CIDREObj from an XML file by walking its elements recursively: book,
 * master pages, boxes, spans, reports and sections, with reports and boxes able to nest inside
 * each other. LoadFromXML reads the file and locates the book. Each loader then reads its
 * element's attributes, pre-increments the thread-static GlobID to give the object its id,
 * initialises the object in the book, attaches its GUID, name and code, and recurses into its
 * children. Attribute and element names are English when the book element is named Book, and
 * Italian otherwise. Links from one box to the next are collected during the walk and resolved by
 * GUID only after every object is loaded.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using com.obrivia.idre;

namespace com.obrivia.ids
{
	//========================================
	//
	internal class TBZone
	//
	//========================================
	{
			/// <summary>
			/// Default strings: an empty prefix and command separator, and a suffix of HTML that
			/// adds a non-breaking space and a separator image aligned to the middle.
			/// </summary>
			internal String Prefix = "";
			internal String Suffix = "&nbsp;<img align=absmiddle src=\"images/sep.gif\" alt=\"\">";
			internal	String CmdSep = "";
	}
	//========================================
	//
	public class XMLui
	//
	//========================================
	{
  //---------------------------------------------------------------------------
  //
  [ThreadStatic]
  static internal int GlobID;
  //
  //---------------------------------------------------------------------------

		//========================================
		//
		public static int LoadFromXML( CIDREObj BookObj, WebEntryPoint MainFrm, String FileName, bool OpenConn )
		//
		//========================================
		{
			// Returns 0 on success. Codes 2, 3 and 4 arise while reading the file and finding the
			// book, before BookObj is touched. Code 1 means building the book failed, in which
			// case the error is logged and the book reset.
			XmlDocument      xDoc;
			XmlNode          xTopNode, xBook;

			//
			//  Load the XML document
			try {
				xDoc = new XmlDocument();
				// With no resolver, the document is read without fetching external resources such
				// as DTDs or externally referenced entities.
				xDoc.XmlResolver = null;
				xDoc.Load( FileName );

				//  Find the top element
				xTopNode = null;
				// The document's children can include a declaration, comments or processing
				// instructions before the root, so the first element node is taken.
				for( int i=0; i < xDoc.ChildNodes.Count; i++ )
				{
					xTopNode = xDoc.ChildNodes[i];
					if (xTopNode.NodeType == XmlNodeType.Element)
					{
						break;
					}
				}
				if (xTopNode == null)
				{
					return(3);		//	XML root not found
				}

				//  Find the first book
				xBook = LocateFirstBook( xTopNode );
				if (xBook == null)
				{
					return(4);		//	No book found
				}
			
			} catch( Exception )											//	File not found or invalid format
			{
				return(2);															//	IOException or general exception
			}

			// Page caches are reset only once the file has parsed and a book was found, so a
			// failed read leaves the current book and its caches as they were.
			if (BookObj.ParentS != null)
			{
				BookObj.ParentS.RD3ResetPageCache();
				BookObj.RD3ResetLastPage();
			}

			//
			//  Try to load the book
			if (BookObj.Book.TotalPagesNumberConf == true)
			{
				// The flag is cleared before the load, and a parent, when present, is told through
				// RD3Change only if the flag had been set.
				BookObj.Book.TotalPagesNumberConf = false;
				if (BookObj.ParentS != null)
					BookObj.ParentS.RD3Change( 4 );
			}
			//
			try {
				// Ids are handed out by pre-incrementing GlobID, so resetting it here makes the
				// book itself id 0 and its first child id 1. Because it is per thread, loads
				// running at the same time on different threads each keep their own counter.
				GlobID = 0;
				//
				LoadBook(BookObj, MainFrm, ( XmlElement ) xBook, OpenConn, xBook.Name.Equals("Book"));
				return 0;
				//
			} catch( Exception e )  //  Invalid data in file
			{
				// Every exception from the nested loaders lands here, including the one thrown by
				// an empty SQL attribute in LoadReport. Loading stops at the first failure, and
				// the partly built book is reset.
				MainFrm.DTTObj.AddException("", "XMLui.LoadFromXML", "Error while loading book from XML", e);
				BookObj.ResetBook();
				return 1;
			}
		}

		//========================================
		//
		private static XmlNode LocateFirstBook( XmlNode XMLtopel )
		//
		//========================================
		{
			// Depth-first, pre-order search: a node matches when it is named Book or Libro.
			// Otherwise its children are searched in document order, and the first match at any
			// depth wins.
			XmlNode      xNodeElem, xux;

			//  Is it a book ?
			if ( XMLtopel.Name.Equals("Book") || XMLtopel.Name.Equals("Libro")) {
				// Only the name Book selects English attribute and element names in the loaders; a
				// Libro element makes LoadFromXML pass engXML as false.
				return(XMLtopel);
			}

			//  Is any of the childern a book ?
			for ( int i=0; i < XMLtopel.ChildNodes.Count; i++ )
			{
				//  Find the first element node
				xNodeElem = XMLtopel.ChildNodes[i];

				// A book nested inside an earlier child is returned before one that is a later
				// direct child. Text and comment nodes are searched too but never match.
				xux = LocateFirstBook( xNodeElem );
				if (xux != null)
				{
					return(xux);
				}
			}
			return(null);
		}

		//=========================================
		//
		private static void LoadBook(CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElBook, bool OpenConn, bool engXML)
		//
		//=========================================
		{
			String      GUIDStr = "";
			String      BookName = "";
			String      CodeStr = "";
			int         um, ObjFlags;
			// There is no increment here: LoadFromXML set GlobID to 0, so the book object takes id
			// 0 and the first object loaded below gets 1.
			int         sssID = GlobID;

			GUIDStr = XMLElBook.GetAttribute("GUID");
			BookName = XMLElBook.GetAttribute(engXML ? "Name" : "Nome");
			CodeStr = XMLElBook.GetAttribute(engXML ? "Code" : "Codice");
			um = new IDVariant(XMLElBook.GetAttribute(engXML ? "UOM" : "UM")).intValue();
			ObjFlags = new IDVariant(XMLElBook.GetAttribute("ObjFlags")).intValue();

			// Reset must precede InitBook. Each object below is initialised before its GUID, name
			// and code are attached under the same id.
			BookObj.ResetBook();
			BookObj.InitBook( um, ObjFlags, BookName, MainFrm.IMDB, MainFrm.VisualStyleList );
			BookObj.SetRTCGuid( sssID, GUIDStr);
			BookObj.SetObjName( sssID, BookName);
			BookObj.SetObjCode( sssID, CodeStr);
			BookObj.Book.SetMainFrm( MainFrm );

			//  Parse the childred
			ArrayList   BoxNextBox = new ArrayList();
			XmlNode     xNode;

			//  Load the Masterpages
			for (int i = 0; i < XMLElBook.ChildNodes.Count; i++)
			{
				// Master pages are loaded in a first pass and top-level reports in a second.
				// Master pages and everything beneath them therefore get lower ids than any
				// top-level report, whatever their order in the file.
				xNode = XMLElBook.ChildNodes[i];
				if (xNode.NodeType == XmlNodeType.Element)
				{
					if ( xNode.Name.Equals(engXML ? "Masterpage" : "PaginaMastro"))
						LoadMastro(BookObj, MainFrm, ( XmlElement ) xNode, BoxNextBox, OpenConn, engXML);
				}
			}

			//  Load the Reports
			for( int i=0; i < XMLElBook.ChildNodes.Count; i++ )
			{
				xNode = XMLElBook.ChildNodes[i];
				if ( xNode.NodeType == XmlNodeType.Element )
				{
					// Top-level reports pass -1 as their parent box, which makes LoadReport skip
					// the sub-report link.
					if ( xNode.Name.Equals("Report") )
						LoadReport( BookObj, MainFrm, ( XmlElement ) xNode, -1, BoxNextBox, OpenConn, engXML);
				}
			}


			//  Set the NextBox Connections
			String      NBStr;
			String      IDBox, IDNextBox;
			int         IDBoxID, IDNextBoxID;

			// Links are set only after every object has its GUID registered, because a box may
			// name a next box that appears later in the file. Each entry, added by LoadBox, is the
			// box GUID followed directly by the next-box GUID.
			for( int i=0; i < BoxNextBox.Count; i++ )
			{
				NBStr = (String)BoxNextBox[i];												  //  IDBox + IDNextBox
				// The first 36 characters are read as the box GUID and the rest as the next box;
				// LoadBox only guarantees that the next-box part is 36 characters long.
				IDBox = NBStr.Substring(0,36);												  //  IDBox
				IDNextBox = NBStr.Substring(36);												//  IDNextBox

				IDBoxID = BookObj.GetRTCID( IDBox );										//  IDBox as Integer
				IDNextBoxID = BookObj.GetRTCID( IDNextBox );						//  IDNextBox as Integer
				//
				BookObj.SetBoxNextBox( IDBoxID, IDNextBoxID );						//  Write it
			}
			//
			BookObj.CalcBookNewIDs();
		}

		//=========================================
		//
		private static void LoadMastro( CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElMst, ArrayList BoxNextBox, bool OpenConn, bool engXML )
		//
		//=========================================
		{
			int           mstID;
			String        GUIDStr, MstName, CodeStr;
			int           MastroType, Dim, Dim_1, MastroUM, Orientation, Adattamento;

      // Pre-incrementing before any child is loaded gives a parent a lower id than all its
      // descendants. For example: book 0, master page 1, its first box 2, that box's only span 3,
      // and the master page's second box 4.
      GlobID++;
      mstID = GlobID;

			GUIDStr = XMLElMst.GetAttribute("GUID");
			MstName = XMLElMst.GetAttribute(engXML ? "Name" : "Nome");
			CodeStr = XMLElMst.GetAttribute(engXML ? "Code" : "Codice");
			MastroType = new IDVariant( XMLElMst.GetAttribute(engXML ? "Type" : "Tipo")).intValue();
			// The size comes from the language-specific attribute when present and otherwise falls
			// back to Dim; Dim_1 below follows the same rule.
			Dim = new IDVariant( XMLElMst.HasAttribute(engXML ? "Size" : "Dimensione") ? XMLElMst.GetAttribute(engXML ? "Size" : "Dimensione") : XMLElMst.GetAttribute("Dim") ).intValue();
			Dim_1 = new IDVariant(XMLElMst.HasAttribute(engXML ? "Size_1" : "Dimensione_1") ? XMLElMst.GetAttribute(engXML ? "Size_1" : "Dimensione_1") : XMLElMst.GetAttribute("Dim_1")).intValue();
      MastroUM = new IDVariant( XMLElMst.GetAttribute(engXML ? "UOM" : "UM")).intValue();
      Orientation = new IDVariant( XMLElMst.GetAttribute(engXML ? "Orientation" : "Orientamento")).intValue();
			Adattamento = new IDVariant( XMLElMst.GetAttribute(engXML ? "Fitmode" : "Adattamento")).intValue();

			BookObj.InitMastro( mstID, MastroType, Dim, Dim_1, MastroUM, Orientation, Adattamento);
			BookObj.SetRTCGuid( mstID, GUIDStr);
			BookObj.SetObjName( mstID, MstName);
			BookObj.SetObjCode( mstID, CodeStr);

			//  Parse the childred
			for ( int i=0; i < XMLElMst.ChildNodes.Count; i++ )
			{
				// Find the the element node
				XmlNode  xNode = XMLElMst.ChildNodes[i];
				if ( xNode.NodeType == XmlNodeType.Element )
				{
					// Only Box children are read under a master page, and they are created as
					// master boxes with this page as their parent.
					if ( xNode.Name.Equals("Box") )
						LoadBox( BookObj, MainFrm, (XmlElement)xNode, mstID, true, BoxNextBox, OpenConn, engXML );
				}
			}
		}

		//=========================================
		//
		private static void LoadBox( CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElBox, int ParentID, bool IsMastroBox, ArrayList BoxNextBox, bool OpenConn, bool engXML )
		//
		//=========================================
		{
			//
			//  Get data. Note that the name is written also in the string version
			int           boxID;
			String        GUIDStr, BoxName, CodeStr;
			int           Rect, Rect_1, Rect_2, Rect_3, Interline, HorizResMode, VertResMode, VisualStyle, Flags, FontSize;
			String        Descrizione, ImagePath, NextBox;
			int           BoxStretchMode, BoxVisualFlags, BoxBackColor, BoxTextColor;
			String        BoxFontModifiers;
			int           BoxAlignment;

      GlobID++;
      boxID = GlobID;

			GUIDStr = XMLElBox.GetAttribute("GUID");
			BoxName = XMLElBox.GetAttribute(engXML ? "Name" : "Nome");
			CodeStr = XMLElBox.GetAttribute(engXML ? "Code" : "Codice");
			Rect = new IDVariant(XMLElBox.GetAttribute(engXML ? "Rect" : "Rett")).intValue();
			Rect_1 = new IDVariant(XMLElBox.GetAttribute(engXML ? "Rect_1" : "Rett_1")).intValue();
			Rect_2 = new IDVariant(XMLElBox.GetAttribute(engXML ? "Rect_2" : "Rett_2")).intValue();
			Rect_3 = new IDVariant(XMLElBox.GetAttribute(engXML ? "Rect_3" : "Rett_3")).intValue();
			Interline = new IDVariant(XMLElBox.GetAttribute(engXML ? "Interline" : "Interlinea")).intValue();
			HorizResMode = new IDVariant(XMLElBox.GetAttribute(engXML ? "HorizontalResizeMode" : "Ridimensorizzontale")).intValue();
			VertResMode = new IDVariant(XMLElBox.GetAttribute(engXML ? "VerticalResizeMode" : "Ridimensverticale")).intValue();
			String vs = XMLElBox.GetAttribute("VisualStyle1");
			// The visual style is looked up by name in the frame's style list; the attribute
			// VisualStyle1 has no translated name.
			VisualStyle = MainFrm.VisualStyleList.GetVS( vs );
			Flags = new IDVariant(XMLElBox.GetAttribute("ObjFlags")).intValue();
			FontSize = new IDVariant(XMLElBox.GetAttribute("FontHeight")).intValue();
			Descrizione = XMLElBox.GetAttribute(engXML ? "Description" : "Descrizione");
			ImagePath = XMLElBox.GetAttribute("ImagePath");
			// Only a value of exactly 36 characters is queued below for linking. Any other length,
			// including the empty string GetAttribute returns for a missing attribute, leaves the
			// box without a next box.
			NextBox = XMLElBox.GetAttribute(engXML ? "NextBox" : "Boxsuccessivo");

			// Unlike the fields above, these fall back to fixed defaults when the attribute is
			// missing: 1 for stretch mode and alignment, and -1 for visual flags and both colours.
			BoxStretchMode = (XMLElBox.HasAttribute(engXML ? "StretchMode" : "Adattamentoimmagine") ? new IDVariant(XMLElBox.GetAttribute(engXML ? "StretchMode" : "Adattamentoimmagine")).intValue() : 1);
			BoxVisualFlags = (XMLElBox.HasAttribute(engXML ? "VisualFlags" : "ProprietVisuali") ? new IDVariant(XMLElBox.GetAttribute(engXML ? "VisualFlags" : "ProprietVisuali")).intValue() : -1);
			BoxBackColor = (XMLElBox.HasAttribute(engXML ? "BackColor" : "Coloredisfondo") ? new IDVariant(XMLElBox.GetAttribute(engXML ? "BackColor" : "Coloredisfondo")).intValue() : -1);
			BoxTextColor = (XMLElBox.HasAttribute(engXML ? "TextColor" : "Coloredeltesto") ? new IDVariant(XMLElBox.GetAttribute(engXML ? "TextColor" : "Coloredeltesto")).intValue() : -1);
			BoxFontModifiers = XMLElBox.GetAttribute(engXML ? "Fontmodifiers" : "Modificatorifont");

			BoxAlignment = (XMLElBox.HasAttribute(engXML ? "Alignment" : "Allineamento") ? new IDVariant(XMLElBox.GetAttribute(engXML ? "Alignment" : "Allineamento")).intValue() : 1);

			//
			if (IsMastroBox == true)
				BookObj.InitMastroBox( ParentID, boxID, Rect, Rect_1, Rect_2, Rect_3, Interline, HorizResMode, VertResMode, 
															 VisualStyle, Flags, FontSize, Descrizione, 
															 BoxStretchMode, BoxVisualFlags, BoxBackColor, BoxTextColor, BoxFontModifiers, BoxAlignment );
			else
				BookObj.InitReportBox( ParentID, boxID, Rect, Rect_1, Rect_2, Rect_3, Interline, HorizResMode, VertResMode, 
																VisualStyle, Flags, FontSize, Descrizione, 
																BoxStretchMode, BoxVisualFlags, BoxBackColor, BoxTextColor, BoxFontModifiers, BoxAlignment );
			// The image path is passed with a null first argument, and only when the attribute is
			// present and non-empty.
			if ( ImagePath.Equals("") == false )
				BookObj.SetBoxImage( boxID, null, ImagePath );
			
			BookObj.SetRTCGuid( boxID, GUIDStr);
			BookObj.SetObjName( boxID, BoxName);
			BookObj.SetObjCode( boxID, CodeStr);
			
			//  Memorizza la successiva
			if ( NextBox.Length == 36 )
				BoxNextBox.Add( GUIDStr+NextBox);
			
			//  Parse the childred
			for ( int i=0; i < XMLElBox.ChildNodes.Count; i++ )
			{
				// Find the the element node
				XmlNode  xNode = XMLElBox.ChildNodes[i];
				if ( xNode.NodeType == XmlNodeType.Element )
				{
					// A Report inside a box becomes a sub-report of that box, and its sections can
					// hold boxes again, so the recursion depth follows the nesting in the file.
					if ( xNode.Name.Equals("Span") )
						LoadSpan( BookObj, MainFrm, (XmlElement)xNode, boxID, engXML );
					else if ( xNode.Name.Equals("Report") )
						LoadReport( BookObj, MainFrm, (XmlElement)xNode, boxID, BoxNextBox, OpenConn, engXML );
				}
			}
		}

		//=========================================
		//
		private static void LoadSpan( CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElSpan, int ParentID, bool engXML )
		//
		//=========================================
		{
			//
			//  Get data. Note that the name is written also in the string version
			int           spnID;
			String        GUIDStr, SpanName, CodeStr;
			int           VisualStyle;
			int           SpanType, SpanMaxLen, SpanDecimals, SpanFlags;
			String        SpanToopTip, SpanText;
			int           SpanStretchMode, SpanBackColor, SpanTextColor;
			String        SpanFontModifiers, SpanMask;

      GlobID++;
      spnID = GlobID;

			GUIDStr = XMLElSpan.GetAttribute("GUID");
			SpanName = XMLElSpan.GetAttribute(engXML ? "Name" : "Nome");
			CodeStr = XMLElSpan.GetAttribute(engXML ? "Code" : "Codice");
			String vs = XMLElSpan.GetAttribute("VisualStyle1");
			VisualStyle = MainFrm.VisualStyleList.GetVS( vs );
			SpanType = new IDVariant(XMLElSpan.GetAttribute(engXML ? "Datatype" : "TipoDati")).intValue();
			// MaxLen is the fallback when the language-specific max-length attribute is absent.
			SpanMaxLen = new IDVariant(XMLElSpan.HasAttribute(engXML ? "MaxLength" : "LunghezzaMassima") ? XMLElSpan.GetAttribute(engXML ? "MaxLength" : "LunghezzaMassima") : XMLElSpan.GetAttribute("MaxLen")).intValue();
			SpanDecimals = new IDVariant(XMLElSpan.GetAttribute(engXML ? "Decimalplaces" : "NumeroDecimali")).intValue();
			SpanFlags = new IDVariant(XMLElSpan.GetAttribute("ObjFlags")).intValue();
			SpanToopTip = XMLElSpan.GetAttribute("ToolTip");
			SpanText = XMLElSpan.GetAttribute("Text");

			SpanStretchMode = (XMLElSpan.HasAttribute(engXML ? "StretchMode" : "Adattamentoimmagine") ? new IDVariant(XMLElSpan.GetAttribute(engXML ? "StretchMode" : "Adattamentoimmagine")).intValue() : 1 );
			SpanBackColor = (XMLElSpan.HasAttribute(engXML ? "BackColor" : "Coloredisfondo") ? new IDVariant(XMLElSpan.GetAttribute(engXML ? "BackColor" : "Coloredisfondo")).intValue() : -1);
			SpanTextColor = (XMLElSpan.HasAttribute(engXML ? "TextColor" : "Coloredeltesto") ? new IDVariant(XMLElSpan.GetAttribute(engXML ? "TextColor" : "Coloredeltesto")).intValue() : -1);
			SpanFontModifiers = XMLElSpan.GetAttribute(engXML ? "Fontmodifiers" : "Modificatorifont");
			SpanMask = XMLElSpan.GetAttribute(engXML ? "Mask" : "Maschera");

			//
			BookObj.InitBoxSpan (ParentID, spnID, VisualStyle, SpanType, SpanMaxLen, SpanDecimals, SpanFlags,
								 SpanToopTip, SpanText, SpanStretchMode, SpanBackColor, SpanTextColor, SpanFontModifiers, SpanMask);
			BookObj.SetRTCGuid( spnID, GUIDStr);
			BookObj.SetObjName( spnID, SpanName );
			BookObj.SetObjCode( spnID, CodeStr );

			//  Item of value list
			for ( int i=0; i < 32767; i++)    // The loop will terminate when Attribute ValueSrcName1 will not be found
			{
				// Items are read as ValueSrcName0, ValueSrcName1 and so on until the first missing
				// index. With names 0, 1 and 3, only items 0 and 1 are loaded, and at most 32767
				// are ever read.
				if ( XMLElSpan.HasAttribute("ValueSrcName"+i) == false )
					break;

				String      ItemValueSrcName = XMLElSpan.GetAttribute("ValueSrcName"+i);
				IDVariant   ItemValueSrcValue = new IDVariant( XMLElSpan.GetAttribute("ValueSrcValue"+i) );
				String       ItemValueSrcDescr = XMLElSpan.GetAttribute("ValueSrcDescr"+i);
				String       ItemValueSrcImg = XMLElSpan.GetAttribute("ValueSrcImg"+i);
				String       ItemVSStr = XMLElSpan.GetAttribute("ValueSrcVis"+i);
				int         ItemVS = MainFrm.VisualStyleList.GetVS(ItemVSStr);
				if ( ItemVS <= 0 )
				{
					ItemVS = -1;
				}

				//  Write Item
				BookObj.SetSpanValueListItem( spnID, ItemValueSrcName, ItemValueSrcDescr, ItemValueSrcValue, null, ItemValueSrcImg, ItemVS );
			}
		}

		//=========================================
		//
		private static void LoadReport( CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElRep, int ParentBoxID, ArrayList BoxNextBox, bool OpenConn, bool engXML )
		//
		//=========================================
		{
			//
			//  Get data. Note that the name is written also in the string version
			int           repID;
			String        GUIDStr, ReportName, CodeStr, ReportSQL, DBName;
			int           ObjFlags;

      GlobID++;
      repID = GlobID;

			GUIDStr = XMLElRep.GetAttribute("GUID");
			ReportName = XMLElRep.GetAttribute(engXML ? "Name" : "Nome");
			CodeStr = XMLElRep.GetAttribute(engXML ? "Code" : "Codice");
			ObjFlags = new IDVariant(XMLElRep.GetAttribute("ObjFlags")).intValue();
			ReportSQL = XMLElRep.GetAttribute("SQL");
			DBName = XMLElRep.GetAttribute("DBName");

			//  If referred to a incapsulated table, replace 'Name' with the incapsulated table name
			if ( ReportSQL.IndexOf("~~") != -1 )
			{
				// Only the first ~~ is handled. When it is followed by a 36-character GUID and a
				// dot, the GUID is replaced by its numeric id, so ~~ + GUID + .Field becomes
				// ~~17.Field if GetRTCID returns 17. Any other text after ~~ is left as it is.
				int         dd = ReportSQL.IndexOf("~~");
				int         IDint;
				String      IDStr = ReportSQL.Substring( dd+2 );
				if ((IDStr.Length > 36) && (IDStr[36] == '.'))
				{
					// The lookup runs mid-walk, before SetRTCGuid has been called for objects that
					// appear later in the file.
					IDint = BookObj.GetRTCID( IDStr.Substring(0,36));
					IDStr = ReportSQL.Substring(0,dd+2) + IDint + ReportSQL.Substring(dd+2+36);
					ReportSQL = IDStr;
				}
			}

			//  Init report...
			BookObj.InitReport( repID, ObjFlags );
			// A leading underscore names an in-memory table by code and uses no connection.
			// Anything else runs as SQL on the connection named by DBName, opened here only when
			// OpenConn is true. An empty SQL attribute throws at this index and makes LoadFromXML
			// return 1.
			if ( ReportSQL[0] == '_' )
			{
				int             TableIDX;
				TableIDX = MainFrm.IMDB.TblByCode( ReportSQL.Substring(1), MainFrm );
				BookObj.SetReportQuery(repID, null, TableIDX, "", GUIDStr);
			}
			else
			{
				IDConnection  con = MainFrm.GetDBByName(DBName);
				if (OpenConn == true)
					MainFrm.OpenConnection( con );
				BookObj.SetReportQuery(repID, con, -1, ReportSQL, GUIDStr);
			}
			if ( ParentBoxID != -1 )
				BookObj.SetSubReportBox( repID, ParentBoxID );
			
			BookObj.SetRTCGuid( repID, GUIDStr);
			BookObj.SetObjName( repID, ReportName);
			BookObj.SetObjCode( repID, CodeStr);

			// Carica le sezioni
			for (int i = 0; i < XMLElRep.ChildNodes.Count; i++)
			{
				XmlNode  xNode = XMLElRep.ChildNodes[i];
				if ( xNode.NodeType == XmlNodeType.Element )
				{
					if ( xNode.Name.Equals(engXML ? "Section" : "Sezione") )
						LoadSection( BookObj, MainFrm, (XmlElement)xNode, repID, BoxNextBox, OpenConn, engXML );
				}
			}
		}

		//=========================================
		//
		private static void LoadSection( CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElSec, int ParentID, ArrayList BoxNextBox, bool OpenConn, bool engXML )
		//
		//=========================================
		{
			//
			//  Get data. Note that the name is written also in the string version
			int           secID;
			String        GUIDStr, SectionName, CodeStr;
			int           Height, NumCols, ColsDist;
			int           Type, VisualStyle, Flags, varIdx;
			String        FieldName, LinkedTo;

      GlobID++;
      secID = GlobID;

			GUIDStr = XMLElSec.GetAttribute("GUID");
			SectionName = XMLElSec.GetAttribute(engXML ? "Name" : "Nome");
			CodeStr = XMLElSec.GetAttribute(engXML ? "Code" : "Codice");
			Height = new IDVariant(XMLElSec.GetAttribute(engXML ? "Height" : "Altezza")).intValue();
			NumCols = new IDVariant(XMLElSec.GetAttribute(engXML ? "columns" : "colonne")).intValue();
			ColsDist = new IDVariant(XMLElSec.GetAttribute(engXML ? "Columnsdistance" : "Distanzatracolonne")).intValue();
			Type = new IDVariant(XMLElSec.GetAttribute(engXML ? "Type" : "Tipo")).intValue();
			String vs = XMLElSec.GetAttribute("VisualStyle1");
			VisualStyle = MainFrm.VisualStyleList.GetVS( vs );
			Flags = new IDVariant(XMLElSec.GetAttribute("ObjFlags")).intValue();
			FieldName = XMLElSec.GetAttribute("DBFieldName");
			LinkedTo = XMLElSec.GetAttribute(engXML ? "Linkedto" : "Collegatoa");

			// Init section
			BookObj.InitSection( ParentID, secID, Height, NumCols, ColsDist, Type, VisualStyle, Flags, FieldName );
			// Only section types 3 and 5 with a non-empty DBFieldName are registered as grouping
			// fields of the report.
			if ( Type == 3 || Type == 5 )
			{
				// Add it to the list of grouping fields
				if ( FieldName.Length > 0 )
				{
					BookObj.AddReportGroup( secID, FieldName );
				}
			}			
			BookObj.SetRTCGuid( secID, GUIDStr );
			BookObj.SetObjName( secID, SectionName );
			BookObj.SetObjCode( secID, CodeStr );
			// The GUID in LinkedTo is resolved to an id at this point, while SetRTCGuid has been
			// called only for objects earlier in the walk.
			if (LinkedTo.Equals("") == false)
			{
				varIdx = BookObj.GetRTCID( LinkedTo );
				BookObj.SetSectionRendersInto( secID, varIdx );
			}

			// Parse the childred
			for (int i = 0; i < XMLElSec.ChildNodes.Count; i++)
			{
				// Find the the element node
				XmlNode  xNode = XMLElSec.ChildNodes[i];
				if ( xNode.NodeType == XmlNodeType.Element )
				{
					// Boxes in a section are created as report boxes, with the section as their
					// parent.
					if ( xNode.Name.Equals("Box") )
						LoadBox( BookObj, MainFrm, (XmlElement)xNode, secID, false, BoxNextBox, OpenConn, engXML );
				}
			}
		}
	}

}
