using System;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The orders form: one frame with a panel bound to the collection of Order documents (the
	/// panel's query 0 is the document class Order, its fields are the document's properties): it
	/// loads the orders by example, and its changes are saved by the documents (src/Documents.cs).
	/// </summary>
	[Serializable]
	public class DocumentsOrdersForm : WebForm
	{
		protected string DocClass = "Order";
		protected string[] Codes = { "ORDER_ID", "CUSTOMER", "ORDER_DATE", "NOTES" };
		protected string[] Headers = { "Order No.", "Customer", "Date", "Notes" };
		protected int[] Types = { Glb.DT_NUM_INTEGER, Glb.DT_CHAR, Glb.DT_DATE, Glb.DT_CHAR };
		protected int[] Lengths = { 9, 60, 10, 200 };
		protected int[] Widths = { 70, 220, 90, 260 };
		protected bool[] Optional = { true, false, false, true };
		protected string PanelGuid = "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F23";

		public DocumentsOrdersForm()
		{
			FormIdx = App.FRM_ORDERS;
			RTCGuid = "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F22";
		}

		public override void Init(WebEntryPoint p, bool flMulti, bool flSubForm)
		{
			base.Init(p, flMulti, flSubForm);
			string caption = DocClass + "s";
			set_Caption(new IDVariant(caption));
			Frames = new AFrame[2];
			Frames[1] = new AFrame(1);
			Frames[1].Parent = this;
			Frames[1].Caption = caption;
			Frames[1].Content = CreatePanel((App) p, caption.ToUpper());
			UpdateControls(); // the panel starts with its documents
		}

		public override void UpdateControls()
		{
			base.UpdateControls();
			((IDPanel) Frames[1].Content).UpdatePanel(MainFrm);
		}

		private IDPanel CreatePanel(App w, string Name)
		{
			IDPanel p = new IDPanel(w, this, 1, Name);
			p.iGuid = PanelGuid;
			p.SetSize(Glb.OBJ_PAGE, 0);
			p.SetSize(Glb.OBJ_GROUP, 0);
			p.SetSize(Glb.OBJ_FIELD, Codes.Length);
			p.SetSize(Glb.OBJ_QUERY, 1);
			p.SetIMDB(w.IMDB, "", false); // its documents hold the current row: no record table
			p.Flags = Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.PAN_HASLIST | Glb.PAN_HASFORM | Glb.PAN_CANUPDATE | Glb.PAN_CANDELETE
				| Glb.PAN_CANINSERT | Glb.PAN_CANSELECT | Glb.PAN_SCROLLREC;
			p.InitStatus = Glb.INITST_DATA;
			p.QBEEmpty = true;
			p.SetRect(Glb.OBJ_RECT, 0, 0, 0, 0, 760, 300, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetRect(Glb.OBJ_PANEL, 0, 0, 8, 4, 744, 280, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetHeaderSize(Glb.OBJ_PANEL, 0, 0, 20);
			int left = 28;
			for (int i = 0; i < Codes.Length; i++)
			{
				int flags = Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.FLD_LISTLIST | Glb.FLD_INLIST | Glb.FLD_INFORM;
				if (i == 0) flags = (flags | Glb.FLD_ISKEY) & ~Glb.OBJ_ENABLED; // the database (or service) gives the key
				if (Optional[i]) flags |= Glb.FLD_ISOPT;
				p.SetFieldPanel(i, 0, Codes[i], Codes[i], Types[i], Lengths[i], 0, 0);
				p.set_Header(Glb.OBJ_FIELD, i, Headers[i]);
				p.SetFlags(Glb.OBJ_FIELD, i, flags, -1);
				p.SetFieldPage(i, -1, -1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 0, 1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 1, 1);
				p.SetRect(Glb.OBJ_FIELD, i, 0, left, 24, Widths[i], 20, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
				p.SetRect(Glb.OBJ_FIELD, i, 1, 8, 28 + 26 * i, 130 + Math.Max(Widths[i], 100), 22, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
				p.SetHeaderSize(Glb.OBJ_FIELD, i, 1, 120);
				left += Widths[i];
			}
			p.SetDocumentClass(0, DocClass);
			p.CalcLayout();
			return p;
		}
	}

	/// <summary>
	/// The contacts form: the same panel over the Contact documents, which the OData service of
	/// the appSetting "ContactService" keeps (after the OAuth callback has given the session its token).
	/// </summary>
	[Serializable]
	public class DocumentsContactsForm : DocumentsOrdersForm
	{
		public DocumentsContactsForm()
		{
			FormIdx = App.FRM_CONTACTS;
			RTCGuid = "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F24";
			PanelGuid = "7D3A52E1-4C8B-4F0A-9B6E-1A2C3D4E5F25";
			DocClass = "Contact";
			Codes = new string[] { "ID", "NAME", "EMAIL", "CITY" };
			Headers = new string[] { "Id", "Name", "E-mail", "City" };
			Types = new int[] { Glb.DT_NUM_INTEGER, Glb.DT_CHAR, Glb.DT_CHAR, Glb.DT_CHAR };
			Lengths = new int[] { 9, 60, 80, 40 };
			Widths = new int[] { 70, 200, 220, 120 };
			Optional = new bool[] { true, false, true, true };
		}
	}
}
