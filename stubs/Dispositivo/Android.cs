// Stand-in for the Android and AndroidX API that src/ calls (.NET for Android's bindings): the application and activities,
// shared preferences, the download manager and the platform views that the handlers set up. What Android keeps lives in
// the stand-in device's data folder.
using CALDATO.Mobile.AppMaui.Simulador;
using Newtonsoft.Json.Linq;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string? Theme { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions => actions;
    }

    public class Application : Content.Context
    {
        public static Content.Context Context { get; internal set; } = null!;

        public virtual void OnCreate() { }
    }

    public class Activity : Content.Context
    {
        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }

        internal void Criar() => OnCreate(null!);

        public void StartActivity(Type type) => Dispositivo.Atual.IniciarAtividade(type);

        public virtual void OnBackPressed() => Finish();

        public void Finish() => Dispositivo.Atual.TerminarAtividade(this);
    }

    public class Service : Content.Context
    {
    }

    public enum DownloadVisibility { Visible, VisibleNotifyCompleted }

    public class DownloadManager
    {
        private static readonly HttpClient cliente = new();

        public class Request(Net.Uri uri)
        {
            internal Net.Uri Uri => uri;
            internal string Pasta = "", Nome = "";

            public void AllowScanningByMediaScanner() { }

            /// <summary>
            /// The visibility argument is ignored and no notification appears, whereas Android
            /// shows or hides the download notification according to it.
            /// </summary>
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                Pasta = dirType;
                Nome = subPath;
                return this;
            }
        }

        // Downloads the file into the device's public folder, then notifies that it completed or failed.
        public long Enqueue(Request request)
        {
            var destino = Path.Combine(Dispositivo.Atual.Pasta, request.Pasta, request.Nome);
            try
            {
                var conteudo = cliente.GetByteArrayAsync(request.Uri.ToString()).Result;
                Directory.CreateDirectory(Path.GetDirectoryName(destino)!);
                File.WriteAllBytes(destino, conteudo);
                Dispositivo.Atual.Eventos.Add($"download concluído: {request.Pasta}/{request.Nome} ({conteudo.Length} bytes)");
            }
            catch (Exception e)
            {
                Dispositivo.Atual.Eventos.Add($"download falhou: {request.Nome}: {e.GetBaseException().Message}");
            }
            // Android's Enqueue returns at once with a distinct ID for each download and fetches
            // the file in the background; this stub has already downloaded the file, blocking the
            // caller, and always returns 1.
            return 1;
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string DownloadService = "download";

        /// <summary>
        /// The download manager is the only service this stub gives; any other name gives null,
        /// whereas Android also returns its other standard system services by name.
        /// </summary>
        public object? GetSystemService(string name) => name == DownloadService ? new App.DownloadManager() : null;
    }

    public interface ISharedPreferences
    {
        EditorPreferencias Edit();
        int GetInt(string key, int defValue);
        string? GetString(string key, string? defValue);
    }

    public class PreferenciasCompartilhadas(Armazenamento armazenamento) : ISharedPreferences
    {
        public EditorPreferencias Edit() => new(armazenamento);

        public int GetInt(string key, int defValue) => armazenamento.Get(key, defValue);

        public string? GetString(string key, string? defValue) => armazenamento.Get(key, defValue);
    }

    // Collects the changes; Apply writes them.
    public class EditorPreferencias(Armazenamento armazenamento)
    {
        private readonly List<Action<Dictionary<string, JToken>>> mudancas = new();

        public EditorPreferencias PutInt(string key, int value) => Mudar(dados => dados[key] = value);

        public EditorPreferencias PutString(string key, string? value) => Mudar(dados => dados[key] = value);

        public EditorPreferencias Remove(string key) => Mudar(dados => dados.Remove(key));

        /// <summary>
        /// The queued changes run in call order, and the file is written before Apply returns;
        /// Android's Apply updates memory at once and writes to disk in the background.
        /// </summary>
        public void Apply() => armazenamento.Alterar(dados => mudancas.ForEach(mudanca => mudanca(dados)));

        private EditorPreferencias Mudar(Action<Dictionary<string, JToken>> mudanca)
        {
            mudancas.Add(mudanca);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000
    }

    public enum LaunchMode { Multiple, SingleTop }
}

namespace Android.Content.Res
{
    public class ColorStateList(Graphics.Color defaultColor)
    {
        public Graphics.Color DefaultColor => defaultColor;

        public static ColorStateList ValueOf(Graphics.Color color) => new(color);
    }
}

namespace Android.Graphics
{
    public readonly record struct Color(uint Argb)
    {
        public static Color White { get; } = new(0xFFFFFFFF);
        public static Color Gray { get; } = new(0xFF888888);

        public override string ToString() => $"#{Argb:X8}";
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class GradientDrawable : Drawable
    {
        private float raio;
        private Color? cor;

        public void SetCornerRadius(float radius) => raio = radius;

        public void SetColor(Color color) => cor = color;

        public override string ToString() => $"cor {cor}, cantos {raio}";
    }
}

namespace Android.Net
{
    public class Uri(string uriString)
    {
        public static Uri Parse(string uriString) => new(uriString);

        public override string ToString() => uriString;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes { Lollipop = 21, Q = 29, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This stub always reports API level 34, whereas Android reports the level of the
            /// device it runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Content.ISharedPreferences GetDefaultSharedPreferences(Content.Context context) =>
            new Content.PreferenciasCompartilhadas(new Armazenamento("shared_prefs"));
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        internal bool MultiplasJanelas;

        public void SetSupportMultipleWindows(bool support) => MultiplasJanelas = support;
    }

    public class WebView
    {
        public WebSettings Settings { get; } = new();
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatEditText
    {
        internal Android.Graphics.Drawables.Drawable? Fundo;
        internal Android.Content.Res.ColorStateList? CorDica;

        public void SetBackground(Android.Graphics.Drawables.Drawable? background) => Fundo = background;

        public void SetHintTextColor(Android.Content.Res.ColorStateList? colors) => CorDica = colors;
    }
}

// The base of the Resource class that the Android build generates from the app's resources (src/ looks none up).
namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant
    {
    }
}
