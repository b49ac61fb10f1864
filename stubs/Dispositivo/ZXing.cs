// Stand-in for ZXing.Net.Maui and ZXing.Net.Maui.Controls: the camera view that reads barcodes. The stand-in device shows
// it a code (its command "codigo").
namespace ZXing.Net.Maui
{
    [Flags]
    public enum BarcodeFormats { None = 0, All = ~0 }

    public class BarcodeReaderOptions
    {
        public BarcodeFormats Formats { get; set; }
        public bool AutoRotate { get; set; }
        public bool Multiple { get; set; }
    }

    public class BarcodeResult(string value)
    {
        public string Value => value;
    }

    public class BarcodeDetectionEventArgs(BarcodeResult[] results) : EventArgs
    {
        public BarcodeResult[] Results => results;
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        public BarcodeReaderOptions? Options { get; set; }
        public bool IsDetecting { get; set; } = true;

        public event EventHandler<BarcodeDetectionEventArgs>? BarcodesDetected;

        // The camera sees a code; raised on the camera's thread while it is detecting.
        internal void Detectar(string codigo)
        {
            if (IsDetecting)
                BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs([new BarcodeResult(codigo)]));
        }
    }

    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}
