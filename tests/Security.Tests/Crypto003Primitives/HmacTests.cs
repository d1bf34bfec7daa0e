/*
 * Checks the library's HMAC against a published vector in two ways. SHA-1 initialises a context,
 * feeds it twice and finalizes it; the context is passed by ref, so each call works on the
 * previous call's state. MD5 is computed in one call. Each digest record is turned into bytes and
 * compared as lowercase hex.
 */
using System;
using System.Text;
using Xunit;

namespace Security.Tests.Crypto003Primitives
{
    public class HmacTests
    {
        // RFC 2202 test case 2 (key "Jefe"), through the streaming SHA-1 and the one-shot MD5 forms.
        [Fact]
        public void HmacSha1AndMd5Rfc2202Case2()
        {
            byte[] Key = Encoding.ASCII.GetBytes("Jefe");
            byte[] Data = Encoding.ASCII.GetBytes("what do ya want for nothing?");

            var Ctx = new SBHMAC.TMACSHA1Context();
            SBHMAC.__Global.InitializeMACSHA1(ref Ctx, Key);
            // A 5-byte first piece leaves the rest to a second call, so the MAC must not depend on
            // where the input is cut.
            SBHMAC.__Global.HashMACSHA1(ref Ctx, Data, 0, 5);
            SBHMAC.__Global.HashMACSHA1(ref Ctx, Data, 5, Data.Length - 5);
            byte[] Sha1Mac = SBUtils.__Global.DigestToByteArray160(SBHMAC.__Global.FinalizeMACSHA1(ref Ctx));
            Assert.Equal("effcdf6ae5eb2fa2d27416d5f184df9c259a7c79", Convert.ToHexString(Sha1Mac).ToLowerInvariant());

            byte[] Md5Mac = SBUtils.__Global.DigestToByteArray128(SBHMAC.__Global.HashMACMD5(Data, (uint)Data.Length, Key));
            Assert.Equal("750c783e6ab0b503eaa86e310a5db738", Convert.ToHexString(Md5Mac).ToLowerInvariant());
        }
    }
}
