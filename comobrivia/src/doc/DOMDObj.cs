/*
 * Holds the metadata of one document class: property and collection arrays numbered from 1, an
 * optional BaseMD whose entries take the first BaseProps and BaseColls numbers, a query list and
 * string-keyed tags. Lookups search the own arrays first and then fall through to BaseMD.
 * SetNumProp and SetNumColl must run before the matching setters, getters and searches.
 */
using System;
using System.Collections;


namespace com.obrivia.doc
{
	[Serializable()]
	public sealed class DOMDObj
	{	// Catch il MetaDOMObj direttamente dal DB
		public const int SERV_EXTPROP = MDOInit.SERV_EXTSCHEMA, SERVICE_WEBAPI = MDOInit.SERV_WEBAPI, SERVICE_DIRECT_ON_DB = MDOInit.SERV_DOCID;
		public string ObjTag; 
		public string ObjGUID;
		public string ObjIcon;
		public string DBCode;
		public string SequenceCode;
		public string RemoteType;
		public string UIName;
		public string FormName;
		public string Concept;
		public int	Services;
		public int	BaseProps; // serve per i documenti con classe base
		public int	BaseColls; // serve per i documenti con classe base
		public DOMDObj		BaseMD;
		public int DocIDIdx;
		public	bool NotifyOnChange; // solo per i documenti Nuovo o Variato (o che implementano NuovoVariatoMancato se si generalizzer a tutti)
		public	bool FastResync;	// solo per i documenti Nuovo o Variato (o che implementano NuovoVariatoMancato se si generalizzer a tutti)
		public  bool TableSubst;
		private	System.Collections.Hashtable TagMap;

		internal System.Collections.ArrayList	QueryList		=new System.Collections.ArrayList();

		[NonSerialized()] public IDConnection DBObj; // serve per gestire in BE le transazioni (in versioni successive)

		public	int			DBType;
		public	string		DBSchema;
		internal	DOMDProp[]	PropList;
		internal	DOMDColl[]	CollList;
		public	string		ServiceEndpoint;
		public	bool		ODataWithEtag;
		//Set methods
		public	void SetNumProp(int n) {PropList=new DOMDProp[n];}
		/// <summary>
		/// Counts own and inherited properties together, so 5 own properties with BaseProps 3 gives
		/// 8.
		/// </summary>
		public	int GetNumProp() {return PropList.Length + BaseProps;}		
		/// <summary>
		/// n is 1-based within the own array only, without the BaseProps offset: with BaseProps 3,
		/// SetProp(1, p) is read back by GetProp(4).
		/// </summary>
		public	void SetProp(int n, DOMDProp MDP) {PropList[n-1]=MDP;}
		public	DOMDProp GetProp(int n){
			// Numbers up to BaseProps go to BaseMD unchanged; the rest are shifted, so n=5 with
			// BaseProps 3 reads PropList[1], and anything past the array gives null.
			if (BaseMD!=null && (n-BaseProps)<1)
				return BaseMD.GetProp(n);
			n-=BaseProps;
			if (n<1 || n>PropList.Length)
				return null;
			return PropList[n-1];
			}
		/// <summary>
		/// Returns the chain-wide number of the first own property whose ObjTag matches, so an own
		/// tag hides an inherited one of the same name; -1 when nothing in the chain matches.
		/// </summary>
		public int GetPropIndex(string PropName)
		{
			for (int p=0; p<PropList.Length; p++)
			{
				if (PropList[p].ObjTag!=null && PropList[p].ObjTag.Equals(PropName))
					return (p+1) + BaseProps;
			}
			if (BaseMD!=null)
				return BaseMD.GetPropIndex(PropName);
			return -1;
		}
		/// <summary>
		/// Same search and numbering as GetPropIndex, matched on DBCode; GetIOTCodeIndex below does
		/// the same on IOTCode.
		/// </summary>
		public int GetDBCodeIndex(string DBCode)
		{
			for (int p=0; p<PropList.Length; p++)
			{
				if (PropList[p].DBCode!=null && PropList[p].DBCode.Equals(DBCode))
					return (p+1) + BaseProps;
			}
			if (BaseMD!=null)
				return BaseMD.GetDBCodeIndex(DBCode);
			return -1;
		}
		public int GetIOTCodeIndex(string IOTCode)
		{
			for (int p=0; p<PropList.Length; p++)
			{
				if (PropList[p].IOTCode!=null && PropList[p].IOTCode.Equals(IOTCode))
					return (p+1) + BaseProps;
			}
			if (BaseMD!=null)
				return BaseMD.GetIOTCodeIndex(IOTCode);
			return -1;
		}
		public void SetNumColl(int n) {CollList=new DOMDColl[n];}
		public int GetNumColl() {return CollList.Length + BaseColls;}		
		public void SetColl(int n, DOMDColl MDC) {CollList[n-1]=MDC;}
		public DOMDColl GetColl(int n)
			{
			if (BaseMD!=null && (n-BaseColls)<1)
				return BaseMD.GetColl(n);
			n-=BaseColls;
			if (n<1 || n>CollList.Length)
				return null;
			return CollList[n-1];
			}
		/// <summary>
		/// The map is created on first use under a lock on this object; a repeated tag string
		/// replaces the earlier value.
		/// </summary>
		public void SetTag(IDVariant tag, IDVariant valore)
		{
			lock (this)
			{
				if (TagMap==null) TagMap=new System.Collections.Hashtable();
				TagMap[tag.stringValue()]=valore;
			}
		}
		public IDVariant GetTag(IDVariant tag)
		{
			lock (this)
			{	if (TagMap!=null)
				{
					IDVariant v=(IDVariant)TagMap[tag.stringValue()];
					if (v!=null)
						return v;
				}	
				// A missing tag yields a fresh empty IDVariant rather than null.
				return new IDVariant();
			}	
		}
		/// <summary>
		/// Returns the first positive DBType found up the BaseMD chain, or 0 when there is none.
		/// </summary>
		public int GetDBType()
		{if (DBType>0)
			return DBType;
		if (BaseMD!=null)
			return BaseMD.GetDBType();
		return 0;
		}
		//Metodi gestione queries
		public void AddQuery(string ID, string Tag, string Query, string MsgText, int QryType)
		{
			DOMDQuery qry = new DOMDQuery();
			qry.ID=ID;
			qry.Tag=Tag;
			qry.Query=Query;
			qry.MsgText=MsgText;
			qry.QryType=QryType;
			// Init runs before the query is listed; GetQuery reads the list 1-based and returns
			// null outside 1..Count.
			qry.Init();
			QueryList.Add(qry);
		}
		public int GetNumQueries()
		{
			return QueryList.Count;
		}
		public DOMDQuery GetQuery(int n)
		{
			if (n>=1 && n <=QueryList.Count)
				return (DOMDQuery)QueryList[n-1];
			return null;
		}
		//Mappa dei campi convertiti (usata da IDROW.setFields)
		private System.Collections.Hashtable FieldMap;
		public void AddFieldConversion(int Idx, string FieldName)
		{
			if (FieldMap==null)
			{
				FieldMap=new System.Collections.Hashtable();
			}
			FieldMap[Idx]=FieldName;
		}
		public string GetFieldConversion(int Idx)
		{
			if (FieldMap==null)
				return null;
			return (string)FieldMap[Idx];
		}
		public	string		WebApiMethods="";



		public	String	IOTCode="";
		public	String	IOTMethods="";

		public String ODataEntitySet="";
		public String ODataNamespace="";
	}

}
