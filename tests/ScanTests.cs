/*
 * Cover the Scan tab. Camera frames, given as picture paths, open the decoded page, which offers
 * Open Link only for link-like text and may open the link by itself. Two tests reach into the live
 * page tree instead: one pushes raw frames into the ZXing scanner view and runs the stub loop, and
 * the other calls the resolution picker directly. A phone started with n shows the camera
 * permission path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Universal_QR_Code;
using Xamarin.Forms;
using Xunit;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Tests
{
    public class ScanTests
    {
        [Fact]
        public void CameraScanOpensDecodedPageSavesItAndOpensALinkOnce()
        {
            using var phone = new TestPhone("y");
            var screen = phone.Do("camera " + phone.Picture("https://example.com/a"));
            Assert.StartsWith("=== Found this: ===\nhttps://example.com/a\n[ad]\n[Open Link]\n[Copy]\n[Share]", screen);
            Assert.Single(phone.Output, "link opened: https://example.com/a");
            Assert.Contains("interstitial ad", phone.Output);

            phone.Do("camera " + phone.Picture("hello world"));
            // A scan made while the decoded page is on top does not replace it.
            Assert.Contains("https://example.com/a", phone.Screen);

            phone.Do("back");
            Assert.Equal("=== Found this: ===\nhello world\n[ad]\n[Copy]\n[Share]", phone.Do("camera " + phone.Picture("hello world")));
            phone.Do("tap Copy");
            Assert.Contains("clipboard set: hello world", phone.Output);
            Assert.Contains("toast: Copied", phone.Output);
            phone.Do("tap Share");
            Assert.Contains("text shared: hello world", phone.Output);
            Assert.Contains("titolo=\"hello world\"", phone.History);
            Assert.Contains("titolo=\"https://example.com/a\"", phone.History);
        }

        [Fact]
        public void ResultsRaisedBeforeThePushRunsOpenOneDecodedPage()
        {
            using var phone = new TestPhone("y");
            var navigation = (NavigationPage)phone.Phone.App.MainPage;
            var scan = (MainPage)((TabbedPage)navigation.CurrentPage).Children[0];
            // The scanner is found by walking the tab's layout: the StackLayout content, its first
            // child Grid, then the single ZXingScannerView inside it.
            var scanner = ((Grid)((StackLayout)scan.Content).Children[0]).Children.OfType<ZXingScannerView>().Single();
            var frame = File.ReadAllBytes(phone.Picture("hello"));
            scanner.SendFrame(frame);
            // Both frames are sent before the loop runs, so both results arrive before the first
            // page push has happened.
            scanner.SendFrame(frame);
            Stubs.PhoneHost.Loop.RunUntilIdle();
            // Two entries are the root page plus exactly one decoded page.
            Assert.Equal(2, navigation.NavigationStack.Count);
        }

        [Fact]
        public void RefusedCameraShowsEnableCameraWhichOpensTheSettingsScreen()
        {
            using var phone = new TestPhone("n");
            Assert.Contains("[Enable Camera]", phone.Screen);
            Assert.DoesNotContain("[camera]", phone.Screen);
            phone.Do("tap Enable Camera");
            Assert.Contains("settings screen opened", phone.Output);
        }

        [Theory]
        [InlineData("example.com", "http://example.com", true, true)]
        [InlineData("end. next", "end. next", false, false)]
        [InlineData("httpfoo", "httpfoo", true, false)]
        public void DecodedPageLinkRules(string scanned, string shown, bool openLink, bool openedByItself)
        {
            using var phone = new TestPhone("y");
            var screen = phone.Do("camera " + phone.Picture(scanned));
            Assert.StartsWith("=== Found this: ===\n" + shown + "\n", screen);
            Assert.Equal(openLink, screen.Contains("[Open Link]"));
            Assert.Equal(openedByItself, phone.Output.Contains("link opened: " + shown));
        }

        [Fact]
        public void CameraResolutionMatchesTheDisplayAspectThenItsHeight()
        {
            using var phone = new TestPhone("y");
            var tabs = (TabbedPage)((NavigationPage)phone.Phone.App.MainPage).CurrentPage;
            var scan = (MainPage)tabs.Children[0];
            CameraResolution R(int w, int h) => new CameraResolution { Width = w, Height = h };
            // Three of the offered sizes are 16:9 and the last is 4:3.
            var offered = new List<CameraResolution> { R(1280, 720), R(1920, 1080), R(3840, 2160), R(2048, 1536) };
            Assert.Same(offered[2], scan.SelectLowestResolutionMatchingDisplayAspectRatio(offered));
            // With only the 4:3 entry offered, nothing matches and null comes back.
            Assert.Null(scan.SelectLowestResolutionMatchingDisplayAspectRatio(offered.Skip(3).ToList()));
        }
    }
}
