/*
 * Loads and saves a private key in PKCS#8 form, either bare or in a PEM envelope, and either plain
 * or password-encrypted. Loading first tries PEM decoding and falls back to the raw bytes. It then
 * tries the plain key-info structure, and if that fails, the encrypted structure, which
 * ProcessEncryptedInfo decrypts into FKeyInfo. Decryption uses TElPKCS5PBE when that class
 * supports the stored algorithm OID, and otherwise uses RC4 keyed by the MD5 hash of the password.
 * FAlgorithm and FUseNewFeatures record what a load found and steer how the next encrypted save is
 * done. The public load and save methods return integer codes, with zero meaning success, and
 * every buffer is produced by a size-then-fill pair of calls.
 */
using System;
using SBUtils;
using SBPEM;
using SBRC4;
using SBPKCS5;
using SBConstants;

namespace SBPKCS8
{
	public class TElPKCS8PrivateKey : TSBDisposableBase
	{
		/// <summary>
		/// Result codes returned by the public methods; zero means success.
		/// </summary>
		private const int ErrorInvalidKeyInfo = 8961;
		private const int ErrorNoData = 8962;
		private const int ErrorUnsupportedAlgorithm = 8963;
		private const int ErrorInvalidPassword = 8964;
		private const int ErrorInvalidParameter = 8966;
		private const int ErrorUnknown = 8967;
		private const int ErrorBufferTooSmall = 8968;
		/// <summary>
		/// PEM decoder result for input that is not PEM; LoadFromBuffer treats it as raw bytes
		/// rather than as an error.
		/// </summary>
		private const int PEMErrorInvalidFormat = 7425;
		/// <summary>
		/// Values kept in FAlgorithm; AlgorithmUnknown marks a load that has not yet identified an
		/// algorithm.
		/// </summary>
		private const int AlgorithmUnknown = 65535;
		private const int AlgorithmRC4 = 28673;
		private const int AlgorithmRSA = 28682;
		/// <summary>
		/// Hash algorithm passed to every PBE that CreatePBE builds for saving.
		/// </summary>
		private const int PBEHashAlgorithm = 28929;

