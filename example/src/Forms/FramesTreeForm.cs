using System;
using System.Text;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// A tree over two tables: the categories at the first level, under each its products
	/// (the products query takes the category of the expanded node from the IMDB table TCAT).
	/// </summary>
	[Serializable]
	public class FramesTreeForm : WebForm
	{
		public ATree CatTree;
		/// <summary>The hash key of the last activated node (shown in the caption).</summary>
		public string LastNode = "";

		public FramesTreeForm()
		{
			FormIdx = App.FRM_TREE;
			RTCGuid = "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D1E01";
		}

		public override void Init(WebEntryPoint p, bool flMulti, bool flSubForm)
		{
			base.Init(p, flMulti, flSubForm);
			App app = (App)p;
			set_Caption(new IDVariant("Catalogue tree"));
			Frames = new AFrame[2];
			Frames[1] = new AFrame(1);
			Frames[1].Parent = this;
			Frames[1].Caption = "Catalogue";

			CatTree = new ATree(this);
			CatTree.FrIndex = 1;
			CatTree.Code = "CatTree";
			CatTree.iGuid = "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D1E02";
			CatTree.Width = 300;
			CatTree.Height = 400;
			Frames[1].Content = CatTree;

			// Items: 1 = categories (root level), 2 = products (children of a category).
			// ItemIndex: one letter and the item number in five digits (node keys start with it).
			CatTree.SetItemCount(2);
			ATreeItem cat = new ATreeItem();
			cat.Name = "Categories";
			cat.ItemIndex = "T00001";
			cat.iGuid = "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D1E03";
			cat.SetItemCount(1);
			CatTree.SetItem(1, cat);
			ATreeItem prd = new ATreeItem();
			prd.Name = "Products";
			prd.ItemIndex = "T00002";
			prd.iGuid = "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D1E04";
			prd.Parent = cat;
			CatTree.SetItem(2, prd);
			cat.SetItem(1, prd);

			// The first column is the node text; the row goes to the item's IMDB table.
			cat.SetQuery(new StringBuilder("select category_name, category_id from categories order by category_id"),
				app.ExampleDB.GetDB(), p, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D1E05");
			cat.SetIMDBTable(ExampleImdb.TBL_TCAT);
			cat.AddPK("category_id");
			prd.SetQuery(new StringBuilder("select product_name, product_id, category_id from products where category_id = ~~TCAT.CATEGORY_ID~~ order by product_id"),
				app.ExampleDB.GetDB(), p, "7B2D4E10-1C3A-4F5B-9D6E-2A8B0C4D1E06");
			prd.SetIMDBTable(ExampleImdb.TBL_TPRD);
			prd.AddPK("product_id");

			// Fill the controls now: later requests refresh them when the IMDB changes
			UpdateControls();
		}

		public override void UpdateControls()
		{
			CatTree.UpdateTree(MainFrm);
			base.UpdateControls();
		}

		/// <summary>
		/// A node was activated: the tree loads its row into the item's IMDB table (TCAT for a
		/// category, TPRD for a product); the form shows it in its caption.
		/// </summary>
		public override void NodeClick(ATree SrcObj, ATreeNode Node)
		{
			if (SrcObj == CatTree && CatTree.NodeClick(MainFrm, Node))
			{
				LastNode = Node.HashKey;
				bool product = Node.Parent != null;
				string name = IMDB.Value(product ? ExampleImdb.TBL_TPRD : ExampleImdb.TBL_TCAT, 0, 0).stringValue();
				set_Caption(new IDVariant("Catalogue tree - " + (product ? "product " : "category ") + name));
			}
		}

		public override void OnTreeDropNode(ATree SrcObj, IDVariant SourceHash, IDVariant SourceTreeIndex, IDVariant DestinationHash, IDVariant ShiftKey, IDVariant AltKey, IDVariant ControlKey)
		{
			set_Caption(new IDVariant("Catalogue tree - dropped " + SourceHash.stringValue() + " on " + DestinationHash.stringValue()));
		}
	}
}
