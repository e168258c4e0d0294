/*
 * Builds the categories panel in one call. Create sizes an IDPanel for three fields and one query,
 * binds its current row to the in-memory table CATEGORIES, lays out each field in list and form
 * layout from the parallel arrays, then points query 0 at the categories table of ExampleMyDB.
 * Codes and Types are public because ExampleImdb builds the CATEGORIES table from them, so panel
 * and record table share field codes and order.
 */
using System;
using System.Text;
using System.Web.Configuration;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The categories panel: the same kind of panel as the products one, over the MariaDB table
	/// categories (the application's ExampleMyDB).
	/// </summary>
	public static class CategoriesPanel
	{
		/// <summary>
		/// Indexes into Codes and the other parallel arrays; the loop in Create tests them to mark
		/// the key field and the optional one.
		/// </summary>
		public const int FLD_ID = 0, FLD_NAME = 1, FLD_DESCR = 2;
		public static readonly string[] Codes = { "category_id", "category_name", "description" };
		public static readonly int[] Types = { Glb.DT_NUM_INTEGER, Glb.DT_CHAR, Glb.DT_CHAR };
		static readonly string[] Headers = { "Code", "Category", "Description" };
		static readonly int[] Lengths = { 10, 50, 200 };
		static readonly int[] Widths = { 60, 180, 320 };

		public static IDPanel Create(App w, WebForm f, int FrIndex)
		{
			IDBObject db = w.ExampleMyDB;
			db.DBO();

			IDPanel p = new IDPanel(w, f, FrIndex, "CATEGORIES");
			p.iGuid = "7B3D9E10-4C2A-4F61-9A0E-5D1C2B3A4F11";
			p.SetSize(Glb.OBJ_PAGE, 0);
			p.SetSize(Glb.OBJ_GROUP, 0);
			p.SetSize(Glb.OBJ_FIELD, Codes.Length);
			p.SetSize(Glb.OBJ_QUERY, 1);
			p.SetIMDB(w.IMDB, "CATEGORIES");
			p.Flags = Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.PAN_HASLIST | Glb.PAN_HASFORM | Glb.PAN_CANUPDATE | Glb.PAN_CANDELETE
				| Glb.PAN_CANINSERT | Glb.PAN_CANSELECT | Glb.PAN_CANSORT | Glb.PAN_SCROLLREC;
			p.InitStatus = Glb.INITST_DATA;
			p.QBEEmpty = true;
			p.SetRect(Glb.OBJ_RECT, 0, 0, 0, 0, 620, 160, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetRect(Glb.OBJ_PANEL, 0, 0, 8, 4, 604, 140, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetHeaderSize(Glb.OBJ_PANEL, 0, 0, 20);
			// List columns sit side by side from x = 28, each starting where the previous ended:
			// widths 60, 180 and 320 give left edges 28, 88 and 268, and the last column ends at
			// 588 inside the 604-wide panel.
			int left = 28;
			for (int i = 0; i < Codes.Length; i++)
			{
				int flags = Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.FLD_LISTLIST | Glb.FLD_INLIST | Glb.FLD_INFORM;
				if (i == FLD_ID) flags |= Glb.FLD_ISKEY;
				if (i == FLD_DESCR) flags |= Glb.FLD_ISOPT;
				// The expression prefixes the alias A of the from clause, matching the columns
				// that query 0 selects.
				p.SetFieldPanel(i, 0, "A." + Codes[i], Codes[i], Types[i], Lengths[i], 0, 0);
				p.set_Header(Glb.OBJ_FIELD, i, Headers[i]);
				p.SetFlags(Glb.OBJ_FIELD, i, flags, -1);
				p.SetFieldPage(i, -1, -1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 0, 1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 1, 1);
				p.SetRect(Glb.OBJ_FIELD, i, 0, left, 24, Widths[i], 20, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
				// Form layout gives each field its own row, 26 apart (y = 28, 54, 80), 130 plus
				// its column width wide.
				p.SetRect(Glb.OBJ_FIELD, i, 1, 8, 28 + 26 * i, 130 + Widths[i], 22, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
				p.SetHeaderSize(Glb.OBJ_FIELD, i, 1, 120);
				left += Widths[i];
			}
			p.SetQueryDB(0, db.GetDB(), Glb.DBT_MYSQL5);
			p.SetQuery(0, Glb.SQL_SELECT, new StringBuilder("select A.category_id as category_id, A.category_name as category_name, A.description as description"), -1, "7B3D9E10-4C2A-4F61-9A0E-5D1C2B3A4F12");
			p.SetQueryText(0, Glb.SQL_FROM, "from categories A");
			p.SetQueryText(0, Glb.SQL_WHERE, "");
			p.SetQueryText(0, Glb.SQL_GROUPBY, "");
			p.SetQueryText(0, Glb.SQL_HAVING, "");
			p.SetQueryText(0, Glb.SQL_ORDERBY, "order by A.category_id");
			p.SetMasterTable(0, "categories");
			p.CalcLayout();
			return p;
		}
	}
}