		/// <summary>
		/// Holds the decoded plain key; the key properties read and write its fields directly.
		/// </summary>
		private TElPKCS8PrivateKeyInfo FKeyInfo;
		/// <summary>
		/// Encrypted form, filled by loading and rebuilt by each encrypted save.
		/// </summary>
		private TElPKCS8EncryptedPrivateKeyInfo FEncryptedKeyInfo;
		/// <summary>
		/// Algorithm found by the last load, or AlgorithmRSA for an unencrypted key; an encrypted
		/// save picks its cipher from it.
		/// </summary>
		private int FAlgorithm;
		/// <summary>
		/// True when the loaded PBE reported version 1; passed on to the PBE constructor when
		/// saving.
		/// </summary>
		private bool FUseNewFeatures;
		/// <summary>
		/// Decrypts FEncryptedKeyInfo with Password and parses the result into FKeyInfo, returning
		/// 0 or an error code; LoadFromBuffer calls it only after the encrypted structure has
		/// parsed.
		/// </summary>
		private int ProcessEncryptedInfo(string Password)
		{
			int Result;
			byte[] pwdhash;
			TRC4Context RC4Context = default(TRC4Context);
			byte[] Temp = null;
			TElPKCS5PBE PBE;
			int OutputLen;
			byte[] RC4Key = null;
			uint decRes;
			int result = 0;
			if (TElPKCS5PBE.IsAlgorithmSupported(this.FEncryptedKeyInfo.FEncryptionAlgorithm))
			{
				try
				{
					PBE = new TElPKCS5PBE(this.FEncryptedKeyInfo.FEncryptionAlgorithm, this.FEncryptedKeyInfo.FEncryptionAlgorithmParams);
					try
					{
						// The first Decrypt gets a null output buffer, so it only reports the
						// needed length in OutputLen; the second fills the buffer sized from it,
						// and the last SetLength trims to the bytes actually written.
						OutputLen = 0;
						PBE.Decrypt(
							this.FEncryptedKeyInfo.FEncryptedData, 0,
							 (this.FEncryptedKeyInfo.FEncryptedData != null) ? (this.FEncryptedKeyInfo.FEncryptedData.Length) : (0),
							 Temp, 0, ref OutputLen, Password);
						SBUtils.__Global.SetLength(ref Temp, OutputLen);
						PBE.Decrypt(
							this.FEncryptedKeyInfo.FEncryptedData, 0,
							 (this.FEncryptedKeyInfo.FEncryptedData != null) ? (this.FEncryptedKeyInfo.FEncryptedData.Length) : (0),
							 Temp, 0, ref OutputLen, Password);
						SBUtils.__Global.SetLength(ref Temp, OutputLen);
						this.FAlgorithm = (int)(PBE.Algorithm);
						// The version becomes FUseNewFeatures, so the flag is carried into
						// CreatePBE on a later save.
						this.FUseNewFeatures = ((int)(PBE.Version)) == 1;
					}
					finally
					{
						object PBEObject = PBE;
						SBUtils.__Global.FreeAndNil(ref PBEObject);
					}
				}
				catch (EElPKCS5UnsupportedError)
				{
					// PBE exceptions become error codes; result is then nonzero, so the parsing
					// step below is skipped.
					result = ErrorUnsupportedAlgorithm;
				}
				catch (EElPKCS5InvalidParameterError)
				{
					result = ErrorInvalidParameter;
				}
				catch (EElPKCS5InvalidPasswordError)
				{
					result = ErrorInvalidPassword;
				}
				catch (Exception)
				{
					result = ErrorUnknown;
				}
			}
			else
			{
				// Algorithms the PBE class rejects are looked up by OID; only RC4 is handled here,
				// and anything else returns at once.
				Result = (int)(SBConstants.__Global.GetAlgorithmByOID(this.FEncryptedKeyInfo.FEncryptionAlgorithm, false));
				if (Result == AlgorithmRC4)
				{
					// The RC4 key is the 16-byte MD5 digest of the password bytes; SaveToBuffer
					// derives it the same way, so the two round-trip.
					pwdhash = SBUtils.__Global.DigestToBinary128(SBMD.__Global.HashMD5(SBUtils.__Global.BytesOfString(Password)));
					SBUtils.__Global.SetLength(ref RC4Key, 16);
					SBUtils.__Global.Move(pwdhash, 0, RC4Key, 0, 16);
					SBRC4.__Global.Initialize(ref RC4Context, RC4Key);
					SBUtils.__Global.SetLength(ref Temp, (this.FEncryptedKeyInfo.FEncryptedData != null) ? (this.FEncryptedKeyInfo.FEncryptedData.Length) : (0));
					// RC4 is a stream cipher, so the plaintext length equals the ciphertext
					// length.
					decRes = (uint)((uint)(((this.FEncryptedKeyInfo.FEncryptedData != null) ? (this.FEncryptedKeyInfo.FEncryptedData.Length) : (0))));
					SBRC4.__Global.Decrypt(ref RC4Context, this.FEncryptedKeyInfo.FEncryptedData, ref Temp, decRes);
					this.FAlgorithm = AlgorithmRC4;
				}
				else
				{
					result = ErrorUnsupportedAlgorithm;
					return result;
				}
			}
			if (result == 0)
			{
				// A wrong password gives bytes that do not parse as key info, so that parse
				// failure is reported as ErrorInvalidPassword.
				result = (int)(this.FKeyInfo.LoadFromBuffer(Temp, 0, (Temp != null) ? (Temp.Length) : (0)));
				if (result == ErrorInvalidKeyInfo)
				{
					result = ErrorInvalidPassword;
				}
			}
			SBUtils.__Global.ReleaseArray(ref Temp);
			return result;
		}
		private void SetSymmetricAlgorithm(int  Value)
		{
			this.FAlgorithm = Value;
		}
		private int  GetSymmetricAlgorithm()
		{
			int result = this.FAlgorithm;
			return result;
		}
		private void SetUseNewFeatures(bool Value)
		{
			this.FUseNewFeatures = Value;
		}
		private bool GetUseNewFeatures()
		{
			bool result = this.FUseNewFeatures;
			return result;
		}
		private byte[] GetKeyMaterial()
		{
			byte[] result = this.FKeyInfo.FPrivateKey;
			return result;
		}
		private void SetKeyMaterial(byte[] Value)
		{
			// Setters store a copy of the caller's array, while getters return the stored array
			// itself, so writes into a getter's result change the key.
			this.FKeyInfo.FPrivateKey = SBUtils.__Global.CloneBuffer(Value);
		}
		private byte[] GetKeyAlgorithm()
		{
			byte[] result = this.FKeyInfo.FPrivateKeyAlgorithm;
			return result;
		}
		private void SetKeyAlgorithm(byte[] Value)
		{
			this.FKeyInfo.FPrivateKeyAlgorithm = SBUtils.__Global.CloneBuffer(Value);
		}
		private byte[] GetKeyAlgorithmParams()
		{
			byte[] result = this.FKeyInfo.FPrivateKeyAlgorithmParams;
			return result;
		}
		private void SetKeyAlgorithmParams(byte[] Value)
		{
			this.FKeyInfo.FPrivateKeyAlgorithmParams = SBUtils.__Global.CloneBuffer(Value);
		}
		/// <summary>
		/// Both key-info holders exist from construction, so the load, save and property code can
		/// use them straight away.
		/// </summary>
		public TElPKCS8PrivateKey() :  base()
		{

			this.FKeyInfo = new TElPKCS8PrivateKeyInfo();
			this.FEncryptedKeyInfo = new TElPKCS8EncryptedPrivateKeyInfo();
			this.FUseNewFeatures = false;
		}
		/// <summary>
		/// Frees both key-info holders, then runs the base teardown.
		/// </summary>
		public override void Destroy()
		{
			object Obj = this.FKeyInfo;
			SBUtils.__Global.FreeAndNil(ref Obj);
			this.FKeyInfo = (TElPKCS8PrivateKeyInfo)Obj;
			Obj = this.FEncryptedKeyInfo;
			SBUtils.__Global.FreeAndNil(ref Obj);
			this.FEncryptedKeyInfo = (TElPKCS8EncryptedPrivateKeyInfo)Obj;
			 base.Destroy();
		}
		
