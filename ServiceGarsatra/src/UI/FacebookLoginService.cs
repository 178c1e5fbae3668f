/*
 * Runs Facebook login in an embedded WPF WebBrowser whose events WebBrowserLogin forwards here. On
 * Loaded it hooks window destruction, expires the Facebook c_user cookie, fetches a state value
 * from the server and opens the Facebook OAuth page with it. Navigated reads each page's query
 * string. A code plus state pair closes the window and is exchanged through FacebookLoginRequest,
 * whose response goes to LoginManager. An error parameter just closes the window. Navigating hands
 * the r.php page to the system browser instead of showing it.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using Core.Data.Logger;
using Service.Garsatra.Managers;
using Service.Garsatra.API.Login.Facebook;
using Core.Data.Helpers;
using Service.Garsatra.Interfaces;
using System.Web;

namespace Service.Garsatra.UI
{
    public sealed class FacebookLoginService : ILoginService
    {
        /// <summary>
        /// The Win32 message sent while a window's non-client area is being destroyed.
        /// </summary>
        private const int WM_NCDESTROY = 0x0082;

        public string ServiceName => "Log in to Facebook";

        public void Navigated(object sender, NavigationEventArgs e)
        {
            var wb = sender as WebBrowser;
            if (wb == null)
                throw new ArgumentNullException("browser");

            var collection = System.Web.HttpUtility.ParseQueryString(e.Uri.Query);

            // Both values are needed for the exchange; a query with only one of them leaves the
            // window open.
            if ((collection["code"] != null) && (collection["state"] != null))
            {
                Window.GetWindow(wb)?.Close();
                TryAuthorizeFacebook(collection);
            }
            else if (collection.Get("error") != null)
            {
               Window.GetWindow(wb)?.Close();
            }
        }


        public void Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Cancels the in-window navigation, closes the login window and opens the same address
            // in the system's default handler.
            if (e.Uri.LocalPath == "/r.php")
            {
                e.Cancel = true;
                Window.GetWindow(sender as WebBrowser)?.Close();
                Process.Start(e.Uri.AbsoluteUri);
            }
        }

        public async void Loaded(object sender, RoutedEventArgs e)
        {
            var browser = sender as WebBrowser;
            if (browser == null)
                throw new ArgumentNullException(nameof(browser));
            // When the browser's native window receives WM_NCDESTROY, the hosting WPF window is
            // closed too; the message is never marked handled.
            browser.MessageHook += (IntPtr hwnd, int msg, IntPtr param, IntPtr lParam, ref bool handled) =>
            {
                if (msg == WM_NCDESTROY)
                {
                    Window.GetWindow(browser)?.Close();
                }

                return IntPtr.Zero;
            };
            DeleteFacebookCookie();
            var result = await new GenerateStateRequest().Post();
            var response = result as GenerateStateResponse;
            // The state is URL-encoded into the "{0}" placeholder at the end of
            // GarsatraConstants.FacebookLoginRequest.
            string url = string.Format(GarsatraConstants.FacebookLoginRequest, UrlHelper.Encode(response?.State));
            browser.Navigate(url);
        }

        static void DeleteFacebookCookie()
        {
            var cookie = "c_user=; expires={0:R}; path=/; domain=.facebook.com";
            // Sets the expiry one day in the past, in RFC 1123 form, so the embedded browser drops
            // the c_user cookie.
            cookie = string.Format(cookie, DateTime.UtcNow.AddDays(-1).ToString("R"));
            Application.SetCookie(new Uri("https://www.facebook.com"), cookie);
        }

        /// <summary>
        /// async void, so callers cannot observe failures; any exception from the exchange or from
        /// LoginManager is only logged.
        /// </summary>
        private static async void TryAuthorizeFacebook(NameValueCollection collection)
        {
            try
            {
                var state = collection.Get("state");
                var code = collection.Get("code");
                LoginManager.ProcessResponse(await new FacebookLoginRequest(state, code).Post());
            }
            catch (Exception e)
            {
                LogManager.WriteExceptionToLog(e);
            }
        }        
    }
}
