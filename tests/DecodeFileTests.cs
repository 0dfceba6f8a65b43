/*
 * Drive the pick-a-picture decoder through the console phone. A picture holding a code opens the
 * decoded page and is written to the history. A picture without a code only raises an alert, and
 * an empty answer leaves both the screen and the output untouched.
 */
using Xunit;

namespace Tests
{
    public class DecodeFileTests
    {
        [Fact]
        public void PickedPictureOpensItsCodeOnTheDecodedPage()
        {
            using var phone = new TestPhone("y");
            phone.Do("tap DecodedQRfromFILE");
            var screen = phone.Do("tap CHOOSE PICTURE", phone.Picture("WIFI:S:home;T:WPA;P:secret;;"));
            Assert.StartsWith("=== Found this: ===\nWIFI:S:home;T:WPA;P:secret;;\n", screen);
            Assert.Contains("titolo=\"WIFI:S:home;T:WPA;P:secret;;\"", phone.History);
        }

        [Fact]
        public void PictureWithoutACodeAlertsAndCancellingChangesNothing()
        {
            using var phone = new TestPhone("y");
            var page = phone.Do("tap DecodedQRfromFILE");
            Assert.Equal(page, phone.Do("tap CHOOSE PICTURE", phone.NoCodePicture()));
            Assert.Contains(phone.Output, line => line.StartsWith("alert: No QR Code |"));
            var lines = phone.Output.Count;
            // The empty answer stands for a cancelled pick, and the unchanged output count shows
            // that it raises no alert.
            Assert.Equal(page, phone.Do("tap CHOOSE PICTURE", ""));
            Assert.Equal(lines, phone.Output.Count);
        }
    }
}
