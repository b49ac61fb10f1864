using Android.App;
using Android.Content.PM;

namespace CALDATO.Mobile.AppMaui
{
    [Activity(
        Theme = "@style/Maui.SplashTheme",
        MainLauncher = false,
        NoHistory = true,
        // Prevent the splash screen from being restarted if the user switches away from the app, or interacts with notifications.
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        Exported = true)
    ]
    public class SplashActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
        }
    }
}
