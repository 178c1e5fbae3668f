/*
 * Appends timestamped lines to log.txt in a folder named by AssemblyHelper.GetAppName under local
 * application data. Each public overload builds a source label and text and passes them to Write,
 * which appends under one lock. The exception overloads first pass through Format.
 */
using System;
using System.IO;
using Core.Data.Helpers;

namespace Core.Data.Logger
{
    /// <summary>
    /// Appends messages and exceptions to the program's log file in its local application data folder.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Shared by all callers, so appends from different threads of this process don't
        /// interleave.
        /// </summary>
        private static readonly object Locker = new object();

        public static string LogFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AssemblyHelper.GetAppName, "log.txt");

        public static void WriteMessageToLog(string source, string message)
        {
            Write(source, message);
        }

        public static void WriteMessageToLog(string className, string methodName, string message)
        {
            Write(className + "." + methodName, message);
        }

        public static void WriteExceptionToLog(Exception exception, string message = "")
        {
            // With a null exception or no TargetSite, the source is just ".".
            Write(exception?.TargetSite?.DeclaringType?.Name + "." + exception?.TargetSite?.Name, Format(exception, message));
        }

        public static void WriteExceptionToLog(string source, Exception exception, string message = "")
        {
            Write(source, Format(exception, message));
        }

        public static void WriteExceptionToLog(string className, string methodName, Exception exception, string message = "")
        {
            Write(className + "." + methodName, Format(exception, message));
        }

        private static string Format(Exception exception, string message)
        {
            // Message "Save failed" gives "Save failed", a newline, then the exception text; an
            // empty message gives the exception text alone.
            return string.IsNullOrEmpty(message) ? exception?.ToString() : message + Environment.NewLine + exception;
        }

        private static void Write(string source, string text)
        {
            try
            {
                lock (Locker)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                    // Local time to the millisecond, then the source in brackets. Multi-line
                    // exception text continues on later lines without a prefix.
                    File.AppendAllText(LogFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{source}] {text}{Environment.NewLine}");
                }
            }
            catch
            {
                // Logging never breaks the caller.
            }
        }
    }
}
