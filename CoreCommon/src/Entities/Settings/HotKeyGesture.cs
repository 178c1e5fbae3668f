using System.Collections.Generic;
using System.Windows.Input;
using Core.Common.Language;

namespace Core.Common.Entities.Settings
{
    /// <summary>
    /// A key with its modifiers; Key.None means no hotkey. Two gestures are equal when key and
    /// modifiers are.
    /// </summary>
    public class HotKeyGesture
    {
        public HotKeyGesture()
        {
        }

        public HotKeyGesture(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public Key Key { get; set; }

        public ModifierKeys Modifiers { get; set; }

        /// <summary>
        /// The text the hotkey box shows, e.g. "Ctrl + Shift + S".
        /// </summary>
        public override string ToString()
        {
            if (Key == Key.None)
            {
                return LanguageManager.Instance.HotkeyNotSet;
            }
            var parts = new List<string>();
            if (Modifiers.HasFlag(ModifierKeys.Control))
            {
                parts.Add("Ctrl");
            }
            if (Modifiers.HasFlag(ModifierKeys.Alt))
            {
                parts.Add("Alt");
            }
            if (Modifiers.HasFlag(ModifierKeys.Shift))
            {
                parts.Add("Shift");
            }
            if (Modifiers.HasFlag(ModifierKeys.Windows))
            {
                parts.Add("Win");
            }
            parts.Add(Key.ToString());
            return string.Join(" + ", parts);
        }

        public override bool Equals(object obj)
        {
            return obj is HotKeyGesture other && other.Key == Key && other.Modifiers == Modifiers;
        }

        public override int GetHashCode()
        {
            return ((int)Key << 4) ^ (int)Modifiers;
        }

        public static bool operator ==(HotKeyGesture left, HotKeyGesture right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(HotKeyGesture left, HotKeyGesture right)
        {
            return !(left == right);
        }
    }
}
