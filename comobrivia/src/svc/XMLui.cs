/*
 * Builds the in-memory report book held by a CIDREObj from an XML definition file. LoadFromXML
 * parses the file and finds the first Book or Libro element. Mutually recursive loaders then walk
 * master pages, reports, sections, boxes and spans, registering each with BookObj under the next
 * number from the static GlobID counter, so IDs follow document order. The element name found
 * selects English or Italian attribute names for the whole load. Links from a box to its next box
 * are gathered in a list and resolved only after every object's GUID is registered.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace com.obrivia.svc
{
	public class XMLui
	{
		/// <summary>
		/// Last ID handed out during a load; reset to 0 by LoadFromXML, so the book is 0 and each
		/// later object takes the next value. Being static, it is shared by every load in the
		/// process.
		/// </summary>
		internal static int GlobID = 0;
		/// <summary>
		/// Returns 0 on success, 2 when the file cannot be read or parsed, 3 when the document has
		/// no child nodes, 4 when no Book or Libro element exists, and 1 when building the book
		/// throws, in which case the exception is logged and the book is reset.
		/// </summary>
		public static int LoadFromXML(com.obrivia.idre.CIDREObj BookObj, WebEntryPoint MainFrm, String FileName, bool OpenConn)
		{
			XmlDocument Doc;
			XmlNode XMLtopel, XMLElBook;
			//Init Doc
			try
			{
				Doc = new XmlDocument();
				Doc.Load(FileName);
				//Locate Book
				XMLtopel = null;
				// Stops at the first element child, passing over declarations and comments before
				// it.
				for (int I = 0;I < Doc.ChildNodes.Count;I++)
				{
					XMLtopel = Doc.ChildNodes.Item(I);
					if (XMLtopel.NodeType == XmlNodeType.Element)
					{
						break;
					}
				}
				if (XMLtopel == null)
				{
					return 3;
				}
				XMLElBook = LocateFirstBook(XMLtopel);
				if (XMLElBook == null)
				{
					return 4;
				}
			}
			catch (Exception)
			{
				return 2;
			}
			//Init BookObj
			try
			{
				GlobID = 0;
				// An element named Book selects the English attribute names; Libro selects the
				// Italian ones.
				LoadBook(BookObj, MainFrm, (XmlElement) XMLElBook, OpenConn, XMLElBook.Name.Equals("Book"));
			}
			catch (Exception e)
			{
				MainFrm.DTTObj.AddException("", "XMLui.LoadFromXML", "Error while loading book from XML", e);
				BookObj.ResetBook();
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// Depth-first preorder search: returns the node itself if it is Book or Libro, otherwise
		/// the first match among its descendants in document order, or null.
		/// </summary>
		private static XmlNode LocateFirstBook(XmlNode XMLtopel)
		{
			if (XMLtopel.Name.Equals("Book") || XMLtopel.Name.Equals("Libro"))
			{
				return XMLtopel;
			}
			XmlNode XMLEl;
			XmlNode XMLsubEl;
			for (int I = 0;I < XMLtopel.ChildNodes.Count;I++)
			{
				XMLEl = XMLtopel.ChildNodes.Item(I);
				XMLsubEl = LocateFirstBook(XMLEl);
				if (XMLsubEl != null)
				{
					return XMLsubEl;
				}
			}
			return null;
		}
		private static void LoadBook(com.obrivia.idre.CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElBook, bool OpenConn, bool engXML)
		{
			String GUID = "";
			String Name = "";
			String Code = "";
			int UOM;
			int Flags;
			// The book keeps ID 0 because GlobID is not incremented before it is read.
			int BookID = GlobID;
			GUID = XMLElBook.GetAttribute("GUID");
			Name = XMLElBook.GetAttribute((engXML) ? "Name" : "Nome");
			Code = XMLElBook.GetAttribute((engXML) ? "Code" : "Codice");
			UOM = (new IDVariant(XMLElBook.GetAttribute((engXML) ? "UOM" : "UM"))).intValue();
			Flags = (new IDVariant(XMLElBook.GetAttribute("ObjFlags"))).intValue();
			// Reset comes first so the loaders below add their objects to a freshly initialised
			// book.
			BookObj.ResetBook();
			BookObj.InitBook(UOM, Flags, Name, MainFrm.IMDB, MainFrm.VisualStyleList);
			BookObj.SetRTCGuid(BookID, GUID);
			BookObj.SetObjName(BookID, Name);
			BookObj.SetObjCode(BookID, Code);
			BookObj.Book.SetMainFrm(MainFrm);
			XmlNode XMLElSub;
			List<string> BoxNextBox = new List<string>();
			// Master pages are loaded in a first pass and top-level reports in a second, so
			// master-page objects get lower IDs wherever reports appear among the children.
			for (int I = 0;I < XMLElBook.ChildNodes.Count;I++)
			{
				XMLElSub = XMLElBook.ChildNodes.Item(I);
				if (XMLElSub.NodeType == XmlNodeType.Element)
				{
					if (XMLElSub.Name.Equals((engXML) ? "Masterpage" : "PaginaMastro"))
					{
						LoadMastro(BookObj, MainFrm, (XmlElement) XMLElSub, BoxNextBox, OpenConn, engXML);
					}
				}
			}
			for (int I = 0;I < XMLElBook.ChildNodes.Count;I++)
			{
				XMLElSub = XMLElBook.ChildNodes.Item(I);
				if (XMLElSub.NodeType == XmlNodeType.Element)
				{
					if (XMLElSub.Name.Equals("Report"))
					{
						// -1 marks a report that belongs to the book rather than to a box.
						LoadReport(BookObj, MainFrm, (XmlElement) XMLElSub, - 1, BoxNextBox, OpenConn, engXML);
					}
				}
			}
			// Next-box links are set only now, when every box GUID is registered, because a box
			// may point to one loaded later. Each entry is the box GUID followed by the next box
			// GUID, split at 36 characters.
			foreach(String NextPair in BoxNextBox)
			{
				String GUIDBOX = NextPair.Substring(0, 36);
				String GUIDNEXT = NextPair.Substring(36);
				int IDBOX = BookObj.GetRTCID(GUIDBOX);
				int IDNEXT = BookObj.GetRTCID(GUIDNEXT);
				BookObj.SetBoxNextBox(IDBOX, IDNEXT);
			}
			BookObj.CalcBookNewIDs();
		}
		private static void LoadMastro(com.obrivia.idre.CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElMst, List<string> BoxNextBox, bool OpenConn, bool engXML)
		{
			// Incrementing before reading gives each master page, box, span, report and section a
			// new ID after its parent's.
			GlobID++;
			int MstID = GlobID;
			String GUID = XMLElMst.GetAttribute("GUID");
			String Name = XMLElMst.GetAttribute((engXML) ? "Name" : "Nome");
			String Code = XMLElMst.GetAttribute((engXML) ? "Code" : "Codice");
			int Type = (new IDVariant(XMLElMst.GetAttribute((engXML) ? "Type" : "Tipo"))).intValue();
			// Size and Size_1 (Dimensione and Dimensione_1 in Italian files) fall back to the Dim
			// and Dim_1 attributes when absent.
			int Dim = (new IDVariant((XMLElMst.HasAttribute((engXML) ? "Size" : "Dimensione"))?XMLElMst.GetAttribute((engXML) ? "Size" : "Dimensione"):XMLElMst.GetAttribute("Dim"))).intValue();
			int SubDim = (new IDVariant((XMLElMst.HasAttribute((engXML) ? "Size_1" : "Dimensione_1"))?XMLElMst.GetAttribute((engXML) ? "Size_1" : "Dimensione_1"):XMLElMst.GetAttribute("Dim_1"))).intValue();
			int UM = (new IDVariant(XMLElMst.GetAttribute((engXML) ? "UOM" : "UM"))).intValue();
			int Orientation = (new IDVariant(XMLElMst.GetAttribute((engXML) ? "Orientation" : "Orientamento"))).intValue();
			int scale = (new IDVariant(XMLElMst.GetAttribute((engXML) ? "Fitmode" : "Adattamento"))).intValue();
			BookObj.InitMastro(MstID, Type, Dim, SubDim, UM, Orientation, scale);
			BookObj.SetRTCGuid(MstID, GUID);
			BookObj.SetObjName(MstID, Name);
			BookObj.SetObjCode(MstID, Code);
			XmlNode XMLElSub;
			for (int I = 0;I < XMLElMst.ChildNodes.Count;I++)
			{
				XMLElSub = XMLElMst.ChildNodes.Item(I);
				if (XMLElSub.NodeType == XmlNodeType.Element)
				{
					if (XMLElSub.Name.Equals("Box"))
					{
						// Boxes directly under a master page are created with IsMastroBox true and
						// the page as parent.
						LoadBox(BookObj, MainFrm, (XmlElement) XMLElSub, MstID, true, BoxNextBox, OpenConn, engXML);
					}
				}
			}
		}
		/// <summary>
		/// Loads one box under a master page or a report section, records its pending next-box
		/// link, then loads its spans and embedded reports, which take the box as parent.
		/// </summary>
		private static void LoadBox(com.obrivia.idre.CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElBox, int ParentID, bool IsMastroBox, List<string> BoxNextBox, bool OpenConn, bool engXML)
		{
			GlobID++;
			int BoxID = GlobID;
			String GUID = XMLElBox.GetAttribute("GUID");
			String Name = XMLElBox.GetAttribute((engXML) ? "Name" : "Nome");
			String Code = XMLElBox.GetAttribute((engXML) ? "Code" : "Codice");
			int RectX = (new IDVariant(XMLElBox.GetAttribute((engXML) ? "Rect" : "Rett"))).intValue();
			int RectY = (new IDVariant(XMLElBox.GetAttribute((engXML) ? "Rect_1" : "Rett_1"))).intValue();
			int RectW = (new IDVariant(XMLElBox.GetAttribute((engXML) ? "Rect_2" : "Rett_2"))).intValue();
			int RectH = (new IDVariant(XMLElBox.GetAttribute((engXML) ? "Rect_3" : "Rett_3"))).intValue();
			int Interline = (new IDVariant(XMLElBox.GetAttribute((engXML) ? "Interline" : "Interlinea"))).intValue();
			int HorzRes = (new IDVariant(XMLElBox.GetAttribute((engXML) ? "HorizontalResizeMode" : "Ridimensorizzontale"))).intValue();
			int VertRes = (new IDVariant(XMLElBox.GetAttribute((engXML) ? "VerticalResizeMode" : "Ridimensverticale"))).intValue();
			String VSName = XMLElBox.GetAttribute("VisualStyle1");
			int VisStyle = MainFrm.VisualStyleList.GetVS(VSName);
			int ObjFlags = (new IDVariant(XMLElBox.GetAttribute("ObjFlags"))).intValue();
			int FontHeight = (new IDVariant(XMLElBox.GetAttribute("FontHeight"))).intValue();
			String Descr = XMLElBox.GetAttribute((engXML) ? "Description" : "Descrizione");
			String ImagePath = XMLElBox.GetAttribute("ImagePath");
			String NextBoxGUID = XMLElBox.GetAttribute((engXML) ? "NextBox" : "Boxsuccessivo");
			// Absent optional attributes take defaults: StretchMode and Alignment become 1, while
			// VisualFlags, BackColor and TextColor become -1.
			int StretchMode = (!XMLElBox.HasAttribute((engXML) ? "StretchMode" : "Adattamentoimmagine"))?1:(new IDVariant(XMLElBox.GetAttribute((engXML) ? "StretchMode" : "Adattamentoimmagine"))).intValue();
			int VisualFlags = (!XMLElBox.HasAttribute((engXML) ? "VisualFlags" : "ProprietVisuali"))?-1:(new IDVariant(XMLElBox.GetAttribute((engXML) ? "VisualFlags" : "ProprietVisuali"))).intValue();
			int BackColor = (!XMLElBox.HasAttribute((engXML) ? "BackColor" : "Coloredisfondo"))?-1:(new IDVariant(XMLElBox.GetAttribute((engXML) ? "BackColor" : "Coloredisfondo"))).intValue();
			int TxtColor = (!XMLElBox.HasAttribute((engXML) ? "TextColor" : "Coloredeltesto"))?-1:(new IDVariant(XMLElBox.GetAttribute((engXML) ? "TextColor" : "Coloredeltesto"))).intValue();
			String FontMod = XMLElBox.GetAttribute((engXML) ? "Fontmodifiers" : "Modificatorifont");
			int Alignment = (!XMLElBox.HasAttribute((engXML) ? "Alignment" : "Allineamento"))?1:(new IDVariant(XMLElBox.GetAttribute((engXML) ? "Alignment" : "Allineamento"))).intValue();
			// The same attributes feed InitMastroBox or InitReportBox depending on where the box
			// sits.
			if (IsMastroBox)
			{
				BookObj.InitMastroBox(ParentID, BoxID, RectX, RectY, RectW, RectH, Interline, HorzRes, VertRes, VisStyle, ObjFlags, FontHeight, Descr, StretchMode, VisualFlags, BackColor, TxtColor, FontMod, Alignment);
			}
			else
			{
				BookObj.InitReportBox(ParentID, BoxID, RectX, RectY, RectW, RectH, Interline, HorzRes, VertRes, VisStyle, ObjFlags, FontHeight, Descr, StretchMode, VisualFlags, BackColor, TxtColor, FontMod, Alignment);
			}
			if (!ImagePath.Equals(""))
			{
				BookObj.SetBoxImage(BoxID, null, ImagePath);
			}
			BookObj.SetRTCGuid(BoxID, GUID);
			BookObj.SetObjName(BoxID, Name);
			BookObj.SetObjCode(BoxID, Code);
			// Only a next-box value of exactly 36 characters, the length of a hyphenated GUID, is
			// queued; any other value leaves the box unlinked.
			if (NextBoxGUID.Length == 36)
			{
				BoxNextBox.Add(GUID + NextBoxGUID);
			}
			XmlNode XMLElSub;
			for (int I = 0;I < XMLElBox.ChildNodes.Count;I++)
			{
				XMLElSub = XMLElBox.ChildNodes.Item(I);
				if (XMLElSub.NodeType == XmlNodeType.Element)
				{
					if (XMLElSub.Name.Equals("Span"))
					{
						LoadSpan(BookObj, MainFrm, (XmlElement) XMLElSub, BoxID, engXML);
					}
					else if (XMLElSub.Name.Equals("Report"))
					{
						// A nested report becomes a sub-report of this box.
						LoadReport(BookObj, MainFrm, (XmlElement) XMLElSub, BoxID, BoxNextBox, OpenConn, engXML);
					}
				}
			}
		}
		private static void LoadSpan(com.obrivia.idre.CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElSpan, int ParentID, bool engXML)
		{
			GlobID++;
			int SpanID = GlobID;
			String GUID = XMLElSpan.GetAttribute("GUID");
			String Name = XMLElSpan.GetAttribute((engXML) ? "Name" : "Nome");
			String Code = XMLElSpan.GetAttribute((engXML) ? "Code" : "Codice");
			String VSName = XMLElSpan.GetAttribute("VisualStyle1");
			int VisStyle = MainFrm.VisualStyleList.GetVS(VSName);
			int DataType = (new IDVariant(XMLElSpan.GetAttribute((engXML) ? "Datatype" : "TipoDati"))).intValue();
			// MaxLength (LunghezzaMassima) falls back to the MaxLen attribute when absent.
			int MaxLength = (new IDVariant((XMLElSpan.HasAttribute((engXML) ? "MaxLength" : "LunghezzaMassima"))?XMLElSpan.GetAttribute((engXML) ? "MaxLength" : "LunghezzaMassima"):XMLElSpan.GetAttribute("MaxLen"))).intValue();
			int NrDecimali = (new IDVariant(XMLElSpan.GetAttribute((engXML) ? "Decimalplaces" : "NumeroDecimali"))).intValue();
			int ObjFlags = (new IDVariant(XMLElSpan.GetAttribute("ObjFlags"))).intValue();
			String Tool = XMLElSpan.GetAttribute("ToolTip");
			String Text = XMLElSpan.GetAttribute("Text");
			int StretchMode = (!XMLElSpan.HasAttribute((engXML) ? "StretchMode" : "Adattamentoimmagine"))?1:(new IDVariant(XMLElSpan.GetAttribute((engXML) ? "StretchMode" : "Adattamentoimmagine"))).intValue();
			int BackColor = (!XMLElSpan.HasAttribute((engXML) ? "BackColor" : "Coloredisfondo"))?-1:(new IDVariant(XMLElSpan.GetAttribute((engXML) ? "BackColor" : "Coloredisfondo"))).intValue();
			int TxtColor = (!XMLElSpan.HasAttribute((engXML) ? "TextColor" : "Coloredeltesto"))?-1:(new IDVariant(XMLElSpan.GetAttribute((engXML) ? "TextColor" : "Coloredeltesto"))).intValue();
			String FontMod = XMLElSpan.GetAttribute((engXML) ? "Fontmodifiers" : "Modificatorifont");
			String Mask = XMLElSpan.GetAttribute((engXML) ? "Mask" : "Maschera");
			BookObj.InitBoxSpan(ParentID, SpanID, VisStyle, DataType, MaxLength, NrDecimali, ObjFlags, Tool, Text, StretchMode, BackColor, TxtColor, FontMod, Mask);
			BookObj.SetRTCGuid(SpanID, GUID);
			BookObj.SetObjName(SpanID, Name);
			BookObj.SetObjCode(SpanID, Code);
			// Value-list items come from numbered attribute groups starting at 0. Reading stops at
			// the first missing ValueSrcName index, so ValueSrcName0 and ValueSrcName1 give two
			// items, and a gap at 2 hides any later ones. The count is capped at 32767.
			for (int I = 0;I < 32767;I++)
			{
				if (! XMLElSpan.HasAttribute("ValueSrcName" + I))
				{
					break;
				}
				String SrcName = XMLElSpan.GetAttribute("ValueSrcName" + I);
				IDVariant SrcValue = new IDVariant(XMLElSpan.GetAttribute("ValueSrcValue" + I));
				String SrcDescr = XMLElSpan.GetAttribute("ValueSrcDescr" + I);
				String SrcImg = XMLElSpan.GetAttribute("ValueSrcImg" + I);
				String SrcVS = XMLElSpan.GetAttribute("ValueSrcVis" + I);
				int SrcVisStyle = MainFrm.VisualStyleList.GetVS(SrcVS);
				// A style name that does not resolve to a positive index is stored as -1.
				if (SrcVisStyle <= 0)
				{
					SrcVisStyle = - 1;
				}
				BookObj.SetSpanValueListItem(SpanID, SrcName, SrcDescr, SrcValue, null, SrcImg, SrcVisStyle);
			}
		}
		/// <summary>
		/// Loads a report, binds it to a table or an SQL query, links it to its parent box when
		/// ParentBoxID is not -1, and loads its sections.
		/// </summary>
		private static void LoadReport(com.obrivia.idre.CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElRep, int ParentBoxID, List<string> BoxNextBox, bool OpenConn, bool engXML)
		{
			GlobID++;
			String GUID;
			String Name;
			String Code;
			int Flags;
			String SQL, DBName;
			int repID = GlobID;
			GUID = XMLElRep.GetAttribute("GUID");
			Name = XMLElRep.GetAttribute((engXML) ? "Name" : "Nome");
			Code = XMLElRep.GetAttribute((engXML) ? "Code" : "Codice");
			Flags = (new IDVariant(XMLElRep.GetAttribute("ObjFlags"))).intValue();
			SQL = XMLElRep.GetAttribute("SQL");
			DBName = XMLElRep.GetAttribute("DBName");
			// Only the first ~~ is handled. When it is followed by a 36-character GUID and a dot,
			// the GUID is replaced with the ID that GetRTCID returns, keeping the ~~ and the rest,
			// so ~~<GUID>.NAME becomes ~~42.NAME if the ID is 42.
			if (SQL.IndexOf("~~") != - 1)
			{
				//Replace table & fields GUID with internal IDs
				int I;
				int repldTbl;
				String tmp;
				I = SQL.IndexOf("~~");
				tmp = SQL.Substring(I + 2);
				if (tmp.Length > 36 && tmp[36] == '.')
				{
					repldTbl = BookObj.GetRTCID(tmp.Substring(0, 36));
					tmp = SQL.Substring(0, I + 2) + repldTbl + SQL.Substring(I + 2 + 36);
					SQL = tmp;
				}
			}
			BookObj.InitReport(repID, Flags);
			// A leading underscore marks a table code resolved through the IMDB with no database
			// connection; anything else is SQL run on the connection named by DBName. An empty SQL
			// attribute makes SQL[0] throw, which LoadFromXML reports as result 1.
			if (SQL[0] == '_')   //Table name
			{
				int IDTBL = MainFrm.IMDB.TblByCode(SQL.Substring(1), MainFrm);
				BookObj.SetReportQuery(repID, null, IDTBL, "", GUID);
			}
			else //SQL query
			{
				IDConnection DBConn = MainFrm.GetDBByName(DBName);
				// The connection is opened here only when the caller asked for it through
				// OpenConn.
				if (OpenConn)
				{
					MainFrm.OpenConnection(DBConn);
				}
				BookObj.SetReportQuery(repID, DBConn, - 1, SQL, GUID);
			}
			if (ParentBoxID != -1)
			{
				BookObj.SetSubReportBox(repID, ParentBoxID);
			}
			BookObj.SetRTCGuid(repID, GUID);
			BookObj.SetObjName(repID, Name);
			BookObj.SetObjCode(repID, Code);
			XmlNode XMLElSub;
			for (int I = 0;I < XMLElRep.ChildNodes.Count;I++)
			{
				XMLElSub = XMLElRep.ChildNodes.Item(I);
				if (XMLElSub.NodeType == XmlNodeType.Element)
				{
					if (XMLElSub.Name.Equals((engXML) ? "Section" : "Sezione"))
					{
						LoadSection(BookObj, MainFrm, (XmlElement) XMLElSub, repID, BoxNextBox, OpenConn, engXML);
					}
				}
			}
		}
		/// <summary>
		/// Loads one report section, registers a group field for some section types, resolves its
		/// Linkedto reference, then loads its boxes as report boxes.
		/// </summary>
		private static void LoadSection(com.obrivia.idre.CIDREObj BookObj, WebEntryPoint MainFrm, XmlElement XMLElSec, int ParentID, List<string> BoxNextBox, bool OpenConn, bool engXML)
		{
			GlobID++;
			String GUID, Name, Code;
			int Height, nColumns, ColSpacing, Type;
			String VisualStyle1;
			int Vs1;
			int Flags;
			String DBFieldName;
			String RendersInto;
			int SecID = GlobID;
			GUID = XMLElSec.GetAttribute("GUID");
			Name = XMLElSec.GetAttribute((engXML) ? "Name" : "Nome");
			Code = XMLElSec.GetAttribute((engXML) ? "Code" : "Codice");
			Height = (new IDVariant(XMLElSec.GetAttribute((engXML) ? "Height" : "Altezza"))).intValue();
			nColumns = (new IDVariant(XMLElSec.GetAttribute((engXML) ? "columns" : "colonne"))).intValue();
			ColSpacing = (new IDVariant(XMLElSec.GetAttribute((engXML) ? "Columnsdistance" : "Distanzatracolonne"))).intValue();
			Type = (new IDVariant(XMLElSec.GetAttribute((engXML) ? "Type" : "Tipo"))).intValue();
			VisualStyle1 = XMLElSec.GetAttribute("VisualStyle1");
			Vs1 = MainFrm.VisualStyleList.GetVS(VisualStyle1);
			Flags = (new IDVariant(XMLElSec.GetAttribute("ObjFlags"))).intValue();
			DBFieldName = XMLElSec.GetAttribute("DBFieldName");
			RendersInto = XMLElSec.GetAttribute((engXML) ? "Linkedto" : "Collegatoa");
			BookObj.InitSection(ParentID, SecID, Height, nColumns, ColSpacing, Type, Vs1, Flags, DBFieldName);
			// Only section types 3 and 5 with a non-empty DBFieldName add a report group.
			if (Type == 3 || Type == 5)
			{
				if (DBFieldName.Length > 0)
				{
					BookObj.AddReportGroup(SecID, DBFieldName);
				}
			}
			BookObj.SetRTCGuid(SecID, GUID);
			BookObj.SetObjName(SecID, Name);
			BookObj.SetObjCode(SecID, Code);
			// Linkedto holds a GUID that GetRTCID turns into an object ID; an empty value leaves
			// the section unlinked.
			if (!RendersInto.Equals(""))
			{
				int rendintoID;
				rendintoID = BookObj.GetRTCID(RendersInto);
				BookObj.SetSectionRendersInto(SecID, rendintoID);
			}
			XmlNode XMLElSub;
			for (int I = 0;I < XMLElSec.ChildNodes.Count;I++)
			{
				XMLElSub = XMLElSec.ChildNodes.Item(I);
				if (XMLElSub.NodeType == XmlNodeType.Element)
				{
					if (XMLElSub.Name.Equals("Box"))
					{
						// IsMastroBox false makes these boxes report boxes owned by the section.
						LoadBox(BookObj, MainFrm, (XmlElement) XMLElSub, SecID, false, BoxNextBox, OpenConn, engXML);
					}
				}
			}
		}
	}
}
