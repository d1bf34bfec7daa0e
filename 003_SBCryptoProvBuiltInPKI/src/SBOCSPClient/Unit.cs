#pragma warning disable
#if NETCOREAPP
#endif
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SBUtils;

using SBSHA;

using SBTypes;

using SBOCSPCommon;

using SBX509;

using SBASN1;

using SBASN1Tree;

using SBHashFunction;

using SBPKCS7;

using SBCryptoProv;


namespace SBOCSPClient
{
	//--------------------------------------------------------------------------
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class __Global
    {

        public const int ocoIncludeVersion = 1;//* Include "version" extension into OCSP request message */
        public const int ocoIncludeSupportedResponseTypes = 2;//* Include "preferred response" */

        //                            Local constants 
        internal const string SInvalidOCSPResponse = "Invalid OCSP response";
        internal const string SInvalidSingleResponse = "Invalid single OCSP response";
        internal const string SUnsupportedSignatureAlgorithm = "Unsupported signature algorithm";
        internal static TElOCSPClientManager OCSPClientManager = null;
        internal static int OCSPClientManagerUseCount;
        private static readonly object OCSPClientManagerLock = new object();
        public static TElOCSPClientManager OCSPClientManagerAddRef() 
        {
            lock (OCSPClientManagerLock)
            {
            if (OCSPClientManager == null) { InitializeOCSPClientManager();}
            OCSPClientManagerUseCount++;
            TElOCSPClientManager result = OCSPClientManager;
            return result;
            }
        }//* OCSPClientManagerAddRef */
        public static void OCSPClientManagerRelease()
        {
            lock (OCSPClientManagerLock)
            {
            OCSPClientManagerUseCount--;
            if (OCSPClientManagerUseCount == 0)
            {
                object tmpVar = (object)OCSPClientManager;
                SBUtils.__Global.FreeAndNil(ref tmpVar);
                OCSPClientManager = (TElOCSPClientManager)(tmpVar);
            }
            }
        }//* OCSPClientManagerRelease */
        //* SHA-1 digest function */
        internal static byte[] SHA1Digest(byte[] d)
        {
            TMessageDigest160 Digest = SBSHA.__Global.HashSHA1(d);
            byte[] Result = SBUtils.__Global.DigestToBinary160(Digest);
            return Result;
        }//* SHA1Digest */

        //* calculates hash of RDN */
        internal static byte[] issuerNameHash(SBX509.TElX509Certificate cert, byte[] Hash_OID)
        {
            TElASN1ConstrainedTag Tag;
            byte[] IssuerBytes = null, Result;
            Tag = new TElASN1ConstrainedTag();
            cert.IssuerRDN.SaveToTag(Tag);
            int i = 0;
            Tag.SaveToBuffer(ref IssuerBytes, ref i);
            SBUtils.__Global.SetLength(ref IssuerBytes, i);
            Tag.SaveToBuffer(ref IssuerBytes, ref i);
            SBUtils.__Global.SetLength(ref IssuerBytes, i);
            SBHashFunction.TElHashFunction HF = new SBHashFunction.TElHashFunction(Hash_OID, (TElCustomCryptoProvider)null);
            try
            {
                HF.Update(IssuerBytes, 0, i);
                Result = HF.Finish();
            }
            finally
            {
                object tmpVar = (object)HF;
                SBUtils.__Global.FreeAndNil(ref tmpVar);
                HF = (SBHashFunction.TElHashFunction)(tmpVar);
            }
            SBUtils.__Global.ReleaseBuffer(ref IssuerBytes);
            object tmpVar_ = (object)Tag;
            SBUtils.__Global.FreeAndNil(ref tmpVar_);
            Tag = (TElASN1ConstrainedTag)(tmpVar_);
            return Result;
        }//* issuerNameHash */
        //* calculates hash of public key */
        internal static byte[] publicKeyHash(SBX509.TElX509Certificate cert)
        {
            byte[] KeyData;
            cert.GetPublicKeyBlob(out KeyData);
            byte[] Result = SHA1Digest(KeyData);
            SBUtils.__Global.ReleaseBuffer(ref KeyData);
            return Result;
        }//* publicKeyHash */

        //* generates a Nonce extension */
        internal static byte[] WriteNonce(byte[] value)
        {
            byte[][] Buffers = null;
            byte[] Tmp, Result = null;
            SBUtils.__Global.SetLength(ref Buffers, 2);
            Buffers[0] = SBASN1.__Global.WriteOID((byte[])SBOCSPCommon.__Global.SB_OCSP_OID_NONCE);
            Buffers[1] = SBASN1.__Global.WriteOctetString(value);
            Tmp = SBASN1.__Global.WriteSequence(Buffers);
            SBUtils.__Global.SetLength(ref Buffers, 1);
            Buffers[0] = Tmp;
            Result = SBASN1.__Global.WriteSequence(Buffers);
            return Result;
        }//* WriteNonce */

        //* generates an extension sequence */
        internal static byte[] WriteExtension(byte[] oid, byte[] value, int valueType)
        {
            byte[][] Buffers = null;
            byte[] Result = null;
            SBUtils.__Global.SetLength(ref Buffers, 2);
            Buffers[0] = SBASN1.__Global.WriteOID(oid);
            if (valueType != 0) { Buffers[1] = SBASN1.__Global.WritePrimitive((byte)valueType, value);}
            else { Buffers[1] = value;}
            Result = SBASN1.__Global.WriteSequence(Buffers);
            return Result;
        }//* WriteExtension */

        //* generates AlgorithmIdentifier */
        internal static byte[] WriteHashAlgorithm(byte[] Hash_Oid)
        {
            byte[][] Buffers = null;
            SBUtils.__Global.SetLength(ref Buffers, 2);
            Buffers[0] = SBASN1.__Global.WriteOID(Hash_Oid);
            Buffers[1] = SBASN1.__Global.WriteNULL();
            byte[] Result = SBASN1.__Global.WriteSequence(Buffers);
            return Result;
        }//* WriteHashAlgorithm */

        //* generates ocspCertID */
        internal static void GetOCSPCertID(SBX509.TElX509Certificate Cert, SBX509.TElX509Certificate Issuer, int DigestAlg, ref byte[] IssuerNameHash, ref byte[] IssuerKeyHash)
        {
            SBHashFunction.TElHashFunction Hash;
            TElASN1ConstrainedTag TmpTag;
            int ptr;
            byte[] TmpArray = null;
            byte[] IssuerKey = null;
            TmpTag = new TElASN1ConstrainedTag();
            try
            {
                Cert.IssuerRDN.SaveToTag(TmpTag);
                ptr = 0;
                TmpTag.SaveToBuffer(ref TmpArray, ref ptr);
                SBUtils.__Global.SetLength(ref TmpArray, ptr);
                TmpTag.SaveToBuffer(ref TmpArray, ref ptr);
                SBUtils.__Global.SetLength(ref TmpArray, ptr);
            }
            finally
            {
                object tmpVar = (object)TmpTag;
                SBUtils.__Global.FreeAndNil(ref tmpVar);
                TmpTag = (TElASN1ConstrainedTag)(tmpVar);
            }
            if (Issuer != null)
            {
                ptr = 0;
                Issuer.GetPublicKeyBlob(ref IssuerKey, ref ptr);
                SBUtils.__Global.SetLength(ref IssuerKey, ptr);
                Issuer.GetPublicKeyBlob(ref IssuerKey, ref ptr);
                SBUtils.__Global.SetLength(ref IssuerKey, ptr);
            }
            else
            {
                SBUtils.__Global.SetLength(ref IssuerKey, 0);
            }
            Hash = new SBHashFunction.TElHashFunction(DigestAlg, (TElCustomCryptoProvider)null);
            try
            {
                Hash.Update(TmpArray, 0, (TmpArray != null) ? TmpArray.Length : 0);
                IssuerNameHash = Hash.Finish();
                Hash.Reset();
                if (((IssuerKey != null) ? IssuerKey.Length : 0) > 0)
                {
                    Hash.Update(IssuerKey, 0, (IssuerKey != null) ? IssuerKey.Length : 0);
                    IssuerKeyHash = Hash.Finish();
                }
                else {IssuerKeyHash = SBUtils.__Global.EmptyBuffer();
                }
            }
            finally
            {
                object tmpVar_ = (object)Hash;
                SBUtils.__Global.FreeAndNil(ref tmpVar_);
                Hash = (SBHashFunction.TElHashFunction)(tmpVar_);
            }
        }//* GetOCSPCertID */

        internal static void GetOCSPCertID(SBPKCS7.TElPKCS7Issuer Signer, SBX509.TElX509Certificate Issuer, int DigestAlg, ref byte[] IssuerNameHash, ref byte[] IssuerKeyHash)
        {
            SBHashFunction.TElHashFunction Hash;
            TElASN1ConstrainedTag TmpTag;
            int ptr;
            byte[] TmpArray = null;
            byte[] IssuerKey = null;
            TmpTag = new TElASN1ConstrainedTag();
            try
            {
                Signer.Issuer.SaveToTag(TmpTag);
                ptr = 0;
                TmpTag.SaveToBuffer(ref TmpArray, ref ptr);
                SBUtils.__Global.SetLength(ref TmpArray, ptr);
                TmpTag.SaveToBuffer(ref TmpArray, ref ptr);
                SBUtils.__Global.SetLength(ref TmpArray, ptr);
            }
            finally
            {
                object tmpVar = (object)TmpTag;
                SBUtils.__Global.FreeAndNil(ref tmpVar);
                TmpTag = (TElASN1ConstrainedTag)(tmpVar);
            }
            if (Issuer != null)
            {
                ptr = 0;
                Issuer.GetPublicKeyBlob(ref IssuerKey, ref ptr);
                SBUtils.__Global.SetLength(ref IssuerKey, ptr);
                Issuer.GetPublicKeyBlob(ref IssuerKey, ref ptr);
                SBUtils.__Global.SetLength(ref IssuerKey, ptr);
            }
            else
            {
                SBUtils.__Global.SetLength(ref IssuerKey, 0);
            }
            Hash = new SBHashFunction.TElHashFunction(DigestAlg, (TElCustomCryptoProvider)null);
            try
            {
                Hash.Update(TmpArray, 0, (TmpArray != null) ? TmpArray.Length : 0);
                IssuerNameHash = Hash.Finish();
                Hash.Reset();
                if (((IssuerKey != null) ? IssuerKey.Length : 0) > 0)
                {
                    Hash.Update(IssuerKey, 0, (IssuerKey != null) ? IssuerKey.Length : 0);
                    IssuerKeyHash = Hash.Finish();
                }
                else {IssuerKeyHash = SBUtils.__Global.EmptyBuffer();
                }
            }
            finally
            {
                object tmpVar_ = (object)Hash;
                SBUtils.__Global.FreeAndNil(ref tmpVar_);
                Hash = (SBHashFunction.TElHashFunction)(tmpVar_);
            }
        }//* GetOCSPCertID */

        internal static void InitializeOCSPClientManager()
        {
            SBUtils.__Global.AcquireGlobalLock();
            try
            {
                if (OCSPClientManager == null) {OCSPClientManager = new TElOCSPClientManager();}
            }
            finally
            {
                SBUtils.__Global.ReleaseGlobalLock();
            }
        }
    }
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class Unit : __Global {}
}
