/*
 * Holds a serializable set of integer position fields that start at -1, plus a bitmask in which
 * GetFlag and SetFlag test, raise or clear the bits given by their argument.
 */
using System;

namespace com.obrivia.idre
{
	[Serializable]
	public sealed class PSectionState
	{
		internal int Flags;

		internal int	DSECurrentPosition;
		internal int	SectionID;
		internal int	PageNum;

		internal int	GH_DSECurrentPosition;
		internal int	GH_PageNum;

		public PSectionState()
		{
			Flags = 0; //no flags raised
			DSECurrentPosition = -1;
			SectionID = -1;
			PageNum = -1;

			GH_DSECurrentPosition = -1;
			GH_PageNum =  -1;
		}
		public bool GetFlag(int FlagIdx)
		{
			return (Flags & FlagIdx)!=0;
		}

		public void SetFlag(int FlagIdx, bool newVal)
		{
			if (newVal)
				Flags |= FlagIdx;//turn on flag
			else
				Flags &= ~FlagIdx;//turn off flag
		}
		
	}
}
