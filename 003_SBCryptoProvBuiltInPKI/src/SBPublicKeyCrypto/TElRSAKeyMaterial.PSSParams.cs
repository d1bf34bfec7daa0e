/*
 * Converts RSASSA-PSS parameters between their DER encoding and the integer algorithm codes used
 * elsewhere. ReadPSSParams parses the sequence into its ref values and uses ReadAlgorithm to turn
 * each AlgorithmIdentifier into a code. WritePSSParams goes the other way and writes only fields
 * whose values differ from the defaults, so default values are encoded as absent fields.
 */
using SBASN1Tree;
using static SBConstants.__Global;

namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial
	{
		public new partial class MetaClass
		{
			/// <summary>
			/// Reads RSASSA-PSS-params (RFC 4055): SEQUENCE { hashAlgorithm [0] DEFAULT sha1,
			/// maskGenAlgorithm [1] DEFAULT mgf1SHA1, saltLength [2] DEFAULT 20, trailerField [3]
			/// DEFAULT 1 }; absent fields take their defaults. False for another shape.
			/// </summary>
			public bool ReadPSSParams(byte[] Params, int StartIndex, int Count, ref int HashAlgorithm, ref int SaltSize, ref int MGFAlgorithm, ref int MGFHashAlgorithm, ref int TrailerField)
			{
				TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
				try
				{
					// Defaults are set first, so both an empty buffer and any field left out of
					// the sequence yield them.
					HashAlgorithm = SB_ALGORITHM_DGST_SHA1;
					SaltSize = 20;
					MGFAlgorithm = SB_CERT_MGF1;
					MGFHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
					TrailerField = 1;
					// Empty parameters are the all-default ones.
					if (Count == 0)
						return true;
					// The buffer must hold exactly one top-level element, a constructed SEQUENCE
					// (0x30); a second element after it makes the parse fail.
					if (!Tag.LoadFromBuffer(Params, StartIndex, Count) || Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
						return false;
					TElASN1ConstrainedTag Seq = Tag.GetField(0) as TElASN1ConstrainedTag;
					for (int I = 0; I < Seq.Count; I++)
					{
						TElASN1ConstrainedTag Field = Seq.GetField(I) as TElASN1ConstrainedTag;
						// Each field must be an explicit context tag ([0] to [3]) wrapping exactly
						// one value.
						if (Field == null || Field.Count != 1)
							return false;
						TElASN1CustomTag Value = Field.GetField(0);
						switch (Field.TagId)
						{
							case 0xA0:
								HashAlgorithm = ReadAlgorithm(Value, true);
								break;
							case 0xA1:
								TElASN1ConstrainedTag MGF = Value as TElASN1ConstrainedTag;
								// The mask generation AlgorithmIdentifier carries, as its second
								// element, the AlgorithmIdentifier of the hash it runs on, so
								// field 1 is read as a hash.
								MGFAlgorithm = ReadAlgorithm(Value, false);
								if (MGF == null || MGF.Count < 2)
									return false;
								MGFHashAlgorithm = ReadAlgorithm(MGF.GetField(1), true);
								break;
							case 0xA2:
								if (!Value.CheckType(2, false))
									return false;
								SaltSize = SBASN1Tree.__Global.ASN1ReadInteger(Value as TElASN1SimpleTag);
								break;
							case 0xA3:
								if (!Value.CheckType(2, false))
									return false;
								TrailerField = SBASN1Tree.__Global.ASN1ReadInteger(Value as TElASN1SimpleTag);
								break;
							default:
								return false;
						}
					}
					// Unknown OIDs do not fail inside the loop but surface here: a hash that maps
					// to SB_ALGORITHM_UNKNOWN, or a mask generation other than MGF1, gives false.
					return HashAlgorithm != SB_ALGORITHM_UNKNOWN && MGFAlgorithm == SB_CERT_MGF1 && MGFHashAlgorithm != SB_ALGORITHM_UNKNOWN;
				}
				finally
				{
					Tag.Free();
				}
			}

			/// <summary>The algorithm of an AlgorithmIdentifier SEQUENCE, or SB_ALGORITHM_UNKNOWN.</summary>
			private static int ReadAlgorithm(TElASN1CustomTag Tag, bool Hash)
			{
				TElASN1ConstrainedTag Seq = Tag as TElASN1ConstrainedTag;
				// Only the OID in field 0 is read; any parameters after it, such as a NULL, are
				// ignored.
				if (Seq == null || !Seq.CheckType(0x30, true) || Seq.Count < 1 || !Seq.GetField(0).CheckType(6, false))
					return SB_ALGORITHM_UNKNOWN;
				byte[] OID = (Seq.GetField(0) as TElASN1SimpleTag).Content;
				return Hash ? GetHashAlgorithmByOID(OID) : GetAlgorithmByOID(OID, false);
			}

			/// <summary>
			/// Writes RSASSA-PSS-params for the hash, salt length, mask generation and trailer field;
			/// fields equal to their defaults are left out (DER). MGF1 runs on MGFAlgorithm when that
			/// names a hash, else on HashAlgorithm.
			/// </summary>
			public byte[] WritePSSParams(int HashAlgorithm, int SaltSize, int MGFAlgorithm, int TrailerField)
			{
				// Example: HashAlgorithm SHA-256 with an MGFAlgorithm that is not a hash gives
				// MGF1 over SHA-256, so both [0] and [1] are written; with SHA-1 for both, neither
				// is written.
				int MGFHash = IsHashAlgorithm(MGFAlgorithm) ? MGFAlgorithm : HashAlgorithm;
				SBUtils.ArrayList Fields = new SBUtils.ArrayList();
				byte[] HashID = SBASN1.__Global.WriteSequence(new byte[][] { SBASN1.__Global.WriteOID(GetOIDByHashAlgorithm(HashAlgorithm)), SBASN1.__Global.WriteNULL() });
				byte[] MGFHashID = SBASN1.__Global.WriteSequence(new byte[][] { SBASN1.__Global.WriteOID(GetOIDByHashAlgorithm(MGFHash)), SBASN1.__Global.WriteNULL() });
				if (HashAlgorithm != SB_ALGORITHM_DGST_SHA1)
					Fields.Add(SBASN1.__Global.WritePrimitive(0xA0, HashID));
				if (MGFHash != SB_ALGORITHM_DGST_SHA1)
					Fields.Add(SBASN1.__Global.WritePrimitive(0xA1, SBASN1.__Global.WriteSequence(new byte[][] { SBASN1.__Global.WriteOID(SB_OID_MGF1), MGFHashID })));
				if (SaltSize != 20)
					Fields.Add(SBASN1.__Global.WritePrimitive(0xA2, SBASN1.__Global.WriteInteger(SaltSize, 2)));
				if (TrailerField != 1)
					Fields.Add(SBASN1.__Global.WritePrimitive(0xA3, SBASN1.__Global.WriteInteger(TrailerField, 2)));
				return SBASN1.__Global.WriteSequence(Fields);
			}
		}
	}
}
