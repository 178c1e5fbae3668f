/*
 * Lets other code switch a settings window to its feedback, account or hotkey section.
 */
namespace Core.Common.UI
{
    public interface ISettingsWindow
    {
        void SetFeedbackFromOutside();
        void SetAccountFromOutside();
        void SetHotkeyFromOutside();
    }
}
