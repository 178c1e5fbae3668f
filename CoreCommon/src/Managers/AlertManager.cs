using System;
using System.Windows;
using Core.Data.Logger;

namespace Core.Common.Managers
{
    /// <summary>
    /// An alert with one button, shown by the program's alert window.
    /// </summary>
    public class AlertManager
    {
        /// <summary>
        /// Shows the alert on the main thread; set by the program. With none set, alerts are logged.
        /// </summary>
        public static Action<AlertManager> ShowHandler;

        public AlertManager(string title, string text, string buttonText, RoutedEventHandler buttonAction)
        {
            Title = title;
            Text = text;
            ButtonText = buttonText;
            ButtonAction = buttonAction;
        }

        public string Title { get; }

        public string Text { get; }

        public string ButtonText { get; }

        /// <summary>
        /// Runs when the button is clicked.
        /// </summary>
        public RoutedEventHandler ButtonAction { get; }

        public void Show()
        {
            var handler = ShowHandler;
            if (handler == null)
            {
                LogManager.WriteMessageToLog(nameof(AlertManager), nameof(Show), Title + ": " + Text);
                return;
            }
            Data.Managers.WindowsManager.ExecuteInMainThread(() => handler(this));
        }
    }
}
