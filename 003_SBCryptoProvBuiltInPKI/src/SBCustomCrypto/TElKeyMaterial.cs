using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBX509;
using SBASN1Tree;
using SBPEM;
using SBRDN;
using SBTypes;
using SBASN1;
using SBPKCS5;
using SBPKCS8;
using SBSocket;
using SBCryptoProv;
using static SBUtils.__Global;
using static SBCryptoProv.__Global;

namespace SBCustomCrypto
{
    /// <summary>
    ///   Serves as a highest-level class for all private and public key objects.
    /// </summary>
    /// <remarks>
    ///   TElKeyMaterial is a generic class for the key descendants. In most cases you will use 
    ///   the abovementioned high-level wrappers, but if you want to enhance the set of functions
    ///   offered by the toolkit with your own key types, you may inherit TElKeyMaterial to create
    ///   your own key types and freely use other parts of the toolkit with these key objects.
    /// </remarks>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [PopulateAsyncMethods(true)]
    public class TElKeyMaterial : TSBDisposableBase
    {
        protected internal TElCustomCryptoKey FKey;

        /// <summary>
        /// The base class has no keying material of its own; Valid, Bits and Exportable report
        /// false, 0 and false until a descendant overrides these getters.
        /// </summary>
        protected virtual bool GetValid()
        {
            bool result = false;
            return result;
        }
        protected virtual int GetBits()
        {
            int result = 0;
            return result;
        }
        protected virtual bool GetExportable()
        {
            bool result = false;
            return result;
        }
        protected virtual int GetAlgorithm()
        {
            int result;
            if (FKey != null)
            {
                result = FKey.Algorithm;
            } else
            {
                // 32767 is the value reported when no provider key is attached, so callers can
                // tell "no key" apart from any algorithm the provider returns.
                result = 32767;
            }
            return result;
        }
        protected byte[] GetKeyID()
        {
            byte[] result;
            if (FKey != null)
            {
                result = FKey.GetKeyProp(SB_KEYPROP_PKCS11_ID, EmptyBuffer());
                // A null or empty PKCS#11 ID both count as absent, so the lookup falls through to
                // the Win32 container name; if neither is set, whatever the provider returns for
                // that second lookup is used.
                if (((result != null) ? result.Length : 0) == 0)
                {
                    result = FKey.GetKeyProp(SB_KEYPROP_WIN32_CONTAINERNAME, EmptyBuffer());
                }
            } else
            {
                // With no provider key the getters return an empty buffer rather than null, so
                // callers can check Length without a null test.
                result = EmptyBuffer();
            }
            return result;
        }
        
        protected void SetKeyID(byte[] Value)
        {
            // With no provider key attached, setting KeyID or KeySubject is silently ignored and a
            // later read returns an empty buffer.
            if (FKey != null)
            {
                // The same value is written to both properties so that KeyID reads back the same
                // bytes whichever of the two lookups in GetKeyID answers first.
                FKey.SetKeyProp(SB_KEYPROP_PKCS11_ID, Value);
                FKey.SetKeyProp(SB_KEYPROP_WIN32_CONTAINERNAME, Value);
            }
        }
        protected byte[] GetKeySubject()
        {
            byte[] result;
            if (FKey != null)
            {
                result = FKey.GetKeyProp(SB_KEYPROP_PKCS11_SUBJECT, EmptyBuffer());
            } else
            {
                result = EmptyBuffer();
            }
            return result;
        }
        
