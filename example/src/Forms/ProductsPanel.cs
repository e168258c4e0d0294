/*
 * Builds the products panel over the products table of ExampleDB. Create sizes an IDPanel for
 * seven fields and two queries, binds its current row to the in-memory table PRODUCTS, and lays
 * out each field from parallel arrays indexed by the FLD_ constants. Query 0 reads the rows; query
 * 1 is a lookup that fills category_name, the one field query 0 does not select. The value list
 * and grouping sums come last, then CalcLayout.
 */
using System;
using System.Text;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The products panel: the rows of the PostgreSQL table products in list and form layout,
	/// with the category name decoded from categories (lookup query 1) and a value list on
	/// discontinued. It searches by example, inserts, updates, deletes, groups and exports.
	/// </summary>
	public static class ProductsPanel
	{
		/// <summary>
		/// Each constant indexes every parallel array below; the loop reads all of them with the
		/// same i, so the arrays must keep this order and length.
		/// </summary>
		public const int FLD_ID = 0, FLD_NAME = 1, FLD_CATEGORY = 2, FLD_CATNAME = 3, FLD_PRICE = 4, FLD_STOCK = 5, FLD_DISC = 6;
		public static readonly string[] Codes = { "product_id", "product_name", "category_id", "category_name", "unit_price", "units_in_stock", "discontinued" };
		public static readonly int[] Types = { Glb.DT_NUM_INTEGER, Glb.DT_CHAR, Glb.DT_NUM_INTEGER, Glb.DT_CHAR, Glb.DT_NUM_CURRENCY, Glb.DT_NUM_INTEGER, Glb.DT_NUM_INTEGER };
		static readonly string[] Headers = { "Code", "Product", "Category", "Category name", "Price", "Stock", "Discontinued" };
		static readonly string[] Exprs = { "A.product_id", "A.product_name", "A.category_id", "B.category_name", "A.unit_price", "A.units_in_stock", "A.discontinued" };
		static readonly int[] Lengths = { 10, 80, 10, 50, 12, 10, 5 };
		static readonly int[] Widths = { 60, 200, 70, 150, 80, 60, 90 };

		public static IDPanel Create(App w, WebForm f, int FrIndex)
		{
			IDPanel p = new IDPanel(w, f, FrIndex, "PRODUCTS");
			p.iGuid = "7B3D9E10-4C2A-4F61-9A0E-5D1C2B3A4F01";
			p.SetSize(Glb.OBJ_PAGE, 0);
			p.SetSize(Glb.OBJ_GROUP, 0);
			p.SetSize(Glb.OBJ_FIELD, Codes.Length);
			p.SetSize(Glb.OBJ_QUERY, 2);
			p.SetIMDB(w.IMDB, "PRODUCTS");
			p.Flags = Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.PAN_HASLIST | Glb.PAN_HASFORM | Glb.PAN_CANUPDATE | Glb.PAN_CANDELETE
				| Glb.PAN_CANINSERT | Glb.PAN_CANSELECT | Glb.PAN_CANSORT | Glb.PAN_SCROLLREC;
			p.InitStatus = Glb.INITST_DATA;
			p.QBEEmpty = true;
			p.SetRect(Glb.OBJ_RECT, 0, 0, 0, 0, 760, 300, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetRect(Glb.OBJ_PANEL, 0, 0, 8, 4, 744, 280, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetHeaderSize(Glb.OBJ_PANEL, 0, 0, 20);

			int left = 28;
			for (int i = 0; i < Codes.Length; i++)
			{
				int flags = Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.FLD_LISTLIST | Glb.FLD_INLIST | Glb.FLD_INFORM;
				if (i == FLD_ID) flags |= Glb.FLD_ISKEY;
				// Only the key and the name are required.
				if (i != FLD_NAME && i != FLD_ID) flags |= Glb.FLD_ISOPT;
				// category_name gets its value from the lookup, so the user cannot edit it.
				if (i == FLD_CATNAME) flags &= ~Glb.OBJ_ENABLED;
				// The second argument is the query a field belongs to: 1 for category_name, 0 for
				// the rest. Only unit_price is currency, so only it gets 2 decimals.
				p.SetFieldPanel(i, i == FLD_CATNAME ? 1 : 0, Exprs[i], Codes[i], Types[i], Lengths[i], Types[i] == Glb.DT_NUM_CURRENCY ? 2 : 0, 0);
				p.set_Header(Glb.OBJ_FIELD, i, Headers[i]);
				// Appending the field index gives each of the seven fields its own id.
				p.SetRTCGuid(Glb.OBJ_FIELD, i, "7B3D9E10-4C2A-4F61-9A0E-5D1C2B3A5F0" + i);	// its rows in RTC_PanelFields/RTCU_PanelFields
				p.SetFlags(Glb.OBJ_FIELD, i, flags, -1);
				p.SetFieldPage(i, -1, -1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 0, 1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 1, 1);
				// Columns run left to right from x = 28: widths 60, 200, 70, 150, 80, 60 and 90
				// add up to 710, so the last column ends at 738 inside the 744-wide panel.
				p.SetRect(Glb.OBJ_FIELD, i, 0, left, 24, Widths[i], 20, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
				// In form layout each field takes its own row at y = 28 + 26 × i (28 to 184), 130
				// plus the larger of its width and 100 wide, so product_id is 230 and product_name
				// 330.
				p.SetRect(Glb.OBJ_FIELD, i, 1, 8, 28 + 26 * i, 130 + Math.Max(Widths[i], 100), 22, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
				p.SetHeaderSize(Glb.OBJ_FIELD, i, 1, 120);
				left += Widths[i];
			}

			IDBObject db = w.ExampleDB;
			p.SetQueryDB(0, db.GetDB(), Glb.DBT_POSTG8);
			// The aliases equal the Codes, so each result column reaches the panel field with the
			// same code.
			p.SetQuery(0, Glb.SQL_SELECT, new StringBuilder("select A.product_id as product_id, A.product_name as product_name, A.category_id as category_id, A.unit_price as unit_price, A.units_in_stock as units_in_stock, A.discontinued as discontinued"), -1, "7B3D9E10-4C2A-4F61-9A0E-5D1C2B3A4F02");
			p.SetQueryText(0, Glb.SQL_FROM, "from products A");
			p.SetQueryText(0, Glb.SQL_WHERE, "");
			p.SetQueryText(0, Glb.SQL_GROUPBY, "");
			p.SetQueryText(0, Glb.SQL_HAVING, "");
			p.SetQueryText(0, Glb.SQL_ORDERBY, "order by A.product_id");
			p.SetMasterTable(0, "products");

			// lookup: the category name of each row's category_id (a ~~code~~ marker reads the panel field)
			p.SetQueryDB(1, db.GetDB(), Glb.DBT_POSTG8);
			p.SetQuery(1, Glb.SQL_SELECT, new StringBuilder("select B.category_name as category_name from categories B where B.category_id = ~~category_id~~"), -1, "7B3D9E10-4C2A-4F61-9A0E-5D1C2B3A4F03");

			// value list
			p.SetValueListItem(FLD_DISC, new IDVariant(0L), "No", "In sale", "", -1, true);
			p.SetValueListItem(FLD_DISC, new IDVariant(1L), "Yes", "No longer sold", "", -1, true);

			// grouping by category, with the sum of the prices of each group
			p.set_GroupingEnabled(true);
			p.SetGroupAggregation(FLD_PRICE, Glb.FLDAGGRFUN_SUM);
			// Stock is summed per group as well as the price.
			p.SetGroupAggregation(FLD_STOCK, Glb.FLDAGGRFUN_SUM);

			p.CalcLayout();
			return p;
		}
	}
}
