/*
 * Checks GetAction's two button mappings and ScanFromAction's key lookup, chaining each action
 * straight into its scan code.
 */
using RemoteCS;
using Xunit;

namespace RemoteCS.Tests
{
    public class UtilitiesTests
    {
        /// <summary>
        /// Matches Utilities' private KEY_UNDEFINED, returned for codes neither mapping holds; keep
        /// them equal.
        /// </summary>
        private const int KEY_UNDEFINED = 9;
        private const int Space = 0x39, Left = 0xE04B, Right = 0xE04D;

        [Fact]
        public void EachMappingGivesItsOwnKeyForAButton()
        {
            byte[] frame = { 0x21, 0x01, 0x05 };
            Assert.Equal(Left, Utilities.ScanFromAction(Utilities.GetAction(frame, false)));
            // GamePlan maps 0x21 to action 2, not 1, so Right replaces Left.
            Assert.Equal(Right, Utilities.ScanFromAction(Utilities.GetAction(frame, true)));
            Assert.Equal(Space, Utilities.ScanFromAction(Utilities.GetAction(new byte[] { 0x20, 0x01, 0x05 }, true)));
        }

        [Fact]
        public void Code36GivesAKeyInBothMappings()
        {
            // 36 is 0x24: action 4 (Down) by default, 3 (Up) in GamePlan; the second byte is never
            // read.
            byte[] frame = { 36, 0x00, 0x05 };
            Assert.NotEqual(-1, Utilities.ScanFromAction(Utilities.GetAction(frame, false)));
            Assert.NotEqual(-1, Utilities.ScanFromAction(Utilities.GetAction(frame, true)));
        }

        [Fact]
        public void CommandoByteMapsLikeTheFrameWithTheSameCode()
        {
            Assert.Equal(Utilities.GetAction(new byte[] { 0x23, 0x01, 0x05 }, false),
                         Utilities.GetAction(new byte[] { 0x23, 0x00, 0x00 }, false));
        }

        [Fact]
        public void UnknownCodeReleasesAndPressesNothing()
        {
            Assert.Equal(KEY_UNDEFINED, Utilities.GetAction(new byte[] { 0x99, 0x01, 0x05 }, false));
            Assert.Equal(KEY_UNDEFINED, Utilities.GetAction(new byte[] { 0x99, 0x01, 0x05 }, true));
            // Action 9 lies past the nine scan codes, so ScanFromAction returns -1.
            Assert.Equal(-1, Utilities.ScanFromAction(KEY_UNDEFINED));
        }
    }
}