		/// <summary>
		/// Parses Count bytes from Buffer at StartIndex into FKeyInfo, accepting PEM or raw input
		/// and plain or encrypted structures. Passphrase is used by both the PEM decoder and the
		/// PKCS#8 decryption.
		/// </summary>
		public int LoadFromBuffer(Byte[] Buffer, int StartIndex, int  Count, string Passphrase = "")
		{
			byte[] Temp = null;
			string Hdr = null;
			int BufSz;
			byte[] TempBuffer;
			byte[] OutBuf = null;
			int result;
			SBUtils.__Global.CheckLicenseKey();
			// Reset so that a failed load does not keep the previous key's algorithm.
			this.FAlgorithm = AlgorithmUnknown;
			BufSz = Count;
			SBUtils.__Global.SetLength(ref Temp, Count);
			TempBuffer = SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Count);
			BufSz = 0;
			// Size pass: BufSz starts at 0, so the decoder reports the decoded length; the second
			// call then fills OutBuf.
			SBPEM.__Global.Decode(TempBuffer, ref OutBuf, Passphrase, ref BufSz, ref Hdr);
			SBUtils.__Global.SetLength(ref OutBuf, BufSz);
			result = (int)(SBPEM.__Global.Decode(TempBuffer, ref OutBuf, Passphrase, ref BufSz, ref Hdr));
			SBUtils.__Global.Move(OutBuf, 0, Temp, 0, BufSz);
			SBUtils.__Global.ReleaseArrays(ref TempBuffer, ref OutBuf);
			// Input that is not PEM is taken as it is: Temp is refilled with the original Count
			// bytes and BufSz is set back to Count.
			if (result == PEMErrorInvalidFormat)
			{
				BufSz = Count;
				SBUtils.__Global.SetLength(ref Temp, BufSz);
				SBUtils.__Global.Move(Buffer, StartIndex, Temp, 0, (Temp != null) ? (Temp.Length) : (0));
			}
			else if (result != 0)
			{
				return result;
			}
			try
			{
				// The plain key info is tried first; the same bytes are tried as an encrypted
				// structure only if that parse fails.
				result = (int)(this.FKeyInfo.LoadFromBuffer(Temp, 0, BufSz));
				if (result != 0)
				{
					// third: encrypted info
					result = (int)(this.FEncryptedKeyInfo.LoadFromBuffer(Temp, 0, BufSz));
					if (result != 0)
					{
						return result;
					}
					else
					{
						result = this.ProcessEncryptedInfo(Passphrase);
					}
				}
				else
				{
					// An unencrypted key is marked AlgorithmRSA whatever its own algorithm OID
					// says.
					this.FAlgorithm = AlgorithmRSA;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Temp);
			}
			return result;
		}
		/// <summary>
		/// Writes the key into Buffer at StartIndex, encrypted when Passphrase is non-empty and
		/// PEM-wrapped when UsePEMEnvelope is set. Count gives the space available; once the output
		/// step is reached, Count receives the needed length. So a call with Count 0 returns
		/// ErrorBufferTooSmall together with the size to allocate.
		/// </summary>
		public int SaveToBuffer (Byte[] Buffer, int StartIndex, ref int Count, string Passphrase = "", bool UsePEMEnvelope = true)
		{
			int BufLen;
			int OutSz;
			byte[] BOut = null;
			byte[] OutBuf = null;
			string Header;
			byte[] Key;
			TElPKCS5PBE EncAlg = null;
			TRC4Context RC4Context = default(TRC4Context);
			int result;
			// A key with no algorithm OID cannot be written, for example a new object that was
			// never loaded and never given a KeyAlgorithm.
			if ((this.FKeyInfo.FPrivateKeyAlgorithm != null ? this.FKeyInfo.FPrivateKeyAlgorithm.Length : 0) == 0)
			{
				result = ErrorUnsupportedAlgorithm;
				return result;
			}
			if ((Passphrase != null ? Passphrase.Length : 0) > 0)
			{
				// FAlgorithm selects the cipher: RC4 uses the MD5-keyed scheme that loading also
				// uses, and any other value goes to a PBE built from FAlgorithm.
				if (this.FAlgorithm == AlgorithmRC4)
				{
					// The plain key info is serialized first, with the usual size-then-fill pair,
					// and that encoding is what gets encrypted.
					BufLen = 0;
					this.FKeyInfo.SaveToBuffer(BOut, 0, ref BufLen);
					SBUtils.__Global.SetLength(ref BOut, BufLen);
					this.FKeyInfo.SaveToBuffer(BOut, 0, ref BufLen);
					SBUtils.__Global.SetLength(ref BOut, BufLen);
					Key = SBUtils.__Global.DigestToBinary128(SBMD.__Global.HashMD5(SBUtils.__Global.BytesOfString(Passphrase)));
					SBRC4.__Global.Initialize(ref RC4Context, Key);
					SBUtils.__Global.SetLength(ref this.FEncryptedKeyInfo.FEncryptedData, BufLen);
					SBUtils.__Global.SetLength(ref OutBuf, BufLen);
					SBRC4.__Global.Encrypt(ref RC4Context, BOut, ref OutBuf, (uint)(BufLen));
					SBUtils.__Global.Move(OutBuf, 0, this.FEncryptedKeyInfo.FEncryptedData, 0, BufLen);
					SBUtils.__Global.ReleaseArray(ref OutBuf, true);
					// RC4 takes no parameters, so the parameters are emptied and the RC4 OID is
					// recorded for the outer structure.
					this.FEncryptedKeyInfo.FEncryptionAlgorithmParams = SBUtils.__Global.EmptyBuffer();
					this.FEncryptedKeyInfo.FEncryptionAlgorithm = (byte[])(SBConstants.__Global.SB_OID_RC4);
				}
				else
				{
					BufLen = 0;
					this.FKeyInfo.SaveToBuffer(BOut, 0, ref BufLen);
					SBUtils.__Global.SetLength(ref BOut, BufLen);
					this.FKeyInfo.SaveToBuffer(BOut, 0, ref BufLen);
					SBUtils.__Global.SetLength(ref BOut, BufLen);
					EncAlg = this.CreatePBE();
					// CreatePBE returns null when the PBE constructor throws.
					if (EncAlg == null)
					{
						result = ErrorUnsupportedAlgorithm;
						return result;
					}
					try
					{
						try
						{
							OutSz = 0;
							EncAlg.Encrypt(BOut, 0, BufLen, OutBuf, 0, ref OutSz, Passphrase);
							SBUtils.__Global.SetLength(ref OutBuf, OutSz);
							EncAlg.Encrypt(BOut, 0, BufLen, OutBuf, 0, ref OutSz, Passphrase);
							SBUtils.__Global.SetLength(ref OutBuf, OutSz);
							// The PBE's OID and parameters are copied into the encrypted
							// structure, so a later load can rebuild the same PBE from them.
							this.FEncryptedKeyInfo.FEncryptionAlgorithm = SBUtils.__Global.CloneBuffer(EncAlg.EncryptionAlgorithmOID);
							this.FEncryptedKeyInfo.FEncryptionAlgorithmParams = SBUtils.__Global.CloneBuffer(EncAlg.EncryptionAlgorithmParams);
							this.FEncryptedKeyInfo.FEncryptedData = SBUtils.__Global.CloneBuffer(OutBuf);
						}
						finally
						{
							object EncAlgObject = EncAlg;
							SBUtils.__Global.FreeAndNil(ref EncAlgObject);
							EncAlg = (TElPKCS5PBE)EncAlgObject;
						}
					}
					catch (Exception)
					{
						// Any exception during encryption, including one raised while freeing, is
						// reported as ErrorUnsupportedAlgorithm.
						result = ErrorUnsupportedAlgorithm;
						return result;
					}
				}
				OutSz = 0;
				// The encrypted structure is serialized into OutBuf, with OutSz holding its
				// length; the PEM header names which form was written.
				this.FEncryptedKeyInfo.SaveToBuffer(OutBuf, 0, ref OutSz);
				SBUtils.__Global.SetLength(ref OutBuf, OutSz);
				this.FEncryptedKeyInfo.SaveToBuffer(OutBuf, 0, ref OutSz);
				Header = "ENCRYPTED PRIVATE KEY";
			}
			else
			{
				OutSz = 0;
				this.FKeyInfo.SaveToBuffer(OutBuf, 0, ref OutSz);
				SBUtils.__Global.SetLength(ref OutBuf, OutSz);
				this.FKeyInfo.SaveToBuffer(OutBuf, 0, ref OutSz);
				SBUtils.__Global.SetLength(ref OutBuf, OutSz);
				Header = "PRIVATE KEY";
			}
			// The PEM encoding is sized and filled like the other buffers; if Count is too small
			// nothing is copied, but Count still receives BufLen.
			if (UsePEMEnvelope)
			{
				BufLen = 0;
				SBPEM.__Global.Encode(OutBuf, ref BOut, ref BufLen, Header, false, "");
				SBUtils.__Global.SetLength(ref BOut, BufLen);
				SBPEM.__Global.Encode(OutBuf, ref BOut, ref BufLen, Header, false, "");
				if (BufLen > Count)
				{
					result = ErrorBufferTooSmall;
				}
				else
				{
					SBUtils.__Global.Move(BOut, 0, Buffer, StartIndex, BufLen);
					SBUtils.__Global.ReleaseArray(ref BOut);
					result = 0;
				}
				Count = BufLen;
			}
			else
			{
				// Raw output: OutSz from the serialization above is the length checked against the
				// caller's space.
				if (OutSz > Count)
				{
					result = ErrorBufferTooSmall;
				}
				else
				{
					SBUtils.__Global.Move(OutBuf, 0, Buffer, StartIndex, OutSz);
					SBUtils.__Global.ReleaseArray(ref OutBuf);
					result = 0;
				}
				Count = OutSz;
			}
			return result;
		}
		
