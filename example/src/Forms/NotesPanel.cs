/*
 * Keeps the notes panel and its starting rows together. Fill writes the fixed notes into the
 * in-memory table NOTES; Create builds a list-only panel whose query 0 reads that table and whose
 * current row goes to NOTESREC. ExampleImdb creates both tables from the public Codes and Types
 * and calls Fill right after adding NOTES, so the table exists before rows go in.
 */
using System;
using System.Text;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The notes panel: a panel over the in-memory table NOTES (ExampleImdb), filled at the start
	/// of the session; its rows live in the session only.
	/// </summary>
	public static class NotesPanel
	{
		public static readonly string[] Codes = { "note_id", "note_text" };
		public static readonly int[] Types = { Glb.DT_NUM_INTEGER, Glb.DT_CHAR };
		static readonly string[] Headers = { "Nr", "Note" };
		static readonly int[] Widths = { 50, 400 };
		static readonly string[] Notes = { "Prices are in euro", "Discontinued products stay in the archive", "Stock is counted every Monday", "New categories need the manager's approval" };

		/// <summary>The rows the NOTES table starts with.</summary>
		public static void Fill(IMDBObj IMDB)
		{
			// Each note becomes a new row marked ATT_DB; note_id is its position counted from 1,
			// so the four notes get ids 1 to 4.
			for (int i = 0; i < Notes.Length; i++)
			{
				IMDB.TblAddNew(ExampleImdb.TBL_NOTES, IMDBTable.ATT_DB);
				IMDB.set_Value(ExampleImdb.TBL_NOTES, 0, IMDBTable.ATT_DB, new IDVariant((long) (i + 1)));
				IMDB.set_Value(ExampleImdb.TBL_NOTES, 1, IMDBTable.ATT_DB, new IDVariant(Notes[i]));
			}
		}

		public static IDPanel Create(App w, WebForm f, int FrIndex)
		{
			IDPanel p = new IDPanel(w, f, FrIndex, "NOTES");
			p.iGuid = "7B3D9E10-4C2A-4F61-9A0E-5D1C2B3A4F21";
			p.SetSize(Glb.OBJ_PAGE, 0);
			p.SetSize(Glb.OBJ_GROUP, 0);
			p.SetSize(Glb.OBJ_FIELD, Codes.Length);
			p.SetSize(Glb.OBJ_QUERY, 1);
			p.SetIMDB(w.IMDB, "NOTESREC");
			// Without PAN_HASFORM the panel has only a list, so each field below gets a rect for
			// layout 0 and none for the form.
			p.Flags = Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.PAN_HASLIST | Glb.PAN_CANUPDATE | Glb.PAN_CANDELETE | Glb.PAN_CANINSERT | Glb.PAN_CANSELECT | Glb.PAN_SCROLLREC;
			p.InitStatus = Glb.INITST_DATA;
			p.SetRect(Glb.OBJ_RECT, 0, 0, 0, 0, 620, 130, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetRect(Glb.OBJ_PANEL, 0, 0, 8, 4, 604, 110, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetHeaderSize(Glb.OBJ_PANEL, 0, 0, 20);
			int left = 28;
			for (int i = 0; i < Codes.Length; i++)
			{
				p.SetFieldPanel(i, 0, Codes[i], Codes[i], Types[i], i == 0 ? 10 : 80, 0, 0);
				p.set_Header(Glb.OBJ_FIELD, i, Headers[i]);
				p.SetFlags(Glb.OBJ_FIELD, i, Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.FLD_LISTLIST | Glb.FLD_INLIST | Glb.FLD_ISOPT, -1);
				p.SetFieldPage(i, -1, -1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 0, 1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 1, 1);
				p.SetRect(Glb.OBJ_FIELD, i, 0, left, 24, Widths[i], 20, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
				left += Widths[i];
			}
			// Both the table read and its source are NOTES, so the panel works on the session's
			// in-memory rows and not on a database.
			p.SetQueryIMDB(0, ExampleImdb.TBL_NOTES, ExampleImdb.TBL_NOTES);
			p.CalcLayout();
			return p;
		}
	}
}
