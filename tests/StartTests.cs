/*
 * Checks the start screen: five tabs with Scan selected, the camera view and an ad.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsIntoFiveTabsOnTheCamera()
        {
            using var phone = new TestPhone("y");
            Assert.StartsWith("=== Codex ===\ntabs: [Scan] | Scan | Generate | History | Settings\n[camera]\n[ad]", phone.Screen);
        }
    }
}