		/// <summary>
		/// Count 0 means read from the current position to the end; for example, Length 100 at
		/// Position 40 gives Count 60. A zero length returns ErrorNoData without calling
		/// LoadFromBuffer.
		/// </summary>
		public int LoadFromStream(System.IO.Stream Stream, string Passphrase = "", int Count = 0)
		{
			byte[] Buf = null;
			int result;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Buf, Count);
			if (Count > 0)
			{
				Stream.Read(Buf, 0, (Buf != null) ? (Buf.Length) : (0));

				result = (int)(this.LoadFromBuffer(Buf, 0,  (Buf != null) ? (Buf.Length) : (0),Passphrase));
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			else
			{
				result = ErrorNoData;
			}
			return result;
		}
		
		/// <summary>
		/// Calls SaveToBuffer twice: first with no buffer and len 0, which sets len to the needed
		/// size, then with a buffer of that size; the code from the second call is returned.
		/// </summary>
		public int SaveToStream(System.IO.Stream Stream, string Passphrase = "", bool UsePEMEnvelope = true)
		{
			byte[] buf = null;
			int len = 0;
			this.SaveToBuffer(buf, 0, ref len, Passphrase, UsePEMEnvelope);
			SBUtils.__Global.SetLength(ref buf, len);
			int result = this.SaveToBuffer(buf, 0, ref len, Passphrase, UsePEMEnvelope);
			Stream.Write(buf, 0, len);
			SBUtils.__Global.ReleaseArray(ref buf);
			return result;
		}



