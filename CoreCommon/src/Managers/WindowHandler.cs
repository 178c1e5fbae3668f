using System;
using System.Windows;

namespace Core.Common.Managers
{
    /// <summary>
    /// Opens one of the program's windows, made by the factory the program gives, on the main thread.
    /// A shown window stays the only one: showing it again brings it to the front.
    /// </summary>
    public class WindowHandler
    {
        private readonly Func<Window> _factory;
        private Window _window;

        public WindowHandler(Func<Window> factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// The owner given to the window the next show opens; null for none.
        /// </summary>
        public Window SetOwner { get; set; }

        /// <summary>
        /// Shows the window, or brings the open one to the front, then runs the action on it.
        /// </summary>
        public Window ShowWindow(Action<Window> action = null)
        {
            return InMainThread(() =>
            {
                if (_window == null)
                {
                    var window = Create();
                    window.Closed += (sender, args) =>
                    {
                        if (_window == window)
                        {
                            _window = null;
                        }
                    };
                    _window = window;
                    window.Show();
                }
                else
                {
                    if (_window.WindowState == WindowState.Minimized)
                    {
                        _window.WindowState = WindowState.Normal;
                    }
                    _window.Activate();
                }
                action?.Invoke(_window);
                return _window;
            });
        }

        /// <summary>
        /// Shows a new window as a dialog and gives its result.
        /// </summary>
        public bool? ShowDialogWindow()
        {
            return InMainThread(() => Create().ShowDialog());
        }

        private Window Create()
        {
            var window = _factory();
            if (SetOwner != null && SetOwner != window)
            {
                window.Owner = SetOwner;
            }
            return window;
        }

        private static T InMainThread<T>(Func<T> func)
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);
        }
    }
}
