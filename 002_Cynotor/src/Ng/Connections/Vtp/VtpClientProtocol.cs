/*
 * Implements the client side of a multiplexed tunnelling protocol over one proxy connection. Up to
 * 255 numbered channels share a byte stream, and each frame starts with one header byte: 0 for a
 * control message, or the channel number for channel traffic. rxDecodeFromProxy buffers incoming
 * bytes and cuts out complete frames. It routes control messages to handleProxyMessage, TCP-type
 * channel frames to handleSessionMessage, and RTP frames straight to the context. The tx methods
 * claim a free channel, mark it ACTIVE and send a control request; proxy replies later move the
 * channel back to FREE. channelsInUse counts claimed channels, and the context is told when it
 * drops to zero; all sends share one sendBuffer and reused message objects, so each message is
 * built and sent before the next is started.
 */
using System;
using System.Linq;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Messaging;
using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.Connections.Vtp.Private;

namespace Cynotor.Ng.Connections.Vtp
{
	public class VtpClientProtocol
	{
		/// <summary>
		/// Header byte value that marks a control message; channel numbers start at 1, so 0 never
		/// names a channel.
		/// </summary>
		private const short VTP_MESSAGE = 0;

		/// <summary>
		/// Channel table; index i holds channel number i+1, so the numbers 1..255 fit the single
		/// header byte.
		/// </summary>
		private ChannelInfo[] channels = new ChannelInfo[255];

		/// <summary>
		/// Receives every decoded event (session data, RTP data, session end, refusal, connect
		/// results) and is told when the last claimed channel is released.
		/// </summary>
		private VtpPrivate context;

		/// <summary>
		/// Reusable control messages: tx is cleared and refilled before each send, and rx is
		/// overwritten by each decode.
		/// </summary>
		private VtpClientMessage txMessage = new VtpClientMessage();
		private VtpClientMessage rxMessage = new VtpClientMessage();

		/// <summary>
		/// The same reuse applies to the per-channel session messages carried on TCP-type channels.
		/// </summary>
		private VtpSessionMessage txSessionMessage = new VtpSessionMessage();
		private VtpSessionMessage rxSessionMessage = new VtpSessionMessage();

		/// <summary>
		/// Initial buffer size and the largest chunk passed to one Send call; bigger frames are
		/// split into pieces of this size.
		/// </summary>
		private const int MAX_LENGTH = 16384;

		/// <summary>
		/// sendBuffer is shared by sendMessage and both RTP send methods and only ever grows.
		/// recvBuffer holds unparsed stream bytes and is grown, replaced or set to null by
		/// rxDecodeFromProxy.
		/// </summary>
		private byte[] sendBuffer = new byte[MAX_LENGTH];
		private byte[] recvBuffer = new byte[MAX_LENGTH];

		/// <summary>
		/// Index where getFreeChannel starts its round-robin search.
		/// </summary>
		private short huntId;
		/// <summary>
		/// Claimed channels not yet released by a proxy reply. It is raised by each session start,
		/// lowered in decrementAndNotifyLast and reset by proxyConnectionLost.
		/// </summary>
		private int channelsInUse;
		/// <summary>
		/// Count of valid bytes at the front of recvBuffer; resetting it is how buffered data is
		/// discarded.
		/// </summary>
		private int bytesInBuffer=0;


