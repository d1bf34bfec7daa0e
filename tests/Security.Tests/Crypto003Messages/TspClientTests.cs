using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Tsp;
using Xunit;

namespace Security.Tests.Crypto003Messages
{
	public class TspClientTests
	{
		[Fact]
		public void TheHandlerGetsAnRfc3161RequestForTheHash()
		{
			// The TSP info draws a nonce seed from SBRandom's generator, which SBRndInit would start.
			Security.Tests.Crypto003PublicKey.SeededRandom.Ensure();
			var client = new SBTSPClient.TElFileTSPClient();
			byte[] hash = SHA1.HashData(new byte[] { 1, 2, 3 });
			byte[] sent = null;
			// The handler sees the request and reports that it could not be sent.
			client.OnTimestampNeeded += (object Sender, MemoryStream Request, MemoryStream Reply, ref bool Success) =>
			{
				sent = Request.ToArray();
				Success = false;
			};

			int result = client.Timestamp(hash, out int serverResult, out int failureInfo, out byte[] reply);

			Assert.Equal(83970, result);
			var request = new TimeStampRequest(sent);
			Assert.Equal(1, request.Version);
			Assert.Equal("1.3.14.3.2.26", request.MessageImprintAlgOid);
			Assert.Equal(hash, request.GetMessageImprintDigest());
			Assert.True(request.CertReq);
			Assert.Null(request.ReqPolicy);
			// The nonce is the TSP info's random one, sent as the INTEGER's bytes.
			Assert.Equal(new Org.BouncyCastle.Math.BigInteger(client.TSPInfo.Nonce), request.Nonce);
		}
	}
}
