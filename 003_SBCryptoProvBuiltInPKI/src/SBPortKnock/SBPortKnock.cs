/*
 * Sends port-knock sequences. Rule strings such as "1000,2000:udp" are parsed into two lists of
 * port/protocol entries, one for before connecting and one for after disconnecting, and Knock
 * walks one list, briefly connecting to each port through one shared TElSocket. SOCKS and
 * web-tunnel settings exclude each other; they are kept in fields and copied onto that socket at
 * the start of every Knock, while the IPv6 flags live on the socket itself. The proxy result and
 * tunnel response data are copied back from the socket after each attempt. The SBSocket part
 * supplies socket state, type, proxy and error constants, helpers that check and convert IPv4 and
 * full eight-group IPv6 text, and host-name resolution that can prefer IPv6.
 */
namespace SBPortKnock {
using SBUtils;
    using System.Runtime.InteropServices;

using SBTypes;
using SBSocket;
using SBStrUtils;
using SBStringList;


    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)][SBTypes.PopulateAsyncMethods(true)]
	public class TElPortKnock : SBUtils.TSBControlBase
	{
		 /// <summary>
		 /// Created in the constructor and reused for every knock; Knock overwrites its address,
		 /// port, type and proxy settings each time, and InternalSocket hands out this same
		 /// instance.
		 /// </summary>
		 protected SBSocket.TElSocket FSocket;
		 protected string FAddress;
		 /// <summary>
		 /// Entries knocked when KnockToClose is false; FAfterList holds those knocked when it is
		 /// true. Both hold TElPortKnockEntry objects built by AddPort.
		 /// </summary>
		 protected SBUtils.ArrayList FBeforeList;
		 protected SBUtils.ArrayList FAfterList;
		 /// <summary>
		 /// Holds the raw text last assigned; the parsed form lives in FBeforeList and FAfterList.
		 /// </summary>
		 protected string FBeforeConnectRules;
		 protected string FAfterDisconnectRules;
		 /// <summary>
		 /// The SOCKS and web-tunnel fields below are inert until Knock copies them onto FSocket,
		 /// so a change made after a knock starts has no effect on it.
		 /// </summary>
		 protected int FSocksAuthentication;
		 protected string FSocksPassword;
		 protected int FSocksPort;
		 protected bool FSocksResolveAddress;
		 protected string FSocksServer;
		 protected string FSocksUserCode;
		 protected int FSocksVersion;
		 protected bool FUseSocks;
		 protected bool FSocksUseIPv6;
		 protected bool FUseWebTunneling;
		 protected string FWebTunnelAddress;
		 protected int FWebTunnelAuthentication;
		 protected string FWebTunnelPassword;
		 protected int FWebTunnelPort;
		 protected string FWebTunnelUserId;
		 protected SBStringList.TElStringList FWebTunnelRequestHeaders;
		 protected SBStringList.TElStringList FWebTunnelResponseHeaders;
		 protected string FWebTunnelResponseBody;
		 /// <summary>
		 /// Refreshed from the socket after each knock attempt, so after Knock returns it reflects
		 /// the last port tried.
		 /// </summary>
		 protected int FProxyResult;
		 
		/// <summary>
		/// The IPv6 accessors read and write FSocket directly, unlike the proxy settings, so they
		/// take effect at once rather than at the next Knock.
		/// </summary>
		protected bool GetUseIPv6()
		{
			bool ret;
			ret = FSocket.UseIPv6;
			return ret;
		}
		
		protected bool GetUsingIPv6()
		{
			bool ret;
			ret = FSocket.UsingIPv6;
			return ret;
		}
		
		protected void SetUseIPv6(bool Value)
		{
			FSocket.UseIPv6 = Value;
		}
		
		/// <summary>
		/// Turning SOCKS on switches web tunneling off through its property. That setter receives
		/// false and so does not call back here, which keeps the two modes from recursing.
		/// </summary>
		protected void SetUseSocks(bool Value)
		{
			FUseSocks = Value;
			if (Value)
				UseWebTunneling = false;
		}
		
		protected void SetUseWebTunneling(bool Value)
		{
			FUseWebTunneling = Value;
			if (Value)
				UseSocks = false;
		}
		
		/// <summary>
		/// Turns a comma-separated rule list into entries. Each rule is "port" or "port:protocol",
		/// where the protocol is udp (stored as 1, the datagram socket type) or tcp (stored as 0,
		/// stream), matched case-insensitively. For example, "1000, 2000:UDP, 3000:tcp" yields
		/// (1000,0), (2000,1), (3000,0).
		/// </summary>
		protected void ParseRuleString(string value, bool After)
		{
			string[] rules;
			int i;
			int V, PortNumber = 0, ICode = 0;
			string protocol;
			
			// The target list is emptied first, so each assignment replaces the rules rather than
			// adding to them; if a later rule throws, the entries parsed before it remain.
			ClearPorts(After);
			rules = SBStrUtils.__Global.StringSplit(value, ',');
			// The null check covers StringSplit returning null for the input, in which case the
			// list simply stays empty.
			for (i = 0; rules != null && i < rules.Length; i++)
			{
				protocol = rules[i].Trim();
				// Without a colon the whole rule is the port number and the protocol defaults to
				// tcp.
				V = protocol.IndexOf(':');
				if (V == -1)
				{
					SBUtils.__Global.Val(protocol, ref PortNumber, ref ICode);
					// A zero ICode from Val is taken as a successful parse; any other value
					// rejects the rule with EElPortKnockError.
					if (ICode == 0)
						AddPort(PortNumber, 0, After);
					else
						throw new EElPortKnockError("Error occured when trying to parse the knock rule");
				}
				else
				{
					SBUtils.__Global.Val(protocol.Substring(0, V), ref PortNumber, ref ICode);
					protocol = protocol.Substring(V + 1, protocol.Length - V - 1).ToLower();
					if (ICode == 0)
					{
						if (protocol == "udp")
							AddPort(PortNumber, 1, After);
						else if (protocol == "tcp")
							AddPort(PortNumber, 0, After);
						else
							throw new EElPortKnockError("Error occured when trying to parse the knock rule");
					}
					else
						throw new EElPortKnockError("Error occured when trying to parse the knock rule");
				}
			}
		}
		
		protected void SetBeforeConnectRules(string value)
		{
			FBeforeConnectRules = value;
			ParseRuleString(value, false);
		}
		
		protected void SetAfterDisconnectRules(string value)
		{
			FAfterDisconnectRules = value;
			ParseRuleString(value, true);
		}
		
		/// <summary>
		/// Protocol is stored as given and later used as FSocket.SocketType, so 0 and 1 line up
		/// with istStream and istDatagram.
		/// </summary>
		protected void AddPort(int Port, int Protocol, bool AddToCloseList)
		{
			ArrayList CurrList;
			TElPortKnockEntry Entry;
			
			// A port of 0 is silently dropped, so a rule such as "0" or "0:udp" parses without
			// error but adds nothing.
			if (Port == 0)
				return;
			
			if (AddToCloseList)
				CurrList = FAfterList;
			else
				CurrList = FBeforeList;
			
			Entry = new TElPortKnockEntry();
			Entry.Port = Port;
			Entry.Protocol = Protocol;
			CurrList.Add(Entry);
		}
		
		/// <summary>
		/// Each slot is nulled before its entry is freed, then the list is cleared, leaving it
		/// reusable by the next parse.
		/// </summary>
		protected void ClearPorts(bool KnockToClose)
		{
			ArrayList CurrList;
			TElPortKnockEntry Entry;
			object Obj;
			int i;
			
			if (KnockToClose)
				CurrList = FAfterList;
			else
				CurrList = FBeforeList;
			
			for (i = 0; i <= CurrList.Count - 1; i++)
			{
				Entry = CurrList[i] as TElPortKnockEntry;
				CurrList[i] = null;
				Obj = Entry;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			
			CurrList.Clear();
		}
		
		/// <summary>
		/// Sets proxy defaults of SOCKS port 1080 and web-tunnel port 3128, with SOCKS and
		/// tunneling both off.
		/// </summary>
		public TElPortKnock(TSBComponentBase AOwner) 
		{
			FBeforeList = new ArrayList();
			FAfterList = new ArrayList();
			FSocket = new TElSocket();
			
			FUseSocks = false;
			FSocksPort = 1080;
			FSocksUserCode = "";
			FSocksPassword = "";
			// The value 1 equals the elSocks5 constant in SBSocket.__Global.
			FSocksVersion = 1;
			
			FWebTunnelPort = 3128;
			
			FProxyResult = 0;
			FWebTunnelResponseBody = "";
			
			FWebTunnelRequestHeaders = new TElStringList();
			FWebTunnelResponseHeaders = new TElStringList();
		}
		
		public TElPortKnock() : this((SBUtils.TSBComponentBase)null)
		{
		}
		
		/// <summary>
		/// Entries are freed before their lists, and the lists before the socket and header lists,
		/// then the base class finishes teardown.
		/// </summary>
		public override void Destroy()
		{
			object Obj;
			
			ClearPorts(true);
			ClearPorts(false);
			Obj = FBeforeList; SBUtils.__Global.FreeAndNil(ref Obj); FBeforeList = (ArrayList)Obj;
			Obj = FAfterList; SBUtils.__Global.FreeAndNil(ref Obj); FAfterList = (ArrayList)Obj;
			Obj = FSocket; SBUtils.__Global.FreeAndNil(ref Obj); FSocket = (TElSocket)Obj;
			Obj = FWebTunnelRequestHeaders; SBUtils.__Global.FreeAndNil(ref Obj); FWebTunnelRequestHeaders = (TElStringList)Obj;
			Obj = FWebTunnelResponseHeaders; SBUtils.__Global.FreeAndNil(ref Obj); FWebTunnelResponseHeaders = (TElStringList)Obj;
			
			base.Destroy();
		}
		
		/// <summary>
		/// Knocks on every entry of the chosen list in order, one connect-and-close per port. A
		/// socket error on any port stops the sequence and is rethrown as EElPortKnockError with
		/// the same message and code; other exceptions pass through unchanged.
		/// </summary>
		public void Knock(string ConnectionAddress, bool KnockToClose)
		{
			ArrayList CurrList;
			TElPortKnockEntry Entry;
			int i;
			string addr;
			
			if (KnockToClose)
				CurrList = FAfterList;
			else
				CurrList = FBeforeList;
			
			// A null or empty Address counts as unset, so ConnectionAddress is used in that case.
			if (!string.IsNullOrEmpty(FAddress))
				addr = FAddress;
			else
				addr = ConnectionAddress;
			FSocket.Address = addr;
			
			// Copying the proxy settings here, once per Knock, is what makes the property values
			// current at call time apply to every port in the list.
			FSocket.UseSocks = UseSocks;
			FSocket.SocksAuthentication = SocksAuthentication;
			FSocket.SocksPassword = SocksPassword;
			FSocket.SocksUserCode = SocksUserCode;
			FSocket.SocksPort = SocksPort;
			FSocket.SocksResolveAddress = SocksResolveAddress;
			FSocket.SocksServer = SocksServer;
			FSocket.SocksPort = SocksPort;
			FSocket.SocksVersion = SocksVersion;
			FSocket.SocksUseIPv6 = FSocksUseIPv6;
			
			FSocket.UseWebTunneling = UseWebTunneling;
			FSocket.WebTunnelAddress = WebTunnelAddress;
			FSocket.WebTunnelPort = WebTunnelPort;
			FSocket.WebTunnelAuthentication = WebTunnelAuthentication;
			FSocket.WebTunnelUserId = WebTunnelUserId;
			FSocket.WebTunnelPassword = WebTunnelPassword;
			FSocket.WebTunnelRequestHeaders.Assign(WebTunnelRequestHeaders);
			
			for (i = 0; i <= CurrList.Count - 1; i++)
			{
				Entry = CurrList[i] as TElPortKnockEntry;
				
				// Reset before each attempt so a failure cannot leave an earlier port's result
				// visible.
				FProxyResult = 0;
				FSocket.Port = Entry.Port;
				FSocket.SocketType = Entry.Protocol;
				try
				{
					try
					{
						// The connection is opened and at once closed; no data is sent on it.
						FSocket.AsyncConnect(1);
						FSocket.Close(true);
					}
					finally
					{
						// Runs in finally so the proxy result and tunnel response are captured
						// even when the connect throws, letting the caller inspect why a knock
						// failed.
						FProxyResult = FSocket.ProxyResult;
						FWebTunnelResponseHeaders.Assign(FSocket.WebTunnelResponseHeaders);
						FWebTunnelResponseBody = FSocket.WebTunnelResponseBody;
					}
				}
				catch (SBSocket.EElSocketError E)
				{
					throw new EElPortKnockError(E.Message, E.ErrorCode);
				}
			}
		}
		
		public bool UsingIPv6 
		{
			get
			{
				bool ret;
				ret = GetUsingIPv6();
				return ret;
			}
		}
		
		/// <summary>
		/// Exposes the socket Knock reconfigures, so settings changed here are overwritten by the
		/// next Knock except those Knock does not copy, such as UseIPv6.
		/// </summary>
		public TElSocket InternalSocket 
		{
			get
			{
				return FSocket;
			}
		}
		
		public string Address 
		{
			get
			{
				return FAddress;
			}
			set
			{
				FAddress = value;
			}
		}

		/// <summary>
		/// Assigning parses immediately, so a malformed string throws from the setter.
		/// </summary>
		public string BeforeConnectRules 
		{
			get
			{
				return FBeforeConnectRules;
			}
			set
			{
				SetBeforeConnectRules(value);
			}
		}

		public string AfterDisconnectRules 
		{
			get
			{
				return FAfterDisconnectRules;
			}
			set
			{
				SetAfterDisconnectRules(value);
			}
		}

		public int ProxyResult 
		{
			get
			{
				return FProxyResult;
			}
		}

		public int SocksAuthentication 
		{
			get
			{
				return FSocksAuthentication;
			}
			set
			{
				FSocksAuthentication = value;
			}
		}

		public string SocksPassword 
		{
			get
			{
				return FSocksPassword;
			}
			set
			{
				FSocksPassword = value;
			}
		}

		public int SocksPort 
		{
			get
			{
				return FSocksPort;
			}
			set
			{
				FSocksPort = value;
			}
		}

		public bool SocksResolveAddress 
		{
			get
			{
				return FSocksResolveAddress;
			}
			set
			{
				FSocksResolveAddress = value;
			}
		}

		public string SocksServer 
		{
			get
			{
				return FSocksServer;
			}
			set
			{
				FSocksServer = value;
			}
		}

		public string SocksUserCode 
		{
			get
			{
				return FSocksUserCode;
			}
			set
			{
				FSocksUserCode = value;
			}
		}

		public int SocksVersion 
		{
			get
			{
				return FSocksVersion;
			}
			set
			{
				FSocksVersion = value;
			}
		}

		public bool SocksUseIPv6 
		{
			get
			{
				return FSocksUseIPv6;
			}
			set
			{
				FSocksUseIPv6 = value;
			}
		}

		public bool UseIPv6 
		{
			get
			{
				bool ret;
				ret = GetUseIPv6();
				return ret;
			}
			set
			{
				SetUseIPv6(value);
			}
		}

		/// <summary>
		/// Setting true clears UseWebTunneling, and setting UseWebTunneling true clears this, so at
		/// most one proxy mode is on.
		/// </summary>
		public bool UseSocks 
		{
			get
			{
				return FUseSocks;
			}
			set
			{
				SetUseSocks(value);
			}
		}

		public bool UseWebTunneling 
		{
			get
			{
				return FUseWebTunneling;
			}
			set
			{
				SetUseWebTunneling(value);
			}
		}

		public string WebTunnelAddress 
		{
			get
			{
				return FWebTunnelAddress;
			}
			set
			{
				FWebTunnelAddress = value;
			}
		}

		public int WebTunnelAuthentication 
		{
			get
			{
				return FWebTunnelAuthentication;
			}
			set
			{
				FWebTunnelAuthentication = value;
			}
		}

		public string WebTunnelPassword 
		{
			get
			{
				return FWebTunnelPassword;
			}
			set
			{
				FWebTunnelPassword = value;
			}
		}

		public int WebTunnelPort 
		{
			get
			{
				return FWebTunnelPort;
			}
			set
			{
				FWebTunnelPort = value;
			}
		}

		public string WebTunnelUserId 
		{
			get
			{
				return FWebTunnelUserId;
			}
			set
			{
				FWebTunnelUserId = value;
			}
		}

		/// <summary>
		/// The list object is fixed; callers fill it, and Knock copies its contents into the
		/// socket's request headers.
		/// </summary>
		public SBStringList.TElStringList WebTunnelRequestHeaders 
		{
			get
			{
				return FWebTunnelRequestHeaders;
			}
		}

		public SBStringList.TElStringList WebTunnelResponseHeaders 
		{
			get
			{
				return FWebTunnelResponseHeaders;
			}
		}

		public string WebTunnelResponseBody 
		{
			get
			{
				return FWebTunnelResponseBody;
			}
		}

	}

}
namespace SBSocket
{
using System;
using SBUtils;
    using System.Runtime.InteropServices;

using SBStrUtils;








