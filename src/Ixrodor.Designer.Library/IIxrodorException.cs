/*
 * Exception contract carrying an array of error strings.
 */
namespace Ixrodor.Designer.Library
{
    public interface IIxrodorException
    {
        string[] Errors { get; set; }
    }
}
