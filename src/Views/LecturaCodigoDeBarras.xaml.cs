/*
 * Scanning page that configures the camera reader for four barcode formats. On the first detection
 * it stops scanning and returns to the previous page, passing the decoded value as the ScanResult
 * query parameter.
 */
using WMSMobile.ViewModels;
using ZXing.Net.Maui;

namespace WMSMobile.Views;

public partial class LecturaCodigoDeBarras : ContentPage
{
    private LecturaCodigoDeBarrasViewModel _viewModel;
    public LecturaCodigoDeBarras()
    {
        InitializeComponent();
        BarcodeReaderConfig();
        _viewModel = new LecturaCodigoDeBarrasViewModel();
        BindingContext = _viewModel;
    }
    private void BarcodeReaderConfig()
    {
        BarcodeReader.Options = new BarcodeReaderOptions
        {
            Formats = BarcodeFormat.Code128 | BarcodeFormat.Ean13 | BarcodeFormat.Itf | BarcodeFormat.QrCode,
            AutoRotate = true,
            TryHarder = true,
            TryInverted = true,
        };
    }

    private void BarcodeReader_BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        // Stops detection before anything else so later frames raise no further events while
        // navigating back.
        BarcodeReader.IsDetecting = false;
        var first = e.Results?.FirstOrDefault();
        if (first is null)
            return;
        // Navigation is marshalled through the page's dispatcher, since Shell navigation must run
        // on the UI thread.
        Dispatcher.DispatchAsync(async () =>
        {
            ShellNavigationQueryParameters queryParams = new ShellNavigationQueryParameters()
            {
                { "ScanResult", first.Value }
            };

            await Shell.Current.GoToAsync("..", queryParams);
        });
    }
}