    /// <summary>
    /// The SBSocket constants and helpers are static members of this class; Unit inherits from it
    /// so they can also be reached by that name.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global 
	{
		public const int issNotASocket = 0;
		public const int issInitializing = 1;
		public const int issInitialized = 2;
		public const int issBound = 3;
		public const int issConnected = 4;
		public const int issListening = 5;
		public const int issConnecting = 6;

		/// <summary>
		/// Socket types; these are the values the port-knock entries store as their protocol.
		/// </summary>
		public const int istStream = 0;
		public const int istDatagram = 1;

		public const int elSocks4 = 0;
		public const int elSocks5 = 1;

		public const int saNoAuthentication = 0;
		public const int saUsercode = 1;

		public const int wtaNoAuthentication = 0;
		public const int wtaBasic = 1;
		public const int wtaDigest = 2;
		public const int wtaNTLM = 3;

		public const int bpFlexible = 0;
		public const int bpStrict = 1;

		/// <summary>
		/// Error codes are built from this facility plus the protocol-error flag and a small index:
		/// 0x17000 + 0x800 + 0x1 gives 0x17801, the first code below.
		/// </summary>
		public const int ERROR_FACILITY_SOCKET = 94208; // 0x17000
		public const int ERROR_SOCKET_PROTOCOL_ERROR_FLAG = 0x800;
		public const int SB_SOCKET_ERROR_WINSOCK_INIT_FAILED = 0x17801;
		public const int SB_SOCKET_ERROR_WRONG_SOCKET_STATE = 0x17802;
		public const int SB_SOCKET_ERROR_NOT_A_SOCKET = 0x17803;
		public const int SB_SOCKET_ERROR_INVALID_ADDRESS = 0x17804;
		public const int SB_SOCKET_ERROR_ACCEPT_FAILED = 0x17805;
		public const int SB_SOCKET_ERROR_ADDRESS_FAMILY_MISMATCH = 0x17806;
		public const int SB_SOCKET_ERROR_INVALID_SOCKET_TYPE = 0x17807;
		public const int SB_SOCKET_ERROR_SOCKS_NEGOTIATION_FAILED = 0x17808;
		public const int SB_SOCKET_ERROR_SOCKS_AUTH_FAILED = 0x17809;
		public const int SB_SOCKET_ERROR_SOCKS_FAILED_TO_RESOLVE_DESTINATION_ADDRESS = 0x1780A;
		public const int SB_SOCKET_ERROR_DNS_SECURITY_FAILURE = 0x1780B;
		public const int SB_SOCKET_ERROR_DNS_TIMEOUT = 0x1780C;
		public const int SB_SOCKET_ERROR_WEBTUNNEL_NEGOTIATION_FAILED = 0x1780D;
		public const int SB_SOCKET_ERROR_TIMEOUT = 0x1780E;


		public const int SOCKET_ERROR = -1;
		public const int WSAETIMEDOUT = 0x274C;
		public const int WSAEWOULDBLOCK = 0x2733;
		public const int WSAECONNRESET = 0x2746;
		public const int WSAEISCONN = 0x2748;
		public const int WSAEADDRINUSE = 0x2740;
		public const int WSAEINPROGRESS = 0x2734;
		public const int WSAESHUTDOWN = 0x274A;

		/// <summary>
		/// These SB_SOCKET_ERROR_CODE_ values equal the WSA constants above, so a code can be
		/// compared against either name.
		/// </summary>
		public const int SB_SOCKET_ERROR_CODE_TIMEDOUT = 0x274C;
		public const int SB_SOCKET_ERROR_CODE_WOULDBLOCK = 0x2733;
		public const int SB_SOCKET_ERROR_CODE_CONNRESET = 0x2746;
		public const int SB_SOCKET_ERROR_CODE_ADDRINUSE = 0x2740;
		public const int SB_SOCKET_ERROR_CODE_ISCONN = 0x2748;
		public const int SB_SOCKET_ERROR_CODE_INPROGRESS = 0x2734;
		public const int SB_SOCKET_ERROR_CODE_SHUTDOWN = 0x274A;


		internal const int DEF_BUFFER_SIZE = 0x4000;

		internal const int SD_RECEIVE = 0x0;
		internal const int SD_SEND = 0x1;
		internal const int SD_BOTH = 0x2;

		internal const int IP_MULTICAST_IF = 0x9;
		internal const int IP_MULTICAST_TTL = 0xA;
		internal const int IP_MULTICAST_LOOP = 0xB;
		internal const int IP_ADD_MEMBERSHIP = 0xC;
		internal const int IP_DROP_MEMBERSHIP = 0xD;

		internal const string sDefaultUserAgent = "User-agent: SecureBlackbox";

		internal const string sWinsockInitFailed = "Winsock initialization failed";
		internal const string sNotASocket = "Not a socket";
		internal const string sInvalidAddress = "Invalid address";
		internal const string sAcceptFailed = "Accept failed";
		internal const string sAddressFamilyMismatch = "Socket handle is IPv6 and could not be used with IPv4 address";
		internal const string sSocksNegotiationFailed = "Socks negotiation failed";
		internal const string sSocketNotConnected = "Socket not connected";
		internal const string sTimeout = "Timeout";
		internal const string sOperationFailed = "Operation failed";
		internal const string sInternalError = "Internal error";
		internal const string sWrongSocketState = "Wrong socket state {0} in {1}";
		internal const string sInvalidSocketType = "Invalid socket type {0} in {1}";

		/// <summary>
		/// Returns null, the value used to mean that there is no usable socket.
		/// </summary>
		public static Windows.Networking.Sockets.StreamSocket INVALID_SOCKET()
		{
			Windows.Networking.Sockets.StreamSocket ret = null;
			return ret;
		}
		
		
		public static bool IsValidIPv4Address(string S)
		{
			bool ret;
			int P;
			string SC;
			
			P = 0;
			SC = S;
			// ParseIPv4Address consumes SC through ref, so each call removes one part and the loop
			// ends when a part fails or nothing remains.
			while (ParseIPv4Address(ref SC) != -1)
			{
				++P;
			}
			
			ret = P == 4;
			return ret;
		}
		
		/// <summary>
		/// Works like the IPv4 check with colon-separated hex groups of 0 to FFFF, needing exactly
		/// 8. A compressed form such as "::1" starts with an empty group, which fails to parse, so
		/// only the full eight-group form is accepted.
		/// </summary>
		public static bool IsValidIPv6Address(string S)
		{
			bool ret;
			int P;
			string SC;
			
			P = 0;
			SC = S;
			while (ParseIPv6Address(ref SC) != -1)
			{
				++P;
			}
			
			ret = P == 8;
			return ret;
		}
		
		/// <summary>
		/// Splits on both '.' and ':' and chooses the format by the part count. Four parts give 4
		/// bytes, eight parts give 16 bytes, and any other count gives 4 zero bytes.
		/// </summary>
		public static byte[] GetIPAddressBytes(string S)
		{
			string[] parts;
			int i;
			byte[] ret = default(byte[]);
			
			parts = S.Split(new char[] { '.', ':' });
			if (parts.Length == 4)
			{
				SBUtils.__Global.SetLength(ref ret, 4);
				for (i = 0; i <= 3; i++)
				{
					try
					{
						// A part that is not a number becomes 0 instead of failing the whole
						// conversion.
						ret[i] = (byte)Convert.ToInt32(parts[i]);
					}
					catch (Exception)
					{
						ret[i] = 0;
					}
				}
			}
			else if (parts.Length == 8)
			{
				SBUtils.__Global.SetLength(ref ret, 16);
				for (i = 0; i <= 7; i++)
				{
					try
					{
						// Each hex group is written high byte first: "2001" gives 0x20 then 0x01,
						// and a group that fails to parse gives two zero bytes.
						int group = Int32.Parse(parts[i], System.Globalization.NumberStyles.HexNumber);
						ret[2 * i] = (byte)((group >> 8) & 0xFF);
						ret[2 * i + 1] = (byte)(group & 0xFF);
					}
					catch (Exception)
					{
						ret[2 * i] = 0;
						ret[2 * i + 1] = 0;
					}
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref ret, 4);
				ret[0] = 0; ret[1] = 0; ret[2] = 0; ret[3] = 0;
			}
			
			return ret;
		}
		
		/// <summary>
		/// Looks up endpoint pairs through the WinRT DatagramSocket API and blocks on the result.
		/// When UseIPv6 is set, the first entry whose display name passes the IPv6 check wins;
		/// otherwise, or if none passes, the first IPv4 name is used. Returns null when neither
		/// kind is found.
		/// </summary>
		internal static string ResolveHostName(string HostName, bool UseIPv6)
		{
			string ret;
			Windows.Networking.HostName HN;
			System.Collections.Generic.IReadOnlyList<Windows.Networking.EndpointPair> EPs;
			int i;
			
			HN = new Windows.Networking.HostName(HostName);
			// Service name "0" is passed only because the lookup needs one; just the remote host
			// names are read.
			EPs = Windows.Networking.Sockets.DatagramSocket.GetEndpointPairsAsync(HN, "0").AsTask().Result;
			
			ret = null;
			if (UseIPv6)
			{
				for (i = 0; i <= EPs.Count - 1; i++)
				{
					if (IsValidIPv6Address(EPs[i].RemoteHostName.DisplayName))
					{
						ret = EPs[i].RemoteHostName.DisplayName;
						break;
					}
				}
			}
			
			// The IPv4 pass also runs when IPv6 was asked for but no IPv6 entry matched, so IPv6
			// is a preference, not a requirement.
			if (ret == null)
				for (i = 0; i <= EPs.Count - 1; i++)
				{
					if (IsValidIPv4Address(EPs[i].RemoteHostName.DisplayName))
					{
						ret = EPs[i].RemoteHostName.DisplayName;
						break;
					}
				}
			return ret;
		}
		
		/// <summary>
		/// Cuts the text up to the first '.' off the front of Str and returns its decimal value, or
		/// -1 when Str is empty or the part is not a number from 0 to 255. When no dot remains, the
		/// rest is taken and Str becomes empty, so the next call returns -1.
		/// </summary>
		private static int ParseIPv4Address(ref string Str)
		{
			int ret;
			int P;
			string Part;
			
			if (Str == null || Str.Length == 0)
				ret = -1;
			else
			{
				P = Str.IndexOf('.');
				if (P >= 0)
				{
					Part = Str.Substring(0, P);
					Str = Str.Substring(P + 1);
				}
				else
				{
					Part = Str;
					Str = "";
				}
				
				try
				{
					ret = Convert.ToInt32(Part);
				}
				catch (Exception)
				{
					ret = -1;
				}
				
				// Rejects values outside one byte, such as "256" or "-1", even though they
				// convert.
				if (ret < 0 || ret > 255)
					ret = -1;
			}
			
			return ret;
		}
		
		/// <summary>
		/// Same cutting scheme as ParseIPv4Address, but splits on ':' and reads hex, accepting 0 to
		/// 65535.
		/// </summary>
		private static int ParseIPv6Address(ref string Str)
		{
			int ret;
			int P;
			string Part;
			
			if (Str == null || Str.Length == 0)
				ret = -1;
			else
			{
				P = Str.IndexOf(':');
				if (P >= 0)
				{
					Part = Str.Substring(0, P);
					Str = Str.Substring(P + 1);
				}
				else
				{
					Part = Str;
					Str = "";
				}
				
				try
				{
					// Hex parsing takes no sign or prefix, so "0x1" or "-1" throw and are turned
					// into -1.
					ret = Int32.Parse(Part, System.Globalization.NumberStyles.HexNumber);
				}
				catch (Exception)
				{
					ret = -1;
				}
				
				if (ret < 0 || ret > 65535)
					ret = -1;
			}
			
			return ret;
		}
	}

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class Unit : __Global
	{
    }


    /// <summary>
    /// Socket failures are raised as this type; the port knocker catches it and rethrows its own
    /// error with the same message and code.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class EElSocketError : ESecureBlackboxError
	{
		public EElSocketError(string Message) : base(Message)
		{
		}
		
		/// <summary>
		/// Code and Fake are passed through unchanged to the base error constructor.
		/// </summary>
		public EElSocketError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
		
		public EElSocketError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}

}
