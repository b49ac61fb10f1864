/*
 * Drives the app end to end through a Dispositivo: each test starts the app on a device with its
 * own temporary folder, sends it text commands with Executar, and checks the screen text that
 * Executar, Iniciar or Tela returns. Ambiente.LigarPortal starts or stops one shared Servidor, so
 * a test can turn the portal off between two steps. Tests run one at a time, as Ambiente sets,
 * because they share that server and Servidor.Tokens. A new Dispositivo on an existing Pasta
 * restarts the app on the same phone and keeps what the first run saved.
 */
using CALDATO.Mobile.AppMaui.Helpers;
using CALDATO.Mobile.AppMaui.Portal;
using CALDATO.Mobile.AppMaui.Simulador;
using Microsoft.Maui.Storage;
using static CALDATO.Mobile.AppMaui.Tests.Ambiente;

namespace CALDATO.Mobile.AppMaui.Tests;

// What the user does, from the start on the stand-in device against the portal stand-in.
// The links of a library's first page: 1 busca, 2 Entrar, 3 Sair (retorno_login=0), 4 Sair (#/logout), 5 Ver PDF,
// 6 Abrir fora do app, 7 site externo, 8 barcodescanner, 9 Baixar regulamento.pdf.
public class AppTests
{
    /// <summary>
    /// The terminal only serves a page whose extension equals the library's VersaoMobile, so
    /// library 101 answers on busca.aspx; the test expects build_app=2 after the portal's
    /// acesso=app.
    /// </summary>
    private static readonly string Site = Terminal("busca.aspx?acesso=app&build_app=2");

    [Fact]
    public void InicioSemServidorMostraFalhaConexaoETentaDeNovo()
    {
        // With the portal off, the app's first call to the server fails and the app shows the
        // failure page instead of a site.
        var dispositivo = Iniciar(portalLigado: false);
        var tela = dispositivo.Tela();

        Assert.StartsWith("[MainActivity] FalhaConexaoPage", tela);
        Assert.Contains("imagem: carregada", tela);
        Assert.Contains("texto: Não foi possível se conectar ao servidor. / Verifique sua conexão com a internet.", tela);
        // The portal is still off, so retrying must give back exactly the same screen.
        Assert.Equal(tela, dispositivo.Executar("botao Tentar novamente"));
    }

    [Fact]
    public void InicioSemRedeMostraSemConexao()
    {
        LigarPortal(true);
        // The device is built here rather than through Ambiente.Iniciar, because that method
        // starts the app before RedeLigada could be turned off. The portal is on, so the message
        // can only come from the missing network.
        var dispositivo = new Dispositivo(Directory.CreateTempSubdirectory().FullName) { RedeLigada = false };

        Assert.Contains("texto: Sem conexão com a internet.", dispositivo.Iniciar());
    }

    [Fact]
    public void InicioSemNumeroSerieAbreInstituicaoENumeroSalvoAbreOSite()
    {
        // Serial 0 means nothing saved; 101 is in bibliotecas.json; 999 is not, so /api/biblioteca
        // answers NotFound and the app shows the connection failure page.
        Assert.StartsWith("[MainActivity] InstituicaoPage", Iniciar().Tela());
        Assert.Contains("web: " + Site, Iniciar(101).Tela());
        Assert.StartsWith("[MainActivity] FalhaConexaoPage", Iniciar(999).Tela());
    }

    [Fact]
    public void TentarNovamenteComNumeroSalvoAbreOSiteNaUrlReal()
    {
        // The app starts with the portal off, and the portal comes back only before the retry.
        var dispositivo = Iniciar(101, portalLigado: false);
        LigarPortal(true);

        // The trailing newline fixes where the URL ends, so the retry must open the exact URL
        // built from the portal's Dominio, with nothing after build_app=2.
        Assert.Contains("web: " + Site + "\n", dispositivo.Executar("botao Tentar novamente"));
    }

    [Fact]
    public void TentarNovamenteSemNumeroSalvoAbreInstituicao()
    {
        var dispositivo = Iniciar(portalLigado: false);
        LigarPortal(true);

        // With no saved serial, a successful retry leads to the institution search rather than a
        // site.
        Assert.StartsWith("[MainActivity] InstituicaoPage", dispositivo.Executar("botao Tentar novamente"));
    }

