// Stand-in for the maker's VALNEVIK.Huxley.VersionIndependent.Utilities library: the members its callers use.
using System;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Logging
{
    public interface ILogger
    {
        void Debug(string format, params object[] args);
        void ErrorException(string message, Exception exception);
    }
}
