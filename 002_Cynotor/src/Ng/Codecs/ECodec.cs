/*
 * Numbers codecs from 1: G711A is set to 1 and each later member counts up by one, so the default
 * value 0 matches no codec.
 */
namespace Cynotor.Ng.Codecs
{
	/// <summary>
	/// The list of supported codecs.
	/// </summary>
	public enum ECodec 
	{
		G711A=1, 
		G711U, 
		G723,
		G726,
		G729a,
		GsmFr,
		iLBC,
		G722,
		Silk_8khz,
		Silk_12khz,
		Silk_16khz,
		AMR_OA_12K2,
		AMR_OA_10K2,
		AMR_OA_7K95,
		AMR_OA_7K4,
		AMR_OA_6K7,
		AMR_OA_5K9,
		AMR_OA_5K15,
		AMR_OA_4K75,
		GsmEfr,
		AMR_BE_12K2,
		AMR_BE_10K2,
		AMR_BE_7K95,
		AMR_BE_7K4,
		AMR_BE_6K7,
		AMR_BE_5K9,
		AMR_BE_5K15,
		AMR_BE_4K75,
		T38,
		OPUS,
		AMR_NB_OA,
		AMR_NB_BE,
		AMR_WB_OA,
		AMR_WB_BE,
		SILK,
		G722_1
	};
}