		/// <summary>
		/// Exposes FAlgorithm: set it before an encrypted save to choose the cipher, or read it
		/// after a load to see which one was found.
		/// </summary>
		public int SymmetricAlgorithm
		{
			get
			{
				int result = this.GetSymmetricAlgorithm();
				return result;
			}
			set
			{
				this.SetSymmetricAlgorithm(value);
			}
		}
		public bool UseNewFeatures
		{
			get
			{
				bool result = this.GetUseNewFeatures();
				return result;
			}
			set
			{
				this.SetUseNewFeatures(value);
			}
		}
		/// <summary>
		/// Private key bytes stored in FKeyInfo.
		/// </summary>
		public Byte[] KeyMaterial
		{
			get
			{
				byte[] result = this.GetKeyMaterial();
				return result;
			}
			set
			{
				this.SetKeyMaterial(value);
			}
		}
		public Byte[] KeyAlgorithm
		{
			get
			{
				byte[] result = this.GetKeyAlgorithm();
				return result;
			}
			set
			{
				this.SetKeyAlgorithm(value);
			}
		}
		public Byte[] KeyAlgorithmParams
		{
			get
			{
				byte[] result = this.GetKeyAlgorithmParams();
				return result;
			}
			set
			{
				this.SetKeyAlgorithmParams(value);
			}
		}


		/// <summary>
		/// Builds the PBE for saving from FAlgorithm, the fixed PBEHashAlgorithm and
		/// FUseNewFeatures, and turns a constructor exception into null.
		/// </summary>
		private TElPKCS5PBE CreatePBE()
		{
			try
			{
				return new TElPKCS5PBE(this.FAlgorithm, PBEHashAlgorithm, this.FUseNewFeatures);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
