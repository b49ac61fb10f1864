// The stand-in Android device: starts the app as Android would (MainApplication, then the launcher activity), runs it on one
// UI thread, shows its current screen as text and takes the user's input line by line. Its state (preferences, shared
// preferences, secure storage, downloads, the network switch) lives in its data folder (setting DISPOSITIVO_DADOS).
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;
using AndroidX.AppCompat.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZXing.Net.Maui.Controls;

namespace CALDATO.Mobile.AppMaui.Simulador;

public class Dispositivo
{
    public const string Comandos = "comandos: digitar TEXTO | tocar N | botao TEXTO | alerta RESPOSTA | link N|URL | codigo TEXTO | voltar | retomar | rede ligada|desligada | iniciar ATIVIDADE";

    private readonly BlockingCollection<Action> fila = new();
    private readonly Thread linhaPrincipal;
    private readonly Assembly app = typeof(Dispositivo).Assembly;
    private int pendentes;
    private Alerta? alerta;
    private Android.App.Activity? atividade;

    public Dispositivo(string pasta)
    {
        Pasta = Directory.CreateDirectory(pasta).FullName;
        Atual = this;
        linhaPrincipal = new Thread(Laco) { IsBackground = true };
        linhaPrincipal.Start();
    }

    public static Dispositivo Atual { get; private set; } = null!;

    public string Pasta { get; }

    // What happened off the screen since it was last shown: the external browser, downloads, errors.
    public List<string> Eventos { get; } = new();

    public bool RedeLigada
    {
        get => new Armazenamento("dispositivo").Get("rede", true);
        set => new Armazenamento("dispositivo").Alterar(dados => dados["rede"] = value);
    }

    internal bool NaLinhaPrincipal => Thread.CurrentThread == linhaPrincipal;

    public static void Main()
    {
        var dispositivo = new Dispositivo(Environment.GetEnvironmentVariable("DISPOSITIVO_DADOS") ?? "dispositivo");
        Console.WriteLine(dispositivo.Iniciar());
        for (string? linha; (linha = Console.ReadLine()) != null;)
            if (linha.Trim().Length > 0)
            {
                Console.WriteLine("> " + linha);
                Console.WriteLine(dispositivo.Executar(linha));
            }
    }

