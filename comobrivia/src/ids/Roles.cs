using System;
using System.Collections;
namespace com.obrivia.ids
{
	/// <summary>
	/// Gestion de los RoleTables
	/// </summary>
	[Serializable()]
	public class Roles
	{
		/// <summary>
		/// Tabla de roles
		/// </summary>
		public ARole[] iRoles;
		/// <summary>
		/// Rol activo mas importante
		/// vble no visible por l3g
		/// </summary>
		public IDVariant glbRole = new IDVariant();
		/// <summary>
		/// Nivel de autorización actual
		/// </summary>
		public int glbAutLevel;
		/// <summary>
		/// User actual
		/// </summary>
		public IDVariant glbUser = new IDVariant();
		/// <summary>
		/// Grupo actual
		/// </summary>
		public int glbGroup;
		/// <summary>
		/// Id del usuario actual
		/// </summary>
		public int glbUserID;
		/// <summary>
		/// Id de la compañía activa (El campo CMP_CompanyId de la CmpCompany después de login)
		/// </summary>
		public string glbCompanyID = "";
		/// <summary>
		/// idDomain activo
		/// </summary>
		public string glbDomainID = "";
		/// <summary>
		/// Idioma activo
		/// </summary>
		public string glbLanguage = ".";
		//. Tabla de roles activos
		internal System.Collections.ArrayList ActiveRoleCollection = new System.Collections.ArrayList();
		//. solo un flag
		public bool AlreadyInit;
		/// <summary>
		/// Referencia a la forma principal
		/// </summary>
		public WebEntryPoint MainFrm;
		/// <summary>
		/// Constructor
		/// </summary>
		public Roles(WebEntryPoint p)
		{
			this.MainFrm = p;
		}

		/// <summary>
		///  Llamado en el startup del webform
		/// </summary>
		public virtual void  InitRoles()
		{
		}

		/// <summary>
		/// solo W3
		/// Llamado desde JavaScript para aplicar un rol
		/// </summary>
		public virtual void  EnableRole(IDVariant r, bool flAdd, bool flApply)
		{
			WebForm w;
			//. Añadimos el rol en la tabla de roles activos, si no está ya
			bool flFound = false;
			// Matching uses IDVariant.Equals, so only the first entry equal to r is found and
			// removed; the loop breaks right after Remove, so the enumerator is never advanced
			// over a modified list.
			System.Collections.IEnumerator myEnumerator = ActiveRoleCollection.GetEnumerator();
			while (myEnumerator.MoveNext())
			{
				IDVariant IR = (IDVariant) myEnumerator.Current;
				if (IR.Equals(r))
				{
					flFound = true;
					if (!flAdd)
					{
						if (MainFrm != null)
							MainFrm.DTTObj.AddMsg(3, "", 115, "Roles.EnableRole", "Removed role " + r.ToString());
						ActiveRoleCollection.Remove(myEnumerator.Current);
					}
					break;
				}
			}
			if ((flAdd == true) && (flFound == false))
			{
				if (MainFrm != null)
					MainFrm.DTTObj.AddMsg(3, "", 115, "Roles.EnableRole", "Added role " + r.ToString());
				ActiveRoleCollection.Add(r);
				// The first role added becomes glbRole only while glbRole is still empty (Type 0);
				// removing that role later does not clear it.
				if (this.glbRole.Type == 0)
					this.glbRole.set(r);
			}
			//. Aplicamos los roles
			if (flApply)
			{
				// StackForm is copied first because UnloadForm changes the form stack, and
				// enumerating the live list while it changes would throw.
				System.Collections.ArrayList LL = new ArrayList(MainFrm.StackForm);
				IEnumerator MyEnumerator = LL.GetEnumerator();
				while (MyEnumerator.MoveNext())
				{
					w = (WebForm) MyEnumerator.Current;
					MainFrm.UnloadForm(w.FormIdx, false);
				}
				// Roles are reset before being applied again, so permissions from roles that were
				// just removed do not stay on the reloaded forms.
				MainFrm.CmdObj.ResetRoles(MainFrm);
				this.ApplyRoles(0, null);
			}
		}

