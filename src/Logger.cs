/*
 * Writes event log entries under a source named after the executing assembly.
 */
using System.Diagnostics;
using System.Reflection;

namespace Huxley.ServerLocator.Model
{
    public class Logger : EventLog
    {
        public Logger()
        {
            Source = Assembly.GetExecutingAssembly().GetName().Name;
        }
    }
}
