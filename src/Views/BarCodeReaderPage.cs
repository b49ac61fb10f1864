/*
 * Shows a full-screen camera barcode scanner with a red horizontal line across its middle and
 * reports the first decoded value through BarcodeDetectedEvent. Detection stops after the first
 * hit, and if nobody listens, the page pops itself off the navigation stack. Leaving the page
 * stops detection and disconnects the camera view's handler.
 */
using Microsoft.Maui.Graphics;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace CALDATO.Mobile.AppMaui.Views
{
    public class BarCodeReaderPage : ContentPage
    {
        CameraBarcodeReaderView? _cameraBarcodeReaderView;
        public event EventHandler<string>? BarcodeDetectedEvent;

        public BarCodeReaderPage()
        {
            _cameraBarcodeReaderView = ObterLeitorCodigoBarrasView();
            _cameraBarcodeReaderView.BarcodesDetected += BarcodeDetected;
            var grid = new Grid();
            grid.Children.Add(_cameraBarcodeReaderView);
            grid.Children.Add(ObterLinhaVermelhaMeioTela());

            Content = grid;

            //No iOS o valor da question date retorna error, a causa ainda está sendo estudada.
            Content = Device.RuntimePlatform == Device.iOS ? new Label() : Content;
        }
        static CameraBarcodeReaderView ObterLeitorCodigoBarrasView()
        {
            // Accepts every barcode format, rotates frames automatically and reports a single code
            // rather than several.
            var leitor = new CameraBarcodeReaderView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Options = new BarcodeReaderOptions
                {
                    Formats = BarcodeFormats.All,
                    AutoRotate = true,
                    Multiple = false
                }
            };

            return leitor;
        }

        static Grid ObterLinhaVermelhaMeioTela()
        {
            var grid = new Grid();

            // The red box, 2 units high and centred vertically in its own grid, lies over the
            // camera view as an aiming line.
            var box = new BoxView
            {
                HeightRequest = 2,
                Color = Colors.Red,
                VerticalOptions = LayoutOptions.Center,
            };

            grid.Children.Add(box);
            return grid;
        }

        public void BarcodeDetected(object? s, BarcodeDetectionEventArgs e)
        {
            if (s != null)
            {
                var barcodeView = s as CameraBarcodeReaderView;
                if (barcodeView != null)
                {
                    // Stops further detections so later frames do not keep firing this handler.
                    barcodeView.IsDetecting = false;
                }
            }

            // Marshals to the main thread because navigation and subscribers touch the UI.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (BarcodeDetectedEvent is null)
                {
                    await Navigation.PopAsync();
                    return;
                }

                // The value is null when the event carries no results, and closing the page is
                // left to the subscriber.
                BarcodeDetectedEvent?.Invoke(this, e?.Results?.FirstOrDefault()?.Value);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _cameraBarcodeReaderView!.IsDetecting = false;
            _cameraBarcodeReaderView.Handler?.DisconnectHandler();
        }
    }
}
