/*
 * A WebView that shows the site under a given domain and intercepts its navigations, deciding from
 * each URL whether to let it load or handle it natively. Links can trigger a file download, open
 * in the external browser, or open a barcode scanner whose result is written back into the page.
 * On the first completed navigation it replays single sign-on from the user stored on the device.
 * Login-return URLs are mapped to a user that is saved, and logout URLs clear that user. In both
 * cases the push token is registered or unregistered with the server, using the same
 * HttpClientHandler as the file-name request.
 */
using CALDATO.Mobile.AppMaui.Mapeadores;
using CALDATO.Mobile.AppMaui.Models;
using CALDATO.Mobile.AppMaui.Services;
using CALDATO.Mobile.AppMaui.Views;
using CALDATO.Mobile.AppMaui.Helpers;
using System;
using System.Net.Http;
using System.Linq;

namespace CALDATO.Mobile.AppMaui.Infraestructure
{
    public class PrimaWebView : WebView
    {
        /// <summary>
        /// Prefix that decides which URLs count as same-domain, and the base for the file-name and
        /// token service URLs.
        /// </summary>
        private readonly string _dominio;
        private readonly string _versaoMobile;
        /// <summary>
        /// Stays true until the first Navigated event, so single sign-on runs once per instance.
        /// </summary>
        private bool _primeiroAcesso;
        /// <summary>
        /// Reset as soon as PushAsync returns, so it blocks a second scanner page only while the
        /// push is in progress.
        /// </summary>
        private bool _cameraPageAberta;
        private readonly HttpClientHandler _httpClientHandler;

        public PrimaWebView(string url, string dominio, string versaoMobile, HttpClientHandler httpClientHandler)
        {
            _httpClientHandler = httpClientHandler;

            Source = url;
            VerticalOptions = new LayoutOptions(Microsoft.Maui.Controls.LayoutAlignment.Fill, true);
            HorizontalOptions = new LayoutOptions(Microsoft.Maui.Controls.LayoutAlignment.Fill, true);
            _dominio = dominio;
            _versaoMobile = versaoMobile;
            Navigating += OnWebViewNavigating;
            Navigated += OnWebViewNavigated;
            _primeiroAcesso = true;
            _cameraPageAberta = false;
        }

        private void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Returns after single sign-on, so a first URL containing "logout" is not treated as a
            // logoff.
            if (_primeiroAcesso)
            {
                this.SingleSignOn();
                _primeiroAcesso = false;
                return;
            }

            // This Contains is case-sensitive, unlike the classification in ObterAcaoLink, which
            // lowercases the URL first.
            if (e.Url.Contains("logout"))
                this.EfetuouLogoff();

        }

        private void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Null means no special handling, and the WebView navigates normally.
            TipoAcaoLink? acao = ObterAcaoLink(_dominio, e.Url);

            if (!acao.HasValue)
                return;

