/*
 * Implements RSA over big-endian byte arrays: key generation, PKCS#1 v1.5 signing, verification,
 * encryption and decryption, OAEP, PSS, and DER encoding of private keys (a SEQUENCE of version,
 * modulus, public and private exponent, two primes, two prime exponents and coefficient) and of
 * public keys. Operations load bytes into SBMath.TLInt values with PointerToLInt, do the modular
 * arithmetic, write results back with LIntToPointer and destroy each TLInt they create. Most
 * methods store the needed size and return false when an output size is too small, so callers can
 * allocate and call again. Private-key paths decode the blob on each call and combine two
 * prime-sized exponentiations through the coefficient, optionally blinded.
 */
using System;
namespace SBRSA
{
	/// <summary>
	/// Holds only static members; the one field is a read-only constant, so no state carries over
	/// between calls.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// Content of the version INTEGER written first by the blob-producing Generate; a single
		/// zero byte is the version that both DecodePrivateKey overloads require.
		/// </summary>
		private static readonly byte[] ZeroVersion = {0};

		/// <summary>
		/// Verifies a PKCS#1 v1.5 signature with the public key. It raises Signature to
		/// PublicExponent modulo PublicModulus, then accepts only a block of the form 00 01, a run
		/// of FF bytes, a 00 separator and exactly Hash.Length trailing bytes equal to Hash. No
		/// DigestInfo is parsed, so Hash must be the exact bytes that were padded at signing.
		/// Example with a 128-byte modulus and a 20-byte Hash: 2 header bytes, 105 FF bytes, the
		/// separator at index 107, and the hash in the last 20 bytes.
		/// </summary>
		public static bool ValidateSignature(byte[] Hash, byte[] PublicModulus, byte[] PublicExponent, byte[] Signature)
		{
			SBMath.TLInt signatureInt = default(SBMath.TLInt);
			SBMath.__Global.LCreate(out signatureInt);
			SBMath.TLInt exponentInt = default(SBMath.TLInt);
			SBMath.__Global.LCreate(out exponentInt);
			SBMath.TLInt modulusInt = default(SBMath.TLInt);
			SBMath.__Global.LCreate(out modulusInt);
			SBMath.TLInt decrypted = default(SBMath.TLInt);
			SBMath.__Global.LCreate(out decrypted);
			// A null array is loaded with length 0 rather than rejected.
			SBUtils.__Global.PointerToLInt(ref signatureInt, Signature, Signature == null ? 0 : ((System.Array) Signature).Length);
			SBUtils.__Global.PointerToLInt(ref exponentInt, PublicExponent, PublicExponent == null ? 0 : ((System.Array) PublicExponent).Length);
			SBUtils.__Global.PointerToLInt(ref modulusInt, PublicModulus, PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length);
			SBMath.__Global.LMModPower(signatureInt, exponentInt, modulusInt, ref decrypted, null, null, false);
			byte[] block = default(byte[]);
			// TLInt.Length counts 32-bit digits, so four bytes per digit is the most LIntToPointer
			// can write; SetLength below then trims the array to the byte count it reports back in
			// index.
			int index = decrypted.Length * 4;
			block = new byte[index];
			SBUtils.__Global.LIntToPointer(decrypted, ref block, ref index);
			// The TLInts are released before the padding checks, which work on block alone.
			SBMath.__Global.LDestroy(ref signatureInt);
			SBMath.__Global.LDestroy(ref exponentInt);
			SBMath.__Global.LDestroy(ref modulusInt);
			SBMath.__Global.LDestroy(ref decrypted);
			SBUtils.__Global.SetLength(ref block, index);
			// The number's byte form can be longer than the modulus because digits round up, e.g.
			// a 127-byte modulus and 32 digits give 128 bytes; since the value is below the
			// modulus, the extra leading bytes are zero and only the last modulusLength bytes are
			// kept.
			int modulusLength = PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length;
			if (index > modulusLength)
			{
				SBUtils.__Global.Move(block, index - modulusLength, block, 0, modulusLength);
				SBUtils.__Global.SetLength(ref block, modulusLength);
			}
			bool result = false;
			// Proceeds only when the block starts 00 01, or when its first byte is already 01,
			// i.e. the leading zero byte is absent; anything else returns false.
			if ((((block == null) ? 0 : ((System.Array) block).Length) < 2 || !(block[0] == 0) || !(block[1] == 1)) && block[0] != 1)
			{
				return result;
			}
			// index becomes the position of the first padding byte: 1 after a bare 01, 2 after 00
			// 01.
			if (block[0] == 1)
			{
				index = 1;
			}
			else
			{
				index = 2;
			}
			// Skips the FF run; no minimum count is taken from it here.
			while (index < ((block == null) ? 0 : ((System.Array) block).Length) && block[index] == 255)
			{
				index++;
			}
			// The run must stop on a 00 separator inside the block, otherwise the block is
			// rejected.
			if (index >= ((block == null) ? 0 : ((System.Array) block).Length) || block[index] != 0)
			{
				return result;
			}
			// The bytes after the separator must be exactly the hash length; in the 128-byte
			// example the separator sits at 107, leaving 128 - 107 - 1 = 20 bytes.
			if (((block == null) ? 0 : ((System.Array) block).Length) - index - 1 != (Hash == null ? 0 : ((System.Array) Hash).Length))
			{
				return result;
			}
			// The tail of the block is compared with Hash from its first byte.
			result = SBUtils.__Global.CompareMem(block, (block == null ? 0 : ((System.Array) block).Length) - (Hash == null ? 0 : ((System.Array) Hash).Length), Hash, 0);
			return result;
		}
		
		/// <summary>
		/// Decodes the block exactly as ValidateSignature does, but returns everything after the 00
		/// separator instead of comparing it, so the caller checks the recovered bytes itself.
		/// </summary>
		public static byte[] ExtractSignedData(byte[] PublicModulus, byte[] PublicExponent, byte[] Signature)
		{
			SBMath.TLInt signatureInt = default(SBMath.TLInt);
			SBMath.__Global.LCreate(out signatureInt);
			SBMath.TLInt exponentInt = default(SBMath.TLInt);
			SBMath.__Global.LCreate(out exponentInt);
			SBMath.TLInt modulusInt = default(SBMath.TLInt);
			SBMath.__Global.LCreate(out modulusInt);
			SBMath.TLInt decrypted = default(SBMath.TLInt);
			SBMath.__Global.LCreate(out decrypted);
			SBUtils.__Global.PointerToLInt(ref signatureInt, Signature, Signature == null ? 0 : ((System.Array) Signature).Length);
			SBUtils.__Global.PointerToLInt(ref exponentInt, PublicExponent, PublicExponent == null ? 0 : ((System.Array) PublicExponent).Length);
			SBUtils.__Global.PointerToLInt(ref modulusInt, PublicModulus, PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length);
			SBMath.__Global.LMModPower(signatureInt, exponentInt, modulusInt, ref decrypted, null, null, false);
			byte[] block = default(byte[]);
			int index = decrypted.Length * 4;
			block = new byte[index];
			SBUtils.__Global.LIntToPointer(decrypted, ref block, ref index);
			SBMath.__Global.LDestroy(ref signatureInt);
			SBMath.__Global.LDestroy(ref exponentInt);
			SBMath.__Global.LDestroy(ref modulusInt);
			SBMath.__Global.LDestroy(ref decrypted);
			SBUtils.__Global.SetLength(ref block, index);
			int modulusLength = PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length;
			if (index > modulusLength)
			{
				SBUtils.__Global.Move(block, index - modulusLength, block, 0, modulusLength);
				SBUtils.__Global.SetLength(ref block, modulusLength);
			}
			// An empty array is the failure value for every rejected block shape.
			byte[] result = SBUtils.__Global.EmptyArray();
			if ((((block == null) ? 0 : ((System.Array) block).Length) < 2 || !(block[0] == 0) || !(block[1] == 1)) && block[0] != 1)
			{
				return result;
			}
			if (block[0] == 1)
			{
				index = 1;
			}
			else
			{
				index = 2;
			}
			while (index < ((block == null) ? 0 : ((System.Array) block).Length) && block[index] == 255)
			{
				index++;
			}
			if (index >= ((block == null) ? 0 : ((System.Array) block).Length) || block[index] != 0)
			{
				return result;
			}
			// Copies from one past the separator to the end; a 128-byte block whose separator is
			// at 107 yields 20 bytes.
			result = SBUtils.__Global.CloneBuffer(block, index + 1, (block == null ? 0 : ((System.Array) block).Length) - index - 1);
			return result;
		}
		
		/// <summary>
		/// Generates a key pair into caller arrays and writes modulus, public exponent and private
		/// exponent; it returns false without generating anything when a buffer is too small.
		/// </summary>
		public static bool Generate(int Bits, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize, ref byte[] PrivateExponent, ref int PrivateExponentSize)
		{
			SBMath.TLInt p = default(SBMath.TLInt);
			SBMath.TLInt q = default(SBMath.TLInt);
			SBMath.TLInt modulus = default(SBMath.TLInt);
			SBMath.TLInt phi = default(SBMath.TLInt);
			SBMath.TLInt exponent = default(SBMath.TLInt);
			SBMath.TLInt privateExp = default(SBMath.TLInt);
			// Byte count demanded for the modulus and private exponent, e.g. 1024 bits gives 128;
			// the public exponent needs only 4 bytes, yet on failure all three sizes are set to
			// this value.
			int size = Bits >> 3;
			bool result = default(bool);
			if (PublicModulusSize < size || PrivateExponentSize < size || PublicExponentSize < 4)
			{
				PublicModulusSize = size;
				PrivateExponentSize = size;
				PublicExponentSize = size;
				result = false;
				return result;
			}
			SBMath.__Global.LCreate(out p);
			SBMath.__Global.LCreate(out q);
			SBMath.__Global.LCreate(out modulus);
			SBMath.__Global.LCreate(out phi);
			SBMath.__Global.LCreate(out exponent);
			SBMath.__Global.LCreate(out privateExp);
			// Both primes get the same size argument, Bits >> 6, e.g. 16 for 1024 bits; counted in
			// 32-bit digits that is half the modulus width.
			SBMath.__Global.LGenPrime(p, Bits >> 6, true, null, null, false);
			SBMath.__Global.LGenPrime(q, Bits >> 6, true, null, null, false);
			SBMath.__Global.LMult(p, q, ref modulus);
			// exponent and privateExp serve as scratch here: each receives a prime minus phi, and
			// their product then replaces phi, which is the modulus passed to LGCD.
			SBMath.__Global.LSub(p, phi, ref exponent);
			SBMath.__Global.LSub(q, phi, ref privateExp);
			SBMath.__Global.LMult(exponent, privateExp, ref phi);
			// Hex 00010001 is 65537, the same public exponent the TLInt overload stores as a
			// single digit.
			SBMath.__Global.LInit(ref exponent, "00010001");
			// p is no longer needed and takes LGCD's third output; the fourth output, privateExp,
			// is what gets exported as the private exponent.
			SBMath.__Global.LGCD(exponent, phi, ref p, ref privateExp);
			// LIntToPointer fills each caller array and updates its size to the bytes written; the
			// earlier size check is what gives these writes room.
			SBUtils.__Global.LIntToPointer(modulus, ref PublicModulus, ref PublicModulusSize);
			SBUtils.__Global.LIntToPointer(exponent, ref PublicExponent, ref PublicExponentSize);
			SBUtils.__Global.LIntToPointer(privateExp, ref PrivateExponent, ref PrivateExponentSize);
			SBMath.__Global.LDestroy(ref p);
			SBMath.__Global.LDestroy(ref q);
			SBMath.__Global.LDestroy(ref modulus);
			SBMath.__Global.LDestroy(ref phi);
			SBMath.__Global.LDestroy(ref exponent);
			SBMath.__Global.LDestroy(ref privateExp);
			result = true;
			return result;
		}
		
