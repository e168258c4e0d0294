using System;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The products form: one frame, where the products panel goes.
	/// </summary>
	[Serializable]
	public class ProductsForm : WebForm
	{
		public ProductsForm()
		{
			FormIdx = App.FRM_PRODUCTS;
			RTCGuid = "5A0E2C61-8B3F-4C7A-A1D2-7E6F90B3C101";
		}

		public override void Init(WebEntryPoint p, bool flMulti, bool flSubForm)
		{
			base.Init(p, flMulti, flSubForm);
			set_Caption(new IDVariant("Products"));
			Frames = new AFrame[2];
			Frames[1] = new AFrame(1);
			Frames[1].Parent = this;
			Frames[1].Caption = "Products";
			Frames[1].Content = ProductsPanel.Create((App) p, this, 1);
			RTCReset(); // the layout this user saved (rtc.sql)
			UpdateControls(); // the panels start with their rows
		}

		/// <summary>
		/// A column resized, moved, shown or hidden by the user: the panel saves its layout for
		/// this user in the RTCU_ tables, which RTCReset reads back in the next session.
		/// </summary>
		public override void OnResizeColum(IDPanel SrcObj, IDVariant sourcefield, IDVariant oldwidth)
		{
			SrcObj.SaveRTCPanelConfiguration();
		}

		public override void OnReorderColum(IDPanel SrcObj, IDVariant sourcefield, IDVariant targetfield)
		{
			SrcObj.SaveRTCPanelConfiguration();
		}

		public override void OnFieldListVisibilityChanged(IDPanel SrcObj, IDVariant FieldIndex, IDVariant NewValue, IDVariant Final)
		{
			SrcObj.SaveRTCPanelConfiguration();
		}

		/// <summary>
		/// The in-memory data changed (or the form was opened): the panels follow it.
		/// </summary>
		public override void UpdateControls()
		{
			base.UpdateControls();
			((IDPanel) Frames[1].Content).UpdatePanel(MainFrm);
		}
	}
}
