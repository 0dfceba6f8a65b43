using System;
using System.IO;
using QRCoder;
using StbImageSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

[assembly: Dependency(typeof(Universal_QR_Code.ShareorSave))]
namespace Universal_QR_Code
{
    // The app's platform code for GenerateQR.IShareorSave (the phone projects held it).
    public class ShareorSave : GenerateQR.IShareorSave
    {
        public string GetFolderImagePublic() => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        public BinaryBitmap ReadQR(byte[] value)
        {
            var image = ImageResult.FromMemory(value, ColorComponents.RedGreenBlueAlpha);
            // RGBA was requested above, so Data holds four bytes per pixel, as RGBA32 expects.
            return new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32)));
        }

        // Nothing indexes pictures on this phone.
        public void UpdateFolderStatus(string path) { }

        // No caller in the app.
        public void DoSpecialTask() { }

        // No caller in the app.
        public void CheckSizeCamera() { }

        public void SaveQR(byte[] image) => Save(image);

        public async void ShareQR(byte[] value) =>
            await Share.RequestAsync(new ShareFileRequest { Title = "QR Code", File = new ShareFile(Save(value)) });

        // A PNG of about size x size pixels: black modules on the background colour (#AARRGGBB).
        public byte[] GenerateQR(string value, int size, string backColorQR)
        {
            var data = new QRCodeGenerator().CreateQrCode(value, QRCodeGenerator.ECCLevel.M);
            var back = Color.FromHex(backColorQR);
            var light = new[] { back.R, back.G, back.B, back.A };
            // Pixels per module are size / module count, floored, and at least 1. For example,
            // size 300 with a 29-module matrix gives 10, so the image is 290 pixels. The image is
            // larger than size only when size is below the module count.
            return new PngByteQRCode(data).GetGraphic(Math.Max(1, size / data.ModuleMatrix.Count), new byte[] { 0, 0, 0, 255 },
                Array.ConvertAll(light, c => (byte)Math.Round(c * 255)), true);
        }

        string Save(byte[] image)
        {
            var folder = Path.Combine(GetFolderImagePublic(), "QRCode");
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, DateTime.Now.Ticks + "qr.jpg");
            File.WriteAllBytes(file, image);
            return file;
        }
    }
}
