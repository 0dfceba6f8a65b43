/*
 * Exercise the Generate tab. Each test opens a form tile, fills its fields with set commands and
 * taps Generate, then reads the produced picture back from the static GenerateQR.qrCodeImage
 * through TestPhone.Decode. Saving and sharing are checked through the output lines and the files
 * under the temporary home. Failed generation is recognised by the screen staying on the form.
 */
using System.IO;
using System.Linq;
using Universal_QR_Code;
using Xunit;
using static QRCoder.PayloadGenerator;

namespace Tests
{
    public class GenerateTests
    {
        /// <summary>
        /// Every test starts from a fresh phone whose camera question is answered yes, then moves
        /// to the Generate tab and the named tile; the caller owns and disposes the returned phone.
        /// </summary>
        static TestPhone OnForm(string tile)
        {
            var phone = new TestPhone("y");
            phone.Do("tap Generate");
            phone.Do("tap " + tile);
            return phone;
        }

        [Fact]
        public void TextTileGeneratesAnImageOfTheText()
        {
            using var phone = OnForm("Text");
            Assert.Equal("=== QR Type: text ===\nGenerated QR Code has no expiration time\nentryText: ()\n[Generate]", phone.Screen);
            phone.Do("set entryText hello");
            Assert.Equal("===  ===\n(image 290x290 px)\n[Save]\n[Share]", phone.Do("tap Generate"));
            Assert.Equal("hello", TestPhone.Decode(GenerateQR.qrCodeImage));
            Assert.Contains("interstitial ad", phone.Output);
        }

        [Fact]
        public void WiFiTileGeneratesItsPayload()
        {
            using var phone = OnForm("WiFi");
            phone.Do("set ssid home");
            phone.Do("set password secret");
            phone.Do("set authenticationMode WPA2");
            phone.Do("tap Generate");
            // The form's WPA2 choice is expected to produce the same payload that QRCoder builds
            // for WiFi.Authentication.WPA.
            Assert.Equal(new WiFi("home", "secret", WiFi.Authentication.WPA).ToString(), TestPhone.Decode(GenerateQR.qrCodeImage));
        }

        [Fact]
        public void GenerateWithTheTextUntouchedOrAnEmailTooLongForAQRCodeStaysOnTheForm()
        {
            using var phone = OnForm("Text");
            var form = phone.Screen;
            Assert.Equal(form, phone.Do("tap Generate"));

            phone.Do("back");
            phone.Do("tap Email");
            phone.Do("set tomail a@example.com");
            // A 3000-character body is too long to fit in a QR code, so Generate must return the
            // unchanged form.
            form = phone.Do("set bodymail " + new string('x', 3000));
            Assert.Equal(form, phone.Do("tap Generate"));
        }

        [Fact]
        public void SaveWritesThePictureAndShareSharesIt()
        {
            using var phone = OnForm("Url");
            phone.Do("set entryText example.com");
            phone.Do("tap Generate");
            // The y answers the storage permission question; Single also fails if saving wrote
            // more or fewer than one qr.jpg file.
            phone.Do("tap Save", "y");
            Assert.Contains(phone.Output, line => line.StartsWith("alert: Saved |"));
            var saved = Directory.GetFiles(Path.Combine(phone.Home, "Pictures", "QRCode"), "*qr.jpg").Single();
            Assert.Equal("example.com", TestPhone.Decode(File.ReadAllBytes(saved)));
            phone.Do("tap Share");
            Assert.Contains(phone.Output, line => line.StartsWith("file shared: " + Path.Combine(phone.Home, "Pictures", "QRCode")));
        }

        [Fact]
        public void SaveRefusedAsksForThePermission()
        {
            using var phone = OnForm("Text");
            phone.Do("set entryText hello");
            phone.Do("tap Generate");
            phone.Do("tap Save", "n");
            Assert.Contains(phone.Output, line => line.StartsWith("alert: Permission needed |"));
            // With the permission refused, the picture folder is never created.
            Assert.False(Directory.Exists(Path.Combine(phone.Home, "Pictures", "QRCode")));
        }
    }
}
