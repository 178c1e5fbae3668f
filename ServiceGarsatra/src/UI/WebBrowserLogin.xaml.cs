/*
 * A WPF window that hosts a WebBrowser for any ILoginService. The constructor titles the window
 * with the service's name and forwards the browser's Navigated, Navigating and Loaded events to
 * that service. Its own handlers silence script errors after each navigation. When a page finishes
 * loading, they size the window to the page's scroll size, adjusted for DPI scale, and center it
 * on the primary screen.
 */
using System;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Core.Data.Helpers;
using Service.Garsatra.Interfaces;

namespace Service.Garsatra.UI
{
    public partial class WebBrowserLogin : Window
    {
        public WebBrowserLogin(ILoginService loginService)
        {
            InitializeComponent();

            Title = loginService.ServiceName;

            // WebBrowser is created by InitializeComponent, so these subscriptions must come after
            // it.
            WebBrowser.Navigated += loginService.Navigated;
            WebBrowser.Navigating += loginService.Navigating;
            WebBrowser.Loaded += loginService.Loaded;
        }

        private void WebBrowser_OnNavigated(object sender, NavigationEventArgs e)
        {
            HideScriptErrors(WebBrowser, true);
        }

        private void WebBrowser_OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            // Body is DBNull when the loaded document has no body; the window then keeps its
            // current size and position.
            dynamic body = ((dynamic)WebBrowser.Document).Body;

            if (!(body is DBNull))
            {
                // Divides by the DPI scale; for example, a scroll width of 1200 at scale 1.5 gives
                // a width of 800.
                Width = body.parentElement.scrollWidth / DpiHelper.CurrentScale.Width;
                Height = body.parentElement.scrollHeight / DpiHelper.CurrentScale.Height;
                
                WebBrowser.Width = Width;
                WebBrowser.Height = Height;

                var screenHeight = SystemParameters.PrimaryScreenHeight;
                // Centers vertically; for example, a screen height of 1080 and a window height of
                // 600 give Top = 240.
                Top = (screenHeight - Height) / 2;

                var screenWidth = SystemParameters.PrimaryScreenWidth;
                Left = (screenWidth - Width) / 2;
            }
        }

        private static void HideScriptErrors(WebBrowser browser, bool hide)
        {
            // Reads the WebBrowser's private COM object through reflection and sets its Silent
            // property to hide script error dialogs. If the field or its value is absent, it
            // returns without changing anything.
            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
                return;

            var objComWebBrowser = fiComWebBrowser.GetValue(browser);
            if (objComWebBrowser == null)
                return;

            // ReSharper disable once PossibleNullReferenceException
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }
    }
}
