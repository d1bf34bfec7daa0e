/*
 * Checks the MD5 wrapper against known digests, both for a whole string and for a slice of a byte
 * array, and checks how the 16-byte digest splits into two 64-bit halves.
 */
using System.Text;
using Cynotor.Ng.Encryption;
using Xunit;

namespace Security.Tests.Framework002
{
    public class Md5Tests
    {
        // RFC 1321, appendix A.5.
        [Theory]
        [InlineData("", "d41d8cd98f00b204e9800998ecf8427e")]
        [InlineData("abc", "900150983cd24fb0d6963f7d28e17f72")]
        [InlineData("12345678901234567890123456789012345678901234567890123456789012345678901234567890", "57edf4a22be3c955ac49da2e2107b67a")]
        public void DigestMatchesRfc1321(string input, string digest)
        {
            // Hash is the digest as lowercase hex and is compared as a string.
            Assert.Equal(digest, Encryption.Instance.md5.Get(input).Hash);
        }

        [Fact]
        public void SliceIsHashedAloneAndHalvesReadBigEndian()
        {
            // Offset 2 and count 3 pick "abc" out of "xxabcxx", so the digest must equal the one
            // for "abc" above.
            var result = Encryption.Instance.md5.Get(Encoding.ASCII.GetBytes("xxabcxx"), 2, 3);
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", result.Hash);
            Assert.Equal(0x900150983cd24fb0UL, result.UHash1);
            // Hash1 holds the same 64 bits as UHash1, read as signed. The top bit is set here, so
            // it is negative.
            Assert.Equal(unchecked((long)0x900150983cd24fb0UL), result.Hash1);
            Assert.Equal(0xd6963f7d28e17f72UL, result.UHash2);
        }
    }
}