    [Fact]
    public void BuscaListaAsBibliotecasComTresLetrasOuMais()
    {
        var dispositivo = Iniciar();

        // The portal matches names with a case-insensitive Contains, so "BIB" finds both
        // libraries.
        var tela = dispositivo.Executar("digitar BIB");
        Assert.Contains("1. imagem: carregada | texto: Biblioteca Central", tela);
        Assert.Contains("2. imagem: carregada | texto: Biblioteca Setorial de Engenharia", tela);
        // Two letters give an empty list even though "BI" would match. "nenhuma" matches no name.
        Assert.EndsWith("lista:", dispositivo.Executar("digitar BI"));
        Assert.EndsWith("lista:", dispositivo.Executar("digitar nenhuma"));
        LigarPortal(false);
        // With the portal off, the search still ends in an empty list rather than an error screen.
        Assert.EndsWith("lista:", dispositivo.Executar("digitar BIB"));
    }

    [Fact]
    public void EscolherBibliotecaPedeConfirmacaoESalvaONumero()
    {
        var dispositivo = Iniciar();
        dispositivo.Executar("digitar Engenharia");

        // Touching the only result, Engenharia, asks for confirmation.
        Assert.Contains("alerta: Número de série inválido | Insira o número de série corretamente | [Ok] [Cancelar]", dispositivo.Executar("tocar 1"));
        Assert.StartsWith("[MainActivity] InstituicaoPage", dispositivo.Executar("alerta Cancelar"));
        // Cancel leaves the serial unsaved.
        Assert.Equal(0, CustomSettings.NumeroSerie);

        dispositivo.Executar("tocar 1");
        // Ok saves 202 and opens that library's busca.php, since its VersaoMobile differs from
        // 101's.
        Assert.Contains($"web: {Endereco}/terminal/202/mobile/busca.php?acesso=app&build_app=2", dispositivo.Executar("alerta Ok"));
        // A restart on the same folder opens terminal 202 again, which shows that the serial was
        // stored.
        Assert.Contains("/terminal/202/", new Dispositivo(dispositivo.Pasta).Iniciar());

        var semPortal = Iniciar();
        semPortal.Executar("digitar Engenharia");
        semPortal.Executar("tocar 1");
        // The portal goes off between choosing and confirming, so Ok ends on the failure page.
        LigarPortal(false);
        Assert.StartsWith("[MainActivity] FalhaConexaoPage", semPortal.Executar("alerta Ok"));
    }

    [Fact]
    public void LoginSalvaOUsuarioQueOInicioEORetornoAutenticam()
    {
        var dispositivo = Iniciar(101);
        // Before any login, the start runs no script in the page.
        Assert.DoesNotContain("script:", dispositivo.Tela());

        // Link 2 carries dados_usuario, the Base64 of login, password and user code joined by
        // "_sydeza_". The password must land in SecureStorage.
        dispositivo.Executar("link 2");
        Assert.Equal("s3nh'a", SecureStorage.Default.GetAsync("SenhaUsuario").Result);

        var outroInicio = new Dispositivo(dispositivo.Pasta);
        const string singleSignOn = @"script: autenticarSingleSignon('maria', 's3nh\'a', ' 0 ')";
        // On the next start the saved user is sent to the page. The quote in the password is
        // escaped with a backslash inside the JavaScript string.
        Assert.Contains(singleSignOn, outroInicio.Iniciar());
        // Splitting by the call and subtracting one counts how often it appears; after "retomar"
        // the screen must show it twice.
        Assert.Equal(2, outroInicio.Executar("retomar").Split(singleSignOn).Length - 1);
    }

    [Theory]
    [InlineData("link 3")]
    [InlineData("link 4")]
    public void LogoutRemoveOUsuarioEDesregistraOToken(string link)
    {
        var dispositivo = Iniciar(101);
        dispositivo.Executar("link 2");
        // Logging in registered this device's token at terminal 101 under the key "serial/token".
        var token = "101/" + CustomSettings.DeviceToken;
        Assert.Contains(token, Servidor.Tokens.Keys);

        // Link 3 (retorno_login=0) and link 4 (#/logout) must both log out.
        dispositivo.Executar(link);

        // Logging out removes the key through gerencia_token.
        Assert.DoesNotContain(token, Servidor.Tokens.Keys);
        // A restart after logout sends no user to the page.
        Assert.DoesNotContain("script:", new Dispositivo(dispositivo.Pasta).Iniciar());
    }

    [Fact]
    public void TokenDoPushERegistradoNoLoginNoLugarDoAnterior()
    {
        var dispositivo = Iniciar(101);
        // The push service gives a token on the first start on a device folder.
        var primeiro = CustomSettings.DeviceToken;
        Assert.NotEmpty(primeiro);

        // A renewed token moves the previous one to LastDeviceToken.
        new FirebaseService_Android().OnNewToken("renovado");
        Assert.Equal(primeiro, CustomSettings.LastDeviceToken);
        dispositivo.Executar("link 2");

        // At login the app sends both tokens: the portal drops "101/" plus the old token and maps
        // "101/renovado" to user code 7 from bibliotecas.json.
        Assert.Equal("7", Servidor.Tokens["101/renovado"]);
        Assert.DoesNotContain("101/" + primeiro, Servidor.Tokens.Keys);
    }

