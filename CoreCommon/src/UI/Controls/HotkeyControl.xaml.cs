/*
 * Lets the user pick a keyboard shortcut for a settings value. Releasing the mouse over the button
 * image starts assignment: every control subscribed to the static StopAssingAction is stopped,
 * then this one listens to its window's PreviewKeyUp. The next key-up builds a gesture from the
 * key and the modifiers held at that moment. If no other settings property already uses the
 * gesture, it is stored in HotKey and assignment stops. The static event and IsAnyAssigning are
 * shared by all instances, so starting one control stops the others.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Core.Data.Extensions;

namespace Core.Common.UI.Controls
{
    public partial class HotkeyControl
    {
        /// <summary>
        /// Pure modifier keys and the system key; releasing one alone is ignored and assignment
        /// continues.
        /// </summary>
        private static readonly List<Key> DisabledKeys = new List<Key>
            {Key.LeftAlt, Key.LeftCtrl, Key.LeftShift, Key.RightAlt, Key.RightCtrl, Key.RightShift, Key.LWin, Key.RWin, Key.System};

        public static readonly DependencyProperty HotKeyProperty = DependencyProperty.Register("HotKey",
            typeof(Entities.Settings.HotKeyGesture), typeof(HotkeyControl));

        public static readonly DependencyProperty IsAssignableProperty =
            DependencyProperty.Register("IsAssignable", typeof(bool), typeof(HotkeyControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsNullableProperty = DependencyProperty.Register("IsNullable", typeof(bool),
            typeof(HotkeyControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsAssigningProperty = DependencyProperty.Register("IsAssigning",
            typeof(bool), typeof(HotkeyControl));

        /// <summary>
        /// A click counts only when press and release both happen on the same image without leaving
        /// it. For example, pressing the cross, dragging off and releasing does nothing.
        /// </summary>
        private bool _canClickCross;
        private bool _canClickButton;

        public HotkeyControl()
        {
            InitializeComponent();
            RoutedEventHandler loadedHandler = null;
            loadedHandler = (sender, args) =>
            {
                // Removed on first run, so later Loaded events, which fire again if the control
                // re-enters the visual tree, add no further window handlers.
                Loaded -= loadedHandler;

                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    // Joins the shared stop event once the window has rendered and leaves it when
                    // the window unloads, so the static event stops referencing the control.
                    window.ContentRendered += (o, ea) =>
                    {
                        StopAssingAction += StopAssign;
                    };
                    window.Unloaded += (o, ea) =>
                    {
                        StopAssingAction -= StopAssign;
                    };
                }
            };
            Loaded += loadedHandler;
        }

        public Entities.Settings.HotKeyGesture HotKey
        {
            get
            {
                return (Entities.Settings.HotKeyGesture)GetValue(HotKeyProperty);
            }
            set
            {
                SetValue(HotKeyProperty, value);
            }
        }

        public bool IsAssignable
        {
            get
            {
                return (bool)GetValue(IsAssignableProperty);
            }
            set
            {
                SetValue(IsAssignableProperty, value);
            }
        }

        public bool IsNullable
        {
            get
            {
                return (bool)GetValue(IsNullableProperty);
            }
            set
            {
                SetValue(IsNullableProperty, value);
            }
        }

        public bool IsAssigning
        {
            get
            {
                return (bool)GetValue(IsAssigningProperty);
            }
            set
            {
                SetValue(IsAssigningProperty, value);
                // Mirrors the value into the static flag, so IsAnyAssigning reflects whichever
                // control changed last. A SetValue or binding that bypasses this setter leaves it
                // untouched.
                IsAnyAssigning = value;
            }
        }

        public static bool IsAnyAssigning { get; set; } = false;

        public static void StopAnyAssigning()
        {
            // Null sender: each subscribed control's StopAssign ignores it, unhooks its window's
            // PreviewKeyUp and clears IsAssigning.
            StopAssingAction?.Invoke(null, EventArgs.Empty);
        }
        private static event EventHandler StopAssingAction;

        private void ImageCross_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _canClickCross = true;
        }

        private void ImageCross_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_canClickCross)
            {
                StopAnyAssigning();

                HotKey = new Entities.Settings.HotKeyGesture();
                _canClickCross = false;
            }
        }

        private void ImageCross_MouseLeave(object sender, MouseEventArgs e)
        {
            _canClickCross = false;
        }

        private void ImageButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _canClickButton = true;
        }

        private void ImageButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_canClickButton)
            {
                if (IsAssignable)
                {
                    StartAssign();
                }

                _canClickButton = false;
            }
        }

        private void ImageButton_MouseLeave(object sender, MouseEventArgs e)
        {
            _canClickButton = false;
        }

        private void HotkeyControl_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Marked handled so the key does not reach other handlers in the window while a
            // shortcut is captured.
            e.Handled = true;

            // Modifiers come from the keyboard state at key-up, with left or right variants alike.
            // Holding Ctrl and releasing S yields Control with key S.
            ModifierKeys modifier = ModifierKeys.None;
            if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
            {
                modifier |= ModifierKeys.Alt;
            }
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            {
                modifier |= ModifierKeys.Control;
            }
            if (e.KeyboardDevice.IsKeyDown(Key.LeftShift) || e.KeyboardDevice.IsKeyDown(Key.RightShift))
            {
                modifier |= ModifierKeys.Shift;
            }
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey. Alt+F
            // therefore gives F with modifier Alt.
            Key key = e.Key != Key.System ? e.Key : e.SystemKey;

            if (key == Key.Escape)
            {
                StopAssign(sender, EventArgs.Empty);
                return;
            }
            if (DisabledKeys.Contains(key))
            {
                return;
            }

            Entities.Settings.HotKeyGesture gesture = new Entities.Settings.HotKeyGesture(key, modifier);
            // Indexers are skipped because GetValue without index arguments throws on them, and
            // ApplicationSettingsBase exposes one.
            foreach (ApplicationSettingsBase instance in ApplicationSettingsBaseExtension.GetAllSettingsInstances())
            {
                foreach (PropertyInfo propInfo in instance.GetType().GetProperties())
                {
                    if (propInfo.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }
                    Entities.Settings.HotKeyGesture propValue = propInfo.GetValue(instance) as Entities.Settings.HotKeyGesture;
                    if (propValue == null)
                    {
                        continue;
                    }
                    // A clash with another setting is rejected silently and assignment stays
                    // active. A property equal to the current HotKey does not count, so
                    // re-entering the control's own shortcut is accepted.
                    if (propValue == gesture && propValue != HotKey)
                    {
                        return;
                    }
                }
            }

            HotKey = gesture;
            StopAssign(sender, EventArgs.Empty);
        }

        private void StartAssign()
        {
            // This control is itself a subscriber, so its existing PreviewKeyUp handler is removed
            // before being re-added and repeated clicks do not stack handlers.
            StopAnyAssigning();

            Window.GetWindow(this).PreviewKeyUp += HotkeyControl_OnPreviewKeyUp;
            IsAssigning = true;
        }

        /// <summary>
        /// Has the EventHandler signature so it can subscribe to StopAssingAction. Removing a
        /// handler that was never added has no effect.
        /// </summary>
        private void StopAssign(object sender, EventArgs e)
        {
            Window.GetWindow(this).PreviewKeyUp -= HotkeyControl_OnPreviewKeyUp;
            IsAssigning = false;
        }
    }
}
