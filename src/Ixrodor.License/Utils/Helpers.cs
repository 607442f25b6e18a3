using System;

namespace Ixrodor.License.Utils
{
    /// <summary>
    /// Tells the user about errors and warnings (on the console's error stream).
    /// </summary>
    public static class Helpers
    {
        public static void ShowError(Exception ex, string caption)
        {
            // Only the exception's message is written, not its stack trace or inner exceptions.
            Console.Error.WriteLine(caption + ": " + ex.Message);
        }

        public static void ShowWarning(string caption, string message)
        {
            Console.Error.WriteLine(caption + ": " + message);
        }
    }
}
