/*
 * Checks StateHelper's per-path cache of process amounts, which returns 0.65 for unknown or
 * cleared paths, and its RAW test by file extension.
 */
using Air.UI.Helpers;
using Xunit;

namespace Air.Tests
{
    public class AirUITests
    {
        [Fact]
        public void AmountIsKeptByPathWithDefaultAndCleared()
        {
            StateHelper.AddProcessAmountForImage("/photos/a.jpg", 0.3);

            Assert.Equal(0.3, StateHelper.GetProcessAmountForImage("/photos/a.jpg"));
            Assert.Equal(0.65, StateHelper.GetProcessAmountForImage("/photos/b.jpg"));

            // The cache is static, so clearing it here also empties it for any other test that
            // uses it.
            StateHelper.ClearProcessAmountCache();
            Assert.Equal(0.65, StateHelper.GetProcessAmountForImage("/photos/a.jpg"));
        }

        [Fact]
        public void RawIsToldByExtension()
        {
            Assert.True(StateHelper.IsRaw(".NEF"));
            Assert.False(StateHelper.IsRaw(".jpg"));
        }
    }
}
