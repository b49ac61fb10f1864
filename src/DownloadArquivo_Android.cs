/*
 * Android implementation of IDownloadArquivo, registered with DependencyService in MauiProgram,
 * that hands a file download to the system DownloadManager.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.Maui.ApplicationModel;
using CALDATO.Mobile.AppMaui.Infraestructure;

namespace CALDATO.Mobile.AppMaui
{
    internal class DownloadArquivo_Android : IDownloadArquivo
    {
        public void Download(string url, string nomeArquivo)
        {
            DownloadManager.Request request = new DownloadManager.Request(Android.Net.Uri.Parse(url));
            // Media scanning is requested only from Lollipop up to, but not including, Android 10.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop && Build.VERSION.SdkInt < BuildVersionCodes.Q)
                request.AllowScanningByMediaScanner();

            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, nomeArquivo);
            DownloadManager dm = Android.App.Application.Context.GetSystemService(Android.Content.Context.DownloadService) as DownloadManager;

            // If the download service is unavailable, the request is dropped without any error.
            if (dm != null)
                dm.Enqueue(request);
        }
    }
}
