/*
 * Provides conditional-select helpers for int, long, double and uint, and a fixed-length array of
 * long whose constructor zeroes every slot through the same bounds-checked setter used for later
 * writes.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBCustomCertStorage;
using SBPKCS7;
using SBRandom;
using SBASN1Tree;
using SBRSA;
using SBPublicKeyCrypto;
using SBRDN;
using SBX509;
using SBHTTPSConstants;
using SBRC2;
using SBStrUtils;
using SBDSA;
using SBTSPCommon;
using SBZUncompressUnit;
using SBSymmetricCrypto;
namespace SBBzip2Utils
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// Both ATrue and AFalse are evaluated by the caller before the call, unlike the ?:
		/// operator, so neither should be an expression that must only run when chosen.
		/// </summary>
		public static int IfThenInt(bool AValue, int ATrue, int AFalse) {
			int result;
			if (AValue) {
				result = ATrue;
			}
			else {
				result = AFalse;
			}
			return result;
		}

		public static long IfThenInt64(bool AValue, long ATrue, long AFalse) {
			long result;
			if (AValue) {
				result = ATrue;
			}
			else {
				result = AFalse;
			}
			return result;
		}

		public static double IfThenDouble(bool AValue, double ATrue, double AFalse) {
			double result;
			if (AValue) {
				result = ATrue;
			}
			else {
				result = AFalse;
			}
			return result;
		}

		public static uint IfThenLongword(bool AValue, uint ATrue, uint AFalse) {
			uint result;
			if (AValue) {
				result = ATrue;
			}
			else {
				result = AFalse;
			}
			return result;
		}
	}
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{}
	
	
	
	
	/// <summary>
	/// Fixed-length array of long values, set to zero on creation. Reads and writes of a bad index
	/// throw ERangeError.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TSBDataArray : TSBDisposableBase
	{
		private System.Array Data_Array;
		private int Data_Length;
		
		public TSBDataArray(int Len) {
			TSBDataArray __r = this;
			Data_Array = Array.CreateInstance(typeof(long), Len);
			// Data_Length must be set before the zeroing loop, because SetArrayData checks against
			// it and would throw for every index otherwise; with Len 0 the loop does not run.
			Data_Length = Len;
			
			for (int i = 0, stop = (Len - 1); i <= stop; i++) {
				__r.SetArrayData(0, i);
			}
		}
		
		public override void Destroy() {
			SBUtils.__Global.ReleaseArray(ref Data_Array);
			base.Destroy();
		}
		
		public long GetArrayData(int Index) {
			long result;
			// For Len 4, indexes 0 to 3 are read; 4 or -1 raise ERangeError.
			if ((Index >= Data_Length) || (Index < 0)) {
				throw new ERangeError("Out of index!");
				result = 0;
			}
			else {
				result = (long)(Data_Array.GetValue(Index));
			}
			return result;
		}

		/// <summary>
		/// The value comes first and the index second, the reverse of GetArrayData's single index
		/// argument.
		/// </summary>
		public void SetArrayData(long Data, int Index) {
			if ((Index >= Data_Length) || (Index < 0)) {
				throw new ERangeError("Out of index!");
			}
			else {
				Data_Array.SetValue(Data, Index);
			}
		}
	}
}
