using System;
using System.Security.Cryptography;
using SBECCommon;
using Xunit;

namespace Security.Tests.Crypto003PublicKey
{
    public class EcdsaTests
    {
        // 1.2.840.10045.3.1.7 (prime256v1), as OID content bytes.
        static readonly byte[] P256 = { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x07 };

        static TElECDomainParameters Curve()
        {
            var dp = new TElECDomainParameters();
            dp.CurveOID = P256;
            return dp;
        }

        static void Generate(TElECDomainParameters dp, out byte[] d, out byte[] qx, out byte[] qy)
        {
            d = null; qx = null; qy = null;
            int dl = 0, xl = 0, yl = 0;
            // The first call only reports the sizes.
            Assert.False(SBECDSA.__Global.GenerateEx(dp.A, dp.B, dp.X, dp.Y, dp.N, dp.P, dp.FieldType, dp.Field, ref d, ref dl, ref qx, ref xl, ref qy, ref yl));
            d = new byte[dl]; qx = new byte[xl]; qy = new byte[yl];
            Assert.True(SBECDSA.__Global.GenerateEx(dp.A, dp.B, dp.X, dp.Y, dp.N, dp.P, dp.FieldType, dp.Field, ref d, ref dl, ref qx, ref xl, ref qy, ref yl));
        }

        [Fact]
        public void SignatureVerifiesAndAlteredOneIsRefused()
        {
            var dp = Curve();
            Assert.Equal(256, dp.FieldBits);
            Generate(dp, out var d, out var qx, out var qy);
            byte[] hash = SHA256.HashData(new byte[] { 1, 2, 3 });
            byte[] r = new byte[32], s = new byte[32];
            int rl = 32, sl = 32;
            Assert.True(SBECDSA.__Global.SignEx(hash, d, dp.A, dp.B, dp.X, dp.Y, dp.N, dp.P, dp.FieldType, dp.Field, 1, ref r, ref rl, ref s, ref sl));
            Assert.Equal(32, rl);
            Assert.True(SBECDSA.__Global.VerifyEx(hash, qx, qy, r, s, dp.A, dp.B, dp.X, dp.Y, dp.N, dp.P, dp.FieldType, dp.Field, 1));

            // The platform's verifier agrees with the signature.
            using (var ecdsa = ECDsa.Create(new ECParameters { Curve = ECCurve.NamedCurves.nistP256, Q = new ECPoint { X = qx, Y = qy } }))
            {
                byte[] sig = new byte[64];
                Array.Copy(r, 0, sig, 0, 32);
                Array.Copy(s, 0, sig, 32, 32);
                Assert.True(ecdsa.VerifyHash(hash, sig));
            }

            s[31] ^= 1;
            Assert.False(SBECDSA.__Global.VerifyEx(hash, qx, qy, r, s, dp.A, dp.B, dp.X, dp.Y, dp.N, dp.P, dp.FieldType, dp.Field, 1));
        }

        [Fact]
        public void CompressedPointRoundTripsAndKeyIsChecked()
        {
            var dp = Curve();
            Generate(dp, out var d, out var qx, out var qy);
            byte[] buf = new byte[33];
            int len = 33;
            Assert.True(SBECCommon.__Global.PointToBuffer(qx, qy, dp, ref buf, ref len, true, false));
            Assert.Equal(33, len);
            Assert.Equal(2 + (qy[31] & 1), buf[0]);

            byte[] x = new byte[32], y = new byte[32];
            int xl = 32, yl = 32;
            Assert.True(SBECCommon.__Global.BufferToPoint(buf, dp, ref x, ref xl, ref y, ref yl));
            Assert.Equal(qy, y);

            Assert.True(SBECCommon.__Global.ValidateKey(dp, d, qx, qy));
            d[31] ^= 1;
            Assert.False(SBECCommon.__Global.ValidateKey(dp, d, qx, qy));
        }
    }
}
