using System;
using System.Threading.Tasks;

namespace Mileren.Other
{
    /// <summary>
    /// Writes caught errors to the app's log (standard error, which Android keeps in its log).
    /// </summary>
    public class UtilsExceptionLogger
    {
        public static void LogException(Exception exception)
        {
            _ = LogException(exception?.ToString());
        }

        public static Task LogException(string message)
        {
            Console.Error.WriteLine("Mileren error: " + message);
            return Task.CompletedTask;
        }
    }
}
