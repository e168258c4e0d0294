/*
 * Builds a one-frame form whose single panel shows the PostgreSQL table web_files. Init creates
 * frame 1, fills it with the panel from CreatePanel, then calls UpdateControls. UpdateControls
 * casts Frames[1].Content back to IDPanel, so that frame must hold the panel before it runs.
 * CreatePanel sets up each field from the parallel arrays Codes, Types and Headers, indexed by the
 * FLD_ constants, and query 0 selects the same three columns.
 */
using System;
using System.Text;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The files form: a panel over the PostgreSQL table web_files in form layout, whose blob
	/// field uploads (IWUpload) and downloads (IWBlob) the file of the row.
	/// </summary>
	[Serializable]
	public class WebFilesForm : WebForm
	{
		/// <summary>
		/// These indexes address Codes, Types and Headers alike, so the three arrays must keep the
		/// same length and order; CreatePanel loops to Codes.Length and reads the other two arrays
		/// at each index.
		/// </summary>
		public const int FLD_ID = 0, FLD_NAME = 1, FLD_CONTENT = 2;
		public static readonly string[] Codes = { "file_id", "file_name", "content" };
		public static readonly int[] Types = { Glb.DT_NUM_INTEGER, Glb.DT_CHAR, Glb.DT_BLOB };
		static readonly string[] Headers = { "Nr", "File", "Content" };

		public WebFilesForm()
		{
			FormIdx = App.FRM_FILES;
			RTCGuid = "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C50";
		}

		public override void Init(WebEntryPoint p, bool flMulti, bool flSubForm)
		{
			base.Init(p, flMulti, flSubForm);
			set_Caption(new IDVariant("Files"));
			// Length 2 leaves index 0 unused, because the frame is numbered 1.
			Frames = new AFrame[2];
			Frames[1] = new AFrame(1);
			Frames[1].Parent = this;
			Frames[1].Caption = "Files";
			Frames[1].Content = CreatePanel((App) p, 1);
			// Must follow the Content assignment, since the UpdateControls override casts
			// Frames[1].Content to IDPanel.
			UpdateControls();
		}

		public override void UpdateControls()
		{
			base.UpdateControls();
			((IDPanel) Frames[1].Content).UpdatePanel(MainFrm);
		}

		IDPanel CreatePanel(App w, int FrIndex)
		{
			IDPanel p = new IDPanel(w, this, FrIndex, "FILES");
			p.iGuid = "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C51";
			p.SetSize(Glb.OBJ_PAGE, 0);
			p.SetSize(Glb.OBJ_GROUP, 0);
			// The field count follows Codes, so a column added there gets a panel slot.
			p.SetSize(Glb.OBJ_FIELD, Codes.Length);
			p.SetSize(Glb.OBJ_QUERY, 1);
			p.SetIMDB(w.IMDB, "FILES");
			p.Flags = Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.PAN_HASFORM | Glb.PAN_CANUPDATE | Glb.PAN_CANSELECT | Glb.PAN_SCROLLREC;
			p.InitStatus = Glb.INITST_DATA;
			p.SetRect(Glb.OBJ_RECT, 0, 0, 0, 0, 500, 200, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetRect(Glb.OBJ_PANEL, 0, 0, 8, 4, 484, 180, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
			p.SetHeaderSize(Glb.OBJ_PANEL, 0, 0, 20);
			for (int i = 0; i < Codes.Length; i++)
			{
				int flags = Glb.OBJ_ENABLED | Glb.OBJ_VISIBLE | Glb.FLD_INFORM;
				if (i == FLD_ID) flags |= Glb.FLD_ISKEY;
				if (i == FLD_CONTENT) flags |= Glb.FLD_ISOPT;
				// Fields bind to "A." plus their code, matching the table alias in the query's
				// from clause; the name field gets 100 and the others 10.
				p.SetFieldPanel(i, 0, "A." + Codes[i], Codes[i], Types[i], i == FLD_NAME ? 100 : 10, 0, 0);
				p.set_Header(Glb.OBJ_FIELD, i, Headers[i]);
				p.SetFlags(Glb.OBJ_FIELD, i, flags, -1);
				p.SetFieldPage(i, -1, -1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 0, 1);
				p.SetNumRow(Glb.OBJ_FIELD, i, 1, 1);
				// Fields stack downward at y = 28 + 26 * i, so 28, 54 and 80 for the three fields;
				// each is 22 high, leaving a 4-pixel gap.
				p.SetRect(Glb.OBJ_FIELD, i, 1, 8, 28 + 26 * i, 330, 22, Glb.RESMODE_NONE, Glb.RESMODE_NONE);
				p.SetHeaderSize(Glb.OBJ_FIELD, i, 1, 120);
			}
			p.SetFieldBlobSize(FLD_CONTENT, 1024 * 1024, 0, false);

			p.SetQueryDB(0, w.ExampleDB.GetDB(), Glb.DBT_POSTG8);
			// Each column is aliased to its own code, so the select list lines up with the field
			// codes in Codes.
			p.SetQuery(0, Glb.SQL_SELECT, new StringBuilder("select A.file_id as file_id, A.file_name as file_name, A.content as content"), -1, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C52");
			p.SetQueryText(0, Glb.SQL_FROM, "from web_files A");
			p.SetQueryText(0, Glb.SQL_WHERE, "");
			p.SetQueryText(0, Glb.SQL_GROUPBY, "");
			p.SetQueryText(0, Glb.SQL_HAVING, "");
			p.SetQueryText(0, Glb.SQL_ORDERBY, "order by A.file_id");
			p.SetMasterTable(0, "web_files");
			p.CalcLayout();
			return p;
		}
	}
}
