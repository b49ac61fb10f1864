/*
 * Handles the Firebase Cloud Messaging callback for a new registration token: it moves the stored
 * CustomSettings.DeviceToken into LastDeviceToken, then saves the new token as DeviceToken.
 */
using Android.App;
using Firebase.Messaging;
using CALDATO.Mobile.AppMaui.Helpers;

namespace CALDATO.Mobile.AppMaui
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService_Android : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            CustomSettings.LastDeviceToken = CustomSettings.DeviceToken;
            CustomSettings.DeviceToken = token;
        }
    }
}
