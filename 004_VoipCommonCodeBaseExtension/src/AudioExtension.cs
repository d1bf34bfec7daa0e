/*
 * Adapts the NativeAudio capture, render, playout and echo-cancel services to the Audio interface,
 * and also answers the callbacks those services make back into this object. Captured bytes go from
 * NativeAudio.ICapture.Data to the registered Cynotor.Vccb.ICapture. Incoming stream packets go
 * through HandleStreamData into the playout scheduler, and each render DataNeeded callback pulls
 * decoded samples from that scheduler, feeds them to the echo canceller and plays them. A single
 * echo canceller is shared by capture and render: either start creates it, and it is cancelled
 * only after both have stopped. StartAudio stores the codec settings so that a capture started
 * later can apply them.
 */
using NativeAudio;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Cynotor.Ng.Codecs;
using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using VoipCommonCodeBase.Extendable;

namespace VoipCommonCodeBase.Extension
{
	public class AudioExtension: Audio
		,IEnvironment
		,NativeAudio.ICapture
		,IRender
		,NativeAudio.IPlayout
	{
		/// <summary>
		/// Read at each StartRender and StartCapture; clearing it later does not stop a canceller
		/// that already exists.
		/// </summary>
		public static bool UseEchoCanceler = true;

		/// <summary>
		/// While no capture is running this reads false and a set is ignored, so a mute chosen
		/// before StartCapture is not kept.
		/// </summary>
		Boolean Audio.Mute {
			get	{
				using(CLogTrace.FunctionEntry(0, null, "Mute")){
					if(_Capture != null) {
						return Capture.IsMuted(_Capture);
					}
					return false;
				}
			}

			set	{
				using(CLogTrace.FunctionEntry(0, null, "Mute")){
					if(_Capture != null) {
						Capture.SetMuted(_Capture, value);
					}
				}
			}
		}

		void Audio.Init()
		{
			using(CLogTrace.FunctionEntry(0, this, "Init")){
				NativeAudio.Environment.Start(this, null);
			}
		}

		IEnumerable<Extendable.TCodec> Audio.GetSupportedCodecs()
		{
			using(CLogTrace.FunctionEntry(0, this, "GetSupportedCodecs")){
				// Each native entry is copied across, with the codec id cast to ECodec and
				// FrameTime stored as FrameSize; an empty native list gives an empty array.
				NativeAudio.TCodec[] codecs = CCodecs.GetSupportedCodecs();
				Extendable.TCodec[] r = new Extendable.TCodec[codecs.Length];
				for(int codecIndex = 0; codecIndex < codecs.Length;codecIndex ++) {
					r[codecIndex].Codec =  (ECodec)codecs[codecIndex].Codec;
					r[codecIndex].FrameSize  =  codecs[codecIndex].FrameTime;
				}
				return r;
			}
		}

		/// <summary>
		/// All four stay null until StartAudio runs. StartCapture checks only Codec before reading
		/// FrameSize.Value, which works because StartAudio sets them together.
		/// </summary>
		private ECodec? Codec = null;
		private byte? PayloadType = null;
		private UInt32? FrameSize = null;
		private UInt32? SampleRate = null;

		void Audio.StartAudio
		(
				ECodec codec,
				byte payloadType,
				UInt32 frameSize,
				UInt32 sampleRate
		)
		{
			using(CLogTrace.FunctionEntry(0, this, "StartAudio")){
				Codec = codec;
				PayloadType = payloadType;
				FrameSize = frameSize;
				SampleRate = sampleRate;

				// The scheduler is created only once. A second StartAudio without StopAudio keeps
				// the first scheduler with its rate, codec and payload type, while the fields
				// above and the capture codec still change.
				if(_PlayoutScheduler == null) {
					NativeAudio.Playout.Start(this, (UInt32)sampleRate, (int)codec, (Byte)payloadType, frameSize, this, out _PlayoutScheduler);
					cynotor.ng.logtrace.Trace("Created PlayoutScheduler");
				}

				// If capture is not running yet, StartCapture applies the stored codec when it
				// starts.
				if(_Capture != null) {
					Capture.SetCodec(_Capture,	(int)codec, frameSize,	0);
				}
			}
		}

		void Audio.StopAudio()
		{
			using(CLogTrace.FunctionEntry(0, this, "StopAudio")){
				// The stored codec fields are kept, so a capture started after this still uses
				// them.
				if(_PlayoutScheduler != null) {
					Playout.Cancel(_PlayoutScheduler);
					_PlayoutScheduler = null;
				}
			}
		}

		bool Audio.StartRender(String sRenderDeviceId)
		{
			using(CLogTrace.FunctionEntry(0, this, "StartRender")){
				// Created here or in StartCapture, whichever comes first, so both paths share one
				// canceller.
				if(AudioExtension.UseEchoCanceler && _EchoCanceller == null) {
					EchoCanceller.Start(out _EchoCanceller);
				}

				// A null or empty id opens the default render device, and any other id opens that
				// device; the result of Render.Start is returned unchanged.
				if(string.IsNullOrEmpty(sRenderDeviceId == null ? (string)null : sRenderDeviceId.ToString())) {
					return Render.Start(this, null, out _Render);
				}
				else
				{
					return Render.Start(this, null, out _Render, sRenderDeviceId);
				}
			}
		}

		void Audio.StopRender()
		{
			using(CLogTrace.FunctionEntry(0, this, "StopRender")){
				Render.Cancel(_Render);
				_Render = null;
				
				// The canceller stays alive while capture runs, because captured samples still
				// pass through CancelEcho.
				if(_EchoCanceller != null && _Capture == null) {
					EchoCanceller.Cancel(_EchoCanceller);
					_EchoCanceller = null;
				}
			}
		}

		/// <summary>
		/// Native handles returned by the Start calls; each is null while its part is stopped.
		/// </summary>
		Object _Capture = null;
		Cynotor.Vccb.ICapture _CaptureInterface = null;
		Object _Render = null;
		Object _PlayoutScheduler = null;
		Object _EchoCanceller = null;

		bool Audio.StartCapture(Cynotor.Vccb.ICapture captureInterface, string sCaptureDeviceId)
		{
			using(CLogTrace.FunctionEntry(0, this, "StartCapture")){
				_CaptureInterface = captureInterface;
				if(string.IsNullOrEmpty(sCaptureDeviceId == null ? (string)null : sCaptureDeviceId.ToString())) {
					// On success the stored codec is applied and the canceller started before
					// returning true; on failure false is returned and _CaptureInterface stays
					// set.
					if(Capture.Start(this, (object)null, out _Capture, (object)null, 160)) {
						if(Codec != (ECodec?)null) {
							Capture.SetCodec(_Capture, (int)Codec.Value, FrameSize.Value, 0);
						}
						if(AudioExtension.UseEchoCanceler && _EchoCanceller == null) {
							EchoCanceller.Start(out _EchoCanceller);
						}
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					if(Capture.Start(this, null, out _Capture, null, 160, sCaptureDeviceId)) {
						if(Codec != (ECodec?)null) {
							Capture.SetCodec(_Capture, (int)Codec.Value, FrameSize.Value, 0);
						}
						
						if(AudioExtension.UseEchoCanceler && _EchoCanceller == null) {
							EchoCanceller.Start(out _EchoCanceller);
						}
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}

		void Audio.StopCapture()
		{
			using(CLogTrace.FunctionEntry(0, this, "StopCapture")){
				_CaptureInterface = null;
				
				if(_Capture != null) {
					Capture.Cancel(_Capture);
					_Capture = null;
				}
				// The same shared-canceller rule as StopRender, seen from the capture side.
				if(_EchoCanceller != null && _Render == null) {
					EchoCanceller.Cancel(_EchoCanceller);
					_EchoCanceller = null;
				}
			}
		}

		/// <summary>
		/// These members and _PlayoutQuality below throw on every call.
		/// </summary>
		Int32 Audio.GetPendingSpeakerBuffers()
		{
			throw new NotSupportedException();
		}

		void Audio.SamplesToSpeaker(byte[] samples)
		{
			throw new NotSupportedException();
		}

		public TPlayoutQuality _PlayoutQuality {
			get	{
				throw new NotSupportedException();
			}

			set	{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Reused across calls and only ever grown, so it can be longer than the current packet.
		/// </summary>
		byte[] databuffer;

		void Audio.HandleStreamData(byte[] data, Int32 offset, Int32 count, Int32 sequencenumber)
		{
			using(CLogTrace.FunctionEntry(0, this, "HandleStreamData")){
				if(_PlayoutScheduler != null) {
					// Playout.HandleStreamData takes no offset, so data that does not start at
					// index 0 is copied to the front of databuffer. For example, offset 12 and
					// count 160 copy bytes 12 to 171 into databuffer[0..159].
					if(offset > 0) {
						/*// create a contiguous buffer before passing the data to Playout.HandleStreamData*/
						if(databuffer == null || databuffer.Length < count) {
							databuffer = new byte[count];
						}
						Buffer.BlockCopy(data, offset,databuffer, 0, count);
						Playout.HandleStreamData(_PlayoutScheduler, databuffer, (uint)count, (uint)sequencenumber);
					}
					else
					{
						Playout.HandleStreamData(_PlayoutScheduler, data, (uint)count, (uint)sequencenumber);
					}
				} else {
					// Packets that arrive before StartAudio are dropped and only traced.
					cynotor.ng.logtrace.Trace(0, "Waiting for PlayoutScheduler");
				}
			}
		}

		void Audio.GetSamplesForPlayer(Int32 numberOfSamples, out byte[] samples)
		{
			using(CLogTrace.FunctionEntry(0, this, "GetSamplesForPlayer")){
				// Always yields null; playback is driven by IRender.DataNeeded instead.
				samples = null;
			}
		}

		/// <summary>
		/// Buffers reused by DataNeeded, plus a flag that holds playback back until the first
		/// capture callback.
		/// </summary>
		Byte[] DataNeededResult = null;
		short[] samples;
		Boolean FirstCaptureDataReceived = false;

		void IEnvironment.Lock()
		{
			// Lock and Unlock must be paired on the same thread, because Monitor.Exit throws for a
			// thread that does not own the lock.
			System.Threading.Monitor.Enter(cynotor.ng.synchronization);
		}

		void IEnvironment.PopIndent()
		{
			cynotor.ng.logtrace.indent.Pop();
		}

		void IEnvironment.PushIndent()
		{
			cynotor.ng.logtrace.indent.Push();
		}

		void IEnvironment.Trace(String format, Object[] args)
		{
			cynotor.ng.logtrace.Trace(format,args);
		}

		void IEnvironment.Unlock()
		{
			System.Threading.Monitor.Exit(cynotor.ng.synchronization);
		}

		void NativeAudio.ICapture.CancelEcho(
				Object systemReference,
				Object clientReference,
				short[] samplesIn,
			out short[] samplesOut)
		{
			if(_EchoCanceller != null) {
				EchoCanceller.CancelEcho(_EchoCanceller,(samplesIn));
			}
			// samplesOut is always the samplesIn array, so anything EchoCanceller.CancelEcho does
			// reaches the output only through that same array. Without a canceller the samples
			// pass through unchanged.
			samplesOut = samplesIn;
		}

		void NativeAudio.ICapture.Data(
			Object systemReference,
			Object clientReference,
			byte[] data,
			int dataSize)
		{
			using(CLogTrace.FunctionEntry(0, this, "Data")){
				// Set once and never reset, even by StopCapture; DataNeeded plays nothing until it
				// is true.
				if(!FirstCaptureDataReceived) {
					FirstCaptureDataReceived = true;
				}
				// StopCapture clears _CaptureInterface before cancelling capture; data arriving
				// in between is dropped.
				Cynotor.Vccb.ICapture captureInterface = _CaptureInterface;
				if(captureInterface != null) {
					captureInterface.Data(data,0,dataSize);
				}
			}
		}

		void NativeAudio.ICapture.Stopped(
			Object systemReference,
			object clientReference,
			String description)
		{
			using(CLogTrace.FunctionEntry(0, this, "Stopped")){
				if(_CaptureInterface != null) {
					// The stop is turned into an EStopReason from the capture's last error. Any
					// error other than denied access or a lost device is reported as Unknown.
					switch(NativeAudio.Capture.GetLastError(systemReference)) {
						case	NativeAudio.EError.ErrorCaptureDenied:
						{
							cynotor.ng.logtrace.Trace("No Access to audio device -- {0}", description);
							_CaptureInterface.Stopped(EStopReason.NoAccess, description);
							break;
						}

						case	NativeAudio.EError.ErrorCaptureDeviceUnavailable:
						{
							cynotor.ng.logtrace.Trace("Audio device has become unavailable -- {0}", description);
							_CaptureInterface.Stopped(EStopReason.UnAvailable, description);
							break;
						}

						default:
						{
							cynotor.ng.logtrace.Trace("Unknown audio device error -- {0}", description);
							_CaptureInterface.Stopped(EStopReason.Unknown, description);
							break;
						}
					}
				}
			}
		}

		void IRender.DataNeeded(Object clientReference,Object systemReference,UInt32 bufferFrameCount)
		{
			using(CLogTrace.FunctionEntry(0, this, "DataNeeded")){
				if(_PlayoutScheduler != null) {
					// Cleared so that a call leaving it null skips playback instead of replaying
					// the previous block.
					samples = null;
					if(DataNeededResult == null) {
						// DataNeededResult only grows, so after a larger request it stays longer
						// than bufferFrameCount*2; only the bytes of this request are copied and played.
						// Example: 480 frames asks for 960 bytes, and a buffer grown to 1920
						// earlier still sends 960.
						DataNeededResult = new byte[bufferFrameCount*2];
					} else if(DataNeededResult.Length < bufferFrameCount*2) {
						Array.Resize(ref DataNeededResult, (int)bufferFrameCount*2);
					}
					Playout.GetSamplesForPlayer(_PlayoutScheduler, bufferFrameCount, ref samples);
					// Each block is fed to the echo canceller first and only then played.
					if(samples != null && FirstCaptureDataReceived) {
						if(_EchoCanceller != null) {
							EchoCanceller.Feed(_EchoCanceller, samples, samples.Length);
						}
						// Two bytes per short, limited to the request. For example, a 480-frame
						// request that gets 500 samples yields min(1000, 960) = 960 bytes.
						int byteCount = Math.Min(samples.Length * 2, (int)bufferFrameCount * 2);
						Buffer.BlockCopy(samples,0,DataNeededResult,0,byteCount);
						NativeAudio.Render.Play(_Render, DataNeededResult, 0, (UInt64)byteCount);
					}
				} else {
					cynotor.ng.logtrace.Trace(0, "Waiting for PlayoutScheduler");
				}
			}
		}

		/// <summary>
		/// A stop of the render device is ignored, so _Render stays set until StopRender.
		/// </summary>
		void IRender.Stopped(
			Object clientReference,
			Object systemReference,
			String description)
		{}

		void NativeAudio.IPlayout.QualityChanged(UInt32 overallQuality)
		{
			// The overall quality is stored on the shared implementor before its change event
			// fires, so handlers read the new value.
			ExtensionInterfaceImplementor.Instance.CurrentQuality = (Int32)overallQuality;
			ExtensionInterfaceImplementor.Instance.FireQualityChanged();
		}

		AudioOutput Audio.GetAudioOutput()
		{
			using(CLogTrace.FunctionEntry(0, null, "GetAudioOutput")){
				throw new NotSupportedException();
			}
		}

		Boolean Audio.SwitchAudioOutput(AudioOutput Output, out String Description)
		{
			using(CLogTrace.FunctionEntry(0, null, "SwitchAudioOutput")){
				throw new NotSupportedException();
			}
		}
	}
}
