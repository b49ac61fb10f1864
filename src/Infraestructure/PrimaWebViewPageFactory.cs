/*
 * Creates a PrimaWebViewPage, hides its navigation bar, installs it as the app's main page inside
 * a NavigationPage, and returns it.
 */
using CALDATO.Mobile.AppMaui.Views;
using System.Net.Http;

namespace CALDATO.Mobile.AppMaui.Infraestructure
{
    public static class PrimaWebViewPageFactory
    {
        public static PrimaWebViewPage InstanciarMainPage(string url, string dominio, string versaoMobile, HttpClientHandler httpClientHandler)
        {
            var page = new PrimaWebViewPage(url, dominio, versaoMobile, httpClientHandler);

            //Apple - iOS
            NavigationPage.SetHasNavigationBar(page, false);

            // When no Application is current, the page is still returned but not displayed.
            if (Application.Current != null)
                Application.Current.MainPage = new NavigationPage(page);

            return page;
        }
    }
}
