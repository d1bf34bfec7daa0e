using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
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
using SBStringList;
using SBSymmetricCrypto;
namespace SBZUncompressUnit
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : SBUtils.__Global
	{}
	/// <summary>
	/// One decoding table entry; op, bits and val are kept together so a table is a plain array of
	/// these values.
	/// </summary>
	public struct code
	{
		public byte op;
		public byte bits;
		public uint val;
		public code(byte aOP, byte aBits, uint aVal) {
			this.op = aOP;
			this.bits = aBits;
			this.val = aVal;
		}
	}
	
	/// <summary>
	/// Holds all decompression state between calls, so decoding can stop when input runs out and
	/// resume later from the same point.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class inflate_state_s
	{
		internal inflate_mode mode; //current inflate mode
		internal int last;
		internal int wrap;
		internal int havedict;
		internal int flags;
		
		internal uint dmax; //zlib header max distance (INFLATE_STRICT
		internal uint check; //protected copy of check value
		internal uint total; //protected copy of output count
		
		internal uint wbits; //log base 2 of requested window size
		internal uint wsize; //window size or zero if not using window
		internal uint whave; //valid bytes in the window
		internal uint Write; //window write index
		
		/// <summary>
		/// Bits are gathered here until enough are present to decode the next code; bits records
		/// how many of them are valid.
		/// </summary>
		internal uint hold; // input bit accumulator
		internal uint bits; // number of bits in "in"
		
		internal uint Length; //literal or length of data to copy
		internal uint offset; //distance back to copy string from
		internal uint extra; //extra bits needed
		
		/* for string and stored block copying */
		internal byte[] window;  //allocated sliding window, if needed
		
		/* for table and code decoding */
		internal code[] lencode; //starting table for length/literal codes
		/// <summary>
		/// Distance decoding reads this array starting at distcodeoffset rather than at index zero.
		/// </summary>
		internal code[] distcode; //starting table for distance codes
		internal uint distcodeoffset; //index for distcode array
		internal uint lenbits; //index bits for lencode
		internal uint distbits; //index bits for distcode
		/* for get_dynamic_table */
		internal uint ncode;		/* number of code length code lengths */
		internal uint nlen;			/* number of length code lengths */
		internal uint ndist;		/* number of distance code lengths */
		internal uint have;			/* number of code lengths in lens[] */
		/// <summary>
		/// This is an index into codes, so it must stay below codes.Length while tables are being
		/// built.
		/// </summary>
		internal int next;  //used by get_dynamic_table: next available space in codes[]
		internal uint[] lens;		/* temporary storage for code lengths */
		internal uint[] work;		/* work area for code table building */
		internal code[] codes;      /* space for code tables */
	}
}
