using System;

namespace com.obrivia.ids
{
	/// <summary>
	/// Message levels of the debug trace, the same numbers as DTTEngine.DTTMSG_*; IDTRACE, the
	/// most detailed, also serves as the low naming priority of a request.
	/// </summary>
	public enum LogLevel
	{
		SEVERE = DTTEngine.DTTMSG_ERROR,
		WARNING = DTTEngine.DTTMSG_WARN,
		INFO = DTTEngine.DTTMSG_INFO,
		IDVERBOSE = DTTEngine.DTTMSG_VERB,
		IDTRACE = DTTEngine.DTTMSG_VERB + 1
	}

	/// <summary>
	/// The kind of object a trace message is about (the ObjType of DTTEngine.AddMsg).
	/// </summary>
	public enum LogCategory
	{
		LOGIN = 1,
		EXTERNAL = 2
	}
}
