using System;
using System.Collections;
using System.Text;

using com.obrivia.ids;

namespace com.obrivia.doc
{
	public partial class MDOInit
	{
		/// <summary>
		/// Writes one document of a save (see SaveToDB). Phase 0 comes before any write and only gives
		/// BeforeSave the chance to change the documents; phase 1 inserts an inserted document, phase 2
		/// updates an updated one and phase 3 deletes a deleted one (marks it deleted with the logical
		/// deletion service). BeforeSave sees every phase, with Skip already set when the phase has
		/// nothing to do for the document; it may clear Skip, or set Cancel to fail the save.
		/// A class with base classes has a table for each level: inserts and updates go from the root
		/// base table down, deletes from the most derived table up. Values travel as parameters.
		/// </summary>
		private static bool SaveDocToDB(IDDocument Doc, int Phase, IDConnection DBO)
		{
			IOTConnector connector = Doc.GetServiceConnector();
			if (connector != null)
				return connector.SaveDocToDB(Doc, Phase);

			DOMDObj MD = Doc.GetMD();
			bool Ins = Doc.Inserted(), Upd = Doc.Updated(), Del = Doc.Deleted();
			bool Applies = (Phase == 1 && Ins && !Del) || (Phase == 2 && Upd && !Ins && !Del) || (Phase == 3 && Del && !Ins);
			IDVariant Skip = new IDVariant(!Applies);
			IDVariant Cancel = new IDVariant();
			try
			{
				Doc.BeforeSave(Skip, Cancel, new IDVariant(Phase));
			}
			catch (Exception e)
			{
				if (GetDTT(Doc) != null)
					GetDTT(Doc).AddMsg(1, "", 201, "DO.SaveToDB", Doc.GetName(1) + ": exception in Before Save event: " + e);
				Doc.AddDocError(e.ToString());
				return false;
			}
			if (Cancel.isTrue())
				return false;
			if (Skip.isTrue() || Phase == 0)
				return true;
			if (DBO == null)
			{
				if (GetDTT(Doc) != null)
					GetDTT(Doc).AddMsg(3, "", 210, "DO.SaveToDB", Doc.GetName(1) + " (" + MD.ObjTag + "): not saved because the class is not linked to a DB table");
				return true;
			}

			int DBType = MD.GetDBType() > 0 ? MD.GetDBType() : DBO.DBType;
			int QryType = Phase == 1 ? QRY_INSERT : (Phase == 2 ? QRY_UPDATE : QRY_DELETE);
			int LDelIdx = (Phase == 3 && (MD.Services & SERV_LDELETE) != 0) ? Doc.GetPropertyIndex("DO_LDELETE", false, true) : 0;
			IWebEntryPoint fmwrk = Doc.GetMainFrm() as IWebEntryPoint;

			// The checks of the class and of its bases (existing keys, referred documents, referring
			// documents) run before the write, so a failed one gives its own message.
			foreach (DOMDObj L in GetDOBase(MD))
			{
				for (int q = 1; q <= L.GetNumQueries(); q++)
				{
					DOMDQuery Qry = L.GetQuery(q);
					if (!Qry.CanByApplied(Doc, Phase))
						continue;
					string CheckSQL = Qry.GetSQL(Doc, DBO);
					if (CheckSQL.Length == 0)
						continue;
					try
					{
						IDCachedRowSet RS = DBO.OpenRS(CheckSQL);
						if ((RS.RecordCount() > 0) != Qry.NeedRecord)
						{
							Qry.ApplyTo(Doc, null, CheckSQL);
							return false;
						}
					}
					catch (Exception e)
					{
						Qry.ApplyTo(Doc, e, CheckSQL);
						return false;
					}
				}
			}

			// A property kept inside a record column (TI_RECORD, TI_METADOC) is written back into
			// that column's value.
			Hashtable Records = new Hashtable();
			for (int i = 1; i <= MD.GetNumProp(); i++)
			{
				DOMDProp mdp = MD.GetProp(i);
				if (!UseRecord(mdp))
					continue;
				if (mdp.RecordIdxProp == 0)
					mdp.RecordIdxProp = Doc.GetPropertyIndex(mdp.TrFormat, false, false, true, false);
				if (mdp.RecordIdxProp > 0)
				{
					IDVariant Rec = Records.ContainsKey(mdp.RecordIdxProp) ? (IDVariant)Records[mdp.RecordIdxProp] : Doc.GetPropByIndex(mdp.RecordIdxProp);
					Records[mdp.RecordIdxProp] = Glb.GetTI(Rec, Doc.GetPropByIndex(i), mdp.Transformation, mdp.TrFormat, mdp.TrOffset, mdp.MaxLength);
				}
			}

			bool CounterSet = false;
			foreach (DOMDObj L in GetDOBase(MD, Phase != 3))
			{
				if (L.DBCode == null || L.DBCode.Length == 0)
					continue;
				if (LDelIdx > 0 && (LDelIdx <= L.BaseProps || LDelIdx > L.GetNumProp()))
					continue;
				string Table = L.DBCode;
				if (L.TableSubst && fmwrk != null)
					Table = fmwrk.TableSubst("", "", L.DBCode, 0, QryType);

				// The columns of this level: the keys it inherits (under their converted names) and
				// its own properties bound to a column.
				ArrayList Cols = new ArrayList();
				ArrayList Idxs = new ArrayList();
				for (int i = 1; i <= L.GetNumProp(); i++)
				{
					DOMDProp mdp = L.GetProp(i);
					if (mdp.DBCode == null || mdp.DBCode.Length == 0 || UseRecord(mdp))
						continue;
					if (i <= L.BaseProps)
					{
						if (!mdp.PK)
							continue;
						Cols.Add(L.GetFieldConversion(i) != null ? L.GetFieldConversion(i) : mdp.DBCode);
					}
					else
						Cols.Add(mdp.DBCode);
					Idxs.Add(i);
				}

				IDPreparedStatement PS = new IDPreparedStatement(true);
				StringBuilder SQL = new StringBuilder();
				bool IdentityInsert = false;
				if (Phase == 1)
				{
					StringBuilder Values = new StringBuilder();
					for (int c = 0; c < Cols.Count; c++)
					{
						IDVariant v = GetColumnValue(Doc, (int)Idxs[c], Records);
						// Columns without a value are left to the database (defaults, counters).
						if (v.Type == IDVariant.NULL)
							continue;
						// A counter that has its value already (a synchronized document) keeps it.
						IdentityInsert = IdentityInsert || (L.GetProp((int)Idxs[c]).Counter && (int)Idxs[c] > L.BaseProps);
						SQL.Append(SQL.Length == 0 ? "insert into " + Table + " (" : ", ").Append(Cols[c]);
						Values.Append(Values.Length == 0 ? ") values (?" : ", ?");
						PS.AddParameter(v);
					}
					if (SQL.Length == 0)
						SQL.Append("insert into " + Table + " default values");
					else
						SQL.Append(Values).Append(")");
				}
				else
				{
					if (LDelIdx > 0)
					{
						SQL.Append("update " + Table + " set " + L.GetProp(LDelIdx).DBCode + " = ?");
						PS.AddParameter(new IDVariant("Y"));
					}
					else if (Phase == 2)
					{
						for (int c = 0; c < Cols.Count; c++)
						{
							DOMDProp mdp = L.GetProp((int)Idxs[c]);
							if (mdp.Counter)
								continue;
							IDVariant v = GetColumnValue(Doc, (int)Idxs[c], Records);
							SQL.Append(SQL.Length == 0 ? "update " + Table + " set " : ", ").Append(Cols[c]);
							if (v.Type == IDVariant.NULL)
								SQL.Append(" = NULL");
							else
							{
								SQL.Append(" = ?");
								PS.AddParameter(v);
							}
						}
						// Nothing of this level is stored beside its keys.
						if (SQL.Length == 0)
							continue;
					}
					else
						SQL.Append("delete from " + Table);
					// The row is found by the keys it has in the database (the original values).
					string And = " where ";
					for (int c = 0; c < Cols.Count; c++)
					{
						int i = (int)Idxs[c];
						if (!L.GetProp(i).PK)
							continue;
						IDVariant v = Doc.GetPropOrigValue(i);
						ConvertVariant(v, L.GetProp(i));
						SQL.Append(And).Append(Cols[c]);
						if (v.Type == IDVariant.NULL)
							SQL.Append(" is NULL");
						else
						{
							SQL.Append(" = ?");
							PS.AddParameter(v);
						}
						And = " and ";
					}
					if (And.Equals(" where "))
						throw new Exception("ERR " + DOERR_OBJNOTDEF + ": " + MD.ObjTag + " PK Non Definita");
					IDVariant AddWC = new IDVariant();
					Doc.OnSQLQuery(new IDVariant(SQL.ToString()), new IDVariant(QryType), AddWC);
					if (AddWC.stringValue().Length > 0)
						SQL.Append(" and (" + AddWC.stringValue() + ")");
				}
				if (Phase == 1)
					Doc.OnSQLQuery(new IDVariant(SQL.ToString()), new IDVariant(QryType), new IDVariant());
				PS.SetCommand(SQL.ToString());

				int StmtType = Phase == 1 ? DTTQuery.ST_INSERT : (Phase == 2 || LDelIdx > 0 ? DTTQuery.ST_UPDATE : DTTQuery.ST_DELETE);
				if (GetDTT(Doc) != null)
					GetDTT(Doc).AddQuery("DODB", Doc.GetName(1) + ": " + (Phase == 1 ? "inserting" : (Phase == 2 ? "updating" : "deleting")), "DO.SaveToDB", StmtType, PS.ToString());
				IdentityInsert = IdentityInsert && Glb.ClassDB(DBType) == Glb.DBC_SQLSRV;
				try
				{
					if (IdentityInsert)
						DBO.Execute("set identity_insert " + Table + " on");
					DBO.ExecuteIDPS(PS, false);
					if (IdentityInsert)
						DBO.Execute("set identity_insert " + Table + " off");
					if (GetDTT(Doc) != null)
						GetDTT(Doc).EndQuery("DODB");
					Doc.AfterSQLQuery(new IDVariant(SQL.ToString()), new IDVariant(QryType), null, new IDVariant());
				}
				catch (Exception e)
				{
					Doc.AfterSQLQuery(new IDVariant(SQL.ToString()), new IDVariant(QryType), null, new IDVariant(e.Message));
					if (GetDTT(Doc) != null)
						GetDTT(Doc).AddMsg(1, "", 201, "DO.SaveToDB", Doc.GetName(1) + ": DB error while saving document: " + e);
					Doc.AddDocError(e.Message);
					return false;
				}

				// A counter filled by the database is read back, before the next level needs it.
				if (Phase == 1)
				{
					for (int c = 0; c < Idxs.Count; c++)
					{
						int i = (int)Idxs[c];
						if (i <= L.BaseProps || !L.GetProp(i).Counter || Doc.GetPropByIndex(i).Type != IDVariant.NULL)
							continue;
						IDVariant v = (L.SequenceCode != null && L.SequenceCode.Length > 0)
							? Glb.GetLIV(DBO, DBType, DBO.ApplySubstitutions(L.SequenceCode), "")
							: Glb.GetLIV(DBO, DBType, Table, (string)Cols[c]);
						if (v.Type != IDVariant.NULL)
						{
							Doc.SetPropDirect(i, v);
							CounterSet = true;
						}
					}
				}
			}
			if (CounterSet)
				Doc.ReconnectChildren(9999);
			if (Phase == 3 && LDelIdx == 0)
			{
				DeleteAttachments(Doc, 0);
				DeleteComments(Doc, 0);
			}
			return true;
		}

		/// <summary>
		/// The value a property is stored with: its own, or the merged record, converted to the
		/// property's data type and through its transformation.
		/// </summary>
		private static IDVariant GetColumnValue(IDDocument Doc, int i, Hashtable Records)
		{
			DOMDProp mdp = Doc.GetMD().GetProp(i);
			IDVariant v = Records.ContainsKey(i) ? new IDVariant((IDVariant)Records[i]) : Doc.GetPropByIndex(i);
			if (mdp.Transformation >= DOMDProp.TI_BINARY)
				v = new IDVariant(Glb.GetTI(new IDVariant(), v, mdp.Transformation, mdp.TrFormat, mdp.TrOffset, mdp.MaxLength));
			ConvertVariant(v, mdp);
			return v;
		}
	}
}
