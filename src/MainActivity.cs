/*
 * Defines the launcher activity that hosts the MAUI app. SingleTop reuses an instance already on
 * top, and the listed configuration changes go to the running activity instead of recreating it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace CALDATO.Mobile.AppMaui
{
    [Activity(
        MainLauncher = true,
        Theme = "@style/Maui.SplashTheme",
        ConfigurationChanges =
        ConfigChanges.ScreenSize |
        ConfigChanges.Orientation |
        ConfigChanges.UiMode |
        ConfigChanges.ScreenLayout |
        ConfigChanges.SmallestScreenSize |
        ConfigChanges.Density,
        LaunchMode = LaunchMode.SingleTop
    )]
    public class MainActivity : Microsoft.Maui.MauiAppCompatActivity
    {
    }
}
