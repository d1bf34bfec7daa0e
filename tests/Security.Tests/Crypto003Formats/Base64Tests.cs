using System.Text;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class Base64Tests
	{
		[Fact]
		public void Encode_AsksForRoomThenWrapsAt64()
		{
			byte[] Data = new byte[60];
			byte[] Out = null;
			int Size = 0;
			Assert.False(SBEncoding.__Global.Base64Encode(Data, ref Out, ref Size, true));
			Assert.Equal(80 + 2, Size); // 80 characters, one CRLF after the first 64
			Out = new byte[Size];
			Assert.True(SBEncoding.__Global.Base64Encode(Data, ref Out, ref Size, true));
			Assert.Equal("\r\n", Encoding.ASCII.GetString(Out, 64, 2));
			byte[] Back = new byte[60];
			int BackSize = Back.Length;
			Assert.Equal(0, SBEncoding.__Global.Base64Decode(Out, ref Back, ref BackSize));
			Assert.Equal(Data, Back);
		}

		[Fact]
		public void Decode_Rfc4648VectorsAndErrors()
		{
			byte[] Out = new byte[16];
			int Size = Out.Length;
			Assert.Equal(0, SBEncoding.__Global.Base64Decode(Encoding.ASCII.GetBytes("Zm9vYmE="), ref Out, ref Size));
			Assert.Equal("fooba", Encoding.ASCII.GetString(Out, 0, Size));
			Size = 2;
			Assert.Equal(3, SBEncoding.__Global.Base64Decode(Encoding.ASCII.GetBytes("Zm9vYmE="), ref Out, ref Size));
			Assert.Equal(5, Size);
			Size = 16;
			Assert.Equal(1, SBEncoding.__Global.Base64Decode(Encoding.ASCII.GetBytes("Zm9v*mE="), ref Out, ref Size));
			Assert.Equal(0, SBEncoding.__Global.Base64Decode(Encoding.ASCII.GetBytes("Zm9vYmE"), ref Out, ref Size, true));
			Assert.Equal(Encoding.Unicode.GetBytes("\u00FF"), SBEncoding.__Global.Base16DecodeString("ff 00"));
		}
	}
}
