// Stand-in for the library portal (the app's WebServiceMobile) and for each library's terminal: a web program on 127.0.0.1
// that serves the portal's three calls and each terminal's pages from bibliotecas.json, and prints each call it acts on.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json;

namespace CALDATO.Mobile.AppMaui.Portal;

public record Usuario(string Login, string Senha, int Codigo);

public record Biblioteca(short NumeroSerie, string Nome, string LogoMiniatura, string VersaoMobile, string[] Arquivos, Usuario Usuario);

public static class Servidor
{
    // The device tokens that the terminals keep: "serial/token" -> the user's code.
    public static readonly ConcurrentDictionary<string, string> Tokens = new();

    public static void Main(string[] args) => Criar(args).Run();

    public static WebApplication Criar(string[] args)
    {
        var bibliotecas = JsonSerializer.Deserialize<Biblioteca[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "bibliotecas.json")))!;
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(opcoes => opcoes.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();
        app.Use(async (contexto, proximo) =>
        {
            Console.WriteLine($"portal: {contexto.Request.Method} {contexto.Request.Path}{contexto.Request.QueryString}");
            await proximo();
        });

        app.MapGet("/api/versao", () => "1.0");
        app.MapGet("/api/bibliotecas/{valor}", (string valor) => bibliotecas
            .Where(biblioteca => biblioteca.Nome.Contains(valor, StringComparison.OrdinalIgnoreCase))
            .Select(biblioteca => new { biblioteca.NumeroSerie, biblioteca.Nome, biblioteca.LogoMiniatura }));
        app.MapGet("/api/biblioteca/{numeroSerie}", (int numeroSerie, HttpRequest requisicao) =>
            bibliotecas.FirstOrDefault(biblioteca => biblioteca.NumeroSerie == numeroSerie) is { } biblioteca
                ? Results.Json(new { biblioteca.VersaoMobile, Dominio = Dominio(requisicao, biblioteca) })
                : Results.NotFound());

        app.MapGet("/terminal/{numeroSerie}/mobile/{pagina}", (int numeroSerie, string pagina, int? codigo, string? termo, HttpRequest requisicao) =>
        {
            var biblioteca = bibliotecas.FirstOrDefault(biblioteca => biblioteca.NumeroSerie == numeroSerie);
            if (biblioteca is null || Path.GetExtension(pagina) != "." + biblioteca.VersaoMobile)
                return Results.NotFound();
            var arquivo = biblioteca.Arquivos.ElementAtOrDefault((codigo ?? 0) - 1);
            return Path.GetFileNameWithoutExtension(pagina) switch
            {
                "busca" => Results.Content(Busca(biblioteca, Dominio(requisicao, biblioteca), termo), "text/html"),
                "nomearquivo" when arquivo != null => Results.Text(arquivo),
                "arquivo" when arquivo != null => Results.File(Encoding.UTF8.GetBytes($"{biblioteca.Nome}: {arquivo}\n"), "application/octet-stream", arquivo),
                _ => Results.NotFound()
            };
        });

        // tipo=1 registers token for the user in place of lastToken; tipo=0 removes token.
        app.MapPost("/terminal/{numeroSerie}/mobile/gerencia_token.{versao}", async (int numeroSerie, HttpRequest requisicao) =>
        {
            var campos = await requisicao.ReadFormAsync();
            if (campos["tipo"] == "1")
            {
                Tokens.TryRemove($"{numeroSerie}/{campos["lastToken"]}", out _);
                Tokens[$"{numeroSerie}/{campos["token"]}"] = campos["codigoUsuario"].ToString();
            }
            else
                Tokens.TryRemove($"{numeroSerie}/{campos["token"]}", out _);
            Console.WriteLine($"portal: gerencia_token {string.Join(" ", campos.Select(campo => $"{campo.Key}={campo.Value}"))}; "
                + $"tokens registrados: {string.Join(", ", Tokens.Keys.Where(chave => chave.StartsWith(numeroSerie + "/")))}");
            return Results.Ok();
        });
        return app;
    }

    private static string Dominio(HttpRequest requisicao, Biblioteca biblioteca) =>
        $"{requisicao.Scheme}://{requisicao.Host}/terminal/{biblioteca.NumeroSerie}";

    // The site's first page: the links that its pages hand the app.
    private static string Busca(Biblioteca biblioteca, string dominio, string? termo)
    {
        var pagina = $"{dominio}/mobile/busca.{biblioteca.VersaoMobile}?acesso=app";
        var arquivo = $"{dominio}/mobile/arquivo.{biblioteca.VersaoMobile}?acesso=app";
        var usuario = biblioteca.Usuario;
        var dadosUsuario = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{usuario.Login}_sydeza_{usuario.Senha}_sydeza_{usuario.Codigo}"));
        var links = new List<(string Texto, string Url)>
        {
            ("Buscar: dom casmurro", $"{pagina}&termo=dom+casmurro"),
            ("Entrar", $"{pagina}&retorno_login=1&dados_usuario={dadosUsuario}&usuario_externo=0"),
            ("Sair", $"{pagina}&retorno_login=0"),
            ("Sair da conta", $"{pagina}#/logout"),
            ("Ver PDF", $"{arquivo}&visualizarpdf=1&codigo=1"),
            ("Abrir fora do app", $"{pagina}&abreexternamente=1"),
            ("Site externo", "https://www.example.org/"),
            ("Ler código de barras", "http://barcodescanner")
        };
        links.AddRange(biblioteca.Arquivos.Select((nome, i) => ($"Baixar {nome}", $"{arquivo}&downloadapp=1&codigo={i + 1}")));
        return $"<html><head><title>{biblioteca.Nome}{(termo is null ? "" : " - busca: " + termo)}</title></head><body>\n"
            + string.Concat(links.Select(link => $"<a href=\"{WebUtility.HtmlEncode(link.Url)}\">{link.Texto}</a>\n"))
            + "</body></html>";
    }
}
