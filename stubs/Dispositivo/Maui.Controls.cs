// Stand-in for Microsoft.Maui.Controls: the controls, layouts, pages, navigation, bindings and DependencyService that src/ calls.
// Views hold their values and raise their events; the stand-in device (Dispositivo.cs) shows them as text and plays the user.
using System.Collections;
using System.Collections.ObjectModel;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using CALDATO.Mobile.AppMaui.Simulador;
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui
{
    public readonly record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
    }

    public readonly record struct GridLength(double Value, bool IsStar = false)
    {
        public static GridLength Star { get; } = new(1, true);

        public static implicit operator GridLength(double value) => new(value);
    }

    public enum TextAlignment { Start, Center, End }
}

namespace Microsoft.Maui.Controls
{
    public enum LayoutAlignment { Start, Center, End, Fill }

    public enum FontAttributes { None, Bold, Italic }

    public readonly record struct LayoutOptions(LayoutAlignment Alignment, bool Expands)
    {
        public static LayoutOptions Start { get; } = new(LayoutAlignment.Start, false);
        public static LayoutOptions Center { get; } = new(LayoutAlignment.Center, false);
        public static LayoutOptions Fill { get; } = new(LayoutAlignment.Fill, false);
        public static LayoutOptions CenterAndExpand { get; } = new(LayoutAlignment.Center, true);
    }

    public class BindableProperty(string propertyName)
    {
        internal string PropertyName => propertyName;
    }

    public class BindableObject
    {
        private readonly List<(BindableProperty Propriedade, string Caminho)> vinculos = new();
        private object? bindingContext;

        // Setting the context sets each bound property from it, and passes it on to the elements held.
        public object? BindingContext
        {
            get => bindingContext;
            set
            {
                bindingContext = value;
                // Each binding is resolved once, when the context is set, as a single property
                // name on the context, so a dotted path or a missing name gives null; MAUI also
                // follows dotted paths and updates the target when the source raises
                // PropertyChanged.
                foreach (var (propriedade, caminho) in vinculos)
                    GetType().GetProperty(propriedade.PropertyName)!.SetValue(this, value?.GetType().GetProperty(caminho)?.GetValue(value));
                foreach (var filho in Filhos)
                    filho.BindingContext = value;
            }
        }

        // The elements this one holds: a layout's children, a page's content, a cell's view.
        internal virtual IEnumerable<BindableObject> Filhos => [];

        /// <summary>
        /// Nothing is applied until BindingContext is next set, whereas MAUI applies a new binding
        /// at once against the current context.
        /// </summary>
        public void SetBinding(BindableProperty targetProperty, string path) => vinculos.Add((targetProperty, path));
    }

    public class Element : BindableObject
    {
        public Element? Parent { get; internal set; }
    }

    public class VisualElement : Element
    {
        public Color? BackgroundColor { get; set; }
        public double WidthRequest { get; set; } = -1;
        public double HeightRequest { get; set; } = -1;
        public bool IsVisible { get; set; } = true;

