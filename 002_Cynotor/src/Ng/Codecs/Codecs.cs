namespace Cynotor.Ng.Codecs
{
	/// <summary>Helper functions for the supported audio codecs</summary>
	public class Codecs
	{
		/// <summary>Returns the RTP payload type that is used for a codec</summary>
		/// <param name="eCodec">The codec</param>
		/// <returns>the RTP payload type, 0 for an unknown codec</returns>
		public static byte GetRtpPayloadType( ECodec eCodec )
		{
			switch( eCodec )
			{
				case ECodec.G711A:
					return 8;
				case ECodec.G711U:
					return 0;
				case ECodec.G723:
					return 4;
				case ECodec.G729a:
					return 18;
				case ECodec.GsmFr:
					return 3;
				case ECodec.iLBC:
					// iLBC and Silk_16khz both map to 98, so the payload type alone cannot tell
					// these two codecs apart.
					return 98;
				case ECodec.G722:
					return 9;
				case ECodec.G726:
					return 2;
				case ECodec.Silk_8khz:
					return 96;
				case ECodec.Silk_12khz:
					return 97;
				case ECodec.Silk_16khz:
					return 98;
				case ECodec.AMR_OA_12K2:
				case ECodec.AMR_OA_10K2:
				case ECodec.AMR_OA_7K95:
				case ECodec.AMR_OA_7K4:
				case ECodec.AMR_OA_6K7:
				case ECodec.AMR_OA_5K9:
				case ECodec.AMR_OA_5K15:
				case ECodec.AMR_OA_4K75:
					// All AMR octet-aligned rates share 114, and bandwidth-efficient AMR below
					// returns the same value.
					return 114;
				case ECodec.GsmEfr:
					return 115;
				case ECodec.AMR_BE_12K2:
				case ECodec.AMR_BE_10K2:
				case ECodec.AMR_BE_7K95:
				case ECodec.AMR_BE_7K4:
				case ECodec.AMR_BE_6K7:
				case ECodec.AMR_BE_5K9:
				case ECodec.AMR_BE_5K15:
				case ECodec.AMR_BE_4K75:
					return 114;
				default:
					// 0 is also the value for G711U, so an unknown codec cannot be told apart from
					// G711U.
					return 0;
			}
		}

		/// <summary>Returns the payload size in bytes of a 20 ms frame of a codec</summary>
		/// <param name="eCodec">The codec</param>
		/// <returns>the payload size, 0 for a codec with variable or unknown size</returns>
		public static uint GetCodecPayloadSize20msFrame( ECodec eCodec )
		{
			switch( eCodec )
			{
				case ECodec.G711A:
				case ECodec.G711U:
					// One byte per sample at 8 kHz: 8000 × 0.02 = 160 bytes.
					return 160;
				case ECodec.G723:
					return 16;
				case ECodec.G729a:
					return 20;
				case ECodec.GsmFr:
					return 33;
				case ECodec.iLBC:
					return 38;
				case ECodec.G722:
					return 160;
				case ECodec.G726:
					return 80;
				case ECodec.Silk_8khz:
				case ECodec.Silk_12khz:
				case ECodec.Silk_16khz:
					// Silk frames vary in size, so 0 means no fixed size here.
					return 0;
				case ECodec.AMR_OA_12K2:
					return 33;
				case ECodec.AMR_OA_10K2:
					return 28;
				case ECodec.AMR_OA_7K95:
					return 22;
				case ECodec.AMR_OA_7K4:
					return 21;
				case ECodec.AMR_OA_6K7:
					return 19;
				case ECodec.AMR_OA_5K9:
					return 17;
				case ECodec.AMR_OA_5K15:
					return 15;
				case ECodec.AMR_OA_4K75:
					return 14;
				case ECodec.GsmEfr:
					return 32;
				case ECodec.AMR_BE_12K2:
					return 32;
				case ECodec.AMR_BE_10K2:
					return 27;
				case ECodec.AMR_BE_7K95:
					return 21;
				case ECodec.AMR_BE_7K4:
					return 20;
				case ECodec.AMR_BE_6K7:
					return 18;
				case ECodec.AMR_BE_5K9:
					return 16;
				case ECodec.AMR_BE_5K15:
					return 14;
				case ECodec.AMR_BE_4K75:
					return 13;
				default:
					return 0;
			}
		}
	}
}
