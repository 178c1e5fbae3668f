using System.Windows;

namespace Core.Common.Managers
{
    public class ApplicationManager
    {
        public static ApplicationManager Instance { get; } = new ApplicationManager();

        private ApplicationManager()
        {
        }

        /// <summary>
        /// Ends the program's WPF application, from any thread; does nothing when none runs.
        /// </summary>
        public void Shutdown()
        {
            Application.Current?.Dispatcher.Invoke(() => Application.Current.Shutdown());
        }
    }
}
