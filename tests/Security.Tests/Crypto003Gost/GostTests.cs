using Xunit;

namespace Security.Tests.Crypto003Gost
{
    public class GostTests
    {
        static byte[] Key()
        {
            byte[] k = new byte[32];
            for (int i = 0; i < 32; i++) k[i] = (byte)(i * 7 + 1);
            return k;
        }

        [Fact]
        public void CryptoProKeyWrapRoundTripAndMacCheck()
        {
            byte[] ukm = { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] cek = new byte[32];
            for (int i = 0; i < 32; i++) cek[i] = (byte)(255 - i);
            byte[] wrapped = new byte[32], mac = new byte[4];
            int wSize = 32, mSize = 4;
            Assert.True(SBGOST2814789.__Global.KeyWrapCryptoPro(ukm, cek, Key(), ref wrapped, ref wSize, ref mac, ref mSize));
            Assert.NotEqual(cek, wrapped);

            byte[] unwrapped = new byte[32];
            int uSize = 32;
            Assert.True(SBGOST2814789.__Global.KeyUnwrapCryptoPro(ukm, wrapped, Key(), mac, ref unwrapped, ref uSize));
            Assert.Equal(cek, unwrapped);

            wrapped[5] ^= 1;
            Assert.False(SBGOST2814789.__Global.KeyUnwrapCryptoPro(ukm, wrapped, Key(), mac, ref unwrapped, ref uSize));
        }
    }
}

namespace Security.Tests.Crypto003Gost
{
    public class Gost2001Tests
    {
        static byte[] B(Org.BouncyCastle.Math.BigInteger v) => v.ToByteArrayUnsigned();

        // Both sides of VKO on the CryptoPro-A curve must reach the same shared point.
        [Fact]
        public void DeriveKey()
        {
            var dom = Org.BouncyCastle.Asn1.CryptoPro.ECGost3410NamedCurves.GetByName("GostR3410-2001-CryptoPro-A");
            byte[] a = B(dom.Curve.A.ToBigInteger()), b = B(dom.Curve.B.ToBigInteger()), p = B(dom.Curve.Field.Characteristic);
            byte[] gx = B(dom.G.AffineXCoord.ToBigInteger()), gy = B(dom.G.AffineYCoord.ToBigInteger()), n = B(dom.N);
            var d1 = new Org.BouncyCastle.Math.BigInteger("1234567890123456789012345678901234567890");
            var d2 = new Org.BouncyCastle.Math.BigInteger("987654321987654321987654321");
            var q1 = dom.G.Multiply(d1).Normalize();
            var q2 = dom.G.Multiply(d2).Normalize();
            byte[] qx = B(q1.AffineXCoord.ToBigInteger()), qy = B(q1.AffineYCoord.ToBigInteger());

            byte[] ukm = { 0, 0, 0, 0, 0, 0, 1, 7 };
            byte[] x1 = new byte[32], y1 = new byte[32], x2 = new byte[32], y2 = new byte[32];
            int x1s = 32, y1s = 32, x2s = 32, y2s = 32;
            Assert.True(SBGOST341001.__Global.DeriveKey(ukm, B(d1), B(q2.AffineXCoord.ToBigInteger()), B(q2.AffineYCoord.ToBigInteger()), a, b, gx, gy, n, p, 0, ref x1, ref x1s, ref y1, ref y1s));
            Assert.True(SBGOST341001.__Global.DeriveKey(ukm, B(d2), qx, qy, a, b, gx, gy, n, p, 0, ref x2, ref x2s, ref y2, ref y2s));
            Assert.Equal(x1, x2);
            Assert.Equal(y1, y2);
            var expected = q2.Multiply(d1.Multiply(Org.BouncyCastle.Math.BigInteger.ValueOf(263)).Mod(dom.N)).Normalize();
            Assert.Equal(expected.AffineXCoord.ToBigInteger(), new Org.BouncyCastle.Math.BigInteger(1, x1));
        }
    }
}
