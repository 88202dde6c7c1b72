/*
 * Tests the licence code with no dongle: start fails while CanWork allows demo mode, and
 * connection strings encode and decode the same way whichever flag is passed.
 */
using Xunit;

namespace ZenleLor.Common.Tests
{
    /// <summary>The dongle licence without a key: demo mode; the connection string falls back to 3DES.</summary>
    public class LicenceTests
    {
        [Fact]
        public void WithoutDongleTheProgramRunsInDemoMode()
        {
            Assert.False(Shilding.Start(0));
            Assert.Equal(1, Shilding.CanWork);
            // Port 1 with a one-second timeout gives a server address that fails fast.
            Assert.False(Shild.Start(0, "Data Source=127.0.0.1,1;Connect Timeout=1"));
            Shilding.Stop();
        }

        [Fact]
        public void ConnectionStringIsSealedWithTripleDesWithoutDongle()
        {
            const string cs = "Data Source=srv;Initial Catalog=db;User ID=u;Password=p";

            string sealedText = Shilding.Encode(cs, false);

            Assert.DoesNotContain("srv", sealedText);
            // Without a dongle the flag changes neither the encoded text nor the decoded result.
            Assert.Equal(sealedText, Shilding.Encode(cs, true));
            Assert.Equal(cs, Shilding.Decode(sealedText, true));
            Assert.Equal(cs, Shilding.Decode(sealedText, false));
            Assert.Equal("", Shilding.Decode(System.Convert.ToBase64String(new byte[8]), true));
        }
    }
}
