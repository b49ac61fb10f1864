// Stand-in for MAUI's hosting (MauiApp, MauiAppBuilder, UseMauiApp, ConfigureFonts, ConfigureMauiHandlers), its handlers
// (EntryHandler, WebViewHandler), its Android start (MauiApplication, MauiAppCompatActivity) and
// Microsoft.Maui.Controls.Compatibility.Hosting. The services are a real service collection; the handlers registered
// are created by the stand-in device for the views it shows.
using AndroidX.AppCompat.Widget;

namespace Microsoft.Maui.Hosting
{
    public interface IFontCollection
    {
        IFontCollection AddFont(string filename, string? alias = null);
    }

    public interface IMauiHandlersCollection
    {
        IMauiHandlersCollection AddHandler(Type viewType, Type handlerType);
    }

    public class MauiApp
    {
        internal MauiApp(IServiceProvider services, IReadOnlyDictionary<Type, Type> handlers)
        {
            Services = services;
            Handlers = handlers;
        }

        public IServiceProvider Services { get; }

        internal IReadOnlyDictionary<Type, Type> Handlers { get; }

        public static MauiAppBuilder CreateBuilder() => new();
    }

    public class MauiAppBuilder : IFontCollection, IMauiHandlersCollection
    {
        private readonly Dictionary<Type, Type> handlers = new();

        public IServiceCollection Services { get; } = new ServiceCollection();

        public MauiAppBuilder ConfigureFonts(Action<IFontCollection> configureDelegate)
        {
            configureDelegate(this);
            return this;
        }

        public MauiAppBuilder ConfigureMauiHandlers(Action<IMauiHandlersCollection> configureDelegate)
        {
            configureDelegate(this);
            return this;
        }

        /// <summary>
        /// The file and alias are dropped here, so no font is registered, unlike MAUI, which adds
        /// the font to the app's font registrar.
        /// </summary>
        IFontCollection IFontCollection.AddFont(string filename, string? alias) => this;

        IMauiHandlersCollection IMauiHandlersCollection.AddHandler(Type viewType, Type handlerType)
        {
            handlers[viewType] = handlerType;
            return this;
        }

        public MauiApp Build() => new(Services.BuildServiceProvider(), handlers);
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : Application
        {
            builder.Services.AddSingleton<Application, TApp>();
            return builder;
        }
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// The builder is returned unchanged; MAUI registers its compatibility renderers and
        /// services in this call.
        /// </summary>
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;
    }
}

namespace Microsoft.Maui.Handlers
{
    public abstract class ViewHandler
    {
        public object? PlatformView { get; private protected set; }

        internal abstract void Conectar(View view);

        public virtual void DisconnectHandler() { }
    }

    public abstract class ViewHandler<TVirtualView, TPlatformView> : ViewHandler
        where TVirtualView : View where TPlatformView : class
    {
        public TVirtualView VirtualView { get; private set; } = null!;

        protected abstract TPlatformView CreatePlatformView();

        protected virtual void ConnectHandler(TPlatformView platformView) { }

        internal override void Conectar(View view)
        {
            VirtualView = (TVirtualView)view;
            var platformView = CreatePlatformView();
            PlatformView = platformView;
            ConnectHandler(platformView);
        }
    }

    public class EntryHandler : ViewHandler<Entry, AppCompatEditText>
    {
        protected override AppCompatEditText CreatePlatformView() => new();
    }

    // The web view starts loading its Source once it is connected.
    public class WebViewHandler : ViewHandler<WebView, Android.Webkit.WebView>
    {
        protected override Android.Webkit.WebView CreatePlatformView() => new();

        protected override void ConnectHandler(Android.Webkit.WebView platformView)
        {
            if (VirtualView.Source != null)
                VirtualView.Navegar(VirtualView.Source);
        }
    }
}

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application
    {
        /// <summary>
        /// The handle and ownership are ignored here, whereas MAUI hands them to Android's
        /// Application constructor for its Java peer.
        /// </summary>
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) { }

        public static MauiApplication Current { get; private set; } = null!;

        internal MauiApp MauiApp { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        // Builds the app and creates its Application.
        public override void OnCreate()
        {
            Current = this;
            MauiApp = CreateMauiApp();
            MauiApp.Services.GetRequiredService<Controls.Application>();
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Controls.Application.Current?.SendStart();
        }

        public override void OnBackPressed()
        {
            if (Controls.Application.Current?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }
}
