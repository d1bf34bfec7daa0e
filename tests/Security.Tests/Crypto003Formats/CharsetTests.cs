using System.Text;
using SBChSConv;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class CharsetTests
	{
		[Fact]
		public void Utf8ToUnicodeAndBack()
		{
			// Cyrillic (2 bytes), the euro sign (3 bytes) and G clef U+1D11E (4 bytes, a
			// surrogate pair in UTF-16).
			string Text = "Привет €\U0001D11E";
			byte[] Utf8 = Encoding.UTF8.GetBytes(Text);
			string Dest;
			new TPlConverter("utf-8", "utf-16").ConvertToUnicode(Utf8, out Dest, 0);
			Assert.Equal(Text, Dest);
			byte[] Back;
			new TPlConverter("utf-16", "UTF8").ConvertFromUnicode(Text, out Back, 0);
			Assert.Equal(Utf8, Back);
		}

		[Fact]
		public void BadByteBecomesDefaultCharOrFails()
		{
			TPlConverter Conv = new TPlConverter("utf-8", "utf-16");
			string Dest;
			Conv.ConvertToUnicode(new byte[] { 0x41, 0xFF, 0x42 }, out Dest, 0);
			Assert.Equal("A?B", Dest);
			// A cut sequence fails the checked conversion.
			Assert.False(Conv.IsConvertToUnicode(new byte[] { 0x41, 0xC3 }, out Dest, 0));
		}

		// With option 2 a bad source byte is dropped, not written as the character of its value.
		[Fact]
		public void BadByteIsDroppedWithOption2()
		{
			string Dest;
			new TPlConverter("utf-8", "utf-16").ConvertToUnicode(new byte[] { 0x41, 0xFF, 0x42 }, out Dest, 2);
			Assert.Equal("AB", Dest);
		}

		[Fact]
		public void Utf7_Rfc2152Example()
		{
			// RFC 2152: "A<NOT IDENTICAL TO><ALPHA>." is "A+ImIDkQ.".
			string Dest;
			new TPlConverter("utf-7", "utf-16").ConvertToUnicode(Encoding.ASCII.GetBytes("A+ImIDkQ. 1+-1"), out Dest, 0);
			Assert.Equal("A\u2262\u0391. 1+1", Dest);
			byte[] Back;
			new TPlConverter("utf-16", "utf-7").ConvertFromUnicode("A\u2262\u0391.", out Back, 0);
			new TPlConverter("utf-7", "utf-16").ConvertToUnicode(Back, out Dest, 0);
			Assert.Equal("A\u2262\u0391.", Dest);
		}

		// A character needing a surrogate pair, with room for one char only, stays unconsumed
		// and comes whole on the next call.
		[Fact]
		public void CharacterThatDoesNotFitIsNotConsumed()
		{
			byte[] Src = { 0x90, 0x30, 0x81, 0x30 }; // U+10000 in GB 18030
			var Charset = new SBChSCJK.TPlGB_18030Code(true); // four-byte codes beyond the BMP need no tables
			char[] Dst = new char[2];
			int DstCount = 1;
			Assert.Equal(0, Charset.ConvertBufferToUTF16(Src, 0, Src.Length, true, ref Dst, 0, ref DstCount));
			Assert.Equal(0, DstCount);
			DstCount = 2;
			Assert.Equal(4, Charset.ConvertBufferToUTF16(Src, 0, Src.Length, true, ref Dst, 0, ref DstCount));
			Assert.Equal("\U00010000", new string(Dst, 0, DstCount));
		}

		[Fact]
		public void Utf16BigEndianByteOrderMark()
		{
			// A big-endian mark switches the UTF-16 decoder; the mark itself gives no character.
			new TPlConverter("utf-16", "utf-8").Convert(new byte[] { 0xFE, 0xFF, 0x04, 0x1F }, out byte[] Utf8, 0);
			Assert.Equal(new byte[] { 0xD0, 0x9F }, Utf8);
		}

		[Fact]
		public void Gb18030FourByteFailure_GivesBackOnlyTheBytesItRead()
		{
			// A byte taken before the four-byte code (as a prefix would be) stays taken when the
			// code fails: 0x81 0x30 0x81 0x2F fails the range check of its last byte.
			TPlConvBuffer Buffer = new TPlConvBuffer();
			SBChSConvBase.IPlCharset Code = new SBChSCJK.TPlGB_18030Code(0);
			Code.SetBuffer(Buffer);
			System.IO.MemoryStream Source = new System.IO.MemoryStream(new byte[] { 0x41, 0x81, 0x30, 0x81, 0x2F });
			bool Read = false;
			Buffer.GetByte(Source, ref Read);
			Assert.Equal(0, Code.ConvertToUCS(Source, out uint Char));
			Assert.Equal(0x81, Buffer.GetByte(Source, ref Read));
		}
	}
}
