/*
 * Builds the MAUI app by registering App, the community toolkit, two fonts and the ZXing barcode
 * reader, then the dependency-injection services.
 */
using CommunityToolkit.Maui;
using Microsoft.Extensions.Logging;
using WMSMobile.Services;
using ZXing.Net.Maui.Controls;
using WMSMobile.Views;
using WMSMobile.ViewModels;

namespace WMSMobile;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
			.ConfigureFonts(fonts =>
			{
				// The second argument is the alias XAML uses to refer to each font file.
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
			})
            .UseBarcodeReader();

		// One communication service instance is shared by the whole app, while pages and view
		// models are transient, with a new instance per resolve.
		builder.Services.AddSingleton<ISPrinemexComunication, SPrinemexComunication>();

		builder.Services.AddTransient<MainPage>();
		builder.Services.AddTransient<MainPageViewModel>();

		builder.Services.AddTransient<LecturaCodigoDeBarras>();
		builder.Services.AddTransient<LecturaCodigoDeBarrasViewModel>();

		builder.Services.AddTransient<ProductoLeido>();
		builder.Services.AddTransient<ProductosLeidosViewModel>();

		builder.Services.AddTransient<ProductosAIngresar>();

		return builder.Build();
	}
}
