using System;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// A message of a Result.
    /// </summary>
    public class Reason
    {
        /// <summary>
        /// If the message is null, Result ignores this reason.
        /// </summary>
        public Reason(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class Success : Reason
    {
        public Success(string message) : base(message) { }
    }

    public class Warning : Reason
    {
        public Warning(string message) : base(message) { }
    }

    public class Error : Reason
    {
        public Error(string message) : base(message) { }
    }

    /// <summary>
    /// Counts as an Error, so a Result holding it has failed.
    /// </summary>
    public class ExceptionalError : Error
    {
        public ExceptionalError(string message, Exception exception) : base(message)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
