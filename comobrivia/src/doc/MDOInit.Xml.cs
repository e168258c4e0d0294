using System;
using System.Collections;
using System.Xml;

using com.obrivia.ids;

namespace com.obrivia.doc
{
	/// <summary>
	/// The XML form of documents, which XMLDoc also gives as JSON. A document is an element named
	/// after its class; each property with a value is an attribute named after its code (out of
	/// cross-language use, the service's code for a document kept by a REST service, whose JSON
	/// body is then the bare object); each collection is a child element
	/// named after the collection that holds its documents, while in JSON the documents stand under
	/// the collection's name as an array. Out of cross-language use the element also carries the
	/// document state (do_inserted, do_updated, do_deleted, do_loaded). A collection alone is an
	/// IDCollection element holding its documents. OnSaveXMLObj, OnSaveXMLProp, OnLoadXMLObj and
	/// OnLoadXMLProp let a document rename what it writes and reads.
	/// </summary>
	public partial class MDOInit
	{
		private const string DO_INSERTED = "do_inserted", DO_UPDATED = "do_updated", DO_DELETED = "do_deleted", DO_LOADED = "do_loaded";

		public static string SaveToXML(IDDocument Doc, bool SaveToFile, string FileName, int ChildLevel, XmlDocument XDoc, XmlElement Parent, bool ToRemote)
		{
			return SaveToXML(Doc, SaveToFile, FileName, ChildLevel, XDoc, Parent, ToRemote, XMLDoc.FT_XML, false, false);
		}

		public static string SaveToXML(IDDocument Doc, bool SaveToFile, string FileName, int ChildLevel, XmlDocument XDoc, XmlElement Parent, bool ToRemote, int Format)
		{
			return SaveToXML(Doc, SaveToFile, FileName, ChildLevel, XDoc, Parent, ToRemote, Format, false, false);
		}

		public static string SaveToXML(IDDocument Doc, bool SaveToFile, string FileName, int ChildLevel, XmlDocument XDoc, XmlElement Parent, bool ToRemote, int Format, bool CrossLanguage)
		{
			return SaveToXML(Doc, SaveToFile, FileName, ChildLevel, XDoc, Parent, ToRemote, Format, CrossLanguage, false);
		}

		/// <summary>
		/// Writes Doc and its children down to ChildLevel. With XDoc the element is added to it (under
		/// Parent, if given) and its text returned; otherwise a new document is made, saved to FileName
		/// when SaveToFile (a temporary file when FileName is empty; its path is returned) or returned
		/// as text. ToRemote also writes the documents deleted from collections, so a remote server
		/// deletes them; SaveNulls writes empty properties too.
		/// </summary>
		public static string SaveToXML(IDDocument Doc, bool SaveToFile, string FileName, int ChildLevel, XmlDocument XDoc, XmlElement Parent, bool ToRemote, int Format, bool CrossLanguage, bool SaveNulls)
		{
			XMLDoc xd = XDoc != null ? new XMLDoc(XDoc) : new XMLDoc();
			string Name = GetXMLObjName(Doc);
			// A service takes a document in JSON as the object itself, with no name around it.
			if (XDoc == null && Format == XMLDoc.FT_JSON && !CrossLanguage && Doc.GetServiceConnector() != null)
				Name = XMLDoc.ROOT_JSON;
			XMLNode n = Parent != null ? new XMLNode(Parent, xd).AddNewElement(Name) : xd.AddNewElement(Name);
			WriteXMLDoc(Doc, n, ChildLevel, ToRemote, Format, CrossLanguage, SaveNulls);
			if (XDoc != null)
				return n.SaveToString(Format);
			return SaveXMLDoc(xd, SaveToFile, FileName, Format, Doc.TypeName());
		}

		public static string SaveCollectionToXML(IDDocument Doc, IDCollection Coll, bool SaveToFile, string FileName, int ChildLevel)
		{
			return SaveCollectionToXML(Doc, Coll, SaveToFile, FileName, ChildLevel, XMLDoc.FT_XML, false, false);
		}

		public static string SaveCollectionToXML(IDDocument Doc, IDCollection Coll, bool SaveToFile, string FileName, int ChildLevel, int Format, bool CrossLanguage)
		{
			return SaveCollectionToXML(Doc, Coll, SaveToFile, FileName, ChildLevel, Format, CrossLanguage, false);
		}