            switch (acao.Value)
            {
                case TipoAcaoLink.BaixarArquivo:
                    DownloadArquivo(e.Url);
                    e.Cancel = true;
                    break;
                case TipoAcaoLink.VisualizadorPdf:
                case TipoAcaoLink.AbrirLinkExterno:
                    AbrirLinkNavegadorExterno(e.Url);
                    e.Cancel = true;
                    break;
                case TipoAcaoLink.LerCodigoBarras:
                    this.LerCodigoBarras();
                    e.Cancel = true;
                    break;
                // Login and logout returns are not cancelled, so the page still loads while the
                // user data is updated.
                case TipoAcaoLink.RetornarDoLogin:
                    this.ProcessaRetornoLogin(e.Url);
                    break;
                case TipoAcaoLink.RetornarDoLogout:
                    this.EfetuouLogoff();
                    break;
            }
        }

        private void ProcessaRetornoLogin(string url)
        {
            var mapeador = new UsuarioMapeador();
            // A null result means the URL carried no usable user, so nothing is stored or
            // registered.
            var usuario = mapeador.Map(url);

            if (usuario is null)
                return;

            this.EfetuouLogin(usuario);
        }

        private static bool LinkMesmoDominio(string dominio, string url)
        {
            if (string.IsNullOrWhiteSpace(url) || !url.StartsWith(dominio, StringComparison.OrdinalIgnoreCase))
                return false;

            // An empty domain matches every URL; an exact match, or a domain already ending in
            // '/', needs no boundary check.
            if (dominio.Length == 0 || url.Length == dominio.Length || dominio.EndsWith("/"))
                return true;

            char proximo = url[dominio.Length];
            return proximo == '/' || proximo == '?' || proximo == '#';
        }

        private static void AbrirLinkNavegadorExterno(string url)
        {
            var uri = new Uri(url);
            Launcher.OpenAsync(uri);
        }

        private static TipoAcaoLink? ObterAcaoLink(string dominio, string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;

            // Only this lowered copy is used for classification; the handlers still receive the
            // original e.Url.
            url = url.ToLower();

            if (!LinkMesmoDominio(dominio, url))
            {
                // A URL outside the domain is a scanner request if it has this prefix; any other
                // goes to the external browser.
                if (url.StartsWith("http://barcodescanner"))
                    return TipoAcaoLink.LerCodigoBarras;
                else
                    return TipoAcaoLink.AbrirLinkExterno;
            }

            // The first matching flag wins, e.g. "?x=1&downloadapp=1&visualizarpdf=1" gives
            // BaixarArquivo. Each flag needs a leading '&', so a flag placed as the first query
            // parameter is not detected.
            if (url.Contains("&downloadapp=1"))
                return TipoAcaoLink.BaixarArquivo;

            if (url.Contains("&visualizarpdf=1"))
                return TipoAcaoLink.VisualizadorPdf;

            if (url.Contains("&abreexternamente=1"))
                return TipoAcaoLink.AbrirLinkExterno;

            // Only non-hash-route URLs count as a login return; logout is recognised either by
            // retorno_login=0 or by "logout" inside a hash route.
            if (url.Contains("&retorno_login=1") && !url.Contains("#/"))
                return TipoAcaoLink.RetornarDoLogin;

            if (url.Contains("&retorno_login=0") ||
                (url.Contains("logout") && url.Contains("#/")))
                return TipoAcaoLink.RetornarDoLogout;

            return null;
        }

        private async void LerCodigoBarras()
        {
            if (this._cameraPageAberta)
                return;

            this._cameraPageAberta = true;

            var barCodeReaderPage = new BarCodeReaderPage();

            // When a code is read, it is sent to the page and then the scanner page is popped.
            barCodeReaderPage.BarcodeDetectedEvent += async (s, codigoBarras) =>
            {
                this.PreencherCodigoBarras(codigoBarras);
                await this.Navigation.PopAsync();
            };

            await this.Navigation.PushAsync(barCodeReaderPage);
            this._cameraPageAberta = false;
        }
        private async void PreencherCodigoBarras(string codigo)
        {
            if (string.IsNullOrWhiteSpace(codigo))
                return;

            // The code is wrapped in a single-quoted JavaScript literal, so escaping stops a quote
            // or newline in the code from ending the literal.
            await this.EvaluateJavaScriptAsync($"preencherCodigoBarras('{EscaparJavaScript(codigo)}')");
        }

        /// <summary>
        /// Backslashes are escaped first, so those added by later replaces are not doubled, e.g.
        /// a'b becomes a\'b; a null input returns null.
        /// </summary>
        private static string EscaparJavaScript(string valor) =>
            valor?.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");


        /// <summary>
        /// On platforms other than iOS and Android nothing happens, while the navigation stays
        /// cancelled by the caller.
        /// </summary>
        private void DownloadArquivo(string url)
        {
            //iOS não suporta multiplos downloads com o mesmo nome
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                AbrirLinkNavegadorExterno(url);
                return;
            }

            //Apenas Android
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Android first asks the server for the file name, then hands the URL and name to
                // the platform download service.
                var downloadArquivo = DependencyService.Get<IDownloadArquivo>();

                bool obteveNomeArquivo = ObterNomeArquivo(url, out string nomeArquivo);

                if (!obteveNomeArquivo)
                    return;

                downloadArquivo.Download(url, nomeArquivo);            
            }
        }

        /// <summary>
        /// Any exception from the request (timeout, non-success status) becomes false with a null
        /// name; the URL formatting runs outside the try.
        /// </summary>
        private bool ObterNomeArquivo(string url, out string nomeArquivo)
        {
            string urlRequisicaoNomeArquivo = FormatarUrlRequisicaoNomeArquivo(url);

            try
            {
                nomeArquivo = RequisitarNomeArquivo(urlRequisicaoNomeArquivo);

                return true;
            }
            catch (Exception)
            {
                nomeArquivo = null;
                return false;
            }
        }
        private string FormatarUrlRequisicaoNomeArquivo(string url)
        {
            var dicionario = HttpUtility.ParseQueryString(new Uri(url));
            return $"{_dominio}/mobile/nomearquivo.{_versaoMobile}?codigo={dicionario["codigo"]}";
        }

        private string RequisitarNomeArquivo(string url)
        {
            // A new client is created per call over the shared handler. The call blocks for up to
            // 10 seconds, and the trimmed response body is used as the file name.
            var httpClient = new HttpClient(_httpClientHandler);

            httpClient.Timeout = new TimeSpan(0, 0, 10);

            return httpClient
                    .GetAsync(url)
                    .Result
                    .EnsureSuccessStatusCode()
                    .Content
                    .ReadAsStringAsync()
                    .Result
                    .Trim();
        }

        public void SingleSignOn()
        {
            var usuario = DependencyService.Get<IDadosDevice>().GetAppUsuario();

            if (usuario is not null)
            {
                // The call is not awaited; it passes the stored identification, password and
                // external flag to the page's autenticarSingleSignon.
                _ = this.EvaluateJavaScriptAsync($"autenticarSingleSignon('{EscaparJavaScript(usuario.Identificacao)}', '{EscaparJavaScript(usuario.Senha)}', ' {usuario.Externo} ')");

                this.RegistrarToken(usuario);
            }
        }


        private void RegistrarToken(Usuario usuario)
        {
            // Both the current and the last stored token are passed to the service; without a
            // current token nothing is sent.
            var novoTokenDispositivo = CustomSettings.DeviceToken;
            var ultimoTokenDispositivo = CustomSettings.LastDeviceToken;

            if (string.IsNullOrWhiteSpace(novoTokenDispositivo))
                return;

            // Any platform that is not Android is reported as iOS.
            var dispositivoTipo = DeviceInfo.Platform == DevicePlatform.Android
                        ? DeviceType.Android
                        : DeviceType.iOS;


            var gerenciaTokenService = new GerenciaTokenService(_dominio, _versaoMobile, _httpClientHandler);
            gerenciaTokenService.RegistrarToken(usuario.Codigo, dispositivoTipo, novoTokenDispositivo, ultimoTokenDispositivo);
        }

        private void DesregistrarToken()
        {
            var dispositivoToken = CustomSettings.DeviceToken;

            if (string.IsNullOrWhiteSpace(dispositivoToken))
                return;

            var gerenciaTokenService = new GerenciaTokenService(_dominio, _versaoMobile, _httpClientHandler);
            gerenciaTokenService.DesregistrarToken(dispositivoToken);
        }


        private void EfetuouLogin(Usuario usuario)
        {
            // Saving the user lets SingleSignOn on a later WebView instance find it.
            DependencyService.Get<IDadosDevice>().GravarAppUsuario(usuario);

            this.RegistrarToken(usuario);
        }

        private void EfetuouLogoff()
        {
            // Removing the user leaves SingleSignOn nothing to send; only the current device token
            // is unregistered.
            DependencyService.Get<IDadosDevice>().RemoveAppUsuario();

            this.DesregistrarToken();
        }
    }
}