    // The device starts the push service, the app's Application, then its launcher activity.
    public string Iniciar() => Executar(() =>
    {
        // The push token reaches the app's messaging services before its Application is created or
        // Application.Context is set, whereas on Android the Application is created before any
        // service of the process runs.
        ServicoPush.Iniciar(app);
        var aplicacao = (Android.App.Application)Activator.CreateInstance(Tipo<Android.App.ApplicationAttribute>(_ => true)!,
            IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
        Android.App.Application.Context = aplicacao;
        aplicacao.OnCreate();
        IniciarAtividadePrincipal();
    });

    public string Executar(string comando)
    {
        var partes = comando.Trim().Split(' ', 2);
        var argumento = partes.Length > 1 ? partes[1] : "";
        Action? acao = partes[0] switch
        {
            "digitar" => () => Vista<Entry>().Text = argumento,
            "tocar" => () =>
            {
                var lista = Vista<ListView>();
                lista.SendItemTapped(lista.ItemsSource!.Cast<object>().ElementAt(int.Parse(argumento) - 1));
            },
            "botao" => () => Arvore().OfType<Button>().First(botao => botao.IsVisible && botao.Text == argumento).SendClicked(),
            "alerta" => () =>
            {
                var aberto = alerta!;
                alerta = null;
                aberto.Resposta.SetResult(argumento == aberto.Aceitar);
            },
            "link" => () =>
            {
                var web = Vista<WebView>();
                web.Navegar(int.TryParse(argumento, out var numero) ? web.Links[numero - 1].Url : argumento);
            },
            "codigo" => () =>
            {
                var camera = Vista<CameraBarcodeReaderView>();
                Task.Run(() => camera.Detectar(argumento)).Wait();
            },
            "voltar" => () => atividade?.OnBackPressed(),
            "retomar" => () =>
            {
                if (atividade is null)
                    IniciarAtividadePrincipal();
                Application.Current?.SendResume();
            },
            "rede" => () => RedeLigada = argumento != "desligada",
            "iniciar" => () => IniciarAtividade(Tipo<Android.App.ActivityAttribute>(atributo => atributo.Exported || atributo.MainLauncher, argumento)
                ?? throw new InvalidOperationException($"nenhuma atividade exportada com o nome {argumento}")),
            _ => null
        };
        return acao is null ? Comandos : Executar(acao);
    }

    internal void IniciarAtividade(Type tipo)
    {
        // This stub keeps only one activity: starting another replaces it, and finishing it leaves
        // none in front, whereas Android keeps a back stack and returns to the previous activity.
        atividade = (Android.App.Activity)Activator.CreateInstance(tipo)!;
        atividade.Criar();
    }

    private void IniciarAtividadePrincipal() => IniciarAtividade(Tipo<Android.App.ActivityAttribute>(atributo => atributo.MainLauncher)!);

    internal void TerminarAtividade(Android.App.Activity terminada)
    {
        if (atividade == terminada)
            atividade = null;
    }

    internal void Postar(Action acao)
    {
        Interlocked.Increment(ref pendentes);
        fila.Add(acao);
    }

    internal Task<bool> MostrarAlerta(string titulo, string mensagem, string aceitar, string cancelar)
    {
        alerta = new Alerta(titulo, mensagem, aceitar, cancelar);
        return alerta.Resposta.Task;
    }

    private string Executar(Action acao)
    {
        Postar(acao);
        Acomodar();
        // The views shown get the handlers registered for them; a web view starts loading when its handler connects.
        for (var conectados = 1; conectados > 0; Acomodar())
            Postar(() => conectados = ConectarHandlers());
        return Tela();
    }

    // Waits until nothing is queued on the UI thread and no async work goes on, but what waits for the user's answer.
    private void Acomodar()
    {
        var limite = DateTime.Now.AddSeconds(60);
        while (Volatile.Read(ref pendentes) > (alerta is null ? 0 : 1) && DateTime.Now < limite)
            Thread.Sleep(5);
    }

    private void Laco()
    {
        SynchronizationContext.SetSynchronizationContext(new Contexto(this));
        foreach (var acao in fila.GetConsumingEnumerable())
        {
            try
            {
                acao();
            }
            catch (Exception e)
            {
                Eventos.Add($"erro: {e.GetBaseException().GetType().Name}: {e.GetBaseException().Message}");
            }
            finally
            {
                Interlocked.Decrement(ref pendentes);
            }
        }
    }

    private int ConectarHandlers()
    {
        var handlers = MauiApplication.Current.MauiApp.Handlers;
        var conectados = 0;
        foreach (var vista in Arvore().OfType<View>().Where(vista => vista.Handler is null))
        {
            var tipo = vista.GetType();
            while (tipo != null && !handlers.ContainsKey(tipo))
                tipo = tipo.BaseType;
            if (tipo is null)
                continue;
            vista.Handler = (Microsoft.Maui.Handlers.ViewHandler)Activator.CreateInstance(handlers[tipo])!;
            vista.Handler.Conectar(vista);
            conectados++;
        }
        return conectados;
    }

    private Type? Tipo<TAtributo>(Func<TAtributo, bool> filtro, string? nome = null) where TAtributo : Attribute =>
        app.GetTypes().FirstOrDefault(tipo => (nome is null || tipo.Name == nome) && tipo.GetCustomAttribute<TAtributo>() is { } atributo && filtro(atributo));

    private static IEnumerable<BindableObject> Arvore(BindableObject? elemento) =>
        elemento is null ? [] : elemento.Filhos.SelectMany(Arvore).Prepend(elemento);

    // What the app shows while it is in front.
    private List<BindableObject> Arvore() => Arvore(atividade is MauiAppCompatActivity ? Application.Current?.MainPage : null).ToList();

    private T Vista<T>() => Arvore().OfType<T>().First();

    public string Tela()
    {
        var tela = new StringBuilder();
        var pagina = Application.Current?.MainPage is NavigationPage navegacao ? navegacao.CurrentPage : Application.Current?.MainPage;
        if (atividade is null)
            tela.AppendLine("[tela inicial do Android: o app saiu da frente]");
        else
            tela.AppendLine($"[{atividade.GetType().Name}] {pagina?.GetType().Name}");
        if (atividade is MauiAppCompatActivity && pagina != null)
            Desenhar(pagina, "  ", tela);
        if (alerta != null)
            tela.AppendLine($"  alerta: {alerta.Titulo} | {alerta.Mensagem} | [{alerta.Aceitar}] [{alerta.Cancelar}]");
        foreach (var evento in Eventos)
            tela.AppendLine("  > " + evento);
        Eventos.Clear();
        return tela.ToString().TrimEnd();
    }

    private static void Desenhar(BindableObject elemento, string recuo, StringBuilder tela)
    {
        if (elemento is VisualElement { IsVisible: false })
            return;
        var linha = elemento switch
        {
            Label rotulo => $"texto: {rotulo.Text?.Replace("\n", " / ")}",
            Button botao => $"[botão: {botao.Text}]",
            Entry entrada => $"entrada \"{entrada.Placeholder}\": \"{entrada.Text}\"" + (entrada.Handler?.PlatformView is AppCompatEditText editText
                ? $" (fundo: {editText.Fundo}; dica: {editText.CorDica?.DefaultColor})" : ""),
            Image imagem => "imagem: " + (Carregada(imagem.Source) ? "carregada" : "ausente"),
            ListView lista => "lista:" + string.Concat((lista.ItemsSource?.Cast<object>() ?? []).Select((item, i) => $"\n{recuo}  {i + 1}. {Linha(lista, item)}")),
            WebView web => DesenharWeb(web, recuo + "  "),
            CameraBarcodeReaderView camera => "câmera: " + (camera.IsDetecting ? "lendo códigos de barras" : "parada"),
            _ => null
        };
        if (linha != null)
            tela.AppendLine(recuo + linha);
        foreach (var filho in elemento.Filhos)
            Desenhar(filho, linha is null ? recuo : recuo + "  ", tela);
    }

    // A list row as its ItemTemplate makes it, bound to its item.
    private static string Linha(ListView lista, object item)
    {
        var celula = (BindableObject)lista.ItemTemplate!.CreateContent();
        celula.BindingContext = item;
        var linha = new StringBuilder();
        Desenhar(celula, "", linha);
        return string.Join(" | ", linha.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }

    private static string DesenharWeb(WebView web, string recuo)
    {
        var tela = new StringBuilder($"web: {web.Historico.ElementAtOrDefault(web.Posicao)}\n{recuo}página: {web.Titulo}");
        tela.Append($"\n{recuo}links: {string.Join(" | ", web.Links.Select((link, i) => $"{i + 1} {link.Texto}"))}");
        foreach (var script in web.Scripts)
            tela.Append($"\n{recuo}script: {script}");
        if (web.Handler?.PlatformView is Android.Webkit.WebView vista)
            tela.Append($"\n{recuo}ajustes: JavaScript {(vista.Settings.JavaScriptEnabled ? "ligado" : "desligado")}, janelas por script "
                + $"{(vista.Settings.JavaScriptCanOpenWindowsAutomatically ? "sim" : "não")}, múltiplas janelas {(vista.Settings.MultiplasJanelas ? "sim" : "não")}");
        return tela.ToString();
    }

    private static bool Carregada(ImageSource? imagem)
    {
        using var stream = imagem?.Abrir();
        return stream != null && stream.ReadByte() >= 0;
    }

    private sealed record Alerta(string Titulo, string Mensagem, string Aceitar, string Cancelar)
    {
        public TaskCompletionSource<bool> Resposta { get; } = new();
    }

    // The UI thread's context: continuations come back to the queue, and async work is counted until it ends.
    private sealed class Contexto(Dispositivo dispositivo) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => dispositivo.Postar(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref dispositivo.pendentes);

        public override void OperationCompleted() => Interlocked.Decrement(ref dispositivo.pendentes);
    }
}

// A store of the device's data folder: one JSON file of keys and values.
public class Armazenamento(string nome)
{
    private static readonly object trava = new();

    private string Caminho => Path.Combine(Dispositivo.Atual.Pasta, nome + ".json");

    public T Get<T>(string chave, T padrao)
    {
        lock (trava)
            return Ler().TryGetValue(chave, out var valor) ? valor.ToObject<T>()! : padrao;
    }

    public void Alterar(Action<Dictionary<string, JToken>> mudanca)
    {
        lock (trava)
        {
            var dados = Ler();
            mudanca(dados);
            File.WriteAllText(Caminho, JsonConvert.SerializeObject(dados, Formatting.Indented));
        }
    }

    private Dictionary<string, JToken> Ler() =>
        File.Exists(Caminho) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(Caminho))! : new();
}
