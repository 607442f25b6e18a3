using System;

namespace Ixrodor.License.Utils
{
    /// <summary>
    /// Logs errors (on the console's error stream).
    /// </summary>
    public static class MessageService
    {
        public static void LogError(Exception ex, string message, string source)
        {
            // The whole exception follows the message, stack trace included.
            Console.Error.WriteLine("[" + source + "] " + message + " " + ex);
        }
    }
}
