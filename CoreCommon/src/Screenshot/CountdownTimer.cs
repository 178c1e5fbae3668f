/*
 * Start shows a small borderless, topmost, half-dark window centred on the area and starts a
 * one-second DispatcherTimer whose ticks count the number down. The count can end three ways: a
 * tick reaching zero raises Complete, Esc in the window raises Abort, and the owner closing raises
 * nothing. All three go through Finish, which clears _timer, so whichever comes first wins and
 * later ones do nothing.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Core.Data.Helpers;

namespace Core.Common.Screenshot
{
    /// <summary>
    /// Counts down the seconds before a timed capture, showing them over the middle of the area.
    /// Esc raises Abort; closing the owner ends the count quietly.
    /// </summary>
    public class CountdownTimer
    {
        private const int Seconds = 3;
        private const double Side = 120;

        private readonly Window _owner;
        private readonly Rectangle _area;
        private DispatcherTimer _timer;
        private Window _window;
        private TextBlock _text;
        private int _secondsLeft;

        public event EventHandler Abort;

        public event EventHandler Complete;

        public CountdownTimer(Window owner, Rectangle area)
        {
            _owner = owner;
            _area = area;
        }

        public void Start()
        {
            _secondsLeft = Seconds;
            _text = new TextBlock
            {
                Text = _secondsLeft.ToString(),
                FontSize = 72,
                Foreground = System.Windows.Media.Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The area is in screen pixels, but WPF places windows in 96-DPI units, so its centre
            // is divided by the scale. For example, an area at X 300 with width 600 on a 1.5 scale
            // centres at 600 / 1.5 = 400, which gives Left 400 - 60 = 340.
            var scale = DpiHelper.CurrentScale;
            _window = new Window
            {
                Owner = _owner,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(160, 0, 0, 0)),
                Width = Side,
                Height = Side,
                Left = (_area.X + _area.Width / 2.0) / scale.Width - Side / 2,
                Top = (_area.Y + _area.Height / 2.0) / scale.Height - Side / 2,
                Content = _text
            };
            _window.KeyDown += (sender, args) =>
            {
                if (args.Key == Key.Escape)
                {
                    Finish(Abort);
                }
            };
            _owner.Closed += (sender, args) => Finish(null);
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += (sender, args) =>
            {
                // With three seconds the window shows 3, the first two ticks show 2 and 1, and the
                // third tick reaches 0 and completes, about three seconds after Start.
                if (--_secondsLeft > 0)
                {
                    _text.Text = _secondsLeft.ToString();
                }
                else
                {
                    Finish(Complete);
                }
            };
            _window.Show();
            _timer.Start();
        }

        /// <summary>
        /// Stops the count and closes the window once, then raises the event, if any.
        /// </summary>
        private void Finish(EventHandler handler)
        {
            // This also returns at once when Start was never called.
            if (_timer == null)
            {
                return;
            }
            _timer.Stop();
            _timer = null;
            _window.Close();
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