        // A view's navigation is its page's.
        public virtual INavigation Navigation => ((VisualElement)Parent!).Navigation;
    }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public ViewHandler? Handler { get; internal set; }
    }

    public abstract class Layout : View
    {
        protected Layout() => Children = new ColecaoFilhos(this);

        public IList<View> Children { get; }

        internal override IEnumerable<BindableObject> Filhos => Children;

        private sealed class ColecaoFilhos(Element pai) : Collection<View>
        {
            protected override void InsertItem(int index, View item)
            {
                // Only adding a child sets its Parent; removing a child leaves its Parent in
                // place, whereas MAUI clears it.
                item.Parent = pai;
                base.InsertItem(index, item);
            }
        }
    }

    public class StackLayout : Layout
    {
        public double Spacing { get; set; }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class Grid : Layout
    {
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        /// <summary>
        /// The column and row are ignored, so a Grid here only lists its children in order; MAUI
        /// also sets the view's Grid.Column and Grid.Row.
        /// </summary>
        public void Add(View view, int column = 0, int row = 0) => Children.Add(view);
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = new(nameof(Text));

        public string? Text { get; set; }
        public Color? TextColor { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public string? Text { get; set; }
        public Color? TextColor { get; set; }

        public event EventHandler? Clicked;

        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class TextChangedEventArgs(string? oldTextValue, string? newTextValue) : EventArgs
    {
        public string? OldTextValue => oldTextValue;
        public string? NewTextValue => newTextValue;
    }

    public class Entry : View
    {
        private string? text;

        public string? Text
        {
            get => text;
            set
            {
                var anterior = text;
                text = value;
                if (anterior != value)
                    TextChanged?.Invoke(this, new TextChangedEventArgs(anterior, value));
            }
        }

        public string? Placeholder { get; set; }
        public Color? PlaceholderColor { get; set; }
        public Color? TextColor { get; set; }
        public double FontSize { get; set; }

        public event EventHandler<TextChangedEventArgs>? TextChanged;
    }

    public class ImageSource
    {
        private Func<Stream?> abrir = () => null;

        internal Stream? Abrir() => abrir();

        public static ImageSource FromStream(Func<Stream> stream) => new() { abrir = stream };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource FromResource(string resource, Assembly? sourceAssembly = null)
        {
            var assembly = sourceAssembly ?? Assembly.GetCallingAssembly();
            return new() { abrir = () => assembly.GetManifestResourceStream(resource) };
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = new(nameof(Source));

        public ImageSource? Source { get; set; }
    }

    public class BoxView : View
    {
        public Color? Color { get; set; }
    }

    public class ItemTappedEventArgs(object item) : EventArgs
    {
        public object Item => item;
    }

    public class DataTemplate(Func<object> loadTemplate)
    {
        public object CreateContent() => loadTemplate();
    }

    public class Cell : Element
    {
    }

    public class ViewCell : Cell
    {
        public View? View { get; set; }

        internal override IEnumerable<BindableObject> Filhos => View is null ? [] : [View];
    }

    public class ListView : View
    {
        public IEnumerable? ItemsSource { get; set; }
        public DataTemplate? ItemTemplate { get; set; }
        public bool HasUnevenRows { get; set; }
        public Color? SeparatorColor { get; set; }

        public event EventHandler<ItemTappedEventArgs>? ItemTapped;

        public void SendItemTapped(object item) => ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
    }

    public class WebNavigatingEventArgs(string url) : EventArgs
    {
        public string Url => url;
        public bool Cancel { get; set; }
    }

    public class WebNavigatedEventArgs(string url) : EventArgs
    {
        public string Url => url;
    }

    // Keeps its history and loads each page's title and links (no rendering); runs no script, but notes the ones it was given
    // while the platform view has JavaScript on.
    public class WebView : View
    {
        private static readonly HttpClient cliente = new() { Timeout = TimeSpan.FromSeconds(10) };
        private string? source;

        internal readonly List<string> Historico = new();
        internal int Posicao = -1;
        internal string Titulo = "";
        internal readonly List<(string Texto, string Url)> Links = new();
        internal readonly List<string> Scripts = new();

        public string? Source
        {
            get => source;
            set
            {
                source = value;
                if (Handler != null && value != null)
                    Navegar(value);
            }
        }

        public bool CanGoBack => Posicao > 0;

        public event EventHandler<WebNavigatingEventArgs>? Navigating;
        public event EventHandler<WebNavigatedEventArgs>? Navigated;

        public void GoBack()
        {
            if (!CanGoBack)
                return;
            Posicao--;
            Carregar();
        }

        public Task<string?> EvaluateJavaScriptAsync(string script)
        {
            if ((Handler?.PlatformView as Android.Webkit.WebView)?.Settings.JavaScriptEnabled == true)
                Scripts.Add(script);
            // This always completes with null and runs no script, whereas MAUI completes with the
            // result that the platform web view returns.
            return Task.FromResult<string?>(null);
        }

        // A new Source or a link followed: Navigating (Cancel honoured), then the page loads and Navigated.
        internal void Navegar(string url)
        {
            var navegando = new WebNavigatingEventArgs(url);
            Navigating?.Invoke(this, navegando);
            if (navegando.Cancel)
                return;
            Historico.RemoveRange(Posicao + 1, Historico.Count - Posicao - 1);
            Historico.Add(url);
            Posicao++;
            Carregar();
        }

        private void Carregar()
        {
            var url = Historico[Posicao];
            Links.Clear();
            Scripts.Clear();
            try
            {
                var html = cliente.GetStringAsync(url).Result;
                Titulo = Regex.Match(html, "<title>(.*?)</title>").Groups[1].Value;
                foreach (Match link in Regex.Matches(html, "<a href=\"([^\"]*)\">(.*?)</a>"))
                    Links.Add((link.Groups[2].Value, WebUtility.HtmlDecode(link.Groups[1].Value)));
            }
            catch (Exception e)
            {
                Titulo = "a página não carregou: " + e.GetBaseException().Message;
            }
            Navigated?.Invoke(this, new WebNavigatedEventArgs(url));
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page?> PopAsync();
    }

    public class Page : VisualElement
    {
        internal NavigationPage? PaginaNavegacao;

        public Thickness Padding { get; set; }

        public override INavigation Navigation => PaginaNavegacao!;

        protected virtual void OnDisappearing() { }

        internal void SendDisappearing() => OnDisappearing();

        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            Dispositivo.Atual.MostrarAlerta(title, message, accept, cancel);
    }

    public class ContentPage : Page
    {
        private View? content;

        public View? Content
        {
            get => content;
            set
            {
                content = value;
                if (value != null)
                    value.Parent = this;
            }
        }

        internal override IEnumerable<BindableObject> Filhos => content is null ? [] : [content];
    }

    public class NavigationPage : Page, INavigation
    {
        private readonly List<Page> pilha = new();

        public NavigationPage(Page root) => PushAsync(root);

        public Page CurrentPage => pilha[^1];

        internal override IEnumerable<BindableObject> Filhos => [CurrentPage];

        /// <summary>
        /// This does nothing in this stub; MAUI stores the value on the page to show or hide its
        /// navigation bar.
        /// </summary>
        public static void SetHasNavigationBar(BindableObject page, bool value) { }

        /// <summary>
        /// Unlike MAUI, pushing raises no Disappearing on the page it covers, and this stub has no
        /// Appearing at all; only PopAsync raises Disappearing, on the page it removes.
        /// </summary>
        public Task PushAsync(Page page)
        {
            page.PaginaNavegacao = this;
            pilha.Add(page);
            return Task.CompletedTask;
        }

        public Task<Page?> PopAsync()
        {
            if (pilha.Count < 2)
                return Task.FromResult<Page?>(null);
            var pagina = CurrentPage;
            pilha.Remove(pagina);
            pagina.SendDisappearing();
            return Task.FromResult<Page?>(pagina);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage.SendBackButtonPressed())
                return true;
            if (pilha.Count < 2)
                return false;
            PopAsync();
            return true;
        }
    }

    public class Application : Element
    {
        public Application() => Current = this;

        public static Application? Current { get; private set; }

        public Page? MainPage { get; set; }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        internal void SendStart() => OnStart();

        internal void SendResume() => OnResume();
    }

    public static class DependencyService
    {
        private static readonly Dictionary<Type, object?> registrados = new();

        public static void Register<T>() where T : class => registrados.TryAdd(typeof(T), null);

        // The registered class that implements T, one instance for the app.
        public static T? Get<T>() where T : class
        {
            var tipo = registrados.Keys.FirstOrDefault(typeof(T).IsAssignableFrom);
            return tipo is null ? null : (T)(registrados[tipo] ??= Activator.CreateInstance(tipo, true))!;
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";

        /// <summary>
        /// This stub always gives Android, whereas MAUI gives the platform the app runs on.
        /// </summary>
        public static string RuntimePlatform => "Android";
    }
}
