using SBASN1Tree;
using SBPKCS7;

namespace SBCMSUtils
{
	public partial class __Global
	{
		/// <summary>
		/// Reads a ContentInfo, appending the content to SignedData's content parts (each OCTET STRING
		/// segment as its own part) and giving its type through ContentType.
		/// </summary>
		public static bool ProcessContentInfo(TElASN1ConstrainedTag Tag, TElPKCS7SignedData SignedData, ref byte[] ContentType)
		{
			TElASN1CustomTag Content;
			if (!CheckContentInfo(Tag, ref ContentType, out Content))
				return false;
			return Content == null || CollectContentParts(Content, (Simple, Encoded) =>
			{
				if (Simple != null)
					SignedData.AddContentPart(Simple.DataSource);
				else
					SignedData.AddContentPart(Encoded);
			});
		}

		/// <summary>As for signed data, into AuthenticatedData's content parts.</summary>
		public static bool ProcessContentInfo(TElASN1ConstrainedTag Tag, TElPKCS7AuthenticatedData AuthenticatedData, ref byte[] ContentType)
		{
			TElASN1CustomTag Content;
			if (!CheckContentInfo(Tag, ref ContentType, out Content))
				return false;
			return Content == null || CollectContentParts(Content, (Simple, Encoded) =>
			{
				if (Simple != null)
					AuthenticatedData.AddContentPart(Simple.DataSource);
				else
					AuthenticatedData.AddContentPart(Encoded);
			});
		}
	}
}
