/*
 * Builds small certificate hierarchies with .NET's CertificateRequest, loads them into the
 * library's certificate type and checks how a chain is assembled and validated. Add takes a
 * certificate only when it issued the last one added, Complete turns true once the root closes the
 * chain, and Validate returns a validity for a given moment plus a reason code through its ref
 * argument.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBX509;
using Xunit;

namespace Security.Tests.Crypto003Certs
{
    public class CertificateChainTests
    {
        private static readonly DateTimeOffset NotBefore = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);
        private static readonly DateTimeOffset NotAfter = new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Hands the DER of a .NET-made certificate to the library's loader, so both sides work on
        /// the same bytes.
        /// </summary>
        private static TElX509Certificate Load(X509Certificate2 made)
        {
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(made.RawData);
            return cert;
        }

        [Fact]
        public void AChainIsBuiltUpwardsAndValidatedDownToItsRoot()
        {
            using var rootKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            using var leafKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var rootName = new X500DistinguishedName("CN=Root");
            using var root = new CertificateRequest(rootName, rootKey, HashAlgorithmName.SHA256).CreateSelfSigned(NotBefore, NotAfter);
            using var leaf = new CertificateRequest("CN=Leaf", leafKey, HashAlgorithmName.SHA256)
                .Create(rootName, X509SignatureGenerator.CreateForECDsa(rootKey), NotBefore, NotAfter, new byte[] { 7 });
            // Shares the root's key but not its name CN=Root, which the leaf names as issuer; the
            // refusal below shows a matching key alone is not enough.
            using var stranger = new CertificateRequest("CN=Stranger", rootKey, HashAlgorithmName.SHA256).CreateSelfSigned(NotBefore, NotAfter);

            var chain = new TElX509CertificateChain();
            Assert.True(chain.Add(Load(leaf)));
            // Each certificate added must be the issuer of the one before.
            Assert.False(chain.Add(Load(stranger)));
            Assert.False(chain.Complete);
            Assert.True(chain.Add(Load(root)));
            Assert.True(chain.Complete);
            // Each certificate points back to the chain that holds it; index 1 is the root, added
            // second.
            Assert.Same(chain, chain[1].Chain);

            int reason = 0;
            var moment = new DateTime(2025, 6, 1, 0, 0, 0, DateTimeKind.Utc);
            // A complete chain ending in a self-signed root reports cvSelfSigned rather than a
            // plain success, with reason 0.
            Assert.Equal(TSBCertificateValidity.cvSelfSigned, chain.Validate(ref reason, moment));
            Assert.Equal(0, reason);

            // Only the first certificate's dates count unless CA dates are asked for.
            var late = new DateTime(2031, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The moment lies past the leaf's end date, so the result is invalid with vrExpired;
            // reason is reused by ref below and overwritten.
            Assert.Equal(TSBCertificateValidity.cvInvalid, chain.Validate(ref reason, late));
            Assert.Equal(SBX509.__Global.vrExpired, reason);

            // A leaf whose issuer did not sign it fails on the signature.
            var forged = new TElX509CertificateChain();
            // Names CN=Root as issuer but is signed with the leaf's own key, so the root's public
            // key cannot verify it.
            using var other = new CertificateRequest("CN=Leaf", leafKey, HashAlgorithmName.SHA256)
                .Create(rootName, X509SignatureGenerator.CreateForECDsa(leafKey), NotBefore, NotAfter, new byte[] { 8 });
            forged.Add(Load(other));
            forged.Add(Load(root));
            Assert.Equal(TSBCertificateValidity.cvInvalid, forged.Validate(ref reason, moment));
            Assert.Equal(SBX509.__Global.vrInvalidSignature, reason);
        }

        // A chain that ends below its root (the leaf alone) is not validated, not OK.
        [Fact]
        public void AChainWithoutItsRootIsNotValidated()
        {
            using var rootKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            using var leafKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            using var leaf = new CertificateRequest("CN=Leaf", leafKey, HashAlgorithmName.SHA256)
                .Create(new X500DistinguishedName("CN=Root"), X509SignatureGenerator.CreateForECDsa(rootKey), NotBefore, NotAfter, new byte[] { 9 });

            var chain = new TElX509CertificateChain();
            Assert.True(chain.Add(Load(leaf)));
            int reason = 0;
            // With no certificate that issued the leaf, nothing reaches a root: cvNotValidated
            // with vrUnknownCA rather than cvInvalid.
            Assert.Equal(TSBCertificateValidity.cvNotValidated, chain.Validate(ref reason, new DateTime(2025, 6, 1, 0, 0, 0, DateTimeKind.Utc)));
            Assert.Equal(SBX509.__Global.vrUnknownCA, reason);
        }
    }
}
