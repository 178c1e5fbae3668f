/*
 * Runs one upload from checks to result reporting, with state shared across all uploads in static
 * fields. A call first passes a license check and then gates for restricted uploaders, login and
 * connection. It then uploads and optionally shortens the share link. Next it applies the
 * configured clipboard action and optionally opens the link in a browser. It reports through
 * callbacks and notifications. The host must assign GetToken, GetDefaultService and
 * SetDefaultService before the restricted-upload path or the sign-up alert can run. The file-path
 * overload validates the path and hands off to the parameter overload.
 */
using Core.Common.Entities.Settings;
using Core.Common.Language;
using Core.Common.Properties;
using Core.Data;
using Core.Data.Helpers;
using Core.Data.Logger;
using Core.Data.Managers;
using Service.Core;
using Service.Core.Managers;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Core.Common.Managers
{
	public static class UploadManager
	{
		public delegate void AddUploadItemDelegate(string filePath, UploadSuccessResult result);

		/// <summary>
		/// Invoked only for successful uploads whose Url is non-empty.
		/// </summary>
		public static AddUploadItemDelegate AddUploadItem;

		/// <summary>
		/// Set when an upload starts and never cleared, so CancelUpload acts on the most recent
		/// uploader.
		/// </summary>
		public static Uploader CurrentUploader;

		public static bool IsUploading;

		/// <summary>
		/// Called without a null check right before Token is read, so it is expected to fill Token.
		/// </summary>
		public static Action GetToken;

		public static Action GetDefaultService;

		public static Action SetDefaultService;

		/// <summary>
		/// A null or empty value after GetToken leads to the account-creation alert instead of the
		/// upgrade alert.
		/// </summary>
		public static string Token;

		public static string Service;

		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="AggregateException"></exception>
		public static async void Upload(this Uploader uploader, UploadParameters args, Action<UploadSuccessResult> actionOnSuccess = null, Action actionOnFail = null)
		{
			// The method is async void, so callers cannot await it. Every exception lands in the
			// outer catch, which calls actionOnFail, logs and notifies. Argument errors take that
			// route as well.
			try
			{
				if (uploader == null)
				{
					throw new ArgumentNullException("uploader");
				}
				if (args == null)
				{
					throw new ArgumentNullException("args");
				}
				// Awaited first so that IsBanned and IsLimitsEnabled reflect a fresh check. A
				// banned user gets a silent return with no callback.
				await LicenseHelper.CheckUserAsync();
				if (LicenseHelper.IsBanned)
				{
					return;
				}
				if (LicenseHelper.IsLimitsEnabled && uploader.IsRestricted)
				{
					GetToken();
					if (string.IsNullOrEmpty(Token))
					{
						new AlertManager(LanguageManager.Instance.UserCheck_NoAcc, LanguageManager.Instance.UserCheck_NoAccText, LanguageManager.Instance.LoginWindow_CreateAccount, SignUpAction).Show();
					}
					else
					{
						new AlertManager(LanguageManager.Instance.UserCheck_ThirdParty, LanguageManager.Instance.UserCheck_ThirdPartyText, LanguageManager.Instance.FreePlan_Hyperlink, UpgradeAction).Show();
					}
					return;
				}
				if (!uploader.IsAbleToUpload)
				{
					NotificationManager.ShowSimpleText(LanguageManager.Instance.Notify_YouHaveToLogIn);
					WindowsManager.ShowAccountWindow();
					return;
				}

				// A failed connection is reported as bad auth data and sends the user to the
				// account settings.
				if (!await uploader.CheckConnection())
				{
					NotificationManager.ShowSimpleText(LanguageManager.Instance.Notify_CheckAuthData);
					WindowsManager.ShowAccountWindow();
					return;
				}
				try
				{
					CurrentUploader = uploader;
					ProgressBarManager.SetProgress(args.UploadProgressKey, 0.0);
					IsUploading = true;

                    var result = await uploader.UploadFile(args);

					// A cancelled upload only notifies; neither actionOnSuccess nor actionOnFail
					// runs.
					if (result is UploadCanceledResult)
					{
						NotificationManager.ShowSimpleText(LanguageManager.Instance.Notify_FileUploadCancel);
						return;
					}

					// Any result that is neither cancelled nor a success triggers actionOnFail
					// without a notification.
					if (!(result is UploadSuccessResult uploadSuccessResult))
					{
						actionOnFail?.Invoke();
						return;
					}

					var url = uploadSuccessResult.Url;

					var urlShare = uploadSuccessResult.UrlShare;
					// Only the share link is shortened; url keeps the original value for the
					// browser fallback and history check.
					if (!string.IsNullOrEmpty(urlShare) && Settings.Default.IsShortLinks)
					{
						urlShare = await ShortLinkManager.ShortenURL(urlShare);
					}

					// Returns null when nothing was copied, so the success notification may carry
					// no message.
					var message = ProcessActionAfterUpload(urlShare, args.FilePath);

					if (Settings.Default.IsOpenInBrowser)
					{
						try
						{
							// Opens the share link, or url when there is none. A launch failure is
							// logged and does not stop the reporting below.
							Process.Start(string.IsNullOrEmpty(urlShare) ? url : urlShare);
						}
						catch (Exception e)
						{
							LogManager.WriteExceptionToLog(e);
						}
					}

					// History entry depends on url, but actionOnSuccess below runs even when url
					// is empty.
					if (!string.IsNullOrEmpty(url))
					{
						AddUploadItem?.Invoke(args.FilePath, uploadSuccessResult);
					}
					actionOnSuccess?.Invoke(uploadSuccessResult);

					if (!string.IsNullOrEmpty(urlShare))
					{
						NotificationManager.ShowUploadResult(LanguageManager.Instance.Notify_FileUploadSuccess, message, 3000, urlShare);
					}
					else
					{
						NotificationManager.ShowSimpleText(LanguageManager.Instance.Notify_FileUploadSuccess, message);
					}
				}
				finally
				{
					// Runs on every exit from the inner block, including the cancel and failure
					// returns, so the progress bar never stays visible.
					ProgressBarManager.HideProgress(args.UploadProgressKey);
					IsUploading = false;
				}
			}
			catch (Exception ex)
			{
				actionOnFail?.Invoke();
				LogManager.WriteExceptionToLog(ex);
				NotificationManager.ShowSimpleText(LanguageManager.Instance.Notify_FileUploadFail + ".\r\n" + ex.Message);
				IsUploading = false;
			}
		}

		public static void CancelUpload()
		{
			CurrentUploader.CancelUploadFile();
		}

		private static string ProcessActionAfterUpload(string urlShare, string filePath)
		{
			// Copy-page and copy-image settings share one branch that copies the share link as
			// text. Idle gives null, and an unlisted value throws into Upload's outer catch.
			switch (Settings.Default.ActionAfterUpload)
			{
				case ActionAfterUpload.CopyUrlPage:
				case ActionAfterUpload.CopyUrlImage:
					if (!string.IsNullOrEmpty(urlShare))
					{
						var isCopied = ClipboardHelper.SetText(urlShare);
						if (isCopied)
						{
							return LanguageManager.Instance.Notify_LinkCopied;
						}
						return null;
					}
					return null;
				case ActionAfterUpload.CopyImage:
					if (ClipboardHelper.SetImage(filePath))
					{
						return LanguageManager.Instance.Notify_ImageCopiedToTheClipboard;
					}
					return null;
				default:
					throw new ArgumentOutOfRangeException(nameof(Settings.Default.ActionAfterUpload));

				case ActionAfterUpload.Idle:
					return null;
			}
		}

		/// <exception cref="ArgumentNullException"></exception>
		public static void Upload(this Uploader uploader, string filePath, Action<UploadSuccessResult> actionOnSuccess = null, Action actionOnFail = null)
		{
			// Only validation errors are caught here, and they are just logged. The async Upload
			// call returns at its first await, so its own failures are handled inside it.
			try
			{
				if (string.IsNullOrEmpty(filePath))
				{
					throw new ArgumentNullException(nameof(filePath));
				}
				if (!File.Exists(filePath))
				{
					throw new FileNotFoundException("invalid file path", filePath);
				}
				UploadParameters args = new UploadParameters(filePath);
				uploader.Upload(args, actionOnSuccess, actionOnFail);
			}
			catch (Exception ex)
			{
				LogManager.WriteExceptionToLog(ex);
			}
		}

		private static void UpgradeAction(object sender, RoutedEventArgs e)
		{
			Process.Start("https://garsatra.com/pay");
		}

		/// <summary>
		/// Switches the default service to a fixed name, shows the account window, then restores
		/// the previous service. The restore runs as soon as ShowAccountWindow returns.
		/// </summary>
		private static void SignUpAction(object sender, RoutedEventArgs e)
		{
			GetDefaultService();
			var previousService = Service;
			ResetToGarsatra();
			WindowsManager.ShowAccountWindow();
			Service = previousService;
			SetDefaultService();
		}
		private static void ResetToGarsatra()
		{
			Service = "GarsatraUploader";
			SetDefaultService();
		}
	}
}
