/*
 * Shows the connection failure screen: a logo, a message that matches the service's current
 * status, and a retry button. A retry hides the button and runs the status check and connection on
 * a background thread. If either fails, it shows the button again with a fresh message. Leaving
 * the screen is driven by the service's AbrirTerminalMobileEvent, which opens InstituicaoPage when
 * NumeroSerie is zero and otherwise builds the terminal page through PrimaWebViewPageFactory.
 */
using CALDATO.Mobile.AppMaui.Helpers;
using CALDATO.Mobile.AppMaui.Infraestructure;
using CALDATO.Mobile.AppMaui.Models;
using CALDATO.Mobile.AppMaui.Services;

namespace CALDATO.Mobile.AppMaui.Views
{
    public class FalhaConexaoPage : ContentPage
    {
        private readonly Button botaoTentarNovamente;
        private readonly Label mensagemConexao;
        private readonly ConexaoService conexaoService;

        private const string CONECTANDO = "Conectando...";
        private Color azulPadrao;
        public FalhaConexaoPage(ConexaoService conexaoService)
        {
            // Parsed as a hex RGB string. The same blue colours the message text and the button
            // background, so it must be set before either is created.
            azulPadrao = Color.FromArgb("185281");

            this.conexaoService = conexaoService;
            // Subscribed in the constructor so that a connection made by a retry can move the app
            // on from this page.
            conexaoService.AbrirTerminalMobileEvent += AbrirTerminalMobile;
            BackgroundColor = Colors.White;

            var logo = CriarLogo();

            var mensagemFalhaConexao = ObterMensagemFalhaConexao(conexaoService.StatusConexaoCorrente);
            mensagemConexao = CriarMensagemConexao(mensagemFalhaConexao);

            botaoTentarNovamente = CriarBotaoTentarNovamente();

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 100,
                Children =
                {
                    new StackLayout
                    {
                        Spacing = 30,
                        Children = {logo, mensagemConexao}
                    },
                    botaoTentarNovamente
                }
            };

            Content = layout;
        }

        /// <summary>
        /// Maps the status to a user message; for example, SemConexaoInternet gives the no-internet
        /// text. Any status not listed, ConectadoComSucesso included, falls to the generic server
        /// message.
        /// </summary>
        private string ObterMensagemFalhaConexao(StatusConexao statusConexao)
        {
            switch (statusConexao)
            {
                case StatusConexao.SemConexaoInternet:
                    return "Sem conexão com a internet.";
                case StatusConexao.ServicoIndisponivel:
                    return "Não foi possível se conectar ao servidor.\nVerifique sua conexão com a internet.";
                default:
                    return "Não foi possível se conectar ao servidor.";
            }
        }

        private Image CriarLogo()
        {
            var logo = new Image
            {
                Source = ImageSource.FromResource("CALDATO.Mobile.App.Images.logo.png")
            };

            return logo;
        }

        private Label CriarMensagemConexao(string mensagem)
        {
            var mensagemConexao = new Label
            {
                Text = mensagem,
                TextColor = azulPadrao,
                FontSize = 24,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            return mensagemConexao;
        }

        private Button CriarBotaoTentarNovamente()
        {
            var botao = new Button
            {
                Text = "Tentar novamente",
                VerticalOptions = new LayoutOptions(LayoutAlignment.End, true),
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = azulPadrao,
                TextColor = Colors.White,
                WidthRequest = 200
            };

            botao.Clicked += OnTentarNovamenteClicked;

            return botao;
        }

        /// <summary>
        /// Runs on a worker thread from the retry handler. Conectar is tried only after the status
        /// check succeeds, and the result is true only when it reports ConectadoComSucesso.
        /// </summary>
        private bool Reconectar()
        {
            if (conexaoService.VerificaStatusConexao() != StatusConexao.ConectadoComSucesso)
                return false;

            var statusConexao = conexaoService.Conectar();

            return statusConexao == StatusConexao.ConectadoComSucesso;
        }

        private void AbrirTerminalMobile(
            string url,
            string dominio,
            string versaoMobile,
            HttpClientHandler httpClientHandler)
        {
            // With a serial number set, an event without a URL is ignored and the subscription is
            // kept, so a later event can still open the terminal.
            if (CustomSettings.NumeroSerie != 0 && string.IsNullOrEmpty(url))
                return;
            // Unsubscribed before navigating so the page acts on the event only once past the
            // guard above.
            conexaoService.AbrirTerminalMobileEvent -= AbrirTerminalMobile;
            if (CustomSettings.NumeroSerie == 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new InstituicaoPage(conexaoService);
                });
                return;
            }
            // Posted to the main thread so the page change happens on the UI thread, whichever
            // thread raises the event.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                PrimaWebViewPageFactory.InstanciarMainPage(url, dominio, versaoMobile, httpClientHandler);
            });
        }

        private void AtualizarInterface(string mensagem, bool visivel)
        {
            botaoTentarNovamente.IsVisible = visivel;
            mensagemConexao.Text = mensagem;
        }

        private async void OnTentarNovamenteClicked(object sender, EventArgs e)
        {
            // Hides the button first so a second tap cannot start another attempt while this one
            // runs.
            AtualizarInterface(CONECTANDO, false);

            bool conectado = await Task.Run(() => Reconectar());

            // On success the page keeps its connecting message, and replacing the page is left to
            // AbrirTerminalMobile.
            if (!conectado)
            {
                var mensagemFalhaConexao = ObterMensagemFalhaConexao(conexaoService.StatusConexaoCorrente);
                // The message is read from StatusConexaoCorrente after the attempt has finished.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    AtualizarInterface(mensagemFalhaConexao, true);
                });
            }
        }
    }
}