		/// <summary>
		/// Writes the documents of Coll that are not deleted, each down to ChildLevel, under an
		/// IDCollection element; LoadCollectionFromXML reads it back.
		/// </summary>
		public static string SaveCollectionToXML(IDDocument Doc, IDCollection Coll, bool SaveToFile, string FileName, int ChildLevel, int Format, bool CrossLanguage, bool SaveNulls)
		{
			XMLDoc xd = new XMLDoc();
			XMLNode root = xd.AddNewElement("IDCollection");
			root.SetAttribute(DO_LOADED, CrossLanguage ? (Coll.Loaded() ? "-1" : "0") : Coll.Loaded().ToString());
			foreach (IDDocument d in Coll.GetCollection())
			{
				if (d.Deleted())
					continue;
				XMLNode dn = root.AddNewElement(GetXMLObjName(d));
				if (Format == XMLDoc.FT_JSON)
					dn.set_IsArrayChild(true);
				WriteXMLDoc(d, dn, ChildLevel, false, Format, CrossLanguage, SaveNulls);
			}
			return SaveXMLDoc(xd, SaveToFile, FileName, Format, "IDCollection");
		}

		public static bool LoadCollectionFromXML(Object MainFrm, IDCollection Coll, string FileOrXml, bool LoadFromFile)
		{
			return LoadCollectionFromXML(MainFrm, Coll, FileOrXml, LoadFromFile, LoadFromFile ? XMLDoc.FT_XML : -1, false);
		}

		public static bool LoadFromXML(IDDocument Doc, string FileOrXml, bool LoadFromFile)
		{
			return LoadFromXML(Doc, FileOrXml, LoadFromFile, -1, false);
		}

		/// <summary>
		/// Loads Doc from an XML or JSON text, or from a file (Format -1 tells XML from JSON by the
		/// text). Returns false when the text cannot be read or is not such a document.
		/// </summary>
		public static bool LoadFromXML(IDDocument Doc, string FileOrXml, bool LoadFromFile, int Format, bool CrossLanguage)
		{
			XMLDoc xd = new XMLDoc();
			try
			{
				if (LoadFromFile)
					xd.Load(FileOrXml, Format < 0 ? XMLDoc.FT_XML : Format);
				else if (!xd.LoadFromString(FileOrXml, Format))
					return false;
			}
			catch (Exception e)
			{
				if (GetDTT(Doc) != null)
					GetDTT(Doc).AddException("", "DO.LoadFromXML", Doc.TypeName() + ": cannot read the document", e);
				return false;
			}
			XmlElement root = xd.GetDocument().DocumentElement;
			return root != null && LoadXMLNode(Doc, root, true, CrossLanguage);
		}

		public static bool LoadXMLNode(IDDocument Doc, XmlNode Node, bool Direct)
		{
			return LoadXMLNode(Doc, Node, Direct, false);
		}

