namespace SBAlgorithmIdentifier
{
	using SBASN1Tree;
	using static SBUtils.__Global;

	public partial class __Global
	{
		/// <summary>Error code returned for a tag that is not an AlgorithmIdentifier.</summary>
		public const int SB_ALGID_ERROR_INVALID_ALGORITHM_IDENTIFIER = 7694;

		/// <summary>
		/// Reads AlgorithmIdentifier ::= SEQUENCE { algorithm OBJECT IDENTIFIER, parameters ANY OPTIONAL }.
		/// AlgorithmOID gets the OID content, AlgorithmParams the whole encoded parameters field
		/// (empty when absent). With ImplicitTagging the outer tag may be any constructed tag.
		/// Returns 0 on success.
		/// </summary>
		public static int ProcessAlgorithmIdentifier(TElASN1CustomTag Tag, ref byte[] AlgorithmOID, ref byte[] AlgorithmParams, bool ImplicitTagging = false)
		{
			if (Tag == null || !Tag.IsConstrained || (!ImplicitTagging && Tag.TagId != 0x30))
				return SB_ALGID_ERROR_INVALID_ALGORITHM_IDENTIFIER;
			TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Tag;
			if (Seq.Count < 1 || Seq.Count > 2 || !Seq.GetField(0).CheckType(6, false))
				return SB_ALGID_ERROR_INVALID_ALGORITHM_IDENTIFIER;
			AlgorithmOID = (Seq.GetField(0) as TElASN1SimpleTag).Content;
			if (Seq.Count == 2)
			{
				byte[] Buf = null;
				int Size = 0;
				Seq.GetField(1).SaveToBuffer(ref Buf, ref Size);
				SetLength(ref Buf, Size);
				Seq.GetField(1).SaveToBuffer(ref Buf, ref Size);
				SetLength(ref Buf, Size);
				AlgorithmParams = Buf;
			}
			else
				AlgorithmParams = EmptyBuffer();
			return 0;
		}

		/// <summary>
		/// Writes an AlgorithmIdentifier into Tag: the OID, then AlgorithmParams as given (an encoded
		/// field), or a NULL when they are empty and WriteNullIfParamsAreEmpty is set. A non-zero
		/// ImplicitTag replaces the SEQUENCE tag.
		/// </summary>
		public static void SaveAlgorithmIdentifier(TElASN1ConstrainedTag Tag, byte[] AlgorithmOID, byte[] AlgorithmParams, byte ImplicitTag = 0, bool WriteNullIfParamsAreEmpty = true)
		{
			Tag.TagId = ImplicitTag != 0 ? ImplicitTag : (byte)0x30;
			TElASN1SimpleTag STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = 6;
			STag.Content = CloneBuffer(AlgorithmOID);
			if ((AlgorithmParams == null ? 0 : AlgorithmParams.Length) > 0)
			{
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.WriteHeader = false;
				STag.Content = CloneBuffer(AlgorithmParams);
			}
			else if (WriteNullIfParamsAreEmpty)
			{
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = 5;
			}
		}
	}
}