		/// <summary>
		/// Generates a key pair like the shorter overload and also builds a nine-INTEGER DER
		/// private key blob from the same numbers, reporting prime-generation progress through
		/// ProgressFunc and Data.
		/// </summary>
		public static bool Generate(int Bits, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize, ref byte[] PrivateExponent, ref int PrivateExponentSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize, SBMath.TSBMathProgressFunc ProgressFunc = null, object Data = null)
		{
			int blobSize = 0;
			SBMath.TLInt p = default(SBMath.TLInt);
			SBMath.TLInt q = default(SBMath.TLInt);
			SBMath.TLInt modulus = default(SBMath.TLInt);
			SBMath.TLInt phi = default(SBMath.TLInt);
			SBMath.TLInt pMinus1 = default(SBMath.TLInt);
			SBMath.TLInt qMinus1 = default(SBMath.TLInt);
			SBMath.TLInt scratch = default(SBMath.TLInt);
			SBMath.TLInt privateExp = default(SBMath.TLInt);
			SBMath.TLInt value = default(SBMath.TLInt);
			byte[] buffer = default(byte[]);
			SBASN1Tree.TElASN1ConstrainedTag sequence = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1SimpleTag element = default(SBASN1Tree.TElASN1SimpleTag);
			bool result = default(bool);
			int size = Bits >> 3;
			// Upper bound for the blob's size; for 1024 bits, size = 128 and blobSize = 512 + 65 +
			// 5 + 64 = 646 bytes.
			blobSize = size * 4 + ((size >> 1) + 1) + 5 + 64;
			if (PublicModulusSize < size || PrivateExponentSize < size || PublicExponentSize < 4 || PrivateKeyBlobSize < blobSize)
			{
				PublicModulusSize = size;
				PrivateExponentSize = size;
				PublicExponentSize = size;
				PrivateKeyBlobSize = blobSize;
				result = false;
				return result;
			}
			SBMath.__Global.LCreate(out p);
			SBMath.__Global.LCreate(out q);
			SBMath.__Global.LCreate(out modulus);
			SBMath.__Global.LCreate(out phi);
			SBMath.__Global.LCreate(out pMinus1);
			SBMath.__Global.LCreate(out qMinus1);
			SBMath.__Global.LCreate(out scratch);
			SBMath.__Global.LCreate(out privateExp);
			SBMath.__Global.LCreate(out value);
			try
			{
				try
				{
					// An exception from either prime generation returns false; the outer finally
					// still destroys every TLInt created above.
					SBMath.__Global.LGenPrime(p, Bits >> 6, true, ProgressFunc, Data, true);
					SBMath.__Global.LGenPrime(q, Bits >> 6, true, ProgressFunc, Data, true);
				}
				catch (System.Exception)
				{
					result = false;
					return result;
				}
				SBMath.__Global.LMult(p, q, ref modulus);
				// Same arithmetic as the shorter overload, but the prime differences stay in
				// pMinus1 and qMinus1 because the CRT exponents below reduce the private exponent
				// by them.
				SBMath.__Global.LSub(p, phi, ref pMinus1);
				SBMath.__Global.LSub(q, phi, ref qMinus1);
				SBMath.__Global.LMult(pMinus1, qMinus1, ref phi);
				SBMath.__Global.LInit(ref value, "00010001");
				SBMath.__Global.LGCD(value, phi, ref scratch, ref privateExp);
				SBUtils.__Global.LIntToPointer(modulus, ref PublicModulus, ref PublicModulusSize);
				SBUtils.__Global.LIntToPointer(value, ref PublicExponent, ref PublicExponentSize);
				SBUtils.__Global.LIntToPointer(privateExp, ref PrivateExponent, ref PrivateExponentSize);
				// The blob is a SEQUENCE (tag 48) of nine INTEGERs (tag 2) in the order version,
				// modulus, public exponent, private exponent, p, q, two CRT exponents,
				// coefficient; Sign, Decrypt and PerformExponentiation read these fields by index.
				sequence = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					sequence.TagId = 48;
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					element.Content = ZeroVersion;
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					// An INTEGER whose first byte has its top bit set gets a 0x00 prefix so DER
					// reads it as positive, e.g. a 128-byte modulus starting C3 is stored as 129
					// bytes 00 C3 …; FormatIntegerValue applies the same rule.
					if ((int) PublicModulus[0] >= 128)
					{
						buffer = new byte[((PublicModulus == null) ? 0 : ((System.Array) PublicModulus).Length) + 1];
						SBUtils.__Global.Move(PublicModulus, 0, buffer, 1, PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length);
					}
					else
					{
						buffer = new byte[PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length];
						SBUtils.__Global.Move(PublicModulus, 0, buffer, 0, PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length);
					}
					// The tag receives its own copy because buffer is reused for every following
					// field.
					element.Content = SBUtils.__Global.CloneBuffer(buffer);
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					if ((int) PublicExponent[0] >= 128)
					{
						buffer = new byte[((PublicExponent == null) ? 0 : ((System.Array) PublicExponent).Length) + 1];
						SBUtils.__Global.Move(PublicExponent, 0, buffer, 1, PublicExponent == null ? 0 : ((System.Array) PublicExponent).Length);
					}
					else
					{
						buffer = new byte[PublicExponent == null ? 0 : ((System.Array) PublicExponent).Length];
						SBUtils.__Global.Move(PublicExponent, 0, buffer, 0, PublicExponent == null ? 0 : ((System.Array) PublicExponent).Length);
					}
					element.Content = SBUtils.__Global.CloneBuffer(buffer);
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					if ((int) PrivateExponent[0] >= 128)
					{
						buffer = new byte[((PrivateExponent == null) ? 0 : ((System.Array) PrivateExponent).Length) + 1];
						SBUtils.__Global.Move(PrivateExponent, 0, buffer, 1, PrivateExponent == null ? 0 : ((System.Array) PrivateExponent).Length);
					}
					else
					{
						buffer = new byte[PrivateExponent == null ? 0 : ((System.Array) PrivateExponent).Length];
						SBUtils.__Global.Move(PrivateExponent, 0, buffer, 0, PrivateExponent == null ? 0 : ((System.Array) PrivateExponent).Length);
					}
					element.Content = SBUtils.__Global.CloneBuffer(buffer);
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					// The primes and derived values are exported from their TLInts into Length * 4
					// bytes, and the sign check is made on that word-sized buffer.
					size = p.Length * 4;
					buffer = new byte[size];
					SBUtils.__Global.LIntToPointer(p, ref buffer, ref size);
					if ((int) buffer[0] >= 128)
					{
						// SetLength grows the buffer by one, Move shifts the old bytes one place
						// right and the freed first byte becomes 0x00, so 9A 10 becomes 00 9A 10.
						SBUtils.__Global.SetLength(ref buffer, ((buffer == null) ? 0 : ((System.Array) buffer).Length) + 1);
						SBUtils.__Global.Move(buffer, 0, buffer, 1, (buffer == null ? 0 : ((System.Array) buffer).Length) - 1);
						buffer[0] = 0;
					}
					element.Content = SBUtils.__Global.CloneBuffer(buffer);
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					size = q.Length * 4;
					buffer = new byte[size];
					SBUtils.__Global.LIntToPointer(q, ref buffer, ref size);
					if ((int) buffer[0] >= 128)
					{
						SBUtils.__Global.SetLength(ref buffer, ((buffer == null) ? 0 : ((System.Array) buffer).Length) + 1);
						SBUtils.__Global.Move(buffer, 0, buffer, 1, (buffer == null ? 0 : ((System.Array) buffer).Length) - 1);
						buffer[0] = 0;
					}
					element.Content = SBUtils.__Global.CloneBuffer(buffer);
					// First CRT exponent: the private exponent reduced modulo pMinus1; value is
					// reused as the holder for each derived field.
					SBMath.__Global.LMod(privateExp, pMinus1, ref value);
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					size = value.Length * 4;
					buffer = new byte[size];
					SBUtils.__Global.LIntToPointer(value, ref buffer, ref size);
					if ((int) buffer[0] >= 128)
					{
						SBUtils.__Global.SetLength(ref buffer, ((buffer == null) ? 0 : ((System.Array) buffer).Length) + 1);
						SBUtils.__Global.Move(buffer, 0, buffer, 1, (buffer == null ? 0 : ((System.Array) buffer).Length) - 1);
						buffer[0] = 0;
					}
					element.Content = SBUtils.__Global.CloneBuffer(buffer);
					// Second CRT exponent: the private exponent reduced modulo qMinus1.
					SBMath.__Global.LMod(privateExp, qMinus1, ref value);
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					size = value.Length * 4;
					buffer = new byte[size];
					SBUtils.__Global.LIntToPointer(value, ref buffer, ref size);
					if ((int) buffer[0] >= 128)
					{
						SBUtils.__Global.SetLength(ref buffer, ((buffer == null) ? 0 : ((System.Array) buffer).Length) + 1);
						SBUtils.__Global.Move(buffer, 0, buffer, 1, (buffer == null ? 0 : ((System.Array) buffer).Length) - 1);
						buffer[0] = 0;
					}
					element.Content = SBUtils.__Global.CloneBuffer(buffer);
					// Coefficient: LGCD's fourth output with q first and p second; the CRT code in
					// Sign and Decrypt multiplies by this field modulo the first prime.
					SBMath.__Global.LGCD(q, p, ref scratch, ref value);
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					size = value.Length * 4;
					buffer = new byte[size];
					SBUtils.__Global.LIntToPointer(value, ref buffer, ref size);
					if ((int) buffer[0] >= 128)
					{
						SBUtils.__Global.SetLength(ref buffer, ((buffer == null) ? 0 : ((System.Array) buffer).Length) + 1);
						SBUtils.__Global.Move(buffer, 0, buffer, 1, (buffer == null ? 0 : ((System.Array) buffer).Length) - 1);
						buffer[0] = 0;
					}
					element.Content = SBUtils.__Global.CloneBuffer(buffer);
					// The method's result is the outcome of saving the tree into the caller's blob
					// buffer.
					result = sequence.SaveToBuffer(ref PrivateKeyBlob, ref PrivateKeyBlobSize);
				}
				finally
				{
					// FreeAndNil works on an object reference, so the tag goes through obj and
					// back; the tree is released even when a field step throws.
					object obj = sequence;
					SBUtils.__Global.FreeAndNil(ref obj);
					sequence = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref p);
				SBMath.__Global.LDestroy(ref q);
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref phi);
				SBMath.__Global.LDestroy(ref pMinus1);
				SBMath.__Global.LDestroy(ref qMinus1);
				SBMath.__Global.LDestroy(ref scratch);
				SBMath.__Global.LDestroy(ref privateExp);
				SBMath.__Global.LDestroy(ref value);
			}
			return result;
		}
		
		
		/// <summary>
		/// Fills caller-created TLInts: P and Q become primes with P not greater than Q,
		/// PublicModulus their product, PublicExponent 65537, and PrivateExponent and U come from
		/// LGCD. Any null argument returns false before anything is created.
		/// </summary>
		public static bool Generate(int Bits, SBMath.TLInt PublicModulus, SBMath.TLInt PublicExponent, SBMath.TLInt PrivateExponent, SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt U)
		{
			SBMath.TLInt phi = default(SBMath.TLInt);
			SBMath.TLInt pMinus1 = default(SBMath.TLInt);
			SBMath.TLInt qMinus1 = default(SBMath.TLInt);
			SBMath.TLInt scratch = default(SBMath.TLInt);
			bool result = PublicModulus != null && PublicExponent != null && PrivateExponent != null && P != null && Q != null && U != null;
			if (!result)
			{
				return result;
			}
			SBMath.__Global.LCreate(out phi);
			SBMath.__Global.LCreate(out pMinus1);
			SBMath.__Global.LCreate(out qMinus1);
			SBMath.__Global.LCreate(out scratch);
			try
			{
				SBMath.__Global.LGenPrime(P, Bits >> 6, true, null, null, false);
				SBMath.__Global.LGenPrime(Q, Bits >> 6, true, null, null, false);
				// The swap through scratch keeps P the smaller prime.
				if (SBMath.__Global.LGreater(P, Q))
				{
					SBMath.__Global.LCopy(ref scratch, P);
					SBMath.__Global.LCopy(ref P, Q);
					SBMath.__Global.LCopy(ref Q, scratch);
				}
				SBMath.__Global.LMult(P, Q, ref PublicModulus);
				SBMath.__Global.LSub(P, phi, ref pMinus1);
				SBMath.__Global.LSub(Q, phi, ref qMinus1);
				SBMath.__Global.LMult(pMinus1, qMinus1, ref phi);
				// Writes 65537 as a one-digit number by setting the digit and the length directly.
				PublicExponent.Digits[0] = 65537;
				PublicExponent.Length = 1;
				// scratch takes LGCD's third output in both calls; only the fourth outputs are
				// kept.
				SBMath.__Global.LGCD(PublicExponent, phi, ref scratch, ref PrivateExponent);
				// U is LGCD's fourth output for (P, Q), the reverse argument order of the
				// coefficient in the blob-producing Generate.
				SBMath.__Global.LGCD(P, Q, ref scratch, ref U);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref phi);
				SBMath.__Global.LDestroy(ref pMinus1);
				SBMath.__Global.LDestroy(ref qMinus1);
				SBMath.__Global.LDestroy(ref scratch);
			}
			result = true;
			return result;
		}
		
		
		/// <summary>
		/// Key generation through IntExternalGenerate, copying modulus and both exponents into
		/// caller arrays.
		/// </summary>
		public static bool ExternalGenerate(int Bits, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize, ref byte[] PrivateExponent, ref int PrivateExponentSize)
		{
			int size = default(int);
			byte[] modBytes = default(byte[]);
			byte[] pubExpBytes = default(byte[]);
			byte[] privExpBytes = default(byte[]);
			byte[] pBytes = default(byte[]);
			byte[] qBytes = default(byte[]);
			byte[] dpBytes = default(byte[]);
			byte[] dqBytes = default(byte[]);
			byte[] coefBytes = default(byte[]);
			bool result = default(bool);
			// Byte count rounded up: ((Bits - 1) >> 3) + 1, so 1023 and 1024 bits both give 128,
			// 1025 gives 129.
			size = ((Bits - 1) >> 3) + 1;
			if (PublicModulusSize < size || PrivateExponentSize < size || PublicExponentSize < 4)
			{
				PublicModulusSize = size;
				PrivateExponentSize = size;
				PublicExponentSize = size;
			}
			else
			{
				try
				{
					// IntExternalGenerate below always throws, so this call ends in the catch and
					// the method returns false.
					IntExternalGenerate(Bits, out modBytes, out pubExpBytes, out privExpBytes, out pBytes, out qBytes, out dpBytes, out dqBytes, out coefBytes);
					PublicModulusSize = modBytes == null ? 0 : ((System.Array) modBytes).Length;
					PublicExponentSize = pubExpBytes == null ? 0 : ((System.Array) pubExpBytes).Length;
					PrivateExponentSize = privExpBytes == null ? 0 : ((System.Array) privExpBytes).Length;
					// The sizes are first set to the source lengths, then CopyOrCloneArray copies
					// each array into the caller's reference.
					SBStrUtils.__Global.CopyOrCloneArray(modBytes, 0, modBytes == null ? 0 : ((System.Array) modBytes).Length, ref PublicModulus);
					SBStrUtils.__Global.CopyOrCloneArray(pubExpBytes, 0, pubExpBytes == null ? 0 : ((System.Array) pubExpBytes).Length, ref PublicExponent);
					SBStrUtils.__Global.CopyOrCloneArray(privExpBytes, 0, privExpBytes == null ? 0 : ((System.Array) privExpBytes).Length, ref PrivateExponent);
					result = true;
				}
				catch (System.Exception)
				{
					result = false;
				}
				finally
				{
					// All eight temporary arrays are released whether or not generation succeeded.
					SBUtils.__Global.ReleaseArrays(ref modBytes, ref pubExpBytes, ref privExpBytes, ref pBytes, ref qBytes, ref dpBytes, ref dqBytes, ref coefBytes);
				}
			}
			return result;
		}
		
		
		/// <summary>
		/// Like the shorter ExternalGenerate but also encodes a nine-field private key blob; the
		/// up-front size check uses the same blobSize formula as the blob-producing Generate.
		/// </summary>
		public static bool ExternalGenerate(int Bits, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize, ref byte[] PrivateExponent, ref int PrivateExponentSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize, SBMath.TSBMathProgressFunc ProgressFunc = null, object Data = null)
		{
			byte[] modBytes = default(byte[]);
			byte[] pubExpBytes = default(byte[]);
			byte[] privExpBytes = default(byte[]);
			byte[] pBytes = default(byte[]);
			byte[] qBytes = default(byte[]);
			byte[] dpBytes = default(byte[]);
			byte[] dqBytes = default(byte[]);
			byte[] coefBytes = default(byte[]);
			int size = Bits >> 3;
			int blobSize = size * 4 + ((size >> 1) + 1) + 5 + 64;
			bool result = default(bool);
			if (PublicModulusSize < size || PrivateExponentSize < size || PublicExponentSize < 4 || PrivateKeyBlobSize < blobSize)
			{
				PublicModulusSize = size;
				PrivateExponentSize = size;
				PublicExponentSize = size;
				PrivateKeyBlobSize = blobSize;
				result = false;
				return result;
			}
			try
			{
				// Any exception here, including the one IntExternalGenerate throws, falls to the
				// catch below and yields false.
				IntExternalGenerate(Bits, out modBytes, out pubExpBytes, out privExpBytes, out pBytes, out qBytes, out dpBytes, out dqBytes, out coefBytes);
				try
				{
					PublicModulusSize = modBytes == null ? 0 : ((System.Array) modBytes).Length;
					SBUtils.__Global.Move(modBytes, 0, PublicModulus, 0, PublicModulusSize);
					PublicExponentSize = pubExpBytes == null ? 0 : ((System.Array) pubExpBytes).Length;
					SBUtils.__Global.Move(pubExpBytes, 0, PublicExponent, 0, PublicExponentSize);
					PrivateExponentSize = privExpBytes == null ? 0 : ((System.Array) privExpBytes).Length;
					SBUtils.__Global.Move(privExpBytes, 0, PrivateExponent, 0, PrivateExponentSize);
					// EncodePrivateKey builds the nine-field blob from the raw byte values.
					result = EncodePrivateKey(modBytes, pubExpBytes, privExpBytes, pBytes, qBytes, dpBytes, dqBytes, coefBytes, ref PrivateKeyBlob, ref PrivateKeyBlobSize);
				}
				finally
				{
					SBUtils.__Global.ReleaseArrays(ref modBytes, ref pubExpBytes, ref privExpBytes, ref pBytes, ref qBytes, ref dpBytes, ref dqBytes, ref coefBytes);
				}
				result = true;
			}
			catch (System.Exception)
			{
				result = false;
			}
			return result;
		}
		
		
		/// <summary>
		/// Loads the externally generated values into caller TLInts; any exception, including the
		/// one IntExternalGenerate throws, returns false.
		/// </summary>
		public static bool ExternalGenerate(int Bits, SBMath.TLInt PublicModulus, SBMath.TLInt PublicExponent, SBMath.TLInt PrivateExponent, SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt U)
		{
			try
			{
				byte[] modBytes = default(byte[]);
				byte[] pubExpBytes = default(byte[]);
				byte[] privExpBytes = default(byte[]);
				byte[] pBytes = default(byte[]);
				byte[] qBytes = default(byte[]);
				byte[] dpBytes = default(byte[]);
				byte[] dqBytes = default(byte[]);
				byte[] coefBytes = default(byte[]);
				// The arrays are declared inside the try so an exception before the inner finally
				// still ends in the catch.
				IntExternalGenerate(Bits, out modBytes, out pubExpBytes, out privExpBytes, out pBytes, out qBytes, out dpBytes, out dqBytes, out coefBytes);
				try
				{
					SBUtils.__Global.PointerToLInt(ref PublicModulus, modBytes);
					SBUtils.__Global.PointerToLInt(ref PublicExponent, pubExpBytes);
					SBUtils.__Global.PointerToLInt(ref PrivateExponent, privExpBytes);
					SBUtils.__Global.PointerToLInt(ref P, pBytes);
					SBUtils.__Global.PointerToLInt(ref Q, qBytes);
					SBUtils.__Global.PointerToLInt(ref U, coefBytes);
				}
				finally
				{
					SBUtils.__Global.ReleaseArrays(ref modBytes, ref pubExpBytes, ref privExpBytes, ref pBytes, ref qBytes, ref dpBytes, ref dqBytes, ref coefBytes);
				}
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		
		
		/// <summary>
		/// Reports false; every ExternalGenerate overload reaches IntExternalGenerate, which
		/// throws.
		/// </summary>
		public static bool ExternalGenerationSupported()
		{
			bool result = false;
			return result;
		}
		
		
		/// <summary>
		/// PKCS#1 v1.5 signing with the full private exponent (no CRT): pads Hash as 00 01 FF…FF 00
		/// Hash to the modulus's significant length, optionally blinds, raises to PrivateExponent
		/// modulo PublicModulus and writes the signature. Hash is padded as given.
		/// </summary>
		public static bool Sign(byte[] Hash, byte[] PublicModulus, byte[] PrivateExponent, ref byte[] Signature, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			int hashLength = Hash == null ? 0 : ((System.Array) Hash).Length;
			byte[] block = default(byte[]);
			SBMath.TLInt message = default(SBMath.TLInt);
			SBMath.TLInt exponent = default(SBMath.TLInt);
			SBMath.TLInt modulus = default(SBMath.TLInt);
			SBMath.TLInt signatureInt = default(SBMath.TLInt);
			SBMath.TLInt unblind = default(SBMath.TLInt);
			SBMath.TLInt blind = default(SBMath.TLInt);
			SBMath.TLInt temp = default(SBMath.TLInt);
			int index = default(int);
			int modulusLength = PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length;
			int blockLength = default(int);
			bool result = default(bool);
			// The size check uses the full modulus array length, any sign byte included.
			if (SignatureSize < modulusLength)
			{
				SignatureSize = modulusLength;
				result = false;
				return result;
			}
			index = 0;
			// Leading zero bytes of the modulus are skipped, so a 129-byte modulus with a 0x00
			// sign byte gives blockLength 128.
			while (PublicModulus[index] == 0 && index < modulusLength)
			{
				index++;
			}
			blockLength = modulusLength - index;
			// At least 11 bytes of overhead (00 01, eight FF, 00) must remain; blockLength 128
			// allows a hash of at most 117 bytes, and a longer one sets SignatureSize to 0.
			if (hashLength > blockLength - 11)
			{
				SignatureSize = 0;
				result = false;
				return result;
			}
			block = new byte[blockLength];
			SBUtils.__Global.Move(Hash, 0, block, blockLength - hashLength, hashLength);
			block[0] = 0;
			block[1] = 1;
			index = 2;
			// Fills indices 2 through blockLength - hashLength - 2 with FF; for 128 bytes and a
			// 35-byte hash that is indices 2..91, 90 bytes, the separator goes to 92 and the hash
			// occupies 93..127.
			while (index <= blockLength - hashLength - 2)
			{
				block[index] = 255;
				index++;
			}
			block[blockLength - hashLength - 1] = 0;
			SBMath.__Global.LCreate(out message);
			SBMath.__Global.LCreate(out signatureInt);
			SBMath.__Global.LCreate(out exponent);
			SBMath.__Global.LCreate(out modulus);
			SBMath.__Global.LCreate(out unblind);
			SBMath.__Global.LCreate(out blind);
			SBMath.__Global.LCreate(out temp);
			try
			{
				SBUtils.__Global.PointerToLInt(ref message, block, block == null ? 0 : ((System.Array) block).Length);
				SBUtils.__Global.PointerToLInt(ref exponent, PrivateExponent, PrivateExponent == null ? 0 : ((System.Array) PrivateExponent).Length);
				SBUtils.__Global.PointerToLInt(ref modulus, PublicModulus, PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length);
				// Without AntiTimingParams, blind and unblind keep the values LCreate gave them
				// and the multiply-and-reduce steps below still run.
				if (AntiTimingParams != null)
				{
					AntiTimingParams.GetNextBlindingPair(blind, unblind);
				}
				// The message is multiplied by blind modulo n before exponentiation and the result
				// by unblind after; the output equals m^d mod n exactly when blind^d · unblind ≡ 1
				// mod n.
				SBMath.__Global.LMult(message, blind, ref temp);
				SBMath.__Global.LModEx(temp, modulus, ref message);
				SBMath.__Global.LMModPower(message, exponent, modulus, ref signatureInt, null, null, false);
				SBMath.__Global.LMult(signatureInt, unblind, ref temp);
				SBMath.__Global.LModEx(temp, modulus, ref signatureInt);
				// The signature is written straight from the TLInt and SignatureSize becomes the
				// length LIntToPointer reports.
				SBUtils.__Global.LIntToPointer(signatureInt, ref Signature, ref SignatureSize);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref message);
				SBMath.__Global.LDestroy(ref signatureInt);
				SBMath.__Global.LDestroy(ref exponent);
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref unblind);
				SBMath.__Global.LDestroy(ref blind);
				SBMath.__Global.LDestroy(ref temp);
			}
			result = true;
			return result;
		}
		
		
		/// <summary>
		/// PKCS#1 v1.5 signing with a nine-field DER key blob, using the two primes, the two CRT
		/// exponents and the coefficient instead of one full-size exponentiation.
		/// </summary>
		public static bool Sign(byte[] Hash, byte[] PrivateKeyBlob, ref byte[] Signature, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			SBASN1Tree.TElASN1ConstrainedTag keySequence = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag root = default(SBASN1Tree.TElASN1ConstrainedTag);
			int index = default(int);
			int modulusLength = 0;
			SBMath.TLInt modulus = default(SBMath.TLInt);
			SBMath.TLInt privateExp = default(SBMath.TLInt);
			SBMath.TLInt prime1 = default(SBMath.TLInt);
			SBMath.TLInt prime2 = default(SBMath.TLInt);
			SBMath.TLInt exponent1 = default(SBMath.TLInt);
			SBMath.TLInt exponent2 = default(SBMath.TLInt);
			SBMath.TLInt coefficient = default(SBMath.TLInt);
			SBMath.TLInt part1 = default(SBMath.TLInt);
			SBMath.TLInt part2 = default(SBMath.TLInt);
			SBMath.TLInt message = default(SBMath.TLInt);
			SBMath.TLInt temp1 = default(SBMath.TLInt);
			SBMath.TLInt temp2 = default(SBMath.TLInt);
			SBMath.TLInt blind = default(SBMath.TLInt);
			SBMath.TLInt unblind = default(SBMath.TLInt);
			byte[] buffer = null;
			int zeroCount = default(int);
			int contentLength = default(int);
			int hashLength = default(int);
			bool result = false;
			SBMath.__Global.LCreate(out modulus);
			SBMath.__Global.LCreate(out privateExp);
			SBMath.__Global.LCreate(out prime1);
			SBMath.__Global.LCreate(out prime2);
			SBMath.__Global.LCreate(out exponent1);
			SBMath.__Global.LCreate(out exponent2);
			SBMath.__Global.LCreate(out coefficient);
			SBMath.__Global.LCreate(out part1);
			SBMath.__Global.LCreate(out part2);
			SBMath.__Global.LCreate(out message);
			SBMath.__Global.LCreate(out temp1);
			SBMath.__Global.LCreate(out temp2);
			SBMath.__Global.LCreate(out blind);
			SBMath.__Global.LCreate(out unblind);
			try
			{
				root = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					// The tree is loaded from the whole blob; any structural failure returns false
					// and the finally releases the tree.
					if (!root.LoadFromBuffer(PrivateKeyBlob))
					{
						return result;
					}
					// The root must hold exactly one element, and it must be constructed.
					if (!root.GetField(0).IsConstrained || root.Count != 1)
					{
						return result;
					}
					keySequence = root.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
					// The key SEQUENCE must have exactly nine children, each a primitive INTEGER
					// (tag 2); later fields are read by position 1 and 3 to 8.
					if (keySequence.Count != 9)
					{
						return result;
					}
					index = 0;
					while (index <= 8)
					{
						if (keySequence.GetField(index).IsConstrained || keySequence.GetField(index).TagId != 2)
						{
							return result;
						}
						index++;
					}
					// A copy of the modulus content with its leading zero bytes stripped; its
					// length is the signature length, e.g. content 00 C3 … of 129 bytes gives 128.
					buffer = SBUtils.__Global.CloneArray(((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content);
					index = 0;
					while (index < ((buffer == null) ? 0 : ((System.Array) buffer).Length) && buffer[index] == 0)
					{
						index++;
					}
					buffer = SBStrUtils.__Global.Copy(buffer, index, ((buffer == null) ? 0 : ((System.Array) buffer).Length) - index);
					if (SignatureSize < ((buffer == null) ? 0 : ((System.Array) buffer).Length))
					{
						SignatureSize = ((buffer == null) ? 0 : ((System.Array) buffer).Length);
						return result;
					}
					modulusLength = ((buffer == null) ? 0 : ((System.Array) buffer).Length);
					// Hash may be at most the modulus content length minus 11.
					if (((Hash == null) ? 0 : ((System.Array) Hash).Length) > (((((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null) ? 0 : ((System.Array) ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length) - 11))
					{
						SignatureSize = 0;
						result = false;
						return result;
					}
					// Only the stripped modulus is loaded; the private exponent is loaded but the
					// arithmetic below uses the CRT fields.
					SBUtils.__Global.PointerToLInt(ref modulus, buffer);
					SBUtils.__Global.PointerToLInt(ref privateExp, ((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref prime1, ((object) keySequence.GetField(4) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref prime2, ((object) keySequence.GetField(5) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref exponent1, ((object) keySequence.GetField(6) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref exponent2, ((object) keySequence.GetField(7) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref coefficient, ((object) keySequence.GetField(8) as SBASN1Tree.TElASN1SimpleTag).Content);
					hashLength = ((Hash == null) ? 0 : ((System.Array) Hash).Length);
					zeroCount = 0;
					contentLength = ((((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null) ? 0 : ((System.Array) ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
					// zeroCount counts the modulus content's leading zero bytes again, so the
					// padded block has the stripped modulus length.
					while (((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content[zeroCount] == 0 && zeroCount < contentLength)
					{
						zeroCount++;
					}
					// The block layout is the same as the key-pair Sign: 00 01, FF bytes from
					// index 2, a 00 separator, then Hash at the end.
					buffer = new byte[(((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length) - zeroCount];
					buffer[0] = 0;
					buffer[1] = 1;
					index = 2;
					while (index <= ((buffer == null) ? 0 : ((System.Array) buffer).Length) - hashLength - 2)
					{
						buffer[index] = 255;
						index++;
					}
					buffer[((buffer == null) ? 0 : ((System.Array) buffer).Length) - hashLength - 1] = 0;
					SBUtils.__Global.Move(Hash, 0, buffer, ((buffer == null) ? 0 : ((System.Array) buffer).Length) - hashLength, hashLength);
					// The message is loaded before the finally frees the tree; everything after
					// works only on TLInts.
					SBUtils.__Global.PointerToLInt(ref message, buffer, buffer == null ? 0 : ((System.Array) buffer).Length);
				}
				finally
				{
					object obj = root;
					SBUtils.__Global.FreeAndNil(ref obj);
					root = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
				}
				// Blinding works as in the key-pair Sign; a null AntiTimingParams leaves blind and
				// unblind as created.
				if (AntiTimingParams != null)
				{
					AntiTimingParams.GetNextBlindingPair(blind, unblind);
				}
				SBMath.__Global.LMult(message, blind, ref temp2);
				SBMath.__Global.LModEx(temp2, modulus, ref message);
				// part1 = m^exponent1 mod prime1 and part2 = m^exponent2 mod prime2, two
				// exponentiations with prime-sized moduli.
				SBMath.__Global.LMModPower(message, exponent1, prime1, ref part1, null, null, false);
				SBMath.__Global.LMModPower(message, exponent2, prime2, ref part2, null, null, false);
				// Puts (part1 - part2) mod prime1 into temp2 without going negative. E.g. prime1 =
				// 11, part1 = 3, part2 = 9: difference 6, 11 - 6 = 5, and 3 - 9 ≡ 5 mod 11. With
				// part2 = 30, part1 = 2: 28 mod 11 = 6, 11 - 6 = 5 ≡ -28 mod 11.
				if (SBMath.__Global.LGreater(part1, part2))
				{
					SBMath.__Global.LSub(part1, part2, ref temp2);
				}
				else
				{
					SBMath.__Global.LSub(part2, part1, ref temp1);
					if (SBMath.__Global.LGreater(prime1, temp1))
					{
						SBMath.__Global.LSub(prime1, temp1, ref temp2);
					}
					else
					{
						SBMath.__Global.LModEx(temp1, prime1, ref temp2);
						SBMath.__Global.LSub(prime1, temp2, ref temp1);
						SBMath.__Global.LCopy(ref temp2, temp1);
					}
				}
				// Recombination s = part2 + prime2 · ((difference · coefficient) mod prime1), with
				// exponent2 reused as scratch since it is no longer needed; this is the usual CRT
				// step when field 8 is the inverse of prime2 modulo prime1.
				SBMath.__Global.LMult(temp2, coefficient, ref temp1);
				SBMath.__Global.LModEx(temp1, prime1, ref temp2);
				SBMath.__Global.LMult(temp2, prime2, ref exponent2);
				SBMath.__Global.LAdd(part2, exponent2, ref temp1);
				// The unblinding factor is applied last, then the result is reduced modulo the
				// full modulus.
				SBMath.__Global.LMult(temp1, unblind, ref temp2);
				SBMath.__Global.LModEx(temp2, modulus, ref temp1);
				// When the stripped modulus length is a multiple of four, the word-sized output
				// fills Signature directly; otherwise it goes to buffer and only the last
				// modulusLength bytes are copied, e.g. 130 bytes → 33 digits → 132 bytes, copied
				// from offset 2.
				if ((modulusLength & 3) == 0)
				{
					SBUtils.__Global.LIntToPointer(temp1, ref Signature, ref SignatureSize);
				}
				else
				{
					index = temp1.Length * 4;
					SBUtils.__Global.SetLength(ref buffer, index);
					SBUtils.__Global.LIntToPointer(temp1, ref buffer, ref index);
					SignatureSize = modulusLength;
					SBUtils.__Global.Move(buffer, index - SignatureSize, Signature, 0, SignatureSize);
					SBUtils.__Global.SetLength(ref buffer, 0);
				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref privateExp);
				SBMath.__Global.LDestroy(ref prime1);
				SBMath.__Global.LDestroy(ref prime2);
				SBMath.__Global.LDestroy(ref exponent1);
				SBMath.__Global.LDestroy(ref exponent2);
				SBMath.__Global.LDestroy(ref coefficient);
				SBMath.__Global.LDestroy(ref part1);
				SBMath.__Global.LDestroy(ref part2);
				SBMath.__Global.LDestroy(ref message);
				SBMath.__Global.LDestroy(ref temp1);
				SBMath.__Global.LDestroy(ref temp2);
				SBMath.__Global.LDestroy(ref blind);
				SBMath.__Global.LDestroy(ref unblind);
			}
			result = true;
			return result;
		}
		
		
		/// <summary>
		/// PKCS#1 v1.5 encryption with a public key: builds 00 02, nonzero random padding, 00,
		/// InBuffer; raises it to PublicExponent modulo PublicModulus; and returns the result
		/// left-padded with zeros to the modulus's significant length.
		/// </summary>
		public static bool Encrypt(byte[] InBuffer, byte[] PublicModulus, byte[] PublicExponent, ref byte[] OutBuffer, ref int OutSize)
		{
			int modulusLength = PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length;
			SBMath.TLInt message = default(SBMath.TLInt);
			SBMath.TLInt exponent = default(SBMath.TLInt);
			SBMath.TLInt modulus = default(SBMath.TLInt);
			SBMath.TLInt encrypted = default(SBMath.TLInt);
			byte[] block = default(byte[]);
			int inLength = default(int);
			int index = default(int);
			int blockLength = modulusLength;
			index = 0;
			// blockLength drops the modulus's leading zero bytes, so a 129-byte modulus with a
			// sign byte gives 128.
			while (blockLength > 0 && PublicModulus[index] == 0)
			{
				blockLength--;
				index++;
			}
			bool result = default(bool);
			// At least 11 bytes of overhead must remain; a 128-byte block carries at most 117
			// input bytes, and larger input sets OutSize to 0.
			if ((InBuffer == null ? 0 : ((System.Array) InBuffer).Length) > blockLength - 11)
			{
				OutSize = 0;
				result = false;
				return result;
			}
			// OutSize is checked against the full array length, any sign byte included.
			if (OutSize < ((PublicModulus == null) ? 0 : ((System.Array) PublicModulus).Length))
			{
				OutSize = ((PublicModulus == null) ? 0 : ((System.Array) PublicModulus).Length);
				result = false;
				return result;
			}
			inLength = (InBuffer == null ? 0 : ((System.Array) InBuffer).Length);
			block = new byte[blockLength];
			block[0] = 0;
			block[1] = 2;
			// Fills indices 2 through block.Length - inLength - 2 with SBRndGenerate(255) + 1 cast
			// to byte; a zero there would end the padding early when the decoder searches for the
			// first 00. For 128 bytes and 16 input bytes: 109 padding bytes, separator at 111,
			// data from 112.
			for (index = 2; index < block.Length - inLength - 2 + 1; index ++)
            {
                block[index] = (byte)((SBRandom.__Global.SBRndGenerate(255) + 1));
            }
			block[block.Length - inLength - 1] = 0;
			SBUtils.__Global.Move(InBuffer, 0, block, block.Length - inLength, inLength);
			SBMath.__Global.LCreate(out message);
			SBMath.__Global.LCreate(out exponent);
			SBMath.__Global.LCreate(out modulus);
			SBMath.__Global.LCreate(out encrypted);
			SBUtils.__Global.PointerToLInt(ref message, block, block == null ? 0 : ((System.Array) block).Length);
			SBUtils.__Global.PointerToLInt(ref exponent, PublicExponent, PublicExponent == null ? 0 : ((System.Array) PublicExponent).Length);
			SBUtils.__Global.PointerToLInt(ref modulus, PublicModulus, PublicModulus == null ? 0 : ((System.Array) PublicModulus).Length);
			SBMath.__Global.LMModPower(message, exponent, modulus, ref encrypted, null, null, false);
			// LIntToPointerTrunc writes the result and sets OutSize to its length; the Move
			// right-aligns it within blockLength and ZeroMemory clears the gap, e.g. 126 bytes in
			// a 128-byte block move to offset 2 behind two zero bytes.
			SBUtils.__Global.LIntToPointerTrunc(encrypted, ref OutBuffer, ref OutSize);
			SBUtils.__Global.Move(OutBuffer, 0, OutBuffer, blockLength - OutSize, OutSize);
			SBUtils.__Global.ZeroMemory(OutBuffer, 0, blockLength - OutSize);
			OutSize = blockLength;
			SBMath.__Global.LDestroy(ref message);
			SBMath.__Global.LDestroy(ref exponent);
			SBMath.__Global.LDestroy(ref modulus);
			SBMath.__Global.LDestroy(ref encrypted);
			result = true;
            return result;
		}
		
		
		/// <summary>
		/// Raises InBuffer to Exponent modulo PublicModulus and strips the PKCS#1 block (type 1
		/// or 2) from the result. When OutSize is below the modulus length it becomes that length
		/// and false is returned; otherwise OutSize is the message length.
		/// </summary>
		/// <summary>
		/// RSAES-OAEP decryption (RFC 8017, 7.1.2) with the private key blob, the label and the
		/// hash algorithm for both the label hash and MGF1. When OutSize is below the modulus
		/// length it becomes that length and false is returned; otherwise OutSize is the message
		/// length. A wrong encoding gives false.
		/// </summary>
		public static bool DecryptOAEP(byte[] InBuffer, int InStartIndex, int InSize, byte[] KeyBlob, int KeyBlobStartIndex, int KeyBlobSize,
			byte[] Label, int LabelStartIndex, int LabelSize, int HashAlg, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			// Works on a copy of the blob slice; each decode buffer is KeyBlobSize long, which no
			// field inside the blob can exceed.
			byte[] blob = SBUtils.__Global.CloneBuffer(KeyBlob, KeyBlobStartIndex, KeyBlobSize);
			int modSize = KeyBlobSize, pubSize = KeyBlobSize, privSize = KeyBlobSize;
			byte[] modBytes = new byte[KeyBlobSize], pubBytes = new byte[KeyBlobSize], privBytes = new byte[KeyBlobSize];
			// The 4-to-9-field decoder is used only to obtain the modulus length; the CRT values
			// are read again inside PerformExponentiation.
			if (!DecodePrivateKey(blob, ref modBytes, ref modSize, ref pubBytes, ref pubSize, ref privBytes, ref privSize))
				return false;
			int start = 0;
			while (start < modSize && modBytes[start] == 0)
				start++;
			// k is the significant modulus length after stripping leading zero bytes.
			int k = modSize - start;
			// The digest size comes in bits and is turned into bytes below, e.g. 256 → 32.
			int hashLength = SBUtils.__Global.GetDigestSizeBits(HashAlg);
			if (hashLength <= 0)
				return false;
			hashLength >>= 3;
			// The caller must offer at least k bytes even though the message is always shorter.
			if (OutSize < k)
			{
				OutSize = k;
				return false;
			}
			// Smallest k that holds the leading byte, the masked seed, the label hash and the 01
			// marker: 2 · 32 + 2 = 66 for a 32-byte hash.
			if (k < 2 * hashLength + 2)
				return false;
			byte[] raw = new byte[k];
			int rawSize = k;
			// The exponentiation goes through the blob overload, so CRT and blinding apply;
			// rawSize comes back as the length written.
			if (!PerformExponentiation(KeyBlob, KeyBlobStartIndex, KeyBlobSize, InBuffer, InStartIndex, InSize, raw, 0, ref rawSize, AntiTimingParams))
				return false;
			byte[] encoded = new byte[k];
			if (rawSize > k)
				return false;
			// The raw result is right-aligned in k bytes, so a 255-byte result for k = 256 lands
			// at offset 1 and the leading 00 reappears.
			SBUtils.__Global.Move(raw, 0, encoded, k - rawSize, rawSize);
			// The label hash is taken even for an empty label and is compared with the start of
			// the data block below.
			SBHashFunction.TElHashFunction hashFunction = new SBHashFunction.TElHashFunction(HashAlg, (SBCryptoProv.TElCustomCryptoProvider)null);
			hashFunction.Update(Label, LabelStartIndex, LabelSize);
			byte[] labelHash = hashFunction.Finish();
			object obj = hashFunction;
			SBUtils.__Global.FreeAndNil(ref obj);
			// encoded = 00 || maskedSeed (hashLength bytes) || maskedDB (k - hashLength - 1
			// bytes); the seed mask is MGF1 of maskedDB. For k = 256 and a 32-byte hash:
			// maskedSeed at 1..32, maskedDB at 33..255, 223 bytes.
			byte[] seedMask = MGF1(encoded, 1 + hashLength, k - hashLength - 1, hashLength, HashAlg);
			byte[] seed = new byte[hashLength];
			for (int index = 0; index < hashLength; index++)
				seed[index] = (byte)(encoded[1 + index] ^ seedMask[index]);
			// The recovered seed yields the mask for the data block, which is unmasked into
			// dataBlock.
			byte[] dataMask = MGF1(seed, 0, hashLength, k - hashLength - 1, HashAlg);
			byte[] dataBlock = new byte[k - hashLength - 1];
			for (int index = 0; index < dataBlock.Length; index++)
				dataBlock[index] = (byte)(encoded[1 + hashLength + index] ^ dataMask[index]);
			// The leading-byte and label-hash checks are folded into good before the marker scan,
			// and every failure returns the same false whether the first byte, the label hash or
			// the 01 marker is wrong.
			bool good = encoded[0] == 0 && SBUtils.__Global.CompareMem(dataBlock, 0, labelHash, 0, hashLength);
			int pos = hashLength;
			// DB = label hash || zero bytes || 01 || message; the scan skips zeros after the label
			// hash and must stop on 01 inside the block.
			while (pos < dataBlock.Length && dataBlock[pos] == 0)
				pos++;
			if (!good || pos >= dataBlock.Length || dataBlock[pos] != 1)
				return false;
			pos++;
			// The message is everything after the 01 marker; a 223-byte DB with the marker at 122
			// yields 100 bytes.
			OutSize = dataBlock.Length - pos;
			SBUtils.__Global.Move(dataBlock, pos, OutBuffer, OutStartIndex, OutSize);
			return true;
		}

		/// <summary>
		/// Recovers a type-1 block with a public exponent, i.e. data embedded by a private-key
		/// operation; unlike the blob overload, type-2 blocks are rejected here.
		/// </summary>
		public static bool Decrypt(byte[] InBuffer, byte[] PublicModulus, byte[] Exponent, ref byte[] OutBuffer, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			// The size check uses the full modulus array length, any sign byte included.
			int modulusLength = PublicModulus == null ? 0 : PublicModulus.Length;
			if (OutSize < modulusLength)
			{
				OutSize = modulusLength;
				return false;
			}
			SBMath.TLInt message, exponent, modulus, decrypted;
			SBMath.__Global.LCreate(out message);
			SBMath.__Global.LCreate(out exponent);
			SBMath.__Global.LCreate(out modulus);
			SBMath.__Global.LCreate(out decrypted);
			byte[] block = null;
			int blockSize;
			try
			{
				SBUtils.__Global.PointerToLInt(ref message, InBuffer, InBuffer == null ? 0 : InBuffer.Length);
				SBUtils.__Global.PointerToLInt(ref exponent, Exponent, Exponent == null ? 0 : Exponent.Length);
				SBUtils.__Global.PointerToLInt(ref modulus, PublicModulus, modulusLength);
				SBMath.__Global.LMModPower(message, exponent, modulus, ref decrypted, null, null, false);
				blockSize = decrypted.Length * 4;
				block = new byte[blockSize];
				SBUtils.__Global.LIntToPointer(decrypted, ref block, ref blockSize);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref message);
				SBMath.__Global.LDestroy(ref exponent);
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref decrypted);
			}
			// The leading zero bytes of the number are dropped; a PKCS#1 block made with the
			// private key then starts with its type byte 1, one byte shorter than the modulus,
			// followed by at least eight bytes of 0xFF padding up to a zero separator.
			int index = 0, modulusStart = 0;
			// For a 128-byte modulus without zero bytes, a 128-byte result 00 01 … has 127 bytes
			// from index 1, matching 128 - 0 - 1.
			while (index < blockSize && block[index] == 0)
				index++;
			// The modulus's own leading zero bytes are skipped as well, so a sign byte does not
			// change the expected length.
			while (modulusStart < modulusLength && PublicModulus[modulusStart] == 0)
				modulusStart++;
			if (index >= blockSize || blockSize - index != modulusLength - modulusStart - 1 || block[index] != 1)
				return false;
			index++;
			int paddingStart = index;
			// Every byte before the separator must be FF; the shortest accepted header is 01,
			// eight FF and 00, ten bytes.
			while (index < blockSize && block[index] != 0)
			{
				if (block[index] != 0xFF)
					return false;
				index++;
			}
			if (index >= blockSize || index - paddingStart < 8)
				return false;
			index++;
			// The message is everything after the separator, copied to the start of OutBuffer.
			OutSize = blockSize - index;
			SBUtils.__Global.Move(block, index, OutBuffer, 0, OutSize);
			return true;
		}

		/// <summary>
		/// PKCS#1 v1.5 decryption with a nine-field DER key blob using the CRT fields; accepts
		/// block type 2 or 1 and returns the bytes after the first 00 that follows the type byte.
		/// </summary>
		public static bool Decrypt(byte[] InBuffer, byte[] PrivateKeyBlob, ref byte[] OutBuffer, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			SBASN1Tree.TElASN1ConstrainedTag keySequence = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag root = default(SBASN1Tree.TElASN1ConstrainedTag);
			int index = default(int);
			SBMath.TLInt modulus = default(SBMath.TLInt);
			SBMath.TLInt privateExp = default(SBMath.TLInt);
			SBMath.TLInt prime1 = default(SBMath.TLInt);
			SBMath.TLInt prime2 = default(SBMath.TLInt);
			SBMath.TLInt exponent1 = default(SBMath.TLInt);
			SBMath.TLInt exponent2 = default(SBMath.TLInt);
			SBMath.TLInt coefficient = default(SBMath.TLInt);
			SBMath.TLInt part1 = default(SBMath.TLInt);
			SBMath.TLInt part2 = default(SBMath.TLInt);
			SBMath.TLInt message = default(SBMath.TLInt);
			SBMath.TLInt temp1 = default(SBMath.TLInt);
			SBMath.TLInt temp2 = default(SBMath.TLInt);
			SBMath.TLInt blind = default(SBMath.TLInt);
			SBMath.TLInt unblind = default(SBMath.TLInt);
			byte[] decrypted = null;
			byte[] modulusBytes = null;
			int modulusLength = default(int);
			bool result = false;
			index = 0;
			SBMath.__Global.LCreate(out modulus);
			SBMath.__Global.LCreate(out privateExp);
			SBMath.__Global.LCreate(out prime1);
			SBMath.__Global.LCreate(out prime2);
			SBMath.__Global.LCreate(out exponent1);
			SBMath.__Global.LCreate(out exponent2);
			SBMath.__Global.LCreate(out coefficient);
			SBMath.__Global.LCreate(out part1);
			SBMath.__Global.LCreate(out part2);
			SBMath.__Global.LCreate(out message);
			SBMath.__Global.LCreate(out temp1);
			SBMath.__Global.LCreate(out temp2);
			SBMath.__Global.LCreate(out blind);
			SBMath.__Global.LCreate(out unblind);
			try
			{
				root = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					if (!root.LoadFromBuffer(PrivateKeyBlob))
					{
						return result;
					}
					// The root must hold exactly one constructed element whose nine children are
					// all primitive INTEGERs.
					if (!root.GetField(0).IsConstrained || root.Count != 1)
					{
						return result;
					}
					keySequence = root.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
					if (keySequence.Count != 9)
					{
						return result;
					}
					index = 0;
					while (index <= 8)
					{
						if (keySequence.GetField(index).IsConstrained || keySequence.GetField(index).TagId != 2)
						{
							return result;
						}
						index++;
					}
					// OutSize is checked against the modulus content length, any 0x00 sign byte
					// included.
					if (OutSize < (((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length))
					{
						OutSize = (((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
						return result;
					}
					SBUtils.__Global.PointerToLInt(ref modulus, ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content);
					// Only a reference to the modulus content is kept; after the tree is freed,
					// only its length is used, to bound the output.
					modulusBytes = ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content;
					SBUtils.__Global.PointerToLInt(ref privateExp, ((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref prime1, ((object) keySequence.GetField(4) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref prime2, ((object) keySequence.GetField(5) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref exponent1, ((object) keySequence.GetField(6) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref exponent2, ((object) keySequence.GetField(7) as SBASN1Tree.TElASN1SimpleTag).Content);
					SBUtils.__Global.PointerToLInt(ref coefficient, ((object) keySequence.GetField(8) as SBASN1Tree.TElASN1SimpleTag).Content);
					// The ciphertext is loaded before the finally frees the tree.
					SBUtils.__Global.PointerToLInt(ref message, InBuffer);
				}
				finally
				{
					object obj = root;
					SBUtils.__Global.FreeAndNil(ref obj);
					root = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
				}
				if (AntiTimingParams != null)
				{
					AntiTimingParams.GetNextBlindingPair(blind, unblind);
				}
				SBMath.__Global.LMult(message, blind, ref temp2);
				SBMath.__Global.LModEx(temp2, modulus, ref message);
				// Same two prime-sized exponentiations and recombination as the blob Sign,
				// followed by unblinding modulo the full modulus.
				SBMath.__Global.LMModPower(message, exponent1, prime1, ref part1, null, null, false);
				SBMath.__Global.LMModPower(message, exponent2, prime2, ref part2, null, null, false);
				if (SBMath.__Global.LGreater(part1, part2))
				{
					SBMath.__Global.LSub(part1, part2, ref temp2);
				}
				else
				{
					SBMath.__Global.LSub(part2, part1, ref temp1);
					if (SBMath.__Global.LGreater(prime1, temp1))
					{
						SBMath.__Global.LSub(prime1, temp1, ref temp2);
					}
					else
					{
						SBMath.__Global.LModEx(temp1, prime1, ref temp2);
						SBMath.__Global.LSub(prime1, temp2, ref temp1);
						SBMath.__Global.LCopy(ref temp2, temp1);
					}
				}
				SBMath.__Global.LMult(temp2, coefficient, ref temp1);
				SBMath.__Global.LModEx(temp1, prime1, ref temp2);
				SBMath.__Global.LMult(temp2, prime2, ref exponent2);
				SBMath.__Global.LAdd(part2, exponent2, ref temp1);
				SBMath.__Global.LMult(temp1, unblind, ref temp2);
				SBMath.__Global.LModEx(temp2, modulus, ref temp1);
				// The result is exported into Length * 4 bytes and index reports the count
				// actually written.
				index = temp1.Length * 4;
				decrypted = new byte[index];
				SBUtils.__Global.LIntToPointer(temp1, ref decrypted, ref index);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref privateExp);
				SBMath.__Global.LDestroy(ref prime1);
				SBMath.__Global.LDestroy(ref prime2);
				SBMath.__Global.LDestroy(ref exponent1);
				SBMath.__Global.LDestroy(ref exponent2);
				SBMath.__Global.LDestroy(ref coefficient);
				SBMath.__Global.LDestroy(ref part1);
				SBMath.__Global.LDestroy(ref part2);
				SBMath.__Global.LDestroy(ref message);
				SBMath.__Global.LDestroy(ref temp1);
				SBMath.__Global.LDestroy(ref temp2);
				SBMath.__Global.LDestroy(ref blind);
				SBMath.__Global.LDestroy(ref unblind);
			}
			SBUtils.__Global.SetLength(ref decrypted, index);
			modulusLength = ((modulusBytes == null) ? 0 : ((System.Array) modulusBytes).Length);
			// The output is trimmed to the modulus content length; with 129-byte content (sign
			// byte) and a 128-byte result nothing is trimmed and decrypted[0] is the block's own
			// leading 00.
			if (index > modulusLength)
			{
				SBUtils.__Global.Move(decrypted, index - modulusLength, decrypted, 0, modulusLength);
				SBUtils.__Global.SetLength(ref decrypted, modulusLength);
			}
			// The block must start 00 followed by 02 or 01.
			if (decrypted[0] != 0 || decrypted[1] != 2 && decrypted[1] != 1)
			{
				result = false;
				return result;
			}
			index = 2;
			// The padding ends at the first 00 found from index 2 on; a block without one is
			// rejected.
			while (index < ((decrypted == null) ? 0 : ((System.Array) decrypted).Length) && decrypted[index] != 0)
			{
				index++;
			}
			if (index >= ((decrypted == null) ? 0 : ((System.Array) decrypted).Length))
			{
				result = false;
				return result;
			}
			// The message is everything after that 00; for a 128-byte block with the separator at
			// 111, 16 bytes are copied.
			SBUtils.__Global.Move(decrypted, index + 1, OutBuffer, 0, (decrypted == null ? 0 : ((System.Array) decrypted).Length) - index - 1);
			OutSize = ((decrypted == null) ? 0 : ((System.Array) decrypted).Length) - index - 1;
			result = true;
			return result;
		}
		
		
		/// <summary>
		/// Parses a DER key blob and copies modulus, public exponent and private exponent into
		/// caller buffers. Once the structure passes, all three sizes are always set to the field
		/// lengths, but bytes are copied only when every buffer was large enough, so callers can
		/// pass zero sizes, learn the lengths, allocate and call again. Structure failures leave
		/// the sizes untouched.
		/// </summary>
		public static bool DecodePrivateKey(byte[] Buffer, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize, ref byte[] PrivateExponent, ref int PrivateExponentSize)
		{
			SBASN1Tree.TElASN1ConstrainedTag root = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag keySequence = default(SBASN1Tree.TElASN1ConstrainedTag);
			int index = default(int);
			byte[] version = default(byte[]);
			bool result = false;
			root = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				if (!root.LoadFromBuffer(Buffer))
				{
					result = false;
					return result;
				}
				// Only the first root element is checked, and it must be a constructed SEQUENCE
				// (tag 48); elements after it are not examined.
				if (root.Count < 1 || root.GetField(0).TagId != 48 || !root.GetField(0).IsConstrained)
				{
					result = false;
					return result;
				}
				keySequence = root.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
				// Accepts 4 to 9 fields, so the three-value blob from the short EncodePrivateKey
				// and the full nine-field form both decode; only fields 0 to 3 are read.
				if (keySequence.Count < 4 || keySequence.Count > 9)
				{
					result = false;
					return result;
				}
				index = 0;
				while (index <= keySequence.Count - 1)
				{
					if (keySequence.GetField(index).TagId != 2 || keySequence.GetField(index).IsConstrained)
					{
						result = false;
						return result;
					}
					index++;
				}
				version = ((object) keySequence.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
				// The version field must be exactly one zero byte.
				if (((version == null) ? 0 : ((System.Array) version).Length) != 1 || version[0] != 0)
				{
					result = false;
					return result;
				}
				// Lengths are those of the raw INTEGER content, any 0x00 sign byte included.
				if (PublicModulusSize < (((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length) || PublicExponentSize < (((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content).Length) || PrivateExponentSize < (((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content).Length))
				{
					result = false;
				}
				else
				{
					result = true;
				}
				PublicModulusSize = (((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				PublicExponentSize = (((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				PrivateExponentSize = (((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				// The Move calls run only when all three buffers fit; otherwise false is returned
				// with the sizes already updated.
				if (result)
				{
					SBUtils.__Global.Move(((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content, 0, PublicModulus, 0, PublicModulusSize);
					SBUtils.__Global.Move(((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content, 0, PublicExponent, 0, PublicExponentSize);
					SBUtils.__Global.Move(((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content, 0, PrivateExponent, 0, PrivateExponentSize);
				}
			}
			finally
			{
				object obj = root;
				SBUtils.__Global.FreeAndNil(ref obj);
				root = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
			}
			return result;
		}
		
		
		/// <summary>
		/// Same size protocol as the three-value overload, extended to all nine fields; the blob
		/// must have exactly nine INTEGERs.
		/// </summary>
		public static bool DecodePrivateKey(byte[] Buffer, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize, ref byte[] PrivateExponent, ref int PrivateExponentSize, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] E1, ref int E1Size, ref byte[] E2, ref int E2Size, ref byte[] U, ref int USize)
		{
			SBASN1Tree.TElASN1ConstrainedTag root = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag keySequence = default(SBASN1Tree.TElASN1ConstrainedTag);
			int index = default(int);
			byte[] version = default(byte[]);
			bool result = false;
			root = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				if (!root.LoadFromBuffer(Buffer))
				{
					result = false;
					return result;
				}
				if (root.Count < 1 || root.GetField(0).TagId != 48 || !root.GetField(0).IsConstrained)
				{
					result = false;
					return result;
				}
				keySequence = root.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
				if (keySequence.Count != 9)
				{
					result = false;
					return result;
				}
				index = 0;
				while (index <= 8)
				{
					if (keySequence.GetField(index).TagId != 2 || keySequence.GetField(index).IsConstrained)
					{
						result = false;
						return result;
					}
					index++;
				}
				version = ((object) keySequence.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
				if (((version == null) ? 0 : ((System.Array) version).Length) != 1 || version[0] != 0)
				{
					result = false;
					return result;
				}
				if (PublicModulusSize < (((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length) || PublicExponentSize < (((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content).Length) || PrivateExponentSize < (((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content).Length) || PSize < (((object) keySequence.GetField(4) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(4) as SBASN1Tree.TElASN1SimpleTag).Content).Length) || QSize < (((object) keySequence.GetField(5) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(5) as SBASN1Tree.TElASN1SimpleTag).Content).Length) || E1Size < (((object) keySequence.GetField(6) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(6) as SBASN1Tree.TElASN1SimpleTag).Content).Length) || E2Size < (((object) keySequence.GetField(7) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(7) as SBASN1Tree.TElASN1SimpleTag).Content).Length) || USize < (((object) keySequence.GetField(8) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(8) as SBASN1Tree.TElASN1SimpleTag).Content).Length))
				{
					result = false;
				}
				else
				{
					result = true;
				}
				PublicModulusSize = (((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				PublicExponentSize = (((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				PrivateExponentSize = (((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				PSize = (((object) keySequence.GetField(4) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(4) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				QSize = (((object) keySequence.GetField(5) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(5) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				E1Size = (((object) keySequence.GetField(6) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(6) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				E2Size = (((object) keySequence.GetField(7) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(7) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				USize = (((object) keySequence.GetField(8) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) keySequence.GetField(8) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
				if (result)
				{
					SBUtils.__Global.Move(((object) keySequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content, 0, PublicModulus, 0, PublicModulusSize);
					SBUtils.__Global.Move(((object) keySequence.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content, 0, PublicExponent, 0, PublicExponentSize);
					SBUtils.__Global.Move(((object) keySequence.GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content, 0, PrivateExponent, 0, PrivateExponentSize);
					SBUtils.__Global.Move(((object) keySequence.GetField(4) as SBASN1Tree.TElASN1SimpleTag).Content, 0, P, 0, PSize);
					SBUtils.__Global.Move(((object) keySequence.GetField(5) as SBASN1Tree.TElASN1SimpleTag).Content, 0, Q, 0, QSize);
					SBUtils.__Global.Move(((object) keySequence.GetField(6) as SBASN1Tree.TElASN1SimpleTag).Content, 0, E1, 0, E1Size);
					SBUtils.__Global.Move(((object) keySequence.GetField(7) as SBASN1Tree.TElASN1SimpleTag).Content, 0, E2, 0, E2Size);
					SBUtils.__Global.Move(((object) keySequence.GetField(8) as SBASN1Tree.TElASN1SimpleTag).Content, 0, U, 0, USize);
				}
			}
			finally
			{
				object obj = root;
				SBUtils.__Global.FreeAndNil(ref obj);
				root = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
			}
			return result;
		}
		
		
		/// <summary>
		/// Builds the nine-field blob from byte values: the version INTEGER holds the byte from
		/// GetBufferTypeFromByte(0), and each other field is written by asymWriteInteger. Returns
		/// SaveToBuffer's result.
		/// </summary>
		public static bool EncodePrivateKey(byte[] PublicModulus, byte[] PublicExponent, byte[] PrivateExponent, byte[] Prime1, byte[] Prime2, byte[] Exponent1, byte[] Exponent2, byte[] Coef, ref byte[] OutBuffer, ref int OutSize)
		{
			SBASN1Tree.TElASN1ConstrainedTag sequence = new SBASN1Tree.TElASN1ConstrainedTag();
			sequence.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
			element.TagId = 2;
			element.Content = SBUtils.__Global.GetBufferTypeFromByte(0);
			// The version element is added before the try; the finally frees the sequence with
			// every field added to it.
			try
			{
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, PublicModulus);
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, PublicExponent);
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, PrivateExponent);
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, Prime1);
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, Prime2);
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, Exponent1);
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, Exponent2);
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, Coef);
				return sequence.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				object obj = sequence;
				SBUtils.__Global.FreeAndNil(ref obj);
				sequence = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
			}
		}
		
		
		/// <summary>
		/// Builds a blob with only version, modulus, public and private exponent; the 4-to-9-field
		/// DecodePrivateKey reads it, while the nine-field readers reject it.
		/// </summary>
		public static bool EncodePrivateKey(byte[] PublicModulus, byte[] PublicExponent, byte[] PrivateExponent, ref byte[] OutBuffer, ref int OutSize)
		{
			SBASN1Tree.TElASN1ConstrainedTag sequence = new SBASN1Tree.TElASN1ConstrainedTag();
			sequence.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
			element.TagId = 2;
			element.Content = SBUtils.__Global.GetBufferTypeFromByte(0);
			try
			{
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, PublicModulus);
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, PublicExponent);
				element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				SBASN1Tree.__Global.asymWriteInteger(element, PrivateExponent);
				return sequence.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				object obj = sequence;
				SBUtils.__Global.FreeAndNil(ref obj);
				sequence = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
			}
		}
		
		
		/// <summary>
		/// Checks a nine-field blob for consistency: both primes pass LIsPrime, their product
		/// equals the modulus, and (d · e) mod ((p - 1)(q - 1)) is 1. Example: p = 5, q = 11, n =
		/// 55, e = 3, d = 27; 3 · 27 = 81 and 81 mod 40 = 1, so the key passes.
		/// </summary>
		public static bool IsValidKey(byte[] Blob)
		{
			byte[] modBytes = null;
			byte[] pubExpBytes = null;
			byte[] privExpBytes = null;
			byte[] pBytes = null;
			byte[] qBytes = null;
			byte[] dpBytes = null;
			byte[] dqBytes = null;
			byte[] coefBytes = null;
			int modSize = default(int);
			int pubExpSize = default(int);
			int privExpSize = default(int);
			int pSize = default(int);
			int qSize = default(int);
			int dpSize = default(int);
			int dqSize = default(int);
			int coefSize = default(int);
			SBMath.TLInt publicExp = default(SBMath.TLInt);
			SBMath.TLInt privateExp = default(SBMath.TLInt);
			SBMath.TLInt p = default(SBMath.TLInt);
			SBMath.TLInt q = default(SBMath.TLInt);
			SBMath.TLInt value = default(SBMath.TLInt);
			SBMath.TLInt product = default(SBMath.TLInt);
			bool result = false;
			modSize = 0;
			pubExpSize = 0;
			privExpSize = 0;
			pSize = 0;
			qSize = 0;
			dpSize = 0;
			dqSize = 0;
			coefSize = 0;
			// First pass with null arrays and zero sizes only learns the field lengths; its false
			// result is expected and ignored.
			DecodePrivateKey(Blob, ref modBytes, ref modSize, ref pubExpBytes, ref pubExpSize, ref privExpBytes, ref privExpSize, ref pBytes, ref pSize, ref qBytes, ref qSize, ref dpBytes, ref dpSize, ref dqBytes, ref dqSize, ref coefBytes, ref coefSize);
			// Modulus, both exponents and both primes must have nonzero lengths; a zero here also
			// means the blob failed to parse, since the sizes then stay 0.
			if (!(modSize > 0 && pubExpSize > 0 && privExpSize > 0 && pSize > 0 && qSize > 0))
			{
				return result;
			}
			// Arrays are allocated to the learned sizes so the second pass copies the bytes.
			modBytes = new byte[modSize];
			pubExpBytes = new byte[pubExpSize];
			privExpBytes = new byte[privExpSize];
			pBytes = new byte[pSize];
			qBytes = new byte[qSize];
			dpBytes = new byte[dpSize];
			dqBytes = new byte[dqSize];
			coefBytes = new byte[coefSize];
			if (!DecodePrivateKey(Blob, ref modBytes, ref modSize, ref pubExpBytes, ref pubExpSize, ref privExpBytes, ref privExpSize, ref pBytes, ref pSize, ref qBytes, ref qSize, ref dpBytes, ref dpSize, ref dqBytes, ref dqSize, ref coefBytes, ref coefSize))
			{
				return result;
			}
			SBMath.__Global.LCreate(out privateExp);
			SBMath.__Global.LCreate(out publicExp);
			SBMath.__Global.LCreate(out p);
			SBMath.__Global.LCreate(out q);
			SBMath.__Global.LCreate(out value);
			SBMath.__Global.LCreate(out product);
			try
			{
				SBUtils.__Global.PointerToLInt(ref p, pBytes);
				SBUtils.__Global.PointerToLInt(ref q, qBytes);
				// A composite prime field fails the key before the modulus is compared.
				if (!SBMath.__Global.LIsPrime(p, null, null, false))
				{
					return result;
				}
				if (!SBMath.__Global.LIsPrime(q, null, null, false))
				{
					return result;
				}
				SBUtils.__Global.PointerToLInt(ref value, modBytes);
				// The product of the primes must equal the modulus exactly.
				SBMath.__Global.LMult(p, q, ref product);
				if (!SBMath.__Global.LEqual(product, value))
				{
					return result;
				}
				SBUtils.__Global.PointerToLInt(ref privateExp, privExpBytes);
				SBUtils.__Global.PointerToLInt(ref publicExp, pubExpBytes);
				// p and q are decremented in place, so from here they hold p - 1 and q - 1, and p
				// is later reused for the remainder.
				SBMath.__Global.LDec(ref p);
				SBMath.__Global.LDec(ref q);
				SBMath.__Global.LMult(p, q, ref product);
				// value now holds d · e and product holds (p - 1)(q - 1).
				SBMath.__Global.LMult(privateExp, publicExp, ref value);
				SBMath.__Global.LMod(value, product, ref p);
				// The remainder is decremented so that LNull reports true exactly when it was 1.
				SBMath.__Global.LDec(ref p);
				result = SBMath.__Global.LNull(p);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref privateExp);
				SBMath.__Global.LDestroy(ref publicExp);
				SBMath.__Global.LDestroy(ref p);
				SBMath.__Global.LDestroy(ref q);
				SBMath.__Global.LDestroy(ref value);
				SBMath.__Global.LDestroy(ref product);
			}
			return result;
		}
		
		
		/// <summary>
		/// Reads modulus and public exponent either from a SEQUENCE { SEQUENCE { OID, … }, BIT
		/// STRING } wrapper whose OID must be rsaEncryption, or, with InnerValuesOnly, from the
		/// bare SEQUENCE of two INTEGERs. Short buffers get both sizes set and false returned.
		/// </summary>
		public static bool DecodePublicKey(byte[] Buffer, ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize, ref byte[] AlgID, bool InnerValuesOnly = false)
		{
			SBASN1Tree.TElASN1ConstrainedTag sequence = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag root = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag keyTag = default(SBASN1Tree.TElASN1ConstrainedTag);
			byte[] content = default(byte[]);
			int modulusLength = default(int);
			int exponentLength = default(int);
			bool result = false;
			object obj;
			if (!InnerValuesOnly)
			{
				root = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					// CheckType is called with the tag and a flag that is true for the SEQUENCE
					// checks and false for the BIT STRING, OID and INTEGER checks.
					if (root.LoadFromBuffer(Buffer, 0, (Buffer == null ? 0 : ((System.Array) Buffer).Length)) && root.Count == 1 && root.GetField(0).CheckType(48, true))
					{
						sequence = root.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
						// Only the first element of the algorithm SEQUENCE is checked, against
						// SB_OID_RSAENCRYPTION; any parameters after it are not examined.
						if (sequence.Count == 2 && sequence.GetField(0).CheckType(48, true) && sequence.GetField(1).CheckType(3, false) && (sequence.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).CheckType(6, false) && SBUtils.__Global.CompareContent(((object) ((object) (sequence.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0)) as SBASN1Tree.TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_RSAENCRYPTION))
						{
							// AlgID receives the OID content only when the wrapper form matched.
							AlgID = ((object) ((object) (sequence.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0)) as SBASN1Tree.TElASN1SimpleTag).Content;
							content = ((object) sequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content;
							// The first byte of the BIT STRING content is the unused-bits count
							// and is dropped before parsing the key.
							content = SBStrUtils.__Global.Copy(content, 1, (content == null ? 0 : ((System.Array) content).Length) - 1);
							keyTag = new SBASN1Tree.TElASN1ConstrainedTag();
							try
							{
								if (keyTag.LoadFromBuffer(content))
								{
									if (keyTag.Count == 1 && keyTag.GetField(0).CheckType(48, true))
									{
										sequence = keyTag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
										if (sequence.Count == 2 && sequence.GetField(0).CheckType(2, false) && sequence.GetField(1).CheckType(2, false))
										{
											modulusLength = (((object) sequence.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) sequence.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
											exponentLength = (((object) sequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) sequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
											// When either buffer is too small, both sizes are set
											// to the needed lengths and false is returned.
											if (PublicModulusSize < modulusLength || PublicExponentSize < exponentLength)
											{
												PublicModulusSize = modulusLength;
												PublicExponentSize = exponentLength;
												return result;
											}
											// INTEGER contents are copied as stored, sign byte
											// included, e.g. 129 bytes for a 128-byte modulus
											// whose top bit is set.
											content = ((object) sequence.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
											PublicModulusSize = (content == null ? 0 : ((System.Array) content).Length);
											SBUtils.__Global.Move(content, 0, PublicModulus, 0, PublicModulusSize);
											content = ((object) sequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content;
											PublicExponentSize = (content == null ? 0 : ((System.Array) content).Length);
											SBUtils.__Global.Move(content, 0, PublicExponent, 0, PublicExponentSize);
											result = true;
										}
									}
								}
							}
							finally
							{
								obj = keyTag;
								SBUtils.__Global.FreeAndNil(ref obj);
								keyTag = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
							}
						}
					}
				}
				finally
				{
					obj = root;
					SBUtils.__Global.FreeAndNil(ref obj);
					root = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
				}
			}
			else
			{
				// With InnerValuesOnly, Buffer must be the bare SEQUENCE of two INTEGERs and AlgID
				// is left as it was.
				keyTag = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					if (keyTag.LoadFromBuffer(Buffer))
					{
						if (keyTag.Count == 1 && keyTag.GetField(0).CheckType(48, true))
						{
							sequence = keyTag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
							if (sequence.Count == 2 && sequence.GetField(0).CheckType(2, false) && sequence.GetField(1).CheckType(2, false))
							{
								modulusLength = (((object) sequence.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) sequence.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
								exponentLength = (((object) sequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content == null ? 0 : ((System.Array) ((object) sequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content).Length);
								if (PublicModulusSize < modulusLength || PublicExponentSize < exponentLength)
								{
									PublicModulusSize = modulusLength;
									PublicExponentSize = exponentLength;
									return result;
								}
								content = ((object) sequence.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
								PublicModulusSize = (content == null ? 0 : ((System.Array) content).Length);
								SBUtils.__Global.Move(content, 0, PublicModulus, 0, PublicModulusSize);
								content = ((object) sequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content;
								PublicExponentSize = (content == null ? 0 : ((System.Array) content).Length);
								SBUtils.__Global.Move(content, 0, PublicExponent, 0, PublicExponentSize);
								result = true;
							}
						}
					}
				}
				finally
				{
					obj = keyTag;
					SBUtils.__Global.FreeAndNil(ref obj);
					keyTag = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
				}
			}
			return result;
		}
		
		
		/// <summary>
		/// Writes SEQUENCE { SEQUENCE { OID AlgID, NULL }, BIT STRING { 00 || SEQUENCE { INTEGER
		/// modulus, INTEGER exponent } } }, or only the inner SEQUENCE when InnerValuesOnly is set;
		/// INTEGER contents pass through FormatIntegerValue.
		/// </summary>
		public static bool EncodePublicKey(byte[] PublicModulus, byte[] PublicExponent, byte[] AlgID, ref byte[] OutBuffer, ref int OutSize, bool InnerValuesOnly = false)
		{
			SBASN1Tree.TElASN1ConstrainedTag root = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1ConstrainedTag sequence = default(SBASN1Tree.TElASN1ConstrainedTag);
			SBASN1Tree.TElASN1SimpleTag element = default(SBASN1Tree.TElASN1SimpleTag);
			byte[] keyBytes = null;
			int keySize = default(int);
			bool result = false;
			object obj;
			if (!InnerValuesOnly)
			{
				root = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					root.TagId = 48;
					// AddField(true) creates a constructed child; this algorithm SEQUENCE belongs
					// to root and is freed with it.
					sequence = root.GetField(root.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					sequence.TagId = 48;
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 6;
					element.Content = AlgID;
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					// Tag 5 with empty content is the NULL parameter after the OID.
					element.TagId = 5;
					element.Content = SBUtils.__Global.EmptyBuffer();
					// sequence now points to a separate tree for the key values, freed in the
					// inner finally.
					sequence = new SBASN1Tree.TElASN1ConstrainedTag();
					sequence.TagId = 48;
					try
					{
						element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
						element.TagId = 2;
						element.Content = FormatIntegerValue(PublicModulus);
						element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
						element.TagId = 2;
						element.Content = FormatIntegerValue(PublicExponent);
						// The first SaveToBuffer, with keySize 0, only learns the encoded size
						// (its result is ignored); SetLength allocates, and the second call writes
						// and decides success.
						keySize = 0;
						sequence.SaveToBuffer(ref keyBytes, ref keySize);
						SBUtils.__Global.SetLength(ref keyBytes, keySize);
						if (!sequence.SaveToBuffer(ref keyBytes, ref keySize))
						{
							return result;
						}
						SBUtils.__Global.SetLength(ref keyBytes, keySize);
						// A 00 byte is prepended as the BIT STRING's unused-bits count.
						keyBytes = SBUtils.__Global.SBConcatBuffers(SBUtils.__Global.GetBufferTypeFromByte(0), keyBytes);
					}
					finally
					{
						obj = sequence;
						SBUtils.__Global.FreeAndNil(ref obj);
						sequence = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
					}
					// The BIT STRING is added as the root's second child after the algorithm
					// SEQUENCE.
					element = root.GetField(root.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 3;
					element.Content = SBUtils.__Global.CloneBuffer(keyBytes);
					result = root.SaveToBuffer(ref OutBuffer, ref OutSize);
				}
				finally
				{
					obj = root;
					SBUtils.__Global.FreeAndNil(ref obj);
					root = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
				}
			}
			else
			{
				// Inner form: just the SEQUENCE of modulus and exponent.
				sequence = new SBASN1Tree.TElASN1ConstrainedTag();
				sequence.TagId = 48;
				try
				{
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					element.Content = FormatIntegerValue(PublicModulus);
					element = sequence.GetField(sequence.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
					element.TagId = 2;
					element.Content = FormatIntegerValue(PublicExponent);
					result = sequence.SaveToBuffer(ref OutBuffer, ref OutSize);
				}
				finally
				{
					obj = sequence;
					SBUtils.__Global.FreeAndNil(ref obj);
					sequence = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
				}
			}
			return result;
		}
		
		
		/// <summary>
		/// OAEP encryption with a public key; the Salt arguments are hashed as the label. For k =
		/// 256 and a 32-byte hash the block is 00 || masked seed (32) || masked DB (223), and at
		/// most 190 message bytes fit.
		/// </summary>
		public static bool EncryptOAEP(byte[] InBuffer, int InStartIndex, int InSize, byte[] PublicModulus, int PublicModulusStartIndex, int PublicModulusSize, byte[] PublicExponent, int PublicExponentStartIndex, int PublicExponentSize, byte[] Salt, int SaltStartIndex, int SaltSize, int HashAlg, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			int hashLength = default(int);
			int paddingLength = default(int);
			byte[] labelHash = default(byte[]);
			byte[] padding = default(byte[]);
			byte[] dataBlock = default(byte[]);
			byte[] seed = default(byte[]);
			byte[] dataMask = null;
			byte[] seedMask = null;
			int index = default(int);
			byte[] encoded = default(byte[]);
			int start = default(int);
			SBHashFunction.TElHashFunction hashFunction = default(SBHashFunction.TElHashFunction);
			bool result = false;
			hashLength = SBUtils.__Global.GetDigestSizeBits(HashAlg);
			// -1 marks an unknown hash algorithm.
			if (hashLength == -1)
			{
				return result;
			}
			hashLength = hashLength >> 3;
			start = PublicModulusStartIndex;
			// Leading zero bytes of the modulus are skipped by advancing the start and shrinking
			// the size, and the adjusted slice is what gets exponentiated below.
			while (PublicModulusSize > 0 && PublicModulus[start] == 0)
			{
				start++;
				PublicModulusSize--;
			}
			PublicModulusStartIndex = start;
			// The message limit is k - 2 · hashLength - 2, e.g. 256 - 66 = 190.
			if (InSize > PublicModulusSize - 2 * hashLength - 2)
			{
				return result;
			}
			// OutSize must reach the stripped modulus length.
			if (OutSize < PublicModulusSize)
			{
				OutSize = PublicModulusSize;
				return result;
			}
			hashFunction = new SBHashFunction.TElHashFunction(HashAlg, (SBCryptoProv.TElCustomCryptoProvider) null);
			hashFunction.Update(Salt, SaltStartIndex, SaltSize);
			labelHash = hashFunction.Finish();
			object obj = hashFunction;
			SBUtils.__Global.FreeAndNil(ref obj);
			hashFunction = ((SBHashFunction.TElHashFunction) (obj));
			// Zero padding fills the gap: with k = 256, 32-byte hash and 100 input bytes, 90 zero
			// bytes, and DB = 32 + 90 + 1 + 100 = 223 bytes, the 01 marker at index 122.
			paddingLength = PublicModulusSize - InSize - 2 * hashLength - 2;
			padding = new byte[paddingLength];
			dataBlock = new byte[hashLength + paddingLength + InSize + 1];
			SBUtils.__Global.Move(labelHash, 0, dataBlock, 0, hashLength);
			SBUtils.__Global.Move(padding, 0, dataBlock, hashLength, paddingLength);
			dataBlock[hashLength + paddingLength] = 1;
			SBUtils.__Global.Move(InBuffer, InStartIndex, dataBlock, hashLength + paddingLength + 1, InSize);
			seed = new byte[hashLength];
			// Each round takes a fresh random seed, masks DB with MGF1(seed), then masks the seed
			// with MGF1 of the masked DB. When the masked seed's first byte is 0, DB is unmasked
			// again and the round repeats, so the byte after the leading 00 of the output block is
			// never zero.
			while(true)
			{
				SBRandom.__Global.SBRndGenerate(seed, 0, hashLength);
				dataMask = MGF1(seed, 0, hashLength, PublicModulusSize - hashLength - 1, HashAlg);
				index = 0;
				while (index < (dataBlock == null ? 0 : ((System.Array) dataBlock).Length) - 1 + 1)
				{
					dataBlock[index] = (byte) (dataBlock[index] ^ dataMask[index]);
					index++;
				}
				seedMask = MGF1(dataBlock, 0, dataBlock == null ? 0 : ((System.Array) dataBlock).Length, hashLength, HashAlg);
				index = 0;
				while (index < (seed == null ? 0 : ((System.Array) seed).Length) - 1 + 1)
				{
					seed[index] = (byte) (seed[index] ^ seedMask[index]);
					index++;
				}
				if (seed[0] == 0)
				{
					index = 0;
					while (index < (dataBlock == null ? 0 : ((System.Array) dataBlock).Length) - 1 + 1)
					{
						dataBlock[index] = (byte) (dataBlock[index] ^ dataMask[index]);
						index++;
					}
				}
				if (seed[0] != 0)
				{
					break;
				}
			}
			// The encoded block is 00 || masked seed || masked DB, exactly k bytes.
			encoded = new byte[PublicModulusSize];
			encoded[0] = 0;
			SBUtils.__Global.Move(seed, 0, encoded, 1, hashLength);
			SBUtils.__Global.Move(dataBlock, 0, encoded, 1 + hashLength, dataBlock == null ? 0 : ((System.Array) dataBlock).Length);
			// Exponentiation with the public exponent; null AntiTimingParams means no blinding
			// pair is requested.
			result = PerformExponentiation(PublicModulus, PublicModulusStartIndex, PublicModulusSize, PublicExponent, PublicExponentStartIndex, PublicExponentSize, encoded, 0, (encoded == null ? 0 : ((System.Array) encoded).Length), OutBuffer, OutStartIndex, ref OutSize, null);
			return result;
		}
		
		
		/// <summary>
		/// Decodes modulus and both exponents from the key blob in two passes (learn sizes,
		/// allocate, copy) and signs with the slice overload.
		/// </summary>
		public static bool SignPSS(byte[] HashValue, int HashValueStart, int HashValueSize, int HashAlgorithm, int SaltSize, byte[] KeyBlob, int KeyBlobStart, int KeyBlobSize, ref byte[] Signature, int SignatureStart, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			byte[] modulus = null;
			byte[] publicExp = null;
			byte[] privateExp = null;
			int modulusSize = default(int);
			int publicExpSize = default(int);
			int privateExpSize = default(int);
			bool result = false;
			modulusSize = 0;
			publicExpSize = 0;
			privateExpSize = 0;
			// The first call runs with null arrays and zero sizes, so only the sizes it reports
			// matter.
			DecodePrivateKey(KeyBlob, ref modulus, ref modulusSize, ref publicExp, ref publicExpSize, ref privateExp, ref privateExpSize);
			if (!(modulusSize > 0 && publicExpSize > 0 && privateExpSize > 0))
			{
				return result;
			}
			modulus = new byte[modulusSize];
			publicExp = new byte[publicExpSize];
			privateExp = new byte[privateExpSize];
			if (!DecodePrivateKey(KeyBlob, ref modulus, ref modulusSize, ref publicExp, ref publicExpSize, ref privateExp, ref privateExpSize))
			{
				return result;
			}
			// Every slice starts at 0 because the decoded arrays are exactly sized.
			result = SignPSS(HashValue, HashValueStart, HashValueSize, HashAlgorithm, SaltSize, modulus, 0, modulusSize, publicExp, 0, publicExpSize, privateExp, 0, privateExpSize, ref Signature, SignatureStart, ref SignatureSize, AntiTimingParams);
			return result;
		}
		
		
		/// <summary>
		/// PSS signing: derives the encoded-message bit length from the modulus, encodes the hash
		/// with EncodePSS and exponentiates through SignRSASP1 with the private exponent.
		/// </summary>
		public static bool SignPSS(byte[] HashValue, int HashValueStart, int HashValueSize, int HashAlgorithm, int SaltSize, byte[] PublicModulus, int PublicModulusStart, int PublicModulusSize, byte[] PublicExponent, int PublicExponentStart, int PublicExponentSize, byte[] PrivateExponent, int PrivateExponentStart, int PrivateExponentSize, ref byte[] Signature, int SignatureStart, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			byte[] encoded = default(byte[]);
			int encodedLength = default(int);
			int modulusBits = default(int);
			SBMath.TLInt modulusInt = default(SBMath.TLInt);
			byte[] modulusBytes = null;
			byte[] publicExpBytes = null;
			byte[] privateExpBytes = null;
			bool result = false;
			SBMath.__Global.LCreate(out modulusInt);
			// The modulus slice is copied to a zero-based array because PointerToLInt and
			// SignRSASP1 read from index 0.
			SBUtils.__Global.SetLength(ref modulusBytes, PublicModulusSize);
			SBUtils.__Global.Move(PublicModulus, PublicModulusStart, modulusBytes, 0, PublicModulusSize);
			SBUtils.__Global.PointerToLInt(ref modulusInt, modulusBytes, PublicModulusSize);
			// A zero bit count, i.e. an all-zero modulus, sets SignatureSize to 0 and fails.
			modulusBits = (int) SBMath.__Global.LBitCount(modulusInt);
			SBMath.__Global.LDestroy(ref modulusInt);
			if (modulusBits == 0)
			{
				SignatureSize = 0;
				return result;
			}
			modulusBits--;
			// The encoding uses one bit less than the modulus: 2048 bits → 2047 → 256 bytes; 1025
			// bits → 1024 → 128 bytes.
			encodedLength = (modulusBits + 7) / 8;
			// SignatureSize is raised to the encoded length only when that length is positive; a
			// 1-bit modulus gives 0 and leaves SignatureSize untouched.
			if (encodedLength <= 0 || SignatureSize < encodedLength)
			{
				if (encodedLength > 0)
				{
					SignatureSize = encodedLength;
				}
				return result;
			}
			encoded = new byte[encodedLength];
			// EncodePSS writes into the exactly sized encoded array and may lower encodedLength.
			if (!EncodePSS(HashValue, HashValueStart, HashValueSize, HashAlgorithm, SaltSize, modulusBits, ref encoded, 0, ref encodedLength))
			{
				return result;
			}
			// The exponent slices are copied to zero-based arrays for SignRSASP1.
			SBUtils.__Global.SetLength(ref publicExpBytes, PublicExponentSize);
			SBUtils.__Global.Move(PublicExponent, PublicExponentStart, publicExpBytes, 0, PublicExponentSize);
			SBUtils.__Global.SetLength(ref privateExpBytes, PrivateExponentSize);
			SBUtils.__Global.Move(PrivateExponent, PrivateExponentStart, privateExpBytes, 0, PrivateExponentSize);
			// SignRSASP1 checks SignatureSize against the modulus byte length, (bits + 7) / 8,
			// which for 1025 bits is 129, one more than encodedLength.
			result = SignRSASP1(encoded, encodedLength, modulusBytes, PublicModulusSize, publicExpBytes, PublicExponentSize, privateExpBytes, PrivateExponentSize, ref Signature, SignatureStart, ref SignatureSize, AntiTimingParams);
			return result;
		}
		
		
		/// <summary>
		/// PSS verification: exponentiates the signature with the public exponent, then checks the
		/// BC trailer, the cleared top bits, the zero run with 01 marker, and that the hash of 8
		/// zero bytes || HashValue || salt equals the embedded hash.
		/// </summary>
		public static bool VerifyPSS(byte[] HashValue, int HashValueStart, int HashValueSize, int HashAlgorithm, int SaltSize, byte[] PublicModulus, int PublicModulusStart, int PublicModulusSize, byte[] PublicExponent, int PublicExponentStart, int PublicExponentSize, byte[] Signature, int SignatureStart, int SignatureSize)
		{
			byte[] encoded = default(byte[]);
			byte[] maskedBlock = default(byte[]);
			byte[] blockMask = null;
			byte[] hashPart = default(byte[]);
			byte[] salt = default(byte[]);
			byte[] mPrime = default(byte[]);
			int index = default(int);
			int hashLength = default(int);
			int modulusBits = default(int);
			int encodedLength = default(int);
			SBHashFunction.TElHashFunction hashFunction = default(SBHashFunction.TElHashFunction);
			byte[] digest = null;
			SBMath.TLInt modulusInt = default(SBMath.TLInt);
			bool result = false;
			// Both the algorithm support check and the digest size use no explicit crypto
			// provider.
			if (!SBHashFunction.TElHashFunction.IsAlgorithmSupported(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null))
			{
				return result;
			}
			hashLength = SBHashFunction.TElHashFunction.GetDigestSizeBits(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null) / 8;
			// HashValueSize must equal the digest size, e.g. 32 for a 256-bit hash.
			if (hashLength != HashValueSize)
			{
				return result;
			}
			SBMath.__Global.LCreate(out modulusInt);
			// The bit count sets how many top bits of the first byte must be zero.
			SBUtils.__Global.PointerToLInt(ref modulusInt, PublicModulus, PublicModulusStart, PublicModulusSize);
			modulusBits = (int) SBMath.__Global.LBitCount(modulusInt);
			SBMath.__Global.LDestroy(ref modulusInt);
			if (modulusBits == 0)
			{
				return result;
			}
			modulusBits--;
			// encoded is sized to the full modulus slice; VerifyRSAVP1 sets encodedLength to the
			// output length.
			encodedLength = PublicModulusSize;
			encoded = new byte[encodedLength];
			if (!VerifyRSAVP1(Signature, SignatureStart, SignatureSize, PublicModulus, PublicModulusStart, PublicModulusSize, PublicExponent, PublicExponentStart, PublicExponentSize, ref encoded, 0, ref encodedLength))
			{
				return result;
			}
			// The shortest acceptable encoding is hash + salt + 2 bytes, e.g. 32 + 32 + 2 = 66.
			if (encodedLength < hashLength + SaltSize + 2)
			{
				return result;
			}
			// The last byte must be 0xBC (188).
			if (encoded[encodedLength - 1] != 188)
			{
				return result;
			}
			// maskedBlock holds the first encodedLength - hashLength - 1 bytes and hashPart the
			// following hashLength bytes.
			maskedBlock = new byte[encodedLength - hashLength - 1];
			hashPart = new byte[hashLength];
			SBUtils.__Global.Move(encoded, 0, maskedBlock, 0, encodedLength - hashLength - 1);
			SBUtils.__Global.Move(encoded, encodedLength - hashLength - 1, hashPart, 0, hashLength);
			blockMask = MGF1(hashPart, 0, hashLength, encodedLength - hashLength - 1, HashAlgorithm);
			index = 1;
			// The top 8 · encodedLength - modulusBits bits of the first byte must already be zero:
			// for a 2048-bit modulus and 256 bytes that is 1 bit (0x80); for 1025 bits and 129
			// bytes it is 8, the whole byte.
			while (index <= 8 * encodedLength - modulusBits)
			{
				if ((maskedBlock[0] & 1 << (8 - index)) != 0)
				{
					return result;
				}
				index++;
			}
			index = 0;
			// The whole masked block is unmasked with MGF1 of the embedded hash.
			while (index < encodedLength - hashLength - 2 + 1)
			{
				maskedBlock[index] = (byte) (maskedBlock[index] ^ blockMask[index]);
				index++;
			}
			index = 1;
			// The same top bits are cleared after unmasking, matching what EncodePSS cleared.
			while (index <= 8 * encodedLength - modulusBits)
			{
				maskedBlock[0] = (byte) (maskedBlock[0] & ~ (1 << (8 - index)));
				index++;
			}
			index = 0;
			// Zeros must fill indices up to encodedLength - hashLength - SaltSize - 3; with 256,
			// 32 and 32 that is 0..189.
			while (index < encodedLength - hashLength - SaltSize - 3 + 1)
			{
				if (maskedBlock[index] != 0)
				{
					return result;
				}
				index++;
			}
			// The 01 marker must sit right after the zeros, at index 190 in that example.
			if (maskedBlock[encodedLength - hashLength - SaltSize - 2] != 1)
			{
				return result;
			}
			// The salt is the last SaltSize bytes of the unmasked block, indices 191..222 in the
			// example.
			salt = new byte[SaltSize];
			mPrime = new byte[8 + hashLength + SaltSize];
			SBUtils.__Global.Move(maskedBlock, encodedLength - hashLength - SaltSize - 1, salt, 0, SaltSize);
			SBUtils.__Global.FillChar(mPrime, 8, (byte) (0), 0);
			SBUtils.__Global.Move(HashValue, 0, mPrime, 8, hashLength);
			if (SaltSize > 0)
			{
				SBUtils.__Global.Move(salt, 0, mPrime, 8 + hashLength, SaltSize);
			}
			// The hash of M' = 8 zero bytes || HashValue || salt is compared with hashPart.
			hashFunction = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				hashFunction.Update(mPrime, 0, 8 + SaltSize + hashLength);
				digest = hashFunction.Finish();
			}
			finally
			{
				object obj = hashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
				hashFunction = ((SBHashFunction.TElHashFunction) (obj));
			}
			// result stays false unless the recomputed digest matches the embedded hash.
			if (SBUtils.__Global.CompareMem(hashPart, 0, digest, 0, hashLength))
			{
				result = true;
			}
			return result;
		}
		
		
		/// <summary>
		/// Raw modular exponentiation of an input slice with a modulus and exponent slice, with
		/// optional blinding around it; EncryptOAEP and VerifyRSAVP1 call it with null
		/// AntiTimingParams.
		/// </summary>
		public static bool PerformExponentiation(byte[] Modulus, int ModulusStartIndex, int ModulusSize, byte[] Exponent, int ExponentStartIndex, int ExponentSize, byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			SBMath.TLInt input = default(SBMath.TLInt);
			SBMath.TLInt exponent = default(SBMath.TLInt);
			SBMath.TLInt modulus = default(SBMath.TLInt);
			SBMath.TLInt output = default(SBMath.TLInt);
			SBMath.TLInt blind = default(SBMath.TLInt);
			SBMath.TLInt unblind = default(SBMath.TLInt);
			SBMath.TLInt temp = default(SBMath.TLInt);
			bool result = default(bool);
			// OutSize must reach ModulusSize; otherwise it is set to that size and false is
			// returned.
			if (OutSize < ModulusSize)
			{
				OutSize = ModulusSize;
				result = false;
				return result;
			}
			SBMath.__Global.LCreate(out input);
			SBMath.__Global.LCreate(out exponent);
			SBMath.__Global.LCreate(out modulus);
			SBMath.__Global.LCreate(out output);
			SBMath.__Global.LCreate(out blind);
			SBMath.__Global.LCreate(out unblind);
			SBMath.__Global.LCreate(out temp);
			try
			{
				SBUtils.__Global.PointerToLInt(ref input, InBuffer, InStartIndex, InSize);
				SBUtils.__Global.PointerToLInt(ref exponent, Exponent, ExponentStartIndex, ExponentSize);
				SBUtils.__Global.PointerToLInt(ref modulus, Modulus, ModulusStartIndex, ModulusSize);
				// Blinding works as in Sign: the result is correct when blind^e · unblind ≡ 1
				// modulo the modulus.
				if (AntiTimingParams != null)
				{
					AntiTimingParams.GetNextBlindingPair(blind, unblind);
				}
				SBMath.__Global.LMult(input, blind, ref temp);
				SBMath.__Global.LModEx(temp, modulus, ref input);
				SBMath.__Global.LMModPower(input, exponent, modulus, ref output, null, null, false);
				SBMath.__Global.LMult(output, unblind, ref temp);
				SBMath.__Global.LModEx(temp, modulus, ref output);
				// The offset overload of LIntToPointer writes at OutStartIndex and reports the
				// written length in OutSize.
				SBUtils.__Global.LIntToPointer(output, ref OutBuffer, OutStartIndex, ref OutSize);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref input);
				SBMath.__Global.LDestroy(ref exponent);
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref output);
				SBMath.__Global.LDestroy(ref blind);
				SBMath.__Global.LDestroy(ref unblind);
				SBMath.__Global.LDestroy(ref temp);
			}
			result = true;
			return result;
		}
		
		
		/// <summary>
		/// Private-key exponentiation from a nine-field blob slice using the CRT fields, with
		/// optional blinding; the output is trimmed to the modulus content length.
		/// </summary>
		public static bool PerformExponentiation(byte[] Blob, int BlobStartIndex, int BlobSize, byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			byte[] modBytes = null;
			byte[] pubExpBytes = null;
			byte[] privExpBytes = null;
			byte[] pBytes = null;
			byte[] qBytes = null;
			byte[] dpBytes = null;
			byte[] dqBytes = null;
			byte[] coefBytes = null;
			int modSize = default(int);
			int pubExpSize = default(int);
			int privExpSize = default(int);
			int pSize = default(int);
			int qSize = default(int);
			int dpSize = default(int);
			int dqSize = default(int);
			int coefSize = default(int);
			SBMath.TLInt modulus = default(SBMath.TLInt);
			SBMath.TLInt privateExp = default(SBMath.TLInt);
			SBMath.TLInt prime1 = default(SBMath.TLInt);
			SBMath.TLInt prime2 = default(SBMath.TLInt);
			SBMath.TLInt exponent1 = default(SBMath.TLInt);
			SBMath.TLInt exponent2 = default(SBMath.TLInt);
			SBMath.TLInt coefficient = default(SBMath.TLInt);
			SBMath.TLInt part1 = default(SBMath.TLInt);
			SBMath.TLInt part2 = default(SBMath.TLInt);
			SBMath.TLInt message = default(SBMath.TLInt);
			SBMath.TLInt temp1 = default(SBMath.TLInt);
			SBMath.TLInt temp2 = default(SBMath.TLInt);
			SBMath.TLInt blind = default(SBMath.TLInt);
			SBMath.TLInt unblind = default(SBMath.TLInt);
			int outputLength = 0;
			byte[] output = null;
			byte[] modulusCopy = null;
			int modulusLength = default(int);
			bool result = false;
			modSize = 0;
			pubExpSize = 0;
			privExpSize = 0;
			pSize = 0;
			qSize = 0;
			dpSize = 0;
			dqSize = 0;
			coefSize = 0;
			// First pass on a clone of the slice learns all eight field lengths; its false result
			// is expected.
			DecodePrivateKey(SBUtils.__Global.CloneBuffer(Blob, BlobStartIndex, BlobSize), ref modBytes, ref modSize, ref pubExpBytes, ref pubExpSize, ref privExpBytes, ref privExpSize, ref pBytes, ref pSize, ref qBytes, ref qSize, ref dpBytes, ref dpSize, ref dqBytes, ref dqSize, ref coefBytes, ref coefSize);
			// All eight values must be present; a blob that fails to parse leaves every size at 0
			// and stops here.
			if (!(modSize > 0 && pubExpSize > 0 && privExpSize > 0 && pSize > 0 && qSize > 0 && dpSize > 0 && dqSize > 0 && coefSize > 0))
			{
				return result;
			}
			// OutSize is checked against the modulus content length, sign byte included, e.g. 257
			// for a 2048-bit modulus whose top bit is set.
			if (OutSize < modSize)
			{
				OutSize = modSize;
				return result;
			}
			// The arrays are still null from the first pass; SetLength allocates them at the exact
			// field sizes.
			SBUtils.__Global.SetLength(ref modBytes, modSize);
			SBUtils.__Global.SetLength(ref pubExpBytes, pubExpSize);
			SBUtils.__Global.SetLength(ref privExpBytes, privExpSize);
			SBUtils.__Global.SetLength(ref pBytes, pSize);
			SBUtils.__Global.SetLength(ref qBytes, qSize);
			SBUtils.__Global.SetLength(ref dpBytes, dpSize);
			SBUtils.__Global.SetLength(ref dqBytes, dqSize);
			SBUtils.__Global.SetLength(ref coefBytes, coefSize);
			// Second pass copies the field bytes; the blob is cloned again because the decoder
			// takes a whole buffer.
			if (DecodePrivateKey(SBUtils.__Global.CloneBuffer(Blob, BlobStartIndex, BlobSize), ref modBytes, ref modSize, ref pubExpBytes, ref pubExpSize, ref privExpBytes, ref privExpSize, ref pBytes, ref pSize, ref qBytes, ref qSize, ref dpBytes, ref dpSize, ref dqBytes, ref dqSize, ref coefBytes, ref coefSize))
			{
				SBMath.__Global.LCreate(out modulus);
				SBMath.__Global.LCreate(out privateExp);
				SBMath.__Global.LCreate(out prime1);
				SBMath.__Global.LCreate(out prime2);
				SBMath.__Global.LCreate(out exponent1);
				SBMath.__Global.LCreate(out exponent2);
				SBMath.__Global.LCreate(out coefficient);
				SBMath.__Global.LCreate(out part1);
				SBMath.__Global.LCreate(out part2);
				SBMath.__Global.LCreate(out message);
				SBMath.__Global.LCreate(out temp1);
				SBMath.__Global.LCreate(out temp2);
				SBMath.__Global.LCreate(out blind);
				SBMath.__Global.LCreate(out unblind);
				try
				{
					// modulusCopy keeps the modulus bytes whose length bounds the output after the
					// TLInts are destroyed.
					modulusCopy = SBUtils.__Global.CloneBuffer(modBytes, 0, modSize);
					SBUtils.__Global.PointerToLInt(ref modulus, modBytes, modSize);
					SBUtils.__Global.PointerToLInt(ref privateExp, privExpBytes, privExpSize);
					SBUtils.__Global.PointerToLInt(ref prime1, pBytes, pSize);
					SBUtils.__Global.PointerToLInt(ref prime2, qBytes, qSize);
					SBUtils.__Global.PointerToLInt(ref exponent1, dpBytes, dpSize);
					SBUtils.__Global.PointerToLInt(ref exponent2, dqBytes, dqSize);
					SBUtils.__Global.PointerToLInt(ref coefficient, coefBytes, coefSize);
					SBUtils.__Global.PointerToLInt(ref message, InBuffer, InStartIndex, InSize);
					if (AntiTimingParams != null)
					{
						AntiTimingParams.GetNextBlindingPair(blind, unblind);
					}
					SBMath.__Global.LMult(message, blind, ref temp2);
					SBMath.__Global.LModEx(temp2, modulus, ref message);
					// Same two prime-sized exponentiations and recombination as the blob Sign and
					// Decrypt.
					SBMath.__Global.LMModPower(message, exponent1, prime1, ref part1, null, null, false);
					SBMath.__Global.LMModPower(message, exponent2, prime2, ref part2, null, null, false);
					if (SBMath.__Global.LGreater(part1, part2))
					{
						SBMath.__Global.LSub(part1, part2, ref temp2);
					}
					else
					{
						SBMath.__Global.LSub(part2, part1, ref temp1);
						if (SBMath.__Global.LGreater(prime1, temp1))
						{
							SBMath.__Global.LSub(prime1, temp1, ref temp2);
						}
						else
						{
							SBMath.__Global.LModEx(temp1, prime1, ref temp2);
							SBMath.__Global.LSub(prime1, temp2, ref temp1);
							SBMath.__Global.LCopy(ref temp2, temp1);
						}
					}
					SBMath.__Global.LMult(temp2, coefficient, ref temp1);
					SBMath.__Global.LModEx(temp1, prime1, ref temp2);
					SBMath.__Global.LMult(temp2, prime2, ref exponent2);
					SBMath.__Global.LAdd(part2, exponent2, ref temp1);
					SBMath.__Global.LMult(temp1, unblind, ref temp2);
					SBMath.__Global.LModEx(temp2, modulus, ref temp1);
					// The result is exported into Length * 4 bytes, and outputLength reports the
					// count written.
					outputLength = temp1.Length * 4;
					output = new byte[outputLength];
					SBUtils.__Global.LIntToPointer(temp1, ref output, ref outputLength);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref modulus);
					SBMath.__Global.LDestroy(ref privateExp);
					SBMath.__Global.LDestroy(ref prime1);
					SBMath.__Global.LDestroy(ref prime2);
					SBMath.__Global.LDestroy(ref exponent1);
					SBMath.__Global.LDestroy(ref exponent2);
					SBMath.__Global.LDestroy(ref coefficient);
					SBMath.__Global.LDestroy(ref part1);
					SBMath.__Global.LDestroy(ref part2);
					SBMath.__Global.LDestroy(ref message);
					SBMath.__Global.LDestroy(ref temp1);
					SBMath.__Global.LDestroy(ref temp2);
					SBMath.__Global.LDestroy(ref blind);
					SBMath.__Global.LDestroy(ref unblind);
				}
				SBUtils.__Global.SetLength(ref output, outputLength);
				modulusLength = ((modulusCopy == null) ? 0 : ((System.Array) modulusCopy).Length);
				// The output is trimmed to the modulus content length when longer; with 257
				// content bytes and a 256-byte result nothing is trimmed and OutSize becomes 256.
				if (outputLength > modulusLength)
				{
					SBUtils.__Global.Move(output, outputLength - modulusLength, output, 0, modulusLength);
					SBUtils.__Global.SetLength(ref output, modulusLength);
				}
				// OutSize is the smaller of the output length and the modulus content length.
				OutSize = (int) (SBUtils.__Global.Min((long) (output == null ? 0 : ((System.Array) output).Length), (long) modulusLength));
				SBUtils.__Global.Move(output, 0, OutBuffer, OutStartIndex, OutSize);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		
		/// <summary>
		/// Always throws ESecureBlackboxError; each ExternalGenerate overload catches it and
		/// returns false.
		/// </summary>
		internal static void IntExternalGenerate(int Bits, out byte[] PublicModulus, out byte[] PublicExponent, out byte[] PrivateExponent, out byte[] P, out byte[] Q, out byte[] DP, out byte[] DQ, out byte[] U)
		{
			throw (new SBUtils.ESecureBlackboxError("Method not implemented for the active platform: SBRSA.IntExternalGenerate()"));
		}
		
		/// <summary>
		/// Mask generation: hashes the input slice followed by a 4-byte big-endian counter starting
		/// at 0, concatenating digests until Needed bytes are reached, then trims. With a 20-byte
		/// digest and Needed 107, six digests give 120 bytes, trimmed to 107.
		/// </summary>
		internal static byte[] MGF1(byte[] InBuffer, int StartIndex, int Count, int Needed, int HashAlg)
		{
			int hashLength = default(int);
			int counter = default(int);
			int oldLength = default(int);
			byte[] seed = default(byte[]);
			byte[] digest = default(byte[]);
			SBHashFunction.TElHashFunction hashFunction = default(SBHashFunction.TElHashFunction);
			byte[] output = SBUtils.__Global.EmptyBuffer();
			digest = SBUtils.__Global.EmptyBuffer();
			hashLength = SBHashFunction.TElHashFunction.GetDigestSizeBits(HashAlg, (SBCryptoProv.TElCustomCryptoProvider) null);
			// An unknown algorithm or a Needed of 0 returns an empty buffer.
			if (hashLength == -1 || Needed == 0)
			{
				return output;
			}
			hashLength = hashLength >> 3;
			// The seed array is the input slice plus four bytes for the counter, rewritten on each
			// round.
			seed = new byte[Count + 4];
			SBUtils.__Global.Move(InBuffer, StartIndex, seed, 0, Count);
			counter = 0;
			hashFunction = new SBHashFunction.TElHashFunction(HashAlg, (SBCryptoProv.TElCustomCryptoProvider) null);
			// Whole digests are appended until the output reaches Needed; the excess is cut by
			// SetLength at the end.
			while ((output == null ? 0 : ((System.Array) output).Length) < Needed)
			{
				// Counter 1 is written as 00 00 00 01.
				seed[Count] = (byte) ((counter >> 24));
				seed[Count + 1] = (byte) (((counter >> 16) & 255));
				seed[Count + 2] = (byte) (((counter >> 8) & 255));
				seed[Count + 3] = (byte) ((counter & 255));
				// One hash object is reused, reset before each round.
				hashFunction.Reset();
				hashFunction.Update(seed, 0, Count + 4);
				digest = hashFunction.Finish();
				oldLength = (output == null ? 0 : ((System.Array) output).Length);
				SBUtils.__Global.SetLength(ref output, oldLength + hashLength);
				SBUtils.__Global.Move(digest, 0, output, oldLength, hashLength);
				counter++;
			}
			object obj = hashFunction;
			SBUtils.__Global.FreeAndNil(ref obj);
			hashFunction = ((SBHashFunction.TElHashFunction) (obj));
			// The output is cut to exactly Needed bytes.
			SBUtils.__Global.SetLength(ref output, Needed);
			return output;
		}
		
		/// <summary>
		/// Raises an encoded message to the private exponent D modulo N with optional blinding and
		/// writes exactly ceil(bitcount / 8) bytes at SignatureStart.
		/// </summary>
		internal static bool SignRSASP1(byte[] EMessage, int EMessageSize, byte[] N, int NSize, byte[] E, int ESize, byte[] D, int DSize, ref byte[] Signature, int SignatureStart, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			byte[] buffer = default(byte[]);
			int modulusLength = default(int);
			int bufferLength = default(int);
			SBMath.TLInt modulus = default(SBMath.TLInt);
			SBMath.TLInt privateExp = default(SBMath.TLInt);
			SBMath.TLInt message = default(SBMath.TLInt);
			SBMath.TLInt signatureInt = default(SBMath.TLInt);
			SBMath.TLInt blind = default(SBMath.TLInt);
			SBMath.TLInt unblind = default(SBMath.TLInt);
			SBMath.TLInt temp = default(SBMath.TLInt);
			bool result = false;
			SBMath.__Global.LCreate(out modulus);
			SBUtils.__Global.PointerToLInt(ref modulus, N, NSize);
			// Byte length from the bit count, e.g. 2047 bits → 256 bytes, 1025 bits → 129.
			modulusLength = (int) ((SBMath.__Global.LBitCount(modulus) + 7) / 8);
			// On a short SignatureSize the modulus TLInt is destroyed here, since the try below
			// has not started yet.
			if (SignatureSize < modulusLength)
			{
				SignatureSize = modulusLength;
				SBMath.__Global.LDestroy(ref modulus);
				return result;
			}
			SBMath.__Global.LCreate(out privateExp);
			SBMath.__Global.LCreate(out message);
			SBMath.__Global.LCreate(out signatureInt);
			SBMath.__Global.LCreate(out blind);
			SBMath.__Global.LCreate(out unblind);
			SBMath.__Global.LCreate(out temp);
			try
			{
				SBUtils.__Global.PointerToLInt(ref message, EMessage, EMessageSize);
				// The message must be below the modulus; otherwise result stays false, nothing is
				// written and the finally still destroys the TLInts.
				if (SBMath.__Global.LGreater(modulus, message))
				{
					SBUtils.__Global.PointerToLInt(ref privateExp, D, DSize);
					if (AntiTimingParams != null)
					{
						AntiTimingParams.GetNextBlindingPair(blind, unblind);
					}
					SBMath.__Global.LMult(message, blind, ref temp);
					SBMath.__Global.LModEx(temp, modulus, ref message);
					SBMath.__Global.LMModPower(message, privateExp, modulus, ref signatureInt, null, null, false);
					SBMath.__Global.LMult(signatureInt, unblind, ref temp);
					SBMath.__Global.LModEx(temp, modulus, ref signatureInt);
					// The result is exported into Length * 4 bytes, e.g. 64 digits → 256 bytes.
					buffer = new byte[signatureInt.Length * 4];
					bufferLength = (buffer == null ? 0 : ((System.Array) buffer).Length);
					SBUtils.__Global.LIntToPointer(signatureInt, ref buffer, ref bufferLength);
					// Only the last modulusLength bytes are copied, dropping leading zero bytes of
					// the word-padded form.
					SBUtils.__Global.Move(buffer, bufferLength - modulusLength, Signature, SignatureStart, modulusLength);
					SignatureSize = modulusLength;
					result = true;
				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref modulus);
				SBMath.__Global.LDestroy(ref privateExp);
				SBMath.__Global.LDestroy(ref message);
				SBMath.__Global.LDestroy(ref signatureInt);
				SBMath.__Global.LDestroy(ref blind);
				SBMath.__Global.LDestroy(ref unblind);
				SBMath.__Global.LDestroy(ref temp);
			}
			return result;
		}
		
		/// <summary>
		/// Public-key exponentiation of a signature into EMessage, used by VerifyPSS.
		/// </summary>
		internal static bool VerifyRSAVP1(byte[] Signature, int SignatureStart, int SignatureSize, byte[] PublicModulus, int PublicModulusStart, int PublicModulusSize, byte[] PublicExponent, int PublicExponentStart, int PublicExponentSize, ref byte[] EMessage, int EMessageStart, ref int EMessageSize)
		{
			bool result = false;
			// EMessageSize must reach the modulus slice size; otherwise it is set to that size and
			// false is returned.
			if (EMessageSize < PublicModulusSize)
			{
				EMessageSize = PublicModulusSize;
				return result;
			}
			// No blinding pair is requested for this public-key operation.
			result = PerformExponentiation(PublicModulus, PublicModulusStart, PublicModulusSize, PublicExponent, PublicExponentStart, PublicExponentSize, Signature, SignatureStart, SignatureSize, EMessage, EMessageStart, ref EMessageSize, null);
			return result;
		}
		
		/// <summary>
		/// PSS encoding: EM = maskedDB || H || BC, where H hashes 8 zero bytes || HashValue ||
		/// random salt and DB = zero bytes || 01 || salt is masked with MGF1(H). With mBits 2047, a
		/// 32-byte hash and a 32-byte salt: 256 bytes, DB 223, zeros 0..189, 01 at 190, salt
		/// 191..222.
		/// </summary>
		internal static bool EncodePSS(byte[] HashValue, int HashValueStart, int HashValueLen, int HashAlgorithm, int SaltLen, int mBits, ref byte[] EMessage, int EMessageStart, ref int EMessageLen)
		{
			int index = default(int);
			int encodedLength = default(int);
			int hashLength = default(int);
			byte[] mPrime = default(byte[]);
			byte[] dataBlock = default(byte[]);
			byte[] dataMask = default(byte[]);
			byte[] hash = null;
			SBHashFunction.TElHashFunction hashFunction = default(SBHashFunction.TElHashFunction);
			byte[] salt = default(byte[]);
			bool result = false;
			if (!SBHashFunction.TElHashFunction.IsAlgorithmSupported(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null))
			{
				return result;
			}
			// The salt is generated before any size check; SaltLen 0 gives an empty salt.
			salt = new byte[SaltLen];
			if (SaltLen > 0)
			{
				SBRandom.__Global.SBRndGenerate(ref salt, SaltLen);
			}
			// Encoded length rounds mBits up to bytes: 2047 → 256, 1024 → 128.
			encodedLength = (mBits + 7) / 8;
			if (encodedLength > EMessageLen)
			{
				EMessageLen = encodedLength;
				return result;
			}
			// The hash, the salt and two bytes (01 marker and BC trailer) must fit; with 32 and 32
			// that needs 66 bytes.
			if (HashValueLen + SaltLen + 2 > encodedLength)
			{
				return result;
			}
			// M' is 8 zero bytes, then the caller's hash, then the salt.
			mPrime = new byte[8 + SaltLen + HashValueLen];
			SBUtils.__Global.FillChar(mPrime, 8, (byte) (0), 0);
			SBUtils.__Global.Move(HashValue, 0, mPrime, 8, HashValueLen);
			if (SaltLen > 0)
			{
				SBUtils.__Global.Move(salt, 0, mPrime, 8 + HashValueLen, SaltLen);
			}
			// The DB layout uses the algorithm's digest length, while M' uses HashValueLen as
			// given.
			hashLength = SBHashFunction.TElHashFunction.GetDigestSizeBits(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null) / 8;
			hashFunction = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null);
			object obj;
			try
			{
				hashFunction.Update(mPrime, 0, (mPrime == null ? 0 : ((System.Array) mPrime).Length));
				hash = hashFunction.Finish();
			}
			finally
			{
				obj = hashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
				hashFunction = ((SBHashFunction.TElHashFunction) (obj));
			}
			// DB is encodedLength - hashLength - 1 bytes: zeros, then the 01 marker at
			// encodedLength - SaltLen - hashLength - 2, then the salt.
			dataBlock = new byte[encodedLength - hashLength - 1];
			SBUtils.__Global.FillChar(dataBlock, encodedLength - SaltLen - hashLength - 2, (byte) (0), 0);
			dataBlock[encodedLength - SaltLen - hashLength - 2] = 1;
			SBUtils.__Global.Move(salt, 0, dataBlock, encodedLength - SaltLen - hashLength - 1, SaltLen);
			// The mask covers the whole DB and is derived from H.
			dataMask = MGF1(hash, 0, hash == null ? 0 : ((System.Array) hash).Length, encodedLength - hashLength - 1, HashAlgorithm);
			index = 0;
			while (index < encodedLength - hashLength - 2 + 1)
			{
				dataBlock[index] = (byte) (dataBlock[index] ^ dataMask[index]);
				index++;
			}
			index = 1;
			// The top 8 · encodedLength - mBits bits of the first byte are cleared, one bit (0x80)
			// for mBits 2047, so the encoded value stays below the modulus.
			while (index <= 8 * encodedLength - mBits)
			{
				dataBlock[0] = (byte) (dataBlock[0] & ~ (1 << (8 - index)));
				index++;
			}
			// The masked DB, then H, then the 0xBC (188) trailer fill EMessage from index 0.
			SBUtils.__Global.Move(dataBlock, 0, EMessage, 0, encodedLength - hashLength - 1);
			SBUtils.__Global.Move(hash, 0, EMessage, encodedLength - hashLength - 1, hashLength);
			EMessage[encodedLength - 1] = 188;
			result = true;
			return result;
		}
		
		/// <summary>
		/// Prepares INTEGER content: an empty value becomes a single 0x00 byte, and a value whose
		/// first byte has its top bit set gets a 0x00 prefix.
		/// </summary>
		internal static byte[] FormatIntegerValue(byte[] Buffer)
		{
			int length = Buffer == null ? 0 : ((System.Array) Buffer).Length;
			byte[] result = default(byte[]);
			// An empty or null value is encoded as zero.
			if (length == 0)
			{
				result = SBUtils.__Global.GetBufferTypeFromByte(0);
			}
			else if ((int) Buffer[0] >= 128)
			{
				// 80 01 becomes 00 80 01, so DER reads it as positive; 7F 01 is copied as is by
				// the branch below.
				SBUtils.__Global.SetLength(ref result, length + 1);
				SBUtils.__Global.Move(Buffer, 0, result, 1, length);
				result[0] = 0;
			}
			else
			{
				SBUtils.__Global.SetLength(ref result, length);
				SBUtils.__Global.Move(Buffer, 0, result, 0, length);
			}
			return result;
		}
	}
}
