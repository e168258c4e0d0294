using System;

namespace com.obrivia.ids
{
	/// <summary>
	/// The busy state of a traced session (TraceSession.Status): idle or inside a request or
	/// snapshot. A new session holds 255, which is neither.
	/// </summary>
	public sealed class TransactionStatus
	{
		public const byte TRANSACTION_STATUS_NONE = 0;
		public const byte TRANSACTION_STATUS_RUNNING = 1;
	}
}
