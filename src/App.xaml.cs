/*
 * Chooses the first page at startup from the connection state. A failed status check or a failed
 * connection shows FalhaConexaoPage, and a zero NumeroSerie shows InstituicaoPage. Otherwise App
 * listens to the service's AbrirTerminalMobileEvent, keeps the page that PrimaWebViewPageFactory
 * builds from it, and asks that page to sign on again whenever the app resumes.
 */
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using CALDATO.Mobile.AppMaui;
using CALDATO.Mobile.AppMaui.Helpers;
using CALDATO.Mobile.AppMaui.Infraestructure;
using CALDATO.Mobile.AppMaui.Services;
using CALDATO.Mobile.AppMaui.Views;
namespace CALDATO.Mobile.AppMaui;
public class App : Application
{
    private PrimaWebViewPage? primaWebViewPage;
    const string BUILD = "2";
    public App(HttpClientHandler httpClientHandler)
    {
        ConexaoService conexaoService = new ConexaoService(BUILD, httpClientHandler);
        if (conexaoService.VerificaStatusConexao() != Models.StatusConexao.ConectadoComSucesso)
        {
            conexaoService.AbrirTerminalMobileEvent -= AbrirTerminalMobile;
            MainPage = new FalhaConexaoPage(conexaoService);
            return;
        }

        if (CustomSettings.NumeroSerie == 0)
        {
            MainPage = new InstituicaoPage(conexaoService);
        }
        else
        {
            // Subscribed before Conectar so that a terminal page created during the connection is
            // captured for OnResume.
            conexaoService.AbrirTerminalMobileEvent += AbrirTerminalMobile;
            if (conexaoService.Conectar() != Models.StatusConexao.ConectadoComSucesso)
            {
                // Detached so that only the failure page, which subscribes itself, reacts to a
                // later successful retry.
                conexaoService.AbrirTerminalMobileEvent -= AbrirTerminalMobile;
                MainPage = new FalhaConexaoPage(conexaoService);
            }
        }
    }
    protected override void OnStart()
    {
    }
    private void AbrirTerminalMobile(string url, string dominio, string versaoMobile, HttpClientHandler httpClientHandler)
    {
        primaWebViewPage = PrimaWebViewPageFactory.InstanciarMainPage(url, dominio, versaoMobile, httpClientHandler);
    }
    protected override void OnResume()
    {
        // Null until AbrirTerminalMobile has run, so a resume before then does nothing.
        primaWebViewPage?.SingleSignOn();
    }
}