		public VtpClientProtocol(VtpPrivate context)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, ".ctor"))
			{
				this.context = context;
				// Count() on the array equals its Length, so 255 entries are created, numbered 1
				// to 255.
				for (short i = 0; i < channels.Count(); i++)
				{
					channels[i] = new ChannelInfo((short)(i + 1));
				}
			}
		}


		/// <summary>
		/// Resets every channel to FREE and drops all unparsed received bytes. channelsInUse is
		/// zeroed directly, so noMoreActiveSessions is not called from here.
		/// </summary>
		public void proxyConnectionLost()
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "proxyConnectionLost"))
			{
				cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Setting state of {0} channels", channels.Count());
				for (int i = 0; i < channels.Count(); i++)
				{
					channels[i].State = ChannelInfo.StateEnum.STATE_FREE;
				}
				channelsInUse = 0;
				clearByteByffer();
			}
		}

		/// <summary>
		/// Only resets the count; the old bytes stay in the array and are overwritten by later
		/// data.
		/// </summary>
		private void clearByteByffer()
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "clearByteByffer"))
			{
				bytesInBuffer = 0;
			}
		}

		/// <summary>
		/// Maps a channel number to its entry: 1..255 give channels[number-1], and anything else,
		/// such as 0 or 256, gives null.
		/// </summary>
		private ChannelInfo getChannel(int channel)
		{
			ChannelInfo chan;
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "getChannel"))
			{
				if (channel < 1 || channel > channels.Length)
				{
					chan = null;
				}
				else
				{
					chan = channels[channel-1];
				}
			}
			return chan;
		}

		/// <summary>
		/// True while at least one channel is claimed, including channels still waiting for the
		/// proxy to confirm an end.
		/// </summary>
		public bool sessionsActive()
		{
			bool sections;
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sessionsActive"))
			{
				sections = (channelsInUse > 0);
			}
			return sections;
		}

		/// <summary>
		/// Tells the proxy how many bytes of a channel frame were consumed. rxDecodeFromProxy
		/// passes the whole frame size with the header included, e.g. 105 for a 100-byte body.
		/// </summary>
		private void sendEndPointDataAck(ChannelInfo channel, int size)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sendEndPointDataAck"))
			{
				txSessionMessage.Clear();
				txSessionMessage.ieMessageType.Present=true;
				txSessionMessage.ieMessageType.m_eMessageType = VtpSessionMessage.MessageType.EMessageType.EndPointDataAck;
				txSessionMessage.ieEndPointAckSize.Present=true;
				txSessionMessage.ieEndPointAckSize.size=size;
				sendMessage(txSessionMessage, channel.Channel, channel.ConnectionReference);
			}
		}

		/// <summary>
		/// Appends length bytes of stream data and parses at most one complete frame. It then
		/// recurses with (null, 0) on the leftover, so every complete frame is handled before
		/// returning. A partial frame stays buffered until more data arrives. Control frames and
		/// TCP-channel frames carry a 5-byte header (type byte plus 4-byte length); RTP frames use
		/// their own layouts below.
		/// </summary>
		public void rxDecodeFromProxy(object connectionReference, byte[] buffer, int length)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "rxDecodeFromProxy"))
			{
				cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Vtp, "length       ", length);
				// A call with length 0 only re-parses what is already buffered; the recursive
				// calls rely on this.
				if(length > 0)
				{
					// The buffer grows to exactly the needed size, keeping its first bytesInBuffer
					// bytes. A null buffer, left after a control frame consumed everything, is
					// treated as empty.
					if (recvBuffer == null  ||  recvBuffer.Length < bytesInBuffer + length)
					{
						byte[] grownBuffer = new byte[bytesInBuffer + length];
						if (recvBuffer != null)
						{
							Buffer.BlockCopy(recvBuffer, 0, grownBuffer, 0, bytesInBuffer);
						}
						recvBuffer = grownBuffer;
					}
					Buffer.BlockCopy(buffer, 0, recvBuffer, bytesInBuffer, length); 
					bytesInBuffer += length;
				}

				if (bytesInBuffer > 0)
				{
					cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.Vtp, "recvBuffer[0]", recvBuffer[0]);
					// Header byte 0 selects a control message; any other value is a channel
					// number.
					if(recvBuffer[0] == VTP_MESSAGE)
					{
						using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "rxDecodeFromProxy"))
						{
							// The 1 header byte and 4 length bytes must all be present before the
							// length can be read.
							if (bytesInBuffer >= 5)
							{
								// The length sits at bytes 1..4. sendMessage writes this field
								// most significant byte first, and the value read here is passed
								// through ReverseEndiannessIfNeccessary before use.
								uint length1 = IpAddress.ReverseEndiannessIfNeccessary(System.BitConverter.ToUInt32(recvBuffer, 1));

								// Waits for the header plus the whole body; the long cast keeps a
								// large length from wrapping when 5 is added.
								if (bytesInBuffer >= ((long)length1 + 5))
								{
									// A body that fails to decode is still consumed below, so the
									// stream moves on to the next frame.
									if (rxMessage.Decode(recvBuffer, 5, (int)length1))
									{
										cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Received VTP Message:\n{0}", rxMessage);
										handleProxyMessage(connectionReference, rxMessage);
									}
									// Leftover bytes belong to the next frame. E.g. 5+10 bytes of
									// this frame plus 3 more leaves 3, which are moved to the
									// start before recursing.
									if (bytesInBuffer > (length1 + 5))
									{
										// The leftover is copied out first because its source and
										// destination are the same array.
										byte[] newBuffer = new byte[bytesInBuffer - (long)(length1 + 5)];
										Buffer.BlockCopy(recvBuffer, (int)length1+5, newBuffer, 0,  newBuffer.Count());
										clearByteByffer();
										Buffer.BlockCopy(newBuffer, 0, recvBuffer, 0,  newBuffer.Count());
										bytesInBuffer = newBuffer.Count();
										rxDecodeFromProxy(connectionReference, null, 0);
									}
									else
									{
										// With nothing left, the buffer is released, and the next
										// append allocates one of exactly the needed size.
										recvBuffer = null;
										bytesInBuffer = 0;
									}
								}
							}
						}
					}
					else
					{
						// A header byte here is 1..255, which getChannel always maps to an entry.
						ChannelInfo channel = getChannel(recvBuffer[0]);

						cynotor.ng.logtrace.FwTraceMultiLineFunctionParameter(Activity.Vtp, "channel      ", channel);
						// Data for a FREE channel causes all buffered bytes to be dropped,
						// including any frames queued behind it.
						if(channel.State ==	ChannelInfo.StateEnum.STATE_FREE)
						{
							using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "rxDecodeFromProxy"))
							{
								cynotor.ng.logtrace.Log("Received message on free channel. Weird.");
								clearByteByffer();
							}
							return;
						}

						switch(channel.Type)
						{
							case ChannelInfo.ChannelTypeEnum.TYPE_TCP:
								using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "rxDecodeFromProxy"))
								{
									// TCP-type channels use the same 5-byte header as control
									// frames, with the channel number in the first byte.
									if (bytesInBuffer >= 5)
									{
										uint length1 = IpAddress.ReverseEndiannessIfNeccessary(System.BitConverter.ToUInt32(recvBuffer, 1));

										if (bytesInBuffer >= ((long)length1 + 5))
										{
											// The ack is sent before decoding and covers the whole
											// frame, so it goes out even if decoding fails.
											sendEndPointDataAck(channel, (int)length1 + 5);
											if (rxSessionMessage.Decode(recvBuffer, 5, (int)length1))
											{
												cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Received VTP Session Message:\n{0}", rxSessionMessage);
												handleSessionMessage(channel, rxSessionMessage);
											}
											// Same remainder handling as for control frames,
											// except that an empty remainder only clears the count
											// and keeps the array.
											if (bytesInBuffer > (length1 + 5))
											{
												byte[] newBuffer = new byte[bytesInBuffer - (long)(length1 + 5)];
												Buffer.BlockCopy(recvBuffer, (int)length1+5, newBuffer, 0,  newBuffer.Count());
												clearByteByffer();
												Buffer.BlockCopy(newBuffer, 0, recvBuffer, 0,  newBuffer.Count());
												bytesInBuffer = newBuffer.Count();
												rxDecodeFromProxy(connectionReference, null, 0);
											}
											else
											{
												clearByteByffer();
											}
										}
									}
								}
								break;

							case ChannelInfo.ChannelTypeEnum.TYPE_RTP:
							{
								// A fixed-size RTP frame is the channel byte, one sequence byte
								// and exactly payloadSize payload bytes, with no length field.
								if(bytesInBuffer < (channel.rtp.payloadSize + 2))
								{
									break; // full packet not there
								}
								// The 8-bit sequence is turned into a running emulated sequence.
								// The plain difference is used when positive; otherwise the sbyte
								// cast folds it into -128..127, and a negative step is made
								// positive. E.g. previous 250 and new 4: 4-250 = -246, the sbyte
								// cast gives 10, so the sequence advances by 10 across the wrap.
								// Previous 12 and new 10 gives 2, and a repeated number gives 0.
								byte sequence = recvBuffer[1];
								short s = (short)(sequence - channel.rtp.previousSequence);
								if(s <= 0)
									s = (sbyte)(sequence - channel.rtp.previousSequence);
								if(s < 0)
									s = (short)(-s);
								channel.rtp.emulatedSequence += s;
								channel.rtp.previousSequence = sequence;
								// The emulated timestamp advances by samplesPerFrame for each
								// sequence step, e.g. 160 samples and a step of 2 add 320.
								int ss = channel.rtp.emulatedSequence - channel.rtp.previousEmulatedSequence;
								channel.rtp.emulatedTimestamp += (channel.rtp.samplesPerFrame * ss);
								channel.rtp.previousEmulatedSequence = channel.rtp.emulatedSequence;
								// The payload starts after the 2-byte prefix and is handed to the
								// context with the emulated sequence and timestamp.
								context.vtpSessionRtpData(channel, recvBuffer, 2, channel.rtp.payloadSize,
									channel.rtp.emulatedSequence, channel.rtp.emulatedTimestamp);
								// Any bytes past this frame are shifted to the front and parsed by
								// the recursive call.
								if(bytesInBuffer > channel.rtp.payloadSize + 2)
								{
									byte[] newBuffer = new byte[bytesInBuffer - (channel.rtp.payloadSize + 2)];
									Buffer.BlockCopy(recvBuffer, channel.rtp.payloadSize+2, newBuffer, 0,  newBuffer.Count());
									clearByteByffer();
									Buffer.BlockCopy(newBuffer, 0, recvBuffer, 0,  newBuffer.Count());
									bytesInBuffer = newBuffer.Count();
									rxDecodeFromProxy(connectionReference, null, 0);
								}
								else
								{
									clearByteByffer();
								}
							}
								break;
						case ChannelInfo.ChannelTypeEnum.TYPE_RTP_VAR_PAYLOAD:
							// A variable-payload frame is the channel byte, a sequence byte, a
							// 2-byte payload length (high byte first) and then the payload.
							if(bytesInBuffer < 4)
							{
								break; // full packet not there
							}
							// E.g. bytes 0x01 and 0x2C at positions 2 and 3 give a length of 300.
							int rtpVarPayloadLength = (((recvBuffer[2]&0xff) << 8) + (recvBuffer[3]&0xff));
							if(bytesInBuffer < rtpVarPayloadLength + 4)
							{
								break; // full packet not there
							}
							// Sequence and timestamp are derived exactly as for fixed-size RTP
							// frames.
							byte sequence1 = recvBuffer[1];
							short s1 = (short)(sequence1 - channel.rtp.previousSequence);
							if(s1 <= 0)
								s1 = (sbyte)(sequence1 - channel.rtp.previousSequence);
							if(s1 < 0)
								s1 = (short)(-s1);
							channel.rtp.emulatedSequence += s1;
							channel.rtp.previousSequence = sequence1;
							int ss1 = channel.rtp.emulatedSequence - channel.rtp.previousEmulatedSequence;
							channel.rtp.emulatedTimestamp += (channel.rtp.samplesPerFrame * ss1);
							channel.rtp.previousEmulatedSequence = channel.rtp.emulatedSequence;
							// Here the payload starts at offset 4, after the 4-byte prefix.
							context.vtpSessionRtpData(channel, recvBuffer, 4, rtpVarPayloadLength,
								channel.rtp.emulatedSequence, channel.rtp.emulatedTimestamp);
							if(bytesInBuffer > rtpVarPayloadLength + 4)
							{
								byte[] newBuffer = new byte[bytesInBuffer - (rtpVarPayloadLength + 4)];
								Buffer.BlockCopy(recvBuffer, rtpVarPayloadLength+4, newBuffer, 0,  newBuffer.Count());
								clearByteByffer();
								Buffer.BlockCopy(newBuffer, 0, recvBuffer, 0,  newBuffer.Count());
								bytesInBuffer = newBuffer.Count();
								rxDecodeFromProxy(connectionReference, null, 0);
							}
							else
							{
								clearByteByffer();
							}
							break;
						}
					}
				}
				else
				{
					cynotor.ng.logtrace.FwTrace(Activity.Vtp, "No bytes in buffer");
				}
			}
		}

		/// <summary>
		/// Releases one claimed channel; the context is told only when the count reaches exactly
		/// zero.
		/// </summary>
		private void decrementAndNotifyLast()
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "decrementAndNotifyLast"))
			{
				channelsInUse--;
				if (channelsInUse == 0)
				{
					context.noMoreActiveSessions();
				}
				else
				{
					cynotor.ng.logtrace.FwTrace(Activity.Vtp, "{0} active channels remaining", channelsInUse);
				}
			}
		}

		/// <summary>
		/// Acts on a decoded control message. Messages naming a channel are looked up by session
		/// number, and a missing or out-of-range number is logged and ignored. Message types not
		/// listed here are ignored.
		/// </summary>
		private void handleProxyMessage(object connectionReference, VtpClientMessage message)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "handleProxyMessage"))
			{
				if (message.ieMessageType.Present)
				{
					switch (message.ieMessageType.m_eMessageType.Value)
					{
						case VtpClientMessage.MessageType.EMessageType.EndSession:
							if (message.ieSessionNumber.Present)
							{
								ChannelInfo endSessionChannel = getChannel(message.ieSessionNumber.sessionNumber.Value);
								if (endSessionChannel == null)
								{
									cynotor.ng.logtrace.Log("Invalid IE: SessionNumber {0}", message.ieSessionNumber.sessionNumber.Value);
									break;
								}

								// CANCELLED channels are released without reporting to the context
								// that the proxy ended them. WAIT_ON_END and ACTIVE channels
								// report it with the proxy's reason, or a default of 0 and a fixed
								// text.
								switch (endSessionChannel.State)
								{
									case ChannelInfo.StateEnum.STATE_WAIT_ON_END_CANCELLED:
										decrementAndNotifyLast();
										break;

									case ChannelInfo.StateEnum.STATE_WAIT_ON_END:
									case ChannelInfo.StateEnum.STATE_ACTIVE:
										int iReason = 0;
										string sReason = "Proxy issued or forwarded end session";
										if (message.ieEndSessionReason.Present)
										{
											iReason = message.ieEndSessionReason.reasonCode.Value;
											sReason = message.ieEndSessionReason.reason.Value;
										}
										context.vtpSessionEndedFromProxy(endSessionChannel, iReason, sReason);
										decrementAndNotifyLast();
										// Only an ACTIVE channel is answered with its own
										// EndSession carrying the same reason; in WAIT_ON_END the
										// client has already sent one from txStopSession.
										if (endSessionChannel.State == ChannelInfo.StateEnum.STATE_ACTIVE)
										{
											txMessage.Clear();
											txMessage.ieMessageType.Present = true;
											txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.EndSession;
											txMessage.ieSessionNumber.Present = true;
											txMessage.ieSessionNumber.sessionNumber = endSessionChannel.Channel;
											txMessage.ieEndSessionReason.Present = true;
											txMessage.ieEndSessionReason.reasonCode = iReason;
											txMessage.ieEndSessionReason.reason = sReason;
											sendMessage(txMessage, VTP_MESSAGE, connectionReference);
										}
										break;
								}

								// Runs for any state the switch reached, including a channel that
								// was already FREE. Such a channel is reported ended again without
								// changing channelsInUse.
								endSessionChannel.State = ChannelInfo.StateEnum.STATE_FREE;
								context.vtpSessionEnded(endSessionChannel, "");
							}
							else
							{
								cynotor.ng.logtrace.Log("Missing IE: SessionNumber");
							}
							break;

						case VtpClientMessage.MessageType.EMessageType.SessionRefused:
							if (message.ieSessionNumber.Present)
							{
								ChannelInfo refusedChannel = getChannel(message.ieSessionNumber.sessionNumber.Value);
								if (refusedChannel == null)
								{
									cynotor.ng.logtrace.Log("Invalid IE: SessionNumber {0}", message.ieSessionNumber.sessionNumber.Value);
									break;
								}
								// A refusal frees the channel, and only WAIT_ON_END and ACTIVE
								// channels notify the context. Unlike EndSession, vtpSessionEnded
								// is not called.
								switch (refusedChannel.State)
								{
									case ChannelInfo.StateEnum.STATE_WAIT_ON_END_CANCELLED:
										decrementAndNotifyLast();
										break;

									case ChannelInfo.StateEnum.STATE_WAIT_ON_END:
									case ChannelInfo.StateEnum.STATE_ACTIVE:
										context.vtpSessionRefused(refusedChannel);
										decrementAndNotifyLast();
										break;
								}
								refusedChannel.State = ChannelInfo.StateEnum.STATE_FREE;
								break;

							}
							else
							{
								cynotor.ng.logtrace.Log("Missing IE: SessionNumber");
							}
							break;

		                case VtpClientMessage.MessageType.EMessageType.VtpTcpConnectionFailed:
							if (message.ieSessionNumber.Present)
							{
								ChannelInfo connectFailedChannel = getChannel(message.ieSessionNumber.sessionNumber.Value);
								if (connectFailedChannel == null)
								{
									cynotor.ng.logtrace.Log("Invalid IE: SessionNumber {0}", message.ieSessionNumber.sessionNumber.Value);
									break;
								}
			                    switch (connectFailedChannel.State)
			                    {
			                        case ChannelInfo.StateEnum.STATE_WAIT_ON_END_CANCELLED:
			                            decrementAndNotifyLast();
			                            break;

			                        case ChannelInfo.StateEnum.STATE_WAIT_ON_END:
			                        case ChannelInfo.StateEnum.STATE_ACTIVE:
										// Without a reason IE, the context gets code -1 and a
										// fixed text.
										if (message.ieEndSessionReason.Present)
										{
											context.vtpSessionConnectFailed(connectFailedChannel, message.ieEndSessionReason.reasonCode.Value, 
												message.ieEndSessionReason.reason.Value);
										}
										else
										{
											context.vtpSessionConnectFailed(connectFailedChannel, -1, "A connection could not be established");
										}
			                            decrementAndNotifyLast();
			                            break;
			                    }
								connectFailedChannel.State = ChannelInfo.StateEnum.STATE_FREE;
			                    break;
							}
							else
							{
								cynotor.ng.logtrace.Log("Missing IE: SessionNumber");
							}
			                break;

		                case VtpClientMessage.MessageType.EMessageType.VtpTcpConnectionEstablished:
							if (message.ieSessionNumber.Present)
							{
								ChannelInfo connectChannel = getChannel(message.ieSessionNumber.sessionNumber.Value);
								if (connectChannel == null)
								{
									cynotor.ng.logtrace.Log("Invalid IE: SessionNumber {0}", message.ieSessionNumber.sessionNumber.Value);
									break;
								}
			                    // A successful connection changes no state; it is only reported,
			                    // and not for cancelled channels.
			                    switch (connectChannel.State)
			                    {
			                        case ChannelInfo.StateEnum.STATE_WAIT_ON_END_CANCELLED:
			                            break;
			                        
			                        case ChannelInfo.StateEnum.STATE_WAIT_ON_END:
			                        case ChannelInfo.StateEnum.STATE_ACTIVE:
			                            context.vtpSessionConnected(connectChannel);
			                            break;
			                    }
			                    break;
							}
							else
							{
								cynotor.ng.logtrace.Log("Missing IE: SessionNumber");
							}
							break;

						case VtpClientMessage.MessageType.EMessageType.StopRequest:
							if (message.ieSessionNumber.Present)
							{
								ChannelInfo stopReqChannel = getChannel(message.ieSessionNumber.sessionNumber.Value);
								if (stopReqChannel == null)
								{
									cynotor.ng.logtrace.Log("Invalid IE: SessionNumber {0}", message.ieSessionNumber.sessionNumber.Value);
									break;
								}
			                    // A stop request from the proxy is only forwarded to the context;
			                    // the channel keeps its state until an EndSession arrives.
			                    switch (stopReqChannel.State)
			                    {
			                        case ChannelInfo.StateEnum.STATE_WAIT_ON_END_CANCELLED:
			                            break;

			                        case ChannelInfo.StateEnum.STATE_WAIT_ON_END:
			                        case ChannelInfo.StateEnum.STATE_ACTIVE:
			                            context.vtpSessionStopRequest(stopReqChannel);
			                            break;
			                    }
			                    break;
							}
							else
							{
								cynotor.ng.logtrace.Log("Missing IE: SessionNumber");
							}
							break;

						// Echo replies carry no channel and go straight to the context.
						case VtpClientMessage.MessageType.EMessageType.EchoDataResponse:
							if (message.ieEchoData.Present)
							{
								context.echoDataResponse(message.ieEchoData.payload.Value, message.ieEchoData.payload.BufferLength);
							}
							else
							{
								cynotor.ng.logtrace.Log("Missing IE: EchoData");
							}
							break;

						case VtpClientMessage.MessageType.EMessageType.PreferredWanUpdate:
							if (message.iePreferredWan.Present)
							{
		                        context.reportPreferredWanUpdate(message.iePreferredWan.preferredWan.Value);
							}
							else
							{
								cynotor.ng.logtrace.Log("Missing IE: PreeferredWan");
							}
							break;

						// Needs no IE and is passed on as is.
						case VtpClientMessage.MessageType.EMessageType.ShutdownRequest:
		                    context.reportShutdownRequested();
							break;
					}
				}
				else
				{
					cynotor.ng.logtrace.Log("Missing IE: MessageType");
				}
			}
		}

		/// <summary>
		/// Only EndPointData is acted on; other session message types, including
		/// EncryptedEndPointData, are ignored.
		/// </summary>
		private void handleSessionMessage(ChannelInfo channel, VtpSessionMessage message)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "handleSessionMessage"))
			{
				if (message.ieMessageType.Present)
				{
					switch (message.ieMessageType.m_eMessageType.Value)
					{
						case VtpSessionMessage.MessageType.EMessageType.EndPointData:
							if (message.ieEndPointData.Present)
							{
								context.sessionData(channel, message.ieEndPointData.binData.Value, message.ieEndPointData.binData.BufferLength);
							}
							else
							{
								cynotor.ng.logtrace.Log("Missing IE: EndPointData");
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Frames an encoded message as a header byte, a 4-byte length written most significant
		/// byte first, then the body. vtpHeader is 0 for control messages or the channel number,
		/// which fits in one byte.
		/// </summary>
		private void sendMessage(CMessage message, short vtpHeader, object connectionReference)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sendMessage"))
			{
				message.Encode();
				int size = message.EncodedBufferSize + 5;
				// sendBuffer doubles until the frame fits, e.g. a 40005-byte frame grows it from
				// 16384 to 65536, and it keeps that size afterwards.
				if (size > sendBuffer.Count())
				{
					int newsize = sendBuffer.Count();
					while (newsize < size)
					{
						newsize *= 2;
					}
					sendBuffer = new byte[newsize];
				}

				int s = message.EncodedBufferSize;
				sendBuffer[0] = (byte)vtpHeader;
				sendBuffer[1] = (byte)(s >> 24);
				sendBuffer[2] = (byte)(s >> 16);
				sendBuffer[3] = (byte)(s >> 8);
				sendBuffer[4] = (byte)s;
				Array.Copy(message.EncodedBuffer, 0, sendBuffer, 5, s);

				cynotor.ng.logtrace.FwTrace(Activity.Vtp, "VTP Header {0}", (int)vtpHeader);
				cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Message ({0} bytes)\n{1}", s, message);
				// Large frames go out in MAX_LENGTH pieces, e.g. 40005 bytes as 16384, 16384 and
				// 7237; the receiver rebuilds the frame from its length field.
				if (size > MAX_LENGTH)
				{
					for (int offset = 0; offset < size; )
					{
						if (offset + MAX_LENGTH < size)
						{
							cynotor.ng.connections.ssl.connection.Send(connectionReference, sendBuffer, offset, MAX_LENGTH);
							offset += MAX_LENGTH;
						}
						else
						{
							cynotor.ng.connections.ssl.connection.Send(connectionReference, sendBuffer, offset, size - offset);
							offset = size;
						}
					}
				}
				else
				{
					cynotor.ng.connections.ssl.connection.Send(connectionReference, sendBuffer, 0, size);
				}

			}
		}

		/// <summary>
		/// Encodes the message and sends its bytes as session data on the channel, subject to the
		/// same checks.
		/// </summary>
		public void sendSessionMessage(object channelReference, CMessage message, bool encryptionRequred)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sendSessionMessage"))
			{
				cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Send SessionMessage on Channel: {0}\n{1}", ((ChannelInfo)channelReference).Channel, message);
				message.Encode();
				sendSessionData(channelReference, message.EncodedBuffer, message.EncodedBufferSize, encryptionRequred);
			}
		}

		/// <summary>
		/// Wraps raw bytes in an EndPointData session message, or EncryptedEndPointData when
		/// encryption is requested, and sends it with the channel number as header. Only ACTIVE
		/// TCP-type channels accept data; anything else is logged and dropped.
		/// </summary>
		public void sendSessionData(object channelReference, byte[] buffer, int length, bool encryptionRequred)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "sendSessionData"))
			{
				ChannelInfo channel = (ChannelInfo)channelReference;

				cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Channel    = {0}", channel.Channel);
				cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Encryption = {0}", encryptionRequred);
				cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Length     = {0}", length);

				if (channel.State != ChannelInfo.StateEnum.STATE_ACTIVE)
				{
					cynotor.ng.logtrace.Log("Trying to send message on a channel that is not active");
					return;
				}

				if (channel.Type != ChannelInfo.ChannelTypeEnum.TYPE_TCP)
				{
					cynotor.ng.logtrace.Log("Trying to send message on a channel that isnt meant for signaling");
					return;
				}

				txSessionMessage.Clear();
				txSessionMessage.ieMessageType.Present = true;
				txSessionMessage.ieMessageType.m_eMessageType = (encryptionRequred) ? VtpSessionMessage.MessageType.EMessageType.EncryptedEndPointData 
																				 	: VtpSessionMessage.MessageType.EMessageType.EndPointData;
				txSessionMessage.ieEndPointData.Present = true;
				txSessionMessage.ieEndPointData.binData.Set(buffer, length);
				sendMessage(txSessionMessage, channel.Channel, channel.ConnectionReference);
			}
		}


		/// <summary>
		/// Searches round-robin from huntId for a FREE channel, stepping at most 255 times and
		/// wrapping at the end of the table. huntId is left on the returned channel, which the
		/// caller marks ACTIVE, so the next search starts there and moves on. Returns null when
		/// every channel is taken.
		/// </summary>
		private ChannelInfo getFreeChannel()
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "getFreeChannel"))
			{
				short huntAttempts = 255;
				while ((channels[huntId].State != ChannelInfo.StateEnum.STATE_FREE) && huntAttempts > 0)
				{
					huntAttempts--;
					huntId++;
					if (huntId == channels.Count())
					{
						huntId = 0;
					}
				}

				if (channels[huntId].State != ChannelInfo.StateEnum.STATE_FREE)
				{
					cynotor.ng.logtrace.Log("All channels in use");
					return null;
				}

				cynotor.ng.logtrace.FwTraceMultiLineFunctionParameter(Activity.Vtp, "channel", channels[huntId]);
				return channels[huntId];
			}
		}

		/// <summary>
		/// Sends a ClientIdentification control message with the given version numbers and
		/// description.
		/// </summary>
		public void txIdentify(object connectionReference, int majorVersion, int minorVersion, int build, string description)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txIdentify"))
			{
				txMessage.Clear();
				txMessage.ieMessageType.Present = true;
				txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.ClientIdentification;
				txMessage.ieClientIdentification.Present = true;
				txMessage.ieClientIdentification.majorVersion = majorVersion;
				txMessage.ieClientIdentification.minorVersion = minorVersion;
				txMessage.ieClientIdentification.build = build;
				txMessage.ieClientIdentification.description = description;
				sendMessage(txMessage, VTP_MESSAGE, connectionReference);
			}
		}

		/// <summary>
		/// Claims a free channel as an ACTIVE TCP-type channel and asks the proxy for a PAS server
		/// session on it. Returns null without sending anything when no channel is free.
		/// </summary>
		public ChannelInfo txPasServerSessionStart(object connectionReference)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txPasServerSessionStart"))
			{
				ChannelInfo channel;
				if ((channel = getFreeChannel()) != null)
				{
					channelsInUse++;
					txMessage.Clear();
					txMessage.ieMessageType.Present = true;
					txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.PasServerSessionRequest;
					txMessage.ieSessionNumber.Present = true;
					txMessage.ieSessionNumber.sessionNumber = channel.Channel;
					sendMessage(txMessage, VTP_MESSAGE, connectionReference);

					channel.State = ChannelInfo.StateEnum.STATE_ACTIVE;
					channel.Type = ChannelInfo.ChannelTypeEnum.TYPE_TCP;
					channel.ConnectionReference = connectionReference;
					return channel;
				}
				return null;
			}
		}

		/// <summary>
		/// Like txStopSession, but the channel enters WAIT_ON_END_CANCELLED, so later proxy replies
		/// on it are not reported to the context.
		/// </summary>
		public void txCancelSession(object channelReference)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txCancelSession"))
			{
				txStopSession(channelReference, true);
			}
		}

		public void txStopSession(object channelReference) //Is not automatically cancelled
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txStopSession"))
			{
				txStopSession(channelReference, false);
			}
		}

		/// <summary>
		/// Only ACTIVE channels can be stopped. The channel stays counted in channelsInUse and is
		/// freed when the proxy answers with EndSession, SessionRefused or a connection failure.
		/// </summary>
		private void txStopSession(object channelReference, bool cancelled)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txStopSession"))
			{
				ChannelInfo channel = (ChannelInfo)channelReference;
				if (channel.State != ChannelInfo.StateEnum.STATE_ACTIVE)
				{
					cynotor.ng.logtrace.Log("Channel {0} is not active", channel.Channel);
					return;
				}

				channel.State = cancelled ? ChannelInfo.StateEnum.STATE_WAIT_ON_END_CANCELLED 
										  : ChannelInfo.StateEnum.STATE_WAIT_ON_END;

				txMessage.Clear();
				txMessage.ieMessageType.Present = true;
				txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.EndSession;
				txMessage.ieSessionNumber.Present = true;
				txMessage.ieSessionNumber.sessionNumber = channel.Channel;
				sendMessage(txMessage, VTP_MESSAGE, channel.ConnectionReference);
			}
		}

		/// <summary>
		/// Sends echo data as a control message; the reply arrives as EchoDataResponse and goes to
		/// context.echoDataResponse.
		/// </summary>
		public void txEchoRequest(object connectionReference, byte[] data, int length)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txEchoRequest"))
			{
				txMessage.Clear();
				txMessage.ieMessageType.Present = true;
				txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.EchoDataRequest;
				txMessage.ieEchoData.Present = true;
				txMessage.ieEchoData.payload.Set(data, length);
				sendMessage(txMessage, VTP_MESSAGE, connectionReference);

			}
		}

		/// <summary>
		/// Claims a free channel and sends the session request that matches the type. For the
		/// variable-payload type, fixed values of 114 and 160 are sent and the channel's sequence
		/// and timestamp tracking is reset. For the other types, the channel's RTP fields are not
		/// touched here.
		/// </summary>
		public ChannelInfo txSessionStart(object connectionReference, string address, uint port, ChannelInfo.ChannelTypeEnum type)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txSessionStart"))
			{
				ChannelInfo channel;
				if ((channel = getFreeChannel()) != null)
				{
					channelsInUse++;
					txMessage.Clear();
					txMessage.ieMessageType.Present = true;
					switch(type)
					{
							case ChannelInfo.ChannelTypeEnum.TYPE_TCP:
								txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.VtpTcpSessionRequest;
								break;
							case ChannelInfo.ChannelTypeEnum.TYPE_RTP:
								txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.UdpRtpSessionRequest;
								break;
							case ChannelInfo.ChannelTypeEnum.TYPE_RTP_VAR_PAYLOAD:
								txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.UdpRtpVarPayloadSessionRequest;
								break;
					}
					txMessage.ieSessionNumber.Present = true;
					txMessage.ieSessionNumber.sessionNumber = channel.Channel;
					txMessage.ieDestinationAddress.Present = true;
					txMessage.ieDestinationAddress.address = address;
					txMessage.ieDestinationAddress.port = (int)port;
					if(type == ChannelInfo.ChannelTypeEnum.TYPE_RTP_VAR_PAYLOAD)
					{
						txMessage.ieRtpVarPayloadSessionInfo.Present = true;
						txMessage.ieRtpVarPayloadSessionInfo.payloadType = 114;
						txMessage.ieRtpVarPayloadSessionInfo.samplesPerFrame = 160;
						channel.rtp.previousSequence = 0;
						channel.rtp.emulatedSequence = 0;
						channel.rtp.samplesPerFrame = 160;
						channel.rtp.previousEmulatedSequence = 0;
						channel.rtp.emulatedTimestamp = 0;
					}
					sendMessage(txMessage, VTP_MESSAGE, connectionReference);

					channel.State = ChannelInfo.StateEnum.STATE_ACTIVE;
					channel.Type = type;
					channel.ConnectionReference = connectionReference;

					return channel;
				}
				return null;
			}
		}

		/// <summary>
		/// Claims a channel for fixed-size RTP. payloadSize is stored on the channel because
		/// received frames carry no length and txRtpSendData accepts only that size.
		/// </summary>
		public ChannelInfo txSessionStartRtpRequest(object connectionReference, string address, int port, byte payloadType, int samplesPerFrame, int payloadSize)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txSessionStartRtpRequest"))
			{
				ChannelInfo channel;
				if ((channel = getFreeChannel()) != null)
				{
					channelsInUse++;
					txMessage.Clear();
					txMessage.ieMessageType.Present = true;
					txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.UdpRtpSessionRequest;
					txMessage.ieSessionNumber.Present = true;
					txMessage.ieSessionNumber.sessionNumber = channel.Channel;
					txMessage.ieDestinationAddress.Present = true;
					txMessage.ieDestinationAddress.address = address;
					txMessage.ieDestinationAddress.port = port;
					txMessage.ieRtpSessionInfo.Present = true;
					txMessage.ieRtpSessionInfo.payloadType = payloadType;
					txMessage.ieRtpSessionInfo.frameSize = samplesPerFrame;
					txMessage.ieRtpSessionInfo.payloadSize = payloadSize;
					sendMessage(txMessage, VTP_MESSAGE, connectionReference);

					channel.State = ChannelInfo.StateEnum.STATE_ACTIVE;
					channel.Type = ChannelInfo.ChannelTypeEnum.TYPE_RTP;
					channel.ConnectionReference = connectionReference;
					channel.rtp.previousSequence = 0;
					channel.rtp.emulatedSequence = 0;
					channel.rtp.payloadSize = payloadSize;
					channel.rtp.samplesPerFrame = samplesPerFrame;
					channel.rtp.previousEmulatedSequence = 0;
					channel.rtp.emulatedTimestamp = 0;
					return channel;
				}
				return null;
			}
		}

		/// <summary>
		/// Claims a channel for variable-size RTP and resets its sequence and timestamp tracking,
		/// so received frames start counting from zero.
		/// </summary>
		public ChannelInfo txSessionStartRtpVarPayloadSessionRequest(object connectionReference, string address, int port, byte payloadType, int samplesPerFrame)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txSessionStartRtpVarPayloadSessionRequest"))
			{
				ChannelInfo channel;
				if ((channel = getFreeChannel()) != null)
				{
					channelsInUse++;
					txMessage.Clear();
					txMessage.ieMessageType.Present = true;
					txMessage.ieMessageType.m_eMessageType = VtpClientMessage.MessageType.EMessageType.UdpRtpVarPayloadSessionRequest;
					txMessage.ieSessionNumber.Present = true;
					txMessage.ieSessionNumber.sessionNumber = channel.Channel;
					txMessage.ieDestinationAddress.Present = true;
					txMessage.ieDestinationAddress.address = address;
					txMessage.ieDestinationAddress.port = port;
					txMessage.ieRtpVarPayloadSessionInfo.Present = true;
					txMessage.ieRtpVarPayloadSessionInfo.payloadType = payloadType;
					txMessage.ieRtpVarPayloadSessionInfo.samplesPerFrame = samplesPerFrame;
					sendMessage(txMessage, VTP_MESSAGE, connectionReference);

					channel.State = ChannelInfo.StateEnum.STATE_ACTIVE;
					channel.Type = ChannelInfo.ChannelTypeEnum.TYPE_RTP_VAR_PAYLOAD;
					channel.ConnectionReference = connectionReference;
					channel.rtp.previousSequence = 0;
					channel.rtp.emulatedSequence = 0;
					channel.rtp.samplesPerFrame = samplesPerFrame;
					channel.rtp.previousEmulatedSequence = 0;
					channel.rtp.emulatedTimestamp = 0;
					return channel;
				}
				return null;
			}
		}
	
		/// <summary>
		/// Sends one fixed-size RTP payload as the channel byte followed by the payload, with no
		/// length field since both sides know payloadSize. Only ACTIVE fixed-RTP channels with a
		/// matching length are accepted.
		/// </summary>
		public void txRtpSendData(ChannelInfo channel, byte[] buffer, int offset, int length)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txRtpSendData"))
			{
				if (channel.State != ChannelInfo.StateEnum.STATE_ACTIVE)
				{
					cynotor.ng.logtrace.Log("Trying to send Rtp data on inactive channel: {0}", channel.Channel);
					return;
				}

				if (channel.Type != ChannelInfo.ChannelTypeEnum.TYPE_RTP)
				{
					cynotor.ng.logtrace.Log("Trying to send Rtp data on non Rtp channel: {0} (is {1})", channel.Channel, channel.Type);
					return;
				}

				if (channel.rtp.payloadSize != length)
				{
					cynotor.ng.logtrace.Log("Trying to send {0} bytes over Rtp channel with fixed length ({1} bytes)", length, channel.rtp.payloadSize);
					return;
				}

				//One-byte header (VTP)   
				sendBuffer[0] = (byte)channel.Channel;
				// RTP Specific.
                Array.Copy(buffer, offset, sendBuffer, 1, length);
				cynotor.ng.connections.ssl.connection.Send(channel.ConnectionReference, sendBuffer, 0, length + 1);
			}
		}

		public void txRtpVarPayloadSendData(ChannelInfo channel, byte[] buffer, int offset, int length)
		{
			using (CLogTrace.FwFunctionEntry(Activity.Vtp, this, "txRtpVarPayloadSendData"))
			{
				if (channel.State != ChannelInfo.StateEnum.STATE_ACTIVE)
				{
					cynotor.ng.logtrace.Log("Trying to send RtpVarPayload on inactive channel: {0}", channel.Channel);
					return;
				}

				if (channel.Type != ChannelInfo.ChannelTypeEnum.TYPE_RTP_VAR_PAYLOAD)
				{
					cynotor.ng.logtrace.Log("Trying to send RtpVarPayload on non RtpVarPayload channel: {0} (is {1})", channel.Channel, channel.Type);
					return;
				}

				// The header is the channel byte followed by a 2-byte length written low byte
				// first, then the payload.
				sendBuffer[0] = (byte)channel.Channel;
				sendBuffer[1] = (byte)length;
                sendBuffer[2] = (byte)(length >> 8);
                Array.Copy(buffer, offset, sendBuffer, 3, length);
				cynotor.ng.connections.ssl.connection.Send(channel.ConnectionReference, sendBuffer, 0, length + 3);
			}
		}

	}
}
