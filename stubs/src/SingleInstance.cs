/*
 * Stand-in for the Microsoft.Shell single-instance helper: the first instance holds a named mutex
 * for the life of the process, and a later launch finds it taken.
 */
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    public static class SingleInstance<T> where T : ISingleInstanceApp
    {
        static Mutex _singleInstanceMutex;

        /// <summary>True when no other process holds the mutex named by the label.</summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            bool isFirstInstance;
            _singleInstanceMutex = new Mutex(true, uniqueName, out isFirstInstance);
            return isFirstInstance;
        }
    }
}
