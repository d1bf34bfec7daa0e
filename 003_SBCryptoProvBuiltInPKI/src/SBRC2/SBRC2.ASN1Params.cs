using SBASN1Tree;

namespace SBRC2
{
	public partial class __Global
	{
		/// <summary>
		/// The RC2 parameter version that stands for an effective key length below 256 bits
		/// (RFC 8018 B.2.3); the lengths PKCS#5 uses. From 256 bits on the version is the length.
		/// </summary>
		static readonly int[,] EffectiveBitsVersions = { { 40, 160 }, { 64, 120 }, { 128, 58 } };

		/// <summary>
		/// Reads the encoded RC2-CBC-Parameter ::= SEQUENCE { rc2ParameterVersion INTEGER OPTIONAL,
		/// iv OCTET STRING }: IV, and KeyBits, the effective key length in bits (32 without a
		/// version). False for another shape or an unknown version.
		/// </summary>
		public static bool ParseASN1Params(byte[] Params, ref byte[] IV, ref int KeyBits)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				if (!Tag.LoadFromBuffer(Params, 0, Params == null ? 0 : Params.Length) || Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
					return false;
				TElASN1ConstrainedTag Seq = Tag.GetField(0) as TElASN1ConstrainedTag;
				int Version = -1;
				int Index = 0;
				if (Seq.Count == 2)
				{
					if (!Seq.GetField(0).CheckType(2, false))
						return false;
					Version = SBASN1Tree.__Global.ASN1ReadInteger(Seq.GetField(0) as TElASN1SimpleTag);
					Index = 1;
				}
				else if (Seq.Count != 1)
					return false;
				if (!Seq.GetField(Index).CheckType(4, false))
					return false;
				if (Version < 0)
					KeyBits = 32;
				else if (Version >= 256)
					KeyBits = Version;
				else
				{
					KeyBits = 0;
					for (int i = 0; i < EffectiveBitsVersions.GetLength(0); i++)
						if (EffectiveBitsVersions[i, 1] == Version)
							KeyBits = EffectiveBitsVersions[i, 0];
					if (KeyBits == 0)
						return false;
				}
				IV = (Seq.GetField(Index) as TElASN1SimpleTag).Content;
				return true;
			}
			finally
			{
				Tag.Free();
			}
		}

		/// <summary>
		/// Encodes RC2-CBC-Parameter for IV and an effective key length of KeyBits bits into Blob.
		/// </summary>
		public static void WriteASN1Params(byte[] IV, int KeyBits, ref byte[] Blob)
		{
			int Version = KeyBits;
			for (int i = 0; i < EffectiveBitsVersions.GetLength(0); i++)
				if (EffectiveBitsVersions[i, 0] == KeyBits)
					Version = EffectiveBitsVersions[i, 1];
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				Tag.TagId = 0x30;
				TElASN1SimpleTag STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SBASN1Tree.__Global.ASN1WriteInteger(STag, Version);
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = 4;
				STag.Content = SBUtils.__Global.CloneBuffer(IV);
				int Size = 0;
				Tag.SaveToBuffer(ref Blob, ref Size);
				SBUtils.__Global.SetLength(ref Blob, Size);
				Tag.SaveToBuffer(ref Blob, ref Size);
				SBUtils.__Global.SetLength(ref Blob, Size);
			}
			finally
			{
				Tag.Free();
			}
		}
	}
}
