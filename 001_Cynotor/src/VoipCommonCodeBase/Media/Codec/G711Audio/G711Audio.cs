namespace VoipCommonCodeBase.Media.Codec.G711Audio
{
    public static class ALawEncoder
    {
        public const int MAX = 32767;

        public static void Encode(short[] pcm, int pcmCount, out byte[] Output)
        {
            // A new array is always allocated; the input pcm array is overwritten with magnitudes.
            Output = new byte[pcmCount];

            for (int i = 0; i < pcmCount; i++)
            {
                // Get the sign and the magnitude of the value
                int sign = (pcm[i] & 0x8000) >> 8;

                if (sign != 0)
                {
                    // Negates and clamps; -32768 is capped to 32767 because its positive value
                    // does not fit a short.
                    pcm[i] = (short)System.Math.Min(-pcm[i], MAX);
                }

                if (pcm[i] > MAX)
                {
                    pcm[i] = MAX;
                }

                int exponent = 7;

                // Move to the right until we have the first one
                int expMask;
                // Finds the highest set bit from bit 14 down; exponent 0 covers magnitudes below
                // 256.
                for (expMask = 0x4000; ((pcm[i] & expMask) == 0) && (exponent > 0); exponent--, expMask >>= 1)
                { } // do nothing, just moving along

                // Mantissa took the fist four bits after that
                int mantissa = (pcm[i] >> ((exponent == 0) ? 4 : exponent + 3)) & 0x0F;

                // Mash together the final return value
                byte alaw = (byte)(sign | (exponent << 4) | mantissa);

                // Toggle every second bit, and invert the sign bit
                Output[i] = (byte)(alaw ^ 0xD5);
            }
        }
    }

    public static class ALawDecoder
    {
        public static void Decode(byte[] Input, int InputOffset, int InputCount, out short[] Output)
        {
            if (InputOffset > 0)
            {
                // The input is shifted to start at index 0, so the caller's array is modified.
                System.Array.Copy(Input, InputOffset, Input, 0, InputCount);
            }
            Output = new short[InputCount];

            for (int i = 0; i < InputCount; ++i)
            {
                byte s = Input[i];
                s ^= 0xD5;      // Toggle every second bit and the sign bit back

                int sign = s & 0x80; // 10000000b, the sign is stored on the highest bit
                int exponent = (s & 0x70) >> 4; // Isolate exponent, bit shift to remove the mantissa
                int mantissa = (s & 0x0F); // Isolate mantissa

                // Example: exponent 3, mantissa 15 gives (240 + 8 + 256) << 2 = 1008.
                mantissa <<= 4;
                mantissa += (0x08);     // Add 8 to get us to the middle of the range

                if (exponent != 0)	// Add the leading one-bit
                    mantissa += (0x100);

                if (exponent > 1)		// Now shift by exponent-1
                {
                    mantissa <<= (exponent - 1);
                }

                Output[i] = (short)((sign == 0) ? mantissa : -mantissa);
            }
        }
    }
}
