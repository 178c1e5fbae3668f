/*
 * Opens the application's secondary windows through one static entry point. Each public Show
 * method queues a private TryShow method on the main thread via the data-layer
 * ExecuteInMainThread. The TryShow methods call window handlers that the host must assign before
 * use. The feedback, hotkey and account requests all open the settings window and then switch it
 * to a section through ISettingsWindow. Methods taking an owner store it on the shared handler
 * before queuing, so the owner is read when the window is actually shown.
 */
using Core.Common.UI;
using Core.Data;

using System;
using System.Windows;

namespace Core.Common.Managers
{
	public static class WindowsManager
	{
		public static WindowHandler SettingsHandler;

		public static WindowHandler AboutHandler;

		public static WindowHandler InstalledAppsHandler;

		public static WindowHandler ProxyHandler;

		public static WindowHandler SetAccountFormHandler;

		public static WindowHandler WhatsNewHandler;

		public static WindowHandler SystemsRequirements;

		/// <summary>
		/// Unlike the handlers, this is invoked null-safely, so an unassigned value makes the
		/// hotkey map request do nothing.
		/// </summary>
		public static Action ShowHotKeyMap;

		public static void ShowSettingsWindow()
		{
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowSettingsWindow);
		}

		public static void ShowFeedbackWindow()
		{
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowFeedbackWindow);
		}

		public static void ShowHotkeyWindow()
		{
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowHotkeyWindow);
		}

		public static void ShowAccountWindow()
		{
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowAccountWindow);
		}
		
		public static void ShowSetAccountForm()
		{
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowSetAccountForm);
		}

		public static void ShowAboutWindow(Window owner = null)
		{
			// A null owner is stored too, clearing any owner left from an earlier call.
			AboutHandler.SetOwner = owner;
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowAboutWindow);
		}

		public static void ShowHotkeyMapWindow()
		{
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowHotkeyMapWindow);
		}

		public static void ShowAddingExternalAppWindow(Window owner = null)
		{
			InstalledAppsHandler.SetOwner = owner;
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowExternalAppWindow);
		}
		
		public static void ShowWhatsNewWindow()
		{
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowWhatsNewWindow);
		}

		public static void ShowSystemsRequrementsWindow(Window owner)
		{
			SystemsRequirements.SetOwner = owner;
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowSystemsRequrementsWindow);
		}

		private static void TryShowSettingsWindow()
		{
			// The handler's return value is discarded; the window is shown without waiting for it.
			_ = SettingsHandler.ShowWindow();
		}

		private static void TryShowFeedbackWindow()
		{
			// The as-cast with ?. means a settings window not implementing ISettingsWindow still
			// opens, just without switching section.
			_ = SettingsHandler.ShowWindow(window => (window as ISettingsWindow)?.SetFeedbackFromOutside());
		}

		private static void TryShowHotkeyWindow()
		{
			_ = SettingsHandler.ShowWindow(window => (window as ISettingsWindow)?.SetHotkeyFromOutside());
		}

		private static void TryShowAccountWindow()
		{
			_ = SettingsHandler.ShowWindow(window => (window as ISettingsWindow)?.SetAccountFromOutside());
		}

		private static void TryShowSetAccountForm()
		{
			// The only request using ShowDialogWindow rather than ShowWindow.
			_ = SetAccountFormHandler.ShowDialogWindow();
		}

		private static void TryShowAboutWindow()
		{
			_ = AboutHandler.ShowWindow();
		}

		private static void TryShowHotkeyMapWindow()
		{
			ShowHotKeyMap?.Invoke();
		}

		private static void TryShowExternalAppWindow()
		{
			_ = InstalledAppsHandler.ShowWindow();
		}

		private static void TryShowWhatsNewWindow()
		{
			_ = WhatsNewHandler.ShowWindow();
		}

		private static void TryShowSystemsRequrementsWindow()
		{
			_ = SystemsRequirements.ShowWindow();
		}
		public static void ShowProxySettingsWindow(Window owner = null)
		{
			ProxyHandler.SetOwner = owner;
			Data.Managers.WindowsManager.ExecuteInMainThread(TryShowProxySettingsWindow);
		}

		private static void TryShowProxySettingsWindow()
		{
			_ = ProxyHandler.ShowWindow();
		}
	}
}
