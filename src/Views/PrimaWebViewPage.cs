using System.Net.Http;
using CALDATO.Mobile.AppMaui.Infraestructure;

namespace CALDATO.Mobile.AppMaui.Views;

public class PrimaWebViewPage : ContentPage
{
    private readonly PrimaWebView primaWebView;
    
    public PrimaWebViewPage(string url, string dominio, string versaoMobile, HttpClientHandler httpClientHandler)
    {
        primaWebView = new PrimaWebView(url, dominio, versaoMobile, httpClientHandler);
        //Definindo padding para o WebView para que o iOS não sobreponha o conteúdo do WebView com a barra estática
        Padding = new Thickness(0, DeviceInfo.Platform == DevicePlatform.iOS ? 20 : 0, 0, 0); //hack para iOS
        
        Content = primaWebView;
    }
    
    protected override bool OnBackButtonPressed()
    {
        // Back first walks the web view's history; only when it has none does the default handling
        // run.
        if (primaWebView.CanGoBack)
        {
            primaWebView.GoBack();
            // Returning true marks the back press as handled, so the page stays open.
            return true;
        }

        return base.OnBackButtonPressed();
    }
    
    public void SingleSignOn()
    {
        primaWebView.SingleSignOn();
    }
}
