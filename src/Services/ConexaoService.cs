/*
 * Connects the app to a library's mobile terminal. It asks the portal web service for the terminal
 * of the stored serial number, probes the terminal URL and records the outcome in
 * StatusConexaoCorrente. On success it raises AbrirTerminalMobileEvent with the URL, domain,
 * version and the shared HttpClientHandler, so a subscriber can open the page.
 * VerificaStatusConexao instead checks device connectivity and the portal's /versao endpoint. The
 * same handler is given to CustomConnectivity, which turns auto-redirect on for it.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using CALDATO.Mobile.AppMaui.Helpers;
using CALDATO.Mobile.AppMaui.Infraestructure;
using CALDATO.Mobile.AppMaui.Models;

namespace CALDATO.Mobile.AppMaui.Services
{
    public class ConexaoService
    {
        private readonly CustomConnectivity _customConnectivity;
        private readonly string buildApp;
        private readonly HttpClientHandler _httpClientHandler;

        public ConexaoService(string buildApp, HttpClientHandler httpClientHandler)
        {
            this.buildApp = buildApp;
            _httpClientHandler = httpClientHandler;
            this._customConnectivity = new CustomConnectivity(httpClientHandler);
        }
        
        public delegate void AbrirTerminalMobileEventHandler(string url, string dominio, string versaoMobile, HttpClientHandler httpClientHandler);

        public StatusConexao StatusConexaoCorrente { get; set; }
        
        public event AbrirTerminalMobileEventHandler AbrirTerminalMobileEvent;

        public StatusConexao Conectar()
        {
            StatusConexaoCorrente = ObterConexaoTerminal(out var url, out var dominio, out var versaoMobile);
            if (StatusConexaoCorrente == StatusConexao.ConectadoComSucesso)
            {
                AbrirTerminalMobile(url, dominio, versaoMobile, _httpClientHandler);
            }

            return StatusConexaoCorrente;
        }

        public StatusConexao VerificaStatusConexao()
        {
            if (_customConnectivity.IsConnected)
            {
                // Here the portal is probed rather than a terminal. On success the event fires
                // with empty URL, domain and version, and StatusConexaoCorrente is left as it was.
                if(_customConnectivity.IsReachable(WebServiceMobile.Url + "/versao"))
                {
                    AbrirTerminalMobile(string.Empty, string.Empty, string.Empty, _httpClientHandler);
                    return StatusConexao.ConectadoComSucesso;
                }

                return StatusConexaoCorrente = StatusConexao.ServicoIndisponivel;
            }
            return StatusConexaoCorrente = StatusConexao.SemConexaoInternet;
        }
        
        public ObservableCollection<Biblioteca> ObterBibliotecas(string filtro)
        {
            var webServiceMobile = new WebServiceMobile();
            return webServiceMobile.ObterListaBiblioteca(filtro);
        }

        private StatusConexao ObterConexaoTerminal(out string url, out string dominio, out string versaoMobile)
        {
            url = null;
            dominio = null;
            versaoMobile = null;

            var webService = new WebServiceMobile();
            var terminalBiblioteca = webService.ObterTerminalBiblioteca();
                    
            // A null terminal from a failed portal call and an unreachable terminal both give
            // TerminalMobileInacessivel.
            if (terminalBiblioteca != null && _customConnectivity.IsReachable(terminalBiblioteca.Url))
            {
                // The build identifier is joined with '&' because the terminal URL already carries
                // a query string.
                url = terminalBiblioteca.Url +
                      "&build_app=" + buildApp;
                dominio = terminalBiblioteca.Dominio;
                versaoMobile = terminalBiblioteca.VersaoMobile;
                return StatusConexao.ConectadoComSucesso;
            }
            return StatusConexao.TerminalMobileInacessivel;
        }
        
        private void AbrirTerminalMobile(string url, string dominio, string versaoMobile, HttpClientHandler httpClientHandler)
        {
            // With no subscribers, raising the event does nothing.
            AbrirTerminalMobileEvent?.Invoke(url, dominio, versaoMobile, httpClientHandler);
        }
    }
}
