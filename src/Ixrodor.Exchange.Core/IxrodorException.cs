using System;

namespace Ixrodor.Exchange.Core
{
    public class IxrodorException : Exception, IIxrodorException
    {
        public IxrodorException(string message) : base(message)
        {
        }

        /// <summary>
        /// The constructor does not set Errors, so it stays null until a caller assigns it.
        /// </summary>
        public string[] Errors { get; set; }
    }
}
