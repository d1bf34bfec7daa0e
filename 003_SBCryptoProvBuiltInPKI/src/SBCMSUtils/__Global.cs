using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBStrUtils;
using SBConstants;
using SBPKCS7;


namespace SBCMSUtils
{
/// <summary>
/// ContentInfo and IssuerAndSerialNumber reading and writing shared by the PKCS#7/CMS units.
/// </summary>
public partial class __Global {
	/// <summary>Error code returned for a malformed IssuerAndSerialNumber / SignerIdentifier.</summary>
	public const int SB_CMS_ERROR_INVALID_ISSUER = 7693;

	/// <summary>The whole encoding of a tag (header included).</summary>
	internal static byte[] EncodeTag(TElASN1CustomTag Tag)
	{
		byte[] Buf = null;
		int Size = 0;
		Tag.SaveToBuffer(ref Buf, ref Size);
		SBUtils.__Global.SetLength(ref Buf, Size);
		Tag.SaveToBuffer(ref Buf, ref Size);
		SBUtils.__Global.SetLength(ref Buf, Size);
		return Buf;
	}

	/// <summary>
	/// Checks ContentInfo ::= SEQUENCE { contentType OBJECT IDENTIFIER, content [0] EXPLICIT ANY OPTIONAL }
	/// and returns the content element (null when absent) through Content.
	/// </summary>
	internal static bool CheckContentInfo(TElASN1ConstrainedTag Tag, ref byte[] ContentType, out TElASN1CustomTag Content)
	{
		Content = null;
		if (Tag == null || !Tag.IsConstrained || Tag.TagId != 0x30 || Tag.Count < 1 || Tag.Count > 2 || !Tag.GetField(0).CheckType(6, false))
			return false;
		ContentType = (Tag.GetField(0) as TElASN1SimpleTag).Content;
		if (Tag.Count == 2)
		{
			if (!Tag.GetField(1).CheckType(0xa0, true) || (Tag.GetField(1) as TElASN1ConstrainedTag).Count != 1)
				return false;
			Content = (Tag.GetField(1) as TElASN1ConstrainedTag).GetField(0);
		}
		return true;
	}

	/// <summary>
	/// Calls AddPart for each piece of the content: the segments of an OCTET STRING (primitive or
	/// constructed), or the whole encoding of any other element.
	/// </summary>
	internal static bool CollectContentParts(TElASN1CustomTag Content, System.Action<TElASN1SimpleTag, byte[]> AddPart)
	{
		if (Content.CheckType(4, false))
			AddPart(Content as TElASN1SimpleTag, null);
		else if (Content.CheckType(0x24, true))
		{
			TElASN1ConstrainedTag Octets = Content as TElASN1ConstrainedTag;
			for (int i = 0; i < Octets.Count; i++)
				if (!(Octets.GetField(i).CheckType(4, false) || Octets.GetField(i).CheckType(0x24, true)) || !CollectContentParts(Octets.GetField(i), AddPart))
					return false;
		}
		else
			AddPart(null, EncodeTag(Content));
		return true;
	}

	/// <summary>
	/// Reads a ContentInfo into Buffer in two passes: when Size is smaller than the content, Size
	/// gets the length needed and the result is false; otherwise the content is copied, Size gets
	/// its length and the result is true. ContentType gets the content type OID in both passes.
	/// </summary>
	public static bool ProcessContentInfo(TElASN1ConstrainedTag Tag, ref byte[] Buffer, ref int Size, ref byte[] ContentType)
	{
		TElASN1CustomTag Content;
		if (!CheckContentInfo(Tag, ref ContentType, out Content))
			return false;
		byte[] Data = SBUtils.__Global.EmptyBuffer();
		if (Content != null)
		{
			System.IO.MemoryStream Parts = new System.IO.MemoryStream();
			if (!CollectContentParts(Content, (Simple, Encoded) =>
			{
				byte[] Part = Simple != null ? Simple.Content : Encoded;
				Parts.Write(Part, 0, Part.Length);
			}))
				return false;
			Data = Parts.ToArray();
		}
		if (Size < Data.Length)
		{
			Size = Data.Length;
			return false;
		}
		SBUtils.__Global.Move(Data, 0, Buffer, 0, Data.Length);
		Size = Data.Length;
		return true;
	}

	/// <summary>
	/// Reads IssuerAndSerialNumber ::= SEQUENCE { issuer Name, serialNumber INTEGER }, or the
	/// subjectKeyIdentifier [0] IMPLICIT OCTET STRING form of a CMS SignerIdentifier, into Issuer.
	/// Returns 0 on success.
	/// </summary>
	public static int ProcessIssuerAndSerialNumber(TElASN1CustomTag Tag, TElPKCS7Issuer Issuer)
	{
		if (Tag.CheckType(0x80, false))
		{
			Issuer.IssuerType = TSBPKCS7IssuerType.itSubjectKeyIdentifier;
			Issuer.SubjectKeyIdentifier = (Tag as TElASN1SimpleTag).Content;
			return 0;
		}
		if (!Tag.CheckType(0x30, true))
			return SB_CMS_ERROR_INVALID_ISSUER;
		TElASN1ConstrainedTag Seq = Tag as TElASN1ConstrainedTag;
		if (Seq.Count != 2 || !Seq.GetField(0).CheckType(0x30, true) || !Seq.GetField(1).CheckType(2, false))
			return SB_CMS_ERROR_INVALID_ISSUER;
		if (!Issuer.Issuer.LoadFromTag(Seq.GetField(0) as TElASN1ConstrainedTag))
			return SB_CMS_ERROR_INVALID_ISSUER;
		Issuer.SerialNumber = (Seq.GetField(1) as TElASN1SimpleTag).Content;
		Issuer.IssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
		return 0;
	}

	/// <summary>
	/// Writes Issuer into Tag as IssuerAndSerialNumber, or as a [0] subjectKeyIdentifier when its
	/// IssuerType says so.
	/// </summary>
	public static void SaveIssuerAndSerialNumber(TElASN1ConstrainedTag Tag, TElPKCS7Issuer Issuer)
	{
		TElASN1SimpleTag STag;
		if (Issuer.IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier)
		{
			// A constructed tag cannot become primitive: the [0] OCTET STRING is written as the raw
			// content of a header-less field inside a header-less Tag.
			Tag.WriteHeader = false;
			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = 0x80;
			STag.Content = SBUtils.__Global.CloneBuffer(Issuer.SubjectKeyIdentifier);
			return;
		}
		Tag.TagId = 0x30;
		Issuer.Issuer.SaveToTag(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag);
		STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
		STag.TagId = 2;
		STag.Content = SBUtils.__Global.CloneBuffer(Issuer.SerialNumber);
	}
}

	public class Unit : __Global
	{
	}
}
