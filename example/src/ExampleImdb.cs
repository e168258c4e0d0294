using System;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The in-memory database of the example: a record table for a database panel, holding its
	/// current row (PRODUCTS, CATEGORIES, NOTESREC), and NOTES, the rows of the notes panel.
	/// </summary>
	[Serializable]
	public class ExampleImdb : ImdbInit
	{
		public const int TBL_PRODUCTS = 0;
		public const int TBL_CATEGORIES = 1;
		public const int TBL_NOTES = 2;
		public const int TBL_NOTESREC = 3;
		// frames: the rows chosen in the tree (TCAT, TPRD) and in the graph (TGRA)
		public const int TBL_TCAT = 4;
		public const int TBL_TPRD = 5;
		public const int TBL_TGRA = 6;
		// web jobs: the current row of the files panel (WebFilesForm)
		public const int TBL_FILES = 7;

		public ExampleImdb(WebEntryPoint p) : base(p)
		{
			IMDB.set_DBSize(8);
			AddTable(TBL_PRODUCTS, "PRODUCTS", ProductsPanel.Codes, ProductsPanel.Types);
			IMDB.TblAddNew(TBL_PRODUCTS, 0);
			AddTable(TBL_CATEGORIES, "CATEGORIES", CategoriesPanel.Codes, CategoriesPanel.Types);
			IMDB.TblAddNew(TBL_CATEGORIES, 0);
			AddTable(TBL_NOTES, "NOTES", NotesPanel.Codes, NotesPanel.Types);
			NotesPanel.Fill(IMDB);
			AddTable(TBL_NOTESREC, "NOTESREC", NotesPanel.Codes, NotesPanel.Types);
			IMDB.TblAddNew(TBL_NOTESREC, 0);
			AddTable(TBL_TCAT, "TCAT", new string[] { "CATEGORY_NAME", "CATEGORY_ID" }, new int[] { Glb.DT_CHAR, Glb.DT_NUM_INTEGER });
			IMDB.TblAddNew(TBL_TCAT, 0);
			AddTable(TBL_TPRD, "TPRD", new string[] { "PRODUCT_NAME", "PRODUCT_ID", "CATEGORY_ID" }, new int[] { Glb.DT_CHAR, Glb.DT_NUM_INTEGER, Glb.DT_NUM_INTEGER });
			IMDB.TblAddNew(TBL_TPRD, 0);
			AddTable(TBL_TGRA, "TGRA", new string[] { "CATEGORY_NAME", "PRODUCTS", "AVGPRICE" }, new int[] { Glb.DT_CHAR, Glb.DT_NUM_INTEGER, Glb.DT_NUM_FLOAT });
			IMDB.TblAddNew(TBL_TGRA, 0);
			AddTable(TBL_FILES, "FILES", WebFilesForm.Codes, WebFilesForm.Types);
			IMDB.TblAddNew(TBL_FILES, 0);
		}

		private void AddTable(int Tbl, string Code, string[] Fields, int[] Types)
		{
			IMDB.set_TblCode(Tbl, Code);
			IMDB.set_TblNumField(Tbl, Fields.Length);
			for (int i = 0; i < Fields.Length; i++)
			{
				IMDB.set_FldCode(Tbl, i, Fields[i]);
				IMDB.SetFldParams(Tbl, i, Types[i], Types[i] == Glb.DT_CHAR ? 80 : 10, Types[i] == Glb.DT_NUM_CURRENCY ? 2 : 0);
			}
		}
	}
}
