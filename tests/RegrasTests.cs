/*
 * Checks the rules behind the screens without going through them. It calls PrimaWebView's private
 * ObterAcaoLink by reflection for each kind of link, checks that login data with the wrong number
 * of parts yields no user, and checks that a password left in the old shared preferences moves to
 * SecureStorage when the app starts.
 */
using System.Reflection;
using System.Text;
using Android.Preferences;
using CALDATO.Mobile.AppMaui.Infraestructure;
using CALDATO.Mobile.AppMaui.Mapeadores;
using CALDATO.Mobile.AppMaui.Simulador;
using Microsoft.Maui.Storage;
using static CALDATO.Mobile.AppMaui.Tests.Ambiente;

namespace CALDATO.Mobile.AppMaui.Tests;

// The rules under those screens: the link actions, the login data and the saved password.
public class RegrasTests
{
    /// <summary>
    /// URLs on the site's domain, compared without case, give no action. A domain that only starts
    /// with it is external, and a retorno_login link that also has a "#/busca" fragment gives no
    /// action.
    /// </summary>
    [Theory]
    [InlineData("http://bib.example.com/mobile/busca.aspx?acesso=app", null)]
    [InlineData("HTTP://BIB.EXAMPLE.COM", null)]
    [InlineData("http://bib.example.com.other/mobile/busca.aspx", TipoAcaoLink.AbrirLinkExterno)]
    [InlineData("http://barcodescanner/", TipoAcaoLink.LerCodigoBarras)]
    [InlineData("http://bib.example.com/a?x=1&downloadapp=1&codigo=2", TipoAcaoLink.BaixarArquivo)]
    [InlineData("http://bib.example.com/a?x=1&visualizarpdf=1", TipoAcaoLink.VisualizadorPdf)]
    [InlineData("http://bib.example.com/a?x=1&abreexternamente=1", TipoAcaoLink.AbrirLinkExterno)]
    [InlineData("http://bib.example.com/a?x=1&retorno_login=1", TipoAcaoLink.RetornarDoLogin)]
    [InlineData("http://bib.example.com/a?x=1&retorno_login=1#/busca", null)]
    [InlineData("http://bib.example.com/a?x=1&retorno_login=0", TipoAcaoLink.RetornarDoLogout)]
    [InlineData("http://bib.example.com/a#/logout", TipoAcaoLink.RetornarDoLogout)]
    public void CadaLinkTemSuaAcao(string url, TipoAcaoLink? esperada)
    {
        // The method is private and static, so it is invoked by reflection with the site domain
        // first and the URL second.
        var obterAcaoLink = typeof(PrimaWebView).GetMethod("ObterAcaoLink", BindingFlags.NonPublic | BindingFlags.Static)!;

        Assert.Equal(esperada, obterAcaoLink.Invoke(null, ["http://bib.example.com", url]));
    }

    [Fact]
    public void DadosDeUsuarioSemTresPartesNaoDaoUsuario()
    {
        // The data has two parts joined by "_sydeza_" instead of three, so Map gives null.
        var dados = "maria_sydeza_senha";
        var url = $"http://bib.example.com/a?x=1&retorno_login=1&dados_usuario={Convert.ToBase64String(Encoding.UTF8.GetBytes(dados))}&usuario_externo=0";

        Assert.Null(new UsuarioMapeador().Map(url));
    }

    [Fact]
    public void SenhaDeixadaNasPreferenciasPassaParaOSecureStorage()
    {
        LigarPortal(true);
        var dispositivo = new Dispositivo(Directory.CreateTempSubdirectory().FullName);
        // The serial is set before the start so that the start opens site 101 and sends the user.
        Helpers.CustomSettings.NumeroSerie = 101;
        var preferencias = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
        preferencias.Edit().PutInt("CodigoUsuario", 7).PutString("IdentificacaoUsuario", "maria").PutString("SenhaUsuario", "antiga").Apply();

        Assert.Contains("autenticarSingleSignon('maria', 'antiga', ' 0 ')", dispositivo.Iniciar());
        Assert.Equal("antiga", SecureStorage.Default.GetAsync("SenhaUsuario").Result);
        // The start sends the old password to the page, stores it in SecureStorage and leaves the
        // preference empty.
        Assert.Equal("", preferencias.GetString("SenhaUsuario", ""));
    }
}
