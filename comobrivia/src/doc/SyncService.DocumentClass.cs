using System;
using System.Collections;

using com.obrivia.ids;

namespace com.obrivia.doc
{
	public partial class SyncService
	{
		/// <summary>
		/// Full resync of a class: adds to rn every document of DocClass ("CompNameSpace$Class" for a
		/// component's class) that the client's domain may see, as GetAllDocument writes it. The class
		/// may fill the collection itself in OnResyncClient (Skip) and tell how many documents it has
		/// (NumDoc, for PreCount). With MaxDocuments the answer stops after that many documents and
		/// LastDocument tells where the next request goes on; the classes sent before it are skipped.
		/// </summary>
		protected void GetAllDocumentClass(XMLNode rn, string LocalDomain, string DocClass, IDVariant TS)
		{
			WebEntryPoint w = MainFrm;
			string Cls = DocClass;
			int p = DocClass.IndexOf('$');
			if (p > 0)
			{
				w = MainFrm.GetCompFromNameSpace(DocClass.Substring(0, p));
				Cls = DocClass.Substring(p + 1);
			}
			IDDocument Doc = w != null ? w.CreateDocument(Cls) : null;
			if (Doc == null)
			{
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_ERR, "", 609, "GetAllDocumentClass", "Cannot create a document of class " + DocClass);
				return;
			}
			string Resume = LastDocument;
			if (Resume.Length > 0 && !Resume.StartsWith(DocClass + "|"))
				return;

			IDCollection Coll = new IDCollection();
			Coll.set_MainFrm(w);
			Coll.set_imdb(w.getIMDB());
			IDVariant Skip = new IDVariant();
			IDVariant NumDoc = new IDVariant();
			Doc.OnResyncClient(Coll, new IDVariant(LocalDomain), TS, Skip, NumDoc);
			if (Skip.isFalse())
			{
				// In key order, so a resync split over several requests goes on where it stopped.
				for (int i = 1; i <= Doc.GetMD().GetNumProp(); i++)
					if (Doc.GetMD().GetProp(i).PK)
						Coll.SortBy(i);
				Doc.LoadCollectionBE(Coll, false, 0);
			}
			if (PreCount)
			{
				TotalDocuments += NumDoc.intValue() > 0 ? NumDoc.intValue() : Coll.Count();
				return;
			}
			if (MainFrm.DTTObj.MsgLevel >= DTTEngine.DTT_DBG)
				MainFrm.DTTObj.AddMsg(DTTEngine.DTT_DBG, "", 620, "GetAllDocumentClass", "Sending all " + Coll.Count() + " documents of class " + DocClass);

			foreach (IDDocument d in Coll.GetCollection())
			{
				string Key = DocClass + "|" + d.GetDNA().stringValue();
				if (Resume.Length > 0)
				{
					// Documents up to the last one sent by the previous answer are skipped.
					if (Resume == Key)
						Resume = "";
					continue;
				}
				if (!VerifyDocDomain(d, LocalDomain))
					continue;
				GetAllDocument(rn, d, false);
				LastDocument = Key;
				if (MaxDocuments > 0)
				{
					MaxDocuments--;
					if (MaxDocuments == 0)
					{
						Completed = false;
						return;
					}
				}
			}
			LastDocument = "";
		}
	}
}
