using System;
using System.Collections;
using System.Text;

namespace com.obrivia.ids
{
	/// <summary>
	/// One cached lookup result: the parameter values it was read with (ParamList) and the
	/// column values of the row found (ValueList, empty when nothing matched).
	/// </summary>
	[Serializable]
	public class PLookupValue
	{
		internal ArrayList ParamList = new ArrayList();
		internal ArrayList ValueList = new ArrayList();
	}
}
