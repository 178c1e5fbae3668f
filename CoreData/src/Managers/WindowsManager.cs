using System;
using System.Threading;

namespace Core.Data.Managers
{
    public static class WindowsManager
    {
        /// <summary>
        /// The context of the program's main (UI) thread, set by the program when it starts.
        /// </summary>
        public static SynchronizationContext MainThreadContext { get; set; }

        /// <summary>
        /// Runs the action on the main thread: at once when called there or when the program set no
        /// main thread, else queued to it.
        /// </summary>
        public static void ExecuteInMainThread(Action action)
        {
            var context = MainThreadContext;
            if (context == null || context == SynchronizationContext.Current)
            {
                action();
            }
            else
            {
                context.Post(state => action(), null);
            }
        }
    }
}
