/*
 * Check that the Settings tab changes what other tabs do. The open-link switch, the image size
 * stepper and the colour reach Scan and Generate, and the permission switch opens the system
 * settings. The subscription page buys, restores and hides ads through the shared
 * CrossInAppBilling.Current stub.
 */
using Plugin.InAppBilling;
using StbImageSharp;
using Universal_QR_Code;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsStoreWhatScanAndGenerateUse()
        {
            using var phone = new TestPhone("y");
            phone.Do("tap Settings");
            phone.Do("set openlinkswitch off");
            // A stepper value of 2000 is not accepted, and the resolution stays at 1500.
            Assert.Contains("Image Resolution 1500x1500\nvaluestepper: 1500", phone.Do("set valuestepper 2000"));
            phone.Do("set valuestepper 600");
            // The answer #FFFF00 is the colour the picker returns.
            phone.Do("tap Choose color", "#FFFF00");

            phone.Do("tap Scan");
            Assert.Contains("[Open Link]", phone.Do("camera " + phone.Picture("https://example.com/a")));
            Assert.DoesNotContain(phone.Output, line => line.StartsWith("link opened"));

            phone.Do("back");
            phone.Do("tap Generate");
            phone.Do("tap Text");
            phone.Do("set entryText hi");
            // The stepper value 600 is what yields this 580x580 picture.
            Assert.Contains("(image 580x580 px)", phone.Do("tap Generate"));
            var image = ImageResult.FromMemory(GenerateQR.qrCodeImage, ColorComponents.RedGreenBlueAlpha);
            // The first RGBA pixel of the decoded picture must be opaque yellow, the chosen
            // colour.
            Assert.Equal(new byte[] { 255, 255, 0, 255 }, image.Data[..4]);
        }

        [Fact]
        public void PermissionSwitchOpensSettingsWhileOneIsMissing()
        {
            using var phone = new TestPhone("y");
            phone.Do("tap Settings");
            // Only the camera question was answered, and turning the switch on sends the user to
            // the settings screen.
            phone.Do("set permissionAll on");
            Assert.Contains("settings screen opened", phone.Output);
        }

        [Fact]
        public void UnpaidUserCannotBuyOrRestore()
        {
            using var phone = new TestPhone("y");
            phone.Do("tap Settings");
            var pro = phone.Do("tap PRO - REMOVE ADS and more");
            Assert.Contains("[Monthly subscription]\n[Yearly subscription]\n[Restore]", pro);
            phone.Do("tap Monthly subscription");
            // With no recorded purchase, both buying and restoring end in an alert rather than
            // unlocking.
            Assert.Contains("alert:  | Did not purchase, try again later | OK", phone.Output);
            phone.Do("tap Restore");
            Assert.Contains("alert:  | Did not manage to Restore, no in-app purchase has been placed here. | OK", phone.Output);
            phone.Do("tap Terms of Use and Privacy");
            Assert.Contains("link opened: https://terms.example/p/terms-of-use-subscription-subscriptions.html", phone.Output);
            Assert.Contains("[PRO - REMOVE ADS and more]", phone.Do("tap X"));
        }

        [Fact]
        public void RecordedPurchaseIsRestoredAndStopsTheAds()
        {
            // The recorded purchase is disposed at the end of the test, so the billing stub, which
            // the whole process shares, does not carry it into later tests.
            using var purchase = CrossInAppBilling.Current.RecordPurchase("11");
            using var phone = new TestPhone("y");
            Assert.DoesNotContain("[ad]", phone.Screen);
            phone.Do("tap Settings");
            phone.Do("tap switchSUB");
            phone.Do("tap Restore");
            Assert.Contains(phone.Output, line => line.Contains("monthly subscription has been restored"));
            Assert.Contains("[PRO VERSION is UNLOCKED]", phone.Do("tap X"));

            phone.Do("tap Scan");
            Assert.DoesNotContain("[ad]", phone.Do("camera " + phone.Picture("hello world")));
            Assert.DoesNotContain("interstitial ad", phone.Output);
        }
    }
}
