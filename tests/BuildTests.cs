using Xunit;

namespace Security.Tests
{
    public class BuildTests
    {
        [Fact]
        public void ScanResultKeepsItsNumbers()
        {
            Assert.Equal(7, (int)SelnoTra.SCAN_RESULT.SCAN_EXCEPTION);
        }
    }
}
