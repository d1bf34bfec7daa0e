using SBUtils;

namespace SBPKCS12 {
	using RealSBDESStreamCipher = SBTripleDES.SBDESStreamCipher;
	using RealSBMD5SHA1 = SBMD.SBMD5SHA1;
	using RealSBHMACSHA1 = SBHMAC.SBHMACSHA1;
	using SBRC4;

public class Unit: __Global {

} // Unit
} // Namespace
