/*
 * Stores a notification counter in device preferences and exposes a fixed sender id.
 */
using CALDATO.Mobile.AppMaui.Helpers;

namespace CALDATO.Mobile.App.Droid.Helpers
{
    public static class CustomSettings
    {
        private const string NotificationIdKey = "notification_id";
        private static readonly int NotificationIdDefault = 0;

        private const string SenderIdValue = "YOUR_FCM_SENDER_ID";

        public static int NotificationId
        {
            get => Preferences.Get(NotificationIdKey, NotificationIdDefault);
            set => Preferences.Set(NotificationIdKey, value);
        }

        public static string SenderId => SenderIdValue;

        /// <summary>
        /// Returns the stored value and saves it plus one: a stored 5 yields 5 and leaves 6, and
        /// the first call on a fresh install yields 0.
        /// </summary>
        public static int GetUniqueNotificationId()
        {
            var uniqueNotificationId = NotificationId;
            NotificationId++;

            return uniqueNotificationId;
        }
    }
}
