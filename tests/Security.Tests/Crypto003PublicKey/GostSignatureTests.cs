/*
 * Checks GOST R 34.10-94 signing over DSA domain values from the platform. P, Q and G are turned
 * into the library's big integers and a key pair is generated on them. A signature over a SHA-256
 * digest must verify, then fail once the digest changes.
 */
using System.Security.Cryptography;
using Xunit;

namespace Security.Tests.Crypto003PublicKey
{
    public class GostSignatureTests
    {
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
            // X and Y must be created before Generate_Keys fills them through ref.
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
