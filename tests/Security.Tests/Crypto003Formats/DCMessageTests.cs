using SBDC;
using SBDCEnc;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class DCMessageTests
	{
		[Fact]
		public void BatchReloadsThroughFactory()
		{
			TElDCOperationRequestMessage Request = new TElDCOperationRequestMessage();
			Request.Name = "sign-1";
			Request.OperationID = "op-7";
			Request.Source = new byte[] { 0x01, 0xAB, 0xFF };
			Request.IncludeKeysInResponse = false;
			TElDCBatchMessage Batch = new TElDCBatchMessage();
			Batch.Add(Request, true);
			Batch.Add(new TElDCErrorMessage { Name = Request.Name }, false);

			TElDCNode Node = new TElDCNode();
			Batch.SaveToNode(Node);
			Assert.Equal("Message.Batch", Node.ReadString("MessageType", "", true));

			TElDCBatchMessage Loaded = Assert.IsType<TElDCBatchMessage>(new TElDCMessageFactory().CreateInstance(Node));
			Assert.Equal(2, Loaded.Count);
			TElDCOperationRequestMessage Back = Assert.IsType<TElDCOperationRequestMessage>(Loaded[0]);
			Assert.Equal("sign-1", Back.Name);
			Assert.Equal("op-7", Back.OperationID);
			Assert.Equal(new byte[] { 0x01, 0xAB, 0xFF }, Back.Source);
			Assert.False(Back.IncludeKeysInResponse);
			// The error message keeps its name.
			Assert.Equal("sign-1", Assert.IsType<TElDCErrorMessage>(Loaded[1]).Name);
		}

		[Fact]
		public void UnknownMessageTypeGivesUnsupportedMessage()
		{
			TElDCNode Node = new TElDCNode();
			Node.AddNode("MessageType", "Message.FromTheFuture");
			Node.AddNode("Name", "x");
			TElDCBaseMessage M = new TElDCMessageFactory().CreateInstance(Node);
			Assert.IsType<TElDCUnsupportedMessage>(M);
			Assert.Equal("", M.Name);
		}
	}
}
