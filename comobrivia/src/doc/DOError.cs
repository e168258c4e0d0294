using System;

namespace com.obrivia.doc
{
	/// <summary>
	/// This class implements a document error
	/// </summary>
	public class DOError
	{
		public const int ERR_INTERNAL = IDDocument.ERR_ERROR;	// the type InternalValidate gives
		public Int32 ErrType;			// type of error (BINDERR, CTRLFN, etc.)
		public bool Ack;				// set to true when acknowledged with 'OK'
		public bool Shown;				// set to true when the error message is shown in a MessageBox
		public Int32 PropIdx;			// document property index of the PROPERT
		/// <summary>
		/// Starts empty, so reading Text needs no null check unless null is assigned.
		/// </summary>
		public String Text = "";		// the text of the error
	}
}
