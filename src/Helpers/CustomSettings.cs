/*
 * Exposes three persisted values as static properties backed by MAUI Preferences, so each get and
 * set goes straight to the platform key-value store with no in-memory cache.
 */
using Microsoft.Maui.Storage;

namespace CALDATO.Mobile.AppMaui.Helpers
{
    public static class CustomSettings
    {

        private const string DeviceTokenKey = "token_device";
        /// <summary>
        /// Returned when nothing has been stored under the key yet, so an unset token reads as an
        /// empty string rather than null.
        /// </summary>
        private static readonly string DeviceTokenDefault = string.Empty;


        private const string LastDeviceTokenKey = "last_token_device";
        private static readonly string LastDeviceTokenDefault = string.Empty;

        private const string NumeroSerieKey = "numero_serie";
        /// <summary>
        /// Reads as 0 until a value is first set.
        /// </summary>
        private static readonly int NumeroSerieDefault = 0;

        public static string DeviceToken
        {
            get => Preferences.Get(DeviceTokenKey, DeviceTokenDefault);
            set => Preferences.Set(DeviceTokenKey, value);
        }

        public static string LastDeviceToken
        {
            get => Preferences.Get(LastDeviceTokenKey, LastDeviceTokenDefault);
            set => Preferences.Set(LastDeviceTokenKey, value);
        }

        public static int NumeroSerie
        {
            get => Preferences.Get(NumeroSerieKey, NumeroSerieDefault);
            set => Preferences.Set(NumeroSerieKey, value);
        }
    }
}
