// Stand-in for ZXing.Net.Mobile and ZXing.Net.Mobile.Forms: the camera scanner view, its options and overlay.
// The phone hands the view what the camera sees; a visible, scanning and analysing view decodes it with the
// served ZXing.Net (pixels from StbImageSharp) and raises OnScanResult.
using System.Collections.Generic;
using StbImageSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);
        public event ScanResultDelegate OnScanResult;
        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; }
        public MobileBarcodeScanningOptions Options { get; set; } = new();

        // A camera frame: the picture the camera sees (PNG, JPEG or BMP bytes).
        public void SendFrame(byte[] picture)
        {
            if (!IsVisible || !IsScanning || !IsAnalyzing) return;
            var image = ImageResult.FromMemory(picture, ColorComponents.RedGreenBlueAlpha);
            var reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = Options.PossibleFormats;
            reader.Options.TryHarder = true;
            var result = reader.Decode(new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32));
            if (result != null) OnScanResult?.Invoke(result);
        }
    }

    public class ZXingDefaultOverlay : Grid { }
}