		/// <summary>
		/// Aplica los roles que hay activos en la tabla de roles activos
		/// </summary>
		public virtual void  ApplyRoles(int iForm, WebForm Obj)
		{
			int i;
			bool flFrame;
			ArrayList ActiveRolesInitial = new ArrayList();
			ArrayList ActiveRolesParent = new ArrayList();
			System.Collections.IEnumerator myEnumerator = ActiveRoleCollection.GetEnumerator();
			while (myEnumerator.MoveNext())
			{
				IDVariant IR = (IDVariant) myEnumerator.Current;
				//. Buscamos el rol activo en la tabla de roles
				for (i = 0; i < iRoles.Length; i++)
				{
					if (iRoles[i] != null)
					{
						if (IR.stringValue().Equals(iRoles[i].Code.stringValue()) == true)
						{
							ActiveRolesInitial.Add(iRoles[i]);
							// When RTC is enabled, forms are targeted and there are frame
							// components, every role row with a matching code is kept instead of
							// only the first, so duplicate codes all apply.
							flFrame = (MainFrm.RTCObj.Enabled && iForm == 0 && MainFrm.CompList.Count > 0);
							if (!flFrame)
								break;
						}
					}
				}
			}
			//. Si no se ha encontrado ningún rol
			if (ActiveRolesInitial.Count == 0)
			{
				if (MainFrm != null)
					MainFrm.DTTObj.AddMsg(1, "", 116, "Roles.ApplyRoles", "None of the roles set by the user have been found in the defined roles list");
				// If no active role matches a defined role, glbRole is emptied and CheckRole
				// returns false afterwards.
				this.glbRole = new IDVariant();
				return ;
			}
			//. Miramos los padres de cada uno de los roles activos iniciales
			myEnumerator = ActiveRolesInitial.GetEnumerator();
			while (myEnumerator.MoveNext())
			{
				ARole ActiveRol = (ARole) myEnumerator.Current;
				// Walks the whole parent chain; a role already present as initial or as parent is
				// skipped, so shared ancestors are applied only once.
				for (ARole RolParent = ActiveRol.Parent; RolParent != null; RolParent = RolParent.Parent)
				{
					if (ActiveRolesInitial.IndexOf(RolParent) == - 1 && ActiveRolesParent.IndexOf(RolParent) == - 1)
					{
						if (MainFrm != null)
							MainFrm.DTTObj.AddMsg(3, "", 109, "Roles.ApplyRoles", "Adding parent role " + RolParent.Code+" while applying role "+ActiveRol.Code);
						ActiveRolesParent.Add(RolParent);
					}
				}
			}
			//. Añadimos los padres a la lista de roles activos
			ActiveRolesInitial.AddRange(ActiveRolesParent);
			//. Aplicamos los roles activos
			for (i = ActiveRolesInitial.Count - 1; i >= 0; i--)
			{
				ARole r = (ARole) ActiveRolesInitial[i];
				r.Apply(iForm, Obj, this.MainFrm);
			}
			//. Si estamos aplicando sobre formas, tenemos que aplicar el mismo rol a las formas que se encuentren en un frame
			if (iForm == 0)
			{
				foreach (WebEntryPoint wc in MainFrm.CompList)
				{
					// Frame components that share their owner's Roles object are skipped, since
					// applying them again would repeat the owner's work.
					if (wc.RolObj != wc.CompOwner.RolObj)
						wc.RolObj.ApplyRoles(0, Obj);
				}
			}
		}

		/// <summary>
		/// Devuelve si se ha definido algún rol
		/// </summary>
		public virtual bool  CheckRole()
		{
			return !(this.glbRole.Type == 0);
		}