        protected void SetKeySubject(byte[] Value)
        {
            if (FKey != null)
            {
                FKey.SetKeyProp(SB_KEYPROP_PKCS11_SUBJECT, Value);
            }
        }
        /// <summary>
        /// A new instance holds no provider key, so Algorithm reports 32767 and KeyID and
        /// KeySubject return empty buffers until a descendant assigns FKey.
        /// </summary>
        public TElKeyMaterial()
        {
            FKey = null;
        }
        public override void Destroy()
        {
            // Only the reference is dropped here; the provider key object itself is not destroyed
            // by this class.
            FKey = null;
            base.Destroy();
        }
        /// <summary>
        /// Generate, Save and Load do nothing in the base class, so calling them on a plain
        /// TElKeyMaterial leaves it unchanged rather than throwing.
        /// </summary>
        public virtual void Generate(int Bits)
        {
        }
        public virtual void Save(Stream Stream)
        {
        }
        public virtual void Load(Stream Stream, int Count = 0)
        {
        }
        /// <summary>
        /// Assign, Equals, Clone and AssignCryptoKey throw unless a descendant overrides them, so
        /// every concrete key type that supports copying or comparison must supply its own
        /// versions.
        /// </summary>
        public virtual void Assign(TElKeyMaterial Source)
        {
            throw new ESecureBlackboxError("Not implemented");
        }
        public virtual bool Equals(TElKeyMaterial Source, bool PublicOnly)
        {
            throw new ESecureBlackboxError("Not implemented");
        }
        public virtual TElKeyMaterial Clone()
        {
            throw new ESecureBlackboxError("Not implemented");
        }
        public virtual void AssignCryptoKey(TElCustomCryptoKey Key)
        {
            throw new ESecureBlackboxError("Not implemented");
        }
        /// <summary>
        /// Forwards to the provider key when one is attached; with no key this is a no-op.
        /// </summary>
        public virtual void Persistentiate()
        {
            if (FKey != null)
            {
                FKey.Persistentiate();
            }
        }
        /// <summary>
        ///   Shows whether the key may be exported.
        /// </summary>
        /// <remarks>
        ///   This property shows whether the underlying keying material may be exported, that
        ///   is, provides access to its actual contents. The base class always reports False;
        ///   descendant key types override this.
        /// </remarks>
        public bool Exportable
        {
            get {
                bool result = GetExportable();
                return result;
            }
        }
        /// <summary>
        ///   Shows whether the key contains valid keying material.
        /// </summary>
        /// <remarks>
        ///   This property shows whether the key contains valid keying material. The base class
        ///   always reports False; descendant key types override this.
        /// </remarks>
        public bool Valid
        {
            get {
                bool result = GetValid();
                return result;
            }
        }
        /// <summary>
        ///   Bit length of the keying material.
        /// </summary>
        /// <remarks>
        ///   The bit length of the keying material. The base class reports 0; descendant key
        ///   types override this.
        /// </remarks>
        public int Bits
        {
            get {
                int result = GetBits();
                return result;
            }
        }
        /// <summary>
        ///   Indicates the Crypto API key object associated with  the keypair.
        /// </summary>
        /// <remarks>
        ///   Read-only property providing access to the Crypto API key object.
        /// </remarks>
        public TElCustomCryptoKey Key
        {
            get {
                return FKey;
            }
        }
        /// <summary>
        ///   Corresponding algorithm identifier.
        /// </summary>
        /// <remarks>
        ///   Read-only property providing access to the algorithm identifier of the underlying
        ///   key object, or 32767 if no key object is assigned.
        /// </remarks>
        public int Algorithm
        {
            get {
                int result = GetAlgorithm();
                return result;
            }
            
        }
        /// <summary>
        ///   Identifies the keypair.
        /// </summary>
        /// <remarks>
        ///   Returns the PKCS#11 object ID of the underlying key, or its Win32 container name
        ///   if no PKCS#11 ID is set. Setting the property assigns both values.
        /// </remarks>
        public byte[] KeyID
        {
            get {
                byte[] result = GetKeyID();
                return result;
            }
            set {
                SetKeyID(value);
            }
        }
        /// <summary>
        ///   Obtains and sets key's subject.
        /// </summary>
        public byte[] KeySubject
        {
            get {
                byte[] result = GetKeySubject();
                return result;
            }
            
            set {
                SetKeySubject(value);
            }
        }
    }
}
