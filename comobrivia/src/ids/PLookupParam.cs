using System;
using System.Collections;
using System.Text;

namespace com.obrivia.ids
{
	/// <summary>
	/// One parameter of a lookup or value-list query: either a master field of the panel
	/// (MstField), an in-memory table column (TblIdx, FldIdx), a fixed Value, or a document
	/// property (PropName, PropIdx). Index fields use -1 for "not set".
	/// </summary>
	[Serializable]
	public class PLookupParam
	{
		internal int TblIdx = -1;
		internal int FldIdx = -1;
		internal int PropIdx = -1;
		internal string PropName = "";
		internal bool AutoLookup;
		internal IDVariant Value = null;
		internal PField MstField = null;
		internal int DataType;
		internal int MaxLength;
		internal int vScale;
	}
}
