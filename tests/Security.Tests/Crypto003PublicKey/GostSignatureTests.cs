using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Xunit;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace Security.Tests.Crypto003PublicKey
{
    public class GostSignatureTests
    {
        static byte[] U(BigInteger v) => v.ToByteArrayUnsigned();

        // A GOST R 34.10-2001 signature verifies, also with BouncyCastle's verifier (which reads
        // the digest in GOST byte order), and an altered one is refused.
        [Fact]
        public void Gost2001SignatureVerifiesAndAlteredOneIsRefused()
        {
            var x9 = ECGost3410NamedCurves.GetByName("GostR3410-2001-CryptoPro-A");
            var dp = new ECDomainParameters(x9.Curve, x9.G, x9.N, x9.H);
            var g = dp.G.Normalize();
            byte[] a = U(dp.Curve.A.ToBigInteger()), b = U(dp.Curve.B.ToBigInteger()), p = U(dp.Curve.Field.Characteristic);
            byte[] n = U(dp.N), gx = U(g.AffineXCoord.ToBigInteger()), gy = U(g.AffineYCoord.ToBigInteger());
            var d = new BigInteger(1, RandomNumberGenerator.GetBytes(32)).Mod(dp.N);
            var q = g.Multiply(d).Normalize();
            byte[] qx = U(q.AffineXCoord.ToBigInteger()), qy = U(q.AffineYCoord.ToBigInteger());
            byte[] digest = SHA256.HashData(new byte[] { 9, 8, 7 });

            byte[] r = new byte[32], s = new byte[32];
            int rl = 32, sl = 32;
            Assert.True(SBGOST341001.__Global.Sign(digest, U(d), a, b, gx, gy, n, p, 0, ref r, ref rl, ref s, ref sl));
            Assert.True(SBGOST341001.__Global.Verify(digest, qx, qy, r, s, a, b, gx, gy, n, p, 0));

            var bc = new ECGost3410Signer();
            bc.Init(false, new ECPublicKeyParameters(q, dp));
            byte[] reversed = (byte[])digest.Clone();
            Array.Reverse(reversed);
            Assert.True(bc.VerifySignature(reversed, new BigInteger(1, r), new BigInteger(1, s)));

            r[5] ^= 0x10;
            Assert.False(SBGOST341001.__Global.Verify(digest, qx, qy, r, s, a, b, gx, gy, n, p, 0));
        }

        static SBMath.TLInt L(byte[] v)
        {
            SBMath.__Global.LCreate(out var t);
            SBUtils.__Global.PointerToLInt(ref t, v, v.Length);
            return t;
        }

        // GOST R 34.10-94 over domain values of that form (Q divides P-1, A of order Q).
        [Fact]
        public void Gost94SignatureVerifiesAndOtherHashIsRefused()
        {
            DSAParameters prm;
            using (var dsa = DSA.Create(1024))
                prm = dsa.ExportParameters(false);
            SBMath.TLInt P = L(prm.P), Q = L(prm.Q), A = L(prm.G);
            SBMath.__Global.LCreate(out var X);
            SBMath.__Global.LCreate(out var Y);
            SBGOST341094.TElGOSTSigner.Generate_Keys(P, Q, A, ref X, ref Y);

            byte[] hash = SHA256.HashData(new byte[] { 1 });
            byte[] sig = SBGOST341094.TElGOSTSigner.Sign(hash, P, Q, A, X);
            Assert.Equal(40, sig.Length);
            Assert.True(SBGOST341094.TElGOSTSigner.Verify(hash, sig, P, Q, A, Y));
            hash[0] ^= 1;
            Assert.False(SBGOST341094.TElGOSTSigner.Verify(hash, sig, P, Q, A, Y));
        }
    }
}