		/// <summary>
		/// Loads Doc from its element (see SaveToXML). The element must be named after the class, unless
		/// it is the root of a JSON text or carries JSON_IGNORENAME. Direct sets the values as they
		/// stand (SetPropDirect); otherwise they are changes of the document (SetPropByIndex).
		/// Properties the document does not know are left out.
		/// </summary>
		public static bool LoadXMLNode(IDDocument Doc, XmlNode Node, bool Direct, bool CrossLanguage)
		{
			XmlElement El = Node as XmlElement;
			if (El == null)
				return false;
			bool AnyName = El.Name.Equals(XMLDoc.ROOT_JSON) || El.HasAttribute(XMLDoc.JSON_IGNORENAME);
			El.RemoveAttribute(XMLDoc.JSON_IGNORENAME);
			IDVariant Cancel = new IDVariant();
			IDVariant ExtName = new IDVariant(Doc.TypeName());
			Doc.OnLoadXMLObj(new IDVariant(Doc.TypeName()), ExtName, Cancel);
			if (Cancel.isTrue() || (!AnyName && !El.Name.Equals(ExtName.stringValue())))
				return false;

			DOMDObj MD = Doc.GetMD();
			IOTConnector conn = CrossLanguage ? null : Doc.GetServiceConnector();
			foreach (XmlAttribute a in new ArrayList(El.Attributes))
			{
				if (a.Name.StartsWith("do_") || a.Name.Equals(XMLDoc.JSON_ISARRAYCHILD) || a.Name.StartsWith("xmlns"))
					continue;
				LoadXMLProp(Doc, conn, a.Name, a.Value, false, Direct);
			}
			ArrayList Cleared = new ArrayList();
			ArrayList Children = new ArrayList();
			foreach (XmlNode c in El.ChildNodes)
				Children.Add(c);
			foreach (XmlNode c in Children)
			{
				if (!(c is XmlElement))
					continue;
				int ci = 0;
				for (int i = 1; i <= MD.GetNumColl() && ci == 0; i++)
				{
					DOMDColl mdc = MD.GetColl(i);
					if (c.Name.Equals(mdc.Name) || (conn != null && c.Name.Equals(mdc.IOTCode)))
						ci = i;
				}
				if (ci == 0)
				{
					LoadXMLProp(Doc, conn, c.Name, c.InnerText, true, Direct);
					continue;
				}
				IDCollection Coll = Doc.GetCollByIndex(ci);
				if (!Cleared.Contains(ci))
				{
					Coll.Clear();
					Cleared.Add(ci);
				}
				XmlElement ce = (XmlElement)c;
				// An element holding properties is itself a document of the collection (JSON form).
				bool IsDoc = ce.HasAttribute(XMLDoc.JSON_ISARRAYCHILD);
				foreach (XmlAttribute a in ce.Attributes)
					IsDoc = IsDoc || !a.Name.StartsWith("do_");
				if (IsDoc)
				{
					ce.SetAttribute(XMLDoc.JSON_IGNORENAME, "1");
					LoadXMLChild(Doc, Coll, MD.GetColl(ci).ChildrenName, ce, Direct, CrossLanguage);
				}
				else
				{
					foreach (XmlNode dn in ce.ChildNodes)
						if (dn is XmlElement)
							LoadXMLChild(Doc, Coll, MD.GetColl(ci).ChildrenName, (XmlElement)dn, Direct, CrossLanguage);
				}
				if (!IsDoc && ce.HasAttribute(DO_LOADED))
					Coll.set_Loaded(IsXMLTrue(ce.GetAttribute(DO_LOADED)));
				else
					Coll.set_Loaded(true);
			}
			if (HasXMLState(El))
			{
				Doc.set_Inserted(IsXMLTrue(El.GetAttribute(DO_INSERTED)));
				Doc.set_Updated(IsXMLTrue(El.GetAttribute(DO_UPDATED)));
				Doc.set_Deleted(IsXMLTrue(El.GetAttribute(DO_DELETED)));
				Doc.set_Loaded(IsXMLTrue(El.GetAttribute(DO_LOADED)));
			}
			return true;
		}

		private static void LoadXMLChild(IDDocument Doc, IDCollection Coll, string ChildrenName, XmlElement El, bool Direct, bool CrossLanguage)
		{
			IDDocument Child = El.HasAttribute(XMLDoc.JSON_IGNORENAME) ? null : Doc.CreateDocument(El.Name);
			if (Child == null)
			{
				Child = Doc.CreateDocument(ChildrenName);
				El.SetAttribute(XMLDoc.JSON_IGNORENAME, "1");
			}
			bool State = HasXMLState(El);
			Coll.Add(Child);
			LoadXMLNode(Child, El, Direct, CrossLanguage);
			// Joining the collection marks a document updated; without a state of its own it stands
			// as read.
			if (!State && Direct)
				Child.set_Updated(false);
		}

		private static void LoadXMLProp(IDDocument Doc, IOTConnector conn, string Ext, string Value, bool UseElem, bool Direct)
		{
			DOMDObj MD = Doc.GetMD();
			int i = conn != null ? MD.GetIOTCodeIndex(Ext) : MD.GetPropIndex(Ext);
			IDVariant IntName = new IDVariant(i > 0 ? MD.GetProp(i).ObjTag : "");
			IDVariant Val = new IDVariant(Value);
			IDVariant Cancel = new IDVariant();
			Doc.OnLoadXMLProp(IntName, new IDVariant(Ext), Val, new IDVariant(UseElem), Cancel);
			i = MD.GetPropIndex(IntName.stringValue());
			if (Cancel.isTrue() || i < 1)
				return;
			DOMDProp mdp = MD.GetProp(i);
			string s = Val.stringValue();
			IDVariant v;
			if (s.Equals(XMLDoc.NULL_VALUE))
				v = new IDVariant();
			else if (conn != null)
				v = conn.StringToVariant(s, mdp);
			else if (Glb.ClassDT(mdp.DataType) == Glb.DTC_DATE && s.StartsWith("/Date("))
				v = new IDVariant(XMLDoc.DeserializeJsonDate(s));
			else
				v = StringToVariant(Doc.GetMainFrm(), s, mdp);
			ConvertVariant(v, mdp);
			if (Direct)
				Doc.SetPropDirect(i, v);
			else
				Doc.SetPropByIndex(i, v);
		}

