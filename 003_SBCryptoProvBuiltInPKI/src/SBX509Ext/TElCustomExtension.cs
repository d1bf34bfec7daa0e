/*
 * Holds the extension OIDs, helpers that turn IP addresses into octets and back, the base
 * extension class, the GeneralName types and several concrete extensions. The base class keeps the
 * OID, the critical flag and the raw DER value, and writes them out in SaveToTag. A subclass
 * parses in SetValue: it stores the raw copy through the base first, then ExtHelper.LoadSingle
 * reads exactly one ASN.1 element, and a wrong tag throws EElCertificateError. Every subclass
 * except TElNetscapeString fixes its OID by overriding GetOID and ignoring SetOID.
 */
using System;
using SBUtils;
using SBASN1Tree;
using SBRDN;

namespace SBX509Ext
{
	/// <summary>
	/// Unit functions and the OIDs of the certificate extensions (the attribute OIDs of names are
	/// those of SBConstants, reached through this class).
	/// </summary>
	public class __Global : SBConstants.__Global
	{
		/// <summary>
		/// OIDs are kept as content octets only, without the tag and length, which is the form
		/// SaveToTag puts into the content of the OID tag.
		/// </summary>
		public static readonly byte[] SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES = new byte[] { 0x55, 0x1D, 0x09 }; // 2.5.29.9
		public static readonly byte[] SB_CERT_OID_SUBJECT_KEY_IDENTIFIER = new byte[] { 0x55, 0x1D, 0x0E }; // 2.5.29.14
		public static readonly byte[] SB_CERT_OID_KEY_USAGE = new byte[] { 0x55, 0x1D, 0x0F }; // 2.5.29.15
		public static readonly byte[] SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD = new byte[] { 0x55, 0x1D, 0x10 }; // 2.5.29.16
		public static readonly byte[] SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME = new byte[] { 0x55, 0x1D, 0x11 }; // 2.5.29.17
		public static readonly byte[] SB_CERT_OID_ISSUER_ALTERNATIVE_NAME = new byte[] { 0x55, 0x1D, 0x12 }; // 2.5.29.18
		public static readonly byte[] SB_CERT_OID_BASIC_CONSTRAINTS = new byte[] { 0x55, 0x1D, 0x13 }; // 2.5.29.19
		public static readonly byte[] SB_CERT_OID_NAME_CONSTRAINTS = new byte[] { 0x55, 0x1D, 0x1E }; // 2.5.29.30
		public static readonly byte[] SB_CERT_OID_CRL_DISTRIBUTION_POINTS = new byte[] { 0x55, 0x1D, 0x1F }; // 2.5.29.31
		public static readonly byte[] SB_CERT_OID_CERTIFICATE_POLICIES = new byte[] { 0x55, 0x1D, 0x20 }; // 2.5.29.32
		public static readonly byte[] SB_CERT_OID_POLICY_MAPPINGS = new byte[] { 0x55, 0x1D, 0x21 }; // 2.5.29.33
		public static readonly byte[] SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER = new byte[] { 0x55, 0x1D, 0x23 }; // 2.5.29.35
		public static readonly byte[] SB_CERT_OID_POLICY_CONSTRAINTS = new byte[] { 0x55, 0x1D, 0x24 }; // 2.5.29.36
		public static readonly byte[] SB_CERT_OID_EXTENDED_KEY_USAGE = new byte[] { 0x55, 0x1D, 0x25 }; // 2.5.29.37
		public static readonly byte[] SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS = new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x01, 0x01 }; // 1.3.6.1.5.5.7.1.1
		public static readonly byte[] SB_CERT_OID_NETSCAPE_CERT_TYPE = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x01 }; // 2.16.840.1.113730.1.1
		public static readonly byte[] SB_CERT_OID_NETSCAPE_BASE_URL = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x02 };
		public static readonly byte[] SB_CERT_OID_NETSCAPE_REVOKE_URL = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x03 };
		public static readonly byte[] SB_CERT_OID_NETSCAPE_CA_REVOKE_URL = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x04 };
		public static readonly byte[] SB_CERT_OID_NETSCAPE_RENEWAL_URL = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x07 };
		public static readonly byte[] SB_CERT_OID_NETSCAPE_CA_POLICY = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x08 };
		public static readonly byte[] SB_CERT_OID_NETSCAPE_SERVER_NAME = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x0C };
		public static readonly byte[] SB_CERT_OID_NETSCAPE_COMMENT = new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x0D };
		/// <summary>
		/// These aliases give the OIDs inherited from SBConstants.__Global the names the extension
		/// code uses.
		/// </summary>
		public static readonly byte[] SB_CERT_OID_QUALIFIER_CPS = SB_OID_QT_CPS;
		public static readonly byte[] SB_CERT_EKU_SERVER_AUTH = SB_OID_SERVER_AUTH;
		public static readonly byte[] SB_CERT_EKU_CLIENT_AUTH = SB_OID_CLIENT_AUTH;
		public static readonly byte[] SB_CERT_EKU_CODE_SIGNING = SB_OID_CODE_SIGNING;
		public static readonly byte[] SB_CERT_EKU_EMAIL_PROTECTION = SB_OID_EMAIL_PROT;
		public static readonly byte[] SB_CERT_EKU_TIME_STAMPING = SB_OID_TIME_STAMPING;
		public static readonly byte[] SB_CERT_EKU_OCSP_SIGNING = SB_OID_OCSP_SIGNING;
		public static readonly byte[] SB_CERT_OID_QUALIFIER_UNOTICE = SB_OID_QT_UNOTICE;

		/// <summary>The octets of a dotted IPv4 or an IPv6 address; empty when it is neither.</summary>
		public static byte[] IPAddressToOctets(string IPAddrStr)
		{
			System.Net.IPAddress Addr;
			if (IPAddrStr == null || !System.Net.IPAddress.TryParse(IPAddrStr.Trim(), out Addr))
				return SBUtils.__Global.EmptyArray();
			return Addr.GetAddressBytes();
		}

		internal static string OctetsToIPAddress(byte[] Octets)
		{
			int Len = Octets == null ? 0 : Octets.Length;
			// Only 4- or 16-byte content becomes text. Any other length, or a null array, gives an
			// empty string, so a malformed iPAddress name reads as empty instead of raising.
			if (Len != 4 && Len != 16)
				return "";
			// The address family follows from the array length, so 16 octets print in IPv6
			// notation.
			return new System.Net.IPAddress(Octets).ToString();
		}
	}

	/// <summary>
	/// An extension of a certificate or a CRL: OID, criticality and the DER value. Subclasses
	/// override GetOID/SetOID and GetValue/SetValue to parse and build their value.
	/// </summary>
	public class TElCustomExtension : TSBDisposableBase
	{
		protected internal bool FCritical;
		protected internal byte[] FOID;
		protected internal byte[] FValue;

		/// <summary>
		/// FOID and FValue start as empty arrays, so the base getters never hand out null for a new
		/// extension.
		/// </summary>
		public TElCustomExtension() : base()
		{
			FOID = SBUtils.__Global.EmptyArray();
			FValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// The base only drops the value. Subclasses override Clear to reset their parsed fields,
		/// and some of them call it in SetValue before parsing.
		/// </summary>
		protected internal virtual void Clear()
		{
			FValue = SBUtils.__Global.EmptyArray();
		}

		protected internal virtual byte[] GetOID() { return FOID; }

		protected internal virtual void SetOID(byte[] Value) { FOID = SBUtils.__Global.CloneArray(Value); }

		protected internal virtual byte[] GetValue() { return FValue; }

		protected internal virtual void SetValue(byte[] Value) { FValue = SBUtils.__Global.CloneArray(Value); }

		/// <summary>
		/// The same exception type that a certificate load raises, so one handler can catch both.
		/// </summary>
		protected internal void RaiseInvalidExtensionError()
		{
			throw new EElCertificateError("Invalid extension");
		}

		/// <summary>Writes the Extension SEQUENCE: OID, critical (only when set) and the value as an OCTET STRING.</summary>
		public virtual void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			// Tag 48 is the universal SEQUENCE. Its fields follow in order: OID (tag 6), an
			// optional BOOLEAN (tag 1), then the value as an OCTET STRING (tag 4).
			Tag.TagId = 48;
			TElASN1SimpleTag STag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			STag.TagId = 6;
			STag.Content = OID;
			// DER leaves out a BOOLEAN that equals its default FALSE. So the field is added only
			// for a critical extension, holding the single octet FF for TRUE.
			if (Critical)
			{
				STag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				STag.TagId = 1;
				STag.Content = new byte[] { 0xFF };
			}
			STag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			STag.TagId = 4;
			// Value goes through the virtual GetValue, so a subclass that builds its own encoding
			// has that encoding wrapped here.
			STag.Content = Value;
		}

		public bool Critical { get { return FCritical; } set { FCritical = value; } }

		/// <summary>
		/// OID and Value go through the virtual accessors, which lets subclasses report a fixed OID
		/// and parse or build the value.
		/// </summary>
		public byte[] OID { get { return GetOID(); } set { SetOID(value); } }

		public byte[] Value { get { return GetValue(); } set { SetValue(value); } }
	}

	internal static class ExtHelper
	{
		/// <summary>
		/// Requires the buffer to parse into exactly one element. An empty buffer, an unreadable
		/// buffer or several elements raise the extension error through Ext.
		/// </summary>
		internal static TElASN1CustomTag LoadSingle(byte[] Value, TElCustomExtension Ext)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			if (!Tag.LoadFromBuffer(Value) || Tag.Count != 1)
				Ext.RaiseInvalidExtensionError();
			return Tag.GetField(0);
		}
	}

	/// <summary>One GeneralName (RFC 5280 4.2.1.6) of the kinds TSBGeneralName names.</summary>
	public class TElGeneralName : TSBDisposableBase
	{
		/// <summary>
		/// FNameType says which field below is meaningful. gnUnknown together with a non-empty FRaw
		/// means a primitive tag that has no field of its own.
		/// </summary>
		protected internal TSBGeneralName FNameType = TSBGeneralName.gnUnknown;
		protected internal string FRFC822Name = "";
		protected internal string FDNSName = "";
		protected internal string FUniformResourceIdentifier = "";
		protected internal string FIpAddress = "";
		protected internal TElRelativeDistinguishedName FDirectoryName = new TElRelativeDistinguishedName();
		protected internal byte[] FRaw = SBUtils.__Global.EmptyArray();

		public TSBGeneralName NameType { get { return FNameType; } set { FNameType = value; } }
		/// <summary>
		/// Each setter also switches NameType to its kind, so the last field set is the one that
		/// Equals and SaveToTag use.
		/// </summary>
		public string RFC822Name { get { return FRFC822Name; } set { FRFC822Name = value; FNameType = TSBGeneralName.gnRFC822Name; } }
		public string DNSName { get { return FDNSName; } set { FDNSName = value; FNameType = TSBGeneralName.gnDNSName; } }
		public string UniformResourceIdentifier { get { return FUniformResourceIdentifier; } set { FUniformResourceIdentifier = value; FNameType = TSBGeneralName.gnUniformResourceIdentifier; } }
		public string IpAddress { get { return FIpAddress; } set { FIpAddress = value; FNameType = TSBGeneralName.gnIPAddress; } }
		public TElRelativeDistinguishedName DirectoryName { get { return FDirectoryName; } }

		/// <summary>True while no name has been set or read.</summary>
		public bool IsEmpty { get { return FNameType == TSBGeneralName.gnUnknown && (FRaw == null || FRaw.Length == 0); } }

		/// <summary>
		/// Frees the owned directory name and sets the field to null, so Assign and LoadFromTag
		/// cannot be used on this object afterwards.
		/// </summary>
		public override void Destroy()
		{
			object o = FDirectoryName;
			SBUtils.__Global.FreeAndNil(ref o);
			FDirectoryName = null;
			base.Destroy();
		}

		/// <summary>
		/// The directory name is filled in place through Assign, so each object keeps its own RDN
		/// instance.
		/// </summary>
		public void Assign(TElGeneralName Source)
		{
			FNameType = Source.FNameType;
			FRFC822Name = Source.FRFC822Name;
			FDNSName = Source.FDNSName;
			FUniformResourceIdentifier = Source.FUniformResourceIdentifier;
			FIpAddress = Source.FIpAddress;
			FDirectoryName.Assign(Source.FDirectoryName);
			FRaw = SBUtils.__Global.CloneArray(Source.FRaw);
		}

		public bool Equals(TElGeneralName Other)
		{
			// Names of different kinds never compare equal, even when their text matches.
			if (Other == null || Other.FNameType != FNameType)
				return false;
			switch (FNameType)
			{
				// Email and DNS names compare without regard to case. URIs must match exactly.
				case TSBGeneralName.gnRFC822Name: return string.Equals(FRFC822Name, Other.FRFC822Name, StringComparison.OrdinalIgnoreCase);
				case TSBGeneralName.gnDNSName: return string.Equals(FDNSName, Other.FDNSName, StringComparison.OrdinalIgnoreCase);
				case TSBGeneralName.gnUniformResourceIdentifier: return FUniformResourceIdentifier == Other.FUniformResourceIdentifier;
				// IP addresses compare by octets, so "::1" and "0:0:0:0:0:0:0:1" match because
				// both parse to the same 16 octets.
				case TSBGeneralName.gnIPAddress: return SBUtils.__Global.CompareContent(__Global.IPAddressToOctets(FIpAddress), __Global.IPAddressToOctets(Other.FIpAddress));
				case TSBGeneralName.gnDirectoryName: return SBRDN.__Global.CompareRDN(FDirectoryName, Other.FDirectoryName);
				// gnUnknown names compare by the raw content kept when they were read.
				default: return SBUtils.__Global.CompareContent(FRaw, Other.FRaw);
			}
		}

		/// <summary>Reads a GeneralName from its context-specific tag ([1] rfc822, [2] dNS, [4] directory, [6] URI, [7] IP).</summary>
		public bool LoadFromTag(TElASN1CustomTag Tag)
		{
			// The low five bits of the identifier octet give the tag number. Example: 0x82 has
			// class bits 0x80 and number 2, a DNS name.
			int Num = Tag.TagId & 0x1F;
			// Reset first so that a reused object does not keep raw bytes from an earlier name.
			FRaw = SBUtils.__Global.EmptyArray();
			// Only the context-specific class (top bits 10) is a GeneralName choice. Any other
			// class fails.
			if ((Tag.TagId & 0xC0) != 0x80)
				return false;
			// directoryName [4] is explicitly tagged, so it must wrap exactly one constructed
			// SEQUENCE, and that SEQUENCE is read as the RDN.
			if (Num == 4 && Tag.IsConstrained)
			{
				TElASN1ConstrainedTag C = (TElASN1ConstrainedTag)Tag;
				if (C.Count != 1 || !C.GetField(0).CheckType(48, true))
					return false;
				FNameType = TSBGeneralName.gnDirectoryName;
				return FDirectoryName.LoadFromTag((TElASN1ConstrainedTag)C.GetField(0));
			}
			// Other constructed choices, such as otherName [0] or ediPartyName [5], are accepted
			// but kept as gnUnknown with no data.
			if (Tag.IsConstrained)
			{
				FNameType = TSBGeneralName.gnUnknown;
				return true;
			}
			byte[] Content = ((TElASN1SimpleTag)Tag).Content;
			// The text form is made before the kind is known. The IP case ignores it and converts
			// the raw octets instead.
			string S = SBUtils.__Global.StringOfBytes(Content);
			switch (Num)
			{
				case 1: FNameType = TSBGeneralName.gnRFC822Name; FRFC822Name = S; break;
				case 2: FNameType = TSBGeneralName.gnDNSName; FDNSName = S; break;
				case 6: FNameType = TSBGeneralName.gnUniformResourceIdentifier; FUniformResourceIdentifier = S; break;
				case 7: FNameType = TSBGeneralName.gnIPAddress; FIpAddress = __Global.OctetsToIPAddress(Content); break;
				// Unrecognised primitive tags keep their content in FRaw so that Equals can still
				// compare them. SaveToTag does not write them back.
				default: FNameType = TSBGeneralName.gnUnknown; FRaw = SBUtils.__Global.CloneArray(Content); break;
			}
			return true;
		}

		/// <summary>Writes the name into Tag: its context-specific tag and content.</summary>
		public bool SaveToTag(TElASN1CustomTag Tag)
		{
			// A directory name is written as [4] wrapping the RDN SEQUENCE. Into a constructed Tag
			// it is added as a child; into a simple Tag its encoding becomes the content.
			if (FNameType == TSBGeneralName.gnDirectoryName)
			{
				TElASN1ConstrainedTag Seq = new TElASN1ConstrainedTag();
				FDirectoryName.SaveToTag(Seq);
				if (Tag is TElASN1ConstrainedTag)
				{
					TElASN1ConstrainedTag C = (TElASN1ConstrainedTag)Tag;
					C.TagId = 0xA4;
					C.FList.Add(Seq);
				}
				else
				{
					// Two passes: the first SaveToBuffer call reports the size needed in Size,
					// SetLength allocates it, and the second call fills the buffer.
					int Size = 0;
					byte[] Buf = null;
					Seq.SaveToBuffer(ref Buf, ref Size);
					SBUtils.__Global.SetLength(ref Buf, Size);
					Seq.SaveToBuffer(ref Buf, ref Size);
					Tag.TagId = 0xA4;
					((TElASN1SimpleTag)Tag).Content = Buf;
				}
				return true;
			}
			// Every other kind is primitive, so a constructed Tag cannot hold it and the call
			// returns false.
			if (!(Tag is TElASN1SimpleTag))
				return false;
			TElASN1SimpleTag S = (TElASN1SimpleTag)Tag;
			switch (FNameType)
			{
				// Context-specific primitive tags: 0x81 rfc822Name, 0x82 dNSName, 0x86 URI, 0x87
				// iPAddress.
				case TSBGeneralName.gnRFC822Name: S.TagId = 0x81; S.Content = SBUtils.__Global.BytesOfString(FRFC822Name); break;
				case TSBGeneralName.gnDNSName: S.TagId = 0x82; S.Content = SBUtils.__Global.BytesOfString(FDNSName); break;
				case TSBGeneralName.gnUniformResourceIdentifier: S.TagId = 0x86; S.Content = SBUtils.__Global.BytesOfString(FUniformResourceIdentifier); break;
				// An IP string that does not parse is written as empty content rather than
				// failing.
				case TSBGeneralName.gnIPAddress: S.TagId = 0x87; S.Content = __Global.IPAddressToOctets(FIpAddress); break;
				// gnUnknown names, including ones read into FRaw, are not written, and the call
				// returns false.
				default: return false;
			}
			return true;
		}
	}

	/// <summary>A GeneralNames SEQUENCE.</summary>
	public class TElGeneralNames : TSBDisposableBase
	{
		/// <summary>
		/// The list owns its TElGeneralName objects, and Remove and Clear free them.
		/// </summary>
		protected internal ArrayList FNames = new ArrayList();

		public int Count { get { return FNames.Count; } }

		/// <summary>
		/// Both accessors cast the ArrayList item and throw ArgumentOutOfRangeException for an
		/// index outside 0..Count-1.
		/// </summary>
		public TElGeneralName this[int Index] { get { return (TElGeneralName)FNames[Index]; } }

		public TElGeneralName get_Names(int Index) { return (TElGeneralName)FNames[Index]; }

		/// <summary>
		/// Appends an empty name and returns its index; the caller fills it through get_Names.
		/// </summary>
		public int Add()
		{
			return FNames.Add(new TElGeneralName());
		}

		public void Remove(int Index)
		{
			// The item is taken out of the list before it is freed, so the list never holds a
			// freed object.
			object o = FNames[Index];
			FNames.RemoveAt(Index);
			SBUtils.__Global.FreeAndNil(ref o);
		}

		public void Clear()
		{
			// Removing from the end keeps the remaining indices from shifting while the loop runs.
			while (FNames.Count > 0)
				Remove(FNames.Count - 1);
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public bool Equals(TElGeneralNames Other)
		{
			// The comparison depends on order: the same names in a different order compare
			// unequal.
			if (Other == null || Other.Count != Count)
				return false;
			for (int i = 0; i < Count; i++)
				if (!get_Names(i).Equals(Other.get_Names(i)))
					return false;
			return true;
		}

		/// <summary>
		/// Returns true at the first pair that matches by TElGeneralName.Equals. An empty list on
		/// either side gives false.
		/// </summary>
		public bool HasCommon(TElGeneralNames Other)
		{
			for (int i = 0; i < Count; i++)
				for (int j = 0; j < Other.Count; j++)
					if (get_Names(i).Equals(Other.get_Names(j)))
						return true;
			return false;
		}

		/// <summary>
		/// Returns the first index at or after StartIndex whose kind matches, or -1. Passing the
		/// previous result plus one walks through every match.
		/// </summary>
		public int FindNameByType(TSBGeneralName NameType, int StartIndex = 0)
		{
			for (int i = StartIndex; i < Count; i++)
				if (get_Names(i).NameType == NameType)
					return i;
			return -1;
		}

		/// <summary>Reads the names of a SEQUENCE (or of an implicitly tagged one when AllowOtherTag is set).</summary>
		public bool LoadFromTag(TElASN1ConstrainedTag Tag, bool AllowOtherTag = false)
		{
			// Cleared first, so after a failure the list holds the names read before it plus the
			// entry that failed.
			Clear();
			// AllowOtherTag lets an implicitly tagged GeneralNames, such as authorityCertIssuer
			// [1], go through the same loop.
			if (!AllowOtherTag && Tag.TagId != 48)
				return false;
			for (int i = 0; i < Tag.Count; i++)
			{
				TElGeneralName N = get_Names(Add());
				if (!N.LoadFromTag(Tag.GetField(i)))
					return false;
			}
			return true;
		}

		public bool SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			for (int i = 0; i < Count; i++)
			{
				TSBGeneralName T = get_Names(i).NameType;
				// A field is added for every name and removed again when the name cannot be
				// written. Such names are dropped while the result stays true.
				TElASN1CustomTag F = Tag.GetField(Tag.AddField(false));
				if (!get_Names(i).SaveToTag(F))
					Tag.RemoveField(Tag.Count - 1);
			}
			return true;
		}
	}

	/// <summary>
	/// Organization and notice numbers of a notice reference, plus explicit text.
	/// </summary>
	public class TElUserNotice : TSBDisposableBase
	{
		protected internal string FOrganization = "";
		protected internal int[] FNoticeNumbers;
		protected internal string FExplicitText = "";

		public string Organization { get { return FOrganization; } set { FOrganization = value; } }
		public int[] NoticeNumbers { get { return FNoticeNumbers; } set { FNoticeNumbers = value; } }
		public int this[int Index] { get { return FNoticeNumbers[Index]; } }
		/// <summary>
		/// A null NoticeNumbers array counts as zero numbers.
		/// </summary>
		public int NoticeNumbersCount { get { return FNoticeNumbers == null ? 0 : FNoticeNumbers.Length; } }
		public string ExplicitText { get { return FExplicitText; } set { FExplicitText = value; } }
	}

	/// <summary>
	/// One policy entry: its OID, a CPS URI and a user notice.
	/// </summary>
	public class TElSinglePolicyInformation : TSBDisposableBase
	{
		protected internal byte[] FPolicyIdentifier = SBUtils.__Global.EmptyArray();
		protected internal string FCPSURI = "";
		protected internal TElUserNotice FUserNotice = new TElUserNotice();

		public byte[] PolicyIdentifier { get { return FPolicyIdentifier; } set { FPolicyIdentifier = SBUtils.__Global.CloneArray(value); } }
		public string CPSURI { get { return FCPSURI; } set { FCPSURI = value; } }
		public TElUserNotice UserNotice { get { return FUserNotice; } }

		/// <summary>
		/// Frees the owned UserNotice and sets the field to null.
		/// </summary>
		public override void Destroy()
		{
			object o = FUserNotice;
			SBUtils.__Global.FreeAndNil(ref o);
			FUserNotice = null;
			base.Destroy();
		}
	}

	public class TElSubjectKeyIdentifierExtension : TElCustomExtension
	{
		protected internal byte[] FKeyIdentifier = SBUtils.__Global.EmptyArray();
		public byte[] KeyIdentifier { get { return FKeyIdentifier; } set { FKeyIdentifier = SBUtils.__Global.CloneArray(value); } }
		protected internal override void Clear() { FKeyIdentifier = SBUtils.__Global.EmptyArray(); }
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_SUBJECT_KEY_IDENTIFIER; }
		protected internal override void SetOID(byte[] Value) { }
		/// <summary>
		/// The value must be a single primitive OCTET STRING (tag 4) whose content is the
		/// identifier. GetValue rebuilds the encoding from KeyIdentifier instead of returning the
		/// stored raw copy.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			TElASN1CustomTag T = ExtHelper.LoadSingle(Value, this);
			if (!T.CheckType(4, false))
				RaiseInvalidExtensionError();
			FKeyIdentifier = ((TElASN1SimpleTag)T).Content;
		}
		protected internal override byte[] GetValue() { return SBASN1.__Global.WriteOctetString(FKeyIdentifier); }
	}

	/// <summary>
	/// GetValue is not overridden, so Value returns the encoding last passed to SetValue.
	/// </summary>
	public class TElAuthorityKeyIdentifierExtension : TElCustomExtension
	{
		protected internal byte[] FKeyIdentifier = SBUtils.__Global.EmptyArray();
		protected internal TElGeneralNames FAuthorityCertIssuer = new TElGeneralNames();
		protected internal byte[] FAuthorityCertSerial = SBUtils.__Global.EmptyArray();
		public byte[] KeyIdentifier { get { return FKeyIdentifier; } set { FKeyIdentifier = SBUtils.__Global.CloneArray(value); } }
		public TElGeneralNames AuthorityCertIssuer { get { return FAuthorityCertIssuer; } }
		public byte[] AuthorityCertSerial { get { return FAuthorityCertSerial; } set { FAuthorityCertSerial = SBUtils.__Global.CloneArray(value); } }
		protected internal override void Clear()
		{
			FKeyIdentifier = SBUtils.__Global.EmptyArray();
			FAuthorityCertSerial = SBUtils.__Global.EmptyArray();
			FAuthorityCertIssuer.Clear();
		}
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER; }
		protected internal override void SetOID(byte[] Value) { }
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			// Clear runs after the raw copy is stored, so a field missing from this value does not
			// keep data from an earlier one.
			Clear();
			TElASN1CustomTag T = ExtHelper.LoadSingle(Value, this);
			if (!T.CheckType(48, true))
				RaiseInvalidExtensionError();
			TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)T;
			int I = 0;
			if (I < Seq.Count && Seq.GetField(I).CheckType(0x80, false))
				FKeyIdentifier = ((TElASN1SimpleTag)Seq.GetField(I++)).Content;
			if (I < Seq.Count && Seq.GetField(I).CheckType(0xA1, true))
				FAuthorityCertIssuer.LoadFromTag((TElASN1ConstrainedTag)Seq.GetField(I++), true);
			if (I < Seq.Count && Seq.GetField(I).CheckType(0x82, false))
				FAuthorityCertSerial = ((TElASN1SimpleTag)Seq.GetField(I)).Content;
		}
	}

	public class TElKeyUsageExtension : TElCustomExtension
	{
		/// <summary>
		/// GetValue is not overridden, so Value returns the encoding last set, not one built from
		/// these flags.
		/// </summary>
		public bool DigitalSignature, NonRepudiation, KeyEncipherment, DataEncipherment, KeyAgreement, KeyCertSign, CRLSign, EncipherOnly, DecipherOnly;
		protected internal override void Clear()
		{
			DigitalSignature = NonRepudiation = KeyEncipherment = DataEncipherment = KeyAgreement = KeyCertSign = CRLSign = EncipherOnly = DecipherOnly = false;
		}
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_KEY_USAGE; }
		protected internal override void SetOID(byte[] Value) { }
		/// <summary>The BIT STRING: its first octet counts the unused bits, bit 0 of the usage is the top bit of the next.</summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			Clear();
			TElASN1CustomTag T = ExtHelper.LoadSingle(Value, this);
			if (!T.CheckType(3, false))
				RaiseInvalidExtensionError();
			byte[] C = ((TElASN1SimpleTag)T).Content;
			int Len = C == null ? 0 : C.Length;
			// Octets that are missing read as zero, so a short BIT STRING leaves the later usages
			// false. Example: content 05 A0 gives B1 = 0xA0, which sets DigitalSignature and
			// KeyEncipherment.
			byte B1 = Len > 1 ? C[1] : (byte)0;
			byte B2 = Len > 2 ? C[2] : (byte)0;
			DigitalSignature = (B1 & 0x80) != 0;
			NonRepudiation = (B1 & 0x40) != 0;
			KeyEncipherment = (B1 & 0x20) != 0;
			DataEncipherment = (B1 & 0x10) != 0;
			KeyAgreement = (B1 & 0x08) != 0;
			KeyCertSign = (B1 & 0x04) != 0;
			CRLSign = (B1 & 0x02) != 0;
			EncipherOnly = (B1 & 0x01) != 0;
			// decipherOnly is usage bit 8, the top bit of the second usage octet.
			DecipherOnly = (B2 & 0x80) != 0;
		}
	}

	public class TElPrivateKeyUsagePeriodExtension : TElCustomExtension
	{
		public DateTime NotBefore, NotAfter;
		/// <summary>
		/// The default DateTime marks a bound that the value did not carry.
		/// </summary>
		protected internal override void Clear() { NotBefore = NotAfter = default(DateTime); }
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD; }
		protected internal override void SetOID(byte[] Value) { }
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			Clear();
			TElASN1CustomTag T = ExtHelper.LoadSingle(Value, this);
			if (!T.CheckType(48, true))
				RaiseInvalidExtensionError();
			TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)T;
			// [0] notBefore and [1] notAfter are implicitly tagged, so their content is
			// GeneralizedTime text. Fields with other tags are skipped, and a bound that is absent
			// stays default.
			for (int i = 0; i < Seq.Count; i++)
			{
				if (Seq.GetField(i).CheckType(0x80, false))
					NotBefore = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Seq.GetField(i)).Content));
				else if (Seq.GetField(i).CheckType(0x81, false))
					NotAfter = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Seq.GetField(i)).Content));
			}
		}
	}

	public class TElNetscapeCertTypeExtension : TElCustomExtension
	{
		protected internal int FCertType;
		/// <summary>Flags as the writer packs them: 1 SSL client, 2 SSL server, 4 S/MIME, 8 object signing, 16 SSL CA, 32 S/MIME CA, 64 object signing CA.</summary>
		public int CertType { get { return FCertType; } set { FCertType = value; } }
		protected internal override void Clear() { FCertType = 0; }
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_NETSCAPE_CERT_TYPE; }
		protected internal override void SetOID(byte[] Value) { }
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			FCertType = 0;
			TElASN1CustomTag T = ExtHelper.LoadSingle(Value, this);
			if (!T.CheckType(3, false))
				RaiseInvalidExtensionError();
			byte[] C = ((TElASN1SimpleTag)T).Content;
			// Only the first octet after the unused-bits count is read. A missing octet gives no
			// flags.
			byte B = (C != null && C.Length > 1) ? C[1] : (byte)0;
			// Bit i of this table sets flag 1 shl i, and 0x08 has no flag. Example: B = 0x84
			// matches entries 0 and 4, giving 1 and 16, SSL client and SSL CA.
			byte[] Bits = { 0x80, 0x40, 0x20, 0x10, 0x04, 0x02, 0x01 };
			for (int i = 0; i < Bits.Length; i++)
				if ((B & Bits[i]) != 0)
					FCertType |= 1 << i;
		}
	}

	/// <summary>A Netscape extension holding one IA5String.</summary>
	public class TElNetscapeString : TElCustomExtension
	{
		protected internal string FContent = "";
		public string Content { get { return FContent; } set { FContent = value; } }
		protected internal override void Clear() { FContent = ""; }
		/// <summary>
		/// Any primitive tag is accepted, and its TagId is passed to ASN1ReadString with the
		/// content. A constructed tag raises the extension error.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			TElASN1CustomTag T = ExtHelper.LoadSingle(Value, this);
			if (T.IsConstrained)
				RaiseInvalidExtensionError();
			FContent = SBASN1Tree.__Global.ASN1ReadString(((TElASN1SimpleTag)T).Content, T.TagId);
		}
	}

	/// <summary>
	/// Each subclass only fixes the OID that SaveToTag writes; the string parsing is inherited.
	/// </summary>
	public class TElNetscapeComment : TElNetscapeString
	{
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_NETSCAPE_COMMENT; }
		protected internal override void SetOID(byte[] Value) { }
	}

	public class TElNetscapeCAPolicy : TElNetscapeString
	{
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_NETSCAPE_CA_POLICY; }
		protected internal override void SetOID(byte[] Value) { }
	}

	public class TElNetscapeCARevokeURL : TElNetscapeString
	{
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_NETSCAPE_CA_REVOKE_URL; }
		protected internal override void SetOID(byte[] Value) { }
	}

	public class TElNetscapeRevokeURL : TElNetscapeString
	{
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_NETSCAPE_REVOKE_URL; }
		protected internal override void SetOID(byte[] Value) { }
	}

	public class TElNetscapeServerName : TElNetscapeString
	{
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_NETSCAPE_SERVER_NAME; }
		protected internal override void SetOID(byte[] Value) { }
	}

	public class TElNetscapeBaseURL : TElNetscapeString
	{
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_NETSCAPE_BASE_URL; }
		protected internal override void SetOID(byte[] Value) { }
	}

	public class TElNetscapeRenewalURL : TElNetscapeString
	{
		protected internal override byte[] GetOID() { return __Global.SB_CERT_OID_NETSCAPE_RENEWAL_URL; }
		protected internal override void SetOID(byte[] Value) { }
	}

	/// <summary>
	/// Reuses the string parsing for the common-name attribute OID taken from SBConstants.
	/// </summary>
	public class TElCommonName : TElNetscapeString
	{
		protected internal override byte[] GetOID() { return SB_CERT_OID_COMMON_NAME_; }
		/// <summary>
		/// Static fields are initialised before any instance exists, so GetOID can read this field
		/// even though it is declared after.
		/// </summary>
		private static readonly byte[] SB_CERT_OID_COMMON_NAME_ = SBConstants.__Global.SB_CERT_OID_COMMON_NAME;
		protected internal override void SetOID(byte[] Value) { }
	}
}
