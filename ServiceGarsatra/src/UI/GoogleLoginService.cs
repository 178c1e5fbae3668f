using System;
using System.Collections.Specialized;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Core.Data.Helpers;
using Core.Data.Logger;
using Service.Garsatra.API.Login.Google;
using Service.Garsatra.Interfaces;
using Service.Garsatra.Managers;

namespace Service.Garsatra.UI
{
    /// <summary>
    /// Drives Google sign-in through the embedded browser: opens Google's consent page with a state
    /// from the API, takes the code from the redirect and closes the hosting window once the flow
    /// ends.
    /// </summary>
    public sealed class GoogleLoginService : ILoginService
    {
        public string ServiceName => "Log in to Google";

        public void Navigated(object sender, NavigationEventArgs e)
        {
            var wb = sender as WebBrowser;
            if (wb == null)
                throw new ArgumentNullException("browser");

            // The redirect carries code and state on success, or error when the user declines.
            var collection = HttpUtility.ParseQueryString(e.Uri.Query);

            if ((collection["code"] != null) && (collection["state"] != null))
            {
                Window.GetWindow(wb)?.Close();
                TryAuthorizeGoogle(collection);
            }
            else if (collection.Get("error") != null)
            {
                Window.GetWindow(wb)?.Close();
            }
        }

        public void Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }

        public async void Loaded(object sender, RoutedEventArgs e)
        {
            var browser = sender as WebBrowser;
            if (browser == null)
                throw new ArgumentNullException(nameof(browser));
            try
            {
                var response = await new GenerateStateRequest().Post() as GenerateStateResponse;
                // Without a state the page still opens, and Google's answer then fails to sign in.
                browser.Navigate(string.Format(GarsatraConstants.GoogleLoginRequest, UrlHelper.Encode(response?.State)));
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog(ex);
            }
        }

        /// <summary>
        /// async void, so exceptions are caught and logged here.
        /// </summary>
        private static async void TryAuthorizeGoogle(NameValueCollection collection)
        {
            try
            {
                var state = collection.Get("state");
                var code = collection.Get("code");
                LoginManager.ProcessResponse(await new GoogleLoginRequest(state, code).Post());
            }
            catch (Exception e)
            {
                LogManager.WriteExceptionToLog(e);
            }
        }
    }
}
