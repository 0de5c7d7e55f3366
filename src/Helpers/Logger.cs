/*
 * Writes formatted diagnostic lines to one Windows LoggingChannel shared by the whole process. The
 * four static entry points capture the caller's member, file and line through compiler attributes
 * and pass them, with a severity, to one private formatter that builds the text and logs it. The
 * instance, and with it the channel, is created lazily on the first log call.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Windows.Foundation.Diagnostics;

namespace ThunderboltControlApp.Helpers
{
    internal sealed class Logger
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode is thread-safe, so concurrent first calls still create
        /// only one channel.
        /// </summary>
        private static readonly Lazy<Logger> _instance = new Lazy<Logger>(
            () => new Logger());

        private Logger()
        {
            _channel = new LoggingChannel("TbtFwUpdateLog", null, new Guid("1C836946-C3A1-4608-A3F9-866CAC77F9FF"));
        }

        private static Logger Instance =>  _instance.Value;

        public static void LogInfo(string strMessage, [CallerMemberName] string member = "", [CallerFilePath] string filepath = "", [CallerLineNumber] int line = 0)
        {
            Instance._LogMsg(strMessage, LoggingLevel.Information, member, filepath, line);
        }

        public static void LogWarn(string strMessage, [CallerMemberName] string member = "", [CallerFilePath] string filepath = "", [CallerLineNumber] int line = 0)
        {
            Instance._LogMsg(strMessage, LoggingLevel.Warning, member, filepath, line);
        }

        public static void LogErr(string strMessage, [CallerMemberName] string member = "", [CallerFilePath] string filepath = "", [CallerLineNumber] int line = 0)
        {
            Instance._LogMsg(strMessage, LoggingLevel.Error, member, filepath, line);
        }

        public static void LogCritical(string strMessage, [CallerMemberName] string member = "", [CallerFilePath] string filepath = "", [CallerLineNumber] int line = 0)
        {
            Instance._LogMsg(strMessage, LoggingLevel.Critical, member, filepath, line);
        }

        private void _LogMsg(string strMessage, Windows.Foundation.Diagnostics.LoggingLevel level, [CallerMemberName] string member = "", [CallerFilePath] string filepath = "", [CallerLineNumber] int line = 0)
        {
            string file = _ToShortFileName(filepath);
            // The timestamp, level name, managed thread id and caller location all become part of
            // the message text.
            string output = $"{DateTime.Now.ToString("hh:mm:ss.fff")} {level} {Thread.CurrentThread.ManagedThreadId} [{member}@{file}:{line}] {strMessage}";

            // Every message goes to the channel at Verbose level, so the severity passed in is
            // visible only inside the text.
            _channel.LogMessage(output, LoggingLevel.Verbose);
        }

        private static string _ToShortFileName(string filepath, int nameTokensCnt = 2)
        {
            var tokens = filepath.Split('\\');
            // Keeps the last nameTokensCnt segments: C:\src\Models\DriverList.cs splits into four
            // tokens and becomes Models\DriverList.cs, while a path with two or fewer segments
            // comes back unchanged.
            if (tokens.Count() <= nameTokensCnt)
                return String.Join("\\", tokens);

            return String.Join("\\", tokens.Skip(tokens.Count() - nameTokensCnt));
        }

        private LoggingChannel _channel;
    }
}
