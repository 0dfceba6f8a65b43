/*
 * Walk the History tab through its empty, filled, reopened and deleted states, checking both the
 * listed screen and the History.txt file under the temporary home.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class HistoryTests
    {
        [Fact]
        public void HistoryListsReopensAndDeletesScans()
        {
            using var phone = new TestPhone("y");
            Assert.EndsWith("[History] | Settings\nGo back, Scan some QR Code!", phone.Do("tap History"));
            phone.Do("tap Scan");
            phone.Do("camera " + phone.Picture("hello world"));
            phone.Do("back");
            phone.Do("camera " + phone.Picture("first. second"));
            phone.Do("back");
            // Entries are listed newest first.
            Assert.EndsWith("[History] | Settings\n- first. second\n- hello world", phone.Do("tap History"));

            Assert.StartsWith("=== Found this: ===\nhello world\n", phone.Do("tap hello world"));
            // Reopening an entry from the list does not append a second history line.
            Assert.Equal(2, Regex.Matches(phone.History, "titolo=").Count);

            phone.Do("back");
            Assert.EndsWith("[History] | Settings\n- first. second", phone.Do("menu hello world Delete"));
            Assert.DoesNotContain("hello world", phone.History);
            phone.Do("tap Settings");
            // Leaving for Settings and coming back rebuilds the list, which must still lack the
            // deleted entry.
            Assert.EndsWith("[History] | Settings\n- first. second", phone.Do("tap History"));
        }
    }
}