		/// <summary>
		/// Internal use
		/// </summary>
		public virtual void  ConfigureRoles(IDCachedRowSet RS, IDCachedRowSet RSItems)
		{
			// The array is sized from RecordCount, so RS must not change between here and the
			// loops below.
			this.iRoles = new ARole[RS.RecordCount()];
			int i = 0;
			try
			{
				//. Miramos los padres que tiene cada rol
				while (RS.EOF() == false)
				{
					this.iRoles[i] = new ARole();
					this.iRoles[i].Code = RS.Get("RTC_Value");
					this.iRoles[i].iGuid = RS.Get("RTC_Guid").stringValue();
					i++;
					RS.MoveNext();
				}
				// Parents are linked in a second pass because a parent row may come after its
				// child row; an unknown or empty parent guid leaves Parent null.
				i = 0;
				RS.MoveFirst();
				while (RS.EOF() == false)
				{
					string ParentGuid = RS.Get("RTC_Parent").stringValue();
					for (int j = 0; j < this.iRoles.Length; j++)
					{
						if (this.iRoles[j].iGuid.Equals(ParentGuid) == true)
						{
							this.iRoles[i].Parent = this.iRoles[j];
							break;
						}
					}
					i++;
					RS.MoveNext();
				}
				int ActiveRol = 0;
				//. Añadimos los RTCItems a cada rol
				while (RSItems.EOF() == false)
				{
					string ParentGuid = RSItems.Get("RTC_Parent").stringValue();
					// The last matched role is reused while consecutive item rows share a parent,
					// so items grouped by role skip the search; unordered rows still work but cost
					// a full scan each time.
					if (ActiveRol >= this.iRoles.Length || this.iRoles[ActiveRol].iGuid.Equals(ParentGuid) == false)
					{
						//. Miramos el rol activo
						ActiveRol = 0;
						for (; ActiveRol < this.iRoles.Length; ActiveRol++)
						{
							if (this.iRoles[ActiveRol].iGuid.Equals(ParentGuid) == true)
								break;
						}
					}
					// Items whose parent guid matches no role are dropped.
					if (ActiveRol < this.iRoles.Length)
					{
						//-.Miramos los atributos
						int attr = 0;
						// Permission bits: Enabled 1, Visible 2, CanUpdate 2097152, CanDelete
						// 4194304, CanInsert 8388608, CanSelect 16777216; e.g. Enabled and Visible
						// only gives 3.
						attr |= (RSItems.Get("RTC_Enabled").stringValue().Equals("Y") == true?1:0);
						attr |= (RSItems.Get("RTC_Visible").stringValue().Equals("Y") == true?2:0);
						attr |= (RSItems.Get("RTC_CanUpdate").stringValue().Equals("Y") == true?2097152:0);
						attr |= (RSItems.Get("RTC_CanInsert").stringValue().Equals("Y") == true?8388608:0);
						attr |= (RSItems.Get("RTC_CanDelete").stringValue().Equals("Y") == true?4194304:0);
						attr |= (RSItems.Get("RTC_CanSelect").stringValue().Equals("Y") == true?16777216:0);
						this.iRoles[ActiveRol].AddRTCItem(RSItems.Get("RTC_Object").stringValue(), RSItems.Get("RTC_ObjForm").stringValue(), RSItems.Get("RTC_ParentFrame").stringValue(), RSItems.Get("RTC_ItemType").intValue(), attr);
					}
					RSItems.MoveNext();
				}
			}
			catch (System.Exception e)
			{
				// Any failure is logged and left; roles read before the error stay in iRoles and
				// the remaining slots are null.
				this.MainFrm.DTTObj.AddException("", "Rolws.ConfigureRoles", "Exception while configuring roles", e);
			}
		}

		/// <summary>
		/// Clears roles
		/// </summary>
		public virtual void  Clear()
		{
			// EnableRole removes from ActiveRoleCollection, so a copy is enumerated; flApply is
			// false, so forms are not reloaded.
			System.Collections.ArrayList ARCtemp = new ArrayList(ActiveRoleCollection);
			System.Collections.IEnumerator myEnumerator = ARCtemp.GetEnumerator();
			while (myEnumerator.MoveNext())
			{
				IDVariant IR = (IDVariant) myEnumerator.Current;
				EnableRole(IR, false, false);
			}
		}
	}
}
