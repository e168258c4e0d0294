using System;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The categories form: the categories panel over MariaDB and the notes panel over the in-memory
	/// table NOTES.
	/// </summary>
	[Serializable]
	public class CategoriesForm : WebForm
	{
		public CategoriesForm()
		{
			FormIdx = App.FRM_CATEGORIES;
			RTCGuid = "5A0E2C61-8B3F-4C7A-A1D2-7E6F90B3C201";
		}

		public override void Init(WebEntryPoint p, bool flMulti, bool flSubForm)
		{
			base.Init(p, flMulti, flSubForm);
			set_Caption(new IDVariant("Categories"));
			// frame 1 splits in two: the categories (MariaDB) above, the notes (in-memory) below
			Frames = new AFrame[4];
			for (int i = 1; i < Frames.Length; i++)
			{
				Frames[i] = new AFrame(i);
				Frames[i].Parent = this;
			}
			Frames[1].Vertical = true;
			Frames[1].ChildFrame1 = Frames[2];
			Frames[1].ChildFrame2 = Frames[3];
			Frames[2].Caption = "Categories";
			Frames[2].Content = CategoriesPanel.Create((App) p, this, 2);
			Frames[3].Caption = "Notes";
			Frames[3].Content = NotesPanel.Create((App) p, this, 3);
			UpdateControls(); // the panels start with their rows
		}

		/// <summary>
		/// The in-memory data changed (or the form was opened): the panels follow it.
		/// </summary>
		public override void UpdateControls()
		{
			base.UpdateControls();
			((IDPanel) Frames[2].Content).UpdatePanel(MainFrm);
			((IDPanel) Frames[3].Content).UpdatePanel(MainFrm);
		}
	}
}
