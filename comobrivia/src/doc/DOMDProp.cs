/*
 * Describes one property of a document: key flags, data type and sizes, display and database
 * names, transformation settings, an optional LinkedDoc, and a map of string-keyed tags.
 */
using System;
using System.Collections;


namespace com.obrivia.doc
{
	//Catch la property direttamente dal db
	[Serializable()]
	public sealed class DOMDProp
	{
	public	const int	TI_BINARY = com.obrivia.ids.Glb.TRANSF_TRIM, TI_RECORD = com.obrivia.ids.Glb.TRANSF_SUBSTR, TI_METADOC = com.obrivia.ids.Glb.TRANSF_C2TOI;
	public	int			Index;
	public	string		ObjTag;
	public	int			RemoteIndex;
	public	bool		PK;
	public	bool	FK;
	public	DOMDLinkedDoc	LinkedDoc;
	public	bool		Counter;
	public	bool		DescribeRow;
	public	bool		Transient;
	public	bool		Visible;
	public	bool		ReadOnly;
	public	bool		HasDefault;
	public	int			IsUnicode;
	public	int			DataType;
	public	int			MaxLength;
	public	int			vScale;
	public	string		Name;
	public	string		UIName;
	/// <summary>
	/// DBCode and the IOT strings start empty rather than null, and Nullable starts true.
	/// </summary>
	public	string		DBCode = "";
	public	string		GUID;
	public	bool		Nullable = true;
	public	string		Concept;
	public	String		IOTData="";
	public	String		IOTCode="";
	public	int			ExtPropIdx;
	public	string		Mask;
	public	string		IDList;
	public	string		Lookup;
	public	string		DTString;
	public	string		Domain;
	public	string		Group;
	public	int			Transformation;
	public	string		TrFormat;
	public	int			TrOffset;
	public	string		ODataType="";
	public	int			RecordIdxProp;
	private	System.Collections.Hashtable TagMap;
	/// <summary>
	/// The tag map is created on first use under a lock on this object; a repeated tag string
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
			// A missing tag, or no map yet, yields a fresh empty IDVariant rather than null.
			return new IDVariant();
		}	
	}
	}
}
