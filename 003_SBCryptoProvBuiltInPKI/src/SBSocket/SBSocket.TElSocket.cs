/*
 * Wraps a WinRT StreamSocket in a blocking connect, send and receive interface, with optional
 * SOCKS4/SOCKS5 or HTTP CONNECT tunnelling and per-second bandwidth caps. Connect chooses
 * SocksConnect, HTTPConnect or a direct AsyncConnect. Both proxy paths point
 * FRemoteAddress/FRemotePort at the proxy for the connect, put the target back, and run their
 * handshake through SocksSendReceive. Incoming bytes arrive in FInputSpool, which is guarded by
 * FInputSpoolLock and signalled through FRecvDoneFlag. Receive serves FBuffer first, which holds
 * handshake leftovers and read-ahead. FState moves from closed through initializing and
 * initialized to connected. Most public calls throw EElSocketError in the wrong state, and Close
 * disposes the socket and returns to closed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading;
using Windows.Foundation;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace SBSocket
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElSocket : SBUtils.TSBControlBase
	{
		/// <summary>
		/// Socket type and lifecycle state codes held in FSktType and FState; Init, AsyncConnect
		/// and Close move FState between them.
		/// </summary>
		const int SB_ELSOCKET_TYPE_TCP = 0;
		const int SB_ELSOCKET_STATE_CLOSED = 0;
		const int SB_ELSOCKET_STATE_INITIALIZING = 1;
		const int SB_ELSOCKET_STATE_INITIALIZED = 2;
		const int SB_ELSOCKET_STATE_CONNECTING = 3;
		const int SB_ELSOCKET_STATE_CONNECTED = 4;
		/// <summary>
		/// Error codes passed to EElSocketError or returned from the proxy connect methods.
		/// </summary>
		const int SB_ELSOCKET_SOCKET_STATE_INVALID = 96258;
		const int SB_ELSOCKET_SOCKET_NOT_ASSIGNED = 96259;
		const int SB_ERROR_SOCKS_GENERAL_FAILURE = 96264;
		const int SB_ERROR_WEB_TUNNEL_FAILED = 96269;
		/// <summary>
		/// WinSock-style result codes; -1 marks a failed call, and the others are compared with
		/// LastNetError or raised as error codes.
		/// </summary>
		const int SB_SOCKERR_NO_ERROR = 0;
		const int SB_SOCKERR_SOCKET_ERROR = -1;
		const int SB_SOCKERR_EWOULDBLOCK = 10035;
		const int SB_SOCKERR_ETIMEDOUT = 10060;
		const int SB_BANDWIDTH_POLICY_COMMON = 1;
		/// <summary>
		/// FSocksVersion equal to this value selects the SOCKS5 handshake in SocksConnect; any
		/// other value takes the SOCKS4 path.
		/// </summary>
		const int SB_SOCKS5 = 1;
		const int SB_SOCKS_AUTH_NONE = 0;
		const int SB_SOCKS_AUTH_PASSWORD = 1;
		/// <summary>
		/// SOCKS5 wire values: protocol version, method numbers (0 no authentication, 2
		/// username/password, 255 no acceptable method) and address types for the reply.
		/// </summary>
		const byte SOCKS5_VERSION = 5;
		const byte SOCKS5_AUTH_NONE = 0;
		const byte SOCKS5_AUTH_PASSWORD = 2;
		const byte SOCKS5_AUTH_UNACC = 255;
		const byte SOCKS5_AUTH_ACCEPT = 0;
		const int SOCKS5_REP_SUCCEEDED = 0;
		const int SOCKS5_ATYP_IPV4 = 1;
		const int SOCKS5_ATYP_DOMAINNAME = 3;
		const int SOCKS5_ATYP_IPV6 = 4;
		/// <summary>
		/// SOCKS4 CONNECT command byte and the reply code meaning the request was granted.
		/// </summary>
		const byte SOCKS4_CMD_CONNECT = 1;
		const byte SOCKS4_CMD_REQUEST_GRANTED = 90;

		/// <summary>
		/// Null whenever no connection is held; Close detaches it before disposing it.
		/// </summary>
		protected StreamSocket FSocket;
		protected int FLastAsyncError;
		protected bool FUseIPv6;
		/// <summary>
		/// Set by Init when IPv6 was requested and cleared by Close.
		/// </summary>
		protected bool FUsingIPv6;
		protected bool FUseNagle;
		protected int FSktType;
		protected int FState;
		protected string FRemoteAddress;
		protected int FRemotePort;
		protected int FIncomingSpeedLimit;
		protected int FOutgoingSpeedLimit;
		protected int FBandwidthPolicy;
		/// <summary>
		/// Per-direction bandwidth window: tick count at which the current one-second window began,
		/// and bytes counted in it so far.
		/// </summary>
		protected int FblLastSentTime;
		protected int FblLastRecvTime;
		protected int FblLastSentSize;
		protected int FblLastRecvSize;
		/// <summary>
		/// Signalled by HandleConnectAsyncCompleted; AsyncConnect waits on it and resets it after
		/// each connect.
		/// </summary>
		protected ManualResetEvent FOpDoneFlag;
		/// <summary>
		/// Local read-ahead buffer; the unread bytes are FBuffer[FBufStart .. FBufLen), and Receive
		/// drains them before touching the network.
		/// </summary>
		protected byte[] FBuffer;
		protected int FBufStart;
		protected int FBufLen;
		/// <summary>
		/// Set by Close when it is called while Init is still in the initializing state and no
		/// socket exists yet.
		/// </summary>
		protected bool CloseRequest;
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
		protected int FWebTunnelResponseBodyLen;
		/// <summary>
		/// Status code of the last HTTP CONNECT reply, for example 200 or 407; connect calls reset
		/// it to 0.
		/// </summary>
		protected int FProxyResult;
		protected bool FShuttingDown;
		/// <summary>
		/// Bytes delivered by the asynchronous read side, waiting to be consumed; touch it only
		/// through WriteToInputSpool and ReadFromInputSpool, which hold FInputSpoolLock.
		/// </summary>
		protected byte[] FInputSpool;
		protected object FInputSpoolLock;
		protected bool FOutboundDataSocket;
		protected bool FActivateReadLoop;
		protected int FExtraDelayBeforeClose;
		protected int FExtraDelayAfterSend;
		/// <summary>
		/// FSendDoneFlag is signalled by send and flush completions and waited on before close;
		/// FRecvDoneFlag is waited on by RTReceive and RTPoll when the spool is empty.
		/// </summary>
		protected ManualResetEvent FSendDoneFlag;
		protected ManualResetEvent FRecvDoneFlag;
		/// <summary>
		/// Pending WinRT read operation; RTStopReceiveLoop cancels it and clears the reference.
		/// </summary>
		protected IAsyncOperationWithProgress<IBuffer, uint> FLoadOp;
		protected IBuffer FReadBuffer;
		/// <summary>
		/// Send timing totals; RTWaitForOutboundDataDeliveryFacepalm uses them to estimate how long
		/// to wait before closing.
		/// </summary>
		protected uint FSessionStartTick;
		protected uint FLastSendTick;
		protected long FTotalDataSent;
		protected long FTotalSendTime;
		/// <summary>
		/// An error captured from the asynchronous side, rethrown once by RaiseLastWinRTSocketError
		/// on the next read or poll.
		/// </summary>
		protected Exception FLastWinRTSocketError;
		/// <summary>
		/// Last error code seen; Send and Receive return it when a call fails, and Close resets it
		/// to 0.
		/// </summary>
		public int LastNetError;
		/// <summary>
		/// Joins the extra CONNECT headers into CRLF-terminated lines, for example ["A: 1", "B: 2"]
		/// gives "A: 1\r\nB: 2\r\n". An empty list gives "".
		/// </summary>
		protected string GetRequestHeaders()
		{
			int i;
			string result = "";
			i = 0;
			var stop = FWebTunnelRequestHeaders.Count - 1;
			if (i <= stop)
			{
				// Raising stop to Count lets the do-while run for i = 0 .. Count-1 and end when i
				// reaches Count.
				stop++;
				do
				{
					result = result + FWebTunnelRequestHeaders[i] + "\r\n";
					i++;
				} while (i != stop);
			}
			return result;
		}


		/// <summary>
		/// Starts a fresh bandwidth window for both directions, so speed limits are counted from
		/// the moment the connection was made.
		/// </summary>
		protected virtual void DoAfterConnect()
		{
			FblLastSentTime = SBUtils.__Global.GetTickCount();
			FblLastRecvTime = FblLastSentTime;
			FblLastSentSize = 0;
			FblLastRecvSize = 0;
		}
		/// <summary>
		/// Opens a TCP connection to the web tunnel proxy and sends an HTTP CONNECT for the saved
		/// target. It reads the reply up to the blank line and parses the status line into
		/// FProxyResult and the headers into FWebTunnelResponseHeaders. On a 2xx reply it keeps any
		/// trailing bytes as tunnel data. Returns 0 on success, the connect error when the proxy
		/// cannot be reached, or SB_ERROR_WEB_TUNNEL_FAILED.
		/// </summary>
		protected int HTTPConnect(int Timeout, ref string NextHeader)
		{
			TElSocket nn = this;
			int i = 0;
			int Len;
			int ContentLen;
			byte[] RecvBuf = null;
			byte[] TempBuf;
			string S;
			ushort fRemotePort;
			string UserStr;
			byte[] UserStrBytes = null;
			byte[] ReqBytes;
			string Request;
			bool ipAddr;
			byte[] TempBuf2 = null;
			string Authenticate;
			bool RepeatRequest = false;
			int result;

			FWebTunnelResponseHeaders.Clear();
			FWebTunnelResponseBody = "";

			// AsyncConnect reads FRemoteAddress and FRemotePort, so the proxy endpoint is swapped
			// in for the connect only. The finally block puts the target back even if the connect
			// throws, and S/fRemotePort keep the target for the request line.
			S = FRemoteAddress;
			fRemotePort = (ushort)FRemotePort;
			FRemoteAddress = FWebTunnelAddress;
			FRemotePort = FWebTunnelPort;
			try
			{
				// 2048 is the size of RecvBuf, which holds both the outgoing request and the
				// reply.
				i = 2048;
				result = nn.AsyncConnect(Timeout);
			}
			finally
			{
				FRemoteAddress = S;
				FRemotePort = fRemotePort;
			}

			SBUtils.__Global.SetLength(ref RecvBuf, i);
			try
			{
				if (FState == SB_ELSOCKET_STATE_CONNECTED)
				{
					do
					{
						// Basic credentials are sent only when authentication is enabled and both
						// the user id and the password are non-empty.
						if (0 != FWebTunnelAuthentication && (FWebTunnelUserId?.Length ?? 0) != 0 && (FWebTunnelPassword?.Length ?? 0) != 0)
						{
							UserStr = string.Format("{0}:{1}", FWebTunnelUserId, FWebTunnelPassword);
							// The credentials are encoded twice. The first pass starts with i = 0,
							// the buffer is sized from the i it leaves, and the second pass fills
							// the buffer; each SetLength trims to i.
							i = 0;
							
							SBEncoding.__Global.Base64Encode((Encoding.UTF8.GetBytes(UserStr)), 
								ref UserStrBytes,
								ref i, false);
							SBUtils.__Global.SetLength(ref UserStrBytes, i);
							if (i > 0)
							{
								SBEncoding.__Global.Base64Encode((Encoding.UTF8.GetBytes(UserStr)), 
									ref UserStrBytes, 
									ref i, false);
								SBUtils.__Global.SetLength(ref UserStrBytes, i);
							}
							
							// An IPv6 literal target is bracketed in both the request line and
							// Host, for example "CONNECT [::1]:443 HTTP/1.1".
							ipAddr = __Global.IsValidIPv6Address(S);
							if (ipAddr)
							{
								//[IPv6]
								Request = string.Format("CONNECT [{0}]:{1} HTTP/1.1\r\nHost: [{0}]:{1}\r\n{2}Proxy-Authorization: Basic {3}\r\n\r\n", S, fRemotePort.ToString(), nn.GetRequestHeaders(), Encoding.UTF8.GetString(UserStrBytes, 0, UserStrBytes.Length));
							}
							else
							{
								//IP address or hostname
								Request = string.Format("CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n{2}Proxy-Authorization: Basic {3}\r\n\r\n", S, fRemotePort.ToString(), nn.GetRequestHeaders(), Encoding.UTF8.GetString(UserStrBytes, 0, UserStrBytes.Length));
							}

						}
						else
						{
							// Same request without credentials; the extra headers from
							// GetRequestHeaders are followed by the empty line that ends the
							// request.
							ipAddr = __Global.IsValidIPv6Address(S);
							if (ipAddr)
							{
								//[IPv6]
								Request = string.Format("CONNECT [{0}]:{1} HTTP/1.1\r\nHost: [{0}]:{1}\r\nProxy-Connection: keep-alive\r\n{2}\r\n", S, fRemotePort.ToString(), nn.GetRequestHeaders());
							}
							else
							{
								//IP address or hostname
								Request = string.Format("CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n{2}\r\n", S, fRemotePort.ToString(), nn.GetRequestHeaders());
							}
						}

						ReqBytes = Encoding.UTF8.GetBytes(Request);
						Len = ReqBytes?.Length ?? 0;

						// The encoded request is copied into the start of RecvBuf, which is sent
						// and then overwritten by the reply.
						SBUtils.__Global.Move(ReqBytes, 0, RecvBuf, 0, Len);

						// With NeedDoubleCRLF true, reading continues until the reply headers end
						// with a blank line. i receives the bytes sent and Len the bytes read.
						if (!SocksSendReceive(Timeout, ref RecvBuf, Len, out i, ref RecvBuf, 2048, out Len, true))
						{
							result = SB_ERROR_WEB_TUNNEL_FAILED;
						}
						// The tunnel also fails when fewer than 12 bytes were sent.
						if (i < 12)
						{
							result = SB_ERROR_WEB_TUNNEL_FAILED;
						}
						if (result == SB_ERROR_WEB_TUNNEL_FAILED)
						{
							return result;
						}

						// The status line is read at fixed offsets. "HTTP/1.1 200 Connection
						// established" gives a = 1 (char 5), b = 1 (char 7) and c = 200 (chars 9
						// to 11). A parse failure leaves that value at 0.
						int a = 0, b = 0, c = 0;
						try
						{
							a = short.Parse(Encoding.UTF8.GetString(RecvBuf, 5, 1));
							b = short.Parse(Encoding.UTF8.GetString(RecvBuf, 7, 1));
							c = short.Parse(Encoding.UTF8.GetString(RecvBuf, 9, 3));
						}
						catch (Exception)
						{
						}

						// Only HTTP/1.0 and HTTP/1.1 replies are accepted.
						if ((1 == a) && ((0 == b) || (1 == b)))
						{
							result = 0;
						}
						else
						{
							result = SB_ERROR_WEB_TUNNEL_FAILED;
						}

						if ((c / 100) == 2)
						{
							RepeatRequest = false;
						}

						// GetContentLength returns -1 when the header is missing, so the body read
						// is skipped. Otherwise ParseWebTunnelResponse records how many body bytes
						// came with the headers, and only the rest is read. For example,
						// Content-Length 100 with 40 bytes already buffered reads 60 more.
						ContentLen = nn.GetContentLength(RecvBuf);
						if (ContentLen > 0)
						{
							nn.ParseWebTunnelResponse(RecvBuf, Len);
							TempBuf = nn.ReadWebTunnelResponseBody(Timeout, ContentLen - FWebTunnelResponseBodyLen);
							if ((TempBuf?.Length ?? 0) > 0)
							{
								// RecvBuf is trimmed to the bytes actually received before the
								// body is appended, so the unused part of the 2048-byte buffer is
								// not kept.
								SBUtils.__Global.SetLength(ref RecvBuf, Len);
								RecvBuf = SBUtils.__Global.SBConcatBuffers(RecvBuf, TempBuf);
								Len = Len + (TempBuf?.Length ?? 0);
							}
						}
						FProxyResult = c;
						nn.ParseWebTunnelResponse(RecvBuf, Len);

						// A non-2xx reply fails the tunnel and discards any buffered read-ahead.
						if ((c / 100) != 2 && !RepeatRequest)
						{
							result = SB_ERROR_WEB_TUNNEL_FAILED;
							FBufLen = 0;
							FBufStart = 0;
						}

						if (result == 0)
						{
							Authenticate = nn.GetCorrectAuthenticate(RecvBuf);
							// After a 2xx reply, bytes past the header terminator already belong
							// to the tunnelled stream. ReturnData puts them at the front of
							// FBuffer so the first Receive returns them. This happens only when at
							// least two such bytes follow "\r\n\r\n".
							if ((c / 100) == 2)
							{
								SBUtils.__Global.SetLength(ref TempBuf2, Len);

								SBUtils.__Global.Move(RecvBuf, 0, TempBuf2, 0, Len);
								i = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, TempBuf2, 0);
								if (((i >= 0) && (i < (Len - 5))))
								{
									ReturnData(RecvBuf, i + 4, Len - (i + 4));
								}
								else
								{
									// A reply that ends its headers with bare LF LF is handled the
									// same way, again with at least two trailing bytes.
									i = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFLFByteArray, TempBuf2, 0);
									if (((i >= 0) && (i < (Len - 3))))
									{
										ReturnData(RecvBuf, i + 2, Len - (i + 2));
									}
								}
							}
						}
					} while (RepeatRequest);
				}
			}
			finally
			{
				// A failed handshake on an open proxy connection closes it, so the socket is not
				// left connected to the proxy.
				if ((FState == SB_ELSOCKET_STATE_CONNECTED) && (result != 0))
				{
					nn.Close(true);
				}
			}

			return result;
		}
		/// <summary>
		/// Does nothing; the calls from Init and IntSetUseNagle have no effect on the socket.
		/// </summary>
		protected void DoSetUseNagle(bool Value)
		{
		}
		/// <summary>
		/// Does nothing; PollRemainingDataForShutdown calls it before draining.
		/// </summary>
		protected void SetNonBlocking()
		{
		}
		/// <summary>
		/// Puts DataLen bytes from Data in front of the unread part of FBuffer and resets FBufStart
		/// to 0. For example, with FBuffer empty and DataLen 10, FBuffer becomes exactly those 10
		/// bytes with FBufLen 10. Because the buffer is resized to the data it holds, it also sets
		/// the chunk size Receive later reads into FBuffer.
		/// </summary>
		protected void ReturnData(byte[] Data, int Start, int DataLen)
		{
			SBUtils.__Global.SetLength(ref FBuffer, DataLen + (FBufLen - FBufStart));
			SBUtils.__Global.Move(FBuffer, FBufStart, FBuffer, DataLen, FBufLen - FBufStart);
			SBUtils.__Global.Move(Data, Start, FBuffer, 0, DataLen);
			FBufStart = 0;
			FBufLen = FBuffer?.Length ?? 0;
		}
		/// <summary>
		/// Moves the unread bytes to the front, grows FBuffer and copies the new bytes after them.
		/// For example, FBufStart 2, FBufLen 6 and DataLen 3 give 4 old bytes at 0..3, the new
		/// bytes at 4..6, and FBufLen 7.
		/// </summary>
		protected void AppendData(byte[] Data, int Start, int DataLen)
		{
			SBUtils.__Global.Move(FBuffer, FBufStart, FBuffer, 0, FBufLen - FBufStart);
			SBUtils.__Global.SetLength(ref FBuffer, DataLen + (FBufLen - FBufStart));
			SBUtils.__Global.Move(Data, Start, FBuffer, FBufLen - FBufStart, DataLen);
			FBufStart = 0;
			FBufLen = FBuffer?.Length ?? 0;
		}
		/// <summary>
		/// Connects to the SOCKS server and asks it to open a connection to the saved target.
		/// FSocksVersion selects SOCKS5 (with optional username/password) or SOCKS4, and any reply
		/// bytes beyond the handshake are kept through ReturnData. Returns 0 on success, the
		/// connect error, or a failure code; every failure after the proxy connection closes the
		/// socket.
		/// </summary>
		protected int SocksConnect(int Timeout)
		{
			TElSocket nn = this;
			byte[] Hostname;
			string DestAddress;
			ushort DestPort;
			byte[] Buf = null;
			string Address;
			byte[] addr = null;
			int len, Rec, atyp, resp;
			int result;
			try
			{
				// The hostname bytes are taken before FRemoteAddress is swapped to the proxy. As
				// in HTTPConnect, the finally block puts back the target address and port.
				Hostname = Encoding.UTF8.GetBytes(FRemoteAddress);
				DestAddress = FRemoteAddress;
				DestPort = (ushort)FRemotePort;
				FRemoteAddress = FSocksServer;
				FRemotePort = FSocksPort;

				try
				{
					result = nn.AsyncConnect(Timeout);
				}
				finally
				{
					FRemoteAddress = DestAddress;
					FRemotePort = DestPort;
				}

				Address = null;
				if (SB_ELSOCKET_STATE_CONNECTED == nn.State)
				{
					// The result starts as a general failure, and only an explicit success reply
					// replaces it.
					result = SB_ERROR_SOCKS_GENERAL_FAILURE;
					len = 1024;
					SBUtils.__Global.SetLength(ref Buf, len);
					try
					{
						if (this.FSocksVersion == 1)
						{
							len = 4;
							// The greeting is [5, method count, methods...]. Password mode offers
							// both "no authentication" and "username/password" (4 bytes); no-auth
							// mode offers one method (3 bytes).
							if (this.FSocksAuthentication == SB_SOCKS_AUTH_PASSWORD)
							{
								Buf[0] = SOCKS5_VERSION;
								Buf[1] = 2; //auth_cnt;
								Buf[2] = SOCKS5_AUTH_NONE; //auth_meth
								Buf[3] = SOCKS5_AUTH_PASSWORD;
								len = 4;
							}
							else if (this.FSocksAuthentication == SB_SOCKS_AUTH_NONE)
							{
								Buf[0] = SOCKS5_VERSION;
								Buf[1] = 1; //auth_cnt;
								Buf[2] = SOCKS5_AUTH_NONE;
								len = 3;
							}
							// Buf is used as both send and receive buffer, so each reply
							// overwrites the request just sent.
							if (!SocksSendReceive(Timeout, ref Buf, len, out resp, ref Buf, 1024, out resp, false))
							{
								return result;
							}
							// Method 255 in the reply means the proxy accepted none of the offered
							// methods.
							if ((Buf[0] == SOCKS5_VERSION)
								&&
							(Buf[1] == SOCKS5_AUTH_UNACC))
							{
								return result;
							}
							// The proxy chose username/password, so a subnegotiation follows: [1,
							// ulen, user, plen, password]. User "bob" and password "pw" give
							// 1,3,'b','o','b',2,'p','w', and len = 2 + 3 + 3 = 8.
							if ((Buf[0] == SOCKS5_VERSION)
								&&
							(Buf[1] == 2))
							{
								resp = FSocksUserCode?.Length ?? 0;
								Buf[0] = 1;
								Buf[1] = (byte)resp;
								if (resp > 0)
								{
									SBUtils.__Global.Move(Encoding.UTF8.GetBytes(FSocksUserCode), 0, Buf, 2, resp);
								}

								len = FSocksPassword?.Length ?? 0;
								Buf[0 + resp + 2] = (byte)len;

								if (len > 0)
								{
									SBUtils.__Global.Move(Encoding.UTF8.GetBytes(FSocksPassword), 0, Buf, 0 + resp + 3, len);
								}

								len = len + resp + 3;
								if (!SocksSendReceive(Timeout, ref Buf, len, out resp, ref Buf, 1024, out resp, false))
								{
									return result;
								}
								// The second byte of the authentication reply must be 0 for the
								// login to count as accepted.
								if (Buf[1] != SOCKS5_AUTH_ACCEPT)
								{
									return result;
								}
							}
							// 8 is the request length before the port for an IPv4 address: 4
							// header bytes plus 4 address bytes. An IPv6 address adds 12 for its
							// 16 bytes.
							len = 8;

							Address = null;
							if (__Global.IsValidIPv6Address(DestAddress) || __Global.IsValidIPv4Address(DestAddress))
							{
								Address = DestAddress;
							}

							if (null == Address)
							{
								// With SocksResolveAddress, the hostname goes to the proxy as
								// address type 3 with a length prefix, and len becomes 5 + name
								// length. Otherwise the name is resolved here, honouring
								// FSocksUseIPv6, and any resolution error fails the handshake.
								if (FSocksResolveAddress)
								{
									len = Hostname?.Length ?? 0;
									SBUtils.__Global.Move(Hostname, 0, Buf, 5, len);
									Buf[4] = (byte)len;
									Buf[2] = 0;
									Buf[3] = 3;
									len = 5 + len;
								}
								else
								{
									try
									{
										Address = __Global.ResolveHostName(DestAddress, FSocksUseIPv6);

										__Global.GetIPAddressBytes(Address).CopyTo(Buf, 4);
										if (__Global.IsValidIPv6Address(Address))
										{
											len += 12;
										}
									}
									catch (Exception)
									{
										return result;
									}
									Buf[2] = 0;
									if (__Global.IsValidIPv6Address(Address))
									{
										Buf[3] = 4;
									}
									else
									{
										Buf[3] = 1;
									}
								}
							}
							else
							{
								__Global.GetIPAddressBytes(Address).CopyTo(Buf, 4);
								if (__Global.IsValidIPv6Address(Address))
								{
									len += 12;
								}
								Buf[2] = 0;

								if (__Global.IsValidIPv6Address(Address))
								{
									Buf[3] = 4;
								}
								else
								{
									Buf[3] = 1;
								}
							}
							Buf[0] = 5;
							Buf[1] = 1;
							Buf[0 + len] = (byte)((DestPort >> 8) & 0xFF);
							Buf[0 + len + 1] = (byte)(DestPort & 0xFF);
							len += 2;
							if (!SocksSendReceive(Timeout, ref Buf, len, out Rec, ref Buf, 1024, out Rec, false))
							{
								return result;
							}

							atyp = 0;
							// The second reply byte is the SOCKS5 reply code, which is 0 on
							// success.
							result = Buf[1];
							if (atyp != SOCKS5_REP_SUCCEEDED)
							{
								result = atyp;
								return result;
							}


							if (result == -1)
							{
								return result;
							}

							// The reply length depends on its address type: 10 bytes for IPv4, 4 +
							// 1 + name length + 2 for a domain name, 22 for IPv6. An unknown type
							// ends the handshake with the current result.
							switch (Buf[3])
							{
								case SOCKS5_ATYP_IPV4:
									resp = 4 + 4 + 2;
									break;
								case SOCKS5_ATYP_DOMAINNAME:
									resp = 4 + (1 + (int)Buf[4]) + 2;
									break;
								case SOCKS5_ATYP_IPV6:
									resp = 4 + 16 + 2;
									break;
								default:
									resp = -1;
									break;
							}
							if (resp == -1)
							{
								return result;
							}

							// Bytes read beyond the reply already belong to the tunnel and are
							// pushed into FBuffer.
							if (resp < Rec)
							{
								nn.ReturnData(Buf, resp, Rec - resp);
							}
						}
						else //if SOCKS4
						{
							// SOCKS4 request layout: version 4, CONNECT, port in network byte
							// order at 2..3, IPv4 address at 4..7, user id from offset 8, then a
							// zero terminator. resp is the running request length, which is 9 for
							// an empty user id.
							Buf[0] = 4;
							Buf[1] = SOCKS4_CMD_CONNECT;
							Buf[2] = (byte)((DestPort >> 8) & 0xFF);
							Buf[3] = (byte)(DestPort & 0xFF);

							len = FSocksUserCode?.Length ?? 0;
							if (len > 0)
							{
								SBUtils.__Global.Move(Encoding.UTF8.GetBytes(FSocksUserCode), 0, Buf, 8, len);
							}
							resp = len + 8 + 1;
							Buf[0 + resp - 1] = 0;

							Address = null;
							try
							{
								if (__Global.IsValidIPv4Address(DestAddress) || __Global.IsValidIPv6Address(DestAddress))
								{
									Address = DestAddress;
								}

								// SOCKS4 carries only IPv4 addresses, so an IPv6 literal is
								// cleared and handled like a hostname.
								if (__Global.IsValidIPv6Address(Address))
								{
									Address = null;
								}
							}
							catch (FormatException)
							{
							}
							if (null == Address)
							{
								// When the proxy is to resolve the name, a fixed value is written
								// into the address field and the hostname follows the user id with
								// its own terminator. User "u" and host "h.io" give resp 10 and
								// then 15.
								if (FSocksResolveAddress)
								{
									len = Hostname?.Length ?? 0;
									SBUtils.__Global.PlaceIntToByteArray(ref Buf, 4, 0xFF000000U);
									SBUtils.__Global.Move(Hostname, 0, Buf, 0 + resp, len);
									resp = resp + len + 1;
									Buf[0 + resp - 1] = 0;

								}
								else
								{
									// Local resolution for SOCKS4 always asks for IPv4; a null
									// result fails the handshake.
									Address = __Global.ResolveHostName(DestAddress, false);
									if (Address == null)
									{
										return result;
									}
									addr = __Global.GetIPAddressBytes(Address);
									SBUtils.__Global.Move(addr, 0, Buf, 4, addr?.Length ?? 0);
								}
							}
							else
							{
								__Global.GetIPAddressBytes(Address).CopyTo(Buf, 4);
							}
							if (!SocksSendReceive(Timeout, ref Buf, resp, out len, ref Buf, 1024, out len, false))
							{
								return result;
							}

							// Reply code 90 grants the request. The SOCKS4 reply is 8 bytes, and
							// anything read after it is pushed into FBuffer.
							if (Buf[1] == (byte)SOCKS4_CMD_REQUEST_GRANTED)
							{
								result = 0;
							}
							else
							{
								return result;
							}
							if (
								(result == 0) &&
								(len > 8)
							)
							{
								nn.ReturnData(Buf, 8, len - 8);
							}
						}
					}
					finally
					{
						// Any failure after the proxy connection closes the socket before the
						// failure code is returned.
						if (
							(0 != result) &&
							(nn.State == SB_ELSOCKET_STATE_CONNECTED)
						)
						{
							nn.Close(false);
						}
					}
				}

			}
			finally
			{
				// The handshake buffer and the address bytes are released on every return path.
				SBUtils.__Global.ReleaseBuffer(ref Buf);
				SBUtils.__Global.ReleaseArray(ref addr);
			}
			return result;
		}
		/// <summary>
		/// Prepares the socket for connecting. It may only run while closed or initialized. From
		/// the closed state with no socket, it creates the StreamSocket, the three wait handles,
		/// the spool lock and a 16 KB read buffer, and resets the send statistics. Returns 0 and
		/// leaves the state initialized, or returns -1 and leaves it closed.
		/// </summary>
		protected int Init(bool UseIPv6)
		{
			TElSocket nn = this;
			if ((FState != SB_ELSOCKET_STATE_CLOSED) && (FState != SB_ELSOCKET_STATE_INITIALIZED))
			{
				throw new EElSocketError(String.Format("Wrong socket state {0} in {1}", nn.State, "Init"), SB_ELSOCKET_SOCKET_STATE_INVALID, 0);
			}
			// The read-ahead buffer is emptied so no bytes from an earlier connection are served.
			FBufStart = 0;
			FBufLen = 0;
			int Result;
			if (FState == SB_ELSOCKET_STATE_CLOSED)
			{
				FState = SB_ELSOCKET_STATE_INITIALIZING;
				if (FSocket == null)
				{
					Result = 0;
					try
					{
						switch (FSktType)
						{
							case SB_ELSOCKET_TYPE_TCP:

								if (UseIPv6)
								{
									FSocket = new StreamSocket();
								}
								else
								{
									FSocket = new StreamSocket();
								}
								FSendDoneFlag = new ManualResetEvent(false);
								FRecvDoneFlag = new ManualResetEvent(false);
								FInputSpoolLock = new object();
								FReadBuffer = WindowsRuntimeBuffer.Create(16384);
								FLastSendTick = 0;
								FTotalDataSent = 0;
								FTotalSendTime = 0;
								// OutboundDataSocket and ExtraDelayBeforeClose/ExtraDelayAfterSend
								// are reset here, so values set before Init runs are lost.
								FOutboundDataSocket = false;
								FExtraDelayBeforeClose = 0;
								FExtraDelayAfterSend = 0;
								FOpDoneFlag = new ManualResetEvent(false);
								break;
						}

						if (UseIPv6)
						{
							FUsingIPv6 = true;
						}
					}
					catch (Exception)
					{
						// Any failure while creating the objects sets LastNetError to -1 and puts
						// the state back to closed.
						LastNetError = -1;
						Result = -1;
						FState = SB_ELSOCKET_STATE_CLOSED;
					}
				}
				else
				{
					Result = 0;
				}
			}
			else
			{
				Result = 0;
			}
			if (Result == 0)
			{
				FState = SB_ELSOCKET_STATE_INITIALIZED;
			}
			nn.DoSetUseNagle(false);
			
			return Result;
		}
		/// <summary>
		/// Sends sendBuf once and then collects a reply into readBuf, all within one Timeout budget
		/// counted from startTick; a Timeout of 0 means no limit. Without NeedDoubleCRLF it returns
		/// after the first chunk read. With it, reading continues until the data contains CRLF CRLF
		/// or LF LF. Returns false on timeout, poll error or send/receive failure.
		/// </summary>
		protected bool SocksSendReceive(int Timeout, ref byte[] sendBuf, int sendBufSize, out int wasSent, ref byte[] readBuf, int readBufSize, out int wasRead, bool NeedDoubleCRLF = false)
		{
			TElSocket nn = this;
			int mi;
			uint startTick, curTick;
			int r;
			int offset;
			int rr = 0;
			int i;
			byte[] r2 = null;

			wasSent = 0;
			wasRead = 0;
			startTick = (uint)SBUtils.__Global.GetTickCount();
			while (true)
			{
				curTick = SBUtils.__Global.TickDiff(startTick, (uint)SBUtils.__Global.GetTickCount());
				// Each pass passes on what is left of the budget, for example Timeout 5000 with
				// 1200 ms used gives mi = 3800. -1 is passed on when there is no limit.
				if ((Timeout > 0) && ((int)curTick >= Timeout))
				{
					return false;
				}

				if (Timeout == 0)
				{
					mi = -1;
				}
				else
				{
					mi = Timeout - (int)curTick;
				}
				r = -1;
				try
				{
					// In the send direction RTPoll only checks that the socket has an output
					// stream, so this usually succeeds on the first pass.
					if (nn.RTPoll(mi, true))
					{
						r = 1;
					}
					else
					{
						r = 0;
					}
				}
				catch (SocketException ex)
				{
					LastNetError = ex.ErrorCode;
					r = SB_SOCKERR_SOCKET_ERROR;
				}
				catch (Exception)
				{
					r = SB_SOCKERR_SOCKET_ERROR;
				}
				if ((0 != r) && (SB_SOCKERR_SOCKET_ERROR != r))
				{
					if (nn.Send(sendBuf, 0, sendBufSize, mi, ref wasSent) == SB_SOCKERR_SOCKET_ERROR)
					{
						return false;
					}
					break;
				}

				if (r == SB_SOCKERR_SOCKET_ERROR)
				{
					return false;
				}
			}

			offset = 0;
			// readBuf is zeroed before reading, so bytes left from the request sent through the
			// same buffer do not match a terminator.
			SBUtils.__Global.FillChar(readBuf, readBufSize, 0, 0);

			wasRead = 0;
			while (true)
			{
				curTick = (uint)SBUtils.__Global.GetTickCount() - startTick;
				if ((Timeout > 0) && ((int)curTick >= Timeout))
				{
					return false;
				}

				if (Timeout == 0)
				{
					mi = -1;
				}
				else
				{
					mi = Timeout - (int)curTick;
				}

				r = -1;
				try
				{
					if (nn.RTPoll(mi, false))
					{
						r = 1;
					}
					else
					{
						r = 0;
					}
				}
				catch (SocketException ex)
				{
					LastNetError = ex.ErrorCode;
					r = SB_SOCKERR_SOCKET_ERROR;
				}

				if ((0 != r) && (SB_SOCKERR_SOCKET_ERROR != r))
				{
					SBUtils.__Global.SetLength(ref r2, readBufSize);
					if (nn.Receive(ref r2, readBufSize, mi, ref rr) == SB_SOCKERR_SOCKET_ERROR)
					{
						return false;
					}
					// Each chunk is appended at offset, and readBufSize shrinks so the next
					// Receive asks only for the room that is left.
					SBUtils.__Global.Move(r2, 0, readBuf, offset, rr);
					offset += rr;
					wasRead = wasRead + rr;
					readBufSize -= rr;
					if (NeedDoubleCRLF)
					{
						// The whole received data is searched again after every chunk, so a
						// terminator split across two chunks is still found.
						for (i = 0; i <= wasRead - 4; ++i)
						{
							if (SBUtils.__Global.CompareMem(readBuf, i, SBConstants.__Global.CRLFCRLFByteArray, 0, SBConstants.__Global.CRLFCRLFByteArray?.Length ?? 0))
							{
								return true;
							}
						}
						for (i = 0; i <= wasRead - 2; ++i)
						{
							if (SBUtils.__Global.CompareMem(readBuf, i, SBConstants.__Global.LFLFByteArray, 0, SBConstants.__Global.LFLFByteArray?.Length ?? 0))
							{
								return true;
							}
						}
					}
					else
					{
						return true;
					}
				}
				else if (r == SB_SOCKERR_SOCKET_ERROR)
				{
					return false;
				}

			}
		}
		/// <summary>
		/// The stored error is cleared before it is thrown, so each asynchronous error is raised
		/// only once.
		/// </summary>
		protected void RaiseLastWinRTSocketError()
		{
			var exception = FLastWinRTSocketError;
			FLastWinRTSocketError = null;
			throw exception;
		}

		/// <summary>
		/// Cancels the pending read, if any. FLoadOp is cleared even when Cancel throws, and
		/// exceptions are swallowed so Close can go on.
		/// </summary>
		protected void RTStopReceiveLoop()
		{
			if (FLoadOp == null)
			{
				return;
			}

			try
			{
				try
				{
					FLoadOp.Cancel();
				}
				finally
				{
					FLoadOp = null;
				}
			}
			catch (Exception)
			{
				// ignore any cancellation exceptions here to keep close sequences done properly
			}
		}
		/// <summary>
		/// Blocks until the spool holds data or FRecvDoneFlag is signalled; Timeout 0 means wait
		/// without limit. It then moves up to ToReceive bytes from the spool into Data at Start.
		/// For example, 100 spooled bytes with ToReceive 40 return 40 and leave 60. With nothing
		/// spooled, a stored error is rethrown, a timed-out wait throws SocketException, and a
		/// signal without data returns 0.
		/// </summary>
		protected int RTReceive(byte[] Data, int Start, int ToReceive, int Timeout)
		{
			TElSocket nn = this;

			var waitSucceeded = false;
			byte[] helper = null;

			if ((FInputSpool?.Length ?? 0) == 0 && FLastWinRTSocketError == null)
			{
				if (FSocket == null || FSocket.InputStream == null)
				{
					throw new EElSocketError("Socket not connected");
				}

				// The flag is reset before waiting, so only a signal raised after this point wakes
				// the wait.
				FRecvDoneFlag.Reset();
				if (Timeout == 0)
				{
					waitSucceeded = FRecvDoneFlag.WaitOne();
				}
				else
				{
					waitSucceeded = FRecvDoneFlag.WaitOne(Timeout);
				}
			}

			var count = FInputSpool?.Length ?? 0;
			int result;
			if (count > 0)
			{
				result = (int)SBUtils.__Global.Min(count, ToReceive);
				SBUtils.__Global.SetLength(ref helper, result);
				result = ReadFromInputSpool(ref helper, 0, result);
				if ((helper?.Length ?? 0) != result)
				{
					throw new EElSocketError("Internal read error");
				}
				SBUtils.__Global.Move(helper, 0, Data, Start, result);
				SBUtils.__Global.ReleaseArray(ref helper);
			}
			else
			{
				if (FLastWinRTSocketError != null)
				{
					nn.RaiseLastWinRTSocketError();
				}

				if (!waitSucceeded)
				{
					throw new SocketException("Timeout");
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Reports readiness without consuming data. The send direction only checks that an output
		/// stream exists and returns true. The receive direction waits like RTReceive, except that
		/// -1 means no limit and 0 is an immediate check. Returns true when the spool holds data or
		/// the wait was signalled.
		/// </summary>
		protected bool RTPoll(int Timeout, bool SendDirection)
		{
			TElSocket nn = this;
			bool waitSucceeded, result;
			if (SendDirection)
			{
				if (FSocket == null || FSocket.OutputStream == null)
				{
					throw new EElSocketError("Socket not connected");
				}
				result = true;
			}
			else
			{
				waitSucceeded = false;
				if ((FInputSpool?.Length ?? 0) == 0 && FLastWinRTSocketError == null)
				{
					if (FSocket == null || FSocket.InputStream == null)
					{
						throw new EElSocketError("Socket not connected");
					}

					FRecvDoneFlag.Reset();
					if (Timeout == -1)
					{
						waitSucceeded = FRecvDoneFlag.WaitOne();
					}
					else
					{
						waitSucceeded = FRecvDoneFlag.WaitOne(Timeout);
					}
				}
				else if (FLastWinRTSocketError != null)
				{
					nn.RaiseLastWinRTSocketError();
				}

				result = (FInputSpool?.Length ?? 0) > 0 ? true : waitSucceeded;
			}
			return result;
		}

		/// <summary>
		/// Waits before the socket is disposed so recently written data can leave. For an outbound
		/// data socket the delay is estimated from the send statistics. Throughput is
		/// FTotalDataSent * 1000 / FTotalSendTime, or 100000 with no timing data and 1024 if the
		/// result is 0. The wait is FTotalDataSent / 8 / throughput * 1000 ms plus 500. For
		/// example, 800000 bytes at 100000 gives 1000 + 500 = 1500 ms. Other sockets use 500 ms,
		/// and ExtraDelayBeforeClose is always added.
		/// </summary>
		protected void RTWaitForOutboundDataDeliveryFacepalm(StreamSocket Socket)
		{
			try
			{
				int time;
				if (FOutboundDataSocket)
				{
					int throughput;
					if (FTotalSendTime != 0)
					{
						throughput = (int)(FTotalDataSent * 1000 / FTotalSendTime);
					}
					else
					{
						throughput = 100000;
					}
					if (throughput == 0)
					{
						throughput = 1024;
					}
					time = (int)(FTotalDataSent / 8 / throughput * 1000);
					if (time == 0)
					{
						time = 500;
					}
					time += 500;
				}
				else
				{
					time = 500;
				}
				time += FExtraDelayBeforeClose;

				// The wait happens only if the last send was less than the computed time ago. It
				// can end early when FSendDoneFlag is signalled after the reset.
				if ((int)SBUtils.__Global.TickDiff(FLastSendTick, (uint)SBUtils.__Global.GetTickCount()) < time)
				{
					FSendDoneFlag.Reset();
					FSendDoneFlag.WaitOne(time);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Completion callbacks only signal the waiting thread; the waiter checks the operation
		/// status itself.
		/// </summary>
		protected void HandleConnectAsyncCompleted(IAsyncAction AsyncInfo, AsyncStatus Status)
		{
			FOpDoneFlag.Set();
		}

		protected void HandleSendCompleted(IAsyncOperationWithProgress<uint, uint> AsyncInfo, AsyncStatus Status)
		{
			FSendDoneFlag.Set();
		}

		protected void HandleFlushCompleted(IAsyncOperation<bool> AsyncInfo, AsyncStatus Status)
		{
			FSendDoneFlag.Set();
		}

		/// <summary>
		/// Appends Len bytes from Buf at StartIndex to the end of the spool under FInputSpoolLock,
		/// growing the array.
		/// </summary>
		protected void WriteToInputSpool(byte[] Buf, int StartIndex, int Len)
		{
			Monitor.Enter(FInputSpoolLock);
			try
			{
				var origin = FInputSpool?.Length ?? 0;
				SBUtils.__Global.SetLength(ref FInputSpool, origin + Len);
				Array.Copy(Buf, StartIndex, FInputSpool, origin, Len);
			}
			finally
			{
				Monitor.Exit(FInputSpoolLock);
			}
		}

		/// <summary>
		/// Removes up to Len bytes from the front of the spool into Buf at StartIndex, shifts the
		/// rest down and shrinks the array, all under the lock. Returns the number copied, which is
		/// 0 on an empty spool.
		/// </summary>
		protected int ReadFromInputSpool(ref byte[] Buf, int StartIndex, int Len)
		{
			Monitor.Enter(FInputSpoolLock);
			int result;
			try
			{
				result = (int)SBUtils.__Global.Min(Len, FInputSpool?.Length ?? 0);
				if (result > 0)
				{
					Array.Copy(FInputSpool, 0, Buf, StartIndex, result);
					Array.Copy(FInputSpool, result, FInputSpool, 0, (FInputSpool?.Length ?? 0) - result);
					SBUtils.__Global.SetLength(ref FInputSpool, (FInputSpool?.Length ?? 0) - result);
				}
			}
			finally
			{
				Monitor.Exit(FInputSpoolLock);
			}
			return result;
		}

		/// <summary>
		/// Drains incoming data before shutdown. It stops when a read returns 0, an error other
		/// than "would block" occurs, or the measured elapsed milliseconds reach Timeout; 0 means
		/// no limit. A "would block" result, returned or thrown, sleeps 200 ms and tries again.
		/// </summary>
		protected void PollRemainingDataForShutdown(int Timeout)
		{
			TElSocket nn = this;
			int sec, r;
			DateTime t;
			int Len;
			byte[] input = null;
			sec = 0;
			Len = 0x10000;
			SBUtils.__Global.SetLength(ref input, Len);
			nn.SetNonBlocking();
			try
			{
				while (true)
				{
					if (!(
						(sec < Timeout) ||
						(Timeout == 0)
					))
					{
						break;
					}

					t = DateTime.Now;
					try
					{
						r = nn.InternalReceive(ref input, Len, Timeout);
						if (r == 0)
						{
							break;
						}
						if (r == SB_SOCKERR_SOCKET_ERROR)
						{
							int ee = LastNetError;
							if ((ee == SB_SOCKERR_EWOULDBLOCK))
							{
								SBThreading.__Global.Sleep(200);
							}
							else break;
						}
					}
					catch (SocketException ex)
					{
						if (ex.ErrorCode == SB_SOCKERR_EWOULDBLOCK)
						{
							SBThreading.__Global.Sleep(200);
						}
						else break;
					}
					catch (Exception)
					{
						break;
					}
					sec = sec + (int)Math.Round((DateTime.Now - t).TotalMilliseconds + 0.5);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref input);
			}
		}

		/// <summary>
		/// Stores the Nagle setting and forwards it to DoSetUseNagle.
		/// </summary>
		protected void IntSetUseNagle(bool Value)
		{
			TElSocket nn = this;
			FUseNagle = Value;
			nn.DoSetUseNagle(Value);
		}
		/// <summary>
		/// Reads up to DataLen bytes into Data at offset 0 through RTReceive. Exceptions pass
		/// through to the caller, and Receive catches them.
		/// </summary>
		protected int InternalReceive(ref byte[] Data, int DataLen, int Timeout)
		{
			TElSocket nn = this;
			int result = nn.RTReceive(Data, 0, DataLen, Timeout);
			return result;
		}

		/// <summary>
		/// The address can change only while connecting, initialized or closed. It is trimmed and
		/// converted to its ASCII (Punycode) form, which HostName receives in AsyncConnect;
		/// GetAddress converts it back to Unicode.
		/// </summary>
		protected void SetAddress(string Value)
		{
			TElSocket nn = this;
			if (
				FState != SB_ELSOCKET_STATE_CONNECTING &&
				FState != SB_ELSOCKET_STATE_INITIALIZED &&
				FState != SB_ELSOCKET_STATE_CLOSED
			)
			{
				throw new EElSocketError(String.Format("Wrong socket state {0} in {1}", nn.State, "SetAddress"), SB_ELSOCKET_SOCKET_STATE_INVALID, 0);
			}
			FRemoteAddress = SBPunycode.__Global.ToASCII(SBStrUtils.__Global.StringTrim(Value));
		}
		protected string GetAddress()
		{
			var result = SBPunycode.__Global.ToUnicode(FRemoteAddress);
			return result;
		}

		/// <summary>
		/// Copies the given headers into the socket's own list instead of keeping the caller's
		/// object.
		/// </summary>
		protected void SetWebTunnelRequestHeaders(SBStringList.TElStringList Value)
		{
			FWebTunnelRequestHeaders.Assign(Value);
		}

		/// <summary>
		/// Stored in ASCII (Punycode) form, like the target address, but without a state check.
		/// </summary>
		protected void SetWebTunnelAddress(string Value)
		{
			FWebTunnelAddress = SBPunycode.__Global.ToASCII(Value);
		}

		protected string GetWebTunnelAddress()
		{
			var result = SBPunycode.__Global.ToUnicode(FWebTunnelAddress);
			return result;
		}

		/// <summary>
		/// Same state rule as SetAddress.
		/// </summary>
		protected void SetPort(int Value)
		{
			TElSocket nn = this;
			if (
				FState != SB_ELSOCKET_STATE_CONNECTING &&
				FState != SB_ELSOCKET_STATE_INITIALIZED &&
				FState != SB_ELSOCKET_STATE_CLOSED
			)
			{
				throw new EElSocketError(String.Format("Wrong socket state {0} in {1}", nn.State, "SetPort"), SB_ELSOCKET_SOCKET_STATE_INVALID, 0);
			}

			FRemotePort = Value;
		}

		/// <summary>
		/// SOCKS and web tunnelling exclude each other: turning one on turns the other off, while
		/// turning one off leaves the other unchanged.
		/// </summary>
		protected void SetUseSocks(bool Value)
		{
			TElSocket nn = this;
			FUseSocks = Value;
			if (Value)
			{
				nn.UseWebTunneling = false;
			}
		}

		protected void SetUseWebTunneling(bool Value)
		{
			TElSocket nn = this;
			FUseWebTunneling = Value;
			if (Value)
			{
				nn.UseSocks = false;
			}
		}

		/// <summary>
		/// The type can change only while closed; setting the current value again is allowed in any
		/// state.
		/// </summary>
		protected void SetSocketType(int Value)
		{
			TElSocket nn = this;
			if (FSktType != Value)
			{
				if (FState != SB_ELSOCKET_STATE_CLOSED)
				{
					throw new EElSocketError(String.Format("Wrong socket state {0} in {1}", nn.State.ToString(), "SetSocketType"), SB_ELSOCKET_SOCKET_STATE_INVALID, 0);
				}
				FSktType = Value;
			}
		}

		/// <summary>
		/// Through a proxy the native peer is the proxy, so an empty string is returned. Otherwise
		/// FSocket must be connected to read the peer's display name.
		/// </summary>
		protected string GetRemoteAddress()
		{
			string result;
			if (FUseSocks || FUseWebTunneling)
			{
				result = "";
				return result;
			}
			result = FSocket.Information.RemoteAddress.DisplayName;
			return result;
		}

		// Constructor
		public TElSocket() : base()
		{
			FUseIPv6 = false;
			FUsingIPv6 = false;
			FSktType = SB_ELSOCKET_TYPE_TCP;
			FState = SB_ELSOCKET_STATE_CLOSED;

			// FBuffer starts at 16 KB, which is also the chunk size Receive reads into it when no
			// speed limit is set.
			SBUtils.__Global.SetLength(ref FBuffer, 16384);

			// SOCKS5 is the default protocol for SocksConnect.
			FSocksVersion = SB_SOCKS5;

			FProxyResult = 0;
			FShuttingDown = false;
			LastNetError = 0;
			FBandwidthPolicy = SB_BANDWIDTH_POLICY_COMMON;
			// The request header list starts with one User-agent line, which goes out with every
			// CONNECT request.
			FWebTunnelRequestHeaders = new SBStringList.TElStringList();
			FWebTunnelRequestHeaders.Add("User-agent: ZalreNo");
			FWebTunnelResponseHeaders = new SBStringList.TElStringList();
			FWebTunnelResponseBody = "";
			FWebTunnelResponseBodyLen = 0;
			FActivateReadLoop = true;
		}

		// Destructor
		public override void Destroy()
		{
			// Closes the connection first, then frees both header lists and the read-ahead buffer
			// before the base class cleanup.
			TElSocket nn = this;
			nn.Close(false);
			object list = FWebTunnelRequestHeaders;
			SBUtils.__Global.FreeAndNil(ref list);
			FWebTunnelRequestHeaders = (SBStringList.TElStringList)list;
			list = FWebTunnelResponseHeaders;
			SBUtils.__Global.FreeAndNil(ref list);
			FWebTunnelResponseHeaders = (SBStringList.TElStringList)list;
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			base.Destroy();
		}
		/// <summary>
		/// Closes with a 60000 ms timeout.
		/// </summary>
		public void Close(bool Forced)
		{
			TElSocket nn = this;
			nn.Close(Forced, 60000);
		}
		/// <summary>
		/// FSocket is detached before the slow steps, so later calls see no socket. The method then
		/// waits for outbound delivery, cancels any pending read, disposes the socket, drops the
		/// read buffer and marks the socket closed. Called during initialization without a socket,
		/// it only records CloseRequest and sets the state to closed. LastNetError is reset in
		/// every case.
		/// </summary>
		public void Close(bool Forced, int Timeout)
		{
			TElSocket nn = this;
			if (FSocket != null)
			{
				FBufStart = 0;
				FBufLen = 0;

				var socket = FSocket;
				FSocket = null;

				nn.RTWaitForOutboundDataDeliveryFacepalm(socket);

				if (FLoadOp != null)
				{
					nn.RTStopReceiveLoop();
				}

				socket.Dispose();

				FReadBuffer.Length = 0;
				FReadBuffer = null;

				FUsingIPv6 = false;
				FState = SB_ELSOCKET_STATE_CLOSED;
			}
			else if (FState == SB_ELSOCKET_STATE_INITIALIZING)
			{
				CloseRequest = true;
				FState = SB_ELSOCKET_STATE_CLOSED;
			}
			LastNetError = 0;
		}
		/// <summary>
		/// Connects FSocket directly to FRemoteAddress:Port. It calls Init first when there is no
		/// socket, and blocks on FOpDoneFlag up to Timeout (0 means no limit). Exceptions are
		/// turned into return codes: an EElSocketError gives its ErrorCode, another exception its
		/// HResult or -1. Only a 0 result moves the state to connected and starts the bandwidth
		/// windows.
		/// </summary>
		public int AsyncConnect(int Timeout)
		{
			TElSocket nn = this;

			FProxyResult = 0;

			if (((FState != SB_ELSOCKET_STATE_CLOSED)
			&&
			(FState != SB_ELSOCKET_STATE_INITIALIZED))
			&&
			(FState != SB_ELSOCKET_STATE_CONNECTING))
			{
				throw new EElSocketError(String.Format("Wrong socket state {0} in {1}", nn.State, "AsyncConnect"), SB_ELSOCKET_SOCKET_STATE_INVALID, 0);
			}

			if (FSocket == null)
			{
				nn.SocketType = SB_ELSOCKET_TYPE_TCP;
				if (nn.Init(nn.UseIPv6) != 0)
				{
					throw new EElSocketError("Not a socket", SB_ELSOCKET_SOCKET_NOT_ASSIGNED, 0);
				}
			}

			// The spool is emptied so data from a previous connection is never returned.
			SBUtils.__Global.SetLength(ref FInputSpool, 0);

			bool waitSucceeded;
			var hostName = new HostName(FRemoteAddress);
			IAsyncAction connOp;
			int result;
			try
			{
				connOp = FSocket.ConnectAsync(hostName, nn.Port.ToString());
				try
				{
					connOp.Completed = HandleConnectAsyncCompleted;
					// When the operation has already completed there is nothing to wait for;
					// otherwise the handler signals FOpDoneFlag.
					if (connOp.Status != AsyncStatus.Completed)
					{
						if (Timeout == 0)
						{
							waitSucceeded = FOpDoneFlag.WaitOne();
						}
						else
						{
							waitSucceeded = FOpDoneFlag.WaitOne(Timeout);
						}

						// Reset it for successive operations
						FOpDoneFlag.Reset();

						if (!waitSucceeded)
						{
							// On timeout the connect is cancelled and the error code is 10060,
							// which the catch below stores in LastNetError and returns.
							connOp.Cancel();
							throw new EElSocketError("Timeout", SB_SOCKERR_ETIMEDOUT, 0);
						}

						if (connOp.Status != AsyncStatus.Completed)
						{
							throw connOp.ErrorCode;
						}
					}
				}
				finally
				{
					// The operation is closed whether it completed, failed or timed out.
					connOp.Close();
				}
				FSessionStartTick = (uint)SBUtils.__Global.GetTickCount();

				// The read side is started only after a successful connect, so FInputSpool begins
				// to fill from here.
				nn.RTStartReceiveLoop();

				result = 0;
			}
			catch (EElSocketError ex)
			{
				LastNetError = ex.ErrorCode;
				result = LastNetError;
			}
			catch (Exception e)
			{
				if (e.HResult != 0)
				{
					LastNetError = e.HResult;
					result = e.HResult;
				}
				else
				{
					LastNetError = -1;
					result = -1;
				}
			}
			if (result == 0)
			{
				FState = SB_ELSOCKET_STATE_CONNECTED;
			}
			if (FState == SB_ELSOCKET_STATE_CONNECTED)
			{
				DoAfterConnect();
			}
			return result;
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		public static void FinalizeWinSock()
		{
		}
		/// <summary>
		/// Does nothing.
		/// </summary>
		public static void InitializeWinSock()
		{
		}
		/// <summary>
		/// Resolves Host through ResolveHostName, honouring the IPv6 preference.
		/// </summary>
		public string IPFromHost(string Host, bool UseIPv6)
		{
			string result = __Global.ResolveHostName(Host, UseIPv6);
			return result;
		}
		/// <summary>
		/// Requires a connected socket. Unread bytes in FBuffer are served first, up to DataLen;
		/// for example, 10 unread and DataLen 4 return 4 and advance FBufStart by 4. Otherwise the
		/// speed limit sets how many bytes may be read now. The method reads either directly into
		/// Data or into FBuffer and then calls itself to copy out. Returns 0 with Received set, or
		/// an error code with Received 0.
		/// </summary>
		public int Receive(ref byte[] Data, int DataLen, int Timeout, ref int Received)
		{
			TElSocket nn = this;
			int _result;
			if (nn.State != SB_ELSOCKET_STATE_CONNECTED)
			{
				throw new EElSocketError(String.Format("Wrong socket state {0} in {1}", nn.State, "Receive"), SB_ELSOCKET_SOCKET_STATE_INVALID, 0);
			}
			int bytesRec, now;
			if (FBufLen > FBufStart)
			{
				_result = SB_SOCKERR_NO_ERROR;


				if (FBufLen - FBufStart > DataLen)
				{
					Received = DataLen;
				}
				else
				{
					Received = FBufLen - FBufStart;
				}
				SBUtils.__Global.Move(FBuffer, FBufStart, Data, 0, Received);
				if (Received < (FBufLen - FBufStart))
				{
					FBufStart += Received;
				}
				else
				{
					FBufStart = 0;
					FBufLen = 0;
				}
			}
			else
			{
				if (FIncomingSpeedLimit > 0)
				{
					if (FBandwidthPolicy == SB_BANDWIDTH_POLICY_COMMON)
					{
						bytesRec = 0;
						now = SBUtils.__Global.GetTickCount();
						while (true)
						{
							// Rate limiting: a new one-second window resets the count. Inside the
							// current window the allowance is limit minus bytes already counted;
							// for example, limit 1000 with 700 counted and DataLen 500 allows 300.
							// With no allowance left, it sleeps 100 ms and checks again.
							if (SBUtils.__Global.TickDiff((uint)FblLastRecvTime, (uint)now) >= 1000)
							{
								// New time period
								FblLastRecvSize = 0;
								bytesRec = (int)SBUtils.__Global.Min(DataLen, FIncomingSpeedLimit);
								FblLastRecvTime = now;
								break;
							}
							else
							{
								bytesRec = (int)SBUtils.__Global.Min(DataLen, FIncomingSpeedLimit - FblLastRecvSize);
								if (bytesRec <= 0)
								{
									SBThreading.__Global.Sleep(100);
									now = SBUtils.__Global.GetTickCount();
								}
								else break;
							}
						}
					}
					else
					{
						bytesRec = DataLen;
					}
				}
				else
				{
					bytesRec = DataLen;
				}

				try
				{
					// Requests larger than FBuffer go straight into Data. Smaller ones fill
					// FBuffer, using all of it when no limit is set, so later calls can be served
					// from the buffer.
					if (bytesRec > (FBuffer?.Length ?? 0))
					{
						_result = nn.InternalReceive(ref Data, bytesRec, Timeout);
						// counting received bytes right away
						FblLastRecvSize += _result;
					}
					else
					{
						if (FIncomingSpeedLimit == 0)
						{
							bytesRec = FBuffer?.Length ?? 0;
						}
						_result = nn.InternalReceive(ref FBuffer, bytesRec, Timeout);
						// counting received bytes right away
						FblLastRecvSize += _result;
						FBufLen = _result;
						if (FBufLen > 0)
						{
							// FBuffer now holds data, so the call to itself takes the buffered
							// branch and fills Data and Received.
							nn.Receive(ref Data, DataLen, Timeout, ref Received);
						}
						else
						{
							Received = 0;
						}
						return 0;
					}
				}
				catch (SocketException ex)
				{
					Received = 0;
					LastNetError = ex.ErrorCode;
					_result = SB_SOCKERR_SOCKET_ERROR;
				}
				catch (Exception)
				{
					Received = 0;
					LastNetError = SB_SOCKERR_SOCKET_ERROR;
					_result = SB_SOCKERR_SOCKET_ERROR;
				}

				// A SocketException returns its code, and any other exception returns -1, both
				// through LastNetError.
				if (_result == SB_SOCKERR_SOCKET_ERROR)
				{
					Received = 0;
					_result = LastNetError;
				}
				else
				{
					Received = _result;
					_result = SB_SOCKERR_NO_ERROR;
				}
			}

			return _result;
		}
		/// <summary>
		/// Requires a connected socket. It sends at most what the outgoing speed limit allows in
		/// one RTSend call, so Sent can be less than Len. Returns 0 with Sent set and the window
		/// count increased, or LastNetError with Sent 0.
		/// </summary>
		public int Send(byte[] Data, int Start, int Len, int Timeout, ref int Sent)
		{
			TElSocket nn = this;

			if (nn.State != SB_ELSOCKET_STATE_CONNECTED)
			{
				throw new EElSocketError(String.Format("Wrong socket state {0} in {1}", nn.State, "Send"), SB_ELSOCKET_SOCKET_STATE_INVALID, 0);
			}
			int result, bytesSent, now;
			int BytesLeft = Len;
			if (FOutgoingSpeedLimit > 0)
			{
				if (FBandwidthPolicy == SB_BANDWIDTH_POLICY_COMMON)
				{
					bytesSent = 0;
					now = SBUtils.__Global.GetTickCount();
					while (true)
					{
						if (SBUtils.__Global.TickDiff((uint)FblLastSentTime, (uint)now) >= 1000)
						{
							// New time period
							FblLastSentSize = 0;
							bytesSent = (int)SBUtils.__Global.Min(BytesLeft, FOutgoingSpeedLimit);
							FblLastSentTime = now;
							break;
						}
						else
						{
							bytesSent = (int)SBUtils.__Global.Min(BytesLeft, FOutgoingSpeedLimit - FblLastSentSize);
							if (bytesSent <= 0)
							{
								SBThreading.__Global.Sleep(100);
								now = SBUtils.__Global.GetTickCount();
							}
							else break;
						}
					}
				}
				else bytesSent = BytesLeft;
			}
			else bytesSent = BytesLeft;
			try
			{
				result = nn.RTSend(Data, Start, bytesSent, Timeout);
			}
			catch (SocketException ex)
			{
				LastNetError = ex.ErrorCode;
				result = SB_SOCKERR_SOCKET_ERROR;
			}
			catch (Exception)
			{
				LastNetError = SB_SOCKERR_SOCKET_ERROR;
				result = SB_SOCKERR_SOCKET_ERROR;
			}
			if (result == SB_SOCKERR_SOCKET_ERROR)
			{
				Sent = 0;
				result = LastNetError;
			}
			else
			{
				Sent = result;
				FblLastSentSize += Sent;
				result = SB_SOCKERR_NO_ERROR;
			}

			return result;
		}
		/// <summary>
		/// Chooses the connect path: SOCKS when UseSocks is set, HTTP CONNECT when UseWebTunneling
		/// is set, otherwise a direct AsyncConnect. HTTPConnect is retried once when it fails and
		/// nextHeader is non-empty.
		/// </summary>
		public int Connect(int Timeout)
		{
			TElSocket nn = this;
			int r = 0;

			FProxyResult = 0;
			if (FUseSocks)
			{
				r = nn.SocksConnect(Timeout);
			}
			else if (FUseWebTunneling)
			{
				string nextHeader = "";
				r = nn.HTTPConnect(Timeout, ref nextHeader);
				if (r != 0 && nextHeader.Length > 0)
				{
					r = nn.HTTPConnect(Timeout, ref nextHeader);
				}
			}
			else
			{
				r = nn.AsyncConnect(Timeout);
			}
			return r;
		}

		/// <summary>
		/// Buffered read-ahead counts as readable without checking the state. Otherwise the socket
		/// must be connected. With WaitTime 0 and the current window's incoming allowance used up,
		/// it returns false without polling. Otherwise RTPoll waits up to WaitTime, where 0 is an
		/// immediate check.
		/// </summary>
		public bool CanReceive(int WaitTime = 0)
		{
			TElSocket nn = this;
			int Now;
			bool result;
			if (FBufLen > FBufStart)
			{
				result = true;
				return result;
			}
			if (((nn.State != SB_ELSOCKET_STATE_CONNECTED)
			&&
			(FSktType == SB_ELSOCKET_TYPE_TCP)))
			{
				throw new EElSocketError(String.Format("Wrong socket state {0} in {1}", nn.State, "CanReceive"), SB_ELSOCKET_SOCKET_STATE_INVALID, 0);
			}
			if (FIncomingSpeedLimit > 0)
			{
				Now = SBUtils.__Global.GetTickCount();
				if ((FBandwidthPolicy == SB_BANDWIDTH_POLICY_COMMON)
				&&
				(WaitTime == 0)
				&&
				(SBUtils.__Global.TickDiff((uint)FblLastRecvTime, (uint)Now) < 1000)
				&&
				(FblLastRecvSize >= FIncomingSpeedLimit)
				)
				{
					result = false;
					return result;
				}
			}

			result = nn.RTPoll(WaitTime, false);
			return result;
		}
		/// <summary>
		/// Checks only the state and the outgoing speed allowance, and returns true without probing
		/// the socket.
		/// </summary>
		public bool CanSend(int WaitTime = 0)
		{
			TElSocket nn = this;
			int Now;
			bool result;
			if (((nn.State != SB_ELSOCKET_STATE_CONNECTED) && (FSktType == SB_ELSOCKET_TYPE_TCP)))
			{
				throw new EElSocketError(String.Format("Wrong socket state {0} in {1}", nn.State, "CanSend"), SB_ELSOCKET_SOCKET_STATE_INVALID, 0);
			}
			if (FOutgoingSpeedLimit > 0)
			{
				Now = SBUtils.__Global.GetTickCount();
				if ((FBandwidthPolicy == SB_BANDWIDTH_POLICY_COMMON)
				&&
				(WaitTime == 0)
				&&
				(SBUtils.__Global.TickDiff((uint)FblLastSentTime, (uint)Now) < 1000)
				&&
				(FblLastSentSize >= FOutgoingSpeedLimit)
				)
				{
					result = false;
					return result;
				}
			}

			result = true;
			return result;
		}

		/// <summary>
		/// Returns the value of the Proxy-Authenticate header after its first space, up to CR.
		/// "Proxy-Authenticate: Basic realm=\"x\"\r\n" yields realm="x". It returns "" when the
		/// header is missing.
		/// </summary>
		private string GetCorrectAuthenticate(byte[] Buf)
		{
			string text;
			int pos, i;
			string result = "";
			text = SBUtils.__Global.StringOfBytes(Buf);
			pos = text.IndexOf("Proxy-Authenticate:");
			if (pos >= 0)
			{
				text = text.Remove(0, pos + "Proxy-Authenticate:".Length + 1);
				pos = text.IndexOf(' ');
				text = text.Remove(0, pos + 1);
				for (i = 0; i < (text?.Length ?? 0); i++)
				{
					if (text[i] == '\r')
					{
						break;
					}
					result += new string(text[i], 1);
				}
			}
			return result;
		}

		/// <summary>
		/// Takes the text after "Content-Length:" and one more character, up to the first CRLF.
		/// "Content-Length: 123\r\n" gives 123. The name match is case-sensitive, and -1 is the
		/// fallback when the header is missing or the value is not a number.
		/// </summary>
		private int GetContentLength(byte[] Buf)
		{
			string text, value;
			int pos, i;
			value = "";
			text = SBUtils.__Global.StringOfBytes(Buf);
			pos = text.IndexOf("Content-Length:");
			if (pos >= 0)
			{
				text = text.Remove(0, pos + "Content-Length:".Length + 1);
				pos = text.IndexOf("\r\n");
				text = text.Remove(pos, text.Length - pos);
				for (i = 0; i < (text?.Length ?? 0); i++)
				{
					if (text[i] == '\r')
					{
						break;
					}
					value += new string(text[i], 1);
				}
			}
			return SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.Trim(value), -1);
		}

		/// <summary>
		/// Splits a reply at CRLF CRLF. Without the separator nothing changes. Otherwise the bytes
		/// after it become FWebTunnelResponseBody and FWebTunnelResponseBodyLen, and each header
		/// line after the status line is added to FWebTunnelResponseHeaders. For example, "HTTP/1.1
		/// 200 OK\r\nA: 1\r\nB: 2\r\n\r\nxy" gives body "xy" and headers "A: 1" and "B: 2".
		/// </summary>
		private void ParseWebTunnelResponse(byte[] Buf, int Size)
		{
			byte[] data = null;
			byte[] body;
			string header;
			int headersEnd, crlfLen, lineStart, nextLine;
			SBUtils.__Global.SetLength(ref data, Size);
			SBUtils.__Global.Move(Buf, 0, data, 0, Size);
			headersEnd = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, data, 0);
			if (headersEnd < 0)
			{
				return;
			}
			int separatorLen = SBConstants.__Global.CRLFCRLFByteArray?.Length ?? 0;
			body = SBStrUtils.__Global.SBCopy(data, headersEnd + separatorLen, (data?.Length ?? 0) - (headersEnd + separatorLen));
			FWebTunnelResponseBody = SBUtils.__Global.StringOfBytes(body);
			FWebTunnelResponseBodyLen = body?.Length ?? 0;
			SBUtils.__Global.SetLength(ref data, headersEnd);
			crlfLen = SBConstants.__Global.CRLFByteArray?.Length ?? 0;
			nextLine = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFByteArray, data, 0);
			if (nextLine >= 0)
			{
				nextLine += crlfLen;
			}
			else
			{
				// When the header block has no CRLF at all, parsing starts at 0, so the status
				// line itself is added as a header.
				nextLine = 0;
			}
			do
			{
				lineStart = nextLine;
				nextLine = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFByteArray, data, nextLine);
				if (nextLine == -1)
				{
					header = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(data, lineStart, headersEnd - lineStart));
				}
				else
				{
					header = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(data, lineStart, nextLine - lineStart));
					nextLine += crlfLen;
				}
				FWebTunnelResponseHeaders.Add(header);
			} while (nextLine != -1);
			SBUtils.__Global.ReleaseArray(ref body);
		}

		/// <summary>
		/// Collects up to Count body bytes through Receive in 64 KB reads. It stops when Count is
		/// reached, a read fails or returns nothing, or the measured elapsed time reaches Timeout
		/// (0 means no limit). Each read gets the remaining time.
		/// </summary>
		private byte[] ReadWebTunnelResponseBody(int Timeout, int Count)
		{
			TElSocket nn = this;
			int elapsed, total, oldLen, bufSize, res;
			DateTime started;
			int received = 0;
			byte[] buf = null;
			byte[] result = null;
			SBUtils.__Global.SetLength(ref result, 0);
			elapsed = 0;
			total = 0;
			bufSize = 0x10000;
			SBUtils.__Global.SetLength(ref buf, bufSize);
			try
			{
				while (((elapsed < Timeout) || (Timeout == 0)) && (total < Count))
				{
					started = DateTime.Now;
					res = nn.Receive(ref buf, bufSize, Timeout == 0 ? 0 : Timeout - elapsed, ref received);
					if ((res == 0) && (received > 0))
					{
						total += received;
						oldLen = result?.Length ?? 0;
						SBUtils.__Global.SetLength(ref result, oldLen + received);
						SBUtils.__Global.Move(buf, 0, result, oldLen, received);
					}
					else
					{
						break;
					}
					elapsed = elapsed + (int)Math.Round((DateTime.Now - started).TotalMilliseconds + 0.5);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseBuffer(ref buf);
			}
			return result;
		}

		#region props
		public string RemoteAddress
		{
			get
			{
				TElSocket nn = this;
				string result = nn.GetRemoteAddress();
				return result;
			}
		}
		/// <summary>
		/// HTTP status code of the last CONNECT reply; 0 after a SOCKS or direct connect.
		/// </summary>
		public int ProxyResult
		{
			get
			{
				return FProxyResult;
			}
		}
		public int SocketType
		{
			get
			{
				return FSktType;
			}
			set
			{
				TElSocket nn = this;
				nn.SetSocketType(value);
			}
		}
		public int State
		{
			get
			{
				return FState;
			}
		}
		public bool UsingIPv6
		{
			get
			{
				return FUsingIPv6;
			}
		}
		public StreamSocket NativeSocket
		{
			get { return FSocket; }
		}
		/// <summary>
		/// Reads give the Unicode form of the stored ASCII address; writes follow SetAddress's
		/// state rule.
		/// </summary>
		public string Address
		{
			get
			{
				TElSocket nn = this;
				string result = nn.GetAddress();
				return result;
			}
			set
			{
				TElSocket nn = this;
				nn.SetAddress(value);
			}
		}
		public int Port
		{
			get
			{
				return FRemotePort;
			}
			set
			{
				TElSocket nn = this;
				nn.SetPort(value);
			}
		}
		/// <summary>
		/// Maximum bytes received per one-second window; 0 or less turns the limit off.
		/// </summary>
		public int IncomingSpeedLimit
		{
			get
			{
				return FIncomingSpeedLimit;
			}
			set
			{
				FIncomingSpeedLimit = value;
			}
		}
		/// <summary>
		/// Maximum bytes sent per one-second window; 0 or less turns the limit off.
		/// </summary>
		public int OutgoingSpeedLimit
		{
			get
			{
				return FOutgoingSpeedLimit;
			}
			set
			{
				FOutgoingSpeedLimit = value;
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
		public bool UseSocks
		{
			get
			{
				return FUseSocks;
			}
			set
			{
				TElSocket nn = this;
				nn.SetUseSocks(value);
			}
		}
		public bool UseIPv6
		{
			get
			{
				return FUseIPv6;
			}
			set
			{
				FUseIPv6 = value;
			}
		}
		/// <summary>
		/// The setter only stores the value and does not call DoSetUseNagle.
		/// </summary>
		public bool UseNagle
		{
			get
			{
				return FUseNagle;
			}
			set
			{
				FUseNagle = value;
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
				TElSocket nn = this;
				nn.SetUseWebTunneling(value);
			}
		}
		public string WebTunnelAddress
		{
			get
			{
				TElSocket nn = this;
				string result = nn.GetWebTunnelAddress();
				return result;
			}
			set
			{
				TElSocket nn = this;
				nn.SetWebTunnelAddress(value);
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
		/// The setter copies the given list into the socket's own list.
		/// </summary>
		public SBStringList.TElStringList WebTunnelRequestHeaders
		{
			get
			{
				return FWebTunnelRequestHeaders;
			}
			set
			{
				TElSocket nn = this;
				nn.SetWebTunnelRequestHeaders(value);
			}
		}
		/// <summary>
		/// Filled by the last HTTP CONNECT reply and cleared at the start of each one.
		/// </summary>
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
		/// <summary>
		/// Makes Close use the throughput-based wait instead of the fixed 500 ms.
		/// </summary>
		public bool OutboundDataSocket
		{
			get
			{
				return FOutboundDataSocket;
			}
			set
			{
				FOutboundDataSocket = value;
			}
		}
		public int ExtraDelayBeforeClose
		{
			get
			{
				return FExtraDelayBeforeClose;
			}
			set
			{
				FExtraDelayBeforeClose = value;
			}
		}
		public int ExtraDelayAfterSend
		{
			get
			{
				return FExtraDelayAfterSend;
			}
			set
			{
				FExtraDelayAfterSend = value;
			}
		}
		public bool ActivateReadLoop
		{
			get
			{
				return FActivateReadLoop;
			}
			set
			{
				FActivateReadLoop = value;
			}
		}

		#endregion
	}
}
