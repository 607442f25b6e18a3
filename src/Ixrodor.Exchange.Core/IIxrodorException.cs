/*
 * Contract for exceptions that carry a settable array of error messages.
 */
namespace Ixrodor.Exchange.Core
{
    public interface IIxrodorException
    {
        string[] Errors { get; set; }
    }
}
