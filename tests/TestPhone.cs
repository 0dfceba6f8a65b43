/*
 * Wrap the console Phone for tests. Every command goes through Do, which queues any answers to
 * questions the command will ask and keeps the returned screen text. Helper methods write QR and
 * code-free PNG pictures into the temporary home, and Decode reads generated bytes back into text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConsolePhone;
using QRCoder;
using Universal_QR_Code;
using ZXing;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The console phone in a test: its own HOME, the user's answers given up front, the output lines kept.
    public sealed class TestPhone : IDisposable
    {
        public readonly string Home = Directory.CreateTempSubdirectory("codex").FullName;
        public readonly List<string> Output = new();
        readonly Queue<string> answers;
        public string Screen;

        public TestPhone(params string[] answers)
        {
            this.answers = new Queue<string>(answers);
            // HOME is set for the whole process, so test parallelization is turned off for the
            // assembly.
            Environment.SetEnvironmentVariable("HOME", Home);
            // Each question the app asks takes the next queued answer; Dequeue throws if the test
            // queued none.
            Phone = new Phone(Output.Add, question => this.answers.Dequeue());
            Screen = Phone.Start();
        }

        public Phone Phone { get; }
        public string History => File.ReadAllText(Path.Combine(Home, "Documents", "History.txt"));

        public string Do(string command, params string[] answers)
        {
            foreach (var answer in answers) this.answers.Enqueue(answer);
            return Screen = Phone.Do(command);
        }

        public string Picture(string text)
        {
            // A fresh Guid name lets one test write several pictures without overwriting any of
            // them.
            var path = Path.Combine(Home, Guid.NewGuid() + ".png");
            File.WriteAllBytes(path, new PngByteQRCode(new QRCodeGenerator().CreateQrCode(text, QRCodeGenerator.ECCLevel.M)).GetGraphic(8));
            return path;
        }

        public string NoCodePicture()
        {
            var path = Path.Combine(Home, "landscape.png");
            var pixels = new byte[64 * 64 * 3];
            // The bytes cycle through i*7 mod 251, giving a varied picture in which the tests
            // expect no code to be found.
            for (var i = 0; i < pixels.Length; i++) pixels[i] = (byte)(i * 7 % 251);
            using var file = File.Create(path);
            new StbImageWriteSharp.ImageWriter().WritePng(pixels, 64, 64, StbImageWriteSharp.ColorComponents.RedGreenBlue, file);
            return path;
        }

        // Read back with the app's own ShareorSave.ReadQR, as DecodedQRfromFILE does.
        public static string Decode(byte[] picture) => new MultiFormatReader().decode(new ShareorSave().ReadQR(picture))?.Text;

        /// <summary>
        /// Deletes the whole temporary home, including saved pictures and History.txt.
        /// </summary>
        public void Dispose() => Directory.Delete(Home, true);
    }
}
