using System;
using Core.Data.Managers;

namespace Core.Data.Commands
{
    /// <summary>
    /// A unit of work the program runs; CommandFinished is raised once ImplementCommand returns.
    /// </summary>
    public abstract class MainCommand
    {
        public event EventHandler CommandFinished;

        protected abstract void ImplementCommand();

        public void Execute()
        {
            try
            {
                ImplementCommand();
            }
            finally
            {
                CommandFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        public static void ExecuteInMainThread(Action action)
        {
            WindowsManager.ExecuteInMainThread(action);
        }
    }
}
