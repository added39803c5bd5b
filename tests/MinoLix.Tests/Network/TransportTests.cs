using System.Text;
using MinoLix.Net;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>
    /// EmWebRequest over the native HttpWebRequest stand-in: a reply arrives whole, a failure
    /// (here a missing file) arrives as an error with no data.
    /// </summary>
    [Collection("Network")]
    public class TransportTests
    {
        private readonly NetworkFixture m_Fixture;

        public TransportTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void RepliesArriveWholeAndFailuresAsErrors()
        {
            HttpWrapper post = new HttpWrapper(m_Fixture.Server.BaseUrl + "/address", true);
            post.AddParameter("pid", new DataVariant("1"), "file", false, "");
            Assert.True(post.Connect());
            post.ApplyDefaultHeaders();
            post.WaitForResponse(null);
            Assert.Equal("", post.GetException());
            Assert.Contains("\"Springfield\"", Encoding.UTF8.GetString(post.GetData()));

            HttpWrapper missing = new HttpWrapper(m_Fixture.Server.BaseUrl + "/files/no-such-file", false);
            missing.Connect();
            missing.WaitForResponse(null);
            Assert.Null(missing.GetData());
            Assert.Contains("CURL Failure ID: 22", missing.GetException());
        }
    }
}
