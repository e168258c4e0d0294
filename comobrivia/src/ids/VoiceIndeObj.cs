/*
 * Serializable tree node with a type code, string identifiers, child nodes and VoiceWord entries.
 */
using System;
using System.Collections.Generic;

namespace com.obrivia.ids 
{
	[Serializable]
	public class VoiceIndeObj
	{		
		public int Type = 0;
		/// <summary>
		/// Strings and lists start empty rather than null.
		/// </summary>
		public String GUID = "";
		public String Name = "";
		public String ParentGuid = "";
        public String CustomData = "";
		public List<VoiceIndeObj> Children = new List<VoiceIndeObj>();
		public List<VoiceWord> Words = new List<VoiceWord>();
	}
}
