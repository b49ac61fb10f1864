// Stand-in for MAUI Essentials (Preferences, SecureStorage, Connectivity, DeviceInfo, MainThread, Launcher) on the stand-in
// device: what they keep lives in the device's data folder; the network is the device's switch.
using CALDATO.Mobile.AppMaui.Simulador;
using Newtonsoft.Json.Linq;

namespace Microsoft.Maui.Storage
{
    public static class Preferences
    {
        public static T Get<T>(string key, T defaultValue) => new Armazenamento("preferences").Get(key, defaultValue);

        public static void Set<T>(string key, T value) => new Armazenamento("preferences").Alterar(dados => dados[key] = JToken.FromObject(value!));
    }

    public class SecureStorage
    {
        private readonly Armazenamento armazenamento = new("secure_storage");

        public static SecureStorage Default { get; } = new();

        public Task<string?> GetAsync(string key) => Task.FromResult(armazenamento.Get<string?>(key, null));

        public Task SetAsync(string key, string value)
        {
            armazenamento.Alterar(dados => dados[key] = value);
            return Task.CompletedTask;
        }

        public bool Remove(string key)
        {
            var removido = false;
            armazenamento.Alterar(dados => removido = dados.Remove(key));
            return removido;
        }
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class Connectivity
    {
        public static Connectivity Current { get; } = new();

        /// <summary>
        /// The stub only reads the device's network switch, so it gives Internet or None and never
        /// Local, ConstrainedInternet or Unknown, as MAUI can.
        /// </summary>
        public NetworkAccess NetworkAccess => Dispositivo.Atual.RedeLigada ? NetworkAccess.Internet : NetworkAccess.None;
    }
}

namespace Microsoft.Maui.Devices
{
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new("Android");
        public static DevicePlatform iOS { get; } = new("iOS");
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// This is fixed at Android here, whereas MAUI reports the platform the app is actually
        /// running on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        public static bool IsMainThread => Dispositivo.Atual.NaLinhaPrincipal;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Dispositivo.Atual.Postar(action);
        }
    }

    // The external browser: the device notes each address it is handed.
    public static class Launcher
    {
        /// <summary>
        /// This stub opens nothing and always returns true, unlike MAUI, which launches the URI and
        /// reports whether it could.
        /// </summary>
        public static Task<bool> OpenAsync(Uri uri)
        {
            Dispositivo.Atual.Eventos.Add($"navegador externo: {uri.OriginalString}");
            return Task.FromResult(true);
        }
    }
}

// The other namespaces that the MAUI SDK's global usings name.
namespace Microsoft.Maui.Controls.Xaml { }
namespace Microsoft.Maui.Controls.Platform { }
namespace Microsoft.Maui.ApplicationModel.Communication { }
namespace Microsoft.Maui.ApplicationModel.DataTransfer { }
namespace Microsoft.Maui.Authentication { }
namespace Microsoft.Maui.Devices.Sensors { }
namespace Microsoft.Maui.Media { }
namespace Microsoft.Maui.Accessibility { }
