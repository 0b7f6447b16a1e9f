// Stand-in for ZXing.Net.MAUI.Controls (not served here). The camera is a device: CameraBarcodeReaderView
// is a plain view that decodes the frames the stand-in phone hands it, with the ZXing.Net decoder.
using ZXing.Net.Maui;

namespace ZXing.Net.Maui
{
    [Flags]
    public enum BarcodeFormat
    {
        Code128 = 1,
        Ean13 = 2,
        Itf = 4,
        QrCode = 8,
    }

    public class BarcodeReaderOptions
    {
        public BarcodeFormat Formats { get; set; }
        public bool AutoRotate { get; set; }
        public bool TryHarder { get; set; }
        public bool TryInverted { get; set; }
    }

    public class BarcodeResult
    {
        public string Value { get; init; } = string.Empty;
    }

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;

        public BarcodeResult[] Results { get; }
    }
}

namespace ZXing.Net.Maui.Controls
{
    public static class AppBuilderExtensions
    {
        /// <summary>The camera handler is the device's part; the builder is handed on.</summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }

    public class CameraBarcodeReaderView : View
    {
        static readonly Dictionary<BarcodeFormat, ZXing.BarcodeFormat> Formats = new()
        {
            [BarcodeFormat.Code128] = ZXing.BarcodeFormat.CODE_128,
            [BarcodeFormat.Ean13] = ZXing.BarcodeFormat.EAN_13,
            [BarcodeFormat.Itf] = ZXing.BarcodeFormat.ITF,
            [BarcodeFormat.QrCode] = ZXing.BarcodeFormat.QR_CODE,
        };

        public BarcodeReaderOptions Options { get; set; } = new();

        public bool IsDetecting { get; set; }

        public event EventHandler<BarcodeDetectionEventArgs>? BarcodesDetected;

        /// <summary>A camera frame, 32-bit BGRA pixels; BarcodesDetected is raised only while IsDetecting.</summary>
        public void OnFrame(byte[] pixels, int width, int height)
        {
            if (!IsDetecting)
                return;

            var reader = new BarcodeReaderGeneric
            {
                AutoRotate = Options.AutoRotate,
                Options =
                {
                    TryHarder = Options.TryHarder,
                    TryInverted = Options.TryInverted,
                    PossibleFormats = Formats.Where(f => Options.Formats.HasFlag(f.Key)).Select(f => f.Value).ToList(),
                },
            };
            var result = reader.Decode(new RGBLuminanceSource(pixels, width, height, RGBLuminanceSource.BitmapFormat.BGRA32));
            if (result != null)
                BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs([new BarcodeResult { Value = result.Text }]));
        }
    }
}
