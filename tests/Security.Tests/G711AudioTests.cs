using VoipCommonCodeBase.Media.Codec.G711Audio;
using Xunit;

namespace Security.Tests
{
    public class G711AudioTests
    {
        // A-law: sign bit, 3-bit segment (exponent) and 4-bit mantissa, then XOR 0xD5.
        [Fact]
        public void ALawEncodesSegmentAndMantissa()
        {
            short[] pcm = { 0, 1000, -1000, 32767, -32768, 255 };
            ALawEncoder.Encode(pcm, pcm.Length, out byte[] codes);
            // 0: segment 0, mantissa 0 -> 0x00 ^ 0xD5
            // 1000 = 0x3E8: highest bit 9 -> segment 2, mantissa (1000 >> 5) & 15 = 15 -> 0x2F ^ 0xD5
            // -1000: sign 0x80 | 0x2F -> 0xAF ^ 0xD5
            // 32767: segment 7, mantissa 15 -> 0x7F ^ 0xD5; -32768 is capped to the same magnitude
            // 255: segment 0, mantissa 255 >> 4 = 15 -> 0x0F ^ 0xD5
            Assert.Equal(new byte[] { 0xD5, 0xFA, 0x7A, 0xAA, 0x2A, 0xDA }, codes);
        }

        [Fact]
        public void ALawDecodesToTheMiddleOfEachStep()
        {
            byte[] codes = { 0x00, 0xD5, 0xFA, 0x7A, 0xAA };
            // The offset shifts the input to start at index 1.
            ALawDecoder.Decode(codes, 1, 4, out short[] pcm);
            // 0xD5: segment 0 -> 8; 0xFA: (15 << 4) + 8 + 256 = 504, << 1 = 1008; 0xAA: 504 << 6 = 32256
            Assert.Equal(new short[] { 8, 1008, -1008, 32256 }, pcm);
        }

        // Capture data arriving while no capture interface is set (before StartCapture or after
        // StopCapture) is dropped instead of throwing on the native capture thread.
        [Fact]
        public void CaptureDataWithoutCaptureInterfaceIsDropped()
        {
            NativeAudio.ICapture capture = new VoipCommonCodeBase.Extension.AudioExtension();
            capture.Data(null, null, new byte[320], 320);
        }
    }
}
