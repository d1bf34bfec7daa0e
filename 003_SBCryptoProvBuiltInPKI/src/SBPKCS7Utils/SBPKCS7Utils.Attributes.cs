using SBASN1Tree;

namespace SBPKCS7Utils
{
	public partial class __Global
	{
		/// <summary>Error code returned for a malformed attribute set.</summary>
		public const int SB_PKCS7_ERROR_INVALID_ATTRIBUTES = 7701;

		/// <summary>
		/// Reads a SET OF Attribute (any constructed tag, so [0]/[1] implicit sets too), where
		/// Attribute ::= SEQUENCE { attrType OBJECT IDENTIFIER, attrValues SET OF ANY }, appending each
		/// attribute to Attributes: its OID, its whole SEQUENCE encoding and each value's encoding,
		/// the counterpart of SaveAttributes. Returns 0 on success.
		/// </summary>
		public static int ProcessAttributes(TElASN1CustomTag Tag, TElPKCS7Attributes Attributes)
		{
			if (!Tag.IsConstrained)
				return SB_PKCS7_ERROR_INVALID_ATTRIBUTES;
			TElASN1ConstrainedTag SetTag = Tag as TElASN1ConstrainedTag;
			for (int i = 0; i < SetTag.Count; i++)
			{
				TElASN1ConstrainedTag AttrTag = SetTag.GetField(i) as TElASN1ConstrainedTag;
				if (!SetTag.GetField(i).CheckType(0x30, true) || AttrTag.Count != 2 || !AttrTag.GetField(0).CheckType(6, false) || !AttrTag.GetField(1).CheckType(0x31, true))
					return SB_PKCS7_ERROR_INVALID_ATTRIBUTES;
				int Index = Attributes.Count;
				Attributes.Count = Index + 1;
				Attributes[Index] = (AttrTag.GetField(0) as TElASN1SimpleTag).Content;
				Attributes.set_RawAttributeSequences(Index, SBCMSUtils.__Global.EncodeTag(AttrTag));
				TElASN1ConstrainedTag Values = AttrTag.GetField(1) as TElASN1ConstrainedTag;
				for (int j = 0; j < Values.Count; j++)
					Attributes.get_Values(Index).Add(SBCMSUtils.__Global.EncodeTag(Values.GetField(j)));
			}
			return 0;
		}
	}
}