    [Fact]
    public void DownloadGuardaOArquivoComONomeDoTerminal()
    {
        var dispositivo = Iniciar(101);

        // Link 9 is "Baixar regulamento.pdf" with codigo=1, which the portal maps to Arquivos[0].
        var tela = dispositivo.Executar("link 9");

        // The page stays on the site while the file downloads.
        Assert.Contains("web: " + Site + "\n", tela);
        Assert.Contains("download concluído: Download/regulamento.pdf", tela);
        // The portal's arquivo page answers with the library name, a colon and the file name, so
        // the content proves which terminal served it.
        Assert.Equal("Biblioteca Central: regulamento.pdf\n", File.ReadAllText(Path.Combine(dispositivo.Pasta, "Download", "regulamento.pdf")));
    }

    [Fact]
    public void PdfEOutroDominioAbremNoNavegadorExterno()
    {
        var dispositivo = Iniciar(101);
        // This URL shares the text ".../terminal/101" with the site's domain but belongs to
        // terminal 1010, and it must still leave the app.
        var outroDominio = $"{Endereco}/terminal/1010/mobile/busca.aspx";

        // visualizarpdf=1 sends the PDF link to the external browser.
        Assert.Contains("navegador externo: " + Terminal("arquivo.aspx?acesso=app&visualizarpdf=1&codigo=1"), dispositivo.Executar("link 5"));
        var tela = dispositivo.Executar("link " + outroDominio);
        Assert.Contains("navegador externo: " + outroDominio, tela);
        // After the external open, the web view is still on the site.
        Assert.Contains("web: " + Site + "\n", tela);
    }

    [Fact]
    public void CodigoDeBarrasPreencheAPaginaEFechaACamera()
    {
        var dispositivo = Iniciar(101);

        // Link 8 goes to the host "barcodescanner", which opens the camera reader.
        Assert.Contains("câmera: lendo códigos de barras", dispositivo.Executar("link 8"));
        var tela = dispositivo.Executar(@"codigo 12'3\4");

        Assert.StartsWith("[MainActivity] PrimaWebViewPage", tela);
        // The camera closes back to the web page. The code reaches the script with ' escaped as \'
        // and \ doubled, so "12'3\4" becomes '12\'3\\4'.
        Assert.Contains(@"script: preencherCodigoBarras('12\'3\\4')", tela);
    }

    [Fact]
    public void VoltarPercorreOSiteDepoisSai()
    {
        var dispositivo = Iniciar(101);
        dispositivo.Executar("link 1");

        // The first "voltar" goes back from the search to the site.
        Assert.Contains("web: " + Site + "\n", dispositivo.Executar("voltar"));
        // With no page left to go back to, the second "voltar" leaves the app.
        Assert.StartsWith("[tela inicial do Android", dispositivo.Executar("voltar"));
    }

    [Fact]
    public void HandlersDaoAparenciaAEntradaEAoWebView()
    {
        // The institution page shows the entry's styling, and a library's site shows the web view
        // settings.
        Assert.Contains("(fundo: cor #FFFFFFFF, cantos 15; dica: #FF888888)", Iniciar().Tela());
        Assert.Contains("ajustes: JavaScript ligado, janelas por script sim, múltiplas janelas não", Iniciar(101).Tela());
    }

    [Fact]
    public void SplashIniciaMainActivity()
    {
        var dispositivo = Iniciar();
        dispositivo.Executar("voltar");

        // After leaving the app, starting SplashActivity leads to MainActivity, which with no
        // serial shows the institution page.
        Assert.StartsWith("[MainActivity] InstituicaoPage", dispositivo.Executar("iniciar SplashActivity"));
    }

    [Fact]
    public void IdsDeNotificacaoSeguemDepoisDeReiniciar()
    {
        var dispositivo = Iniciar();
        // Notification ids start at 0 on a new device and count up by one.
        Assert.Equal([0, 1, 2], Enumerable.Range(0, 3).Select(_ => global::CALDATO.Mobile.App.Droid.Helpers.CustomSettings.GetUniqueNotificationId()));

        new Dispositivo(dispositivo.Pasta).Iniciar();
        // After a restart on the same folder the count goes on at 3, so it is stored with the
        // device's data.
        Assert.Equal(3, global::CALDATO.Mobile.App.Droid.Helpers.CustomSettings.GetUniqueNotificationId());
    }
}
