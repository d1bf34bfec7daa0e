/*
 * Classes that recognise an AlgorithmIdentifier by its OID and carry its parameters. Each concrete
 * class lists the OIDs it accepts and reports whether it stands for a signature, public-key or
 * encryption algorithm. All of them keep the parameters as the raw encoding of the second field.
 * LoadParameters captures that encoding, and SaveParameters appends it to the identifier's
 * SEQUENCE.
 */
namespace SBAlgorithmIdentifier
{
	using System;
	using SBASN1Tree;
	using SBUtils;
	using static SBUtils.__Global;
	using static SBConstants.__Global;

	public class EElAlgorithmIdentifierError : ESecureBlackboxError
	{
		public EElAlgorithmIdentifierError(string Message) : base(Message) { }
	}

	/// <summary>
	/// An identifier whose parameters are kept as their encoded field (absent when there were none),
	/// so that they are written back as read.
	/// </summary>
	public abstract class TElRawParamsAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Holds the encoded parameters field, header included; it is empty when the identifier had
		/// only its OID.
		/// </summary>
		internal byte[] FParams = EmptyBuffer();

		protected abstract byte[][] OIDs { get; }

		/// <summary>
		/// True when OID equals any entry of the subclass's OIDs list; the list is built anew on
		/// each access.
		/// </summary>
		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			foreach (byte[] o in OIDs)
				if (CompareContent(OID, o))
					return true;
			return false;
		}

		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			FParams = EmptyBuffer();
			// Only a two-field tag (OID, parameters) yields parameters; any other field count
			// leaves FParams empty.
			if (Tag.Count == 2)
			{
				int Size = 0;
				// SaveToBuffer runs twice, and FParams is resized in between to the Size left by
				// the first call.
				Tag.GetField(1).SaveToBuffer(ref FParams, ref Size);
				SetLength(ref FParams, Size);
				Tag.GetField(1).SaveToBuffer(ref FParams, ref Size);
			}
		}

		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			// Empty parameters write nothing, so the identifier ends after its OID.
			if ((FParams == null ? 0 : FParams.Length) == 0)
				return;
			TElASN1ConstrainedTag Tmp = new TElASN1ConstrainedTag();
			// The stored bytes must parse as exactly one field, or the save fails.
			if (!Tmp.LoadFromBuffer(FParams) || (Tmp.Count != 1))
				throw new EElAlgorithmIdentifierError(__Global.SInvalidAlgorithmParameters);
			int Idx = Tag.AddField(Tmp.GetField(0).IsConstrained);
			int Size = 0;
			byte[] Buf = null;
			Tmp.GetField(0).SaveToBuffer(ref Buf, ref Size);
			SetLength(ref Buf, Size);
			Tmp.GetField(0).SaveToBuffer(ref Buf, ref Size);
			Tag.RemoveField(Idx);
			TElASN1ConstrainedTag Holder = new TElASN1ConstrainedTag();
			Holder.LoadFromBuffer(Buf);
			// The field is taken out of Holder's list before it is appended to Tag, so only Tag
			// lists it.
			TElASN1CustomTag F = Holder.GetField(0);
			Holder.FList.RemoveAt(0);
			Tag.FList.Add(F);
		}

		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (Source is TElRawParamsAlgorithmIdentifier)
				FParams = CloneBuffer(((TElRawParamsAlgorithmIdentifier)Source).FParams);
		}
	}

	public class TElRSAAlgorithmIdentifier : TElRawParamsAlgorithmIdentifier
	{
		/// <summary>
		/// The list holds both the plain key OIDs and the hash-with-RSA signature OIDs, so one
		/// class covers both uses.
		/// </summary>
		protected override byte[][] OIDs { get { return new byte[][] { SB_OID_RSAENCRYPTION, SB_OID_RSASIGNATURE_RIPEMD160,
			SB_OID_MD2_RSAENCRYPTION, SB_OID_MD5_RSAENCRYPTION, SB_OID_SHA1_RSAENCRYPTION, SB_OID_SHA1_RSAENCRYPTION2,
			SB_OID_SHA1_RSA, SB_OID_SHA224_RSAENCRYPTION, SB_OID_SHA256_RSAENCRYPTION, SB_OID_SHA384_RSAENCRYPTION,
			SB_OID_SHA512_RSAENCRYPTION, SB_OID_EA_RSA, SB_OID_MD5 }; } }

		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			// Tag must hold only the OID, so that the added field is index 1; that field becomes a
			// NULL (tag 5) whatever FParams holds.
			Tag.AddField(false);
			Tag.GetField(1).TagId = 5;
		}

		/// <summary>
		/// Plain rsaEncryption and SB_OID_EA_RSA are treated as encryption OIDs; every other RSA
		/// OID in the list counts as a signature algorithm.
		/// </summary>
		internal override bool GetIsSignatureAlgorithm() { return !CompareContent(FAlgorithmOID, SB_OID_RSAENCRYPTION) && !CompareContent(FAlgorithmOID, SB_OID_EA_RSA); }
		internal override bool GetIsPublicKeyAlgorithm() { return true; }
		internal override bool GetIsEncryptionAlgorithm() { return CompareContent(FAlgorithmOID, SB_OID_RSAENCRYPTION) || CompareContent(FAlgorithmOID, SB_OID_EA_RSA); }
		internal override int GetSignatureHashAlgorithm() { return GetHashAlgorithmBySigAlgorithm(FAlgorithm); }
	}

	public class TElRSAPSSAlgorithmIdentifier : TElRawParamsAlgorithmIdentifier
	{
		protected override byte[][] OIDs { get { return new byte[][] { SB_OID_RSAPSS }; } }
		internal override bool GetIsSignatureAlgorithm() { return true; }
		internal override bool GetIsPublicKeyAlgorithm() { return true; }
	}

	public class TElRSAOAEPAlgorithmIdentifier : TElRawParamsAlgorithmIdentifier
	{
		protected override byte[][] OIDs { get { return new byte[][] { SB_OID_RSAOAEP }; } }
		internal override bool GetIsPublicKeyAlgorithm() { return true; }
		internal override bool GetIsEncryptionAlgorithm() { return true; }
	}

	public class TElDSAAlgorithmIdentifier : TElRawParamsAlgorithmIdentifier
	{
		protected override byte[][] OIDs { get { return new byte[][] { SB_OID_DSA, SB_OID_DSA_SHA1, SB_OID_DSA_ALT, SB_OID_DSA_SHA1_ALT }; } }
		/// <summary>
		/// The bare DSA OIDs identify keys; the SHA1 variants are signature algorithms.
		/// </summary>
		internal override bool GetIsSignatureAlgorithm() { return !CompareContent(FAlgorithmOID, SB_OID_DSA) && !CompareContent(FAlgorithmOID, SB_OID_DSA_ALT); }
		internal override bool GetIsPublicKeyAlgorithm() { return true; }
		internal override int GetSignatureHashAlgorithm() { return GetHashAlgorithmBySigAlgorithm(FAlgorithm); }
	}

	public class TElDHAlgorithmIdentifier : TElRawParamsAlgorithmIdentifier
	{
		protected override byte[][] OIDs { get { return new byte[][] { SB_OID_DH }; } }
		internal override bool GetIsPublicKeyAlgorithm() { return true; }
	}

	public class TElECAlgorithmIdentifier : TElRawParamsAlgorithmIdentifier
	{
		protected override byte[][] OIDs { get { return new byte[][] { SB_OID_EC_KEY }; } }
		internal override bool GetIsPublicKeyAlgorithm() { return true; }
	}

	public class TElECDSAAlgorithmIdentifier : TElRawParamsAlgorithmIdentifier
	{
		protected override byte[][] OIDs { get { return new byte[][] { SB_OID_ECDSA_SHA1, SB_OID_ECDSA_RECOMMENDED, SB_OID_ECDSA_SHA224,
			SB_OID_ECDSA_SHA256, SB_OID_ECDSA_SHA384, SB_OID_ECDSA_SHA512, SB_OID_ECDSA_SPECIFIED }; } }
		internal override bool GetIsSignatureAlgorithm() { return true; }
		internal override bool GetIsPublicKeyAlgorithm() { return true; }
		internal override int GetSignatureHashAlgorithm() { return GetHashAlgorithmBySigAlgorithm(FAlgorithm); }
	}

	public class TElGOST3410AlgorithmIdentifier : TElRawParamsAlgorithmIdentifier
	{
		protected override byte[][] OIDs { get { return new byte[][] { SB_OID_GOST_R3410_1994, SB_OID_GOST_R3410_2001 }; } }
		internal override bool GetIsPublicKeyAlgorithm() { return true; }

		/// <summary>
		/// The OBJECT IDENTIFIER at Index of the parameters SEQUENCE { publicKeyParamSet,
		/// digestParamSet, encryptionParamSet OPTIONAL } (RFC 4357); empty when there is none.
		/// </summary>
		private byte[] GetParamSet(int Index)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				// Anything other than a single constructed SEQUENCE (0x30) yields an empty result.
				if ((FParams == null ? 0 : FParams.Length) == 0 || !Tag.LoadFromBuffer(FParams) || Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
					return EmptyBuffer();
				TElASN1ConstrainedTag Seq = Tag.GetField(0) as TElASN1ConstrainedTag;
				// A missing or non-OID element yields empty. With only two OIDs present,
				// EncryptionParamSet (Index 2) finds Seq.Count 2 and returns empty.
				if (Seq.Count <= Index || !Seq.GetField(Index).CheckType(6, false))
					return EmptyBuffer();
				// A copy is returned because the parsed tree in Tag is freed in the finally block.
				return CloneBuffer((Seq.GetField(Index) as TElASN1SimpleTag).Content);
			}
			finally
			{
				Tag.Free();
			}
		}

		public byte[] PublicKeyParamSet { get { return GetParamSet(0); } }

		public byte[] DigestParamSet { get { return GetParamSet(1); } }

		public byte[] EncryptionParamSet { get { return GetParamSet(2); } }
	}

	public class TElGOST3411WithGOST3410AlgorithmIdentifier : TElRawParamsAlgorithmIdentifier
	{
		protected override byte[][] OIDs { get { return new byte[][] { SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001 }; } }
		internal override bool GetIsSignatureAlgorithm() { return true; }
		internal override bool GetIsPublicKeyAlgorithm() { return true; }
	}
}