		private static void WriteXMLDoc(IDDocument Doc, XMLNode n, int ChildLevel, bool ToRemote, int Format, bool CrossLanguage, bool SaveNulls)
		{
			DOMDObj MD = Doc.GetMD();
			IOTConnector conn = CrossLanguage ? null : Doc.GetServiceConnector();
			for (int i = 1; i <= MD.GetNumProp(); i++)
			{
				DOMDProp mdp = MD.GetProp(i);
				string Ext = conn != null ? mdp.IOTCode : mdp.ObjTag;
				IDVariant v = Doc.GetPropByIndex(i);
				if (Ext == null || Ext.Length == 0 || (v.Type == IDVariant.NULL && !SaveNulls))
					continue;
				string s;
				if (conn != null)
					s = conn.VariantToString(v, mdp);
				else if (v.Type == IDVariant.NULL)
					s = Format == XMLDoc.FT_JSON ? XMLDoc.NULL_VALUE : "~~NULL~~";
				else
				{
					s = VariantToString(Doc.GetMainFrm(), v, mdp);
					// A text that looks like a number stays a text in JSON.
					if (Format == XMLDoc.FT_JSON && Glb.ClassDT(mdp.DataType) == Glb.DTC_CHAR && XMLDoc.isJSONnumber(s))
						s = "$asString$" + s;
				}
				IDVariant ExtName = new IDVariant(Ext);
				IDVariant Val = new IDVariant(s);
				IDVariant UseElem = new IDVariant();
				Doc.OnSaveXMLProp(new IDVariant(mdp.ObjTag), ExtName, Val, UseElem);
				if (ExtName.stringValue().Length == 0)
					continue;
				if (UseElem.isTrue())
					n.AddTextNode(ExtName.stringValue(), Val.stringValue());
				else
					n.SetAttribute(ExtName.stringValue(), Val.stringValue());
			}
			if (!CrossLanguage && conn == null)
			{
				if (Doc.Inserted()) n.SetAttribute(DO_INSERTED, "True");
				if (Doc.Updated()) n.SetAttribute(DO_UPDATED, "True");
				if (Doc.Deleted()) n.SetAttribute(DO_DELETED, "True");
				if (Doc.Loaded()) n.SetAttribute(DO_LOADED, "True");
			}
			if (ChildLevel <= 0)
				return;
			for (int c = 1; c <= MD.GetNumColl(); c++)
			{
				DOMDColl mdc = MD.GetColl(c);
				IDCollection Coll = Doc.GetCollByIndex(c);
				if (Coll == null || (!Coll.Loaded() && Coll.Size() == 0))
					continue;
				string CName = (conn != null && mdc.IOTCode.Length > 0) ? mdc.IOTCode : mdc.Name;
				XMLNode cn = null;
				if (Format != XMLDoc.FT_JSON)
				{
					cn = n.AddNewElement(CName);
					if (!CrossLanguage)
						cn.SetAttribute(DO_LOADED, Coll.Loaded().ToString());
				}
				int Written = 0;
				foreach (IDDocument d in Coll.GetCollection())
				{
					if (d.Deleted() && !ToRemote)
						continue;
					XMLNode dn;
					if (Format == XMLDoc.FT_JSON)
					{
						dn = n.AddNewElement(CName);
						dn.set_IsArrayChild(true);
					}
					else
						dn = cn.AddNewElement(GetXMLObjName(d));
					WriteXMLDoc(d, dn, ChildLevel - 1, ToRemote, Format, CrossLanguage, SaveNulls);
					Written++;
				}
				if (Format == XMLDoc.FT_JSON && Written == 0)
					n.SetAttribute(CName, XMLDoc.EMPTY_ARRAY);
			}
		}

		private static string GetXMLObjName(IDDocument Doc)
		{
			IDVariant ExtName = new IDVariant(Doc.TypeName());
			Doc.OnSaveXMLObj(new IDVariant(Doc.TypeName()), ExtName);
			return ExtName.stringValue();
		}

		private static string SaveXMLDoc(XMLDoc xd, bool SaveToFile, string FileName, int Format, string DefName)
		{
			if (!SaveToFile)
				return xd.SaveToString(Format);
			if (FileName == null || FileName.Length == 0)
				FileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), DefName + "_" + Guid.NewGuid().ToString("N") + (Format == XMLDoc.FT_JSON ? ".json" : ".xml"));
			xd.Save(FileName, Format);
			return FileName;
		}

		private static bool HasXMLState(XmlElement El)
		{
			return El.HasAttribute(DO_INSERTED) || El.HasAttribute(DO_UPDATED) || El.HasAttribute(DO_DELETED) || El.HasAttribute(DO_LOADED);
		}

		private static bool IsXMLTrue(string s)
		{
			return s.Equals("-1") || s.Equals("1") || String.Compare(s, "true", true) == 0;
		}
	}
}
