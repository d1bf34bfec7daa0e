/// <summary>
/// Holds Hash code functions
/// </summary>
namespace Cynotor
{
	/// <summary>
	/// Container class for the Hashfunctions
	/// </summary>
	public static class HashFunctions
	{
		/// <summary>
		/// Defines the different hash methods
		/// </summary>
		public enum EHashMethod
		{
			/// <summary>
			/// BKDR Hash function
			/// </summary>
			eBKDRHash
		};

		/// <summary>Calculates a unmanaged hash code of a string with a chosen algorithm. Before the Hash code is calculated the sValue is transformed to lower case for better consistence results on c# interaction</summary>
		/// <param name="eHashMethod">The chosen hash algorithm</param>
		/// <param name="sValue">The value that is used for calculation</param>
		/// <returns>the hash code</returns>
		/// /// <remarks>Normaly this function is advanced programming. Therefore the topic is documented in the Cynotor.Framework Programming manual.</remarks>
		public static uint GetHash(EHashMethod eHashMethod, string sValue)
		{
			// ToLower uses the current culture, so the same text can hash differently on machines
			// with different culture settings.
			sValue = sValue.ToLower();
			switch(eHashMethod)
			{
				case EHashMethod.eBKDRHash:
					return BKDRHash(sValue);
			}
			// Reached only for an enum value with no case, so callers cannot tell it apart from a
			// string that hashes to 0.
			return 0;
		}

		// the BKDR hash function
		private static uint BKDRHash(string sValue)
		{
			uint iHash = 0;
			// Each step multiplies by 131 and adds the UTF-16 code unit; uint arithmetic wraps
			// silently on overflow. Example: "ab" gives 97*131+98 = 12805.
			for(uint iIndex=0;iIndex <sValue.Length;iIndex++)
				iHash = (iHash * 131) + sValue[(int)iIndex];
			// Masking clears the top bit, so the result always fits in a non-negative int, range 0
			// to 0x7fffffff.
			return iHash & 0x7fffffff;
		}
	}
}
