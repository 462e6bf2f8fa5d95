// Stand-in for the maker's VALNEVIK.Huxley.VersionIndependent.Utilities library: the members its callers use.
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Logging
{
    public static class LogManager
    {
        /// <summary>
        /// Gets a logger named after the class that calls this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILogger GetCurrentClassLogger()
        {
            return new Logger(new StackFrame(1).GetMethod().DeclaringType.FullName);
        }

        /// <summary>
        /// Writes each entry as one line (level, logger name, text) to standard error.
        /// </summary>
        private class Logger : ILogger
        {
            private readonly string _name;

            public Logger(string name)
            {
                _name = name;
            }

            public void Debug(string format, params object[] args)
            {
                Write("DEBUG", string.Format(format, args));
            }

            public void ErrorException(string message, Exception exception)
            {
                Write("ERROR", string.Format("{0}: {1}: {2}", message, exception.GetType().FullName, exception.Message));
            }

            private void Write(string level, string text)
            {
                Console.Error.WriteLine("{0} {1} {2}", level, _name, text);
            }
        }
    }
}
