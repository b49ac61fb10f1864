/*
 * Builds the MAUI app with its fonts, compatibility layer, barcode reader, custom handlers for
 * CustomEntry and WebView, and the Android services looked up through DependencyService.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Handlers;
using CALDATO.Mobile.AppMaui;
using CALDATO.Mobile.AppMaui.Infraestructure;
using ZXing.Net.Maui.Controls;

namespace CALDATO.Mobile.AppMaui;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();

		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
			})
			.UseMauiCompatibility()
			.UseBarcodeReader()
			.ConfigureMauiHandlers(handlers =>
			{
				handlers.AddHandler(typeof(CustomEntry), typeof(CustomEntryHandler));
				handlers.AddHandler(typeof(WebView), typeof(WebViewHandler_Android));
			});

		// Transient, so each resolution, including the one passed to App's constructor, is a new
		// handler that keeps cookies and returns redirects instead of following them.
		builder.Services.AddTransient(sp => new HttpClientHandler
		{
			AllowAutoRedirect = false,
			UseCookies = true
		});
		builder.Services.AddHttpClient("MyHttpClient").ConfigurePrimaryHttpMessageHandler<HttpClientHandler>();

		DependencyService.Register<DownloadArquivo_Android>();
		DependencyService.Register<DadosDevice_Android>();

		return builder.Build();
	}
}
