/*
 * Turns report pages and boxes into absolutely positioned HTML, with lengths in millimetres or
 * inches. Every fragment goes through WriteHTML, which writes to RespWriter when one is set and
 * otherwise appends to HTMLBuffer. RenderPage picks the unit from Parent.UM, opens a page div,
 * runs the base rendering and closes the div. PrintBox opens a box div and fills it with images,
 * text spans and form controls. The div stays open until PrintBoxEnd, so the two calls must be
 * paired. PrintBox reads the DivFactor and UMstr left by the last RenderPage, and ProcessRequest
 * offers an incoming request to each box of the current page.
 */
namespace com.obrivia.idre
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using com.obrivia.ids;


	/// <summary>
	/// Keeps the state for one render: unit conversion, output target, browser class and markup
	/// mode. Internal coordinates are divided by DivFactor and followed by UMstr to form CSS
	/// lengths.
	/// </summary>
	[Serializable]
	public sealed class CPEHTML : CPEBase
	{
		//
		// Variabili d' istanza - gli stream sono salvabili
		//
		internal int Width;						// Lunghezza del documento in millimetri
		internal int Height;					// Altezza del documento in millimetri
		/// <summary>
		/// Internal units per CSS unit. In millimetres a box at x=1000 gives 1000/100 = 10.00mm; in
		/// inches a width of 8500 gives 8500/1000 = 8.500in.
		/// </summary>
		internal double DivFactor;				// Fattore di conversione in unit di misura HTML: 100 mm o 1000 inch
		/// <summary>
		/// CSS unit suffix written after every formatted number. It must stay paired with
		/// DivFactor, and RenderPage always sets both together.
		/// </summary>
		internal String UMstr;					// Nome unit di misura
		/// <summary>
		/// Receives output only while RespWriter is null.
		/// </summary>
		internal StringBuilder HTMLBuffer;		// Buffer di stampa
		internal WebEntryPoint MainFrm;			// Thread Ext.
		/// <summary>
		/// When non-null, WriteHTML sends every fragment here instead of HTMLBuffer.
		/// </summary>
		internal StreamWriter RespWriter;		// Stream di scrittura HTML
		/// <summary>
		/// RenderCombo and RenderCheck compare this with IDREGlb.BRWCLS_FIREFOX to force the
		/// wrapper div and, for checkboxes, a -1 offset.
		/// </summary>
		internal int BrowserClass;				// 0: INTERNET, 2: UNKNOWN
		/// <summary>
		/// With value 1, links lose target=new and textareas get rows=1 cols=1 attributes.
		/// </summary>
		internal int ValidType;					// 0: standard, 1: xHTML 1.0 strict
		//
		// Variabili d' istanza - stream NON salvabili
		//
		NumberFormatInfo nf;					// Toolset per conversione float/stringhe - doubles


		//
		// CONSTRUCTOR
		//
		public CPEHTML()
		{
			// Millimetres are the default until RenderPage reads Parent.UM.
			DivFactor = 100d;
			UMstr = "mm";
			BlobInFile = true;

			Width = 0;
			Height = 0;
			// Initial capacity of 10 KB; the builder grows beyond that as needed.
			HTMLBuffer = new StringBuilder(10*1024);
			BrowserClass = 0;
			ValidType = 0;

			CanScroll = true;
			AbsPosition = false;

			// Usa il punto da qualsiasi sistema - locale
			nf = new NumberFormatInfo();
			// Fixes the decimal separator so ToString(fmtstr, nf) writes 12.50 rather than 12,50
			// on any thread culture. CSS lengths need the dot.
			nf.NumberDecimalSeparator = ".";
		}


		//
		// METHODS
		//
		public override void PrintPage(APage Pg)
		{
			// Destination 1 fires the preview event before the page is printed. The set_RD(true)
			// call below runs for every destination.
			if(Parent.PrintDestination == 1){ // Preview
				Parent.Parent.Fire_OnPreview();
			}
			Parent.Parent.set_RD(true);

			base.PrintPage(Pg);
		}

		public override bool RenderPage()
		{
			// With no current page nothing is written, and false tells the caller no page was
			// rendered.
			if(PrintingPage == null)return false;


			// Questo codice dipende dall' unita' di misura
			String fmtstr = "";
			// UM 1 means millimetres with two decimals. Any other value means inches with three
			// decimals, for example 8500 becomes 8.500in.
			if(Parent.UM == 1){
				DivFactor = 100d;
				UMstr = "mm";
				fmtstr = "0.00";
			}else{
				DivFactor = 1000d;
				UMstr = "in";
				fmtstr = "0.000";
			}
			int Wd = PrintingPage.Width;
			int Hd = PrintingPage.Height;
			// Landscape pages swap width and height so the div matches the page as shown.
			if(PrintingPage.Orientation == IDREGlb.MASTRO_OR_LANDSCAPE){
				Hd = PrintingPage.Width;
				Wd = PrintingPage.Height;
			}

			// Scrittura testata generica
			String content = "";

			// Iniziamo a disegnare
			content = "<div class=bookpage"
				+ " style=\"width:" + (((double)(Wd/DivFactor)).ToString(fmtstr, nf)) + UMstr
				+ ";height:" + (((double)((float)Hd/DivFactor)).ToString(fmtstr, nf)) + UMstr
				+ ((Parent.Flags & IDREGlb.FL_BOOK_HIDEBORD) != 0 ? ";border:solid white 0px" : "")
				+ "\">";
			// The opening div is written before base.RenderPage, so everything the base produces
			// lands inside the page div; the closing tag follows it.
			WriteHTML(content);
			base.RenderPage();

			// Tag di chiusura della pagina
			WriteHTML("</div>");
			return true;
		}

		/// <summary>
		/// Writes the opening box div and its contents, then calls base.PrintBox. The div is not
		/// closed here; PrintBoxEnd closes it.
		/// </summary>
		public override void PrintBox(ARptBox Box)
		{
			// Variabili locali e di ritorno
			String content = "";


			// Questo codice dipende dall' unita' di misura
			String fmtstr;
			// Only the number format is chosen here. DivFactor and UMstr are not reset and keep
			// the values from the last RenderPage.
			if(Parent.UM == 1){
				fmtstr = "0.00";
			}else{
				fmtstr = "0.000";
			}

			// Later width corrections are applied to this new CRect, not written back through Box.
			CRect rect = new CRect(Box.GetRect());


			//
			// Necessaria correzione immagine
			//
			MyFont stf = (MyFont)Parent.VisualStyleList.Font(Box.VisAttrIdx, IDREGlb.VISFNT_VALUE);
			// A horizontal scale below 100 widens the rect in inverse proportion: scale 80 turns
			// width 4000 into 4000*100/80 = 5000. Zero is skipped, which avoids dividing by zero,
			// and scales of 100 or more leave the width unchanged.
			if(stf.HorizontalScale != 0 && stf.HorizontalScale < 100){
				rect.setWidth((int)(rect.width * 100.0f / stf.HorizontalScale));
			}



			// Sfondo: la gestione si aspetta una percentuale
			String BackColor = "";
			// Alternate backgrounds apply only to detail sections whose DSEPosition has its low
			// bit clear (0, 2, 4…). They also need at least one of colour, gradient colour,
			// gradient direction or opacity to differ from the normal background. Otherwise
			// BackColor stays empty and the VSV class supplies the background.
			if(Box.ParentSect != null && Box.ParentSect.ParentSection.SectType == IDREGlb.SECT_DETAIL && (Box.ParentSect.DSEPosition & 1) == 0){
				if(Parent.VisualStyleList.Color(Box.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE) != Parent.VisualStyleList.Color(Box.VisAttrIdx, IDREGlb.VISCLR_BACKVALUE)
					|| Parent.VisualStyleList.GradCol(Box.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE) != Parent.VisualStyleList.GradCol(Box.VisAttrIdx, IDREGlb.VISCLR_BACKVALUE)
					|| Parent.VisualStyleList.GradDir(Box.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE) != Parent.VisualStyleList.GradDir(Box.VisAttrIdx, IDREGlb.VISCLR_BACKVALUE)
					|| Parent.VisualStyleList.Opacity(Box.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE) != Parent.VisualStyleList.Opacity(Box.VisAttrIdx, IDREGlb.VISCLR_BACKVALUE))
				{
					int bc = Parent.VisualStyleList.Color(Box.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE);
					// A colour of -1 means no colour, so BackColor stays empty.
					if(bc != -1){
						int b2c = Parent.VisualStyleList.GradCol(Box.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE);
						int dir = Parent.VisualStyleList.GradDir(Box.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE);
						int opacity = Parent.VisualStyleList.Opacity(Box.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE);

						// A gradient is used only when a direction is set and the end colour is
						// not -1. GradientType is 1 for horizontal and 0 otherwise. Colours are
						// emitted low byte first, each padded to two hex digits: bc=0x0000FF gives
						// ff, 00, 00, so #ff0000.
						if(dir != IDREGlb.VISGRADDIR_NONE && b2c != -1){
							BackColor = "filter: progid:DXImageTransform.Microsoft.Gradient(GradientType="
								+ ((dir == IDREGlb.VISGRADDIR_HORIZ) ? 1 : 0)
								+ ",StartColorStr=#"
								+ (((bc&       255)<16) ? "0" : "" ) + Convert.ToString(bc&       255, 16)
								+ ((((bc&    0xff00)>>8)<16) ? "0" : "" ) + Convert.ToString((bc&    0xff00)>>8, 16)
								+ ((((bc&  0xff0000)>>16)<16) ? "0" : "" ) + Convert.ToString((bc&  0xff0000)>>16, 16)
								+ ",EndColorStr=#"
								+ (((b2c&       255)<16) ? "0" : "" ) + Convert.ToString(b2c&       255, 16)
								+ ((((b2c&    0xff00)>>8)<16) ? "0" : "" ) + Convert.ToString((b2c&    0xff00)>>8, 16)
								+ ((((b2c&  0xff0000)>>16)<16) ? "0" : "" ) + Convert.ToString((b2c&  0xff0000)>>16, 16)
								+ ");";
						}else{
							// Same byte order and zero padding as the gradient colours.
							BackColor = "background-color:#"
								+ (((bc&       255)<16) ? "0" : "" ) + Convert.ToString(bc&       255, 16)
								+ ((((bc&    0xff00)>>8)<16) ? "0" : "" ) + Convert.ToString((bc&    0xff00)>>8, 16)
								+ ((((bc&  0xff0000)>>16)<16) ? "0" : "" ) + Convert.ToString((bc&  0xff0000)>>16, 16)
								+ ";";

							// Only opacity below 100 adds the Alpha filter.
							if(opacity < 100){
								BackColor = BackColor
								+ "filter: Alpha(opacity=" + opacity + ");";
							}
						}
					}else{
						BackColor = "";
					}
				}
			}



			// Il box può sforare se ethichetta troppo grande o direzione set proprietà - BUG 17-01-06
			int rows = 0;
			// Estimates the text line count as box height over font height, rounded: height 900
			// with font 400 gives 2.25+0.5, truncated to 2. One row adds nowrap, and more than one
			// turns an editable span into a textarea. Without a parent box or a positive font
			// height, rows stays 0 and neither applies.
			if(Box.ParentRptBox != null && Box.ParentRptBox.FontHeight > 0){
				rows = (int)(((double)Box.Height / Box.ParentRptBox.FontHeight) + 0.5);
			}


			// Gestione bordo e immagine di riempimento
			int BorderType = Parent.VisualStyleList.BorderType(Box.VisAttrIdx, IDConst.RPT_BOX);
			// Custom and frame borders get no padding, and neither does a box with an image.
			// Otherwise padding is 254 internal units for inches or 100 for millimetres, later
			// divided by DivFactor.
			int padding = 0;
			switch(BorderType){
			case IDREGlb.VISBRD_CUSTOM:
			case IDREGlb.VISBRD_FRAME:
				break;
			default:
				if(Box.ImageIdx == 0){
					padding = (Parent.UM == 2) ? 254 : 100;
				}
				break;
			}

			
			// Handle automatic alignment
			int aln = Parent.VisualStyleList.Alignment(Box.VisAttrIdx, IDConst.RPT_BOX);
			// Alignment 1 becomes right alignment when the box has exactly one span whose data
			// type IDREGlb.ClassDT classes as 1. The span goes back to left alignment if it, or
			// its parent span, has a non-empty value list.
			if(aln == 1 && Box.Spans.Count == 1 && Box.Spans[0] != null && IDREGlb.ClassDT(((ARptSpan)Box.Spans[0]).ParentRptSpan.DataType) == 1){
				aln = IDREGlb.VISALN_DX;

				// Value lists stay on the left
				ARptSpan span = (ARptSpan)Box.Spans[0];
				ArrayList vl = span.ValueList;
				if(vl == null)vl = span.ParentRptSpan.ValueList;
				if(vl != null && vl.Count > 0){
					aln = IDREGlb.VISALN_SX;
				}
			}



			// Crea il Div del Box di stampa - inizio del div di box
			String tempdiv = "";
			// tempdiv carries a title attribute ending in a space. The span loop below overwrites
			// it when a span has its own tooltip, and the latest value is reused by later spans
			// and by the hotspot input.
			if(Box.ToolTip.Length > 0){
				tempdiv = "title=\"" + HTMLEncode(Box.ToolTip) + "\" ";
			}
			String idTags = "";
			String active = "";
			// Only when RDStatus is non-zero does the box get an isactive attribute. It holds the
			// letters A, O and T for the active, validate and total flags, plus an id built from
			// FrIndex and GetHTMLName. A hyperlinked sub-graph replaces that id with a name
			// attribute of the same value.
			if(Box.ParentRptBox != null && MainFrm.RDStatus != 0){
				if(Box.GetFlag(IDConst.RPT_BOLD_ACTIVE_FLAG)){
					active = active + "A";
				}
				if(Box.GetFlag(IDConst.RPT_BOLD_VALIDATE_FLAG)){
					active = active + "O";
				}
				if(Box.GetFlag(IDConst.RPT_BOLD_TOTAL_FLAG)){
					active = active + "T";
				}
				if(active.Length != 0){
					idTags = " id=\"F" + Parent.FrIndex + Box.GetHTMLName() + "\"";
					active = " isactive=\"" + active + "\"";
				}
				// 29-7-2007 Ext.Chart
				if(Box.ParentRptBox.SubGraph != null && Box.ParentRptBox.SubGraph.Hyperlink()){
					idTags = " name=\"F" + Parent.FrIndex + Box.GetHTMLName() + "\"";
				}
			}
			// Left and top move 0.08 units outward and width and height grow by 0.16. For example
			// x=1000 in mm gives left 9.92mm. Scrollable boxes get 0.6 more height and
			// overflow-y:auto. Padding goes on the right side for right-aligned text and on the
			// left otherwise. BackColor ends with ';' or is empty, so it can sit directly before
			// left:.
			content =
				  "<div" + idTags
				+ " " + tempdiv
				+ "class=VSV" + Box.VisAttrIdx
				+ " style=\"" + BackColor
				+ "left:" + ((((float)rect.x/DivFactor)-0.08f).ToString(fmtstr, nf)) +UMstr
				+ ";top:" + ((((float)rect.y/DivFactor)-0.08f).ToString(fmtstr, nf)) +UMstr
				+ ";width:" + (((((float)rect.width/DivFactor))+0.16f).ToString(fmtstr, nf)) +UMstr
				+ ";height:" + (((((float)rect.height/DivFactor)) + 0.16f + ((Box.GetFlag(IDREGlb.FL_RPTBOX_CANSCROLL))?0.6f:0.0f)).ToString(fmtstr, nf)) +UMstr
				+ ((padding <= 0)?"":(";padding-" + ((aln==IDREGlb.VISALN_DX)?"right":"left") + ":" + ((((float)padding/DivFactor)).ToString(fmtstr, nf) + UMstr)))
				+ ((aln==IDREGlb.VISALN_DX)?";text-align:right":"")
				+ (Box.GetFlag(IDREGlb.FL_RPTBOX_CANSCROLL)?";overflow-y:auto":"")
				+ (Box.Interline != 0 ? ";line-height:" + Box.Interline + "pt" : "")
				+ ((rows == 1)?";white-space:nowrap":"")
				+ "\"" + active
				+ ">";

			WriteHTML(content);


			// Border insets stay zero unless the border type is custom. GetPaddings takes them in
			// the order top, left, bottom, right.
			IDVariant LeftB = new IDVariant(0L);
			IDVariant TopB = new IDVariant(0L);
			IDVariant RightB = new IDVariant(0L);
			IDVariant BottomB = new IDVariant(0L);
			if(BorderType == IDREGlb.VISBRD_CUSTOM)Box.GetPaddings(TopB, LeftB, BottomB, RightB, this);



			// Immagine - Se vuol dire che e' salvata su file esterno
			if(Box.ImageIdx != 0 || Box.GraphFile != null){

				String strURI = "";
				if(Box.ImageIdx != 0){
					// ImageIdx is one-based and may be negative; its absolute value minus one
					// indexes ImagesPath.
					strURI = CBook.AdaptWebFileName((String)Parent.ImagesPath[System.Math.Abs(Box.ImageIdx)-1]);
				}else if(Box.GraphFile != null){
					strURI = Glb.ToRelativeUrl(MainFrm, Box.GraphFile);
				}

				// l, t, r and b start as the inner bounds relative to the box. HandleStretch
				// receives the file's absolute path and the box extent and may update them. If r
				// or b comes back as -1, the img below omits width and height and the image keeps
				// its own size.
				if(strURI.Length > 0){
					IDVariant l = new IDVariant(LeftB.intValue(), IDVariant.INTEGER);
					IDVariant r = new IDVariant(rect.width-RightB.intValue(), IDVariant.INTEGER);
					IDVariant t = new IDVariant(TopB.intValue(), IDVariant.INTEGER);
					IDVariant b = new IDVariant(rect.height-BottomB.intValue(), IDVariant.INTEGER);
					HandleStretch(Box.GetStretch(this), Box, null, Glb.ToAbsolutePath(MainFrm, strURI)
						, rect.x, rect.y, rect.x + rect.width, rect.y + rect.height
						, l, t, r, b);

					// A non-empty click map removes the image border, links the image through
					// usemap=#name, and writes the map markup right after the img.
					bool imgmap = Box.GraphClickMap != null && Box.GraphClickMap.Length > 0;
					if(r.dblValue() != -1 && b.dblValue() != -1)
					{
						content = "<img style=\"position:absolute;left:" + ((l.dblValue()/DivFactor).ToString(fmtstr, nf)) + UMstr
							+ ";top:" + ((t.dblValue()/DivFactor).ToString(fmtstr, nf)) + UMstr
							+ ";width:" + ((((r.dblValue()-l.dblValue())/DivFactor)+0.16f).ToString(fmtstr, nf)) + UMstr
							+ ";height:" + ((((b.dblValue()-t.dblValue())/DivFactor)+0.16f).ToString(fmtstr, nf)) + UMstr
							+ (imgmap ? ";border:none" : "")
							+ "\" src=\"" + strURI + "\" alt=\"" + ((Box.ToolTip.Length>0)?HTMLEncode(Box.ToolTip):"") + "\""
							+ (imgmap ? " usemap=\"#" + Box.GetHTMLName() + "\"" : "")
							+ ">";
					}else{
						content = "<img style=\"position:absolute;left:" + ((l.dblValue()/DivFactor).ToString(fmtstr, nf)) + UMstr
							+ ";top:" + ((t.dblValue()/DivFactor).ToString(fmtstr, nf)) + UMstr
							+ (imgmap ? ";border:none" : "")
							+ "\" src=\"" + strURI + "\" alt=\"" + ((Box.ToolTip.Length>0)?HTMLEncode(Box.ToolTip):"") + "\""
							+ (imgmap ? " usemap=\"#" + Box.GetHTMLName() + "\"" : "")
							+ ">";
					}
					WriteHTML(content);


					// Image map for outputs
					if(imgmap){
						WriteHTML(Glb.HTMLEncode(Box.GraphClickMap, true, true));
					}

				}

			// Imposta immagine per certi tipi di controllo solo se web e' un bottone
			}else if(Box.ParentSect != null && Box.ParentSect.GetFlag(IDConst.RPT_BOLD_VALIDATE_FLAG) && (Box.GetFlag(IDConst.RPT_BOLD_TOTAL_FLAG) || Box.GetFlag(IDConst.RPT_BOLD_ACTIVE_FLAG))){

				// Buttons in validating sections (total or active boxes) get a submit image
				// covering the whole box instead of a stored image.
				content = "<img style=\"position:absolute;left:0" + UMstr + ";top:0" + UMstr
						+ ";width:" + (((float)rect.width/DivFactor)+0.16f).ToString(fmtstr, nf) + UMstr
						+ ";height:" + (((float)rect.height/DivFactor)+0.16f).ToString(fmtstr, nf) + UMstr
						+ "\" src=\"images/tsubmit.gif\" alt=\"" + ((Box.ToolTip.Length>0)?HTMLEncode(Box.ToolTip):"") + "\">";

				WriteHTML(content);
			}


			// Colori automatici liste implementati lato server
			for(int i=0; i<Box.Spans.Count; i++){
				// Each span becomes one of: a link, image or text for MIME content; an input,
				// textarea or list control when enabled; or a styled read-only span.
				ARptSpan span = (ARptSpan)Box.Spans[i];

				// Lo span deve essere visibile
				if(span == null || !span.GetFlag(IDREGlb.FL_RPTSPAN_VISIBLE))continue;


				// Se span non contiene alcun carattere allora non serve riga
				if(span.Text.Length == 0 && !span.GetFlag(IDREGlb.FL_RPTSPAN_ENABLED))continue;



				// For tooltips...
				String TTStart = "";
				// With the browser-anchor style, the tooltip is used as the link target, not as a
				// title.
				if((Parent.VisualStyleList.Flags(span.VisAttrIdx)&IDConst.RTF_BROWSERANCHOR) != 0){
					TTStart = span.ToolTip;
				}else if(span.ToolTip.Length > 0){
					tempdiv = "title=\"" + HTMLEncode(span.ToolTip) + "\" ";
				}


				// Sfondo automatico - usa il colore di sfondo alternativo
				String BC0 = "";
				// Unlike the box background, only the colour is compared here, and BC0 is used
				// only by the read-only span branch.
				if(Box.ParentSect != null && Box.ParentSect.ParentSection.SectType == IDREGlb.SECT_DETAIL
					&& (Box.ParentSect.DSEPosition & 1) == 0 && Parent.VisualStyleList.Color(span.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE) != Parent.VisualStyleList.Color(span.VisAttrIdx, IDREGlb.VISCLR_BACKVALUE))
				{
					int bc = Parent.VisualStyleList.Color(span.VisAttrIdx, IDREGlb.VISCLR_ALTVALUE);	// 27-05-2009 span
					if(bc != -1){
						BC0 = "background-color:#" + (((bc&       255)<16) ? "0" : "" ) + Convert.ToString(bc&       255, 16)
								+ ((((bc&    0xff00)>>8)<16) ? "0" : "" ) + Convert.ToString((bc&    0xff00)>>8, 16)
								+ ((((bc&  0xff0000)>>16)<16) ? "0" : "" ) + Convert.ToString((bc&  0xff0000)>>16, 16)
								+ ";";
					}else{
						BC0 = "";
					}
				}


				//
				// Create div tags
				//
				ArrayList sVl = span.ValueList;
				// A span without its own value list uses its parent span's list; the image tag and
				// the control choice both read the result.
				if(sVl == null)sVl = span.ParentRptSpan.ValueList;
				// MIME content is written directly and then continue skips all control rendering.
				// Only the major type before '/' is checked, so "image/png" selects the image
				// branch.
				if(span.MimeType.Length > 0){

					String mType = span.MimeType;
					if(mType.IndexOf('/') != -1)mType = mType.Substring(0, mType.IndexOf('/'));


					//
					// Browser anchor for application mime type documents
					//
					if((Parent.VisualStyleList.Flags(span.VisAttrIdx)&IDConst.RTF_BROWSERANCHOR) != 0
						|| (mType != "image" && mType != "text"))
					{
						// The link text is a localized constant fetched by key, and is replaced by
						// the span tooltip when one exists.
						String LinkString = MainFrm.RTCObj.GetConst("2CF05E47-C7D3-4ab9-BE4C-D3B337E336D0", "Click per aprire il documento", true);
						content =
							  "<a href=\"" + span.Text + "\"" + ((ValidType == 1) ? "" : " target=new") + ">"
							+ HTMLEncode((span.ToolTip.Length == 0) ? LinkString : span.ToolTip)
							+ "</a>";
					}else if(mType == "image"){

						String relpath = CBook.AdaptWebFileName(span.Text);

						IDVariant l = new IDVariant(LeftB.intValue(), IDVariant.INTEGER);
						IDVariant r = new IDVariant(rect.width-RightB.intValue(), IDVariant.INTEGER);
						IDVariant t = new IDVariant(TopB.intValue(), IDVariant.INTEGER);
						IDVariant b = new IDVariant(rect.height-BottomB.intValue(), IDVariant.INTEGER);
						// Same stretch handling as the box image, but the span text gives the file
						// and no 0.16 enlargement is added.
						HandleStretch(span.GetStretch(this), Box, null, Glb.ToAbsolutePath(MainFrm, relpath)
							, rect.x, rect.y, rect.x + rect.width, rect.y + rect.height
							, l, t, r, b);

						if(r.dblValue() != -1 && b.dblValue() != -1)
						{
							content = "<img style=\"position:absolute;left:" + ((l.dblValue()/DivFactor).ToString(fmtstr, nf)) + UMstr
								+ ";top:" + ((t.dblValue()/DivFactor).ToString(fmtstr, nf)) + UMstr
								+ ";width:" + (((r.dblValue()-l.dblValue())/DivFactor).ToString(fmtstr, nf)) + UMstr
								+ ";height:" + (((b.dblValue()-t.dblValue())/DivFactor).ToString(fmtstr, nf)) + UMstr
								+ "\""
								+ tempdiv
								+ "src=\"" + relpath + "\" alt=\"\">";
						}else{
							content = "<img style=\"position:absolute;left:" + ((l.dblValue()/DivFactor).ToString(fmtstr, nf)) + UMstr
								+ ";top:" + ((t.dblValue()/DivFactor).ToString(fmtstr, nf)) + UMstr
								+ "\""
								+ tempdiv
								+ "src=\"" + relpath + "\" alt=\"\">";
						}
					}else{

						String txt = span.Text;
						// Text is HTML-encoded, with line breaks handled, unless the style mask
						// marks the field as raw HTML.
						if(!Parent.VisualStyleList.Mask(span.VisAttrIdx).Equals(ConstsIdre.VALUE_HTML_FIELD))
							txt = HTMLEncode(span.Text, true);

						content = PField.EncodeMultiLineSpaces(txt);
					}
					WriteHTML(content);
					continue;
				}



				// Contiene una immagine
				String ImageTag = "";
				// A span with a selected value gets a small inline image when its style shows
				// images and the selected list item has an image path.
				if(span.ValueSourceIdx != -1 && (Parent.VisualStyleList.Flags(span.VisAttrIdx) & IDREGlb.FL_VIS_SHOWIMAGE) != 0 && ((CRptSpanValItem)sVl[span.ValueSourceIdx]).ImagePath.Length > 0){
					ImageTag = "<img align=absmiddle src=\"" + CBook.AdaptWebFileName(((CRptSpanValItem)sVl[span.ValueSourceIdx]).ImagePath) + "\" alt=\"\"> ";
				}


				// The control type is consulted only when a value list exists. Option, check, edit
				// and combo styles use the list renderers, and any other case falls through to a
				// plain input or textarea.
				if(span.GetFlag(IDREGlb.FL_RPTSPAN_ENABLED)){
					int ctrType = -1;
					bool okType = false;

					if(sVl != null && sVl.Count > 0){
						ctrType = Parent.VisualStyleList.ControlType(span.VisAttrIdx);

						switch(ctrType){
						case IDREGlb.VISCTRL_OPTION:
							RenderOption(span, BackColor, fmtstr);
							okType = true;
							break;
						case IDREGlb.VISCTRL_CHECK:
							RenderCheck(span, BackColor, fmtstr);
							okType = true;
							break;
						case IDREGlb.VISCTRL_EDIT:
						case IDREGlb.VISCTRL_COMBO:
							RenderCombo(span, BackColor, fmtstr);
							okType = true;
							break;
						}
					}

					// BUG 17-01-06 - Handle textarea
					if(!okType){		// No combo/checkbox/control type

						// The opening fragment is written first, then the shared attributes, then
						// a closing that depends on rows. Reordering these writes would produce
						// malformed tags.
						if(rows > 1){


							//
							// 11-01-07 - TEXTAREA
							//
							WriteHTML("<textarea");

							// xHTML 1.0 Strict valid
							if(ValidType == 1)WriteHTML(" rows=1 cols=1");

						}else{
							String Text = span.Text;
							if(!Parent.VisualStyleList.Mask(span.VisAttrIdx).Equals(ConstsIdre.VALUE_HTML_FIELD))Text = HTMLEncode(span.Text);
							// The input value comes from the encoded span text. The masked text
							// computed below is used only for textarea content.
							content = "<input value=\"" + PField.EncodeMultiLineSpaces(Text) + "\"";

							WriteHTML(content);
						}

						// Type is there in default
						content = " name=F" + Parent.FrIndex + Box.GetHTMLName() + "S" + span.ParentRptSpan.SpanID + " " + tempdiv
							+ "class=VSV" + span.VisAttrIdx
							+ " style=\"padding-top:0" + UMstr + ";padding-left:" + (((float)padding/DivFactor).ToString(fmtstr, nf)) + UMstr + ";" + BackColor
							+ "left:0" + UMstr + ";top:0" + UMstr
							+ ";width:" + ((float)rect.width/DivFactor).ToString(fmtstr, nf) + UMstr
							+ ";height:" + ((float)rect.height/DivFactor).ToString(fmtstr, nf) + UMstr
							+ ((rows > 1)?";overflow:auto":"")
							+ "\"";

						WriteHTML(content);


						// HTML TAG
						if(span.MaxLen > 0 && (span.ParentRptSpan.ValueList == null || span.ParentRptSpan.ValueList.Count == 0) && rows <= 1){		// BUG 17-01-06 - Default in textarea
							content = " maxlength=" + span.MaxLen;
							WriteHTML(content);
						}
						// With RDStatus 0, a change submits the form immediately; otherwise the
						// field is only marked with an empty isactive attribute.
						if(span.GetFlag(IDREGlb.FL_RPTSPAN_ACTIVE)){
							if(MainFrm.RDStatus == 0){
								WriteHTML(" onchange=\"SubmitForm();this.form.submit();\"");
							}else{
								WriteHTML(" isactive=\"\"");
							}
						}



						//
						// BUG 7-9-05 - Gestione sia lato server che lato client
						//
						String contstr = span.Text;
						IDVariant imask = new IDVariant();
						IDVariant dsz = new IDVariant();
						IDVariant esz = new IDVariant();
						String mask = Parent.VisualStyleList.Mask(span.VisAttrIdx);
						if(!mask.Equals(ConstsIdre.VALUE_HTML_FIELD))
						{
							// GetClientMask fills imask with the internal text, dsz with the
							// display mask and esz with an extra string. A non-empty dsz adds
							// focus, blur and keydown handlers that pass both strings to the
							// client.
							span.GetClientMask(imask, dsz, span.Value, mask, span.Text, esz);
							contstr = imask.stringValue();	// Interna (lato server)
							if(dsz.stringValue().Length > 0){

								WriteHTML(" onblur=\"umc(event)\" onfocus=\"mc('" + dsz + "','" + esz + "', event)\" onkeydown=\"return hk(event)\"");
							}
						}

						// Contenuto
						if(rows > 1){

							// Interna (lato server)
							if(!Parent.VisualStyleList.Mask(span.VisAttrIdx).Equals(ConstsIdre.VALUE_HTML_FIELD))contstr = HTMLEncode(contstr);

							// Contenuto della textarea
							content = ">" + PField.EncodeMultiLineSpaces(contstr) + "</textarea>";
							WriteHTML(content);
						}else{
							WriteHTML(">");


							//
							// BUG 21-10-05
							//

							// 29-07-08 Fields of type date/time have to show the calendar button
							if(span.ParentRptSpan.DataType == IDREGlb.DT_DATE || span.ParentRptSpan.DataType == IDREGlb.DT_DATETIME)
							{
								// Posizionamento in alto a destra o in alto a sinistra se numero
								int x = (aln != IDREGlb.VISALN_DX) ? (int)((float)rect.width - (float)FromPointsToPhysical(11) - DivFactor) : (int)DivFactor;
								// The calendar button sits near the right edge, at width minus the
								// 11-point button minus one unit, or one unit from the left when
								// right-aligned. It is vertically centred in the box.
								int y = (int)(((float)rect.height - (float)FromPointsToPhysical(11))/2);

								WriteHTML("<span id=SA" + Parent.FrIndex + Box.GetHTMLName() + "S" + span.ParentRptSpan.SpanID + " style=\"position:absolute;overflow:hidden;left:" + (((float)x/DivFactor).ToString(fmtstr, nf)) + UMstr + ";top:" + (((float)y/DivFactor).ToString(fmtstr, nf)) + UMstr + "\">");
								// The link targets the field by its generated name and passes the
								// display mask, or the default date mask when dsz is empty.
								WriteHTML("<a href=\"javascript:ShowCalendar(document.theform.F" + Parent.FrIndex + Box.GetHTMLName() + "S" + span.ParentRptSpan.SpanID + ", '" + ((dsz.stringValue().Length == 0)?MainFrm.ParamsObj().DefaultDateMask:dsz.stringValue()) + "')\">");
								WriteHTML("<img style=\"border:none\" src=\"images/aeda.gif\" alt=\"\">");
								WriteHTML("</a>");
								WriteHTML("</span>");
							}
						}
					}
				}else{

					// BUG 21-10-05 - Spezza le righe multiple
					String txt = span.Text;
					if(!Parent.VisualStyleList.Mask(span.VisAttrIdx).Equals(ConstsIdre.VALUE_HTML_FIELD))
						txt = HTMLEncode(span.Text, true);

					// Read-only spans use the span's own style class, an optional alternate
					// background, an optional link from the anchor tooltip, and the value image
					// before the text.
					content =
						  "<span "
						+ tempdiv
						+ "class=VSV" + span.VisAttrIdx
						+ ((BC0.Length==0)?"":(" style=\"" + BC0 + "\""))
						+ ">"
						+ ((TTStart.Length == 0)?"":(("<a href=\"" + TTStart + "\">")))
						+ ImageTag
						+ PField.EncodeMultiLineSpaces(txt)
						+ ((TTStart.Length == 0)?"":"</a>")
						+ "</span>";

					WriteHTML(content);
				}
			}


			// Se HTML e' presente il campo hotspot allora la stringa info e' presente o alla fine della riga o a
			// fine pagina da While2 di fondo - BUG 28-11-05 IF ORIDBOX != NULL
			if(Box.ParentRptBox != null && ((Parent.VisualStyleList.Flags(Box.VisAttrIdx) & IDREGlb.FL_VIS_HYPERLINK) != 0)){
				// Hyperlink boxes get a transparent image input over the whole box, so a click
				// submits the box name without a span suffix.
				content = "<input type=image name=F"
				+ Parent.FrIndex
				+ Box.GetHTMLName()
				+ " style=\"position:absolute;left:0mm;top:0mm;width:"
				+ ((float)rect.width/DivFactor).ToString(fmtstr, nf)
				+ UMstr
				+ ";height:"
				+ ((float)rect.height/DivFactor).ToString(fmtstr, nf)
				+ UMstr
				+ "\" src=\"images/tsubmit.gif\" " // BUG 28-7-05 (+)
				+ tempdiv							// BUG 28-7-05 (+)
				+ ">";

				WriteHTML(content);
			}

			// The box div is still open here; PrintBoxEnd closes it after the base processing.
			base.PrintBox(Box);
		}

		/// <summary>
		/// Closes the div opened by PrintBox, so exactly one call must follow each PrintBox.
		/// </summary>
		public override void PrintBoxEnd(ARptBox Box)
		{
			// Fine della stampa di documento
			WriteHTML("</div>");	// Chiusura RPT
		}

		/// <summary>
		/// The request goes to the page-level boxes first, then to each section's boxes in
		/// enumeration order. The search stops at the first box that handles it, and returns false
		/// when there is no page or no box handled it.
		/// </summary>
		public override bool ProcessRequest(WebEntryPoint w, bool flData)
		{
			// Analisi eventi legati a oggetti interni - BUG 18-06-04
			if(PrintingPage != null){
				int i;
				for(i = 0; i < PrintingPage.MastroBoxes.Count; ++i){
					ARptBox rptb = (ARptBox)PrintingPage.MastroBoxes[i];
					if(rptb.ProcessRequest(w, Parent, flData))return true;
				}
				IEnumerator esect = PrintingPage.Sections.GetEnumerator();
				while(esect.MoveNext()){
					ASection sect = (ASection)esect.Current;
					int j;
					for(j = 0; j < sect.BoxList.Count; ++j){
						ARptBox rptb = (ARptBox)sect.BoxList[j];
						if(rptb.ProcessRequest(w, Parent, flData))return true;
					}
				}
			}
			return false;
		}

		public override Size GetPageSize()
		{
			// Width and Height are set to zero in the constructor and never assigned in this
			// class.
			return new Size(Width, Height);
		}

		public String HTMLEncode(String s)
		{
			return HTMLEncode(s, false);
		}

		/// <summary>
		/// flCRLF is passed on to Glb.HTMLEncode; the single-argument overload passes false.
		/// </summary>
		public String HTMLEncode(String s, bool flCRLF)
		{
			return Glb.HTMLEncode(s, flCRLF);
		}


		// 09-12-05 - Edit box combo and listbox
		internal void RenderCombo(ARptSpan span, String BackColor, String df)
		{
			// The span's parent box gives the size, without the horizontal-scale correction
			// PrintBox applies.
			CRect rect = new CRect(span.Parent.GetRect());
			int scale;
			String pstr = "";
			double minSz;
			if(Parent.UM == 1){
				scale = 100;	// mm
				pstr = "mm";
				// The threshold is 500 internal units (5.00mm) in millimetres and 200 (0.200in) in
				// inches.
				minSz = 50.0 * 10.0;
			}else{
				scale = 1000;
				pstr = "in";
				minSz = 20.0 * 10.0;
			}



			String reldim;
			// Tall boxes, and all boxes for Firefox, get a wrapper div 0.4 units smaller than the
			// box, with the select fixed at the threshold height. Otherwise the select fills the
			// box. The closing div at the end checks the same condition.
			if(rect.height > minSz || BrowserClass == IDREGlb.BRWCLS_FIREFOX){
				reldim = "<div class=VSV" + span.VisAttrIdx
					+ " style=\"" + BackColor + "left:0" + pstr + ";top:0" + pstr
					+ ";width:" + (((double)rect.width/scale)-0.4).ToString(df, nf) + pstr
					+ ";height:" + (((double)rect.height/scale)-0.4).ToString(df, nf) + pstr
					+ "\">";

				WriteHTML(reldim);


				reldim = "<select name=F" + Parent.FrIndex + span.Parent.GetHTMLName() + "S" + span.ParentRptSpan.SpanID
					+ " class=VSV" + span.VisAttrIdx
					+ " style=\"" + BackColor + "left:0" + pstr + ";top:0" + pstr
					+ ";width:" + (((double)rect.width/scale)).ToString(df, nf) + pstr
					+ ";height:" + (minSz/scale).ToString(df, nf) + pstr + "\">";

				WriteHTML(reldim);

			}else{

				// Sort is assumed in valuelist buildup
				reldim = "<select name=F" + Parent.FrIndex + span.Parent.GetHTMLName() + "S" + span.ParentRptSpan.SpanID
					+ " class=VSV" + span.VisAttrIdx
					+ " style=\"" + BackColor + "left:0" + pstr + ";top:0" + pstr
					+ ";width:" + (((double)rect.width/scale)).ToString(df, nf) + pstr
					+ ";height:" + (((double)rect.height/scale)).ToString(df, nf) + pstr + "\">";

				WriteHTML(reldim);
			}



			// Create "form" http response from user values
			ArrayList lst = span.ValueList;
			if(lst == null)lst = span.ParentRptSpan.ValueList;
			// Options are written in list order, and the item at ValueSourceIdx is marked
			// selected.
			for(int i=0; i<lst.Count; ++i){
				CRptSpanValItem vl = (CRptSpanValItem)lst[i];
				reldim = "<option value=\"" + HTMLEncode(vl.Value.stringValue()) + "\"" + ((i==span.ValueSourceIdx)?" selected":"") + ">" + HTMLEncode(vl.Name);
				WriteHTML(reldim);
			}
			WriteHTML("</select>");


			if(rect.height > minSz || BrowserClass == IDREGlb.BRWCLS_FIREFOX){
				WriteHTML("</div>");
			}
		}

		internal void RenderOption(ARptSpan span, String BackColor, String df)
		{
			CRect rect = new CRect(span.Parent.GetRect());
			int scale;
			String pstr = "";
			if(Parent.UM == 1){
				scale = 100;	// mm
				pstr = "mm";
			}else{
				scale = 1000;
				pstr = "in";
			}

			String reldim = "<span class=VSV" + span.VisAttrIdx
				+ " style=\"padding:0px;" + BackColor + "left:0" + pstr + ";top:0" + pstr
				+ ";width:" + (((double)rect.width/scale)).ToString(df, nf) + pstr
				+ ";height:" + (((double)rect.height/scale)).ToString(df, nf) + pstr + "\">";

			WriteHTML(reldim);


			// Create HTTP response as radio buttons
			ArrayList lst = span.ValueList;
			if(lst == null)lst = span.ParentRptSpan.ValueList;
			// Integer division: a box at least two font heights tall puts a BR after each radio
			// button, stacking them vertically.
			int nrow = rect.height / span.Parent.ParentRptBox.FontHeight;
			for(int i=0; i<lst.Count; ++i){
				CRptSpanValItem vl = (CRptSpanValItem)lst[i];

				// The tooltip-override style adds each item's description as a title on both the
				// radio button and its label.
				String tooltip = ((Parent.VisualStyleList.Flags(span.VisAttrIdx)&IDConst.RTF_TOOLTIPOVERRIDE)!=0) ? " title=\"" + HTMLEncode(vl.Description) + "\"" : "";

				reldim = "<input type=\"radio\" value=\"" + HTMLEncode(vl.Value.stringValue())
					+ "\" name=F" + Parent.FrIndex + span.Parent.GetHTMLName() + "S" + span.ParentRptSpan.SpanID
					+ ((vl.Value.Equals(span.Value)?" checked":""))
					+ tooltip
					+ "><span style=\"position:relative;top:-2px;\"" + tooltip + ">" + HTMLEncode(vl.Name)
					+ "&nbsp;</span>" + ((nrow>1)?"<BR>":"");

				WriteHTML(reldim);
			}
			WriteHTML("</span>");
		}

		//
		// BUG 312-06 Check box
		//
		internal void RenderCheck(ARptSpan span, String BackColor, String df)
		{
			CRect rect = new CRect(span.Parent.GetRect());
			int scale;
			String pstr = "";
			double minSz;
			if(Parent.UM == 1){
				scale = 100;	// mm
				pstr = "mm";
				minSz = 50.0 * 10.0;
			}else{
				scale = 1000;
				pstr = "in";
				minSz = 20.0 * 10.0;
			}



			String reldim;
			// Same wrapper rule as RenderCombo. For Firefox the checkbox inside the wrapper is
			// shifted by -1 unit on both axes.
			if(rect.height > minSz || BrowserClass == IDREGlb.BRWCLS_FIREFOX){
				reldim = "<div class=VSV" + span.VisAttrIdx
					+ " style=\"" + BackColor + "left:0" + pstr + ";top:0" + pstr
					+ ";width:" + (((double)rect.width/scale)-0.4).ToString(df, nf) + pstr
					+ ";height:" + (((double)rect.height/scale)-0.4).ToString(df, nf) + pstr
					+ "\">";

				WriteHTML(reldim);



				reldim = "<input type=\"checkbox\" name=F" + Parent.FrIndex + span.Parent.GetHTMLName() + "S" + span.ParentRptSpan.SpanID
					+ " style=\"position:absolute;border:0px;background-color:transparent"
						+ ";left:" + ((BrowserClass==IDREGlb.BRWCLS_FIREFOX)?"-1":"0") + pstr + ";top:" + ((BrowserClass==IDREGlb.BRWCLS_FIREFOX)?"-1":"0") + pstr
						+ ";width:" + (((double)rect.width/scale)).ToString(df, nf) + pstr
						+ ";height:" + ((minSz/scale)).ToString(df, nf) + pstr
						+ "\"";

				WriteHTML(reldim);

			}else{

				reldim = "<input type=\"checkbox\" name=F" + Parent.FrIndex + span.Parent.GetHTMLName() + "S" + span.ParentRptSpan.SpanID
					+ " class=VSV" + span.VisAttrIdx
					+ " style=\"" + BackColor + "left:0" + pstr + ";top:0" + pstr
					+ ";width:" + (((double)rect.width/scale)).ToString(df, nf) + pstr
					+ ";height:" + (((double)rect.height/scale)).ToString(df, nf) + pstr + "\"";

				WriteHTML(reldim);
			}



			// By null-ing value set to unselected state for user first
			if(span.ValueSourceIdx == 0)WriteHTML(" checked");
			if(span.ToolTip.Length > 0 && (Parent.VisualStyleList.Flags(span.VisAttrIdx) & IDConst.RTF_TOOLTIPOVERRIDE) != 0){
				reldim = " title=\"" + HTMLEncode(span.ToolTip) + "\"";
				WriteHTML(reldim);
			}
			// The input tag stays open until the optional checked and title attributes have been
			// written.
			WriteHTML(">");


			if(rect.height > minSz || BrowserClass == IDREGlb.BRWCLS_FIREFOX){
				WriteHTML("</div>");
			}
		}

		/// <summary>
		/// Every fragment in this class is written through here, so setting RespWriter in the
		/// middle of a render would split the output between the stream and HTMLBuffer.
		/// </summary>
		internal void WriteHTML(String html){
			if(RespWriter != null){
				RespWriter.Write(html);
			}else{
				HTMLBuffer.Append(html);
			}
		}
	}
}
