/*
 * A static relay that lets core code raise error, info, warning and method-trace messages without
 * knowing how they are shown or logged. The host subscribes handlers to the events; each Show or
 * Log method raises only its own event. If nothing is subscribed, the call does nothing, so
 * messages are silently dropped.
 */
using System;

namespace Ixrodor.Designer.Core
{
	public static class MessageEvents
	{
		/// <summary>
		/// Handlers receive the exception, the message and the calling method's name, which may be
		/// null.
		/// </summary>
		public static event Action<Exception, string, string> ErrorMessageShowEvent;
		public static event Action<Exception, string, string> ErrorMessageLogEvent;
		/// <summary>
		/// Raises only the show event; a caller that also wants the error logged must call LogError
		/// too.
		/// </summary>
		public static void ShowError(Exception ex, string msg = "", string callerMethod = null)
		{
			if (ErrorMessageShowEvent != null)
				ErrorMessageShowEvent(ex, msg, callerMethod);
		}
		public static void LogError(Exception ex, string msg = "", string callerMethod = null)
		{
			if (ErrorMessageLogEvent != null)
				ErrorMessageLogEvent(ex, msg, callerMethod);
		}

		public static event Action<string, string> InfoMessageShowEvent;
		public static event Action<string, string> InfoMessageLogEvent;
		public static void ShowInfo(string caption, string contents = "")
		{
			if (InfoMessageShowEvent != null)
				InfoMessageShowEvent(caption, contents);
		}
		public static void LogInfo(string caption, string contents = "")
		{
			if (InfoMessageLogEvent != null)
				InfoMessageLogEvent(caption, contents);
		}

		public static event Action<string, string> WarningMessageShowEvent;
		public static event Action<string, string> WarningMessageLogEvent;
		public static void ShowWarning(string caption, string contents = "")
		{
			if (WarningMessageShowEvent != null)
				WarningMessageShowEvent(caption, contents);
		}
		public static void LogWarning(string caption, string contents = "")
		{
			if (WarningMessageLogEvent != null)
				WarningMessageLogEvent(caption, contents);
		}

		public static event Action<string, string> MethodLogEvent;
		/// <summary>
		/// The caller method name is passed as given; it is null when the caller omits it.
		/// </summary>
		public static void LogMethodRun(string msg, string callerMethod = null)
		{
			if (MethodLogEvent != null)
				MethodLogEvent(msg, callerMethod);
		}
	}
}
