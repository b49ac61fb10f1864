/*
 * Enables JavaScript and script-opened windows on Android WebViews. With multiple-window support
 * off, those requests load in the current view.
 */
using Microsoft.Maui.Handlers;

namespace CALDATO.Mobile.AppMaui
{
    public class WebViewHandler_Android : WebViewHandler
    {
        protected override void ConnectHandler(Android.Webkit.WebView platformView)
        {
            platformView.Settings.SetSupportMultipleWindows(false);
            platformView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            platformView.Settings.JavaScriptEnabled = true;

            base.ConnectHandler(platformView);
        }
    }
}
